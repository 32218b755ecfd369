using UnityEngine;

/// <summary>
/// Melee strike that may hide the attacker afterwards.
/// </summary>
public class SPMStealthStrike : SPM {
	private SPMStealthStrike(SystemRegistry reg, int id):base(reg) {
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = SPM.RANGE_TYPE_1_ADJACENT;
		this.aoeType = 1;
		this.mp = 12;
		this.name = "Ambush";
		this.description = "75% Atk damage with a chance to vanish based on the Hide skill";
		this.description2 = "+1: 80% damage    +2: 90% damage    +3: 105% damage";
	}
	private static SPMStealthStrike singleton = null;
	public static SPMStealthStrike Create(SystemRegistry reg, int id) {
		// Singleton; the first id passed wins.
		if (singleton == null) {
			singleton = new SPMStealthStrike(reg, id);
		}
		return singleton;
	}
	public override int GetMP(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.mp = 28;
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
	/// Shows the hide chance at the actor's current tile. It uses the skill level of ability 4, not
	/// of this ability.
	/// </summary>
	public override string GetCursorText(Char chr) {
		SPM hide = SPMFactory.Create(mReg, SPMType.ID_STEALTH);
		return Mathf.Min(100, 100 - mReg.ce.GetHideFailureChance(chr, chr.GetXY(), hide.GetSkillLevel(chr))) + "%";
	}
	/// <summary>
	/// Activates the ability on a character. Can succeed either immediately or after given time.
	/// </summary>
	/// <param name="chrActor">Character acting.</param>
	/// <param name="target">Target of the ability.</param>
	/// <param name="flagPlaySound">If set to <c>true</c> the sounds of the ability will be played.</param>
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
		// The try block covers only the hide step, so errors from the attack itself are not caught
		// here.
		Char targetChr = mReg.charList.Get(target);
		int atkDmgMax;
		switch (GetSkillLevel(chrActor)) {
		case 3:
			atkDmgMax = 105;
			break;
		case 2:
			atkDmgMax = 90;
			break;
		case 1:
			atkDmgMax = 80;
			break;
		case 0:
		default:
			atkDmgMax = 75;
			break;
		}
		// Check hide effect
		int rnd = Randomizer.getInt(1, 100);
		// A roll of 1-100 succeeds when it is at or below the success chance. A 30% failure chance
		// gives success on rolls 1-70.
		int rndHide = 100 - mReg.ce.GetHideFailureChance(chrActor, chrActor.GetXY(), SPMFactory.Create(mReg, SPMType.ID_STEALTH).GetSkillLevel(chrActor));
		bool effHide = rnd <= rndHide;
		// The hide outcome is decided before the attack, and that attack flag is passed as false
		// when hiding will succeed.
		mReg.ce.Attack(chrActor, targetChr, chrActor.GetAtk() * atkDmgMax/100, 
			chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), !effHide, true, true);
	    // Hide afterwards
		try {
			if (effHide) {
				mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_STEALTH,
  			        flagPlaySound, chrActor.GetX(), chrActor.GetY(), null, null, null, false);
				mReg.cmdQueue.SetHidden(chrActor, true);
			} else {
				// BAS_FAILURE shows only "Failed"; the text passed along is not read.
				mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_FAILURE,
			        flagPlaySound, chrActor.GetX(), chrActor.GetY(), " (" + rndHide + "% success)", null, null, false);
			}
		}
		catch {}
	}
}
