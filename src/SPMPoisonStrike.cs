/*
 * Envenom: an attack at full Atk that may poison the target. The poison chance comes from the
 * combat engine and the Envenom skill level, which is looked up through SPMFactory. That chance is
 * shown as cursor text and is also used for a roll of 1 to 100 after the attack. A roll at or
 * below it queues the poison visual and the poisoned status at low priority.
 */
using System;
using UnityEngine;

public class SPMPoisonStrike : SPM
{
	private static SPMPoisonStrike singleton = null;

	private SPMPoisonStrike(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 1;
		this.aoeType = 1;
		this.name = "Envenom";
		this.description = "A strike (Atk) with a chance to poison a unit (opponent D-Phy)";
		this.description2 = "+1, +2, +3: Additional chance for poisoning";
	}

	public static SPMPoisonStrike Create(SystemRegistry reg, int id)
	{
		if (SPMPoisonStrike.singleton == null)
		{
			SPMPoisonStrike.singleton = new SPMPoisonStrike(reg, id);
		}
		return SPMPoisonStrike.singleton;
	}

	public override int GetMP(Char chr)
	{
		// Levels 1 to 3 cost 10, 12 and 16; level 0 or any other level costs 8.
		switch (this.GetSkillLevel(chr))
		{
		case 1:
			this.mp = 10;
			break;
		case 2:
			this.mp = 12;
			break;
		case 3:
			this.mp = 16;
			break;
		default:
			this.mp = 8;
			break;
		}
		return this.mp;
	}

	public override string GetCursorText(Char chr)
	{
		// The level comes from the factory's Envenom instance, with the given character as the
		// actor, and the chance is printed with a percent sign.
		return SPM.mReg.ce.GetPoisonChance(chr, SPMFactory.Create(SPM.mReg, SPMType.ID_POISON_STRIKE).GetSkillLevel(chr)) + "%";
	}

	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chr = SPM.mReg.charList.Get(target);
			int Dmg = chrActor.GetAtk();
			// Both counters and criticals are possible on this strike.
			SPM.mReg.ce.Attack(chrActor, chr, Dmg, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);
			// The roll is drawn even when the target is immune, and it then goes unused. Example:
			// with a chance of 30, a roll of 30 poisons the target and a roll of 31 does not.
			int rnd = Randomizer.getInt(1, 100);
			// A unit with POISON_IMMUNITY always gets BAS_IMMUNE instead, and the poison roll is
			// skipped.
			if (chr.HasClassAbility(ClassAbility.POISON_IMMUNITY))
			{
				SPM.mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_IMMUNE, flagPlaySound, chr.GetX(), chr.GetY(), null, null, null, false);
			}
			else if (rnd <= SPM.mReg.ce.GetPoisonChance(chrActor, SPMFactory.Create(SPM.mReg, SPMType.ID_POISON_STRIKE).GetSkillLevel(chrActor)))
			{
				SPM.mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.SPM_POISON, flagPlaySound, chr.GetX(), chr.GetY(), null, null, null, false);
				SPM.mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ADD_STATUS_EFFECT, flagPlaySound, chr.GetX(), chr.GetY(), CharCondition.STATUS_POISONED, null, true, false);
			}
		}
		catch
		{
		}
	}
}
