/*
 * Tracks a character's focus points and the level, from 0 up to FocusManager.LEVEL_3, of each of
 * 14 focus fields, and turns level changes into attribute changes on a Char. Level changes made
 * here go through SetLevel, which checks the range, charges or refunds points through CalcFP,
 * removes the boost of the old level and adds the boost of the new one, so attributes follow the
 * stored levels. ReadFocusLevels only fills the numbers, and ApplyFocusBasedChangesAferCharReload
 * is then called to replay the boosts without charging points. DistributeFocusPoints spends the
 * remaining points itself, choosing a strategy by character level and following the character's
 * priority list.
 */
using System;
using UnityEngine;
using System.IO;

public class Focus {

	/// <summary>
	/// Field ids 0 to 13 index level and select the cases in ApplyAttribChange and GetAttribBoost.
	/// </summary>
	private const int NUMBER_OF_FOCUS_FIELDS = 14; 

	/// <summary>
	/// Each stage array holds the total boost at levels 1, 2 and 3, read at index level-1, not an
	/// increment over the previous level.
	/// </summary>
	private static int[] STAGES_HP_MAX_PLATE =  new int[]{10, 22, 36};
	private static int[] STAGES_HP_MAX_LEATHER =  new int[]{8, 18, 30};
	private static int[] STAGES_HP_MAX_CLOTH =  new int[]{6, 14, 24};
	private static int[] STAGES_SP_MAX_PLATE =  new int[]{8, 20, 36};
	private static int[] STAGES_SP_MAX_LEATHER =  new int[]{12, 28, 48};
	private static int[] STAGES_SP_MAX_CLOTH =  new int[]{16, 36, 60};
	private static int[] STAGES_ATK =  new int[]{3, 8, 14};
	private static int[] STAGES_POW =  new int[]{3, 7, 12};
	private static int[] STAGES_DEFENSE =  new int[]{3, 8, 14};
	private static int[] STAGES_CRIT =  new int[]{4, 9, 15};
	private static int[] STAGES_RETALIATE =  new int[]{8, 18, 30};
	
	/// <summary>
	/// Maps each index to the same field id; read by AreFocusPointsUsed.
	/// </summary>
	private static int[] ALL_SKILLS = new int[]{0,1,2,3,4,5,6,7,8,9,10,11,12,13};

	private int points;
	private int[] level;

	public Focus(){
		this.points = 0;
		this.level = new int[NUMBER_OF_FOCUS_FIELDS];
		for(int i=0; i < level.Length; i++){
			level[i] = 0;
		}
	}	
		
	/// <summary>
	/// Each level gained gives 1 point if it is even and 2 if odd: 4 to 7 crosses 5, 6 and 7 for
	/// 2+1+2 = 5 points; no gain gives 0.
	/// </summary>
	public static int GetPointsForLevelUp(int oldLvl, int newLvl){
		int fp = 0;
		int orig = (newLvl - oldLvl);
		for(int i=1; i <= orig; i++){
			if((oldLvl + i) % 2 == 0){
				fp += 1;
			}else{
				fp += 2;
			}
		}
		return fp;
	}




	public int GetPoints(){
		return points;
	}

	public void IncPoints(int noOfPoints){
		points += noOfPoints;
	}

	public int GetLevel(int focusId){
		return level[focusId];
	}

	public bool IncLevel(Char chr, int focusId){
		// A false result means the change was refused and nothing was altered.
		return this.SetLevel(chr, focusId, this.GetLevel(focusId), this.GetLevel(focusId)+1, true);
	}

	public bool DecLevel(Char chr, int focusId){
		return this.SetLevel(chr, focusId, this.GetLevel(focusId), this.GetLevel(focusId)-1, true);
	}

	/// <summary>
	/// Lowering to 0 has a negative cost, so spent points come back; fields already at 0 are
	/// skipped by SetLevel.
	/// </summary>
	public void ResetAll(Char chr){
		for(int i=0; i < NUMBER_OF_FOCUS_FIELDS; i++){
			this.SetLevel(chr, i, this.level[i], 0, true);
		}
	}

