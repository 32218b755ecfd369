/*
 * Replace: a friendly-target move with aiUsage off. It queues an animation and a teleport effect
 * at the target, then brings a new unit in there. For an allied actor that unit is a named ally
 * from the ally pool; otherwise it is a random enemy class at a capped level. The actor is then
 * removed: a non-pool character loses all its HP, while a pool character is deactivated, ends its
 * turn and stays knocked out for two turns.
 */
using System;
using UnityEngine;

public class SPMReplace : SPM
{
	private static SPMReplace singleton = null;

	private SPMReplace(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FRIEND;
		this.aiUsage = false;
		this.rangeType = 0;
		this.aoeType = 1;
		this.name = "Replace";
		this.description = "Replaces unit with new one from outpost. Mov is temporarily set to 0.";
		this.description2 = "+1: reduced MP    +2: unit can be chosen    +3: 0 MP";
	}

	public static SPMReplace Create(SystemRegistry reg, int id)
	{
		if (SPMReplace.singleton == null)
		{
			SPMReplace.singleton = new SPMReplace(reg, id);
		}
		return SPMReplace.singleton;
	}

	public override int GetMP(Char chr)
	{
		// Levels 1 and 2 cost 20 and level 3 costs nothing; level 0 or any other level costs 30.
		switch (this.GetSkillLevel(chr))
		{
		case 1:
		case 2:
			this.mp = 20;
			break;
		case 3:
			this.mp = 0;
			break;
		default:
			this.mp = 30;
			break;
		}
		return this.mp;
	}

	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		// If an exception is thrown partway, the steps already queued stay queued and the rest are
		// skipped.
		try
		{
			SPM.mReg.cmdQueue.StartFrameSequenceAttack(chrActor, target);
			SPM.mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_TELEPORT, flagPlaySound, target.GetX(), target.GetY(), null, null, null, true);
			if (chrActor.IsAlly())
			{
				// The ally comes from the name stored in allyCallName. The summon, the stat
				// increment and the scenario count all use that one character.
				string allyName = SPM.mReg.action.allyCallName;
				Char chr = SPM.mReg.allyPool.GetCharByName(allyName);
				SPM.mReg.cmdQueue.SummonAlly(chr, target, false);
				chr.statEmployed++;
				SPM.mReg.sm.GetCurrentScenarioStats().statEmployedAllies++;
			}
			else
			{
				// The remaining-spawn count is reduced before the new unit is added.
				SPM.mReg.ee.DecreaseNoOfRemainingSpawns();
				byte classId = SPM.mReg.ee.GetRandomClassId();
				// The spawn level is at least 1 and never above the actor's level. Example: with
				// an actor at level 5, spawn level 0 gives 1 and spawn level 8 gives 5.
				int lvl = Mathf.Max(1, SPM.mReg.sm.GetSpawnLvl());
				lvl = Mathf.Min(lvl, chrActor.GetLvl());
				SPM.mReg.sm.GetCurrentScenarioStats().statEmployedEnemies++;
				SPM.mReg.cmdQueue.AddCharToBattlefield(classId, lvl, chrActor.GetFaction(), target.GetX(), target.GetY(), false, true);
			}
			if (!chrActor.IsPoolCharacter())
			{
				// This is queued at lowest priority, after the summon, and it removes exactly the
				// actor's current HP.
				SPM.mReg.cmdQueue.DoHPChangeLowestPrio(chrActor, chrActor, -chrActor.GetHP(), false);
			}
			else if (chrActor.IsPoolCharacter() && chrActor != null)
			{
				if (chrActor.IsAlly())
				{
					SPM.mReg.allyPool.Deactivate(chrActor);
				}
				else
				{
					SPM.mReg.enemyPool.Deactivate(chrActor);
				}
				SPM.mReg.cmdQueue.SetFinishedTurnChar(chrActor, true);
				chrActor.SetTurnsStillKnockedOut(2);
			}
		}
		catch
		{
		}
	}
}
