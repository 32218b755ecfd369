/*
 * Flurry lands three strikes in a row on one foe, each dealing the same Pow and Atk blend, with
 * the Pow share rising by skill level. ExecuteSPM computes the damage once and steps the actor
 * halfway toward the target. It then queues three weapon effects and attacks, and steps back. The
 * attack counters for the actor, the target and the scenario are lowered by two up front.
 */
using UnityEngine;
using System;

public class SPMFlurry : SPM
{
	private SPMFlurry(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		
		this.rangeType = 1;
		this.aoeType = 1;
		
		this.name = "Flurry";
		this.description = "3 strikes in a row with 30% Pow + 30% Atk damage each";
		this.description2 = "+1: 35% Pow    +2: 45% Pow    +3: 65% Pow";
	}
	
	
	private static SPMFlurry singleton = null;
	
	public static SPMFlurry Create(SystemRegistry reg, int id)
	{
		if (SPMFlurry.singleton == null)
			SPMFlurry.singleton = new SPMFlurry(reg, id);
		return SPMFlurry.singleton;
	}


	public override int GetMP(Char chr)
	{
		int sLevel = GetSkillLevel(chr);
		
		switch (sLevel)
		{
			case 3:		this.mp = 50;	break;
			case 2:		this.mp = 42;	break;
			case 1:		this.mp = 34;	break;
		
			default:	this.mp = 30;	break;
		}
		
		return this.mp;
	}


	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chrTarget = mReg.charList.Get(target);

			int sLevel = GetSkillLevel(chrActor);
			// Levels outside 1–3 keep the 30% base.
			int sMod = 30;
			switch (sLevel)
			{
				case 1:		sMod = 35;	break;
				case 2:		sMod = 45;	break;
				case 3:		sMod = 65;	break;
			} 

			// For example, Pow 20 at level 2 with Atk 40 gives 20*45/100=9 plus 40*30/100=12, so
			// 21 per strike and up to 63 in all.
			int dmg = (chrActor.GetPow() * sMod / 100) + (chrActor.GetAtk() * 30 / 100);

			// These counters are lowered by two while three attacks are queued below, and the same
			// goes for the scenario totals.
			chrActor.statNoOfAttacks -= 2;
			chrTarget.statNoOfTimesAttacked -= 2;
			if (chrActor.IsAlly())
				mReg.sm.GetCurrentScenarioStats().statNoOfAttacks -= 2;
			if (chrTarget.IsAlly())
				mReg.sm.GetCurrentScenarioStats().statNoOfTimesAttacked -= 2;
			
			mReg.cmdQueue.HalfStep(chrActor, chrTarget.GetX(), chrTarget.GetY());
			mReg.cmdQueue.StartFrameSequenceAttackFlurry(chrActor, chrTarget.GetXY());
			
			int c = 0;
			for (; c < 3; c++)
			{
				mReg.cmdQueue.AddEffect(chrActor, EffectFactory.GetWpnRelatedEffectId(chrActor), flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, false);
				// Only the third strike (c == 2) passes true as the sixth argument.
				mReg.cmdQueue.AttackQueued(chrActor, chrTarget, dmg, chrActor.GetAtkType(), -1, ((c == 2) ? true : false), true, true);
			}
			
			// The second HalfStep targets the actor's own tile and is queued after all three
			// strikes.
			mReg.cmdQueue.HalfStep(chrActor, chrActor.GetX(), chrActor.GetY());
		}
		catch {}
	}
}