	public bool AreFocusPointsUsed(Char chr){
		for(int i=0; i < NUMBER_OF_FOCUS_FIELDS; i++){
			// True as soon as any field holds a level above zero.
			if(this.GetLevel(ALL_SKILLS[i]) > 0){
				return true;
			}
		}
		return false;
	}
	
	public void ApplyFocusBasedChangesAferCharReload(Char chr){
		for(int i=0; i < NUMBER_OF_FOCUS_FIELDS; i++){
			// Going from 0 with flagChangeFP false adds each stored level's boost without touching
			// points, since ReadFocusLevels filled level with no attribute changes.
			this.SetLevel(chr, i, 0, level[i], false);
		}
	}
	
	
	/**
	 * This sets a new level for a focus point skill
	 */
	private bool SetLevel(Char chr, int focusId, int previousLevel, int newLevel, bool flagChangeFP){
		// Only the upper bound is checked, so callers pass a non-negative id.
		if(focusId >= NUMBER_OF_FOCUS_FIELDS){
			Debug.Log("Focus SetLevel: Something is wrong here");
			return false;
		}
		if(previousLevel == newLevel){
			return false;
		}
		if(newLevel < 0 || newLevel > FocusManager.LEVEL_3){
			return false;
		}
        // Positive when raising and negative when lowering, so the subtraction below refunds on
        // decreases: 0 to 2 costs 3, and 2 to 0 gives 3 back.
        int spentFP = CalcFP(previousLevel, newLevel);
        if(flagChangeFP){
            // The refusal comes before any state changes, so a failed raise leaves points, levels
            // and attributes as they were.
            if (points - spentFP < 0)
            {
                return false;
            }
            points -= spentFP;
        }

		// Boosts are totals for a level, so the old total is removed before the new one is added:
		// raising ATK from 1 to 3 takes off 3 and adds 14. HP and MP boosts are looked up from the
		// character's armour and class at this moment.
		int boost = GetAttribBoost(chr, focusId, previousLevel);
		ApplyAttribChange(chr, focusId, -boost);
	
		boost = GetAttribBoost(chr, focusId, newLevel);
		ApplyAttribChange(chr, focusId, boost);

		level[focusId] = newLevel;
		
		return true;
	}

	/// <summary>
	/// Level n costs n points, summed over the levels crossed: 1 to 3 costs 2+3 = 5, and 3 to 1
	/// gives -5.
	/// </summary>
	public int CalcFP(int currLevel, int newLevel){
		int fpToSpend = 0;
		if(currLevel == newLevel){
			return 0;
		}

		if(newLevel > currLevel){
			for(int levelDiff = currLevel+1; levelDiff <= newLevel; levelDiff++){
				fpToSpend += levelDiff;
			}
		}	
		else if(newLevel < currLevel){
			for(int levelDiff = currLevel; levelDiff >= newLevel+1; levelDiff--){
				fpToSpend -= levelDiff;
			}
		}
		return fpToSpend;
	}


	public void ReadFocusLevels(Char chr, BinaryReader br){
		// Reads in the order WriteFocusLevels writes, points then 14 levels as 32-bit ints;
		// attributes are not touched here.
		this.points = br.ReadInt32();
		for (int i = 0; i < NUMBER_OF_FOCUS_FIELDS; i++) {
			this.level[i] = br.ReadInt32();
		}
	}
	
	public void WriteFocusLevels(BinaryWriter bw){
		bw.Write(points);
		for (int i = 0; i < NUMBER_OF_FOCUS_FIELDS; i++) {
			bw.Write(level[i]);
		}
	}
	
