using UnityEngine;

/// <summary>
/// Area heal for allies, with the area widening at level 3.
/// </summary>
public class SPMMassHeal : SPM {
	private SPMMassHeal(SystemRegistry reg, int id):base(reg) {
		this.id = id;
		this.targetType = TARGET_TYPE_FRIEND;
		this.aiUsage = true;
		this.rangeType = 11;
		this.name = "Group Heal";
		this.description = "Restores hit points for multiple units (Pow)";
		this.description2 = "+1: 1.5 x Pow    +2: 2 x Pow    +3: Larger AoE";
	}
	private static SPMMassHeal singleton = null;
	public static SPMMassHeal Create(SystemRegistry reg, int id) {
		// Singleton; the first id passed wins.
		if (singleton == null) {
			singleton = new SPMMassHeal(reg, id);
		}
		return singleton;
	}
	public override int GetAoEType(Char chr) {
		if (GetSkillLevel(chr) == 3) {
			return 3;
		}
		return 2;
	}
	public override int GetMP(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.mp = 85;
			break;
		case 2:
			this.mp = 52;
			break;
		case 1:
			this.mp = 40;
			break;
		case 0:
		default:
			this.mp = 28;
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
			float powMulti;
			switch (GetSkillLevel(chrActor)) {
			case 2:
			case 3:
				powMulti = 2;
				break;
			case 1:
				powMulti = 1.5f;
				break;
			case 0:
			default:
				powMulti = 1;
				break;
			}
			// Rolls within ±10% of Pow times the multiplier. Pow 40 at level 1 gives a roll
			// between 54 and 66.
			int hpr = Randomizer.getInt((int)(chrActor.GetPow() * powMulti * 90) / 100, (int)(chrActor.GetPow() * powMulti * 110) / 100);
			// Healing is limited to the missing HP. A negative result is possible only when HP
			// exceeds the maximum, which the next check resets to 0.
			int hpReal = Mathf.Min(hpr, targetChr.GetHPMax() - targetChr.GetHP());
			if (targetChr.GetHP() > targetChr.GetHPMax()) { // true = disallow healing if above HP max
				hpReal = 0;
			}
			// healing stats
			chrActor.statHealingDone += hpReal;
			if (chrActor.IsAlly()) {
				mReg.sm.GetCurrentScenarioStats().statHealingAlly += hpReal;
			}
			// Healing by any faction at war with the player's faction counts as enemy healing.
			if (Faction.IsWarBetween(Faction.ALLY, chrActor.GetFaction())) {
				mReg.sm.GetCurrentScenarioStats().statHealingEnemy += hpReal;
			}
			// incoming healing
			if (targetChr.IsAlly()) {
				targetChr.statHealingReceived += hpReal;
			}
			// Aggro rises by 3/5 of the effective healing.
			chrActor.IncAgg(hpReal * 3 / 5);
			// effect
			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_HEAL_GREEN, flagPlaySound,
				targetChr.GetX(), targetChr.GetY(), null, null, null, true);
			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_HEAL, flagPlaySound,
				targetChr.GetX(), targetChr.GetY(), null, null, null, true);
			mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, 
				flagPlaySound, targetChr.GetX(), targetChr.GetY(), "HP", 
				hpReal, true, true);
			// cure also negative effects
			if (SPMFactory.Create(mReg, SPMType.ID_HEAL).GetSkillLevel(chrActor) >= 3) {
				targetChr.RemoveAllNegativeConditions();
			}

			// Sequence commands done here
			mReg.cmdQueue.DoHPChangeLowPrio(chrActor, targetChr, hpReal, false);
		}
		catch {}
	}
}
