/*
 * Keeps one faction's benched characters and moves them between this pool and the shared active
 * list in mReg.charList. Activate checks CanBeActivated, places the character on the grid and
 * removes it from the pool. Deactivate and TransferCharListToPoolAndRest move characters back, and
 * Regenerate heals pool members between turns. A separate spawn probability, reset to 100 by
 * Clear, rises after each turn through AdjustSpawnRateAfterEndOfTurn and falls after each enemy
 * death through AdjustSpawnRateAfterEnemyDeath.
 */
using UnityEngine;
using System.Collections;

public class CharPool {
	/// <summary>
	/// Result codes returned by CanBeActivated and Activate; GetErrorText turns the non-zero ones
	/// into messages.
	/// </summary>
	public const int ACT_OK = 0;
	public const int ACT_MAX_ACTIVE_FACTION_LIMIT_REACHED = 1;
	public const int ACT_WOUNDED = 2;
	public const int ACT_CHAR_NULL = 3;
	public const int ACT_FINISHED_TURN = 4;
	public const int NUMBER_OF_SORT_ALGORITHMS = 6;
	private const int HEAL_RATE_PER_TURN = 21;
	private SystemRegistry mReg;
	protected CharVector vector;		// char pool chars. possibly active chars also listed.
	private int faction;				// channel of this pool
	/// <summary>
	/// Cap on active members of this faction in mReg.charList; CanBeActivated and
	/// IsAnyCharActivailable refuse once the count reaches it, and SetMaxActiveFactionMembers
	/// clamps negatives to 0.
	/// </summary>
	public int maxActiveFactionMembers;
	private int spawnProbability;

	public CharPool(SystemRegistry reg, int faction) {
		mReg = reg;
		vector = new CharVector();
		this.faction = faction;
		// Clear runs on the still empty vector here only to set the spawn probability to its
		// maximum.
		Clear();
	}
	
	public CharVector GetChars() {
		return vector;
	}
	
	public int GetMaxActiveFactionMembers() {
		return maxActiveFactionMembers;
	}
	
	public int GetCharIndex(object a) {
		return vector.GetIndex(a);
	}

	public void SetMaxActiveFactionMembers(int amount) {
		maxActiveFactionMembers = Mathf.Max(amount, 0);
	}
	
	public int GetSize() {
		return vector.Count;
	}
	
	public int GetMaxSize() {
		// Difficulty 3 allows 36 pool members, difficulties 4 and 5 allow 24, and every other
		// setting falls back to the configured default.
		switch(GameOptions.difficulty) {
			case GameOptions.DIFFICULTY_3: return 36;
			case GameOptions.DIFFICULTY_4: return 24;
			case GameOptions.DIFFICULTY_5: return 24;
			default: return GameConfiguration.DEF_MAX_CHAR_POOL_SIZE;
		}
	}
	
	/// <summary>
	/// Linear search returning the first character whose first name matches exactly, or null; Add
	/// relies on it to keep first names unique in the pool.
	/// </summary>
	public Char GetCharByName(string firstName) {
		Char re = null;
		for(int i = 0; i < vector.Count; i++) {
			Char chr = (Char) vector[i];
			if(chr.GetFirstName().Equals(firstName)) {
				re = chr;
				break;
			}
		}
		return re;
	}
	
	public Char GetChar(int index) {
		if(index >= vector.Count)
			return null;
		return (Char) vector[index];
	}
	
	public IEnumerator GetEnumerator() {
		return vector.GetEnumerator();
	}
	
	public void Clear() {
		// Each character is discarded before the vector is emptied; exceptions from Discard are
		// swallowed so one failing character does not stop the rest.
		for(int i = vector.Count; --i >= 0;) {
			Char chr = (Char) vector[i];
			try { chr.Discard(); } catch {}
		}
		vector.Clear();
		InitSpawnProbability();
	}
	
	public void Add(Char chr) {
		if(chr == null)
			return;
		chr.SetPoolCharacter(true);
		// A character whose first name is already pooled is not added again, yet it is still
		// flagged as a pool character and set inactive.
		if(GetCharByName(chr.GetFirstName()) == null)
			vector.Add(chr);
		chr.SetActive(false);
	}
	
	public void RemovePermanent(Char chr) {
		chr.SetPoolCharacter(false);
		vector.Remove(chr);
	}
	
