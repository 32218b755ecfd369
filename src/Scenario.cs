/*
 * Builds a scenario's game state from a binary resource named by the lowercased campaign id plus
 * the scenario number, e.g. "Tut" and 3 give "scenarios/tut3". The sections are read in a fixed
 * order from one stream: header, events, landscape, objects, characters. Each reader must consume
 * exactly its own bytes for the next one to line up. Every registered event also adds victory and
 * defeat text and rewards, which the description panel shows. The character list and both pools
 * come from the registry, and the landscape step writes the tile grid and cursor back into it.
 */
using System.IO;
using System;
using UnityEngine;

public class Scenario {
	public SystemRegistry mReg;
	public GameConfiguration res;
	/// <summary>
	/// Kept in its original case; only the resource path lowercases it.
	/// </summary>
	public string campaignId;
	public int scenId;
	public string scenTitle;
	public string scenDescription;
	public CharList charList;
	public CharPool allyPool;
	public CharPool enemyPool;
	/// <summary>
	/// When false, object and character records are still read to keep the stream aligned, but
	/// nothing is added to the game.
	/// </summary>
	public bool flagNewScen;
	/// <summary>
	/// Filled by the header; characters stored with the random-spawn class id draw their class from
	/// this list.
	/// </summary>
	public byte[] spawnClassIds;
	public int spawnLvl;
	public TileGrid tileGrid;
	/// <summary>
	/// Holds events from the file plus activation events that AddChar creates for pooled allies.
	/// </summary>
	public FlexList registeredEvents;
	public FlexList victoryDescriptions;
	public FlexList defeatDescriptions;
	public RewardList rewards;
	public string[,] hints;
	public int spawnProbabilityDegenerationAfterDeath;
	public int defenderSpawnChance;
	public ScenarioStats scenarioStats;

	/// <summary>
	/// Event, description and reward lists start empty here and are only appended to afterwards.
	/// </summary>
	public Scenario(SystemRegistry reg, string campaignId, int scenId, bool flagNewScen) : base() {
		this.mReg = reg;
		this.res = reg.cfg;
		this.campaignId = campaignId;
		this.scenId = scenId;
		this.flagNewScen = flagNewScen;
		charList = reg.charList;
		allyPool = reg.allyPool;
		enemyPool = reg.enemyPool;
		registeredEvents = new FlexList();
		victoryDescriptions = new FlexList();
		defeatDescriptions = new FlexList();
		rewards = new RewardList();
		scenarioStats = new ScenarioStats();
	}

	public string GetScenarioTitle() {
		return scenTitle;
	}

	public string GetScenarioDescription() {
		return scenDescription;
	}

	public TileGrid GetLandscape() {
		return tileGrid;
	}

	public byte[] GetSpawnClassIds() {
		return spawnClassIds;
	}

	public int GetSpawnLvl() {
		return spawnLvl;
	}

	/// <summary>
	/// Any failure inside, including a missing asset making asset null, is rethrown as a plain
	/// Exception whose message names the section in progress. The original exception is dropped.
	/// </summary>
	public void CreateScenario() {
		string currOperation = string.Empty;
		try {
			string scenFileName = campaignId.ToLower() + scenId;
			// Stats are cleared before loading so character counts from an earlier load do not
			// carry over.
			scenarioStats.Reset();
			TextAsset asset;
			asset = Resources.Load("scenarios/" + scenFileName) as TextAsset;
			Stream instream = new MemoryStream(asset.bytes);
			using (BinaryReader binReader = new BinaryReader(instream)) {
				binReader.BaseStream.Seek(0, SeekOrigin.Begin);
				currOperation = "load title and description";
				LoadHeader(binReader);
				currOperation = "load events";
				LoadEvents(binReader);
				currOperation = "load landscape";
				LoadLandscape(binReader);
				currOperation = "load objects";
				LoadObjects(binReader);
				currOperation = "load characters";
				LoadCharacters(binReader);
				binReader.Close();
				// Unloading happens only after every section is read; on failure the catch runs
				// instead.
				Resources.UnloadAsset(asset);
			}
		}
		catch {
			throw new Exception(" Problem to " + currOperation + " for " + campaignId + scenId + ".dat");
		}
	}

