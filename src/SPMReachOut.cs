/*
 * Reach Out is a medium-distance attack on one foe for a share of Atk. The share and the MP cost
 * both rise with skill level.
 */
using UnityEngine;
using System;

public class SPMReachOut : SPM
{
	private SPMReachOut(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		
		this.rangeType = 6;
		this.aoeType = 1;
		
		// GetMP overwrites this value each time it runs.
		this.mp = 3;
		
		this.name = "Reach Out";
		this.description = "A medium distance spear attack with 70% Atk damage";
		this.description2 = "+1: 75% damage    +2: 85% damage    +3: 105% damage";
	}
	
	private static SPMReachOut singleton = null;
	
	public static SPMReachOut Create(SystemRegistry reg, int id)
	{
		if (SPMReachOut.singleton == null)
			SPMReachOut.singleton = new SPMReachOut(reg, id);
		return SPMReachOut.singleton;
	}
	
	
	public override int GetMP(Char chr)
	{
		int sLevel = GetSkillLevel(chr);
		
		switch (sLevel)
		{
			case 3:		this.mp = 10;	break;
			case 2:		this.mp = 8;	break;
			case 1:		this.mp = 6;	break;
		
			default:	this.mp = 4;	break;
		}
		
		return this.mp;
	}

	
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chrTarget = mReg.charList.Get(target);

			int sLevel = GetSkillLevel(chrActor);
			int skillMod;
			
			switch (sLevel)
			{
				case 3:		skillMod = 105;	break;
				case 2:		skillMod = 85;	break;
				case 1:		skillMod = 75;	break;
			
				default:	skillMod = 70;	break;
			}

			// For example, Atk 40 at level 2 deals 40*85/100 = 34 base damage with the actor's own
			// attack type.
			mReg.ce.Attack(chrActor, chrTarget, chrActor.GetAtk() * skillMod / 100, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);
		}
		catch {}
	}
}
