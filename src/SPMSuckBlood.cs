/*
 * Suck Blood deals magic damage to one foe and heals the actor by part of it. The damage is
 * calculated up front through CalculateEffectiveDamage, so the drain and the hit share one amount
 * and one critical flag. The drain is also recorded in healing statistics and aggro. Then the
 * attack frame sequence plays, and the hit, the HP text and the actor's HP change are issued.
 */
using UnityEngine;
using System;

public class SPMSuckBlood : SPM
{
	private SPMSuckBlood(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		
		this.rangeType = 1;
		this.aoeType = 1;
		
		// GetMP overwrites this value each time it runs.
		this.mp = 4;
		
		this.name = "Suck blood";
		this.description = "Magic based damage absorbing hitpoints from an opponent (Pow)";
		this.description2 = "+1, +2, +3:: More damage and absorbed hitpoints";
	}
	
	
	private static SPMSuckBlood singleton = null;
	
	public static SPMSuckBlood Create(SystemRegistry reg, int id)
	{
		if (SPMSuckBlood.singleton == null)
			SPMSuckBlood.singleton = new SPMSuckBlood(reg, id);
		return SPMSuckBlood.singleton;
	}
	
	
	public override int GetMP(Char chr)
	{
		int sLevel = GetSkillLevel(chr);
		
		switch (sLevel)
		{
			case 3:		this.mp = 12;	break;
			case 2:		this.mp = 10;	break;
			case 1:		this.mp = 8;	break;
		
			default:	this.mp = 6;	break;
		}
		
		return this.mp;
	}
	
	
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chrTarget = mReg.charList.Get(target);

			int sLevel = GetSkillLevel(chrActor);
			int	skillMod = 80;
			
			if (sLevel >= 3)
				skillMod = 110;
			else if (sLevel == 2)
				skillMod = 100;
			else if (sLevel == 1)
				skillMod = 90;

			// For example, Pow 30 at level 2 gives 30*100/100 = 30 before the target's defences
			// are applied.
			Damage dealDmg = mReg.ce.CalculateEffectiveDamage(chrActor, chrTarget, (chrActor.GetPow() * skillMod / 100), Item.ATK_TYPE_MAG, true);
				
			// The drain is two thirds of the effective damage, truncated, and capped at the
			// target's current HP; 30 damage gives 20.
			int hpDrain = Mathf.Min((dealDmg.amount * 2 /3), chrTarget.GetHP());
			// Max(0, ...) keeps the drain from going negative.
			hpDrain = Mathf.Max(0, Mathf.Min(hpDrain, (chrActor.GetHPMax() * 3 - chrActor.GetHP())));
			
			// Aggro grows by three fifths of the drain; a drain of 20 adds 12.
			chrActor.IncAgg(hpDrain * 3/5);
			
			chrActor.statHealingDone += hpDrain;
			
			if (chrActor.IsAlly())
				mReg.sm.GetCurrentScenarioStats().statHealingAlly += hpDrain;
			if (Faction.IsWarBetween(Faction.ALLY, chrActor.GetFaction()))
				mReg.sm.GetCurrentScenarioStats().statHealingEnemy += hpDrain;
			if (chrTarget.IsAlly())
				chrTarget.statHealingReceived += hpDrain;
			
			chrActor.StartFrameSequenceAttack(chrTarget.GetXY());
			
			// The stored amount and critical flag are reused, so no second damage roll happens.
			mReg.ce.AttackWithPrecalculatedDmg(chrActor, chrTarget, dealDmg.amount, dealDmg.flagCritical, EffectFactory.ATK_VAMPIRE, true, true);
			mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chrActor.GetX(), chrActor.GetY(), "HP", hpDrain, true, false);
			// The actor's heal is queued at the lowest priority, after the HP text.
			mReg.cmdQueue.DoHPChangeLowestPrio(chrActor, chrActor, hpDrain, true);
		}
		catch {}
	}
}
