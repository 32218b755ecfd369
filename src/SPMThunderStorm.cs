using UnityEngine;

/// <summary>
/// Area magic attack. Its cost grows with level while its range and area stay fixed.
/// </summary>
public class SPMThunderStorm : SPM {
	private SPMThunderStorm(SystemRegistry reg, int id):base(reg) {
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 11;
		this.aoeType = 2;
		this.mp = 18;
		this.name = "Storm";
		this.description = "Magical damage to multiple opponents (55% Pow)";
		this.description2 = "+1: 60% Pow    +2: 70% Pow    +3: 85% Pow";
	}
	private static SPMThunderStorm singleton = null;
	/// <summary>
	/// Singleton, so the id passed on the first call is the one that sticks.
	/// </summary>
	public static SPMThunderStorm Create(SystemRegistry reg, int id) {
		if (singleton == null) {
			singleton = new SPMThunderStorm(reg, id);
		}
		return singleton;
	}
	public override int GetMP(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.mp = 58;
			break;
		case 2:
			this.mp = 46;
			break;
		case 1:
			this.mp = 34;
			break;
		case 0:
		default:
			this.mp = 25;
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

			int dmgMax = 55;
			// Checks from the highest level down so that each level gets exactly one percentage.
			if (GetSkillLevel(chrActor) >= 3) {
				dmgMax = 85;
			} else if (GetSkillLevel(chrActor) >= 2) {
				dmgMax = 70;
			} else if (GetSkillLevel(chrActor) >= 1) {
				dmgMax = 60;
			}
			
			// Integer division truncates the result. Pow 33 at level 0 gives 33*55/100 = 18.
			int dmg = chrActor.GetPow() * dmgMax / 100;
			// Damage type 2 marks the attack as magic, and ATK_THUNDER selects its on-screen effect.
			mReg.ce.Attack(chrActor, targetChr, dmg, Item.ATK_TYPE_MAG, EffectFactory.ATK_THUNDER, false, true, true);
		}
		catch {}
	}
}
