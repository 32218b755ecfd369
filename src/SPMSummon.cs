/*
 * Places a new minion on an empty field. The minion's class comes from the caster's skill level,
 * class and race, and its level is bounded by the scenario's spawn level and the caster's level.
 * One shared instance serves all casters; GetMP rewrites its mp field on each call, and class id
 * 50 swaps in its own name and descriptions. ExecuteSPM queues the visuals, counts the summon in
 * scenario stats, adds the unit and raises aggro, and for a non-allied caster it uses up one
 * remaining spawn.
 */
using UnityEngine;

public class SPMSummon : SPM {
	private SPMSummon(SystemRegistry reg, int id):base(reg) {
		this.id = id;
		this.targetType = TARGET_TYPE_UNOCCUPIED_FIELD;
		this.aiUsage = true;
		this.rangeType = 3;
		this.aoeType = 1;
		this.mp = 10;
		this.name = "Summon";
		this.description = "Summons a minion. Minion level depends on scenario and caster";
		this.description2 = "+1, +2: range +1    +3: stronger minion";
	}
	private static SPMSummon singleton = null;
	public static SPMSummon Create(SystemRegistry reg, int id) {
		if (singleton == null) {
			singleton = new SPMSummon(reg, id);
		}
		return singleton;
	}
	public override string GetName(Char chr) {
		if (chr == null) return this.name;
		if (chr.GetClassId() == 50) { // slf lrd
			return "Beast Call";
		}
		return this.name;
	}
	public override string GetDescription(Char chr) {
		if (chr == null) return this.description;
		if (chr.GetClassId() == 50) { // slf lrd
			return "The unit calls a nearby beast from the wild";
		}
		return this.description;
	}
	public override string GetDescription2(Char chr) {
		if (chr == null) return this.description2;
		if (chr.GetClassId() == 50) { // slf lrd
			return "+1, +2: range +1    +3: stronger beast";
		}
		return this.description2;
	}
	public override int GetMP(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.mp = 40;
			break;
		case 2:
			this.mp = 24;
			break;
		case 1:
			this.mp = 20;
			break;
		case 0:
		default:
			this.mp = 16;
			break;
		}
		return this.mp;
	}
	/// <summary>
	/// Range grows 1, 2, 3 over levels 0, 1 and 2, and level 3 keeps 3.
	/// </summary>
	public override int GetRangeType(Char actor) {
		switch (GetSkillLevel(actor)) {
		case 2:
		case 3:
			return 3;
		case 1:
			return 2;
		case 0:
		default:
			return 1;
		}
	}
	/// <summary>
	/// Activates the ability on a character. Can succeed either immediately or after given time.
	/// </summary>
	/// <param name="chrActor">Character acting.</param>
	/// <param name="target">Target of the ability.</param>
	/// <param name="flagPlaySound">If set to <c>true</c> the sounds of the ability will be played.</param>
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
		try {
			if (chrActor.GetWpnCatalogId() == Item.CATALOG_ID_STAFFS) {
				mReg.cmdQueue.StartFrameSequenceAttack(chrActor, target);
			}
			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_TELEPORT,
				flagPlaySound, target.GetX(), target.GetY(), null, null, null, true);
			byte charRef = ClassId.CLASS_BEAR;
			if (GetSkillLevel(chrActor) >= 3) {
				charRef = ClassId.CLASS_BEAR_BLACK;
			}
			// class
			if (chrActor.GetClassId() == 65) { // dk ftr
				charRef = ClassId.CLASS_SPIDER;
				if (GetSkillLevel(chrActor) >= 3) {
					charRef = ClassId.CLASS_SPIDER_BLACK;
				}
			}
			// race
			if (chrActor.GetRace() == Race.UNDEAD) {
				charRef = ClassId.CLASS_SKELETON;
				if (GetSkillLevel(chrActor) >= 3) {
					charRef = ClassId.CLASS_SKELETON_ARCHER;
				}
			}
			// The two counters are checked separately, so a caster that is neither ally nor enemy
			// counts toward neither.
			if (chrActor.IsAlly()) {
				mReg.sm.GetCurrentScenarioStats().statEmployedAllies ++;
			}
			if (chrActor.IsEnemy()) {
				mReg.sm.GetCurrentScenarioStats().statEmployedEnemies ++;
			}
			// Add minion
			int lvl = Mathf.Max(1, mReg.sm.GetSpawnLvl());
			lvl = Mathf.Min(lvl, chrActor.GetLvl());
			mReg.cmdQueue.AddCharToBattlefield(charRef, lvl, chrActor.GetFaction(), target.GetX(), target.GetY(), false, true);
			// Aggro grows by a third of Pow, so Pow 45 adds 15.
			chrActor.IncAgg(chrActor.GetPow() / 3);
			if (!chrActor.IsAlly())	{
				mReg.ee.DecreaseNoOfRemainingSpawns();
			}
		}
		catch {}
	}
}