	/// <summary>
	/// Reads only the header and events, enough to build the mission description without creating
	/// the map or characters. Errors are swallowed, so fields keep their previous values. Events
	/// are appended without clearing earlier ones.
	/// </summary>
	public void LoadScenarioInfo() {
		try {
			string scenFileName = campaignId.ToLower() + scenId;
			TextAsset asset;
			asset = Resources.Load("scenarios/" + scenFileName) as TextAsset;
			Stream instream = new MemoryStream(asset.bytes);
			using (BinaryReader binReader = new BinaryReader(instream)) {
				binReader.BaseStream.Seek(0, SeekOrigin.Begin);
				LoadHeader(binReader);
				LoadEvents(binReader);
				binReader.Close();
				Resources.UnloadAsset(asset);
			}
		}
		catch {
		}
	}

	/// <summary>
	/// The field order here must match the file layout. The enemy cap gets the current difficulty
	/// added, e.g. a stored 4 at difficulty 2 gives 6.
	/// </summary>
	private void LoadHeader(BinaryReader br) {
		scenTitle = Platform.ReadJavaString(br);
		scenDescription = Platform.ReadJavaString(br);
		allyPool.SetMaxActiveFactionMembers(Platform.ReadJavaInt(br));
		enemyPool.SetMaxActiveFactionMembers(Platform.ReadJavaInt(br) + GameOptions.difficulty);
		// A length-prefixed byte list: one int count, then that many single bytes.
		int sclength = Platform.ReadJavaInt(br);
		spawnClassIds = new byte[sclength];
		for (int i = 0; i < sclength; i++) {
			spawnClassIds[i] = br.ReadByte();
		}
		spawnLvl = Platform.ReadJavaInt(br);
		spawnProbabilityDegenerationAfterDeath = Platform.ReadJavaInt(br);
		defenderSpawnChance = Platform.ReadJavaInt(br);
	}

	/// <summary>
	/// Reads the default tile, the start position and the dimensions, then width*height bytes
	/// stored column by column. Byte k lands at spots[k / height, k % height]. With width 3 and
	/// height 2, bytes 0..5 fill [0,0],[0,1],[1,0],[1,1],[2,0],[2,1].
	/// </summary>
	private void LoadLandscape(BinaryReader br) {
		byte defaultTile = br.ReadByte();
		// C# evaluates arguments left to right, so x is read before y.
		Coord firstReadablePos = new Coord(Platform.ReadJavaInt(br), Platform.ReadJavaInt(br));
		int width = Platform.ReadJavaInt(br);
		int height = Platform.ReadJavaInt(br);
		byte[] vectorBytes = new byte[width * height];
		br.Read(vectorBytes, 0, vectorBytes.Length);
		int[,] spots = new int[width,height];
		int i, j, k = 0;
		for (i = 0; i < width; i++) {
			for (j = 0; j < height; j++) {
				spots[i,j] = vectorBytes[k];
				k++;
			}
		}
		tileGrid = mReg.factory.CreateTileGrid(mReg, defaultTile, spots);
		// The registry gets the new grid before the cursor is created and placed on the start
		// position, which the camera is also centred on.
		mReg.tileGrid = tileGrid;
		mReg.cursor = mReg.factory.CreateCursor(mReg);
		mReg.cursor.SetCursorNormal();
		mReg.cursor.SetXY(firstReadablePos.GetX(), firstReadablePos.GetY());
		mReg.camera.SetGridPositionCentred(firstReadablePos.GetX(), firstReadablePos.GetY());
	}

	/// <summary>
	/// When a new scenario contains any random-faction outpost and no ally outpost exists, one
	/// enemy outpost is picked at random and switched to the ally faction. This guarantees the
	/// player an outpost when enemy outposts exist.
	/// </summary>
	private void LoadObjects(BinaryReader br) {
		bool assignNewManager = false;
		int objLength = Platform.ReadJavaInt(br);
		for (int i = 0; i < objLength; i++) {
			byte objId = br.ReadByte();
			string objName = Platform.ReadJavaString(br);
			int objpx = Platform.ReadJavaInt(br);
			int objpy = Platform.ReadJavaInt(br);
			if (flagNewScen) {
				mReg.objList.Add(objId, objName, objpx, objpy);
				if (objId == ObjType.OUTPOST_RANDOM_FACTION) {
					assignNewManager = true;
				}
			}
		}
		if (assignNewManager) {
			CoordList coords = mReg.objList.GetCoords(ObjType.OUTPOST_ALLY);
			if (coords.GetSize() == 0) {
				coords = mReg.objList.GetCoords(ObjType.OUTPOST_ENEMY);
				if (coords.GetSize() > 0) {
					// Picks an index between 0 and size-1 so coords.Get(r) stays in range.
					int r = Randomizer.getInt(0, coords.GetSize() - 1);
					mReg.objList.SwitchFaction(coords.Get(r).GetX(), coords.Get(r).GetY(), Faction.ALLY);
				}
			}
		}
	}

