/// <summary>
/// A foe skill that hits the tiles sharing an edge with the chosen position at a level-dependent
/// share of Atk. Execute is overridden to build the four neighbouring tiles and skip empty ones. It
/// also skips units excluded by the friendly-fire option and runs ExecuteSPM for each remaining
/// unit. It grants tactics EXP once, takes it back for each non-hostile unit hit, and then deducts
/// MP and resets the used skill once.
/// </summary>
public class SPMSpinAttack : SPM {
	
	private SPMSpinAttack (SystemRegistry reg, int id) : base (reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 0;
		this.aoeType = 2;
		// This starting cost is overwritten whenever GetMP runs.
		this.mp = 9;
		name = "Spin Attack";
		description = "A sweeping blow to all adjacent fields with 75% damage (Atk)";
		description2 = "+1: 85% damage    +2: 95% damage    +3: 110% damage";
	}
	
	private static SPMSpinAttack singleton = null;
	
	public static SPMSpinAttack Create (SystemRegistry reg, int id)
	{
		if (singleton == null) {
			singleton = new SPMSpinAttack (reg, id);
		}
		return singleton;
	}
	
	public override int GetMP (Char chr)
	{
		// MP cost by level is 15, 18, 22 and 26.
		int spmLevel = GetSkillLevel(chr);
		switch (spmLevel) {
		case 3:
			mp = 26;
			break;
		case 2:
			mp = 22;
			break;
		case 1:
			mp = 18;
			break;
		default:
			mp = 15;
			break;
		}
		return mp;
	}

	protected override void ExecuteSPM (Char chrActor, Coord target, bool flagPlaySound)
	{
		try {
			// The actor's own tile is never struck.
			if (chrActor.GetXY().Equals(target)) {
				return;
			}
			int relDmg;
			// The share is 75, 85, 95 or 110% of Atk. Atk 40 at level 3 gives 44 per unit.
			switch (GetSkillLevel (chrActor)) {
			case 3:
				relDmg = 110;
				break;
			case 2:
				relDmg = 95;
				break;
			case 1:
				relDmg = 85;
				break;
			default:
				relDmg = 75;
				break;
			}
			// Units that mReg.ce.CanAttack rejects are skipped.
			if (mReg.ce.CanAttack (chrActor, target)) {
				mReg.ce.Attack (chrActor, mReg.charList.Get (target), chrActor.GetAtk () * relDmg / 100, chrActor.GetAtkType (), EffectFactory.GetWpnRelatedEffectId (chrActor), false, true, true);
			}
		} catch {
		}
	}
	
	public override void Execute (Char chrActor, Coord posTarget)
	{
		// These are the four tiles directly above, right of, below and left of posTarget.
		CoordList list = new CoordList ();
		list.Add(new Coord(posTarget.GetX(),posTarget.GetY()-1));
		list.Add(new Coord(posTarget.GetX()+1,posTarget.GetY()));
		list.Add(new Coord(posTarget.GetX(),posTarget.GetY()+1));
		list.Add(new Coord(posTarget.GetX()-1,posTarget.GetY()));
		int noOfTargets = list.GetSize ();
		// tactics EXP
		chrActor.SetExp (chrActor.GetExp () + mReg.ce.GetExpForAction (chrActor));
		for (int i=0; i<noOfTargets; i++) {
			Coord posCurrTarget = list.Get (i);
			Char chrCurrTarget = mReg.charList.Get (posCurrTarget);
			// Empty tiles are skipped. The affected-unit counters rise before the friendly-fire
			// checks, so units skipped there are still counted.
			if (chrCurrTarget != null) {
				chrActor.statUnitsAffectedBySkills++;
				if (chrActor.IsAlly ()) {
					mReg.sm.GetCurrentScenarioStats ().statAlliesAffectedBySkills++;
				}
				if (chrActor.IsEnemy ()) {
					mReg.sm.GetCurrentScenarioStats ().statEnemiesAffectedBySkills++;
				}
				// With TSST_2, every occupied tile is hit. With TSST_0, a foe skill passes over
				// units not at war with the actor.
				if (GameOptions.flagFriendlyFire != GameOptions.TSST_2_ENABLE_FF_AND_SUPPORT) {
					if (GetTargetType () == TARGET_TYPE_FRIEND && Faction.IsWarBetween (chrActor.GetFaction (), chrCurrTarget.GetFaction ()) && id != SPMType.ID_CHANGE_POSITIONS) {
						continue;
					}
					if (GameOptions.flagFriendlyFire == GameOptions.TSST_0_DISABLE_FF && GetTargetType () == SPM.TARGET_TYPE_FOE && !Faction.IsWarBetween (chrActor.GetFaction (), chrCurrTarget.GetFaction ())) {
						continue;
					}
				}
				ExecuteSPM (chrActor, posCurrTarget, true);
				// Each non-hostile unit hit removes one action's EXP. Hitting one ally and one foe
				// leaves the actor with no net tactics EXP.
				if (!Faction.IsWarBetween (chrActor.GetFaction (), chrCurrTarget.GetFaction ()) && GetTargetType () == TARGET_TYPE_FOE) { // tactics EXP
					chrActor.SetExp (chrActor.GetExp () - mReg.ce.GetExpForAction (chrActor));
				}
			}
		}
		// MP is charged once for the whole spin, using the skill recorded as used by the actor.
		chrActor.SetMP (chrActor.GetMP () - chrActor.GetSPMUsed ().GetMP (chrActor));
		mReg.cmdQueue.ResetSPMUsed (chrActor);
	}
}