	public void ApplyAttribChange(Char chr, int attrib, int amount){
		switch(attrib){
			case 0: chr.SetHPMax(chr.GetHPMax() + amount); break;
            case 1:
                chr.SetMPMax(chr.GetMPMax() + amount);
                // The field 1 boost also changes MP regeneration by a fifth, or a sixth for an
                // assassin in robes, with integer division: +12 adds 2, and removing it with -12
                // takes 2 away.
                int mpRegenTransformationFactor = 5;
                if (chr.GetArmorCatalogId() == Item.CATALOG_ID_ROBES && chr.GetClassId() == ClassId.CLASS_ASSASSIN)
                {
                    mpRegenTransformationFactor = 6;
                }
                chr.SetMPRegen( chr.GetMPRegen() + amount / mpRegenTransformationFactor );
                break;
			case 2: chr.SetAtk(chr.GetAtk() + amount); break;
			case 3: chr.SetPow(chr.GetPow() + amount); break;
			case 4: chr.SetDefPhy(chr.GetDefPhy() + amount); break;
			case 5: chr.SetDefBow(chr.GetDefBow() + amount); break;
			case 6: chr.SetDefMag(chr.GetDefMag() + amount); break;
			case 7: chr.SetCritChance(chr.GetCritChance() + amount); break;
			case 8: chr.SetMovRange(chr.movRange + amount); break;
			case 9: chr.SetRetaliate(chr.GetRetaliate() + amount); break;
		    // Fields 10 to 13 assign rather than add, so SetLevel's remove-then-add leaves the new
		    // level itself: raising from 1 to 2 writes -1, then 2.
		    case 10: chr.spmLvl[0] = amount; break;
		    case 11: chr.spmLvl[1] = amount; break;
		    case 12: chr.spmLvl[2] = amount; break;
		    case 13: chr.spmLvl[3] = amount; break;
		}
	}



	public int GetAttribBoost(Char chr, int attrib, int skillLevel){
		// Level 0 has no boost, which also keeps the index level-1 from going negative.
		if(skillLevel == 0){
			return 0;
		}
		switch(attrib){
			case 0: 
				// Field 0 picks the HP table for the equipped armour, falling back to the leather
				// table.
				if(chr.GetArmorCatalogId() == Item.CATALOG_ID_PLATES){
					return (STAGES_HP_MAX_PLATE[skillLevel-1]);
				}else if(chr.GetArmorCatalogId() == Item.CATALOG_ID_LEATHERS){
					return (STAGES_HP_MAX_LEATHER[skillLevel-1]);
				}else if(chr.GetArmorCatalogId() == Item.CATALOG_ID_ROBES){
					return (STAGES_HP_MAX_CLOTH[skillLevel-1]);
				}else{				//no armor? here are some leather armor class >_<
					return (STAGES_HP_MAX_LEATHER[skillLevel-1]);
				}
			case 1:
				// Assassins use the leather table whatever armour they wear.
				if(chr.GetClassId() == ClassId.CLASS_ASSASSIN){
					return STAGES_SP_MAX_LEATHER[skillLevel-1];
				}
				else if(chr.GetArmorCatalogId() == Item.CATALOG_ID_PLATES){
					return (STAGES_SP_MAX_PLATE[skillLevel-1]);
				}else if(chr.GetArmorCatalogId() == Item.CATALOG_ID_LEATHERS){
					return (STAGES_SP_MAX_LEATHER[skillLevel-1]);
				}else if(chr.GetArmorCatalogId() == Item.CATALOG_ID_ROBES){
					return (STAGES_SP_MAX_CLOTH[skillLevel-1]);
				}else{				//no armor? here are some leather armor class >_<
					return (STAGES_SP_MAX_LEATHER[skillLevel-1]);
				}
			case 2: return (STAGES_ATK[skillLevel-1]);
			case 3: return (STAGES_POW[skillLevel-1]);
			
			case 4: return (STAGES_DEFENSE[skillLevel-1]);
			case 5: return (STAGES_DEFENSE[skillLevel-1]);
			case 6: return (STAGES_DEFENSE[skillLevel-1]);
			
			case 7: return (STAGES_CRIT[skillLevel-1]);
			// Field 8 adds 1 only at level 3, so the distributors set it straight to 3 instead of
			// raising it step by step.
			case 8: if(skillLevel == 3){return 1;} 							//only Full Does boost the movement range
				return 0;
			case 9: return (STAGES_RETALIATE[skillLevel-1]);
			case 10: return skillLevel;
			case 11: return skillLevel;
			case 12: return skillLevel;
			case 13: return skillLevel;
		}
		return 0;		
	}
	