	/// <summary>
	/// Each record is read in full, then kept only for a new scenario whose difficulty setting is
	/// at least the record's difficulty. A record marked 2 is skipped at difficulty 1.
	/// </summary>
	private void LoadCharacters(BinaryReader br) {
		int charsLength = Platform.ReadJavaInt(br);
		for (int i = 0; i < charsLength; i++) {
			byte classId = br.ReadByte();
			int level = Platform.ReadJavaInt(br);
			string firstName = Platform.ReadJavaString(br);
			int x = Platform.ReadJavaInt(br);
			int y = Platform.ReadJavaInt(br);
			int faction = Platform.ReadJavaInt(br);
			bool pool = br.ReadBoolean();
			int aiRole = Platform.ReadJavaInt(br);
			bool keyCharFlag = br.ReadBoolean();
			int elite = Platform.ReadJavaInt(br);
			int difficulty = Platform.ReadJavaInt(br);
			if (flagNewScen && GameOptions.difficulty >= difficulty) {
				if (classId == ClassId.CLASS_RANDOM_SPAWN) {
					int len = spawnClassIds.Length;
					classId = spawnClassIds[Randomizer.GetPseudoInt(0, len - 1)];
				}
				AddChar(classId, level, firstName, x, y, faction, pool, aiRole, keyCharFlag, elite, false);
				// Only characters placed on the map count as employed. Pooled ones are not
				// counted.
				if ((!pool) && (faction == Faction.ALLY)) {
					mReg.sm.GetCurrentScenarioStats().statEmployedAllies++;
				}
				if ((!pool) && (faction == Faction.ENEMY)) {
					mReg.sm.GetCurrentScenarioStats().statEmployedEnemies++;
				}
				// Neutrals count as enemies only while the ally and neutral factions are at war.
				if ((!pool) && (faction == Faction.NEUTRAL) && (Faction.IsWarBetween(Faction.ALLY, Faction.NEUTRAL))) {
					mReg.sm.GetCurrentScenarioStats().statEmployedEnemies++;
				}
			}
		}
	}

	/// <summary>
	/// The defaults are added after all events, so they apply only when no event produced victory
	/// or defeat text.
	/// </summary>
	private void LoadEvents(BinaryReader br) {
		int eventsLength = Platform.ReadJavaInt(br);
		for (int i = 0; i < eventsLength; i++) {
			int eventType = Platform.ReadJavaInt(br);
			int actionType = Platform.ReadJavaInt(br);
			string charName = Platform.ReadJavaString(br);
			int number = Platform.ReadJavaInt(br);
			int x = Platform.ReadJavaInt(br);
			int y = Platform.ReadJavaInt(br);
			int x2 = Platform.ReadJavaInt(br);
			int y2 = Platform.ReadJavaInt(br);
			string[,] conversation = LoadConversation(br);
			GameEvent currEvent = new GameEvent(eventType, actionType, charName, number, new Coord(x, y), new Coord(x2, y2), conversation);
			RegisterEvent(currEvent);
		}
		AddDefaultWinLossDescriptionsIfRequired();
	}

	/// <summary>
	/// Returns null for zero lines. Each line is two strings, stored in columns 0 and 1.
	/// </summary>
	private string[,] LoadConversation(BinaryReader br) {
		string[,] conversation = null;
		int linesLength = Platform.ReadJavaInt(br);
		if (linesLength != 0) {
			conversation = new string[linesLength,2];
			for (int j = 0; j < linesLength; j++) {
				conversation[j,0] = Platform.ReadJavaString(br);
				conversation[j,1] = Platform.ReadJavaString(br);
			}
		}
		return conversation;
	}

