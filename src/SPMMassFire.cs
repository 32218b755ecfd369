using UnityEngine;

/// <summary>
/// Same formula and costs as the storm ability. It differs only in the fireball effect and the
/// effect id passed to Attack.
/// </summary>
public class SPMMassFire : SPM {
	private SPMMassFire(SystemRegistry reg, int id):base(reg) {
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 11;
		this.aoeType = 2;
		this.name = "Firestorm";
		this.description = "Magical damage to multiple opponents (55% Pow)";
		this.description2 = "+1: 60% Pow    +2: 70% Pow    +3: 85% Pow";
	}
	private static SPMMassFire singleton = null;
	/// <summary>
	/// Singleton; the first id passed wins.
	/// </summary>
	public static SPMMassFire Create(SystemRegistry reg, int id) {
		if (singleton == null) {
			singleton = new SPMMassFire(reg, id);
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
			if (GetSkillLevel(chrActor) >= 3) {
				dmgMax = 85;
			} else if (GetSkillLevel(chrActor) >= 2) {
				dmgMax = 70;
			} else if (GetSkillLevel(chrActor) >= 1) {
				dmgMax = 60;
			}
			int dmg = chrActor.GetPow() * dmgMax / 100;
			// The fireball travel effect is queued at high priority so that it plays before the
			// hit resolves.
			mReg.cmdQueue.AddEffectPrioHigh(chrActor, EffectFactory.ATK_FIRE_MISSILE, flagPlaySound, target.GetX(), target.GetY(), chrActor.GetXY(),
				"ef_fireball.png", GameConfiguration.SOUND_FIRE_MISSILE, true);
			// Magic damage type 2 with the ATK_FIRE effect.
			mReg.ce.Attack(chrActor, targetChr, dmg, Item.ATK_TYPE_MAG, EffectFactory.ATK_FIRE, false, true, true);
		}
		catch {}
	}
}
