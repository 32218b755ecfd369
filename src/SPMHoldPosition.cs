/// <summary>
/// A friendly self skill that turns a level-dependent share of the actor's Pow into two buffs on
/// the target. The first is a retaliation buff of four times the bonus, with a buff argument of 2.
/// The second is a D-Phy buff, with an argument of 1, that never raises D-Phy past 70. Any existing
/// retaliation buffs are removed first. Popups then show both values.
/// </summary>
public class SPMHoldPosition : SPM {

	private SPMHoldPosition (SystemRegistry reg, int id) : base (reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FRIEND;
		this.aiUsage = true;
		this.rangeType = 0;
		this.aoeType = 1;
		name = "Counter";
		description = "Increases retaliation damage for 2 turns and D-Phy for 1 turn (Pow)";
		description2 = "+1, +2, +3: Increased Ret and D-Phy";
	}
	
	private static SPMHoldPosition singleton = null;
	
	public static SPMHoldPosition Create (SystemRegistry reg, int id)
	{
		if (singleton == null) {
			singleton = new SPMHoldPosition (reg, id);
		}
		return singleton;
	}
	
	public override int GetMP (Char chr)
	{
		// MP cost by level is 8, 12, 18 and 24.
		int spmLevel = GetSkillLevel(chr);
		switch (spmLevel) {
		case 3:
			mp = 24;
			break;
		case 2:
			mp = 18;
			break;
		case 1:
			mp = 12;
			break;
		default:
			mp = 8;
			break;
		}
		return mp;
	}

	protected override void ExecuteSPM (Char chrActor, Coord target, bool flagPlaySound)
	{
		try {
			Char chrTarget = mReg.charList.Get (target);
			int bonus;
			// The bonus is 20, 25, 35 or 45% of Pow. Pow 40 at level 1 gives 10.
			switch (GetSkillLevel (chrActor)) {
			case 3:
				bonus = chrActor.GetPow () * 45 / 100;
				break;
			case 2:
				bonus = chrActor.GetPow () * 35 / 100;
				break;
			case 1:
				bonus = chrActor.GetPow () * 25 / 100;
				break;
			default:
				bonus = chrActor.GetPow () * 20 / 100;
				break;
			}
			// D-Phy may only rise up to 70. A target at 65 gets at most 5, and one at 70 or more
			// gets 0.
			int effectiveDefBonus = UnityEngine.Mathf.Min (bonus, UnityEngine.Mathf.Max (0, 70 - chrTarget.GetDefPhy ()));
			// A bonus of 10 becomes a 40 retaliation buff.
			int retBonus = bonus * 4;
			// Only retaliation buffs are cleared, so recasting replaces the old one instead of
			// stacking. The D-Phy buff is added without clearing.
			mReg.buffList.RemoveBuffs (chrTarget, Attributes.RETALIATE);
			mReg.buffList.AddBuff (new Buff (chrTarget, chrActor.GetFaction (), Attributes.RETALIATE, retBonus, 2));
			mReg.buffList.AddBuff (new Buff (chrTarget, chrActor.GetFaction (), Attributes.DPHY, effectiveDefBonus, 1));
			mReg.cmdQueue.AddEffect (chrActor, EffectFactory.SPM_SPEAR_WALL, flagPlaySound, chrTarget.GetX (), chrTarget.GetY (), null, null, null, false);
			mReg.cmdQueue.AddEffect (chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE_QUICK, flagPlaySound, chrTarget.GetX (), chrTarget.GetY (), "Ret%", retBonus, false, false);
			mReg.cmdQueue.AddEffect (chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE_QUICK, flagPlaySound, chrTarget.GetX (), chrTarget.GetY (), "D-Phy%", effectiveDefBonus, false, false);
		} catch {
		}
	}
}
