/*
 * Weaken lowers the Atk and Pow of foes, each loss a percentage of the target's own stat, and that
 * percentage is derived from the actor's Pow and skill level. GetAoEType widens the area at level
 * 3, and GetMP raises the cost at each level. ExecuteSPM works on the unit at the given
 * coordinate, adding two buffs with 1 as their last argument. It then queues the weaken effect and
 * the two attribute texts.
 */
using UnityEngine;
using System;

public class SPMMassWeaken : SPM
{
	private SPMMassWeaken(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		
		// No aoeType is set here; GetAoEType supplies it and writes it to the shared field.
		this.rangeType = 11;
		
		this.name = "Weaken";
		this.description = "Reduces Atk & Pow of multiple opponents for 1 turn (Pow)";
		this.description2 = "+1, +2: Further reduced Atk & Pow    +3: Larger AoE";
	}
	
	
	private static SPMMassWeaken singleton = null;
	
	public static SPMMassWeaken Create(SystemRegistry reg, int id)
	{
		if (SPMMassWeaken.singleton == null)
			SPMMassWeaken.singleton = new SPMMassWeaken(reg, id);
		return SPMMassWeaken.singleton;
	}
	
	
	public override int GetAoEType(Char chr)
	{
		int sLevel = GetSkillLevel(chr);
		// Level 3 gives area type 3, and every other level gives 2.
		if (sLevel == 3)
			this.aoeType = 3;
		else
			this.aoeType = 2;
		
		return this.aoeType;
	}


	public override int GetMP(Char chr)
	{
		int sLevel = GetSkillLevel(chr);
		
		switch (sLevel)
		{
			case 3:		this.mp = 110;	break;
			case 2:		this.mp = 75;	break;
			case 1:		this.mp = 55;	break;
		
			default:	this.mp = 45;	break;
		}
		
		return this.mp;
	}
	
	
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chrTarget = mReg.charList.Get(target);

			int sLevel = GetSkillLevel(chrActor);
			int sMod;
			switch (sLevel)
			{
				case 3:
				case 2:		sMod = 35;	break;
				case 1:		sMod = 25;	break;
			
				default:	sMod = 20;	break;
			}

			// This is a percentage, not a stat; for example, Pow 40 at level 2 gives 40*35/100 =
			// 14%.
			int powMod = chrActor.GetPow() * sMod / 100;

			// The loss is that percentage of the target's stat, capped at the whole stat. Atk 50
			// at 14% gives -7, and the cap applies only once the percentage reaches 100.
			int debuffAtk = -Mathf.Min(chrTarget.GetAtk() * powMod / 100, chrTarget.GetAtk());
			int debuffPow = -Mathf.Min(chrTarget.GetPow() * powMod / 100, chrTarget.GetPow());

			mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.ATK, debuffAtk, 1));
			mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.POW, debuffPow, 1));

			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_WEAKEN, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, true);
			// The Atk and Pow texts are queued at low and lower priority respectively.
			mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), "Atk", debuffAtk, true, true);
			mReg.cmdQueue.AddEffectLowerPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), "Pow", debuffPow, true, true);
		}
		catch {}
	}
}
