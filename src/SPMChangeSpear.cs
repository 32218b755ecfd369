/// <summary>
/// Implements a self skill that toggles the actor's attack type between the physical and magic
/// constants and plays the item drop sound, without queuing any visual effect. Its MP cost falls
/// with skill level and reaches 0 at level 3. Create returns one shared instance.
/// </summary>
public class SPMChangeSpear : SPM {
    private SPMChangeSpear(SystemRegistry reg, int id) : base(reg) {
        this.id = id;
        targetType = TARGET_TYPE_FRIEND;
        aiUsage = false;
        rangeType = 0;
        aoeType = 1;
        mp = 0;
        name = "New Spear";
        description = "Switches between physical and magical damage";
        description2 = "+1, +2, +3: Required MP decreased";
    }

    private static SPMChangeSpear singleton = null;

    public static SPMChangeSpear Create(SystemRegistry reg, int id) {
        if (singleton == null) {
            singleton = new SPMChangeSpear(reg, id);
        }
        return singleton;
    }

    public override int GetMP(Char chr) {
        switch (GetSkillLevel(chr)) {
            case 3:
                mp = 0;
                break;
            case 2:
                mp = 14;
                break;
            case 1:
                mp = 24;
                break;
            default:
                mp = 30;
                break;
        }
        return mp;
    }

    protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
        try {
            // Any attack type other than physical becomes physical, so only a physical type
            // switches to magic.
            int atkType = (chrActor.GetAtkType() == Item.ATK_TYPE_PHY) ? Item.ATK_TYPE_MAG : Item.ATK_TYPE_PHY;

            // The change is made on the actor at once rather than through the command queue.
            chrActor.SetAtkType(atkType);
            mReg.mgrSound.PlaySound(GameConfiguration.SOUND_ITEM_DROP);
        }
        catch {} 
    }
}
