/*
 * Fire Bolt is a single-foe attack whose damage blends the actor's Pow and Atk. The Pow share and
 * the MP cost both rise with the actor's skill level, read through GetSkillLevel. One shared
 * instance comes from Create. ExecuteSPM queues a fire-missile effect and then resolves the hit
 * through the combat engine.
 */
using UnityEngine;
using System;

public class SPMFire : SPM
{
	private SPMFire(SystemRegistry reg, int id) : base(reg)
	{
		this.id			= id;
		this.targetType	= TARGET_TYPE_FOE;
		this.aiUsage	= true;
		
		this.rangeType	= 3;
		this.aoeType	= 1;
		
		this.name			= "Fire Bolt";
		this.description	= "Weapon based damage to one opponent (50% Pow, 35% Atk)";
		this.description2	= "+1: 55% Pow    +2: 65% Pow    +3: 80% Pow";
	}
	
	
	private static SPMFire singleton = null;
	
	/// <summary>
	/// Only the first call constructs the instance; later calls return it and ignore their reg and
	/// id.
	/// </summary>
	public static SPMFire Create(SystemRegistry reg, int id)
	{
		if (SPMFire.singleton == null)
			SPMFire.singleton = new SPMFire(reg, id);
		return SPMFire.singleton;
	}
	
	
	/// <summary>
	/// Level 0, or any level outside 1–3, costs 12 MP. The result is also written to the shared mp
	/// field.
	/// </summary>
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
		// Any exception, such as no unit at the target coordinate, ends the move silently, keeping
		// whatever was already queued.
		try
		{
			Char chrTarget = mReg.charList.Get(target);
			
			int dmg;

			int sLevel = GetSkillLevel(chrActor);
			int	skillMod = 50;
			
			if (sLevel >= 3)
				skillMod = 80;
			else if (sLevel >= 2)
				skillMod = 65;
			else if (sLevel >= 1)
				skillMod = 55;

			// Each term truncates separately. For example, Pow 40 at level 2 with Atk 30 gives
			// 40*65/100=26 plus 30*35/100=10, so 36 damage.
			dmg = (chrActor.GetPow() * skillMod / 100) + (chrActor.GetAtk() * 35 / 100);

			// The missile effect is queued before the Attack call.
			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.ATK_FIRE_MISSILE, flagPlaySound, target.GetX(), target.GetY(), chrActor.GetXY(), "ef_fireball.png", GameConfiguration.SOUND_FIRE_MISSILE, false);
			mReg.ce.Attack(chrActor, chrTarget, dmg, chrActor.GetAtkType(), EffectFactory.ATK_FIRE, true, true, true);
		}
		catch {}
	}
}
