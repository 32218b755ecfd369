/*
 * Defines the "Duo Strike" skill: one adjacent-foe attack at 120% Atk. It first takes back the
 * attack counts already recorded for the normal attack, so the strike is counted only once.
 */
using System;
using UnityEngine;

public class SPMAnimalStrike : SPM {
    private SPMAnimalStrike(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FOE;
        aiUsage = true;
        rangeType = RANGE_TYPE_1_ADJACENT;
        aoeType = AoE.BURST1;
        mp = 12;
        name = "Duo Strike";
        description = "A combined strike from rider (Atk) and mount (Pow)";
    }
    static SPMAnimalStrike singleton = null;
    /// <summary>
    /// Only the first call builds the instance. Later calls return it unchanged.
    /// </summary>
    protected static SPMAnimalStrike create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMAnimalStrike(reg, id);
        }
        return singleton;
    }
    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            Char chrToAttack = mReg.charList.Get(target);

            // remove the "normal" weapon attack registered in CommandQueue
            chrActor.statNoOfAttacks--;
            // Scenario totals are reduced only on the side that is an ally, matching how those
            // totals are counted.
            chrToAttack.statNoOfTimesAttacked--;
            if (chrActor.IsAlly()) {
                mReg.sm.GetCurrentScenarioStats().statNoOfAttacks--;
            }
            if (chrToAttack.IsAlly()) {
                mReg.sm.GetCurrentScenarioStats().statNoOfTimesAttacked--;
            }

            // For example, Atk 50 gives 50 * 120 / 100 = 60 damage.
            mReg.ce.Attack(chrActor, chrToAttack, (chrActor.GetAtk() * 120 / 100), chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);
        } catch { }
    }
}
