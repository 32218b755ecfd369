/*
 * Remedy: heals a friendly unit by a random amount around a level-based multiple of the actor's
 * Pow, capped at the target's missing HP. The healed amount feeds the actor, scenario and target
 * statistics and the actor's aggro. The visuals and the HP change are then queued through the
 * command queue. The constructor does not assign aoeType, so the area size comes only from
 * GetAoEType.
 */
using System;
using UnityEngine;

public class SPMRemedy : SPM
{
	private static SPMRemedy singleton = null;

	private SPMRemedy(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FRIEND;
		this.aiUsage = true;
		this.rangeType = 0;
		this.name = "Remedy";
		this.description = "Restores hit points of several adjacent units (0.7 x Pow)";
		this.description2 = "+1: 1.0 x Pow    +2: 1.5 x Pow    +3: Larger AoE";
	}

	public static SPMRemedy Create(SystemRegistry reg, int id)
	{
		if (SPMRemedy.singleton == null)
		{
			SPMRemedy.singleton = new SPMRemedy(reg, id);
		}
		return SPMRemedy.singleton;
	}

	public override int GetAoEType(Char chr)
	{
		// Levels 0 to 2 give area type 2, and level 3 gives area type 3.
		switch (this.GetSkillLevel(chr))
		{
		case 1:
		case 2:
			this.aoeType = 2;
			break;
		case 3:
			this.aoeType = 3;
			break;
		default:
			this.aoeType = 2;
			break;
		}
		return this.aoeType;
	}

	public override int GetMP(Char chr)
	{
		// Levels 1 to 3 cost 22, 32 and 48; any other level costs 18.
		switch (this.GetSkillLevel(chr))
		{
		case 1:
			this.mp = 22;
			break;
		case 2:
			this.mp = 32;
			break;
		case 3:
			this.mp = 48;
			break;
		default:
			this.mp = 18;
			break;
		}
		return this.mp;
	}

	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chr = SPM.mReg.charList.Get(target);
			float powFactor;
			// Levels 2 and 3 share the 1.5 factor; level 3 differs only by the larger area type
			// above.
			switch (this.GetSkillLevel(chrActor))
			{
			case 1:
				powFactor = 1f;
				break;
			case 2:
				powFactor = 1.5f;
				break;
			case 3:
				powFactor = 1.5f;
				break;
			default:
				powFactor = 0.7f;
				break;
			}
			// The bounds are 90% and 110% of Pow times the factor, truncated to int. Example: Pow
			// 40 at level 1 gives a range of 36 to 44.
			int randomHPHealed = Randomizer.getInt((int)(chrActor.GetPow() * powFactor * 90f) / 100, (int)(chrActor.GetPow() * powFactor * 110f) / 100);
			// The heal is never more than the missing HP, so a target at 95 of 100 gets at most 5.
			int actualHPHealed = Mathf.Min(randomHPHealed, chr.GetHPMax() - chr.GetHP());
			// A target above its maximum would give a negative cap, so the heal is set to 0
			// instead.
			if (chr.GetHP() > chr.GetHPMax())
			{
				actualHPHealed = 0;
			}
			chrActor.statHealingDone += actualHPHealed;
			if (chrActor.IsAlly())
			{
				SPM.mReg.sm.GetCurrentScenarioStats().statHealingAlly += actualHPHealed;
			}
			// Healing by any faction at war with the allies counts as enemy healing.
			if (Faction.IsWarBetween(Faction.ALLY, chrActor.GetFaction()))
			{
				SPM.mReg.sm.GetCurrentScenarioStats().statHealingEnemy += actualHPHealed;
			}
			if (chr.IsAlly())
			{
				chr.statHealingReceived += actualHPHealed;
			}
			// Example: 30 HP healed adds 24 aggro.
			chrActor.IncAgg(actualHPHealed * 4 / 5);
			// This checks the First Aid skill level, not Remedy's; at 3 or more it clears the
			// target's negative MOV_RG buffs.
			if (SPMFactory.Create(SPM.mReg, SPMType.ID_FIRST_AID).GetSkillLevel(chrActor) >= 3)
			{
				SPM.mReg.buffList.RemoveNegativeBuffs(chr, Attributes.MOV_RG);
			}
			if (chrActor.GetWpnCatalogId() == Item.CATALOG_ID_STAFFS)
			{
				SPM.mReg.cmdQueue.StartFrameSequenceAttack(chrActor, target);
			}
			SPM.mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_HEAL, flagPlaySound, chr.GetX(), chr.GetY(), null, null, null, true);
			SPM.mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_HEAL_GREEN, flagPlaySound, chr.GetX(), chr.GetY(), null, null, null, true);
			SPM.mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chr.GetX(), chr.GetY(), "HP", actualHPHealed, true, true);
			// The heal amount is fixed here, when the change is queued, and it matches the amount
			// shown by the HP effect above.
			SPM.mReg.cmdQueue.DoHPChangeLowPrio(chrActor, chr, actualHPHealed, false);
		}
		catch
		{
		}
	}
}
