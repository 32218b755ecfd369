/*
 * Defines the "Ally Call" skill. It places a new unit on an empty field within a range that grows
 * with skill level. For an ally caster, it summons a named character from the ally pool. For a
 * non-ally caster, it spends one of the remaining enemy spawns on a random class. Create returns
 * one shared instance.
 */
using System;
using UnityEngine;

public class SPMAllyCall : SPM {
    private SPMAllyCall(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_UNOCCUPIED_FIELD;
        aiUsage = true;
        rangeType = RANGE_TYPE_2_DIST_2;
        aoeType = AoE.BURST1;
        name = "Ally Call";
        description = "Calls an ally from the outpost to your side";
        description2 = "+1, +2: range +1    +3: less MP required";
    }
    static SPMAllyCall singleton = null;
    public static SPMAllyCall Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMAllyCall(reg, id);
        }
        return singleton;
    }
    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 0:
            default:
                mp = 36;
                break;
            case 1:
                mp = 44;
                break;
            case 2:
                mp = 54;
                break;
            case 3:
                // Level 3 costs less than levels 1 and 2.
                mp = 28;
                break;
        }

        return mp;
    }
    /// <summary>
    /// Level 3 keeps level 2's range and changes only the MP cost.
    /// </summary>
    public override int GetRangeType(Char actor) {
        switch (GetSkillLevel(actor)) {
            case 0:
            default:
                return RANGE_TYPE_1_ADJACENT;
            case 1:
                return RANGE_TYPE_2_DIST_2;
            case 2:
                return RANGE_TYPE_3_DIST_3;
            case 3:
                return RANGE_TYPE_3_DIST_3;
        }
    }


    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            mReg.cmdQueue.StartFrameSequenceAttack(chrActor, target);
            // The teleport effect is queued on the target field before the unit appears.
            mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_TELEPORT, flagPlaySound, target.GetX(), target.GetY(), (Char)null, null, null, true);

            if (chrActor.IsAlly()) {

                // create character
                string charName = mReg.action.allyCallName;
                // The name comes from mReg.action.allyCallName, which must name a character in the
                // ally pool.
                Char chrNew = mReg.allyPool.GetCharByName(charName);
                mReg.cmdQueue.SummonAlly(chrNew, target, false);

                chrNew.statEmployed++;
                mReg.sm.GetCurrentScenarioStats().statEmployedAllies++;
                
                // improve Aggression
                chrActor.IncAgg(15 + chrActor.GetLvl()*4);    

            } else {

                // decrease number of spawns left
                mReg.ee.DecreaseNoOfRemainingSpawns();

                // create class type from config
                byte charClassId = mReg.ee.GetRandomClassId();

                // new unit level according to current spawn level, but not greater than the caller's level
                int newUnitLvl = Mathf.Max(1, mReg.sm.GetSpawnLvl());
                // The level is clamped to at least 1 and at most the caster's level. For example,
                // spawn level 0 with a level-4 caster gives 1, and spawn level 9 gives 4.
                newUnitLvl = Mathf.Min(newUnitLvl, chrActor.GetLvl());

                mReg.sm.GetCurrentScenarioStats().statEmployedEnemies++;
                mReg.cmdQueue.AddCharToBattlefield(charClassId, newUnitLvl, chrActor.GetFaction(), target.GetX(), target.GetY(), false, true);
            }
        } catch {}
    }
}
