/*
 * Gives one friendly unit a D-Phy buff, and from skill level 2 a matching D-Bow buff. Each is
 * sized by Pow and limited by how far the target's stat sits below a ceiling set by the skill
 * level. One shared instance serves all casters, so GetMP and GetAoEType rewrite the mp and
 * aoeType fields on each call. ExecuteSPM adds the buffs, then queues the shield effect and a
 * single number for display.
 */
using UnityEngine;

public class SPMShield : SPM {
	private SPMShield(SystemRegistry reg, int id):base(reg) {
		this.id = id;
		this.targetType = TARGET_TYPE_FRIEND;
		this.aiUsage = true;
		this.rangeType = 0;
		this.name = "Shield Allies";
		this.description = "Buffs D-Phy of other units. D-Phy cannot exceed 20% max (Pow)";
		this.description2 = "+1: 25% max    +2: 35% max, D-Bow added    +3: 45% max, larger AoE";
	}
	private static SPMShield singleton = null;
	public static SPMShield Create(SystemRegistry reg, int id) {
		if (singleton == null) {
			singleton = new SPMShield(reg, id);
		}
		return singleton;
	}
	public override int GetMP(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.mp = 28;
			break;
		case 2:
			this.mp = 18;
			break;
		case 1:
			this.mp = 12;
			break;
		case 0:
		default:
			this.mp = 8;
			break;
		}
		return this.mp;
	}
	/// <summary>
	/// Level 0 falls into the default branch with levels 1 and 2; only level 3 switches the area to
	/// 5.
	/// </summary>
	public override int GetAoEType(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.aoeType = 5;
			break;
		case 1:
		case 2:
		default:
			this.aoeType = 6;
			break;
		}
		return this.aoeType;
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
			int phyMax, dmgMax;
			switch (GetSkillLevel(chrActor)) {
			case 3:
				dmgMax = 75;
				phyMax = 45;
				break;
			case 2:
				dmgMax = 65;
				phyMax = 35;
				break;
			case 1:
				dmgMax = 60;
				phyMax = 25;
				break;
			case 0:
			default:
				dmgMax = 55;
				phyMax = 20;
				break;
			}
			// At level 0, Pow 60 and target D-Phy 12 give min(60 x 55% = 33, 20 - 12 = 8) = 8. A
			// target at or above phyMax gets 0.
			int dmg = Mathf.Min(chrActor.GetPow() * dmgMax / 100, Mathf.Max(0, phyMax - targetChr.GetDefPhy()));
			mReg.buffList.AddBuff(new Buff(targetChr, chrActor.GetFaction(), 
				Attributes.DPHY, dmg, 1));
			int blkDmg = 0;
			if (GetSkillLevel(chrActor) >= 2) {
				blkDmg = Mathf.Min(chrActor.GetPow() * dmgMax / 100, Mathf.Max(0, phyMax - targetChr.GetDefBow()));
				mReg.buffList.AddBuff(new Buff(targetChr, chrActor.GetFaction(), 
					Attributes.DBOW, blkDmg, 1));
			}

			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_SHIELD,
				flagPlaySound, targetChr.GetX(), targetChr.GetY(), null, null, null, true);
			// Only one number is shown, the larger of the two buffs; below level 2 blkDmg stays 0,
			// so the number equals the D-Phy buff.
			mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, 
				flagPlaySound, targetChr.GetX(), targetChr.GetY(), "Def%", 
				Mathf.Max(dmg, blkDmg), false, true);
		}
		catch {}
	}
}