	public void DistributeFocusPoints(Char chr){
		int randomizer = 1;
		// Strategy by level: up to 6 an even split, 7 to 14 chosen by Randomizer.getInt(2, 3), 15
		// to 24 strategy 3, 25 and above the high-level strategy.
		if(chr.GetLvl() >= 25){
			randomizer = 4;
		}else if(chr.GetLvl() >= 15){
			randomizer = 3;		
		}else if(chr.GetLvl() > 6){
			randomizer = Randomizer.getInt(2, 3);
		}
		
		switch(randomizer){
			case 1: SplitEvenlyDistribution(chr);  break;
			case 2: FirstPrioMaxedDistribution(chr, false); break;
			case 3: FirstPrioMaxedDistribution(chr, true);  break;
			default: FirstPrioMaxedDistributionHighLevel(chr, true); break;
		}
	}
	
	private void SplitEvenlyDistribution(Char chr){
		bool flagPointsAssigned = false;
		// Only the first six priorities are raised one level per pass, repeating while any pass
		// succeeds; leftover points then give one level to each usable field in id order.
		int max = Mathf.Min(6, chr.focusPointPriority.Length);
		do{
			flagPointsAssigned = false;
			for(int i=0; i < max; i++){
				if(chr.focus.points == 0){
					return;
				}
				if(chr.focusPointPriority[i] == 8){
					flagPointsAssigned = SetLevel(chr, chr.focusPointPriority[i], this.GetLevel(chr.focusPointPriority[i]), 3, true) || flagPointsAssigned;
				}else if (this.CanBeUsed(chr, chr.focusPointPriority[i])){
					flagPointsAssigned = SetLevel(chr, chr.focusPointPriority[i], this.GetLevel(chr.focusPointPriority[i]), this.GetLevel(chr.focusPointPriority[i])+1, true) || flagPointsAssigned;
				}
			}
		}while(flagPointsAssigned);
		
		for(int i=0; i < NUMBER_OF_FOCUS_FIELDS; i++){
			if(chr.focus.points == 0){
				return;
			}
			if(i != 8 && CanBeUsed(chr, i)){
				SetLevel(chr, i, this.GetLevel(i), this.GetLevel(i)+1, true);
			}
		}
	}



	private void FirstPrioMaxedDistribution(Char chr, bool flagMax3){
		int len = chr.focusPointPriority.Length;
		bool flagPointsAssigned = false;
		
		int prio6 = Mathf.Min(6, chr.focusPointPriority.Length);
		for(int i=0; i < prio6; i++){
			if(chr.focus.points == 0){
				return;
			}
			int newLvl = 0;
			// Thresholds 6 and 3 are the costs from 0 to level 3 (1+2+3) and level 2 (1+2).
			// Because of the single &, the random draw runs whenever flagMax3 is true; for the
			// first two priorities it never exceeds 1, so they may always reach level 3.
			if(flagMax3 && chr.focus.points >= 6 & (Randomizer.getInt(0, i) <= 1)){
				newLvl = 3;
			}else if(chr.focus.points >= 3){
				newLvl = 2;
			}else if(chr.focus.points >= 1){
				newLvl = 1;
			}
			
			if(chr.focusPointPriority[i] == 8){
				flagPointsAssigned = SetLevel(chr, chr.focusPointPriority[i], this.GetLevel(chr.focusPointPriority[i]), 3, true) || flagPointsAssigned;
			}else if (this.CanBeUsed(chr, chr.focusPointPriority[i]) && newLvl > this.GetLevel(chr.focusPointPriority[i])){
				flagPointsAssigned = SetLevel(chr, chr.focusPointPriority[i], this.GetLevel(chr.focusPointPriority[i]), newLvl, true) || flagPointsAssigned;
			}		
		}
		
		
		do{
			// After the first six priorities, every priority is offered one more level per pass,
			// field 8 excepted.
			flagPointsAssigned = false;
			for(int i=0; i < len; i++){
				if(chr.focus.points == 0){
					return;
				}
				if(chr.focusPointPriority[i] != 8 && CanBeUsed(chr, chr.focusPointPriority[i])){ 
					flagPointsAssigned = SetLevel(chr, chr.focusPointPriority[i], this.GetLevel(chr.focusPointPriority[i]), this.GetLevel(chr.focusPointPriority[i])+1, true);
				}
			}
		}while(flagPointsAssigned);
		
		
		for(int i=0; i < NUMBER_OF_FOCUS_FIELDS; i++){
			if(chr.focus.points == 0){
				return;
			}
			if(i != 8 && CanBeUsed(chr, i)){
				SetLevel(chr, i, this.GetLevel(i), this.GetLevel(i)+1, true);
			}
		}
	}
	


