/*
 * Implements Bulwark, a friendly skill that raises the target's physical, bow and magic defense up
 * to a level-dependent floor for one turn. The druid class gets a different name, different
 * descriptions and lower percentages at each level, while a null character gets the defaults. Each
 * buff holds only the gap between the floor and the current value, so a defense already above the
 * floor gains nothing. MP cost rises with level.
 */
using UnityEngine;

public class SPMBulwark : SPM {
    private SPMBulwark(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FRIEND;
        aiUsage = true;
        rangeType = 0;
        aoeType = 1;
        name = "Bulwark";
        description = "Raises defense values of this unit to 35% for one turn [D-Mag 25% less]";
        description2 = "+1: 40% defense   +2: 50% defense   +3: 65% defense";
    }

    private static SPMBulwark singleton = null;

    public static SPMBulwark Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMBulwark(reg, id);
        }
        return singleton;
    }

    public override string GetName(Char chr) {
        if (chr == null) {
            return name;
        }
        if (chr.GetClassId() == ClassId.CLASS_DRUID) {
            return "Barkskin";
        }
        return name;
    }

    /// <summary>
    /// Like GetName and GetDescription2, this returns the base text when chr is null, so it can be
    /// called without a character.
    /// </summary>
    public override string GetDescription(Char chr) {
        if (chr == null) {
            return description;
        }
        if (chr.GetClassId() == ClassId.CLASS_DRUID) {
            return "Raises defense values of this unit to 25% for one turn";
        }
        return description;
    }

    public override string GetDescription2(Char chr) {
        if (chr == null) {
            return description2;
        }
        if (chr.GetClassId() == ClassId.CLASS_DRUID) {
            return "+1: 30% defense   +2: 40% defense   +3: 60% defense";
        }
        return description2;
    }

    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 3:
                mp = 58;
                break;
            case 2:
                mp = 48;
                break;
            case 1:
                mp = 40;
                break;
            default:
                mp = 36;
                break;
        }
        return mp;
    }

    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            Char chrTarget = mReg.charList.Get(target);

            int buff;
            // The floors for levels 0 to 3 are 35, 40, 50 and 65 for other classes and 25, 30, 40
            // and 60 for druids.
            switch (GetSkillLevel(chrActor)) {
                case 3:
                    if (chrActor.GetClassId() == ClassId.CLASS_DRUID) {
                        buff = 60;
                    }
                    else {
                        buff = 65;
                    }
                    break;
                case 2:
                    if (chrActor.GetClassId() == ClassId.CLASS_DRUID) {
                        buff = 40;
                    }
                    else {
                        buff = 50;
                    }
                    break;
                case 1:
                    if (chrActor.GetClassId() == ClassId.CLASS_DRUID) {
                        buff = 30;
                    }
                    else {
                        buff = 40;
                    }
                    break;
                default:
                    if (chrActor.GetClassId() == ClassId.CLASS_DRUID) {
                        buff = 25;
                    }
                    else {
                        buff = 35;
                    }
                    break;
            }
            // Each gap is clamped at 0: a floor of 50 with DefPhy 30 gives 20, and with DefPhy 60
            // gives 0.
            int defPhyDif = Mathf.Max(0, buff - chrTarget.GetDefPhy());
            int defBowDif = Mathf.Max(0, buff - chrTarget.GetDefBow());
            // Magic defense uses a floor 25 lower, so a druid at level 0 has a magic floor of 0
            // and gets 0 whenever DefMag is not negative.
            int defMagDif = Mathf.Max(0, (buff - 25) - chrTarget.GetDefMag());

            // All three buffs are added even when their amount is 0.
            mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.DPHY, defPhyDif, 1));
            mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.DBOW, defBowDif, 1));
            mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.DMAG, defMagDif, 1));

            mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_SHIELD, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, false);
            // The shown Def value is the larger of the magic and bow gaps; the physical gap is not
            // part of it.
            mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), "Def", Mathf.Max(defMagDif, defBowDif), true, false);
        }
        catch {}
    }
}
