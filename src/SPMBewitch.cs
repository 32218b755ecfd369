/// <summary>
/// Implements Bewitch, a foe-targeted skill that rolls against the combat engine's bewitch chance
/// for the actor. On success it raises the actor's aggro and queues effects, including a status
/// effect on the target. Targets with the Loyalty class ability only get an immune effect. From
/// level 2 the range type rises from 3 to 4, and from level 3 a small attack follows whatever the
/// roll's outcome. The cursor text shows the same bewitch chance that the roll uses.
/// </summary>
public class SPMBewitch : SPM {
    private SPMBewitch(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FOE;
        aiUsage = true;
        rangeType = 3;
        aoeType = 1;
        name = "Bewitch";
        description = "High chance to instantly end the turn of an opponent (Pow, Race)";
        description2 = "+1: Increased chance   2+: range +1   +3: Apply some damage";
    }

    private static SPMBewitch singleton = null;

    public static SPMBewitch Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMBewitch(reg, id);
        }
        return singleton;
    }

    /// <summary>
    /// Unlike the other range getters, this returns the value without writing it into the inherited
    /// rangeType field.
    /// </summary>
    public override int GetRangeType(Char actor) {
        if (GetSkillLevel(actor) >= 2) {
            return 4;
        } else {
            return 3;
        }
    }

    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 3:
                mp = 36;
                break;
            case 2:
                mp = 32;
                break;
            case 1:
                mp = 28;
                break;
            default:
                mp = 24;
                break;
        }
        return mp;
    }

    public override string GetCursorText(Char chr) {
        // The skill level is read through SPMFactory for the bewitch id, the same way ExecuteSPM
        // reads it, so the shown percentage matches the roll.
        return mReg.ce.GetBewitchChance(chr, SPMFactory.Create(mReg, SPMType.ID_BEWITCH).GetSkillLevel(chr)) + "%";
    }

    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            Char chrTarget = mReg.charList.Get(target);
            int rnd = Randomizer.getInt(1, 100);

            // For staff wielders the attack frame sequence is queued first, so the effects below
            // play after it.
            if (chrActor.GetWpnCatalogId() == Item.CATALOG_ID_STAFFS) { //animate attack in advance, so that following buff is displayed after the frame sequence
                mReg.cmdQueue.StartFrameSequenceAttack(chrActor, target);
            }
            // The Loyalty check comes before the roll, so these targets are never bewitched even
            // though rnd has already been drawn.
            if (chrTarget.HasClassAbility(ClassAbility.LOYALTY)) {
                mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_IMMUNE, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, false);
            } else if (rnd <= mReg.ce.GetBewitchChance(chrActor, SPMFactory.Create(mReg, SPMType.ID_BEWITCH).GetSkillLevel(chrActor))) {
                // Aggro grows by three fifths of the target's max HP: max HP 50 gives 30.
                chrActor.IncAgg(chrTarget.GetHPMax() * 3 / 5);
                mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_BEWITCH, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, true);
                mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_BEWITCH_RED, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, true);
                mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_ADD_STATUS_EFFECT, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), (byte)4, null, true, false);
            } else {
                mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_FAILURE, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, false);
            }

            // The level 3 damage also hits immune targets and follows failed rolls: Pow 20 gives
            // 12 plus a random 4 to 8, with -1 passed as the effect id.
            if (GetSkillLevel(chrActor) >= 3) {
                mReg.ce.Attack(chrActor, chrTarget, (chrActor.GetPow() * 60)/100 + Randomizer.getInt(4,8), chrActor.GetAtkType(), -1, false, false, true);
            }

        } catch {}
    }
}
