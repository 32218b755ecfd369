/*
 * Leg Strike is a melee attack at 100% of Atk, or 110% from level 1, followed by a Mov range
 * debuff on the target. The debuff is -1, -2 or -3 by skill level, and the two larger values can
 * lose one step on a failed Pow-based roll. UNSTOPPABLE targets take the damage but get an immune
 * effect in place of the debuff. Wolf-class users see the move under another name.
 */
using UnityEngine;
using System;

public class SPMLegStrike : SPM
{
	private SPMLegStrike(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		
		this.rangeType = 1;
		this.aoeType = 1;
		
		// GetMP overwrites this value each time it runs.
		this.mp = 6;
		
		this.name = "Leg Strike";
		this.description = "100% Atk damage and enemy's Mov range is reduced (Pow)";
		this.description2 = "+1: 110% damage   +2, +3: Further reduced Mov range";
	}

	
	private static SPMLegStrike singleton = null;
	
	public static SPMLegStrike Create(SystemRegistry reg, int id)
	{
		if (SPMLegStrike.singleton == null)
			SPMLegStrike.singleton = new SPMLegStrike(reg, id);
		return SPMLegStrike.singleton;
	}
	
	
	/// <summary>
	/// A null character gets the default name.
	/// </summary>
	public override string GetName(Char chr)
	{
		if (chr == null)
			return this.name;
		
		if (chr.GetClassId() == ClassId.CLASS_WOLF)
			return "Leg Bite";
			
		else
			return this.name;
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
			int atkMod = 100;

			int sLevel = GetSkillLevel(chrActor);
			if (sLevel > 0)
			{
				atkMod = 110;
			}

			// For example, Atk 40 at level 1 deals 40*110/100 = 44 base damage.
			mReg.ce.Attack(chrActor, chrTarget, chrActor.GetAtk() * atkMod / 100, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);

			// The debuff is skipped here, after the damage has already been issued.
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
			 
			// Both -2 and -3 weaken by one step unless the roll is at most Pow*2. At level 3 with
			// Pow 25, the debuff stays -3 on rolls up to 50 and becomes -2 otherwise.
			if (debuffMov < -1  & Randomizer.getInt(0, 100) > chrActor.GetPow() * 2)
					debuffMov++;
			
			mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.MOV_RG, debuffMov, 1));
			
			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), "Mov", debuffMov, true, false);
		}
		catch {}
	}
}
