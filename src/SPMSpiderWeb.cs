/*
 * Throws a web at a foe that lowers its movement range unless it is unstoppable or of one of the
 * two spider classes. From skill level 2 the web also deals light pierce damage. One shared
 * instance serves all casters, and GetMP and GetAoEType rewrite the mp and aoeType fields on each
 * call. ExecuteSPM adds the buff and queues the projectile, then either the damaging attack or a
 * plain web effect, and last the immune or Mov marker.
 */
using UnityEngine;

public class SPMSpiderWeb : SPM {
	private SPMSpiderWeb(SystemRegistry reg, int id):base(reg) {
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 4;
		this.aoeType = 3;
		this.name = "Web Snare";
		this.description = "Reduces movement range of multiple opponents (Pow)";
		this.description2 = "+1: Mov -1    +2: minor damage    +3: Larger AoE";
	}
	private static SPMSpiderWeb singleton = null;
	public static SPMSpiderWeb Create(SystemRegistry reg, int id) {
		if (singleton == null) {
			singleton = new SPMSpiderWeb(reg, id);
		}
		return singleton;
	}
	public override int GetMP(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.mp = 40;
			break;
		case 2:
			this.mp = 30;
			break;
		case 1:
			this.mp = 24;
			break;
		case 0:
		default:
			this.mp = 20;
			break;
		}
		return this.mp;
	}
	/// <summary>
	/// Only level 3 returns 3; level 0 reaches the default and returns 2.
	/// </summary>
	public override int GetAoEType(Char chr) {
		switch (GetSkillLevel(chr)) {
		case 3:
			this.aoeType = 3;
			break;
		case 1:
		case 2:
		default:
			this.aoeType = 2;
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
			int movRed = -1;
			if (GetSkillLevel(chrActor) >= 1) {
				movRed = -2;
			}
			// Unstoppable units and both spider classes get no Mov buff, and the same test at the
			// end picks the immune marker for them.
			if (!targetChr.HasClassAbility(ClassAbility.UNSTOPPABLE) && 
				targetChr.GetClassId() != ClassId.CLASS_SPIDER && targetChr.GetClassId() != ClassId.CLASS_SPIDER_BLACK) {
				mReg.buffList.AddBuff(new Buff(targetChr, chrActor.GetFaction(), 
					Attributes.MOV_RG, movRed, 1));
			}
			mReg.cmdQueue.AddEffectPrioHigh(chrActor, EffectFactory.ATK_FIRE_MISSILE, flagPlaySound, target.GetX(), target.GetY(), chrActor.GetXY(),
			                       "ef_web.png", (byte)0, true);
			if (GetSkillLevel(chrActor) >= 2) {
				// Damage is Pow x 50% plus a roll from 1 to half the caster's level, so Pow 40 at
				// level 10 gives 20 plus 1 to 5. The attack is not gated by immunity, so immune
				// targets still take it.
				mReg.ce.Attack(chrActor, targetChr, chrActor.GetPow() * 50 / 100 + Randomizer.getInt(1, chrActor.GetLvl() / 2), Item.ATK_TYPE_PIERCE, EffectFactory.SPM_WEB, false, false, true);
			} else {
				mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_WEB, flagPlaySound, targetChr.GetX(), targetChr.GetY(), null, null, null, true);
			}
			if (targetChr.HasClassAbility(ClassAbility.UNSTOPPABLE) || 
				targetChr.GetClassId() == ClassId.CLASS_SPIDER || targetChr.GetClassId() == ClassId.CLASS_SPIDER_BLACK) {
				mReg.cmdQueue.AddEffectLowestPrio(chrActor, EffectFactory.BAS_IMMUNE,
					flagPlaySound, targetChr.GetX(), targetChr.GetY(), null, null, null, true);
			} else {
				mReg.cmdQueue.AddEffectLowestPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, 
					flagPlaySound, targetChr.GetX(), targetChr.GetY(), "Mov", 
					movRed, true, true);
			}
		}
		catch {}
	}
}
