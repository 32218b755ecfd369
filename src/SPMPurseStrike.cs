/*
 * Mug attacks one foe at a share of Atk, then moves silver in the shared pool read and written
 * through Char.GetSilver and SetSilver. The silver roll depends on the actor's Pow and skill
 * level. When the two factions are at war, an allied target loses silver from the pool and any
 * other target adds silver to it. Without war the change is zero. The AI does not use this move.
 */
using UnityEngine;
using System;

public class SPMPurseStrike : SPM
{
	private SPMPurseStrike(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		// This flag keeps the move out of AI use.
		this.aiUsage = false;
		
		this.rangeType = 1;
		this.aoeType = 1;
		
		this.name = "Mug";
		this.description = "Nicks some silver (Pow) while attacking with 75% Atk damage";
		this.description2 = "+1: 85% Atk    +2: More silver    +3: 105% Atk";
	}
	
	
	private static SPMPurseStrike singleton = null;
	
	public static SPMPurseStrike Create(SystemRegistry reg, int id)
	{
		if (SPMPurseStrike.singleton == null)
			SPMPurseStrike.singleton = new SPMPurseStrike(reg, id);
		return SPMPurseStrike.singleton;
	}
	
	
	public override int GetMP(Char chr)
	{
		int sLevel = GetSkillLevel(chr);
		
		switch (sLevel)
		{
			case 3:		this.mp = 16;	break;
			case 2:		this.mp = 14;	break;
			case 1:		this.mp = 12;	break;
		
			default:	this.mp = 10;	break;
		}
		
		return this.mp;
	}
	
	
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chrTarget = mReg.charList.Get(target);

			int sLevel = GetSkillLevel(chrActor);
			
			int atkMod;
			// The base is Pow/4, and levels 2 and 3 raise it to Pow/3.
			int powMod = chrActor.GetPow() / 4;

			switch (sLevel)
			{
				case 3:
					atkMod = 105;
					powMod = chrActor.GetPow() / 3;	
				break;
				
				case 2:
					atkMod = 85;
					powMod = chrActor.GetPow() / 3;	
				break;
				
				case 1:		atkMod = 85;	break;
			
				default:	atkMod = 75;	break;
			}

			// The sixth argument is false here, where the other attacks in this set pass true.
			mReg.ce.Attack(chrActor, chrTarget, chrActor.GetAtk() * atkMod / 100, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, false, true);
			
			int dmgSilver = 0;
			string hudText = string.Empty;
			// Only races up to Race.TYPE_MAX yield silver. For example, powMod 12 rolls between
			// 2+6=8 and 14.
			if (chrTarget.GetRace() <= Race.TYPE_MAX)
				dmgSilver = Randomizer.getInt((2 + (powMod/2)), (powMod + 2));
				
			if (Faction.IsWarBetween(chrActor.GetFaction(), chrTarget.GetFaction()))
			{
				if (chrTarget.IsAlly())
				{
					// The loss is capped at the current silver so the pool cannot go below zero.
					dmgSilver = Mathf.Min(dmgSilver, Char.GetSilver());
					dmgSilver = -dmgSilver;
				}
			}
			else
				dmgSilver = 0;
			
			// The sum is written even when dmgSilver is 0, and the HUD text then shows "0 Silver".
			Char.SetSilver(Char.GetSilver() + dmgSilver);
			
			hudText = dmgSilver.ToString() + " Silver";
			
			mReg.cmdQueue.AddEffectLowerPrio(chrActor, 5, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), hudText, 3, false, false);
		}
		catch {}
	}
}
