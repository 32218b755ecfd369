/*
 * Hurl Dagger: a ranged knife attack after which the thrower may hide. The hide chance is 90 minus
 * the combat engine's hide failure chance, floored at 0, and it uses the Stealth skill level
 * rather than this move's level. The cursor text shows the same value. A successful roll hides the
 * thrower and disables the counter, while a failure shows the chance in a failure message.
 */
using System;
using UnityEngine;

public class SPMThrowKnifeRogue : SPM
{
	private static SPMThrowKnifeRogue singleton = null;

	private SPMThrowKnifeRogue(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 2;
		this.aoeType = 1;
		// This value is overwritten by every GetMP call.
		this.mp = 8;
		this.name = "Hurl Dagger";
		this.description = "50% Atk damage. Reduced chance to vanish based on Hide.";
		this.description2 = "+1: 60% Atk    +2: increased range    +3: 70% Atk";
	}

	public static SPMThrowKnifeRogue Create(SystemRegistry reg, int id)
	{
		if (SPMThrowKnifeRogue.singleton == null)
		{
			SPMThrowKnifeRogue.singleton = new SPMThrowKnifeRogue(reg, id);
		}
		return SPMThrowKnifeRogue.singleton;
	}

	public override string GetCursorText(Char chr)
	{
		// Example: a failure chance of 25 shows 65%, and any failure chance of 90 or above shows
		// 0%.
		return Mathf.Max(0, 90 - SPM.mReg.ce.GetHideFailureChance(chr, chr.GetXY(), SPMFactory.Create(SPM.mReg, SPMType.ID_STEALTH).GetSkillLevel(chr))) + "%";
	}

	public override int GetRangeType(Char actor)
	{
		// Level 2 and up returns range type 3 without changing the rangeType field.
		if (this.GetSkillLevel(actor) >= 2)
		{
			return 3;
		}
		return 2;
	}

	public override int GetMP(Char chr)
	{
		// Levels 1 to 3 cost 12, 16 and 22; any other level costs 10.
		switch (this.GetSkillLevel(chr))
		{
		case 1:
			this.mp = 12;
			break;
		case 2:
			this.mp = 16;
			break;
		case 3:
			this.mp = 22;
			break;
		default:
			this.mp = 10;
			break;
		}
		return this.mp;
	}

	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chr = SPM.mReg.charList.Get(target);
			int factor;
			// Levels 1 and 2 share 60%. Example: Atk 30 at level 3 deals a base of 21.
			switch (this.GetSkillLevel(chrActor))
			{
			case 1:
				factor = 60;
				break;
			case 2:
				factor = 60;
				break;
			case 3:
				factor = 70;
				break;
			default:
				factor = 50;
				break;
			}
			// The roll has to come before the attack, because its outcome decides the counter flag
			// passed in.
			int rnd = Randomizer.getInt(1, 100);
			int hideChance = Mathf.Max(0, 90 - SPM.mReg.ce.GetHideFailureChance(chrActor, chrActor.GetXY(), SPMFactory.Create(SPM.mReg, SPMType.ID_STEALTH).GetSkillLevel(chrActor)));
			// True when the hide succeeds: the attack is then made without a counter, and the
			// thrower is hidden.
			bool effHide = rnd <= hideChance;
			SPM.mReg.ce.Attack(chrActor, chr, chrActor.GetAtk() * factor / 100, chrActor.GetAtkType(), EffectFactory.ATK_KNIFE_THROW, !effHide, true, true);
			if (effHide)
			{
				SPM.mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_STEALTH, flagPlaySound, chrActor.GetX(), chrActor.GetY(), null, null, null, false);
				SPM.mReg.cmdQueue.SetHidden(chrActor, true);
			}
			else
			{
				SPM.mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_FAILURE, flagPlaySound, chrActor.GetX(), chrActor.GetY(), string.Concat(new object[]
				{
					" (",
					hideChance,
					"% success)"
				}), null, null, false);
			}
		}
		catch
		{
		}
	}
}
