using UnityEngine;

/// <summary>
/// Melee strike with extra damage against undead.
/// </summary>
public class SPMHolySmite : SPM {
	private SPMHolySmite(SystemRegistry reg, int id) : base(reg) {
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = SPM.RANGE_TYPE_1_ADJACENT;
		this.aoeType = 1;
		this.mp = 28;
		this.name = "Holy Smite";
		this.description = "110% Atk damage especially effective vs undead (+10%)";
		this.description2 = "+1: 120% Atk    +2: 130% Atk     +3: Pierce damage vs undead";
	}
	private static SPMHolySmite singleton = null;
	/// <summary>
	/// Singleton; the first id passed wins.
	/// </summary>
	public static SPMHolySmite Create(SystemRegistry reg, int id) {
		if (singleton == null) {
			singleton = new SPMHolySmite(reg, id);
		}
		return singleton;
	}
	public override int GetMP(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.mp = 42;
			break;
		case 2:
			this.mp = 28;
			break;
		case 1:
			this.mp = 22;
			break;
		case 0:
		default:
			this.mp = 18;
			break;
		}
		return this.mp;
	}
	/// <summary>
	/// Activates the ability on a character. Can succeed either immediately or after given time.
	/// </summary>
	/// <param name="chrActor">Character acting.</param>
	/// <param name="target">Target of the ability.</param>
	/// <param name="flagPlaySound">If set to <c>true</c> the sounds of the ability will be played.</param>
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
		try {
			Char targetChr = mReg.charList.Get(target);
			int atkDmg = 0;
			// Level 3 also falls into the >= 2 branch, so it keeps the 130% multiplier.
			if (GetSkillLevel(chrActor) >= 2) {
				atkDmg = 130;
			} else if (GetSkillLevel(chrActor) >= 1) {
				atkDmg = 120;
			} else if (GetSkillLevel(chrActor) == 0) {
				atkDmg = 110;
			}
			int dmg = chrActor.GetAtk() * atkDmg / 100;
			sbyte dmgType = (sbyte)chrActor.GetAtkType();
			// The undead bonus is applied after the base damage. Atk 50 at level 2 gives 65, then
			// 65*110/100 = 71.
			if (targetChr.GetRace() == Race.UNDEAD) {
				if (GetSkillLevel(chrActor) >= 3) {
					// From level 3, undead targets take damage type 4 instead of the weapon type.
					dmgType = Item.ATK_TYPE_PIERCE; // pierce attack form ice cannons -> registered as 'no opponent fatigue or weapon dur loss'
				}
				dmg = dmg * 110 / 100; // additional holy smite dmg
			}
			// Add damage
			mReg.ce.Attack(chrActor, targetChr, dmg, dmgType, EffectFactory.GetWpnRelatedEffectId(chrActor), 
				true, true, true);
		}
		catch {}
	}
}