	/// <summary>
	/// A level of zero or less takes the spawn level instead. A named ally already in the ally pool
	/// is reused; if this record places it on the map, an activation event at (x, y) is registered
	/// instead of a new character. A name already in the character list also returns that
	/// character. Otherwise a new character is created and stored in a pool or the list.
	/// </summary>
	private Char AddChar(byte classId, int level, string firstName, int x, int y, int faction, bool poolFlag, int aiRole, bool keyCharFlag, int eliteLvl, bool flagSummoned) {
		if (level <= 0) {
			level = mReg.sm.GetSpawnLvl();
		}
		Char cpool = null;
		if (faction == Faction.ALLY) {
			cpool = allyPool.GetCharByName(firstName);
		}
		if (cpool != null) {
			if (!poolFlag) {
				RegisterEvent(new GameEvent(GameEvent.EVT_NEW_SCENARIO, GameEvent.ACTION_ACTIVATE_ALLY, firstName, GameEvent.IGNORE_NUMBER, new Coord(x, y), GameEvent.IGNORE_COORD, null));
			}
			return cpool;
		}
		Char cchars = mReg.charList.GetCharByName(firstName);
		if (cchars != null) {
			return cchars;
		}
		cchars = CharFactory.Create(mReg, false, classId, level, firstName, string.Empty, x, y, faction, keyCharFlag, eliteLvl, flagSummoned, true, level);
		cchars.SetAIRole(aiRole);
		// Couriers get their own starting position as the courier target.
		if (aiRole == ChrAIRol.COURIER) {
			cchars.SetAICourierTarget(new Coord(x, y));
		}
		if (poolFlag) {
			// Every non-ally faction, neutral included, goes to the enemy pool.
			if (faction == Faction.ALLY) {
				allyPool.Add(cchars);
			}
			else {
				enemyPool.Add(cchars);
			}
		}
		else {
			charList.Add(cchars);
		}
		return cchars;
	}

	public void ClearRegisteredEvents() {
		registeredEvents.Clear();
	}

	/// <summary>
	/// Descriptions and rewards are derived when each event is registered, so their order follows
	/// registration order.
	/// </summary>
	public void RegisterEvent(GameEvent currEvent) {
		registeredEvents.Add(currEvent);
		DerivateWinLossDescription(currEvent);
		DerivateRewards(currEvent);
	}

	/// <summary>
	/// charName uses the display name from the ally pool, then the character list, falling back to
	/// the raw event name. It stays null when the event names no character.
	/// </summary>
	private void DerivateWinLossDescription(GameEvent currEvent) {
		string charName = null;
		if (!currEvent.GetCharName().Equals(string.Empty)) {
			Char ch = mReg.allyPool.GetCharByName(currEvent.GetCharName());
			if (ch == null) {
				ch = mReg.charList.GetCharByName(currEvent.GetCharName());
			}
			if (ch != null) {
				charName = ch.GetDisplayName();
			}
			else {
				charName = currEvent.GetCharName();
			}
		}
		switch (currEvent.GetActionType()) {
			case GameEvent.ACTION_SCEN_WON:
			if (currEvent.GetEventType() == GameEvent.EVT_KILLED) {
				if (!currEvent.GetCharName().Equals(string.Empty)) {
					victoryDescriptions.Add("Defeat " + charName.Trim() + ".");
				}
				// A number other than -1 adds the all-enemies goal, alongside any named target.
				if (currEvent.GetNumber() != -1) {
					victoryDescriptions.Add("Defeat all enemies.");
				}
			}
			if (currEvent.GetEventType() == GameEvent.EVT_TURN_ENDED) {
				// A turn-ended win after exactly 1 turn is described as story-only, with no defeat
				// condition.
				if (currEvent.GetNumber() == 1) {
					victoryDescriptions.Add("Automatically (story only)");
					defeatDescriptions.Add("None");
				}
				else {
					victoryDescriptions.Add("Stay alive for " + currEvent.GetNumber() + " turn(s).");
				}
			}
			break;
			case GameEvent.ACTION_SCEN_WON_AFTER_POSITION_REACHED:
			if (currEvent.GetEventType() == 7) {
				victoryDescriptions.Add(charName + " must reach position (" + currEvent.GetCoord().GetX() + "," + currEvent.GetCoord().GetY() + ").");
			}
			break;
			case GameEvent.ACTION_SCEN_LOSS_AFTER_POSITION_REACHED:
			if (currEvent.GetEventType() == GameEvent.EVT_TURN_ENDED) {
				defeatDescriptions.Add(charName + " reaches position (" + currEvent.GetCoord().GetX() + "," + currEvent.GetCoord().GetY() + ").");
			}
			break;
			case GameEvent.ACTION_SCEN_LOSS_ALL_DEFEATED:
			if (currEvent.GetEventType() == GameEvent.EVT_KILLED) {
				if (currEvent.GetNumber() != -1) {
					defeatDescriptions.Add("All " + Faction.GetName(currEvent.GetNumber()) + " are defeated.");
				}
			}
			break;
			case GameEvent.ACTION_SCEN_LOSS:
			if (currEvent.GetEventType() == GameEvent.EVT_KILLED) {
				if (!currEvent.GetCharName().Equals(string.Empty)) {
					defeatDescriptions.Add(charName + " is defeated.");
				}
				if (currEvent.GetNumber() != -1) {
					defeatDescriptions.Add("Any of the " + Faction.GetName(currEvent.GetNumber()).ToLower() + " are defeated.");
				}
				Char chara = mReg.charList.GetCharByName(currEvent.GetCharName());
				// Adds the army clause when the named character is not an ally and the number is
				// not 0.
				if (chara != null && !chara.IsAlly() && currEvent.GetNumber() != 0) {
					defeatDescriptions.Add("Your entire army is defeated.");
				}
			}
			if (currEvent.GetEventType() == GameEvent.EVT_TURN_ENDED) {
				defeatDescriptions.Add("You didn't defeat " + charName + " within " + currEvent.GetNumber() + " turn(s).");
			}
			break;
		}
	}

