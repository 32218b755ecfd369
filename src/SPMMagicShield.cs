/*
 * Gives one friendly unit a ward that raises its D-Mag by a Pow-based amount, and the amount only
 * tops the target up toward a ceiling set by the skill level. One shared instance serves every
 * caster, so GetMP and GetAoEType rewrite the mp and aoeType fields from the caster's skill level
 * on each call. ExecuteSPM works out the bonus, registers it as a buff, and then queues the ward
 * effect and the floating number.
 */
using UnityEngine;

public class SPMMagicShield : SPM {
	private SPMMagicShield(SystemRegistry reg, int id):base(reg) {
		this.id = id;
		this.targetType = TARGET_TYPE_FRIEND;
		this.aiUsage = false;
		this.rangeType = 10;
		this.mp = 6;
		this.name = "Magic Ward";
		this.description = "Buffs D-Mag of other units. D-Mag cannot exceed 20 max (Pow)";
		this.description2 = "+1: 30 max, longer range    +2: 40 max    +3: 50 max, larger AoE";
	}
	private static SPMMagicShield singleton = null;
	/// <summary>
	/// Only the first call builds the instance; later calls return it and ignore their reg and id.
	/// </summary>
	public static SPMMagicShield Create(SystemRegistry reg, int id) {
		if (singleton == null) {
			singleton = new SPMMagicShield(reg, id);
		}
		return singleton;
	}
	public override int GetMP(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.mp = 54;
			break;
		case 2:
			this.mp = 36;
			break;
		case 1:
			this.mp = 26;
			break;
		case 0:
		default:
			this.mp = 20;
			break;
		}
		return this.mp;
	}
	public override int GetAoEType(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.aoeType = 2;
			break;
		case 1:
		case 2:
		default:
			this.aoeType = 1;
			break;
		}
		return this.aoeType;
	}
	/// <summary>
	/// Levels 1 and 2 share range 3; level 0 and any unlisted level take the default.
	/// </summary>
	public override int GetRangeType(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			return 11;
		case 1:
		case 2:
			return 3;
		case 0:
		default:
			return 2;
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
			Char targetChr = mReg.charList.Get(target);
			int mprMax, mprEff;
			switch (GetSkillLevel(chrActor)) {
			case 3:
				mprMax = 70;
				mprEff = 50;
				break;
			case 2:
				mprMax = 55;
				mprEff = 40;
				break;
			case 1:
				mprMax = 40;
				mprEff = 30;
				break;
			case 0:
			default:
				mprMax = 30;
				mprEff = 20;
				break;
			}
			// The bonus is the smaller of Pow x mprMax% and the room left under mprEff. At level
			// 0, Pow 50 and target D-Mag 8 give min(15, 20 - 8 = 12) = 12, and a target already at
			// or above mprEff gets 0.
			int mpr = Mathf.Min(chrActor.GetPow() * mprMax / 100, Mathf.Max(0, mprEff - targetChr.GetDefMag()));
			mReg.buffList.AddBuff(new Buff(targetChr, chrActor.GetFaction(), 
				Attributes.DMAG, mpr, 1));

			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_MAGIC_SHIELD,
				flagPlaySound, targetChr.GetX(), targetChr.GetY(), null, null, null, true);
			// changed by message at later time
			mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, 
				flagPlaySound, targetChr.GetX(), targetChr.GetY(), "DMag", 
				mpr, false, true);
		}
		catch {}
	}
}
