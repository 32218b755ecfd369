/// <summary>
/// A ranged foe skill that attacks at a level-dependent share of Atk and then rolls to remove the
/// actor from the field. On success it queues a teleport effect. It then either zeroes a non-pool
/// actor's HP or deactivates a pool actor. On failure it queues a failure effect. GetCursorText and
/// ExecuteSPM take the chance from the same mReg.ce.GetEscapeChance call.
/// </summary>
public class SPMEscapeShot : SPM {
	
	private SPMEscapeShot (SystemRegistry reg, int id) : base (reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 5;
		this.aoeType = 1;
		name = "Escape Shot";
		description = "Shoot (60% Atk) and try to escape. Low HP means high retreat chance.";
		description2 = "+1, +2, +3: Additional 10% Atk and 5% retreat chance for each stage";
	}
	
	private static SPMEscapeShot singleton = null;
	
	public static SPMEscapeShot Create (SystemRegistry reg, int id)
	{
		if (singleton == null) {
			singleton = new SPMEscapeShot (reg, id);
		}
		return singleton;
	}

	/// <summary>
	/// The name is the same for every character, including null.
	/// </summary>
	public override string GetName (Char chr) {
		return name;
	}

	public override int GetMP (Char chr) 
	{
		// Every level costs 10 MP.
		int spmLevel = GetSkillLevel(chr);
		switch (spmLevel) {
		case 3:
			mp = 10;
			break;
		case 2:
			mp = 10;
			break;
		case 1:
			mp = 10;
			break;
		default:
			mp = 10;
			break;
		}
		return mp;
	}

	public override string GetCursorText(Char chr) 
    {
        return mReg.ce.GetEscapeChance(chr, SPMFactory.Create(mReg, SPMType.ID_ESCAPE_SHOT).GetSkillLevel(chr)) + "%";
    }

    protected override void ExecuteSPM (Char chrActor, Coord target, bool flagPlaySound)
	{
		try {
			Char chrTarget = mReg.charList.Get (target);
			int relDmg;
			// The share is 60, 70, 80 or 90% of Atk. Atk 50 at level 1 gives 35.
			switch (GetSkillLevel (chrActor)) {
			case 3:
				relDmg = 90;
				break;
			case 2:
				relDmg = 80;
				break;
			case 1:
				relDmg = 70;
				break;
			default:
				relDmg = 60;
				break;
			}
			int dmg = chrActor.GetAtk () * relDmg / 100;
			int chanceToEscape = mReg.ce.GetEscapeChance (chrActor, SPMFactory.Create (mReg, SPMType.ID_ESCAPE_SHOT).GetSkillLevel (chrActor));
			bool flagEscaped = false;
			// The escape succeeds when the roll from 1 to 100 is at or below the escape chance.
			// With a chance of 30, any roll above 30 fails.
			if (Randomizer.getInt (1, 100) <= chanceToEscape) {
				flagEscaped = true;
			}
			// The attack is made before the escape is queued. The inverted escape flag is passed
			// as the sixth argument, so it is true only when the escape failed.
			mReg.ce.Attack (chrActor, chrTarget, dmg, chrActor.GetAtkType (), EffectFactory.GetWpnRelatedEffectId (chrActor), !flagEscaped, true, true);
			if (flagEscaped) {
				mReg.cmdQueue.AddEffectLowPrio (chrActor, EffectFactory.SPM_TELEPORT, flagPlaySound, chrActor.GetX (), chrActor.GetY (), null, null, null, false);
				if (!chrActor.IsPoolCharacter ()) { // Deactivate lowest to avoid muzzling of warp effect
					// The HP change subtracts the actor's whole current HP, taking it to zero.
					mReg.cmdQueue.DoHPChangeLowestPrio (chrActor, chrActor, -chrActor.GetHP (), false);
				} else if (chrActor.IsPoolCharacter () && chrActor != null) {
					mReg.cmdQueue.DeactivateCharacter (chrActor);
				}
			} else {
				mReg.cmdQueue.AddEffectLowPrio (chrActor, EffectFactory.BAS_FAILURE, flagPlaySound, chrActor.GetX (), chrActor.GetY (), null, null, null, false);
			}
		} catch {
		}
	}
}
