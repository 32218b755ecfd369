/// <summary>
/// A melee foe skill that queues a half step toward the target, then two hits, then a half step
/// back to the actor's own tile. Each hit is an attack frame sequence, a weapon effect and a queued
/// attack. Damage per hit is a level-dependent share of Atk, and the attack counters are lowered by
/// one before queuing. GetName gives the skill another label for spear wielders and wolves.
/// </summary>
public class SPMDoubleStrike : SPM {
	
	private SPMDoubleStrike (SystemRegistry reg, int id) : base (reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 1;
		this.aoeType = 1;
		// This starting cost is overwritten whenever GetMP runs.
		this.mp = 16;
		name = "Quick Blades";
		description = "Two attacks in a row with 52% Atk damage each";
		description2 = "+1: 55% damage    +2: 60% damage    +3: 66% damage";
	}
	
	private static SPMDoubleStrike singleton = null;
	
	public static SPMDoubleStrike Create (SystemRegistry reg, int id)
	{
		if (singleton == null) {
			singleton = new SPMDoubleStrike (reg, id);
		}
		return singleton;
	}

    public override string GetName(Char chr) {
        // A null character gets the plain name. The spear check comes before the class check, so a
        // wolf holding spears is shown as "Quick Strikes".
        if (chr == null) {
            return name;
        } else if (chr.GetWpnCatalogId() == Item.CATALOG_ID_SPEARS) {
			return "Quick Strikes";
        } else if (chr.GetClassId() == ClassId.CLASS_WOLF) {
            return "Rabid Bite";
		} else {
			return name;
		}
	}

	public override int GetMP (Char chr)
	{
		int spmLevel = GetSkillLevel(chr);
		// MP cost by level is 14, 18, 26 and 36.
		switch (spmLevel) {
		case 3:
			mp = 36;
			break;
		case 2:
			mp = 26;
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
	
	protected override void ExecuteSPM (Char chrActor, Coord target, bool flagPlaySound)
	{
		try {
			int relDmg;
			// The per-hit share is 52, 55, 60 or 66% of Atk. Atk 40 at level 3 gives 26 per hit.
			switch (GetSkillLevel (chrActor)) {
			case 3:
				relDmg = 66;
				break;
			case 2:
				relDmg = 60;
				break;
			case 1:
				relDmg = 55;
				break;
			default:
				relDmg = 52;
				break;
			}
			int dmg = chrActor.GetAtk () * relDmg / 100;
			
			Char chrTarget = mReg.charList.Get (target);
			// The counters drop by one once, while two attacks follow.
			chrActor.statNoOfAttacks--;
			chrTarget.statNoOfTimesAttacked--;
			if (chrActor.IsAlly ()) {
				mReg.sm.GetCurrentScenarioStats ().statNoOfAttacks--;
			}
			if (chrTarget.IsAlly ()) {
				mReg.sm.GetCurrentScenarioStats ().statNoOfTimesAttacked--;
			}
			// The half step goes toward the target's coordinates. The return half step at the end
			// uses the actor's own coordinates, so the two must stay around the hit loop.
			mReg.cmdQueue.HalfStep (chrActor, chrTarget.GetX (), chrTarget.GetY ());
			for (int i=0; i<2; i++) {
				mReg.cmdQueue.StartFrameSequenceAttack (chrActor, chrTarget.GetXY ());
				mReg.cmdQueue.AddEffect (chrActor, EffectFactory.GetWpnRelatedEffectId (chrActor), flagPlaySound, chrTarget.GetX (), chrTarget.GetY (), chrActor.GetXY (), null, null, false);
				// The effect id is -1 because the weapon effect is queued just above. The flag (i
				// == 1) is true only for the second hit.
				mReg.cmdQueue.AttackQueued (chrActor, chrTarget, dmg, chrActor.GetAtkType (), -1, (i == 1), true, true);
			}
			mReg.cmdQueue.HalfStep (chrActor, chrActor.GetX (), chrActor.GetY ());
		} catch {
		}
	}
	
}
