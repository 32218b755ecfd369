/*
 * Impact Shot is a single-foe ranged attack that always uses the physical attack type. Its damage
 * is 60% of Atk plus a Pow share that rises with skill level, and the MP cost rises too.
 */
using UnityEngine;
using System;

public class SPMPhysicalShot : SPM
{
	private SPMPhysicalShot(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		
		this.rangeType = 5;
		this.aoeType = 1;
		
		// GetMP overwrites this value each time it runs.
		this.mp = 23;
		
		this.name = "Impact Shot";
		this.description = "Inflicts physical damage instead of bow damage (60% Atk, 40% Pow)";
		this.description2 = "+1: 50% Pow    +2: 65% Pow    +3: 85% Pow";
	}
	
	
	private static SPMPhysicalShot singleton = null;
	
	public static SPMPhysicalShot Create(SystemRegistry reg, int id)
	{
		if (SPMPhysicalShot.singleton == null)
			SPMPhysicalShot.singleton = new SPMPhysicalShot(reg, id);
		return SPMPhysicalShot.singleton;
	}
	
	
	public override int GetMP(Char chr)
	{
		int sLevel = GetSkillLevel(chr);
		
		switch (sLevel)
		{
			case 3:		this.mp = 30;	break;
			case 2:		this.mp = 24;	break;
			case 1:		this.mp = 18;	break;
		
			default:	this.mp = 16;	break;
		}
		
		return this.mp;
	}

	
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chrTarget = mReg.charList.Get(target);

			int sLevel = GetSkillLevel(chrActor);

			int	skillMod;

			switch (sLevel)
			{
				case 3:		skillMod = 85;	break;
				case 2:		skillMod = 65;	break;
				case 1:		skillMod = 50;	break;
			
				default:	skillMod = 40;	break;
			}

			int powerMod = chrActor.GetPow() * skillMod / 100;

			// Item.ATK_TYPE_PHY replaces the actor's own attack type. For example, Pow 30 at level
			// 1 gives 15, plus Atk 50 at 60% gives 30, so 45 damage.
			mReg.ce.Attack(chrActor, chrTarget, powerMod + (chrActor.GetAtk() * 60 / 100), Item.ATK_TYPE_PHY, EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);
		}
		catch {}
	}
}
