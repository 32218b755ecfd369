/*
 * Base type for skills: it holds a skill's id, target type, range and area types and cost, and
 * carries out one use over an area. Execute gets the affected cells from AoE, filters the
 * characters on them by protection, hiding and faction rules, and hands each remaining cell to the
 * actor's current skill through the abstract ExecuteSPM. Afterwards it charges MP once, clears the
 * actor's current skill and checks for a level-up. The registry and configuration are static, so
 * the most recently constructed skill sets them for all skills.
 */
using System;

using UnityEngine;

public abstract class SPM
{
	public const byte TARGET_TYPE_FOE = 1;
	public const byte TARGET_TYPE_FRIEND = 2;
	public const byte TARGET_TYPE_UNOCCUPIED_FIELD = 3;
	// no skill sets it: self-targeting skills use TARGET_TYPE_FRIEND with range type 0
	public const byte TARGET_TYPE_SELF = 0;
	
	// range types (ActRng) and area types (AoE) that skills name; the others write the number
	public const int RANGE_TYPE_1_ADJACENT = 1;
	public const int RANGE_TYPE_2_DIST_2 = 2;
	public const int RANGE_TYPE_3_DIST_3 = 3;
	public const int RANGE_TYPE_11_DIST_5 = 11;
	public const int AOE_TYPE_2_CROSS_2 = 2;
	public const int AOE_TYPE_3_ASTERICKS = 3;
	
	protected int id;
	protected string description2 = string.Empty;	// info for yourself and extqueststatus
	
	protected byte targetType;
	protected bool aiUsage;
	
	protected string name;
	protected string description;
	
	protected int rangeType;
	protected int aoeType;
	
	protected int mp;

	protected static SystemRegistry mReg;
	protected static GameConfiguration res;

	public Attributes attributeGain;
	
	public SPM(SystemRegistry registry)
	{
		mReg = registry;
		res = registry.cfg;
		attributeGain = null;
	}

