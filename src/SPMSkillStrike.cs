/*
 * Lands a melee strike scaled by skill level and then drains a random, Pow-based amount of the
 * target's MP. A single shared instance serves all casters, and GetMP rewrites its mp field on
 * each call.
 */
using UnityEngine;

public class SPMSkillStrike : SPM {
	private SPMSkillStrike(SystemRegistry reg, int id):base(reg) {
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 1;
		this.aoeType = 1;
		this.name = "Hamper";
		this.description = "An attack (100% Atk) that decreases the opponent's MP (Pow)";
		this.description2 = "+1, +2, +3: Further decreased MP and +5% Atk per stage";
	}
	private static SPMSkillStrike singleton = null;
	public static SPMSkillStrike Create(SystemRegistry reg, int id) {
		if (singleton == null) {
			singleton = new SPMSkillStrike(reg, id);
		}
		return singleton;
	}
	public override int GetMP(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.mp = 16;
			break;
		case 2:
			this.mp = 12;
			break;
		case 1:
			this.mp = 10;
			break;
		case 0:
		default:
			this.mp = 8;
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
			// Each level adds 5% of Atk, so level 2 with Atk 50 deals 50 x 110 / 100 = 55.
			int atkDmgMax = 100 + GetSkillLevel(chrActor) * 5;
			mReg.ce.Attack(chrActor, targetChr, chrActor.GetAtk() * atkDmgMax / 100, 
				chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);
			int mpMaxDmg;
			switch (GetSkillLevel(chrActor)) {
			case 3:
				mpMaxDmg = 85;
				break;
			case 2:
				mpMaxDmg = 65;
				break;
			case 1:
				mpMaxDmg = 50;
				break;
			case 0:
			default:
				mpMaxDmg = 40;
				break;
			}
			int dmg = chrActor.GetPow() * mpMaxDmg / 100;
			// The drain is rolled between half of the value and the full value. Pow 60 at level 1
			// gives 30, so the roll falls between 15 and 30.
			dmg = Randomizer.getInt(dmg / 2, dmg);
			// MP is floored at 0, but the floating number shows the rolled drain even when the
			// target had less MP left.
			targetChr.SetMP(Mathf.Max(0, targetChr.GetMP() - dmg));
			mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, 
				flagPlaySound, targetChr.GetX(), targetChr.GetY(), "MP",
					-dmg, true, false);
		}
		catch {}
	}
}
