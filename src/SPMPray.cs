/*
 * Pray restores MP to the targeted friendly unit, scaled by the actor's Pow. From skill level 1 it
 * adds stacking buffs: Pow at level 1, then Ret at level 2, then Atk at level 3. Each buff passes
 * 2 as its last argument and shows a quick attribute text at the lowest priority. With no GetMP
 * override, the cost stays at the zero set here.
 */
using UnityEngine;
using System;

public class SPMPray : SPM
{
	private SPMPray(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FRIEND;
		this.aiUsage = true;
		
		this.rangeType = 0;
		this.aoeType = 1;
		
		this.mp = 0;
		
		this.name = "Pray";
		this.description = "Recover MP and receive various blessings (Pow)";
		this.description2 = "+1: Pow buff    +2: Ret buff    +3: Atk buff";
	}
	
	
	private static SPMPray singleton = null;
	
	public static SPMPray Create(SystemRegistry reg, int id)
	{
		if (SPMPray.singleton == null)
			SPMPray.singleton = new SPMPray(reg, id);
		return SPMPray.singleton;
	}
	
	
	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chrTarget = mReg.charList.Get(target);

			int chrActorPow = chrActor.GetPow();

			// The gain is a Pow-percentage of the target's max MP; for example, 80 max MP with Pow
			// 25 gives 20.
			int gainMP = chrTarget.GetMPMax() * chrActorPow / 100;
			// The cap is taken from the actor's own missing MP, not the target's.
			gainMP = Mathf.Min(gainMP, chrActor.GetMPMax() - chrActor.GetMP());

			chrTarget.SetMP(chrTarget.GetMP() + gainMP);
			
			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_PRAY, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), null, null, null, false);
			// The bool argument is true only when some MP was actually gained.
			mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE_QUICK, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), "MP", gainMP, (gainMP > 0) ? true : false, false);

			int sLevel = GetSkillLevel(chrActor);

			// The level checks stack, so level 3 gets all three buffs.
			if (sLevel > 0)
			{
				// Example: Pow 35 gives 35*2/7 = 10.
				int	buffPow = chrActorPow * 2 / 7;
				mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.POW, buffPow, 2));
				mReg.cmdQueue.AddEffectLowestPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE_QUICK, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), "Pow", buffPow, true, false);
			}
			
			if (sLevel > 1)
			{
				// The Ret buff is half of Pow, truncated; Pow 35 gives 17.
				int	buffRet = chrActorPow / 2;
				mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.RETALIATE, buffRet, 2));
				mReg.cmdQueue.AddEffectLowestPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE_QUICK, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), "Ret", buffRet, true, false);
			}
			
			if (sLevel > 2)
			{
				int	buffAtk = chrActorPow * 2 / 7;
				mReg.buffList.AddBuff(new Buff(chrTarget, chrActor.GetFaction(), Attributes.ATK, buffAtk, 2));
				mReg.cmdQueue.AddEffectLowestPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE_QUICK, flagPlaySound, chrTarget.GetX(), chrTarget.GetY(), "Atk", buffAtk, true, false);
			}
		}
		catch {}
	}
}