	private void AddDefaultWinLossDescriptionsIfRequired() {
		if (victoryDescriptions.Count == 0) {
			victoryDescriptions.Add("Defeat all opponents.");
		}
		if (defeatDescriptions.Count == 0) {
			defeatDescriptions.Add("Your entire army is defeated.");
		}
	}

	/// <summary>
	/// Only the listed action types produce rewards; the position-reached pool flag action adds
	/// nothing.
	/// </summary>
	private void DerivateRewards(GameEvent currEvent) {
		switch (currEvent.GetActionType()) {
			case GameEvent.ACTION_ADD_SILVER:
			rewards.Add(Reward.TYPE_SILVER, 0, currEvent.GetNumber());
			break;
			case GameEvent.ACTION_SET_ELITE_LVL_AFTER_POSITION_REACHED:
			rewards.Add(Reward.TYPE_INFO, "Promotion");
			break;
			case GameEvent.ACTION_ADD_ITEM_TO_INVENTORY:
			// For item rewards the coordinate fields carry two integers: X as the first value and
			// Y as the second.
			rewards.Add(Reward.TYPE_ITEM, currEvent.GetCoord().GetX(), currEvent.GetCoord().GetY());
			break;
			case GameEvent.ACTION_SET_POOL_FLAG:
			// No companion reward in scenario 1, in the "Tut" campaign, or when the number is 0.
			if (scenId != 1 && currEvent.GetNumber() != 0 && (!campaignId.Equals("Tut"))) {
				rewards.Add(Reward.TYPE_COMPANION, currEvent.GetCharName());
			}
			break;
			case GameEvent.ACTION_ADD_HIRABLE_MERC:
			if (currEvent.GetNumber() != 0) {
				if (!campaignId.Equals("Tut")) {
					// ignoring exception
					try {
						// A zero X on the second coordinate selects the always-available
						// mercenary; any other value selects the survivor variant. Exceptions in
						// this block are ignored, so that reward is skipped.
						if (currEvent.GetCoord2().GetX() == 0) {
							rewards.Add(Reward.TYPE_MERCENARY_ALWAYS, currEvent.GetNumber(), currEvent.GetCoord().GetX(), currEvent.GetCharName());
						}
						else {
							rewards.Add(Reward.TYPE_MERCENARY_SURVIVOR, currEvent.GetNumber(), currEvent.GetCoord().GetX(), currEvent.GetCharName());
						}
					}
					catch {
					}
				}
			}
			break;
			case GameEvent.ACTION_SET_POOL_FLAG_AFTER_POSITION_REACHED:
			break;
		}
	}

	/// <summary>
	/// The final flag is the inverse of cancelEnabled.
	/// </summary>
	public void DisplayScenarioDescription(bool cancelEnabled, GUICallbackDelegate callback) {
		mReg.game.panelMissionDescription.Show(mReg, callback, campaignId, scenId, spawnLvl, scenTitle, scenDescription, victoryDescriptions, defeatDescriptions, rewards, cancelEnabled, ((!cancelEnabled)));
	}

	public void DisplayScenarioDescriptionNewGame() {
		// New games route the panel to the game's new-game callback, with both flags false.
		mReg.game.panelMissionDescription.Show(mReg, new GUICallbackDelegate(mReg.game.CallbackScenarioDescriptionNewGame), campaignId, scenId, spawnLvl, scenTitle, scenDescription, victoryDescriptions, defeatDescriptions, rewards, false, false);
	}
}
