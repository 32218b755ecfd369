/*
 * Ram: the actor dashes to the tile beside the target and attacks with a level-based share of Atk,
 * with counters off. The attack also raises the actor's aggro by half its Atk. From level 2 it
 * puts a crit-reducing buff on the target, based on the actor's Pow and the target's current crit
 * chance.
 */
using System;
using UnityEngine;

public class SPMRam : SPM
{
	private static SPMRam singleton = null;

	private SPMRam(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 8;
		this.aoeType = 1;
		this.name = "Ram";
		this.description = "Dash into an enemy. Counter attack is impossible (95% Atk)";
		this.description2 = "+1: 100% Atk    +2: reduce crit chance (Pow)    +3: 115% Atk";
	}

	public static SPMRam Create(SystemRegistry reg, int id)
	{
		if (SPMRam.singleton == null)
		{
			SPMRam.singleton = new SPMRam(reg, id);
		}
		return SPMRam.singleton;
	}

	public override int GetMP(Char chr)
	{
		switch (this.GetSkillLevel(chr))
		{
		case 1:
			this.mp = 18;
			break;
		case 2:
			this.mp = 22;
			break;
		case 3:
			this.mp = 28;
			break;
		default:
			this.mp = 16;
			break;
		}
		return this.mp;
	}

	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chr = SPM.mReg.charList.Get(target);
			Coord newPos = new Coord();
			// The four checks run in order and later ones overwrite newPos, so a vertical offset
			// wins over a horizontal one. Example: with the actor at (2,5) and the target at
			// (6,7), the first check gives (5,7) and the third then gives (6,6).
			if (chrActor.GetX() < target.GetX())
			{
				newPos.Set(target.GetX() - 1, target.GetY());
			}
			if (chrActor.GetX() > target.GetX())
			{
				newPos.Set(target.GetX() + 1, target.GetY());
			}
			if (chrActor.GetY() < target.GetY())
			{
				newPos.Set(target.GetX(), target.GetY() - 1);
			}
			if (chrActor.GetY() > target.GetY())
			{
				newPos.Set(target.GetX(), target.GetY() + 1);
			}
			SPM.mReg.cmdQueue.MoveTo(chrActor, newPos.GetX(), newPos.GetY(), 0.03f);
			int Dmg = 0;
			// Levels 1 and 2 share 100%. Example with Atk 40: level 0 gives 38 and level 3 gives
			// 46. A level outside 0 to 3 leaves Dmg at 0.
			switch (this.GetSkillLevel(chrActor))
			{
			case 0:
				Dmg = chrActor.GetAtk() * 95 / 100;
				break;
			case 1:
				Dmg = chrActor.GetAtk() * 100 / 100;
				break;
			case 2:
				Dmg = chrActor.GetAtk() * 100 / 100;
				break;
			case 3:
				Dmg = chrActor.GetAtk() * 115 / 100;
				break;
			}
			SPM.mReg.ce.Attack(chrActor, chr, Dmg, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), false, true, true);
			chrActor.IncAgg(chrActor.GetAtk() / 2);
			if (this.GetSkillLevel(chrActor) >= 2)
			{
				// Example: Pow 12 gives 30. Against a target with crit 20, the reduction is 20 *
				// 30 / 100 = 6, and it is never more than the target's whole crit chance.
				int AGI = chrActor.GetPow() * 5 / 2;
				int critReduction = Mathf.Min(chr.GetCritChance() * AGI / 100, chr.GetCritChance());
				// At least 3 is removed even when the computed reduction is smaller, including
				// against a target with crit 0.
				critReduction = -Mathf.Max(3, critReduction);
				SPM.mReg.buffList.AddBuff(new Buff(chr, chrActor.GetFaction(), Attributes.CRIT, critReduction, 1));
				SPM.mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chr.GetX(), chr.GetY(), "Crit%", critReduction, true, false);
			}
		}
		catch
		{
		}
	}
}
