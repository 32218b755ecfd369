/// <summary>
/// A self skill that rolls against a hide chance, which is 100 minus mReg.ce.GetHideFailureChance
/// for the actor's own tile and skill level. On success it queues a stealth effect and then sets
/// the actor hidden. On failure it queues a failure popup that names the chance. GetName and
/// GetDescription give some creature classes their own wording. GetCursorText previews the same
/// chance.
/// </summary>
public class SPMHide : SPM {
	
	private SPMHide (SystemRegistry reg, int id) : base (reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FRIEND;
		this.aiUsage = true;
		this.rangeType = 0;
		this.aoeType = 1;
		this.mp = 5;
		name = "Hide";
		description = "The unit hides in plain sight. Nearby enemies lower success rate";
		description2 = "+1, +2, +3: Increased success rate";
	}
	
	private static SPMHide singleton = null;
	
	public static SPMHide Create (SystemRegistry reg, int id)
	{
		if (singleton == null) {
			singleton = new SPMHide (reg, id);
		}
		return singleton;
	}
	
	public override string GetName (Char chr) {
		if (chr == null) {
			return name;
		} else if (chr.GetClassId() == 50) {
			return "Prowl";
        } else if (chr.GetClassId() == ClassId.CLASS_SPIDER || chr.GetClassId() == ClassId.CLASS_SPIDER_BLACK) {
            return "Lie In Wait";
		} else {
			return name;
		}
	}
	
	public override string GetDescription (Char chr) {
		if (chr == null) {
			return description;
		} else if (chr.GetClassId() == 50) {
			// Only class id 50 has its own description. Spiders keep the default text.
			return "The unit hides in search of prey. Nearby enemies lower success rate.";
		} else {
			return description;
		}
	}

	public override int GetMP (Char chr) 
	{
		// MP cost by level is 6, 8, 10 and 12.
		int spmLevel = GetSkillLevel(chr);
		switch (spmLevel) {
		case 3:
			mp = 12;
			break;
		case 2:
			mp = 10;
			break;
		case 1:
			mp = 8;
			break;
		default:
			mp = 6;
			break;
		}
		return mp;
	}

	public override string GetCursorText(Char chr) 
	{
		// The Min caps the preview at 100% when the failure chance is negative.
		return UnityEngine.Mathf.Min(100, 100 - mReg.ce.GetHideFailureChance(chr, chr.GetXY(), GetSkillLevel (chr))) + "%";
	}

	protected override void ExecuteSPM (Char chrActor, Coord target, bool flagPlaySound)
	{
		try {
			int randomVal = Randomizer.getInt (1, 100);
			// The chance is taken at the actor's own position, since the skill targets only the
			// caster's tile.
			int chance = 100 - mReg.ce.GetHideFailureChance (chrActor, chrActor.GetXY(), GetSkillLevel (chrActor));
			// A roll of 1 to 100 at or below the chance hides the unit; otherwise a "Failed" popup
			// is shown.
			if (randomVal <= chance) {
				mReg.cmdQueue.AddEffect (chrActor, EffectFactory.SPM_STEALTH, flagPlaySound, chrActor.GetX(), chrActor.GetY(), null, null, null, false);
				mReg.cmdQueue.SetHidden (chrActor, true);
			} else {
				// The popup appends the chance, for example " (70% success)".
				mReg.cmdQueue.AddEffect (chrActor, EffectFactory.BAS_FAILURE, flagPlaySound, chrActor.GetX(), chrActor.GetY(), " (" + chance + "% success)", null, null, false);
			}
		} catch {
		}
	}
	
}
