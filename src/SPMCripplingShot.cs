/*
 * Implements Sap, a bow attack for Atk damage (110% from level 1) followed by a one-turn negative
 * Atk buff on the target. The reduction is a percentage of the target's Atk set by the actor's Pow
 * and skill level, with a floor of 3 and a ceiling of the target's whole Atk. The attack is made
 * before the debuff is added.
 */
using UnityEngine;

public class SPMCripplingShot : SPM {
    private SPMCripplingShot(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FOE;
        aiUsage = true;
        rangeType = 5;
        aoeType = 1;
        name = "Sap";
        description = "A bow shot (Atk) reducing the enemy's Atk (Pow)";
        description2 = "+1: 110% damage      +2, +3: Further reduced Atk";
    }

    private static SPMCripplingShot singleton = null;

    public static SPMCripplingShot Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMCripplingShot(reg, id);
        }
        return singleton;
    }

    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 3:
                mp = 24;
                break;
            case 2:
                mp = 18;
                break;
            case 1:
                mp = 14;
                break;
            default:
                mp = 12;
                break;
        }
        return mp;
    }

    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            Char chrTarget = mReg.charList.Get(target);

            int dmg = chrActor.GetAtk();
            if (GetSkillLevel(chrActor) >= 1) {
                dmg = (chrActor.GetAtk() * 110) / 100;
            }
            mReg.ce.Attack(chrActor, chrTarget, dmg, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);

            int reductionFactor;
            switch (GetSkillLevel(chrActor)) {
                case 3:
                    reductionFactor = 3;
                    break;
                case 2:
                    reductionFactor = 2;
                    break;
                default:
                    reductionFactor = 1;
                    break;
            }
            // The reduction percent is Pow times 1, 2 or 3, halved: Pow 20 at level 2 gives 20.
            int displayedReduction = (chrActor.GetPow() * reductionFactor) / 2;

            // Target Atk 40 with 20% gives 8; the result never exceeds the target's Atk.
            int apparentAtk = Mathf.Min((chrTarget.GetAtk() * displayedReduction) / 100, chrTarget.GetAtk());
            // A reduction under 3 is raised to 3 and then negated so the buff lowers Atk, so a
            // target with Atk 0 still gets -3.
            apparentAtk = -Mathf.Max(3, apparentAtk);
            mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.ATK, apparentAtk, 1));
            mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), "Atk", apparentAtk, true, false);
        }
        catch {}
    }
}
