/*
 * Unhorse: a single-target attack whose Atk percentage rises with skill level. It adds an extra
 * 30% against the two rider classes and, at level 3, switches to pierce damage against them.
 */
using System;
using UnityEngine;

public class SPMUnhorse : SPM
{
	private static SPMUnhorse singleton = null;

	private SPMUnhorse(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 1;
		this.aoeType = 1;
		// This is replaced by the level-based cost whenever GetMP runs.
		this.mp = 28;
		this.name = "Unhorse";
		this.description = "105% Atk damage especially effective vs riders (+30% Atk)";
		this.description2 = "+1: 110% Atk    +2: 120% Atk     +3: 135% Atk, Pierce damage vs riders";
	}

	public static SPMUnhorse Create(SystemRegistry reg, int id)
	{
		if (SPMUnhorse.singleton == null)
		{
			SPMUnhorse.singleton = new SPMUnhorse(reg, id);
		}
		return SPMUnhorse.singleton;
	}

	public override int GetMP(Char chr)
	{
		// Levels 1 to 3 cost 14, 16 and 20; any other level costs 12.
		switch (this.GetSkillLevel(chr))
		{
		case 1:
			this.mp = 14;
			break;
		case 2:
			this.mp = 16;
			break;
		case 3:
			this.mp = 20;
			break;
		default:
			this.mp = 12;
			break;
		}
		return this.mp;
	}

	protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound)
	{
		try
		{
			Char chr = SPM.mReg.charList.Get(target);
			int atkPercent = 0;
			// The checks run from the highest level down; a negative level matches none of them
			// and leaves the percentage at 0.
			if (this.GetSkillLevel(chrActor) >= 3)
			{
				atkPercent = 135;
			}
			else if (this.GetSkillLevel(chrActor) >= 2)
			{
				atkPercent = 120;
			}
			else if (this.GetSkillLevel(chrActor) >= 1)
			{
				atkPercent = 110;
			}
			else if (this.GetSkillLevel(chrActor) == 0)
			{
				atkPercent = 105;
			}
			int Dmg = chrActor.GetAtk() * atkPercent / 100;
			int atkType = chrActor.GetAtkType();
			if (chr.GetClassId() == ClassId.CLASS_RIDER || chr.GetClassId() == ClassId.CLASS_RIDER_UNDEAD)
			{
				if (this.GetSkillLevel(chrActor) >= 3)
				{
					atkType = Item.ATK_TYPE_PIERCE;
				}
				// The rider bonus is applied after the level percentage, so both steps truncate.
				// Example: Atk 40 at level 3 against a rider gives 54, and then 54 * 130 / 100 =
				// 70.
				Dmg = Dmg * 130 / 100;
			}
			SPM.mReg.ce.Attack(chrActor, chr, Dmg, atkType, EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);
		}
		catch
		{
		}
	}
}
