/// <summary>
/// A foe skill that deals Pow-based damage and gives part of it back to the actor as HP. The
/// drained amount is limited three ways: by the dealt damage, by the target's remaining HP, and by
/// room up to 2.5 times the actor's HP max. It also updates healing statistics and aggro. The drain
/// effect and attack are queued first, and the HP popup and HP gain are queued at lowest priority.
/// </summary>
public class SPMDrainLife : SPM {
	
	private SPMDrainLife (SystemRegistry reg, int id) : base (reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 3;
		this.aoeType = 1;
		this.mp = 10;
		name = "Drain Life";
		description = "Weapon based damage that absorbs hit points (Pow)";
		description2 = "+1, +2: More hitpoints absorbed    +3: Ignore defense of all units";
	}

	private static SPMDrainLife singleton = null;

	public static SPMDrainLife Create (SystemRegistry reg, int id)
	{
		if (singleton == null) {
			singleton = new SPMDrainLife (reg, id);
		}
		return singleton;
	}
	
	public override int GetMP (Char chr) 
	{
		int spmLevel = GetSkillLevel(chr);
		switch (spmLevel) {
		case 3:
			mp = 32;
			break;
		case 2:
			mp = 28;
			break;
		case 1:
			mp = 24;
			break;
		default:
			mp = 20;
			break;
		}
		return mp;
	}
	
	protected override void ExecuteSPM (Char chrActor, Coord target, bool flagPlaySound)
	{
		try {
			Char chrTarget = mReg.charList.Get (target);
			// relDmg is in tenths of Pow and relHPDrained is a percentage of the damage. Levels 0
			// to 3 use 7, 8, 9 and 9 for relDmg and 50, 55, 65 and 65% for the drain. Level 3 also
			// switches to pierce damage.
			int relDmg = 7;
			int relHPDrained = 50;
			int dmgType = chrActor.GetAtkType ();
			if (GetSkillLevel(chrActor) >= 3) {
				dmgType = Item.ATK_TYPE_PIERCE;
				relDmg = 9;
				relHPDrained = 65;
			}
			else if (GetSkillLevel(chrActor) == 2) {
				relDmg = 9;
				relHPDrained = 65;
			}
			else if (GetSkillLevel(chrActor) == 1) {
				relDmg = 8;
				relHPDrained = 55;
			}
			// Pow 40 at level 0 gives a base of 40 * 7 / 10 = 28, before CalculateEffectiveDamage
			// adjusts it for the target.
			Damage dmg = mReg.ce.CalculateEffectiveDamage (chrActor, chrTarget, chrActor.GetPow () * relDmg / 10, dmgType, true);
			// An effective damage of 28 at 50% drains 14. A target with only 10 HP left caps it at
			// 10.
			int hpDrained = UnityEngine.Mathf.Min (dmg.amount * relHPDrained / 100, chrTarget.GetHP ());
			// The actor's HP may rise to 2.5 times its max. HPMax 100 and HP 240 leave room for
			// 10. An actor already above that cap drains 0 because of the outer Max.
			hpDrained = UnityEngine.Mathf.Max (0, UnityEngine.Mathf.Min (hpDrained, (int)(chrActor.GetHPMax () * 2.5f) - chrActor.GetHP ()));
			// Aggro rises by two fifths of the drain, so 14 HP drained adds 5.
			chrActor.IncAgg (hpDrained*2/5);
			chrActor.statHealingDone += hpDrained;
			if (chrActor.IsAlly ()) {
				mReg.sm.GetCurrentScenarioStats ().statHealingAlly += hpDrained;
			}
			// The enemy-healing statistic counts drains by any faction at war with the ally
			// faction.
			if (Faction.IsWarBetween (Faction.ALLY, chrActor.GetFaction ())) {
				mReg.sm.GetCurrentScenarioStats ().statHealingEnemy += hpDrained;
			}
			if (chrTarget.IsAlly ()) {
				chrTarget.statHealingReceived += hpDrained;
			}
			mReg.cmdQueue.AddEffect (chrActor, EffectFactory.SPM_DRAIN_LIFE, flagPlaySound, chrTarget.GetX (), chrTarget.GetY (), null, null, true, true);
			// The attack uses the already computed damage so the drained amount matches what is
			// dealt.
			mReg.ce.AttackWithPrecalculatedDmg (chrActor, chrTarget, dmg.amount, dmg.flagCritical, EffectFactory.SPM_SKULL, true, true);
			// The lowest priority puts the HP popup and the HP gain after the queued attack.
			mReg.cmdQueue.AddEffectLowestPrio (chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chrActor.GetX (), chrActor.GetY (), "HP", hpDrained, true, false);
			mReg.cmdQueue.DoHPChangeLowestPrio (chrActor, chrActor, hpDrained, true); 
		} catch {
		}
	}
}
