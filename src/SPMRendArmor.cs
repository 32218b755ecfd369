/*
 * Lands a melee strike and then lowers the target's D-Phy, D-Mag and D-Bow by one shared Pow-based
 * amount. A single instance is shared by all callers, so GetMP rewrites the mp field from each
 * caster's skill level. ExecuteSPM queues the attack frames, resolves the hit and raises the
 * caster's aggro, then adds three debuffs and one combined floating number.
 */
using UnityEngine;

public class SPMRendArmor : SPM {
	private SPMRendArmor(SystemRegistry reg, int id):base(reg) {
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 1;
		this.aoeType = 1;
		this.name = "Rend Armor";
		this.description = "A strike with 90% Atk that reduces an enemy's defense (Pow)";
		this.description2 = "+1, +2: Further reduced defense    +3: 110% Atk";
	}
	private static SPMRendArmor singleton = null;
	public static SPMRendArmor Create(SystemRegistry reg, int id) {
		if (singleton == null) {
			singleton = new SPMRendArmor(reg, id);
		}
		return singleton;
	}

	/// <summary>
	/// Wolf-class units see a different label, and a null unit gets the base name.
	/// </summary>
	public override string GetName(Char chr) {
		if (chr == null) return this.name;
		if (chr.GetClassId() == ClassId.CLASS_WOLF) {
			return "Crunch Up";
		}
		return this.name;
	}
	public override int GetMP(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.mp = 24;
			break;
		case 2:
			this.mp = 18;
			break;
		case 1:
			this.mp = 14;
			break;
		case 0:
		default:
			this.mp = 12;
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
			int atkDmgMax = 90;
			if (GetSkillLevel(chrActor) >= 3) {
				atkDmgMax = 110;
			}
			mReg.cmdQueue.StartFrameSequenceAttack(chrActor, target);
			mReg.ce.Attack(chrActor, targetChr, chrActor.GetAtk() * atkDmgMax / 100, 
				chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);
			// Aggro grows by half of Atk whatever damage is dealt, so Atk 40 adds 20.
			chrActor.IncAgg(chrActor.GetAtk() / 2);
			int defMaxDmg;
			switch (GetSkillLevel(chrActor)) {
			case 2:
			case 3:
				defMaxDmg = 28;
				break;
			case 1:
				defMaxDmg = 23;
				break;
			case 0:
			default:
				defMaxDmg = 18;
				break;
			}
			// The reduction is 2 + Pow x defMaxDmg%, capped at 15 and then negated. Pow 60 at
			// level 0 gives 2 + 10 = 12, so -12; Pow 80 at level 2 gives 2 + 22 = 24, which is
			// capped to -15.
			int defReductDmg = 2 + chrActor.GetPow() * defMaxDmg / 100;
			defReductDmg = -Mathf.Min(15, defReductDmg); // cap to 15
			mReg.buffList.AddBuff(new Buff(targetChr, chrActor.GetFaction(), Attributes.DPHY, 
				defReductDmg, 1));
			mReg.buffList.AddBuff(new Buff(targetChr, chrActor.GetFaction(), Attributes.DMAG, 
				defReductDmg, 1));
			mReg.buffList.AddBuff(new Buff(targetChr, chrActor.GetFaction(), Attributes.DBOW, 
				defReductDmg, 1));
			mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, 
				flagPlaySound, targetChr.GetX(), targetChr.GetY(), "Def", 
				defReductDmg, true, false);
		}
		catch {}
	}
}
