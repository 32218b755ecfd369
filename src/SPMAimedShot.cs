/*
 * Defines the "Aimed Shot" skill: a single-enemy weapon attack whose MP cost and damage percentage
 * both rise with skill level. Create returns one shared instance.
 */
using System;
using UnityEngine;

public class SPMAimedShot : SPM {
    private SPMAimedShot(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FOE;
        aiUsage = true;
        rangeType = 5;
        aoeType = AoE.BURST1;
        name = "Aimed Shot";
        description = "105% Atk damage to one enemy";
        description2 = "+1: 110% damage    +2: 115% damage    +3: 125% damage";
    }
    static SPMAimedShot singleton = null;
    /// <summary>
    /// Only the first call builds the instance. Later calls return it and ignore their reg and id.
    /// </summary>
    public static SPMAimedShot Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMAimedShot(reg, id);
        }
        return singleton;
    }

    public override string GetName(Char chr) {
        return name;
    }

    public override int GetMP(Char chr) {
        // This overwrites the shared mp field on each query. Any level other than 1 to 3 costs the
        // same as level 0.
        switch (GetSkillLevel(chr)) {
            case 0:
            default:
                mp = 12;
                break;
            case 1:
                mp = 14;
                break;
            case 2:
                mp = 18;
                break;
            case 3:
                mp = 24;
                break;
        }

        return mp;
    }

    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            Char chrToAttack = mReg.charList.Get(target);
            int dmgPerc;

            switch (GetSkillLevel(chrActor)) {
                case 0:
                default:
                    dmgPerc = 105;
                    break;
                case 1:
                    dmgPerc = 110;
                    break;
                case 2:
                    dmgPerc = 115;
                    break;
                case 3:
                    dmgPerc = 125;
                    break;
            }

            // Integer maths truncates the result. For example, Atk 37 at level 3 gives 37 * 125 /
            // 100 = 46.
            int dmg = chrActor.GetAtk() * dmgPerc / 100;

            // Any exception from the lookup or the attack is caught and dropped, so the skill ends
            // with no effect.
            mReg.ce.Attack(chrActor, chrToAttack, dmg, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);
        } catch { }
    }
}
