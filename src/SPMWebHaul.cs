/// <summary>
/// Skill that pulls a target next to the actor, attacks it and at level 3 may lower its movement.
/// </summary>
public class SPMWebHaul 
  : SPM
{
	private static SPMWebHaul singleton = null;
	
	private SPMWebHaul(SystemRegistry reg, int id)
		: base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 8;
		this.aoeType = 1;
		this.name = "Web Haul";
		this.description = "Pulls an enemy close to the unit (90% Atk)";
		this.description2 = "+1: 100% Atk    +2: 110% Atk    +3: decreased Mov";
	}
	
	public static SPMWebHaul Create(SystemRegistry reg, int id)
	{
		// One shared instance: reg and id from the first call are kept for all later calls.
		if (null == singleton)
		{
			singleton = new SPMWebHaul(reg, id);
		}
		return singleton;
	}
	
	/// <summary>
	/// Cost by skill level: 14, 16, 18, 22 for levels 0 to 3; any other level costs 14.
	/// </summary>
	public override int GetMP(Char chr)
	{
		switch (this.GetSkillLevel(chr))
		{
			case 3:
				mp = 22;
				break;
			case 2:
				mp = 18;
				break;
			case 1:
				mp = 16;
				break;
			default:
				mp = 14;
				break;
		}
		return mp;
	}
	
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
    try
    {
      Char chrTarget = mReg.charList.Get(target);
      mReg.cmdQueue.StartFrameSequenceAttackHigh(chrActor, target);
      
      // LOGIC move enemy next to actor
      // don't move " OntoPosition" as most web users cannot switch position with allies
			Coord dragPosition = GetDragOntoPosition(chrActor.GetXY(), target);

      mReg.cmdQueue.AddEffectPrioHigh(chrActor, EffectFactory.ATK_FIRE_MISSILE, flagPlaySound, target.GetX(), target.GetY(), chrActor.GetXY(), "ef_web.png", (byte)0, true);
      mReg.cmdQueue.MoveTo(chrTarget, dragPosition.GetX(), dragPosition.GetY(), 0.03f);

			// LOGIC apply damage - 90 100 110
			int atk = 0;
			// Levels 0, 1, 2 and 3 give 90%, 100%, 110% and 110% of Atk with integer division,
			// e.g. Atk 25 at level 0 gives 22. Any other level leaves atk at 0.
			switch (GetSkillLevel(chrActor))
			{
				case 0: atk = (chrActor.GetAtk() * 90) / 100; break;
				case 1: atk = (chrActor.GetAtk() * 100) / 100; break;
				case 2:
				case 3: atk = (chrActor.GetAtk() * 110) / 100; break;
			}
      mReg.cmdQueue.Attack(chrActor, chrTarget, atk, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), false, true, true);
			// LOGIC agg again! Half of the physical attack received
			chrActor.IncAgg(chrActor.GetAtk() / 2);

			// LOGIC apply speed drop on level 3 only
			if (GetSkillLevel(chrActor) >= 3 && !chrTarget.HasClassAbility(ClassAbility.UNSTOPPABLE))
			{
				// Slows by 1, or by a random 1 to 2 when the target's Mov is 5 or more; targets
				// with UNSTOPPABLE are exempt.
				int movDec = -1; if (chrTarget.GetMovRange() >= 5) { movDec = -Randomizer.getInt(1, 2); }
				mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.MOV_RG, movDec, 1));
        mReg.cmdQueue.AddEffectLowestPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, dragPosition.GetX(), dragPosition.GetY(), "Mov", movDec, true, true);
      }
    } catch { }
  }

	// very similar formulation as in GetPushFromPosition
	public static Coord GetDragOntoPosition(Coord from, Coord target)
  {
    Coord dragPos = new Coord();

    if (from.GetX() < target.GetX())
      dragPos.Set(from.GetX() + 1, from.GetY());
    if (from.GetX() > target.GetX())
      dragPos.Set(from.GetX() - 1, from.GetY());
    if (from.GetY() < target.GetY())
      dragPos.Set(from.GetX(), from.GetY() + 1);
    if (from.GetY() > target.GetY())
      dragPos.Set(from.GetX(), from.GetY() - 1);

    return dragPos;
  }
}
