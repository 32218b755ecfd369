/*
 * Leg Shot is a ranged attack at 90% of Atk, or 100% from level 1. It is followed by a Mov range
 * debuff on the target, whose size grows with skill level. At levels 2 and 3, keeping the larger
 * debuff depends on a Pow-based roll. Targets with the UNSTOPPABLE ability take the damage but get
 * an immune effect instead of the debuff.
 */
using UnityEngine;
using System;

public class SPMLegShot : SPM
{
	private SPMLegShot(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		
		this.rangeType = 5;
		this.aoeType = 1;
		
		// GetMP overwrites this value each time it runs.
		this.mp = 6;
		
		this.name = "Leg Shot";
		this.description = "90% Atk damage and enemy's Mov range is reduced (Pow)";
		this.description2 = "+1: 100% damage   +2, +3: Chance to further reduce Mov range";
	}
	
	
	private static SPMLegShot singleton = null;
	
	public static SPMLegShot Create(SystemRegistry reg, int id)
	{
		if (SPMLegShot.singleton == null)
			SPMLegShot.singleton = new SPMLegShot(reg, id);
		return SPMLegShot.singleton;
	}
	
	
	public override int GetMP(Char chr)
	{
		int sLevel = GetSkillLevel(chr);
		
		switch (sLevel)
		{
			case 3:		this.mp = 16;	break;
			case 2:		this.mp = 14;	break;
			case 1:		this.mp = 12;	break;
		
			default:	this.mp = 10;	break;
		}
		
		return this.mp;
	}

	
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chrTarget = mReg.charList.Get(target);
			int atkMod = 90;

			int sLevel = GetSkillLevel(chrActor);
			if (sLevel > 0)
			{
				atkMod = 100;
			}

			// The attack is issued before the ability check, so damage applies even to targets
			// that resist the debuff.
			mReg.ce.Attack(chrActor, chrTarget, chrActor.GetAtk() * atkMod / 100, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);

			if (chrTarget.HasClassAbility(ClassAbility.UNSTOPPABLE))
			{
				mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_IMMUNE, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, false);
				return;
			}

			int	debuffMov;
			switch (sLevel)
			{
				case 3:		debuffMov = -3;	break;
				case 2:		debuffMov = -2;	break;
			
				default:	debuffMov = -1;	break;
			}
			 
			// At level 2, the -2 weakens to -1 unless the roll is at most Pow*2; Pow 30 keeps -2
			// on rolls up to 60. The non-short-circuit & draws a roll even at other levels.
			if (debuffMov == -2  & Randomizer.getInt(0, 100) > chrActor.GetPow() * 2)
					debuffMov++;
			// At level 3 the threshold is Pow alone, and only one step can be lost, so the result
			// is -3 or -2.
			if (debuffMov == -3  & Randomizer.getInt(0, 100) > chrActor.GetPow())
					debuffMov++;
			
			// The debuff value passed is the possibly weakened debuffMov, with 1 as the last
			// argument.
			mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.MOV_RG, debuffMov, 1));
			
			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), "Mov", debuffMov, true, false);
		}
		catch {}
	}
}
