/*
 * Implements Battle Cry, a friendly buff that adds a share of the actor's Pow to each affected
 * unit's Atk. MP cost and AoE type both grow with skill level. ExecuteSPM runs for a target
 * coordinate, adds the Atk buff to the shared buff list and queues an attribute change effect that
 * shows the amount.
 */
using UnityEngine;

public class SPMBattleCry : SPM {
    private SPMBattleCry(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FRIEND;
        aiUsage = false;
        rangeType = 0;
        aoeType = 2;
        name = "Battle Cry";
        description = "Increases Atk of surrounding units by 20% Pow for one turn";
        description2 = "+1: 25% Pow    +2: 35% Pow    +3: Larger AoE";
    }

    private static SPMBattleCry singleton = null;

    public static SPMBattleCry Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMBattleCry(reg, id);
        }
        return singleton;
    }

    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 3:
                mp = 48;
                break;
            case 2:
                mp = 22;
                break;
            case 1:
                mp = 18;
                break;
            default:
                mp = 15;
                break;
        }
        return mp;
    }

    /// <summary>
    /// Levels 0 to 2 all give AoE type 2 and only level 3 changes it; the inherited aoeType field
    /// is overwritten on each call.
    /// </summary>
    public override int GetAoEType(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 3:
                aoeType = 3;
                break;
            case 2:
            case 1:
            default:
                aoeType = 2;
                break;
        }
        return aoeType;
    }

    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            Char chrTarget = mReg.charList.Get(target);
            int ptg = 1;
            // Levels 2 and 3 share 35 percent, so level 3 adds only the larger area.
            switch (GetSkillLevel(chrActor)) {
                case 2:
                case 3:
                    ptg = 35;
                    break;
                case 1:
                    ptg = 25;
                    break;
                default:
                    ptg = 20;
                    break;
            }
            // The buff is capped at 21: Pow 50 at level 2 gives 50 * 35 / 100 = 17, while Pow 80
            // gives 28 and is cut to 21.
            int amountBuff = Mathf.Min(21, (chrActor.GetPow() * ptg) / 100);
            // The actor itself, or a unit that has already finished its turn, gets a buff duration
            // of 2 instead of 1.
            if (chrActor == chrTarget || chrTarget.HasFinishedTurn()) {
                mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.ATK, amountBuff, 2));
            }
            else {
                mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.ATK, amountBuff, 1));
            }
            mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), "Atk", amountBuff, true, true);
        }
        catch {}
    }
}
