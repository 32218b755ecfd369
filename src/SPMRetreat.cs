/*
 * Withdraw removes a unit from battle. A non-pool actor is dropped to zero HP through a queued
 * change. A pool actor causes the targeted character to be deactivated in the ally or enemy pool.
 * Boss-race characters see the move as Flee, the player cannot trigger it through AI use, and the
 * cost falls to 0 at level 3.
 */
using UnityEngine;
using System;

public class SPMRetreat : SPM
{
	private SPMRetreat(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FRIEND;
		this.aiUsage = false;
		
		this.rangeType = 0;
		this.aoeType = 1;
		
		this.name = "Withdraw";
		this.description = "The unit retreats instantly from battle";
		this.description2 = "+1, +2, +3: Required MP decreased";
	}
	
	
	private static SPMRetreat singleton = null;
	
	public static SPMRetreat Create(SystemRegistry reg, int id)
	{
		if (SPMRetreat.singleton == null)
			SPMRetreat.singleton = new SPMRetreat(reg, id);
		return SPMRetreat.singleton;
	}
	
	
	/// <summary>
	/// A null character gets the default name.
	/// </summary>
	public override string GetName(Char chr)
	{
		if (chr == null)
			return this.name;
		
		if (chr.GetRace() == Race.BOSS)
			return "Flee";
		else
			return this.name;
	}
	
	public override int GetMP(Char chr)
	{
		int sLevel = GetSkillLevel(chr);
		
		switch (sLevel)
		{
			case 3:		this.mp = 0;	break;
			case 2:		this.mp = 10;	break;
			case 1:		this.mp = 20;	break;
		
			default:	this.mp = 26;	break;
		}
		
		return this.mp;
	}
	
	
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chrTarget = mReg.charList.Get(target);
			
			if (chrActor.GetWpnCatalogId() == Item.CATALOG_ID_STAFFS)
			{ mReg.cmdQueue.StartFrameSequenceAttack(chrActor, target); }
			
			// The teleport effect plays on the actor's own tile.
			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_TELEPORT, flagPlaySound, chrActor.GetX(), chrActor.GetY(), null, null, null, false);
			
			if (!chrActor.IsPoolCharacter())
			{
				// The actor loses exactly its current HP, queued at the lowest priority.
				mReg.cmdQueue.DoHPChangeLowestPrio(chrActor, chrActor, -chrActor.GetHP(), false);
			}
			else if (chrActor.IsPoolCharacter() && chrTarget != null)
			{
				// The target's IsAlly decides which pool deactivates it, and a null target skips
				// this branch.
				if (chrTarget.IsAlly())
				{
					mReg.allyPool.Deactivate(chrTarget);
				}
				else
				{
					mReg.enemyPool.Deactivate(chrTarget);
				}
			}
		}
		catch {}
	}
}
