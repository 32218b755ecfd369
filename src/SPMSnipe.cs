/*
 * Snipe: a single-target attack using a level-based percentage of Atk, with counters and criticals
 * possible.
 */
using System;

public class SPMSnipe : SPM
{
	private static SPMSnipe singleton = null;

	private SPMSnipe(SystemRegistry reg, int id) : base(reg)
	{
		this.id = id;
		this.targetType = TARGET_TYPE_FOE;
		this.aiUsage = true;
		this.rangeType = 5;
		this.aoeType = 1;
		this.name = "Snipe";
		this.description = "105% Atk damage to one enemy";
		this.description2 = "+1: 110% damage    +2: 120% damage    +3: 130% damage";
	}

	public static SPMSnipe Create(SystemRegistry reg, int id)
	{
		if (SPMSnipe.singleton == null)
		{
			SPMSnipe.singleton = new SPMSnipe(reg, id);
		}
		return SPMSnipe.singleton;
	}

	/// <summary>
	/// Returns the stored name for every character, whatever its skill level.
	/// </summary>
	public override string GetName(Char chr)
	{
		return this.name;
	}

	public override int GetMP(Char chr)
	{
		// Levels 1 to 3 cost 14, 16 and 22; any other level costs 12.
		switch (this.GetSkillLevel(chr))
		{
		case 1:
			this.mp = 14;
			break;
		case 2:
			this.mp = 16;
			break;
		case 3:
			this.mp = 22;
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
			int factor;
			switch (this.GetSkillLevel(chrActor))
			{
			case 1:
				factor = 110;
				break;
			case 2:
				factor = 120;
				break;
			case 3:
				factor = 130;
				break;
			default:
				factor = 105;
				break;
			}
			// Example: Atk 37 at level 2 gives 37 * 120 / 100 = 44, with the remainder truncated.
			int Dmg = chrActor.GetAtk() * factor / 100;
			SPM.mReg.ce.Attack(chrActor, chr, Dmg, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);
		}
		catch
		{
		}
	}
}
