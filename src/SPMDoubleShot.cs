/// <summary>
/// A ranged foe skill that fires two shots at one target. Each shot deals a level-dependent share
/// of Atk. The first shot goes through cmdQueue.Attack and the second through AttackQueued, with
/// the sixth argument false and then true. Before either is queued, the attack counters of actor,
/// target and scenario are each lowered by one.
/// </summary>
public class SPMDoubleShot : SPM {
	
	private SPMDoubleShot (SystemRegistry reg, int id) : base (reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 5;
		this.aoeType = 1;
		// This starting cost is overwritten whenever GetMP runs.
		this.mp = 16;
		name = "Quick Shots";
		description = "Two bow shots in a row with 52% Atk damage each";
		description2 = "+1: 55% damage    +2: 60% damage    +3: 66% damage";
	}
	
	private static SPMDoubleShot singleton = null;
	
	public static SPMDoubleShot Create (SystemRegistry reg, int id)
	{
		if (singleton == null) {
			singleton = new SPMDoubleShot (reg, id);
		}
		return singleton;
	}
	
	public override int GetMP (Char chr)
	{
		int spmLevel = GetSkillLevel(chr);
		// MP cost by level is 18, 22, 28 and 36.
		switch (spmLevel) {
		case 3:
			mp = 36;
			break;
		case 2:
			mp = 28;
			break;
		case 1:
			mp = 22;
			break;
		default:
			mp = 18;
			break;
		}
		return mp;
	}
	
	protected override void ExecuteSPM (Char chrActor, Coord target, bool flagPlaySound)
	{
		try {
			int relDmg;
			// The per-shot share is 52, 55, 60 or 66% of Atk. Atk 50 at level 2 gives 30 per shot,
			// 60 in total.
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
			mReg.cmdQueue.Attack (chrActor, chrTarget, dmg, chrActor.GetAtkType (), EffectFactory.GetWpnRelatedEffectId (chrActor), false, true, true);
			mReg.cmdQueue.AttackQueued (chrActor, chrTarget, dmg, chrActor.GetAtkType (), EffectFactory.GetWpnRelatedEffectId (chrActor), true, true, true);
		} catch {
		}
	}
	
}
