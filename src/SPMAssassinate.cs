/*
 * Implements Assassinate, a single-target skill that can raise the actor's crit chance against
 * robed targets and then attacks for Atk plus a share of Pow. At skill level 3 it also rolls
 * whether the actor hides afterwards. The hide chance is two thirds of the success side of the
 * combat engine's hide failure chance, using the stealth skill level looked up through SPMFactory,
 * and GetCursorText shows the same figure. ExecuteSPM queues the attack frame sequence before the
 * damage and the hide effects after it.
 */
using UnityEngine;

public class SPMAssassinate : SPM {
    private SPMAssassinate(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FOE;
        aiUsage = true;
        rangeType = 1;
        aoeType = 1;
        mp = 8;
        name = "Assassinate";
        description = "100% Atk + 15% Pow damage. Cannot be retaliated";
        description2 = "+1, +2: +Pow% crit chance vs cloth armor    +3: 2/3 hide chance";
    }

    private static SPMAssassinate singleton = null;

    public static SPMAssassinate Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMAssassinate(reg, id);
        }
        return singleton;
    }

    /// <summary>
    /// Shows the hide chance only while the character currently acting has this skill at level 3 or
    /// more, but computes the chance for chr. A failure chance of 40 shows (100 - 40) * 2 / 3 =
    /// 40%.
    /// </summary>
    public override string GetCursorText(Char chr) {
        if (mReg.ce.GetActionChar() != null && GetSkillLevel(mReg.ce.GetActionChar()) >= 3) {
            return ((100 - mReg.ce.GetHideFailureChance(chr, chr.GetXY(), SPMFactory.Create(mReg, SPMType.ID_STEALTH).GetSkillLevel(chr))) * 2 / 3).ToString() + "%";
        } else {
            return base.GetCursorText(chr);
        }
    }

    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 3:
                mp = 38;
                break;
            case 2:
                mp = 36;
                break;
            case 1:
                mp = 25;
                break;
            default:
                mp = 20;
                break;
        }
        return mp;
    }

    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        Char chrTarget = mReg.charList.Get(target);
        int critIncreasePtg = 1;
        // The crit factor is 1 at level 1 and 2 from level 2 upward.
        if (GetSkillLevel(chrActor) >= 2) {
            critIncreasePtg = 2;
        }

        // The non-short-circuit & evaluates both sides; the crit bonus applies only against
        // targets wearing robes and from skill level 1.
        if (chrTarget.GetArmorCatalogId() == Item.CATALOG_ID_ROBES & GetSkillLevel(chrActor) >= 1) {
            // Crit is capped at 100 and the buff holds only the increase: crit 30 and Pow 20 with
            // factor 2 give min(100, 70) = 70, so the buff is 40 for one turn.
            int critChance = Mathf.Min(100, chrActor.GetCritChance() + critIncreasePtg * chrActor.GetPow());
            int increasedCritChance = Mathf.Max(0, critChance - chrActor.GetCritChance());
            mReg.buffList.AddBuff(new Buff(chrActor, chrActor.GetFaction(), Attributes.CRIT, increasedCritChance, 1));
        }

        // Damage is full Atk plus a tenth of Pow, truncated: Atk 40 and Pow 25 give 40 + 250 / 100
        // = 42.
        int dmg = chrActor.GetAtk() + (chrActor.GetPow() * 10) / 100;
        mReg.cmdQueue.StartFrameSequenceAttack(chrActor, chrTarget.GetXY());
        // The hide roll is taken before the attack but only used at level 3; a roll at or below
        // the hide chance succeeds.
        int rnd = Randomizer.getInt(1, 100);
        int hideFailureChance = mReg.ce.GetHideFailureChance(chrActor, chrActor.GetXY(), SPMFactory.Create(mReg, SPMType.ID_STEALTH).GetSkillLevel(chrActor));
        int hideChance = (100 - hideFailureChance) * 2 / 3;
        bool targetHid = (rnd <= hideChance);
        //now inflict damage

        mReg.ce.Attack(chrActor, chrTarget, dmg, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), false, true, true);

        try {
            if (GetSkillLevel(chrActor) >= 3) {
                if (targetHid) {
                    //played after the attacking frame sequence (which returns to idle & windup) and after "attack" (because of iframes)
                    mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_STEALTH, flagPlaySound, chrActor.GetX(), chrActor.GetY(), null, null, null, false);
                    mReg.cmdQueue.SetHidden(chrActor, true);
                }
                else {
                    // A failed hide shows the failure effect with the computed chance added to its
                    // text.
                    mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_FAILURE, flagPlaySound, chrActor.GetX(), chrActor.GetY(), " (" + hideChance + "% success)", null, null, false);
                }
            }
        }
        catch {}
    }
}
