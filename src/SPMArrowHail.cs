/// <summary>
/// Defines the Arrow Hail skill as one shared instance whose MP cost, range type and damage all
/// depend on the actor's level from GetSkillLevel. GetMP and GetRangeType write the level's value
/// into the inherited mp and rangeType fields before returning it, so those fields hold whatever
/// the latest query set. ExecuteSPM finds the character at the target coordinate, takes a
/// level-dependent percentage of the actor's Atk and passes that damage to the combat engine's
/// Attack. Any exception inside it is swallowed, so a failure ends the skill quietly.
/// </summary>
public class SPMArrowHail : SPM {
    private SPMArrowHail(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FOE;
        aiUsage = true;
        aoeType = 2;
        mp = 16;
        name = "Arrow Hail";
        description = "60% Atk damage to multiple opponents";
        description2 = "+1: 70% damage    +2: increased range    +3: 85% damage";
    }

    /// <summary>
    /// Holds the one instance that Create hands out.
    /// </summary>
    private static SPMArrowHail singleton = null;

    public static SPMArrowHail Create(SystemRegistry reg, int id) {
        // The first call builds the instance; later calls return that same instance and ignore
        // their reg and id arguments.
        if (singleton == null) {
            singleton = new SPMArrowHail(reg, id);
        }
        return singleton;
    }

    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 3:
                mp = 46;
                break;
            case 2:
                mp = 38;
                break;
            case 1:
                mp = 36;
                break;
            default:
                mp = 30;
                break;
        }
        return mp;
    }

    public override int GetRangeType(Char chr) {
        // Levels 2 and 3 share range type 5; levels 0 and 1 get 7.
        switch (GetSkillLevel(chr)) {
            case 2:
            case 3:
                rangeType = 5;
                break;
            default:
                rangeType = 7;
                break;
        }
        return rangeType;
    }

    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            Char chrTarget = mReg.charList.Get(target);

            int ptg = 1;
            // Levels 1 and 2 share 70 percent, so only level 3 raises damage past that.
            switch (GetSkillLevel(chrActor)) {
                case 3:
                    ptg = 85;
                    break;
                case 1:
                case 2:
                    ptg = 70;
                    break;
                default:
                    ptg = 60;
                    break;
            }

            // Integer division truncates: Atk 37 at level 3 gives 37 * 85 / 100 = 31.
            int dmg = (chrActor.GetAtk() * ptg) / 100;
            mReg.ce.Attack(chrActor, chrTarget, dmg, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), false, true, true);
        }
        catch {}
    }
}
