/*
 * Lightning deals Pow and Atk blended damage to one foe with the thunder effect. The Pow share and
 * the MP cost both rise with skill level.
 */
using UnityEngine;
using System;

public class SPMThunder : SPM
{
	private SPMThunder(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		
		this.rangeType = 3;
		this.aoeType = 1;
		
		// GetMP overwrites this value each time it runs.
		this.mp = 6;
		
		this.name = "Lightning";
		this.description = "Weapon based damage to one opponent (60% Pow, 35% Atk)";
		this.description2 = "+1: 65% Pow    +2: 75% Pow    +3: 90% Pow";
	}
	
	
	private static SPMThunder singleton = null;
	
	public static SPMThunder Create(SystemRegistry reg, int id)
	{
		if (SPMThunder.singleton == null)
			SPMThunder.singleton = new SPMThunder(reg, id);
		return SPMThunder.singleton;
	}
	
	
	public override int GetMP(Char chr)
	{
		int sLevel = GetSkillLevel(chr);
		
		switch (sLevel)
		{
			case 3:		this.mp = 24;	break;
			case 2:		this.mp = 18;	break;
			case 1:		this.mp = 15;	break;
		
			default:	this.mp = 12;	break;
		}
		
		return this.mp;
	}
	
	
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chrTarget = mReg.charList.Get(target);

			int dmg;

			int sLevel = GetSkillLevel(chrActor);
			int	skillMod = 60;
			
			if (sLevel >= 3)
				skillMod = 90;
			else if (sLevel >= 2)
				skillMod = 75;
			else if (sLevel >= 1)
				skillMod = 65;

			// For example, Pow 40 at level 3 with Atk 20 gives 40*90/100=36 plus 20*35/100=7, so
			// 43 damage.
			dmg = (chrActor.GetPow() * skillMod / 100) + (chrActor.GetAtk() * 35 / 100);

			mReg.ce.Attack(chrActor, chrTarget, dmg, chrActor.GetAtkType(), EffectFactory.ATK_THUNDER, true, true, true);
		}
		catch {}
	}
}