	private void FirstPrioMaxedDistributionHighLevel(Char chr, bool flagMax3){
		bool flagPointsAssigned = false;
		// The number of top priorities is the points divided by the cost of the target level: 20
		// points with flagMax3 gives 20 / 6 = 3.
		int divider = chr.focus.points / 3;
		if(flagMax3){
			divider = chr.focus.points / 6;
		}
		int prio = Mathf.Min(divider, chr.focusPointPriority.Length);
		
		int newLvl = 0;
		for(int i=0; i < prio; i++){
			if(chr.focus.points == 0){
				return;
			}
			if(flagMax3 && chr.focus.points >= 6){
				newLvl = 3;
			}else if(chr.focus.points >= 3){
				newLvl = 2;
			}else if(chr.focus.points >= 1){
				newLvl = 1;
			}
			
			if(chr.focusPointPriority[i] == 8){
				flagPointsAssigned = SetLevel(chr, chr.focusPointPriority[i], this.GetLevel(chr.focusPointPriority[i]), 3, true) || flagPointsAssigned;
			}else if (this.CanBeUsed(chr, chr.focusPointPriority[i]) && newLvl > this.GetLevel(chr.focusPointPriority[i])){
				flagPointsAssigned = SetLevel(chr, chr.focusPointPriority[i], this.GetLevel(chr.focusPointPriority[i]), newLvl, true) || flagPointsAssigned;
			}
		}
		
		
		// Every field, not only priorities, is raised one level per pass but never past the last
		// newLvl, which stays 0 when no priority was handled; field 8 goes straight to 3.
		do{
			flagPointsAssigned = false;
			for(int i=0; i < NUMBER_OF_FOCUS_FIELDS; i++){
				if(chr.focus.points == 0){
					return;
				}
				if(i == 8){
					flagPointsAssigned = SetLevel(chr, i, this.GetLevel(i), 3, true) || flagPointsAssigned;
				}else if (this.CanBeUsed(chr, i) && newLvl > this.GetLevel(i)){
					flagPointsAssigned = SetLevel(chr, i, this.GetLevel(i), this.GetLevel(i)+1, true) || flagPointsAssigned;
				}
			}
		}while(flagPointsAssigned);
	}
	
	
	
	
	
	
	private bool CanBeUsed(Char chr, int focusId){
		// Fields 11, 12 and 13 unlock at character levels 3, 6 and 9; other fields are always
		// usable.
		if(focusId == 11 && chr.GetLvl() < 3){
			return false;
		}
		if(focusId == 12 && chr.GetLvl() < 6){
			return false;
		}
		if(focusId == 13 && chr.GetLvl() < 9){
			return false;
		}
		return true;
	}



	private void ShuffleArray(int[] array, int startIndex){
		int len = array.Length;
		if(startIndex >= len){
			startIndex = len-1;
		}
		// 30 random swaps among indices from startIndex to the end leave earlier entries in place;
		// a startIndex past the end is clamped to the last index, so nothing moves.
		for(int i=0; i < 30; i++){
			int newLocation1 = Randomizer.getInt(startIndex, len-1); //inclusive
			int newLocation2 = Randomizer.getInt(startIndex, len-1);
			int temp = array[newLocation1];
			array[newLocation1] = array[newLocation2];
			array[newLocation2] = temp;
		}
	}
}
