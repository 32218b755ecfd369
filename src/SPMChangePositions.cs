/// <summary>
/// Implements Place Swap, which exchanges the positions of the actor and the character at the
/// target coordinate. Range type and MP cost grow steeply with skill level, and GetRangeType
/// returns its value directly without storing it. ExecuteSPM queues a teleport effect on both
/// squares and then the swap in the command queue.
/// </summary>
public class SPMChangePositions : SPM {
    private SPMChangePositions(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FRIEND;
        aiUsage = false;
        aoeType = 1;
        name = "Place Swap";
        description = "Exchanges the unit's position with a friend or foe";
        description2 = "+1, +2, +3: Increased range";
    }

    private static SPMChangePositions singleton = null;

    public static SPMChangePositions Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMChangePositions(reg, id);
        }
        return singleton;
    }

    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 3:
                mp = 72;
                break;
            case 2:
                mp = 48;
                break;
            case 1:
                mp = 24;
                break;
            default:
                mp = 12;
                break;
        }
        return mp;
    }

    public override int GetRangeType(Char actor) {
        switch (GetSkillLevel(actor)) {
            case 3:
                return 12;
            case 2:
                return 4;
            case 1:
                return 3;
            default:
                return 2;
        }
    }

    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            Char chrTarget = mReg.charList.Get(target);

            // For staff wielders the attack frame sequence plays before the teleport effects.
            if (chrActor.GetWpnCatalogId() == Item.CATALOG_ID_STAFFS) { //show frame attack before teleporting
                mReg.cmdQueue.StartFrameSequenceAttack(chrActor, target);
            }
            mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_TELEPORT, flagPlaySound, chrActor.GetX(), chrActor.GetY(), null, null, null, true);
            // Only the first teleport effect takes flagPlaySound; the second always passes false
            // for its sound flag.
            mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_TELEPORT, false, chrTarget.GetX(), chrTarget.GetY(), null, null, null, true);
            // The swap is queued after both effects, which read the coordinates from before the
            // swap.
            mReg.cmdQueue.ChangePositions(chrActor, chrTarget);
        }
        catch {}
    }
}