	protected abstract void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound);
	
	// frame sequence of spells
	private static int[] frameSequence = new int[]
	{
		0,
		1,
		2,
		3,
		2,
		1
	};
	
	/// <summary>
	/// chr.spmId and chr.spmLvl are parallel arrays. The level of the first matching id is
	/// returned, or 0 when the character lacks the skill.
	/// </summary>
	public int GetSkillLevel(Char chr)
	{
		int[] spmId = chr.spmId;
		int anzSpms = spmId.Length;
		
		for (int i=0; i<anzSpms; i++)
			if (spmId[i] == this.id)
				return (chr.spmLvl[i]);
			
		return 0;
	}
	
	public virtual void Execute(Char chrActor, Coord posTarget)
	{
        CoordList AreaCoords = AoE.GetAreaEffectCoords(posTarget, GetAoEType(chrActor));
        int anzCoords = AreaCoords.GetSize();
        
        // With no affected cells nothing happens: no animation, no exp and no MP cost.
        if (anzCoords == 0)
            return;
            
    	// Staff users and the two elemental classes play the high attack animation aimed at the
    	// target.
    	if (chrActor.GetWpnCatalogId() == Item.CATALOG_ID_STAFFS || chrActor.GetClassId() == ClassId.CLASS_FIRE_ELEMENTAL || chrActor.GetClassId() == ClassId.CLASS_DARK_ELEMENTAL)
	    	mReg.cmdQueue.StartFrameSequenceAttackHigh(chrActor, posTarget);
	    	
	    // Add some exp for trying a skill in battle
    	if (id != SPMType.ID_STEALTH && id != SPMType.ID_PREPARE && id != SPMType.ID_PAWING && id != SPMType.ID_PRAY && id != SPMType.ID_DEFEND && id != SPMType.ID_RETREAT)
	    	chrActor.SetExp(chrActor.GetExp() + mReg.ce.GetExpForAction(chrActor));
    	
    	// Only the first character actually affected plays the skill's sound.
    	bool playSound = true;
    	
    	for (int i=0; i<anzCoords; i++)
    	{
    		Coord posAffected = AreaCoords.Get(i);
    		Char chrAffected = mReg.charList.Get(posAffected);
    		
    		// Skip Execute for items ++
    		if (GetTargetType() == TARGET_TYPE_UNOCCUPIED_FIELD)
    		{
	    		// For this target type, every area cell is passed on whether occupied or not, each
	    		// with sound on, and the filters and stats below are skipped.
	    		chrActor.GetSPMUsed().ExecuteSPM(chrActor, posAffected, true);
	    		continue;
    		}
    		// -- Skip Execute for items
    		
    		// If there is a char on target field continue
    		if (chrAffected != null)
    		{
    			if (chrAffected.IsProtected() == true)
    				continue;
    				
				// Hidden characters are skipped unless the actor has STEALTH_HUNTER or the skill
				// is ID_SPOT_HIDDEN.
				if (chrAffected.IsHidden() && !chrActor.HasClassAbility(ClassAbility.STEALTH_HUNTER) && id != SPMType.ID_SPOT_HIDDEN)
					continue;
    				
				// Friend-targeting skills pass over characters at war with the actor unless the
				// option is TSST_2_ENABLE_FF_AND_SUPPORT. ID_CHANGE_POSITIONS is exempt.
				if (GameOptions.flagFriendlyFire != GameOptions.TSST_2_ENABLE_FF_AND_SUPPORT && GetTargetType() == TARGET_TYPE_FRIEND)
				{
					if (Faction.IsWarBetween(chrActor.GetFaction(), chrAffected.GetFaction()) && id != SPMType.ID_CHANGE_POSITIONS)
					{
						continue;
					}
				}

    			// Do not apply spell to neutrals
				if (GameOptions.flagFriendlyFire == GameOptions.TSST_0_DISABLE_FF && GetTargetType() == TARGET_TYPE_FOE && !(id == SPMType.ID_SAY_GOODBYE && chrActor == chrAffected))
				{
					// With TSST_0_DISABLE_FF, foe-targeting skills pass over characters not at war
					// with the actor, except ID_SAY_GOODBYE aimed at the actor itself.
					if (!Faction.IsWarBetween(chrActor.GetFaction(), chrAffected.GetFaction()))
					{
						continue;
					}
				}
				
    			chrActor.statUnitsAffectedBySkills++;
    			
    			if (chrActor.IsAlly())
    				mReg.sm.GetCurrentScenarioStats().statAlliesAffectedBySkills++;
    				
    			if (chrActor.IsEnemy())
    				mReg.sm.GetCurrentScenarioStats().statEnemiesAffectedBySkills++;
    				
        		// Runs the actor's current skill from GetSPMUsed, not necessarily this object, on
        		// the cell. A foe-targeting skill that lands on a character not at war with the
        		// actor then takes back the exp granted above.
        		chrActor.GetSPMUsed().ExecuteSPM(chrActor, posAffected, playSound);
        		playSound = false;
        		
        		// Remove the exp again when a hostile skill hits a non-enemy
        		if (!Faction.IsWarBetween(chrActor.GetFaction(), chrAffected.GetFaction()) && GetTargetType() == TARGET_TYPE_FOE)
					chrActor.SetExp(chrActor.GetExp() - mReg.ce.GetExpForAction(chrActor));
    		}
    	}
    	
    	// in the case of arcane wrath - random sound
    	if (chrActor.GetSPMUsed().GetId() == SPMType.ID_BATTLE_CRY)
    	{
    		// Sound errors are ignored so that the skill still completes.
    		try
			{
				mReg.mgrSound.PlaySound(GameConfiguration.SOUND_WAR_CRY);
			}
			catch{}
    	}
    	
    	// MP is paid once per use, no matter how many characters were hit, using the cost of the
    	// actor's current skill.
    	chrActor.SetMP(chrActor.GetMP() - chrActor.GetSPMUsed().GetMP(chrActor));
    	mReg.cmdQueue.ResetSPMUsed(chrActor);
    	
    	// check level up after skill execution
    	if (chrActor.GetHP() > 0)
			if (chrActor.CheckLvlUp())
			{
				mReg.cmdQueue.AddEffectLvlUp(chrActor, chrActor.GetX(), chrActor.GetY());
				mReg.cmdQueue.LvlUp(chrActor);
			}
    	
	}
	
	public int GetId()
	{
		return id;
	}
	
	public int GetTargetType()
	{
		return targetType;
	}
	
	public virtual string GetName(Char chr)
	{
		return name;
	}
	
	public virtual string GetDescription(Char chr)
	{
		return description;
	}
	
	public virtual string GetDescription2(Char chr)
	{
		return description2;
	}
	
	public virtual int GetRangeType(Char actor)
	{
		return rangeType;
	}
	
	public int GetMaxRange(Char actor)
	{
		return ActRng.GetMaxRange(GetRangeType(actor));
	}
	
	public int GetAffectedTileRadius(Char actor)
	{
		// AoE type 1 counts as radius 1, and every other type as 2.
		return (GetAoEType(actor) == 1) ? 1 : 2;
	}
	
	public int GetAffectedTileNumber(Char actor)
	{
		int type = GetAoEType(actor);
		// Counts the rows of the AoE pattern for the actor's area type.
		return AoE.GetPattern(type).GetLength(0);
	}
	
	public virtual int GetMP(Char chr)
	{
		return mp;
	}
	
	public bool IsUsedByAI()
	{
		return aiUsage;
	}

	/// <summary>
	/// The cursor animation runs frames 0 to 3 and back (0, 1, 2, 3, 2, 1), and every caller gets
	/// the same array.
	/// </summary>
	public static int[] GetCursorFrameSequence()
	{
		return frameSequence;
	}
	
	public virtual int GetAoEType(Char chr)
	{
		return aoeType;
	}

    public virtual string GetCursorText(Char chr)
    {
		return string.Empty;
    }
}
