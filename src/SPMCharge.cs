/// <summary>
/// Implements Charge, which moves the actor next to the target and then attacks it for a
/// level-dependent share of Atk, with extra damage against bow wielders from level 2. After the
/// attack the actor's aggro rises by half its Atk. The move goes to the command queue before the
/// attack goes to the combat engine.
/// </summary>
public class SPMCharge : SPM {
    private SPMCharge(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FOE;
        aiUsage = true;
        rangeType = 8;
        aoeType = 1;
        name = "Charge";
        description = "Charge into an enemy. Counter attack is impossible (95% Atk)";
        description2 = "+1: 100% Atk    +2: +20% Atk vs Archers    +3: 115% Atk";
    }

    private static SPMCharge singleton = null;

    public static SPMCharge Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMCharge(reg, id);
        }
        return singleton;
    }

    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 3:
                mp = 28;
                break;
            case 2:
                mp = 22;
                break;
            case 1:
                mp = 18;
                break;
            default:
                mp = 16;
                break;
        }
        return mp;
    }

    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            Char chrTarget = mReg.charList.Get(target);
            // The landing cell is beside the target on the actor's side. The checks run in order
            // and a later one overwrites an earlier one, so a Y difference wins over an X
            // difference. An actor at (2,5) with the target at (6,5) lands on (5,5).
            Coord c = new Coord();
            if (chrActor.GetX() < target.GetX()) {
                c.Set(target.GetX() - 1, target.GetY());
            }
            if (chrActor.GetX() > target.GetX()) {
                c.Set(target.GetX() + 1, target.GetY());
            }
            if (chrActor.GetY() < target.GetY()) {
                c.Set(target.GetX(), target.GetY() - 1);
            }
            if (chrActor.GetY() > target.GetY()) {
                c.Set(target.GetX(), target.GetY() + 1);
            }
            mReg.cmdQueue.MoveTo(chrActor, c.GetX(), c.GetY(), 0.03f);

            // ptg starts at 0, so a level outside 0 to 3 would deal no damage.
            int ptg = 0;
            switch (GetSkillLevel(chrActor)) {
                case 0:
                    ptg = 95;
                    break;
                case 1:
                case 2:
                    ptg = 100;
                    break;
                case 3:
                    ptg = 115;
                    break;
            }
            int dmg = (chrActor.GetAtk() * ptg) / 100;
            // From level 2, a target holding bows takes a further 20% of Atk: Atk 50 at level 2
            // gives 50 + 10 = 60.
            if (GetSkillLevel(chrActor) >= 2) {
                if (chrTarget.GetWpnCatalogId() == Item.CATALOG_ID_BOWS) {
                    dmg += (chrActor.GetAtk() * 20) / 100;
                }
            }
            mReg.ce.Attack(chrActor, chrTarget, dmg, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), false, true, true);
            // Aggro is added after the attack, using half of the actor's Atk, truncated.
            chrActor.IncAgg(chrActor.GetAtk() / 2);
        }
        catch {}
    }
}
