/// <summary>
/// Implements Beast Shot, a ranged attack whose base damage comes from Pow, with the percentage
/// rising by skill level. Targets of race 4 or Race.BEAST take an extra share of Atk. At level 3
/// that extra share grows and the attack type becomes pierce for those targets. The total goes to
/// the combat engine's Attack, and exceptions are swallowed.
/// </summary>
public class SPMBeastShot : SPM {
    private SPMBeastShot(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FOE;
        aiUsage = true;
        rangeType = 5;
        aoeType = 1;
        name = "Beast Shot";
        description = "120% Pow damage. +35% Atk damage vs beasts";
        description2 = "+1: 130% Pow    +2: 140% Pow     +3: 60% Atk, Pierce damage vs beasts";
    }

    private static SPMBeastShot singleton = null;

    public static SPMBeastShot Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMBeastShot(reg, id);
        }
        return singleton;
    }

    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 3:
                mp = 28;
                break;
            case 2:
                mp = 20;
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
            // This Atk value is always replaced below by one of the three Pow branches.
            int dmg = chrActor.GetAtk();

            // Levels 2 and 3 share 140 percent: Pow 30 gives 42.
            if (GetSkillLevel(chrActor) >= 2) {
                dmg = (chrActor.GetPow() * 140) / 100;
            } else if (GetSkillLevel(chrActor) >= 1) {
                dmg = (chrActor.GetPow() * 130) / 100;
            } else {
                dmg = (chrActor.GetPow() * 120) / 100;
            }

            int atkType = chrActor.GetAtkType();

            // Against these races, level 3 adds 40% of Atk instead of 25%. With Pow 30 and Atk 50
            // at level 3, damage is 42 + 20 = 62.
            if (chrTarget.GetRace() == 4 || chrTarget.GetRace() == Race.BEAST) {
                if (GetSkillLevel(chrActor) >= 3) {
                    atkType = Item.ATK_TYPE_PIERCE;
                    dmg += (chrActor.GetAtk() * 40) / 100;
                } else {
                    dmg += (chrActor.GetAtk() * 25) / 100;
                }
            }

            mReg.ce.Attack(chrActor, chrTarget, dmg, atkType, EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);
        } catch {}
    }
}
