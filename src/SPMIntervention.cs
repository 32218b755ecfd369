/*
 * Shelter gives a friendly unit the protected status and ends its turn. At skill level 3 it also
 * heals the unit to full. ExecuteSPM first measures missing HP and adds aggro from the target's
 * max HP. It then queues a high-priority shield effect and a low-priority status effect, plus the
 * optional heal with its statistics. Last, it marks the target's turn as finished. The MP cost
 * falls from 100 to 70 as the skill level rises.
 */
using UnityEngine;
using System;

public class SPMIntervention : SPM
{
	private SPMIntervention(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FRIEND;
		this.aiUsage = true;
		
		this.rangeType = 11;
		this.aoeType = 1;
		
		// GetMP overwrites this value each time it runs.
		this.mp = 50;
		
		this.name = "Shelter";
		this.description = "Makes an ally unit immune to damage and ends its turn";
		this.description2 = "+1: 90 MP    +2: 70 MP    +3: Full Heal";
	}
	
	
	private static SPMIntervention singleton = null;
	
	public static SPMIntervention Create(SystemRegistry reg, int id)
	{
		if (SPMIntervention.singleton == null)
			SPMIntervention.singleton = new SPMIntervention(reg, id);
		return SPMIntervention.singleton;
	}
	
	
	public override int GetMP(Char chr)
	{
		int sLevel = GetSkillLevel(chr);
		
		switch (sLevel)
		{
			case 3:		this.mp = 70;	break;
			case 2:		this.mp = 70;	break;
			case 1:		this.mp = 90;	break;
		
			default:	this.mp = 100;	break;
		}
		
		return this.mp;
	}
	
	
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chrTarget = mReg.charList.Get(target);
			
			// The heal covers all missing HP, and it is forced to 0 when HP exceeds max so an
			// overhealed unit is not lowered.
			int heal = chrTarget.GetHPMax() - chrTarget.GetHP();
			if (chrTarget.GetHP() > chrTarget.GetHPMax())
				heal = 0;
			
			if (chrActor.GetWpnCatalogId() == Item.CATALOG_ID_STAFFS)
			{ mReg.cmdQueue.StartFrameSequenceAttack(chrActor, target); }
			
			// This aggro comes from the protection itself: three fifths of max HP, so 50 max HP
			// adds 30, whether or not any heal happens.
			chrActor.IncAgg(chrTarget.GetHPMax() * 3/5);
			
			mReg.cmdQueue.AddEffectPrioHigh(chrActor, EffectFactory.SPM_HOLY_SHIELD, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, true);
			mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ADD_STATUS_EFFECT, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), CharCondition.STATUS_PROTECTED, null, true, false);

			int sLevel = GetSkillLevel(chrActor);
			
			// Only level 3 heals, and only here are the healing statistics and the extra aggro
			// counted.
			if (sLevel >= 3)
			{
				chrActor.statHealingDone += heal;
				if (chrActor.IsAlly())
					mReg.sm.GetCurrentScenarioStats().statHealingAlly += heal;
				if (Faction.IsWarBetween(Faction.ALLY, chrActor.GetFaction()))
					mReg.sm.GetCurrentScenarioStats().statHealingEnemy += heal;
				if (chrTarget.IsAlly())
					chrTarget.statHealingReceived += heal;
				
				chrActor.IncAgg(heal * 3/5);
				
				mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_HEAL, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, true);
				mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_HEAL_GREEN, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, true);
				mReg.cmdQueue.DoHPChangeLowPrio(chrActor, chrTarget, heal, false);
			}
			
			// The target's turn ends at every skill level, queued after all other effects.
			mReg.cmdQueue.SetFinishedTurnChar(chrTarget, true);
		}
		catch {}
	}
}
