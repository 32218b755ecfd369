/// <summary>
/// Implements a single-target melee skill whose damage is a level-dependent percentage of the
/// actor's Atk, passed to the combat engine's Attack. GetName returns a different label for the two
/// bear classes and the base name for a null character or any other class. MP cost and damage
/// percentage both rise with skill level.
/// </summary>
public class SPMBruteStrike : SPM {
    private SPMBruteStrike(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FOE;
        aiUsage = true;
        rangeType = 1;
        aoeType = 1;
        name = "Brute Strike";
        description = "A strike with 105% Atk damage to one adjacent enemy";
        description2 = "+1: 110% damage    +2: 120% damage    +3: 135% damage";
    }

    private static SPMBruteStrike singleton = null;

    public static SPMBruteStrike Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMBruteStrike(reg, id);
        }
        return singleton;
    }

    public override string GetName(Char chr) {
        // A null character falls back to the base name, so the name can be shown without an actor.
        if (chr == null) {
            return name;
        }

        if (chr.GetClassId() == ClassId.CLASS_BEAR || chr.GetClassId() == ClassId.CLASS_BEAR_BLACK) {
            return "Bear Claw";
        } else {
            return name;
        }
    }

    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 3:
                mp = 28;
                break;
            case 2:
                mp = 24;
                break;
            case 1:
                mp = 22;
                break;
            default:
                mp = 20;
                break;
        }
        return mp;
    }

    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            Char chrTarget = mReg.charList.Get(target);
            int ptg = 1;

            // The percentages run 110, 115, 125 and 140 for levels 0 to 3; Atk 40 at level 2 gives
            // 40 * 125 / 100 = 50.
            switch (GetSkillLevel(chrActor)) {
                case 3:
                    ptg = 140;
                    break;
                case 2:
                    ptg = 125;
                    break;
                case 1:
                    ptg = 115;
                    break;
                default:
                    ptg = 110;
                    break;
            }
            mReg.ce.Attack(chrActor, chrTarget, (chrActor.GetAtk() * ptg) / 100, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);
        }
        catch {}
    }
}
