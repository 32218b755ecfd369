/*
 * Star Burst, held as one shared instance. Its MP cost and area type depend on the actor's skill
 * level. Executing it scales the actor's Pow by a level-based percentage, queues two magic missile
 * effects at the target, and attacks the character standing there with counters disabled.
 */
using System;
using UnityEngine;

public class SPMMassMissile : SPM
{
	private static SPMMassMissile singleton = null;

	private SPMMassMissile(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 11;
		this.aoeType = 2;
		this.name = "Star Burst";
		this.description = "Weapon based damage to multiple opponents (65% Pow)";
		this.description2 = "+1: 75% Pow    +2: 90% Pow    +3: Larger AoE";
	}

	/// <summary>
	/// Only the first call builds the instance. Later calls return that same instance and ignore
	/// their reg and id.
	/// </summary>
	public static SPMMassMissile Create(SystemRegistry reg, int id)
	{
		if (SPMMassMissile.singleton == null)
		{
			SPMMassMissile.singleton = new SPMMassMissile(reg, id);
		}
		return SPMMassMissile.singleton;
	}

	public override int GetMP(Char chr)
	{
		// Level 0, or any level outside 1 to 3, falls to the default of 28. The result is also
		// written to the shared mp field, so that field holds the cost for the last character
		// queried.
		switch (this.GetSkillLevel(chr))
		{
		case 1:
			this.mp = 38;
			break;
		case 2:
			this.mp = 58;
			break;
		case 3:
			this.mp = 90;
			break;
		default:
			this.mp = 28;
			break;
		}
		return this.mp;
	}

	public override int GetAoEType(Char chr)
	{
		int skillLvl = this.GetSkillLevel(chr);
		if (skillLvl != 3)
		{
			this.aoeType = 2;
		}
		else
		{
			this.aoeType = 3;
		}
		return this.aoeType;
	}

	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		// Any exception ends the move silently, and effects queued before it remain queued.
		try
		{
			Char chr = SPM.mReg.charList.Get(target);
			// Levels 2 and 3 both give 90%, level 1 gives 75%, and any other level gives 65%.
			// Example: Pow 40 at level 1 gives 40 * 75 / 100 = 30, with integer division
			// truncating any remainder.
			int powPercent = 65;
			if (this.GetSkillLevel(chrActor) >= 2)
			{
				powPercent = 90;
			}
			else if (this.GetSkillLevel(chrActor) >= 1)
			{
				powPercent = 75;
			}
			int atk = chrActor.GetPow() * powPercent / 100;
			// Only this high-priority effect carries the Star Burst sound; the second effect
			// passes 0 as its sound.
			SPM.mReg.cmdQueue.AddEffectPrioHigh(chrActor, EffectFactory.ATK_MAGIC_MISSILE, flagPlaySound, target.GetX(), target.GetY(), chrActor.GetXY(), "ef_magic_missile2.png", GameConfiguration.SOUND_STAR_BURST, true);
			SPM.mReg.cmdQueue.AddEffect(chrActor, EffectFactory.ATK_MAGIC_MISSILE, flagPlaySound, target.GetX(), target.GetY(), chrActor.GetXY(), "ef_magic_missile2.png", (byte)0, true);
			// Passes -1 as the effect id, since the visuals are queued above. The counter flag is
			// false, and the critical and special-move flags are true.
			SPM.mReg.ce.Attack(chrActor, chr, atk, chrActor.GetAtkType(), -1, false, true, true);
		}
		catch
		{
		}
	}
}
