/// <summary>
/// Implements Duo Strike, two hits on one adjacent foe at the same level-dependent percentage, the
/// first from the actor's Atk and the second from its Pow. Unlike the other skills here, it goes
/// through the command queue's Attack and AttackQueued rather than calling the combat engine
/// directly.
/// </summary>
public class SPMCombinedStrike : SPM {
    private SPMCombinedStrike(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FOE;
        aiUsage = true;
        rangeType = 1;
        aoeType = 1;
        name = "Duo Strike";
        description = "A combined strike from rider (55% Atk) and mount (55% Pow)";
        description2 = "+1: 60% Atk & Pow    +2: 65% Atk & Pow    +3: 75% Atk & Pow";
    }

    private static SPMCombinedStrike singleton = null;

    public static SPMCombinedStrike Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMCombinedStrike(reg, id);
        }
        return singleton;
    }

    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 3:
                mp = 35;
                break;
            case 2:
                mp = 26;
                break;
            case 1:
                mp = 22;
                break;
            default:
                mp = 18;
                break;
        }
        return mp;
    }

    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            Char chrTarget = mReg.charList.Get(target);
            int ptg = 1;
            // Levels 0 to 3 give 55, 60, 65 and 75 percent to both hits: Atk 40 and Pow 30 at
            // level 2 give 26 and 19.
            switch (GetSkillLevel(chrActor)) {
                case 3:
                    ptg = 75;
                    break;
                case 2:
                    ptg = 65;
                    break;
                case 1:
                    ptg = 60;
                    break;
                default:
                    ptg = 55;
                    break;
            }
            mReg.cmdQueue.Attack(chrActor, chrTarget, (chrActor.GetAtk() * ptg) / 100, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), false, true, true);

            // The Pow hit uses the animal attack effect and passes true for the first boolean,
            // where the Atk hit passes false.
            mReg.cmdQueue.AttackQueued(chrActor, chrTarget, (chrActor.GetPow() * ptg) / 100, chrActor.GetAtkType(), EffectFactory.ATK_ANIMAL, true, true, true);
        }
        catch {}
    }
}
