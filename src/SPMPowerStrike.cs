using UnityEngine;

/// <summary>
/// Melee strike that scales with both Atk and Pow.
/// </summary>
public class SPMPowerStrike : SPM {
	private SPMPowerStrike(SystemRegistry reg, int id):base(reg) {
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = SPM.RANGE_TYPE_1_ADJACENT;
		this.aoeType = 1;
		this.mp = 10;
		this.name = "Power Stab";
		this.description = "Attack with 60% Atk + 60% Pow damage";
		this.description2 = "+1: 65% Pow    +2: 75% Pow    +3: 90% Pow";
	}
	private static SPMPowerStrike singleton = null;
	/// <summary>
	/// Singleton; the first id passed wins.
	/// </summary>
	public static SPMPowerStrike Create(SystemRegistry reg, int id) {
		if (singleton == null) {
			singleton = new SPMPowerStrike(reg, id);
		}
		return singleton;
	}
	public override int GetMP(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.mp = 26;
			break;
		case 2:
			this.mp = 22;
			break;
		case 1:
			this.mp = 18;
			break;
		case 0:
		default:
			this.mp = 15;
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
			int powMax;
			switch (GetSkillLevel(chrActor)) {
			case 3:
				powMax = 90;
				break;
			case 2:
				powMax = 75;
				break;
			case 1:
				powMax = 65;
				break;
			case 0:
			default:
				powMax = 60;
				break;
			}
			// The Atk share is fixed at 60%. Atk 50 and Pow 40 at level 0 give 30 + 24 = 54.
			int dmg = chrActor.GetAtk() * 60 / 100 + chrActor.GetPow() * powMax / 100;
			// Uses the actor's own weapon damage type and weapon effect.
			mReg.ce.Attack(chrActor, targetChr, dmg, chrActor.GetAtkType(), 
				EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);
		}
		catch {}
	}
}
