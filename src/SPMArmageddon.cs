/*
 * Defines the "Chaos Storm" skill. It hits a foe area with Pow-based damage of a randomly chosen
 * type, and its MP cost, area shape and percentage depend on skill level. Create returns one
 * shared instance.
 */
using System;
using UnityEngine;

public class SPMArmageddon : SPM {
    private SPMArmageddon(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FOE;
        aiUsage = true;
        rangeType = RANGE_TYPE_11_DIST_5;
        aoeType = AOE_TYPE_3_ASTERICKS;
        mp = 45;
        name = "Chaos Storm";
        description = "Random type damage (Mag, Phy, Pierce) to multiple units (75% Pow)";
        description2 = "+1: 80% Pow    +2: Larger AoE    +3: 95% Pow";
    }
    static SPMArmageddon singleton = null;
    public static SPMArmageddon Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMArmageddon(reg, id);
        }
        return singleton;
    }

    /// <summary>
    /// This overwrites the shared mp field on each query. Unlisted levels cost the same as level 0.
    /// </summary>
    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 0:
            default:
                mp = 64;
                break;
            case 1:
                mp = 72;
                break;
            case 2:
                mp = 84;
                break;
            case 3:
                mp = 100;
                break;
        }

        return mp;
    }

    /// <summary>
    /// The area set in the constructor is overwritten on each query. Levels 0 and 1 get the cross
    /// shape, and levels 2 and 3 get the asterisk shape.
    /// </summary>
    public override int GetAoEType(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 0:
            case 1:
            default:
                aoeType = AOE_TYPE_2_CROSS_2;
                break;
            case 2:
            case 3:
                aoeType = AOE_TYPE_3_ASTERICKS;
                break;
        }

        return aoeType;
    }

    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            int attribDamage, effId;
            // Random roll between 1 and 3: magic, physical or pierce damage, as the description says.
            switch (Randomizer.getInt(1, 3)) {
                case 1:
                default:
                    attribDamage = Item.ATK_TYPE_MAG;
                    effId = EffectFactory.ATK_FIRE;
                    break;
                case 2:
                    attribDamage = Item.ATK_TYPE_PHY;
                    effId = EffectFactory.ATK_THUNDER;
                    break;
                case 3:
                    attribDamage = Item.ATK_TYPE_PIERCE;
                    effId = EffectFactory.ATK_FIRE_HOLY;
                    break;
            }
            Char chrToAttack = mReg.charList.Get(target);
            int dmgPerc;
            switch (GetSkillLevel(chrActor)) {
                case 0:
                default:
                    dmgPerc = 75;
                    break;
                case 1:
                case 2:
                    // Level 2 keeps level 1's 80% because its gain is the larger area.
                    dmgPerc = 80;
                    break;
                case 3:
                    dmgPerc = 95;
                    break;
            }
            // This scales by Pow, not Atk. For example, Pow 60 at level 3 gives 60 * 95 / 100 =
            // 57.
            mReg.ce.Attack(chrActor, chrToAttack, chrActor.GetPow() * dmgPerc / 100, attribDamage, effId, false, true, true);
        } catch { }
    }
}
