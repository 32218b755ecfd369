/*
 * Shut Up: a weapon attack that may silence the target. Damage is the actor's Atk, raised to 110%
 * from level 2, with counters and criticals possible. After the attack, a roll of 1 to 100 is
 * compared with the silence chance, which the combat engine derives from the actor and the Shut Up
 * skill level fetched through SPMFactory. The cursor text shows the same chance, and success
 * queues the silence visual and status at low priority.
 */
using System;
using UnityEngine;

public class SPMSilenceStrike : SPM
{
	private static SPMSilenceStrike singleton = null;

	private SPMSilenceStrike(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 1;
		this.aoeType = 1;
		this.name = "Shut Up";
		this.description = "A strike (Atk) with a small chance to silence an opponent (Pow)";
		this.description2 = "+1: Increased chance    +2: 110% Atk    +3: Increased chance";
	}

	public static SPMSilenceStrike Create(SystemRegistry reg, int id)
	{
		if (SPMSilenceStrike.singleton == null)
		{
			SPMSilenceStrike.singleton = new SPMSilenceStrike(reg, id);
		}
		return SPMSilenceStrike.singleton;
	}

	public override int GetMP(Char chr)
	{
		// Levels 1 to 3 cost 21, 25 and 30; any other level costs 18.
		switch (this.GetSkillLevel(chr))
		{
		case 1:
			this.mp = 21;
			break;
		case 2:
			this.mp = 25;
			break;
		case 3:
			this.mp = 30;
			break;
		default:
			this.mp = 18;
			break;
		}
		return this.mp;
	}

	public override string GetCursorText(Char chr)
	{
		// The chance is computed with the given character as the actor and printed with a percent
		// sign.
		return SPM.mReg.ce.GetSilenceChance(chr, SPMFactory.Create(SPM.mReg, SPMType.ID_SILENCE_STRIKE).GetSkillLevel(chr)) + "%";
	}

	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chr = SPM.mReg.charList.Get(target);
			int Dmg = chrActor.GetAtk();
			// Example: Atk 45 at level 2 or 3 gives 45 * 110 / 100 = 49 after truncation.
			if (this.GetSkillLevel(chrActor) >= 2)
			{
				Dmg = chrActor.GetAtk() * 110 / 100;
			}
			SPM.mReg.ce.Attack(chrActor, chr, Dmg, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);
			// The roll is drawn before the immunity check, so it is used up even against immune
			// targets. A roll equal to the chance still succeeds.
			int rnd = Randomizer.getInt(1, 100);
			// SILENCE_IMMUNITY blocks the silence roll, and BAS_IMMUNE is shown in its place.
			if (chr.HasClassAbility(ClassAbility.SILENCE_IMMUNITY))
			{
				SPM.mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_IMMUNE, flagPlaySound, chr.GetX(), chr.GetY(), null, null, null, false);
			}
			else if (rnd <= SPM.mReg.ce.GetSilenceChance(chrActor, SPMFactory.Create(SPM.mReg, SPMType.ID_SILENCE_STRIKE).GetSkillLevel(chrActor)))
			{
				SPM.mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.SPM_SILENCE, flagPlaySound, chr.GetX(), chr.GetY(), null, null, null, false);
				// STATUS_SILENCED marks the silence status, where the poison strike passes STATUS_POISONED.
				SPM.mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ADD_STATUS_EFFECT, flagPlaySound, chr.GetX(), chr.GetY(), CharCondition.STATUS_SILENCED, null, true, false);
			}
		}
		catch
		{
		}
	}
}
