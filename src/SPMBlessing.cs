/*
 * Implements Bless, a friendly area skill that restores MP to each target from a share of the
 * actor's Pow and, at level 3, also adds a one-turn Pow buff. ExecuteSPM clamps the restored
 * amount to the target's missing MP and queues a pray effect and an MP change effect before it
 * sets the new MP. The level 3 Pow effect is queued at a lower priority than the MP change.
 */
using UnityEngine;

public class SPMBlessing : SPM {
    private SPMBlessing(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FRIEND;
        aiUsage = false;
        rangeType = 0;
        aoeType = 3;
        name = "Bless";
        description = "Restores MP of surrounding units (80% Pow)";
        description2 = "+1: 100% Pow   +2: Larger AoE    +3: Pow Buff";
    }

    private static SPMBlessing singleton = null;

    public static SPMBlessing Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMBlessing(reg, id);
        }
        return singleton;
    }

    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 3:
                mp = 22;
                break;
            case 2:
                mp = 18;
                break;
            case 1:
                mp = 17;
                break;
            default:
                mp = 16;
                break;
        }
        return mp;
    }

    /// <summary>
    /// Level 2 and above give AoE type 3 and lower levels give 2; the inherited aoeType field keeps
    /// the last value written.
    /// </summary>
    public override int GetAoEType(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 2:
            case 3:
                aoeType = 3;
                break;
            default:
                aoeType = 2;
                break;
        }
        return aoeType;
    }

    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            Char chrTarget = mReg.charList.Get(target);
            int ptg = 80;
            // Any level from 1 restores 100% of Pow, while level 0 keeps 80%: Pow 25 gives 20 at
            // level 0.
            switch (GetSkillLevel(chrActor)) {
                case 1:
                case 2:
                case 3:
                    ptg = 100;
                    break;
                default:
                    break;
            }
            int amountRegainMP = chrActor.GetPow() * ptg / 100;
            // Restored MP never exceeds what is missing: max 60, current 50 and an amount of 20
            // restore 10, and a full target gets 0.
            int mpRegained = Mathf.Min(amountRegainMP, chrTarget.GetMPMax() - chrTarget.GetMP());
            mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_PRAY, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, true);
            mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), "MP", mpRegained, false, true);
            chrTarget.SetMP(chrTarget.GetMP() + mpRegained);
            if (GetSkillLevel(chrActor) >= 3) {
                // The Pow buff is a quarter of the actor's Pow, truncated: Pow 25 gives 6.
                int amountBuff = chrActor.GetPow() / 4;
                mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.POW, amountBuff, 1));
                mReg.cmdQueue.AddEffectLowerPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), "Pow", amountBuff, true, true);
            }
        }
        catch {}
    }
}
