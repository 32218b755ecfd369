/*
 * First Aid heals one friendly unit by a random amount scaled from the actor's Pow, and the
 * multiplier grows with skill level. ExecuteSPM clamps the heal to the target's missing HP and
 * records that clamped amount in the actor, target and scenario statistics. It then adds aggro and
 * queues heal visuals plus a low-priority HP change. Level 3 also strips negative buffs. GetName
 * swaps the label for characters of one class id.
 */
using UnityEngine;
using System;

public class SPMFirstAid : SPM
{
	private SPMFirstAid(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FRIEND;
		this.aiUsage = true;
		
		this.rangeType = 9;
		this.aoeType = 1;
		
		this.name = "First Aid";
		this.description = "Restores hit points of one adjacent unit (Pow)";
		this.description2 = "+1: 1.5 x Pow    +2: 2 x Pow    +3: Removes all debuffs";
	}
	
	
	private static SPMFirstAid singleton = null;
	
	public static SPMFirstAid Create(SystemRegistry reg, int id)
	{
		if (SPMFirstAid.singleton == null)
			SPMFirstAid.singleton = new SPMFirstAid(reg, id);
		return SPMFirstAid.singleton;
	}
	
	/// <summary>
	/// A null character gets the default name.
	/// </summary>
	public override string GetName(Char chr)
	{
		if (chr == null)
			return this.name;
			
		if (chr.GetClassId() == 4)
			return "Field Surgery";
		else
			return this.name;
	}
	
	/// <summary>
	/// Costs 8, 12, 16 or 24 MP for levels 0–3, stored in the shared mp field.
	/// </summary>
	public override int GetMP(Char chr)
	{
		int sLevel = GetSkillLevel(chr);
		
		switch (sLevel)
		{
			case 3:		this.mp = 24;	break;
			case 2:		this.mp = 16;	break;
			case 1:		this.mp = 12;	break;
		
			default:	this.mp = 8;	break;
		}
		
		return this.mp;
	}
	
	
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chrTarget = mReg.charList.Get(target);
			
			float mod;
			
			int sLevel = GetSkillLevel(chrActor);

			switch (sLevel)
			{
				case 3:		mod = 2f;
							// Level 3 also removes negative buffs from the target before the heal
							// is rolled, passing Attributes.MOV_RG through.
							mReg.buffList.RemoveNegativeBuffs(chrTarget, Attributes.MOV_RG);	break;
				case 2:		mod = 2f;	break;
				case 1:		mod = 1.5f; break;
			
				default:	mod = 1f;	break;
			}

			// The roll lies between 90% and 110% of Pow times mod, each bound truncated. For
			// example, Pow 20 at level 1 (mod 1.5) rolls between 27 and 33.
			int heal = Randomizer.getInt((int) ((chrActor.GetPow() * mod * 90f) / 100), (int) ((chrActor.GetPow() * mod * 110f) / 100));
			// Clamping to missing HP keeps overheal out of the statistics. If HP is above max, the
			// difference would be negative, so the next check forces 0.
			int heal2 = Mathf.Min(heal, chrTarget.GetHPMax() - chrTarget.GetHP());

			if (chrTarget.GetHP() > chrTarget.GetHPMax())
				heal2 = 0;
			
			chrActor.statHealingDone += heal2;
			if (chrActor.IsAlly())
				mReg.sm.GetCurrentScenarioStats().statHealingAlly += heal2;
			if (Faction.IsWarBetween(Faction.ALLY, chrActor.GetFaction()))
				mReg.sm.GetCurrentScenarioStats().statHealingEnemy += heal2;
			if (chrTarget.IsAlly())
				chrTarget.statHealingReceived += heal2;
			
			// Aggro grows by four fifths of the clamped heal, truncated; for example, a heal of 12
			// adds 9.
			chrActor.IncAgg(heal2 * 4/5);
			
			// Actors wielding staffs also play their attack frame sequence.
			if (chrActor.GetWpnCatalogId() == Item.CATALOG_ID_STAFFS)
			{
				mReg.cmdQueue.StartFrameSequenceAttack(chrActor, target);
			}
			
			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_HEAL, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, true);
			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_HEAL_GREEN, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, true);
			// The floating HP text shows the same clamped amount that DoHPChangeLowPrio applies.
			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), "HP", heal2, true, false);
			mReg.cmdQueue.DoHPChangeLowPrio(chrActor, chrTarget, heal2, false);
		}
		catch {}
	}
}
