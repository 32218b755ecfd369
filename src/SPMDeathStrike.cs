/// <summary>
/// A melee foe skill that works out normal Atk damage against the target. If a kill roll succeeds,
/// it replaces that damage with the target's full current HP and marks the hit critical. Create
/// hands out one shared instance. GetCursorText shows the same mReg.ce.GetKillChance value that
/// ExecuteSPM rolls against.
/// </summary>
public class SPMDeathStrike : SPM {
	
	private SPMDeathStrike (SystemRegistry reg, int id) : base (reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 1;
		this.aoeType = 1;
		name = "Death Strike";
		description = "An attack (Atk) with a small chance (Pow) to kill an opponent";
		description2 = "+1, +2, +3: Increased kill chance";
	}
	
	private static SPMDeathStrike singleton = null;
	
	public static SPMDeathStrike Create (SystemRegistry reg, int id)
	{
		if (singleton == null) {
			singleton = new SPMDeathStrike (reg, id);
		}
		return singleton;
	}
	
	public override int GetMP (Char chr)
	{
		// MP cost by level is 16, 24, 32 and 44. Any unlisted level falls to 16.
		int spmLevel = GetSkillLevel(chr);
		switch (spmLevel) {
		case 3:
			mp = 44;
			break;
		case 2:
			mp = 32;
			break;
		case 1:
			mp = 24;
			break;
		default:
			mp = 16;
			break;
		}
		return mp;
	}
	
	public override string GetCursorText (Char chr)
	{
		return mReg.ce.GetKillChance (chr, SPMFactory.Create (mReg, SPMType.ID_DEATH_STRIKE).GetSkillLevel (chr)) + "%";
	}

	protected override void ExecuteSPM (Char chrActor, Coord target, bool flagPlaySound)
	{
		try {
			Char chrTarget = mReg.charList.Get (target);
			int relDmg = 100;
			// relDmg 100 keeps full Atk. The damage is computed here, ahead of the attack, so the
			// kill roll can overwrite it.
			Damage dmg = mReg.ce.CalculateEffectiveDamage (chrActor, chrTarget, chrActor.GetAtk () * relDmg / 100, chrActor.GetAtkType (), true);
			// The kill succeeds when the roll from 1 to 100 is at or below the kill chance. With a
			// chance of 12, a roll of 12 kills and a roll of 13 does not.
			if (Randomizer.getInt (1, 100) <= mReg.ce.GetKillChance (chrActor, GetSkillLevel (chrActor))) {
				dmg.flagCritical = true;
				// Setting the amount to the target's current HP makes the hit take exactly what is
				// left.
				dmg.amount = chrTarget.GetHP ();
			}
			// The precalculated variant is used so the overwritten amount and critical flag are
			// applied as they stand.
			mReg.ce.AttackWithPrecalculatedDmg (chrActor, chrTarget, dmg.amount, dmg.flagCritical, EffectFactory.GetWpnRelatedEffectId (chrActor), true, true);
		} catch {
		}
	}
}
