using UnityEngine;

/// <summary>
/// Ranged attack that deals magic damage.
/// </summary>
public class SPMMagicArrow : SPM {
	private SPMMagicArrow(SystemRegistry reg, int id):base(reg) {
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 5;
		this.aoeType = 1;
		this.mp = 30;
		this.name = "Magic Shot";
		this.description = "Inflicts magical damage instead of bow damage (70% Pow, 20% Atk)";
		this.description2 = "+1: 80% Pow    +2: 100% Pow    +3: 120% Pow";
	}
	private static SPMMagicArrow singleton = null;
	public static SPMMagicArrow Create(SystemRegistry reg, int id) {
		// Singleton; the first id passed wins.
		if (singleton == null) {
			singleton = new SPMMagicArrow(reg, id);
		}
		return singleton;
	}
	public override int GetMP(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.mp = 28;
			break;
		case 2:
			this.mp = 22;
			break;
		case 1:
			this.mp = 18;
			break;
		case 0:
		default:
			this.mp = 16;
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
				powMax = 120;
				break;
			case 2:
				powMax = 100;
				break;
			case 1:
				powMax = 80;
				break;
			case 0:
			default:
				powMax = 70;
				break;
			}
			// Pow 40 and Atk 50 at level 0 give 28 + 10 = 38.
			int dmg = chrActor.GetPow() * powMax / 100 + chrActor.GetAtk() * 20 / 100;
			// Damage type 2 is magic, and ATK_MAGIC_ARROW selects its effect.
			mReg.ce.Attack(chrActor, targetChr, dmg, Item.ATK_TYPE_MAG, EffectFactory.ATK_MAGIC_ARROW, 
				true, true, true);
		}
		catch {}
	}
}
