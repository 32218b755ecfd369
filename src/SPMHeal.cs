/// <summary>
/// A friendly single-target skill that heals a random amount around Pow times a level multiplier.
/// The amount is capped by the target's missing HP, and 0 is used when the target is already above
/// max. It then records healing statistics and raises the actor's aggro. It queues heal effects, an
/// HP popup and the low-priority HP change. At level 3 it also clears the target's negative
/// conditions directly.
/// </summary>
public class SPMHeal : SPM {
	
	private SPMHeal (SystemRegistry reg, int id) : base (reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FRIEND;
		this.aiUsage = true;
		this.rangeType = 11;
		this.aoeType = 1;
		name = "Heal";
		description = "Restores hit points of a single target (1.5 x Pow)";
		description2 = "+1: 2 x Pow    +2: 3 x Pow    +3: Remove status effects";
	}

	private static SPMHeal singleton = null;

	public static SPMHeal Create (SystemRegistry reg, int id)
	{
		if (singleton == null) {
			singleton = new SPMHeal (reg, id);
		}
		return singleton;
	}
	
	public override int GetMP (Char chr) 
	{				
		// MP cost by level is 10, 14, 20 and 28.
		int spmLevel = GetSkillLevel(chr);
		switch (spmLevel) {
		case 3:
			mp = 28;
			break;
		case 2:
			mp = 20;
			break;
		case 1:
			mp = 14;
			break;
		default:
			mp = 10;
			break;
		}
		return mp;
	}

	protected override void ExecuteSPM (Char chrActor, Coord target, bool flagPlaySound)
	{
		try {
			Char chrTarget = mReg.charList.Get (target);
			float healMultiplier;
			// Levels 2 and 3 share the 3x multiplier. Level 3's gain is the condition removal
			// further down.
			switch (GetSkillLevel(chrActor)) {
			case 2:
			case 3:
				healMultiplier = 3;
				break;
			case 1:
				healMultiplier = 2;
				break;
			default:
				healMultiplier = 1.5f;
				break;
			}	
			// The roll spans 90% to 110% of Pow times the multiplier, each bound truncated to an
			// integer. Pow 20 at level 0 gives 30 and a range of 27 to 33.
			int healVal = Randomizer.getInt((int)(chrActor.GetPow()*healMultiplier*90f)/100, (int)(chrActor.GetPow()*healMultiplier*110f)/100);
			// The heal is limited to the missing HP. HPMax 100 and HP 90 cap any roll at 10.
			int hpChange = UnityEngine.Mathf.Min (healVal, chrTarget.GetHPMax () - chrTarget.GetHP ());
			
			// Above max, the Min would go negative, so the change is forced to 0.
			if (chrTarget.GetHP () > chrTarget.GetHPMax ()) {
				hpChange = 0;
			}
			chrActor.statHealingDone += hpChange;
			if (chrActor.IsAlly()) {
				mReg.sm.GetCurrentScenarioStats ().statHealingAlly += hpChange;
			}
			if (Faction.IsWarBetween (Faction.ALLY, chrActor.GetFaction ())) {
				mReg.sm.GetCurrentScenarioStats ().statHealingEnemy += hpChange;
			}
			if (chrTarget.IsAlly ()) {
				chrTarget.statHealingReceived += hpChange;
			}
			// Aggro rises by four fifths of the healed amount, so 10 HP adds 8.
			chrActor.IncAgg (hpChange*4/5);
			// Only staff wielders play the attack animation toward the target.
			if (chrActor.GetWpnCatalogId() == Item.CATALOG_ID_STAFFS) {
				mReg.cmdQueue.StartFrameSequenceAttack (chrActor, target);
			}
			mReg.cmdQueue.AddEffect (chrActor, EffectFactory.SPM_HEAL, flagPlaySound, chrTarget.GetX (), chrTarget.GetY (), null, null, null, true);
			mReg.cmdQueue.AddEffect (chrActor, EffectFactory.SPM_HEAL_GREEN, flagPlaySound, chrTarget.GetX (), chrTarget.GetY (), null, null, null, true);
			mReg.cmdQueue.AddEffectLowPrio (chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chrTarget.GetX (), chrTarget.GetY (), "HP", hpChange, true, false);		
			if (GetSkillLevel (chrActor) >= 3) {
				// Conditions are cleared directly here, not through cmdQueue, so this happens
				// before the queued HP change.
				chrTarget.RemoveAllNegativeConditions ();
			}
			mReg.cmdQueue.DoHPChangeLowPrio (chrActor, chrTarget, hpChange, false);
		} catch {
		}
	}
}
