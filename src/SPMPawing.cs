/*
 * Pawing on a friendly unit. Executing it queues a prayer effect and gives the target a crit buff
 * scaled by the actor's Pow and skill level. From level 1 it also adds an Atk buff of a fifth of
 * Pow. Each buff is shown as an attribute-change effect at lowest priority.
 */
using System;
using UnityEngine;

public class SPMPawing : SPM
{
	private static SPMPawing singleton = null;

	private SPMPawing(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FRIEND;
		this.aiUsage = true;
		this.rangeType = 0;
		this.aoeType = 1;
		this.name = "Pawing";
		this.description = "Increase crit chance for the next turn (Pow)";
		this.description2 = "+1, +2, +3: Increased crit chance";
	}

	public static SPMPawing Create(SystemRegistry reg, int id)
	{
		if (SPMPawing.singleton == null)
		{
			SPMPawing.singleton = new SPMPawing(reg, id);
		}
		return SPMPawing.singleton;
	}

	public override int GetMP(Char chr)
	{
		// Levels 1 to 3 cost 8, 10 and 12; any other level costs 6.
		switch (this.GetSkillLevel(chr))
		{
		case 1:
			this.mp = 8;
			break;
		case 2:
			this.mp = 10;
			break;
		case 3:
			this.mp = 12;
			break;
		default:
			this.mp = 6;
			break;
		}
		return this.mp;
	}

	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chr = SPM.mReg.charList.Get(target);
			SPM.mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_PRAY, flagPlaySound, chr.GetX(), chr.GetY(), null, null, null, false);
			// Pow is halved before the multiplication, so an odd Pow loses its remainder. Example:
			// level 2 with Pow 31 gives (1 + 2) * 15 = 45.
			int critIncrease = (1 + this.GetSkillLevel(chrActor)) * (chrActor.GetPow() / 2);
			// The cap uses the actor's own crit chance, not the target's. With actor crit 70, the
			// 45 above becomes 30, and an actor already at 100 grants 0.
			critIncrease = Mathf.Min(critIncrease, 100 - chrActor.GetCritChance());
			SPM.mReg.buffList.AddBuff(new Buff(chr, chrActor.GetFaction(), Attributes.CRIT, critIncrease, 2));
			SPM.mReg.cmdQueue.AddEffectLowestPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chr.GetX(), chr.GetY(), "Crit%", critIncrease, true, false);
			if (this.GetSkillLevel(chrActor) >= 1)
			{
				// Example: Pow 31 gives an Atk buff of 6.
				int atk = chrActor.GetPow() / 5;
				SPM.mReg.buffList.AddBuff(new Buff(chr, chrActor.GetFaction(), Attributes.ATK, atk, 2));
				SPM.mReg.cmdQueue.AddEffectLowestPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chr.GetX(), chr.GetY(), "Atk", atk, true, false);
			}
		}
		catch
		{
		}
	}
}
