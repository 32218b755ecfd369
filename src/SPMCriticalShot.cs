/// <summary>
/// A single-target foe skill that first gives the actor a crit buff and then attacks with its Atk.
/// The buff raises the actor's crit chance up to the headshot chance from
/// mReg.ce.GetHeadshotChance. Create returns one shared instance, so the mp field written by GetMP
/// is shared by every character that uses it. GetCursorText shows the uncapped headshot chance.
/// ExecuteSPM caps that chance and may reduce it before turning it into the buff.
/// </summary>
public class SPMCriticalShot : SPM {

	private SPMCriticalShot (SystemRegistry reg, int id) : base (reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 7;
		this.aoeType = 1;
		name = "Head Shot";
		description = "A short-distance shot (Atk) with higher crit chance (Pow/2 %)";
		description2 = "+1: 110% Atk damage    +2: increased range    +3: +Pow% crit chance";
	}

	private static SPMCriticalShot singleton = null;

	public static SPMCriticalShot Create (SystemRegistry reg, int id)
	{
		// Only the first call builds the instance. Later calls return it unchanged and ignore
		// their reg and id arguments.
		if (singleton == null) {
			singleton = new SPMCriticalShot (reg, id);
		}
		return singleton;
	}

	public override int GetRangeType (Char actor)
	{
		// Level 2 and up switch from range type 7 to range type 5.
		if (GetSkillLevel (actor) >= 2) {
			return 5;
		}
		return 7;
	}

	public override int GetMP (Char chr)
	{
		int spmLevel = GetSkillLevel (chr);
		// MP cost by level is 14 at level 0 or any unlisted level, then 18, 22 and 34. The value
		// is also stored in the shared mp field.
		switch (spmLevel) {
		case 3:
			mp = 34;
			break;
		case 2:
			mp = 22;
			break;
		case 1:
			mp = 18;
			break;
		default:
			mp = 14;
			break;
		}
		return mp;
	}

	public override string GetCursorText (Char chr)
	{
		return mReg.ce.GetHeadshotChance (chr, SPMFactory.Create (mReg, SPMType.ID_CRITICAL_SHOT).GetSkillLevel (chr)) + "%";
	}

	protected override void ExecuteSPM (Char chrActor, Coord target, bool flagPlaySound)
	{
		try {
			int dmg = chrActor.GetAtk ();
			int spmLevel = GetSkillLevel (chrActor);
			// Every level from 1 to 3 uses 110% of Atk with integer division, so Atk 45 gives 49.
			// Level 0 keeps plain Atk.
			switch (spmLevel) {
			case 3:
				dmg = chrActor.GetAtk () * 110 / 100;
				break;
			case 2:
				dmg = chrActor.GetAtk () * 110 / 100;
				break;
			case 1:
				dmg = chrActor.GetAtk () * 110 / 100;
				break;
			default:
				break;
			}
			int critChance = mReg.ce.GetHeadshotChance (chrActor, SPMFactory.Create (mReg, SPMType.ID_CRITICAL_SHOT).GetSkillLevel (chrActor));
			// The chance is capped at 100 before the wounded-pride malus, so the malus can pull it
			// below 100 again.
			critChance = UnityEngine.Mathf.Min (100, critChance);
			// malus due to alert status
			if (chrActor.HasClassAbility (ClassAbility.WOUNDED_PRIDE)) {
				// The lower HP threshold is tested first, so only one malus applies: -35 below the
				// low-alert percentage, otherwise -10 below the wounded percentage.
				if (chrActor.GetHPPercent () < Char.HP_LOW_ALERT_PER_CENT)
					critChance -= 35;
				else if (chrActor.GetHPPercent () < Char.HP_WOUNDED_PER_CENT)
					critChance -= 10;
			}
			// The buff only adds the missing difference and never goes negative. A headshot chance
			// of 40 against a crit chance of 15 gives a buff of 25. A crit chance of 50 gives 0.
			int buffVal = UnityEngine.Mathf.Max (0, critChance - chrActor.GetCritChance ());
			mReg.buffList.AddBuff (new Buff (chrActor, chrActor.GetFaction (), Attributes.CRIT, buffVal, 1));
			Char chrTarget = mReg.charList.Get (target);
			mReg.ce.Attack (chrActor, chrTarget, dmg, chrActor.GetAtkType (), EffectFactory.GetWpnRelatedEffectId (chrActor), true, true, true);
		} catch {
		}
	}

}