	public void TransferCharListToPoolAndRest() {
		// Only faction members flagged as pool characters leave the active list; the others stay
		// active, and a failure on one character is swallowed so the loop continues.
		CharVector vec = mReg.charList.GetFactionVector(faction, CharList.SELECTOR_ALL_MEMBERS);
		IEnumerator iter = vec.GetEnumerator();
		while(iter.MoveNext()) {
			Char chr = (Char) iter.Current;
			if(chr.IsPoolCharacter()) {
				try {
					Add(chr);
					mReg.charList.Remove(chr);
					chr.SetActive(false);
				} catch {}
			}
		}
		// After the transfer every pooled character rests, including those that were already in
		// the pool.
		iter = vector.GetEnumerator();
		while(iter.MoveNext()) {
			Char chr = (Char) iter.Current;
			chr.Rest();
		}
	}	
	
	/// <summary>
	/// Checks run in order: neutral never qualifies, then the faction needs an outpost, room under
	/// the active limit and at least one outpost tile with no character on it. Enemies then pass
	/// regardless of wounds, while allies also need a pool member with no knocked-out turns left.
	/// </summary>
	public bool IsAnyCharActivailable() {
		int notActiveChannel = 0;
		switch(faction) {
			case Faction.ALLY: notActiveChannel = ObjType.OUTPOST_ALLY; break;
			case Faction.ENEMY: notActiveChannel = ObjType.OUTPOST_ENEMY; break;
			case Faction.NEUTRAL: return false;
		}
		if(mReg.objList.GetCoords(notActiveChannel).IsEmpty())
			return false;
		if(mReg.charList.GetNoOfFactionMembers(faction) >= maxActiveFactionMembers)
			return false;
		bool allOutpostsOccupied = true;
		IEnumerator iter = mReg.objList.GetCoords(notActiveChannel).GetEnumerator();
		while(iter.MoveNext()) {
			Coord coord = (Coord) iter.Current;
			if(mReg.charList.Get(coord) == null) {
				allOutpostsOccupied = false;
				break;
			}
		}
		if(allOutpostsOccupied)
			return false;

		if(faction == Faction.ENEMY) 
			return true;
		iter = vector.GetEnumerator();
		while(iter.MoveNext()) {
			Char chr = (Char) iter.Current;
			if(chr.GetTurnsStillKnockedOut() == 0)
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Ready and wounded counts split the pool on whether knocked-out turns remain, so together
	/// they equal GetSize.
	/// </summary>
	public int GetNoOfReadyForBattleChars() {
		int re = 0;
		for(int i = vector.Count; --i >= 0;) {
			Char chr = (Char) vector[i];
			if(chr.GetTurnsStillKnockedOut() == 0)
				re++;
		}
		return re;
	}
	
	public int GetNoOfWounded() {
		int re = 0;
		for(int i = vector.Count; --i >= 0;) {
			Char chr = (Char) vector[i];
			if(chr.GetTurnsStillKnockedOut() > 0)
				re++;
		}
		return re;
	}
	
	public int Activate(Char chr, TileGrid tileGrid, Coord spawnPoint) {
		// The first failing check decides the code: a character that is both wounded and over the
		// limit reports ACT_WOUNDED.
		int er = CanBeActivated(chr);
		if(er != ACT_OK) {
			return er;
		}
		
		chr.Activate(tileGrid, spawnPoint);
		mReg.charList.Add(chr);
		chr.SetActive(true);
		vector.Remove(chr);
		return ACT_OK;
	}
	
	public int CanBeActivated(Char chr) {
		if(chr == null) {
			return ACT_CHAR_NULL;
		}
		if(chr.GetTurnsStillKnockedOut() > 0) {
			return ACT_WOUNDED;
		}
		if(chr.HasFinishedTurn() || chr.IsBewitched()) {
			return ACT_FINISHED_TURN;
		}
		if(mReg.charList.GetNoOfFactionMembers(faction) >= maxActiveFactionMembers) {
			return ACT_MAX_ACTIVE_FACTION_LIMIT_REACHED;
		}
		return ACT_OK;
	}
	
	/// <summary>
	/// Bypasses every CanBeActivated check, including the active limit; a character at 0 HP or less
	/// comes back with 1 HP and a fresh turn.
	/// </summary>
	public void ForceActivate(Char chr, Coord spawnPoint) {
		if(chr != null) {
			chr.Activate(mReg.tileGrid, spawnPoint);
			mReg.charList.Add(chr);
			chr.SetActive(true);
			if(chr.GetHP() <= 0) {
				chr.SetHP(1);
			}
			chr.SetFinishedTurn(false);
			vector.Remove(chr);
		}
	}
	
	public string GetErrorText(int code) {
		switch(code) {
			case ACT_CHAR_NULL: return "No more Chars available";
			case ACT_WOUNDED: return "Unit is wounded yet";
			case ACT_MAX_ACTIVE_FACTION_LIMIT_REACHED: return "Max active limit reached";
			case ACT_FINISHED_TURN: return "Unit has just finished its turn.";
		}
		return "OK";
	}

	public int Activate(Char chr, Coord spawnPoint) {
		return Activate(chr, mReg.tileGrid, spawnPoint);
	}
	
	/// <summary>
	/// Reverses Activate: the character leaves the active list, returns to the pool through Add,
	/// then loses its buffs.
	/// </summary>
	public void Deactivate(Char chr) {
		if(chr == null)
			return;
		mReg.charList.Remove(chr);
		chr.SetActive(false);
		Add(chr);
		mReg.buffList.RemoveBuffs(chr);
	}
	
	public int Activate(string firstName, TileGrid tileGrid, Coord spawnPoint) {
		return Activate(GetCharByName(firstName), tileGrid, spawnPoint);
	}
	
	/// <summary>
	/// Knocked-out turns fall by one, MP regenerates up to its maximum, and HP gains its regen plus
	/// 21 percent of max. Example: HP 10 of 50 with regen 3 gives 50 * 21 / 100 = 10, so HP becomes
	/// min(50, 10 + 3 + 10) = 23.
	/// </summary>
	public void Regenerate() {
		IEnumerator iter = vector.GetEnumerator();
		while(iter.MoveNext()) {
			Char chr = (Char) iter.Current;
			if(chr.GetTurnsStillKnockedOut() > 0)
				chr.SetTurnsStillKnockedOut(chr.GetTurnsStillKnockedOut() - 1);
			if(chr.GetMP() < chr.GetMPMax())
				chr.SetMP(Mathf.Min(chr.GetMPMax(), chr.GetMP() + chr.GetMPRegen()));
			if(chr.GetHP() < chr.GetHPMax())
				chr.SetHP(Mathf.Min(chr.GetHPMax(), chr.GetHP() + chr.GetHPRegen() + chr.GetHPMax() * HEAL_RATE_PER_TURN / 100));
			chr.SetFinishedTurn(false);
		}
	}
	
	/// <summary>
	/// Finds the highest-level character whose weapon and armor catalog ids match, where an id of 0
	/// matches any. The comparison is strictly greater, so ties keep the earliest in the pool and
	/// level 0 characters are never returned.
	/// </summary>
	public Char GetMaxLvlChr(int weaponCatalogId, int armorCatalogId) {
		int lvl = 0;
		Char re = null;
		for(int i = 0; i < vector.Count; i++) {
			Char chr = (Char) vector[i];
			if(chr.GetLvl() > lvl) {
				if(chr.GetWpnCatalogId() == weaponCatalogId || weaponCatalogId == 0) {
					if(chr.GetArmorCatalogId() == armorCatalogId || armorCatalogId == 0) {
						lvl = chr.GetLvl();
						re = chr;
					}
				}
			}
		}
		return re;
	}
	
	public int GetMaxLvl() {
		int lvl = 0;
		IEnumerator iter = vector.GetEnumerator();
		while(iter.MoveNext()) {
			Char chr = (Char) iter.Current;
			if(chr.GetLvl() > lvl)
				lvl = chr.GetLvl();
		}
		return lvl;
	}
	
	// rounded
	public int GetAverageLvl() {
		int lvl = 0;
		int count = vector.Count;
		for(int i = 0; i < count; i++) {
			Char chr = (Char) vector[i];
			lvl += chr.GetLvl();
		}
		// An empty pool falls back to the level of the first active character, or 10 when nothing
		// is active.
		if(count == 0) {
			if(mReg.charList.GetSize() != 0)
				return mReg.charList.getFirst().GetLvl();
			else
				return 10;
		} else {
			// Mathf.Round sends halves to the even integer: levels 2 and 3 average 2.5 and give 2,
			// while levels 3 and 4 give 4.
			return (int) Mathf.Round((float) lvl / (float) count);
		}
	}
	
	public void ResetNoOfDefeats() {
		for(int i = vector.Count; --i >= 0;) {
			Char chr = (Char) vector[i];
			chr.SetNoOfTimesDefeated(0);
		}
	}	

	public void ApplyCurrenSortAlgorithm(int sortAlgorithm) {
		switch(sortAlgorithm) {
			case Char.SORT_BY_CLASS: vector.SortClassName(); break;
			case Char.SORT_BY_LEVEL: vector.SortLvlDesc(); break;
			case Char.SORT_BY_HP: vector.SortHPMaxDesc(); break;
			case Char.SORT_BY_DAMAGE: vector.SortDamageDesc(); break;
			case Char.SORT_BY_MOV: vector.SortMovDesc(); break;
			case Char.SORT_BY_UNOPTIMIZED: vector.SortUnusedSkillsDesc(); break;
			case Char.SORT_BY_UNOPTIMIZEDSTATS: vector.SortUnoptimizedDesc(); break;
		}
	}
	
	public void InitSpawnProbability() {
		spawnProbability = GetMaxSpawnProbability();
	}
	
	private int GetMaxSpawnProbability() {
		return 100;
	}
	
	public int GetSpawnProbability() {
		return spawnProbability;
	}
	
	public void SetSpawnProbability(int newProbability) {
		spawnProbability = newProbability;
	}
	
	/// <summary>
	/// Raises the chance by a difficulty share of the degeneration value, floored at 1 and capped
	/// at 100. Example: degeneration 10 on difficulty 3 gives 10 * 30 / 100 = 3, minus 1 for being
	/// at least 9, so +2; degeneration 4 on difficulty 1 gives 0, plus 1, so +1.
	/// </summary>
	public void AdjustSpawnRateAfterEndOfTurn() {
		int difficultyFactor = 0;
		switch(GameOptions.difficulty) {
			case GameOptions.DIFFICULTY_1: difficultyFactor = 20; break;
			case GameOptions.DIFFICULTY_2: difficultyFactor = 25; break;
			case GameOptions.DIFFICULTY_3:
			case GameOptions.DIFFICULTY_4: difficultyFactor = 30; break;
			case GameOptions.DIFFICULTY_5: difficultyFactor = 35; break;
		}
		int spDeg = mReg.sm.GetSpawnProbabilityDegeneration() * difficultyFactor / 100;
		if(mReg.sm.GetSpawnProbabilityDegeneration() >= 12) {
			spDeg -= 2;
		} else if(mReg.sm.GetSpawnProbabilityDegeneration() >= 9) {
			spDeg -= 1;
		} else if(mReg.sm.GetSpawnProbabilityDegeneration() <= 5) {
			spDeg += 1;
		}
		spDeg = Mathf.Max(1, spDeg);
		spawnProbability += spDeg;
		spawnProbability = Mathf.Min(spawnProbability, GetMaxSpawnProbability());
	}
	
	/// <summary>
	/// Lowers the chance by a percentage of itself, where the percentage is the degeneration value
	/// shifted by difficulty and floored at 2. Example: degeneration 5 on difficulty 1 at chance
	/// 100 gives 7, so 93; at degeneration 2 the divisor is 90, so factor 2 removes 200 / 90 = 2.
	/// </summary>
	public void AdjustSpawnRateAfterEnemyDeath() {
		int redFactor = mReg.sm.GetSpawnProbabilityDegeneration();
		switch(GameOptions.difficulty) {
			case GameOptions.DIFFICULTY_1: redFactor += 2; break;
			case GameOptions.DIFFICULTY_2: redFactor += 1; break;
			case GameOptions.DIFFICULTY_3: break;
			case GameOptions.DIFFICULTY_4: redFactor -= 1; break;
			case GameOptions.DIFFICULTY_5: redFactor -= 1; break;
		}
		redFactor = Mathf.Max(2, redFactor);
		if(mReg.sm.GetSpawnProbabilityDegeneration() > 2) {
			redFactor = spawnProbability * redFactor / 100;
		} else {
			redFactor = spawnProbability * redFactor / 90;
		}
		// Integer division can yield 0 at low chances, so the cut is at least 1 before the result
		// is clamped to 0 and then to the configured minimum.
		if(redFactor <= 0)
			redFactor = 1;
		spawnProbability = Mathf.Max(0, spawnProbability - redFactor);
		spawnProbability = Mathf.Max(GameOptions.flagSpawnProbabilityMin, spawnProbability);
	}
}
