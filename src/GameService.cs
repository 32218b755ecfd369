/*
 * Runs the game's top-level flow on top of the shared registry mReg: it starts, loads, saves,
 * finishes and leaves scenarios, hands turns between the user and the computer, and opens each
 * panel with a callback that later returns to the battlefield, the ally camp or the main menu. The
 * constructor only stores the injected panels, cameras and sprites. InitSubEngines must run once a
 * tile grid exists, because the turn, cursor and save code reads the character, AI, action-tile
 * and action engines it places in the registry. ExecuteEndOfUserTurn passes control to the command
 * queue for the enemy and neutral turns, and EndAITurnsCleanup then gives control back to the
 * allies. The flags flagUserTurn, bHurryUpMode and isBusy, together with the per-screen input
 * flags, decide which input is acted on.
 */
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameService
{
	// --- script start ---
	public bool isBattlefieldInputActive = true;
	/// <summary>
	/// Input gates for each screen area. In this class the battlefield flag is cleared whenever the
	/// battlefield is switched off or a dialog covers it, and set again by SwitchOnBattlefield and
	/// the dialog callbacks. The ally camp flag is set again after either purchase dialog is
	/// answered.
	/// </summary>
	public bool isScrollListInputActive = true;
	public bool isCharPanelInputActive = true;
	public bool isHudInputActive = true;
	public bool isAllyCampInputActive = true;

	// --- scenario ---
	public int nextScenId = 1; // default
	/// <summary>
	/// Scenario id that every new campaign begins with. CallbackNewCampaignConfirmation sets it in
	/// the scenario manager and CallbackScenarioDescriptionNewGame starts it, so the two stay in
	/// step.
	/// </summary>
	private const int START_SCENARIO = 1;

	// --- modeContinue xy highlight array ---
	private CoordList tempOutpostList = new CoordList();

	// --- mode call (panelHud active button) ---
	public const int MODE_NEXT_ALLY = 1; // default

	/// <summary>
	/// Modes of the HUD's right button. RightButtonPressed checks them in the order hurry up,
	/// cancel, next ally, and EndAITurnsCleanup restores next ally once the computer turns are
	/// done.
	/// </summary>
	public const int MODE_CANCEL = 2;
	public const int MODE_HURRY_UP = 4;
	/// <summary>
	/// Shared registry that holds the engines, managers, lists, pools and cursor. This class reads
	/// them through it and also replaces some entries: the engines, camera, tile grid, battlefield
	/// object and campaign list.
	/// </summary>
	private SystemRegistry mReg;
	private bool flagUserTurn;
	/// <summary>
	/// True while the computer turn is fast-forwarded. Cursor moves then jump instead of animating
	/// and the camera does not pan. EndAITurnsCleanup clears it and puts the cursor back.
	/// </summary>
	private bool bHurryUpMode;
	/// <summary>
	/// When set, the next ActionNextAlly call rebuilds nextAllyList and restarts its enumerator. It
	/// is set at sub-engine init, at the end of each turn and when KillCommand changes outposts.
	/// </summary>
	private bool nextAllyListResetRequired;
	/// <summary>
	/// Cursor position recorded in CallbackEndTurn. EndAITurnsCleanup restores it after a hurry-up,
	/// so the user gets the cursor back where the turn ended.
	/// </summary>
	private Coord cHurryUpCursorCoord;
	/// <summary>
	/// Materials keyed by resource name, filled lazily by GetMaterialByName and never emptied.
	/// </summary>
	private Dictionary<string, Material> materialCache;
	/// <summary>
	/// Ally character coordinates sorted row by row, followed by ally outpost coordinates sorted
	/// the same way. The list is only rebuilt when nextAllyListResetRequired is set.
	/// </summary>
	private CoordList nextAllyList;
	/// <summary>
	/// Enumerator kept across calls, so each next-ally press continues after the entry visited
	/// last. It is null until the first rebuild, and it is replaced whenever it runs off the end of
	/// the list.
	/// </summary>
	private IEnumerator nextAllyListEnumer;
	private FontHP textUsedSPM;
	/// <summary>
	/// Index into the campaign list, kept between the campaign panel's callback and the warning
	/// dialog's callback so the confirmation knows which campaign to start.
	/// </summary>
	private int lastNewCampaignChosen = -1; // -1 means initial state

	// --- gui layouts ---
	public PanelHud panelHud;
	public PanelTalk panelTalk;
	public PanelAllyCamp panelAllyCamp;
	public PanelAction actionPanel;
	public PanelCharPool panelCharPool;
	public PanelItemManager panelItemManager;
	public PanelMissionDescription panelMissionDescription;
	public PanelMissionResult panelMissionResult;
	public PanelMissionStatistics panelScenarioStats;
	public PanelCampaign panelCampaign;
	public PanelOptions panelOptions;
	public PanelCharacterStats panelCharacterStats;
	public PanelCharacterInv panelCharacterInv;
	public PanelCharacterStatistics panelCharacterStatistics;
	public PanelItemEquipping panelItemEquipping;
	public PanelItemAssignment panelItemAssignment;
	public PanelMercenaryMarket panelMercenaryMarket;
	public PanelOptimizeArmy panelOptimizeArmy;
	public DlgYesNo dlgYesNo;
	public DlgMessage dlgMessage;
	public PanelLoadSave panelLoadSave;
	public MessageDisplayer messageDisplayer;
	private PanelMainMenu mainMenu;
	private ScreenSprite gameLogo;
	public PanelScenarioSelection panelScenarioSelection;

	public Camera orthoCamera;
	public ScrollListCamera scrollListCamera;
	public Coord previouslyTappedGridPos;
	/// <summary>
	/// Set while the main menu is shown. SwitchOnBattlefield clears it, and so does a confirmed new
	/// campaign.
	/// </summary>
	public bool flagMainUpdateBlocked;
	/// <summary>
	/// True while the char pool panel opened by ShowCharPool is up. CallbackShowCharPool and
	/// CallbackScenarioDescription clear it.
	/// </summary>
	public bool flagCharPoolBlock;
	/// <summary>
	/// Campaign id of a new game, stored in CallbackNewCampaignConfirmation and read later by
	/// CallbackScenarioDescriptionNewGame to start its first scenario.
	/// </summary>
	private string currCampaignId;
	private FontBasic fullVersionTag;

	// is set to true if computer or user action is running, no user action possible then
	public bool isBusy;
	public bool isCharBusy; // is set to true if character action is running, no user action possible then
	/// <summary>
	/// Lets the tutorial-finished hint in ShowMap appear only once per GameService instance. After
	/// that the scenario map opens instead.
	/// </summary>
	private bool firstNotification = true;

	// starTwinkle ScreenSprites references in inspector
	private ScreenSprite[] starTwinkle;

	/// <summary>
	/// Action panel visibility saved by MenuActionCharacters, so CallbackMenuActionCharacters can
	/// restore it after the stats screen closes.
	/// </summary>
	private bool flagBackupManagerActionActive;

	// --- script end ---

	public GameService(SystemRegistry reg, FontHP _textUsedSPM, Camera _orthoCamera, ScrollListCamera _scrollListCamera, 
		PanelHud _panelHud, PanelTalk _panelTalk, PanelAllyCamp _panelAllyCamp, PanelAction _actionPanel, 
		PanelCharPool _panelCharPool, PanelItemManager _panelItemManager, PanelMissionDescription _panelMissionDescription, 
		PanelMissionResult _panelMissionResult, PanelMissionStatistics _panelScenarioStats, PanelCampaign _panelCampaign,
		PanelOptions _panelOptions, PanelCharacterStats _panelCharacterStats, 
		PanelCharacterInv _panelCharacterInv, PanelCharacterStatistics _panelCharacterStatistics, 
		PanelItemEquipping _panelItemEquipping, PanelItemAssignment _panelItemAssignment, 
		PanelMercenaryMarket _panelMercenaryMarket, PanelOptimizeArmy _panelOptimizeArmy, DlgYesNo _dlgYesNo, 
		DlgMessage _dlgMessage, PanelLoadSave _panelLoadSave,
		MessageDisplayer _messageDisplayer, PanelMainMenu _mainMenu,
		ScreenSprite _gameLogo, PanelScenarioSelection _panelScenarioSelection, FontBasic _fullVersionTag, ScreenSprite[] _starTwinkle)
	{
		// The game begins on the user's turn with hurry-up off. The next-ally enumerator stays
		// null until ActionNextAlly first builds the list.
		mReg = reg;
		flagUserTurn = true;
		bHurryUpMode = false;

		cHurryUpCursorCoord = new Coord();
		materialCache = new Dictionary<string, Material>();

		nextAllyList = new CoordList();
		nextAllyListEnumer = null;

		textUsedSPM = _textUsedSPM;

		// --- gui layouts ---
		orthoCamera = _orthoCamera;
		scrollListCamera = _scrollListCamera;
		panelHud = _panelHud;
		panelTalk = _panelTalk;
		panelAllyCamp = _panelAllyCamp;
		actionPanel = _actionPanel;
		panelCharPool = _panelCharPool;
		panelItemManager = _panelItemManager;
		panelMissionDescription = _panelMissionDescription;
		panelMissionResult = _panelMissionResult;
		panelScenarioStats = _panelScenarioStats;
		panelCampaign = _panelCampaign;
		panelOptions = _panelOptions;
		panelCharacterStats = _panelCharacterStats;
		panelCharacterInv = _panelCharacterInv;
		panelCharacterStatistics = _panelCharacterStatistics;
		panelItemEquipping = _panelItemEquipping;
		panelItemAssignment = _panelItemAssignment;
		panelMercenaryMarket = _panelMercenaryMarket;
		panelOptimizeArmy = _panelOptimizeArmy;
		dlgYesNo = _dlgYesNo;
		dlgMessage = _dlgMessage;
		panelLoadSave = _panelLoadSave;
		messageDisplayer = _messageDisplayer;
		mainMenu = _mainMenu;
		gameLogo = _gameLogo;
		panelScenarioSelection = _panelScenarioSelection;
		fullVersionTag = _fullVersionTag;
		starTwinkle = _starTwinkle;

		// Starts as a default coordinate. Nothing in this class updates it after construction.
		previouslyTappedGridPos = new Coord();
	}

	/// <summary>
	/// Static cache for Check. -1 marks the value as not fetched yet, so the Java call normally
	/// runs once per process.
	/// </summary>
	private static long check = -1;

	/// <summary>
	/// Puts the HUD button into next-ally mode and flags the ally list for a rebuild. Only when a
	/// grid is given does it create new character, AI, action-tile and action engines and a new
	/// effect list bound to the registry. With a null grid the existing engines stay in place.
	/// </summary>
	public void InitSubEngines(TileGrid tileGrid)
	{
		// --- init next ally button ---
		mReg.game.panelHud.SetButtonMode(MODE_NEXT_ALLY);
		mReg.game.SetNextAllyListResetRequired();

		// --- init subengines ---
		if (tileGrid != null)
		{
			mReg.ce = new EngineCharacter(mReg);
			mReg.ee = new EngineAI(mReg);
			mReg.mat = new ManagerActionTiles(mReg);
			mReg.action = new ManagerAction(mReg, actionPanel);
			mReg.effects = new EffectList();
		}
	}

	public void SetFullVersionTag(bool flagFullVersion)
	{
		// The label is the digit-stripped literal followed by a space and the version when the
		// full version is owned; otherwise it is only a leading space and the version.
		Regex regEx = new Regex(@"[0-9]");
		fullVersionTag.Init(mReg, mReg.game.orthoCamera);
		string str = string.Empty;
		if (flagFullVersion)
		{
			str = regEx.Replace("1321F235u63l144l574", string.Empty);
		}
		str += " " + "1.9.4";
		fullVersionTag.SetText(str);
		fullVersionTag.SetPosition(0.01f, 0.95f, -0.9f);
		fullVersionTag.SetColorMaterial(GameConfiguration.COLOR_GREY);

		// Menu items are rebuilt, and the menu is shown again if it is already open, so the new
		// state shows at once.
		mainMenu.ResetMenuItems();
		if (mainMenu.IsActive()) // --- visual refresh ---
		{
			mainMenu.Show(mReg, CallbackMainMenu);
		}
	}

	/// <summary>
	/// Sets up the first three starTwinkle sprites, so the array must hold at least three. Each
	/// gets a fixed position, a frame sequence that rises and falls back (0,1,2,3,2,1 or 0..4..1),
	/// its own speed and a random start frame.
	/// </summary>
	public void CreateStarTwinkles()
	{
		starTwinkle[0].Init(mReg, mReg.game.orthoCamera.camera, 8, 1);
		starTwinkle[0].SetPosition(0.872f, 0.015f, -1f);
		starTwinkle[0].SetFrameSequence(new int[] { 0, 1, 2, 3, 2, 1 });
		starTwinkle[0].SetFrameSequenceSpeed(0.32f);
		starTwinkle[0].SetRandomStartFrame();
		starTwinkle[1].Init(mReg, mReg.game.orthoCamera.camera, 8, 1);
		starTwinkle[1].SetPosition(0.510f, 0.058f, -1f);
		starTwinkle[1].SetFrameSequence(new int[] { 0, 1, 2, 3, 4, 3, 2, 1 });
		starTwinkle[1].SetFrameSequenceSpeed(0.33f);
		starTwinkle[1].SetRandomStartFrame();
		starTwinkle[2].Init(mReg, mReg.game.orthoCamera.camera, 8, 1);
		starTwinkle[2].SetPosition(0.822f, 0.080f, -1f);
		starTwinkle[2].SetFrameSequence(new int[] { 0, 1, 2, 3, 4, 3, 2, 1 });
		starTwinkle[2].SetFrameSequenceSpeed(0.4f);
		starTwinkle[2].SetRandomStartFrame();
	}

	/// <summary>
	/// Returns the cached material, or loads it from Resources on the first request. The result is
	/// cached even when Resources.Load finds nothing, so a missing name keeps returning null
	/// without a second load.
	/// </summary>
	public Material GetMaterialByName(string name)
	{
		Material material;
		if (materialCache.TryGetValue(name, out material))
		{
			return material;
		}
		material = (Material)Resources.Load(name, typeof(Material));
		materialCache.Add(name, material);
		return material;
	}

	// --- message box functions ---
	public void ShowMessageBox(string title, string text)
	{
		dlgMessage.Show(mReg, title, text);
	}

	public void ShowMessageBox(string title, string text, int color)
	{
		dlgMessage.Show(mReg, title, text, color);
	}

	/// <summary>
	/// Messages are queued, not shown at once, so each one appears in turn for its given number of
	/// seconds.
	/// </summary>
	public void DisplayMessage(string message, int color, float seconds)
	{
		messageDisplayer.AddToQueue(message, color, seconds);
	}

	public void DisplayMessage(string message, float seconds)
	{
		messageDisplayer.AddToQueue(message, GameConfiguration.COLOR_BLACK, seconds);
	}

	/// <summary>
	/// Looks up the record for the campaign id that the scenario manager currently holds. The
	/// lookup runs again on every call, with nothing cached.
	/// </summary>
	public CampaignRecord Cmp()
	{
		return mReg.cmps.GetCampaignRecord(mReg.sm.GetCampaignId());
	}

	// --- flagUserTurn ---
	public void SetFlagUserTurn(bool flag)
	{
		flagUserTurn = flag;
	}

	public bool IsUserTurn()
	{
		return flagUserTurn;
	}

	/// <summary>
	/// Clears the user-turn flag first, so later input checks see the computer turn. It then resets
	/// the allies' finished flags and status effects, switches the button to hurry-up and queues
	/// the enemy turn, the neutral turn and the cleanup, in that order.
	/// </summary>
	public void ExecuteEndOfUserTurn()
	{
		SetFlagUserTurn(false);

		mReg.charList.SetFinishedTurnFlag(Faction.ALLY, false);
		mReg.charList.ResetStatusEffectsForFaction(Faction.ALLY);

		panelHud.SetButtonMode(GameService.MODE_HURRY_UP);

		// Any exception from the event check is swallowed, so the computer turns are still queued.
		try
		{
			mReg.sm.CheckEvent(new GameEvent(GameEvent.EVT_TURN_STARTED, Faction.ALLY,
				string.Empty, mReg.sm.GetTurnNo(),
				GameEvent.IGNORE_COORD, GameEvent.IGNORE_COORD, null));
		}
		catch
		{ }

		// --- triggers computer turns ---
		mReg.cmdQueue.ExecuteAITurn(Faction.ENEMY);
		mReg.cmdQueue.ExecuteAITurn(Faction.NEUTRAL);

		// Queued last, so the cleanup runs only after both computer factions have acted.
		mReg.cmdQueue.EndAITurnsCleanup(); // --- after computer has finished ---
	}

	// --- camera stuff ---
	public void SetCursorPosition(int destX, int destY)
	{
		mReg.cursor.SetXY(destX, destY);
	}

	/// <summary>
	/// A request made while the camera is panning is dropped, not queued. In hurry-up mode the
	/// cursor only jumps and the camera stays where it is.
	/// </summary>
	public void ScrollCursorTo(Coord dest)
	{
		if (mReg.camera.IsPanningActive())
		{
			return;
		}
		mReg.cursor.SetXY(dest.GetX(), dest.GetY());
		if (!bHurryUpMode)
		{
			mReg.camera.PanToGridPositionCentered(mReg.cursor.GetXY(), 0.014f);
		}
	}

	// --- nextAlly button ---
	public void SetNextAllyListResetRequired()
	{
		nextAllyListResetRequired = true;
	}

	/// <summary>
	/// Returns at once if the cursor is already on dest. In hurry-up mode the cursor jumps;
	/// otherwise it is animated toward dest with step time 0.105.
	/// </summary>
	public void MoveCursorTo(Coord dest)
	{
		int destX = dest.GetX();
		int destY = dest.GetY();
		if ((mReg.cursor.GetX() == destX) && (mReg.cursor.GetY() == destY))
		{
			return;
		}
		if (bHurryUpMode)
		{
			SetCursorPosition(destX, destY);
		}
		else
		{
			int curX = mReg.cursor.GetX();
			int curY = mReg.cursor.GetY();
			if (!dest.Equals(curX, curY))
			{
				mReg.cursor.MoveToXY(dest.GetX(), dest.GetY(), 0.105f); // 8x move
			}
		}
	}

	// --- review ---
	public bool IsSameGridPosTappedAgain()
	{
		// Compares the cursor with previouslyTappedGridPos. Callers must keep that field up to
		// date, because this class only initialises it.
		return mReg.cursor.GetXY().Equals(previouslyTappedGridPos);
	}

	public void CheckOccupiedTreasures()
	{
		bool flagObtainBonusLoot = false;
		// Worked out once before the loop. When it holds, every chest looted in this call gives
		// bonus armor. Later calls fall back to the info string once collectedChests is no longer
		// empty.
		if (mReg.game.Cmp().accomplishedScenarios == CampaignRecord.ITEMFORGE_UNLOCK - 1
			&& mReg.sm.collectedChests.Count == 0)
		{
			flagObtainBonusLoot = true;
		}
		// --- find out chests to remove ---
		ObjList toBeRemoved = new ObjList(mReg);
		// Chests are only gathered into toBeRemoved inside this loop and removed after it, so
		// objList is not changed while it is being enumerated.
		foreach (Obj thisTreasure in mReg.objList)
		{
			if (thisTreasure.GetType() != ObjType.TREASURE)
			{
				continue;
			}
			Char hero = mReg.charList.Get(thisTreasure.GetXY());
			if ((hero == null) || (!hero.IsAlly()))
			{
				continue;
			}
			// A hero whose canLootChest is false only gets it set to true and leaves this chest
			// alone. The chest is looted on a later call if he is still standing on it.
			if ((hero != null) && (!hero.canLootChest))
			{
				hero.canLootChest = true;
				continue;
			}
			string info = string.Empty;
			int color = GameConfiguration.COLOR_BLUE;
			if (flagObtainBonusLoot)
			{
				// --- armors 80 to 88 ---
				byte type = (byte)Randomizer.getInt(80, 88);
				// The level follows the scenario's spawn level. If GetItem returns null for that
				// type and level, the chest is skipped and stays on the map.
				byte lvl = (byte)mReg.sm.GetSpawnLvl();
				Item item = mReg.items.GetItem(type, lvl);
				if (item == null)
				{
					continue;
				}
				mReg.sm.collectedChests.Add(Reward.TYPE_ITEM, type, lvl);
				color = item.GetColor();
				info = item.name;
			}
			else if (thisTreasure.GetInfo().StartsWith("G"))
			{
				// Everything after the G is the silver amount, so "G150" gives 150 silver. Text
				// that is not a number makes int.Parse throw.
				int silverAmount = int.Parse(thisTreasure.GetInfo().Substring(1));
				mReg.sm.collectedChests.Add(Reward.TYPE_SILVER, 0, silverAmount);
				info = silverAmount + " " + "Silver";
			}
			else if (thisTreasure.GetInfo().StartsWith("R"))
			{
				if (Randomizer.getInt(0, 2) == 0) // chance 1/3
				{
					// Silver scales with the spawn level. At spawn level 2 the bounds are 20+12=32
					// and 20+24=44.
					int silverAmount = Randomizer.getInt(
						20 + (mReg.sm.GetSpawnLvl() * 6), 20 + (mReg.sm.GetSpawnLvl() * 12));
					mReg.sm.collectedChests.Add(Reward.TYPE_SILVER, 0, silverAmount);
					info = silverAmount + " " + "Silver";
				}
				else
				{
					// Minimum and maximum level are both the spawn level plus one, so spawn level
					// 2 gives a level 3 item.
					Item randomItem = mReg.items.GetRandomItem(null, mReg.sm.GetSpawnLvl()+1, mReg.sm.GetSpawnLvl()+1);
					mReg.sm.collectedChests.Add(Reward.TYPE_ITEM, randomItem.type, randomItem.lvl);
					color = randomItem.GetColor();
					info = randomItem.name;
				}
			}
			else if (thisTreasure.GetInfo().StartsWith("I") || thisTreasure.GetInfo().StartsWith("L"))
			{
				int pos = thisTreasure.GetInfo().IndexOf("#");
				// --- armors 50 to 71 ---
				byte type = (byte)Randomizer.getInt(50, 71);
				if (thisTreasure.GetInfo().StartsWith("L"))
				{
					// --- armors 80 to 88 ---
					type = (byte)Randomizer.getInt(80, 88);
				}
				// Without '#', pos is -1 and Substring(0) passes the whole string, letter
				// included, which byte.Parse rejects with an exception.
				byte lvl = byte.Parse(thisTreasure.GetInfo().Substring(pos + 1));
				// A level of 0 stands for "use the current spawn level".
				if (lvl == 0)
				{
					lvl = (byte)mReg.sm.GetSpawnLvl();
				}
				Item item = mReg.items.GetItem(type, lvl);
				if (item == null)
				{
					continue;
				}
				mReg.sm.collectedChests.Add(Reward.TYPE_ITEM, type, lvl);
				color = item.GetColor();
				info = item.name;
			}
			else
			{
				// The format is type#level, so "12#3" gives item type 12 at level 3, and level 0
				// again means the spawn level. Both numbers must fit in a byte (0–255), or
				// byte.Parse throws.
				int pos = thisTreasure.GetInfo().IndexOf("#");
				byte type = byte.Parse(thisTreasure.GetInfo().Substring(0, pos));
				byte lvl = byte.Parse(thisTreasure.GetInfo().Substring(pos + 1));
				if (lvl == 0)
				{
					lvl = (byte)mReg.sm.GetSpawnLvl();
				}
				Item item = mReg.items.GetItem(type, lvl);
				if (item == null)
				{
					continue;
				}
				mReg.sm.collectedChests.Add(Reward.TYPE_ITEM, type, lvl);
				color = item.GetColor();
				info = item.name;
			}
			// Reached only for chests that were actually awarded. The message, the hero's counter,
			// the scenario's counter and the removal all happen together.
			DisplayMessage("Chest: " + info, color, 2.8f);
			hero.statChestsCollected++;
			mReg.sm.GetCurrentScenarioStats().statChestsCollected++;
			// --- register to-be-deleted ---
			toBeRemoved.Add(thisTreasure);
		}
		// --- remove empty treasures ---
		foreach (Obj toBeRemovedItem in toBeRemoved)
		{
			mReg.objList.Remove(toBeRemovedItem);
		}
	}

	/// <summary>
	/// Rebuilds the selected character's movement range tiles from its original coordinate after
	/// another character is defeated. It does nothing outside the user's turn or while no action is
	/// in progress (UI_STATE_START). It also does nothing when the defeated character is farther
	/// from that origin than the movement range, for example distance 6 with range 4.
	/// </summary>
	public void RecalculateWalkingPathForSelectedChar(Char defeatedChar)
	{
		// --- do nothing if not user hero active ---
		if (!IsUserTurn() || mReg.action.GetUIState() == ManagerAction.UI_STATE_START)
		{
			return;
		}

		// --- do not calculate walk path for defeatedChar irrelevant for movement ---
		if (defeatedChar.GetDistance((mReg.ce.GetActionCharOrigCoord())) > mReg.ce.GetActionChar().GetMovRange())
		{
			return;
		}

		// --- recalculate movement path ---
		try
		{
			// Exceptions while rebuilding the range tiles are swallowed, so the old tiles stay as
			// they were.
			mReg.mat.UpdateMovementRangeTiles(mReg.ce.GetActionChar(), mReg.ce.GetActionCharOrigCoord());
		}
		catch
		{ }
	}

	// --- computer controls all AI characters ---
	public void ExecuteAITurn(int factionId)
	{
		// --- AI engine is only applied if after end of turn scenario is still running ---
		if (mReg.sm.GetScenarioState() == ManagerScenario.STATE_ONGOING)
		{
			// --- apply start of turn ---
			mReg.charList.ApplyStartOfTurnActivities(factionId);

			// --- AI engine is applied after battle actions are rendered ---
			mReg.ee.CalculateAICharAction(factionId, true);
		}
	}

	// --- called if after all computer actions one user after another has its start of turn ---
	public void EndAITurnsCleanup()
	{
		// --- reset button mode ---
		mReg.game.panelHud.SetButtonMode(GameService.MODE_NEXT_ALLY);

		// --- reset if still in hurry up mode ---
		if (bHurryUpMode) // check if still in hurry up mode
		{
			// Leaving hurry-up: character positions are refreshed, leftover range tiles are
			// removed and the cursor goes back to the spot saved in CallbackEndTurn.
			bHurryUpMode = false;
			mReg.charList.UpdatePosition(); // maybe objects were removed
			mReg.mat.RemoveRangeTilesMov();
			mReg.mat.RemoveRangeTilesSPMAttack();
			// cursor back to last cursor position before fast forward
			SetCursorPosition(cHurryUpCursorCoord.GetX(), cHurryUpCursorCoord.GetY());
		}

		// --- reset to refresh menu button position ---
		SetNextAllyListResetRequired();

		// --- select next ally ---
		if (mReg.charList.ExistsActiveAlly() && (mReg.charList.GetNoOfAllyOpponents() > 0))
		{
			// The list has just been flagged for a rebuild, so this picks the first entry of the
			// freshly sorted list. It runs only when an active ally exists and opponents remain.
			ActionNextAlly();
		}

		// --- apply start of turn ---
		mReg.charList.ApplyStartOfTurnActivities(Faction.ALLY); // --- apply immediately ---

		// --- reset ---
		mReg.game.panelHud.SetButtonMode(MODE_NEXT_ALLY);

		// --- adjust enemy spawn rate ---
		mReg.enemyPool.AdjustSpawnRateAfterEndOfTurn();

		// --- lost ? forced retreat ? ---
		CheckScenarioLoss();

		// --- triggers a command queue event --- EventEndOfHumanTurn
		mReg.cmdQueue.CheckEvent(new GameEvent(GameEvent.EVT_TURN_ENDED, Faction.ALLY,
			string.Empty, mReg.sm.GetTurnNo(), GameEvent.IGNORE_COORD, GameEvent.IGNORE_COORD, null));
	}

	/// <summary>
	/// Raises the pool-conquered event on the command queue only when no allies are on the field
	/// and the pool cannot deploy anyone. Otherwise nothing happens.
	/// </summary>
	private void CheckScenarioLoss()
	{
		// --- forced retreat ---
		if ((mReg.charList.GetNoOfAllies() == 0) && (!mReg.allyPool.IsAnyCharActivailable()))
		{
			mReg.cmdQueue.CheckEvent(new GameEvent(GameEvent.EVT_POOL_CONQUERED, Faction.ALLY,
				string.Empty, -1, GameEvent.IGNORE_COORD, GameEvent.IGNORE_COORD, null));
		}
	}

	// --- gui stuff camera related ---
	public void CheckCursorSwitchRequired()
	{
		// --- attack / skills ---
		if ((!mReg.cursor.IsCursorTextEmpty()) && (mReg.ce.GetActionChar() != null) && (mReg.ce.GetActionChar().GetSPMUsed() != null))
		{
			// The cursor text is refreshed from the skill in use only when the cursor already
			// shows text, because text is only ever replaced here.
			mReg.cursor.SetText(mReg.ce.GetActionChar().GetSPMUsed().GetCursorText(mReg.ce.GetActionChar()));
		}

		// --- computer takes its turn ---
		if (!IsUserTurn())
		{
			// --- keep this order: walk icon may be combined with spm / attack icon ---
			switch (mReg.action.GetState())
			{
			case ManagerAction.ST_MOVE_CHOSEN: // walking actions by user
			case ManagerAction.ST_MOVED: // walking actions by AI

				mReg.cursor.SetCursorWalk();
				break;

			case ManagerAction.ST_ATK_CHOSEN_NO_MOVE: // attack actions by user
			case ManagerAction.ST_ATK_CHOSEN_AFTER_MOVE: // attack actions by AI

				mReg.cursor.SetCursorAttack();
				break;

			case ManagerAction.ST_SPM_CHOSEN_NO_MOVE: // spm actions by user
			case ManagerAction.ST_SPM_CHOSEN_AFTER_MOVE: // spm actions by AI

				mReg.cursor.SetCursorSPM();
				break;

			default:

				mReg.cursor.SetCursorNormal();
				break;
			}
			// During the computer turn the icon depends only on the action state, never on range
			// tiles or the character under the cursor.
			return;
		}

		// oppo is whatever character stands on the cursor tile and can be null. It is only
		// compared with the selected character.
		Char selectedChar = mReg.ce.GetActionChar();
		Char oppo = mReg.charList.Get(mReg.cursor.GetXY());
		if (selectedChar == null)
		{
			// --- if nothing is ---
			mReg.cursor.SetCursorNormal();
			return;
		}
		// With an action under way, hovering the selected character itself shows the normal
		// cursor, unless its own tile lies in the skill or attack range.
		if ((mReg.action.GetUIState() != ManagerAction.UI_STATE_START)
			&& (selectedChar.Equals(oppo)) && (!mReg.mat.IsRangeTileSPMAttack(selectedChar.GetXY())))
		{
			// --- if the selected char himself is ---
			mReg.cursor.SetCursorNormal();
			return;
		}

		SPM spm = selectedChar.GetSPMUsed();
		// On a movement tile the walk icon shows when no skill is chosen or when the tile is
		// outside the attack range. For a skill that does not target self, with no character in
		// the affected zone, only skill id 5 shows the skill icon. Every other case falls through
		// to the attack-range check below.
		if (mReg.mat.IsRangeTileMov(mReg.cursor.GetXY()))
		{
			if (spm == null)
			{
				// --- default (no skill selected) ---
				mReg.cursor.SetCursorWalk();
				return;
			}
			if (!mReg.mat.IsRangeTileSPMAttack(mReg.cursor.GetXY()))
			{
				// --- indicated for walks and attacks of anyone without explicit spm selection ---
				mReg.cursor.SetCursorWalk();
				return;
			}
			if (spm.GetTargetType() != SPM.TARGET_TYPE_SELF && !mReg.mat.IsCharInAffectedZone())
			{
				// --- as long as char does not target itself ---
				if (spm.GetId() == 5)
				{
					mReg.cursor.SetCursorSPM();
				}
				else
				{
					mReg.cursor.SetCursorWalk();
				}
				return;
			}
		}
		// Tiles in attack range but not in movement range, or cases that fell through above, show
		// attack for a plain attack and the skill icon otherwise.
		if (mReg.mat.IsRangeTileSPMAttack(mReg.cursor.GetXY()))
		{
			if (spm == null)
			{
				// --- default attack for selected char ---
				mReg.cursor.SetCursorAttack();
			}
			else
			{
				mReg.cursor.SetCursorSPM();
			}
			return;
		}
		// -- "else" here ---
		mReg.cursor.SetCursorNormal();
	}

	/// <summary>
	/// For a new game the characters, buffs, pools, objects, inventory, silver and counters are
	/// cleared before anything else. The scenario is created next, which sets mReg.tileGrid; only
	/// then can InitSubEngines build the engines and the range tiles be cleared. A camp scenario
	/// opens the ally camp and sends its new-scenario event through the command queue, while other
	/// scenarios send it to the scenario manager and show the battlefield.
	/// </summary>
	public void StartScenario(string campaignId, int scenId, bool flagNewGame)
	{
		mReg.game.SetFlagUserTurn(true);
		if (flagNewGame)
		{
			// --- restart campaign ---
			mReg.charList.Clear();
			mReg.buffList.Clear();
			mReg.allyPool.Clear();
			mReg.enemyPool.Clear();
			mReg.objList.Clear(); // treasures etc.
			mReg.items.ClearInventoryItems();
			Char.SetSilver(Char.STARTING_BALANCE);
			mReg.rating = 0;
			mReg.noOfDefeats = 0;
			mReg.noOfRetreats = 0;
			mReg.minDifficultyUsed = GameOptions.DIFFICULTY_3;
		}
		// Play time and the start timestamp are reset on every start, whether it is a new game or
		// not.
		mReg.gameTimeSecondsScenario = 0;

		mReg.timestampAtScenarioStart = System.DateTime.Now;
		mReg.allyPool.ResetNoOfDefeats();

		// ----------------------- create scenario begin ---
		mReg.tileGrid = mReg.sm.CreateScenario(campaignId, scenId, true);
		mReg.enemyPool.InitSpawnProbability();
		// ----------------------- create scenario end ---

		// --- auto save after scenario started ---
		if (flagNewGame)
		{
			// Saved after creation, so the auto-save file holds the new scenario. Loading that
			// slot later sends the new-scenario event again in LoadScenario.
			mReg.game.AutoSave();
		}

		// --- align camera ---
		mReg.camera = Camera.main.GetComponent<TileGridCamera>();
		mReg.camera.Init(mReg.tileGrid);
		mReg.camera.SetGridPositionCentred(mReg.cursor.GetX(), mReg.cursor.GetY());
		
		mReg.game.InitSubEngines(mReg.tileGrid);
		// The alarm flag belongs to the AI engine just created, so it starts cleared for every
		// scenario.
		mReg.ee.flagAlarmRaised = false;

		mReg.mat.RemoveAffectedAreaTiles();
		mReg.mat.RemoveRangeTilesMov();
		mReg.mat.RemoveRangeTilesSPMAttack();

		if (mReg.cmps.IsCampScenario(mReg.sm.GetScenId()))
		{
			mReg.mgrSound.FadeToDialogMusic();
			// --- triggers a command queue event --- StartScenario
			mReg.cmdQueue.CheckEvent(new GameEvent(GameEvent.EVT_NEW_SCENARIO, Faction.ALLY,
				string.Empty, -1, GameEvent.IGNORE_COORD, GameEvent.IGNORE_COORD, null));
			
			ShowAllyCamp();
		}
		else
		{
			mReg.game.panelHud.EnforceUpdate();

			// --- trigger event ---
			mReg.sm.CheckEvent(new GameEvent(GameEvent.EVT_NEW_SCENARIO, Faction.ALLY,
				string.Empty, -1, GameEvent.IGNORE_COORD, GameEvent.IGNORE_COORD, null));
			
			// --- refresh references ---
			mReg.game.panelHud.SetButtonMode(GameService.MODE_NEXT_ALLY);
			mReg.game.panelMissionDescription.SetActive(false);

			mReg.game.panelMissionResult.SetActive(false);
			mReg.game.panelScenarioStats.SetActive(false);
			
			// Also clears flagMainUpdateBlocked and turns battlefield input back on.
			mReg.game.SwitchOnBattlefield();
		}
	}

	// --- returns nextScenId if interrupted, the following scenId if won with its auto start, otherwise 0 ---
	public int FinishScenario()
	{
		// Retreat path: buffs are removed, characters return to the pool, the lists are cleared
		// and an auto save is written. Exceptions in that block are swallowed, so the cursor and
		// grid are still destroyed before nextScenId is returned.
		if (mReg.sm.GetScenarioState() == ManagerScenario.STATE_RETREAT)
		{
			mReg.buffList.RemoveAllBuffs();
			try
			{
				mReg.allyPool.TransferCharListToPoolAndRest();
				mReg.charList.Clear();
				mReg.objList.Clear();
				mReg.game.AutoSave();
			}
			catch
			{ }
			mReg.cursor.Destroy();
			mReg.tileGrid.Destroy();
			try
			{
				return mReg.game.nextScenId;
			}
			catch
			{ }
		}
		// Covers every non-zero scenario state. A state of 0 skips the teardown and returns 0.
		if ((mReg.sm.GetScenarioState() >= 1) || (mReg.sm.GetScenarioState() <= -1))
		{
			mReg.action.VisualizeStartMode();
			mReg.buffList.RemoveAllBuffs();
			mReg.allyPool.TransferCharListToPoolAndRest();
			mReg.enemyPool.Clear();
			mReg.charList.Clear();
			mReg.objList.Clear();
			mReg.sm.ClearRegisteredEvents();
			mReg.cursor.Destroy();
			mReg.tileGrid.Destroy();
			// A won scenario with auto start returns the following id, so winning scenario 3
			// returns 4. Scenario id 0 never advances.
			if ((mReg.sm.GetScenarioState() == ManagerScenario.STATE_WON_AND_AUTO_START_NEXT) && (mReg.sm.GetScenId() != 0))
			{
				return mReg.sm.GetScenId() + 1;
			}
		}
		return 0;
	}

	// --- load started from last auto save or destroy current scenario and load saved scenario ---
	public bool LoadScenario(int modeLocalCloud, int fileId)
	{
		// Returns false, with nothing else changed, when the persistence manager gives no grid.
		// Otherwise it rebuilds the engines for the loaded grid, shows the character under the
		// saved cursor in the HUD, and opens the camp or the battlefield depending on the
		// scenario.
		TileGrid tileGrid = mReg.pm.Load(modeLocalCloud, fileId);

		if (tileGrid != null)
		{
			// Only the auto-save slot replays the new-scenario event. Other slots resume without
			// it.
			if (fileId == GameSavesList.FILE_ID_AUTOSAVE) // continue mode from last auto save
			{
				// --- trigger event ---
				mReg.cmdQueue.CheckEvent(new GameEvent(GameEvent.EVT_NEW_SCENARIO, Faction.ALLY,
					string.Empty, -1, GameEvent.IGNORE_COORD, GameEvent.IGNORE_COORD, null));
			}
			InitSubEngines(tileGrid);
			mReg.ee.flagAlarmRaised = false;
			mReg.game.panelHud.SetButtonMode(GameService.MODE_NEXT_ALLY);

			Char selectedChar = mReg.charList.Get(mReg.cursor.GetXY());

			if (selectedChar != null)
			{
				panelHud.UpdateChar(selectedChar);
			}

			// --- load to camp screen or to battlefield ---
			if (mReg.cmps.IsCampScenario(mReg.sm.GetScenId()))
			{
				ShowAllyCamp();
			}
			else
			{
				mReg.game.panelMissionDescription.SetActive(false);
				SwitchOnBattlefield();
			}
			return true;
		}
		else // scenario file corrupt or not found
		{
			return false;
		}
	}

	// --- a user revertive action ---
	public bool IsHurryUp()
	{
		return bHurryUpMode;
	}

	// --- no duplicate setMode, panel handles mode ---
	public void SetHurryUp(bool flag)
	{
		bHurryUpMode = flag;
	}

	// ----------------------------------- gui action ---
	public void RightButtonPressed()
	{
		// Hurry-up is handled even during the computer turn. After that the method returns unless
		// it is the user's turn. Cancel and next ally both require isBusy to be false.
		if (panelHud.IsHurryUpMode()) // --- handled by panelHud ---
		{
			mReg.game.panelHud.SetButtonMode(MODE_NEXT_ALLY);
			mReg.game.ActionHurryUp();
		}
		if (!mReg.game.IsUserTurn()) // --- not in computer turn ---
		{
			return;
		}
		// An exception thrown by Cancel is swallowed and the method goes on to the next-ally
		// check.
		if ((panelHud.IsCancelMode()) && (!isBusy))
		{
			try
			{
				mReg.action.Cancel();
				return;
			}
			catch
			{
				// --- to nothing if no action available ---
			}
		}
		if ((panelHud.IsNextAllyMode()) && (!isBusy))
		{
			try
			{
				mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK);
			}
			catch
			{ }
			mReg.game.ActionNextAlly();
		}
	}

	/// <summary>
	/// Removes the range tiles first. It ends the turn when no ally is active and the pool cannot
	/// deploy anyone. Otherwise it rebuilds the list if flagged and steps through it from where the
	/// last call stopped, scrolling the cursor to the first unfinished, non-bewitched ally, or to
	/// an empty ally outpost while the pool can deploy someone.
	/// </summary>
	public void ActionNextAlly()
	{
		mReg.mat.RemoveRangeTilesMov();
		mReg.mat.RemoveRangeTilesSPMAttack();

		if (!mReg.charList.ExistsActiveAlly() && !mReg.allyPool.IsAnyCharActivailable())
		{
			MenuActionEndTurn();
			return;
		}

		if (nextAllyListResetRequired)
		{
			nextAllyListResetRequired = false;
			nextAllyList.Clear();

			// --- add chars ---
			CharVector charVector = mReg.charList.GetFactionVector(Faction.ALLY, CharList.SELECTOR_ALL_MEMBERS);
			foreach (Char thisChar in charVector)
			{
				nextAllyList.Add(thisChar.GetXY());
			}
			// Characters are sorted on their own, and the outposts are sorted separately and
			// appended, so every character comes before every outpost.
			nextAllyList.SortRowByRow();

			// --- add outposts ---
			CoordList xyList = mReg.objList.GetCoords(ObjType.OUTPOST_ALLY);
			tempOutpostList.Clear();
			foreach (Coord thisXY in xyList)
			{
				tempOutpostList.Add(thisXY);
			}
			tempOutpostList.SortRowByRow();
			nextAllyList.Append(tempOutpostList);

			nextAllyListEnumer = nextAllyList.GetEnumerator();
		}

		bool wrapAround = false;
		int maxListSize = nextAllyList.GetSize();
		// At most one full cycle is tried. With 3 entries, at most 3 entries are checked, wrapping
		// to the start when the enumerator runs out.
		for (int i = 0; i < maxListSize; i++)
		{
			wrapAround = nextAllyListEnumer.MoveNext();
			if (!wrapAround)
			{
				nextAllyListEnumer = nextAllyList.GetEnumerator();
				wrapAround = nextAllyListEnumer.MoveNext();
			}
			// Reached only when the list is empty, since a fresh enumerator on a non-empty list
			// always moves.
			if (!wrapAround) // infinity loop protection if wrap around even existing
			{
				break;
			}
			Coord xy = (Coord)nextAllyListEnumer.Current;
			Char thisCharMaybeNPC = mReg.charList.Get(xy);
			// For the entry under the cursor: if it is not fully visible, scroll to it. If more
			// entries remain in this cycle, skip it. On the last iteration, or with a single-entry
			// list, scroll to it anyway.
			if (mReg.cursor.GetXY().Equals(xy))
			{
				if (!IsTileFullyVisible(xy.GetX(), xy.GetY()))
				{
					ScrollCursorTo(xy);
					return;
				}
				else if ((maxListSize > 1) && (i < maxListSize - 1)) // check for next ally to select
				{
					continue;
				}
				else // there is just one ally or listSize can not help us
				{
					ScrollCursorTo(xy);
					return;
				}
			}
			else if ((thisCharMaybeNPC != null) && thisCharMaybeNPC.IsAlly()
				&& (!thisCharMaybeNPC.HasFinishedTurn()) && (!thisCharMaybeNPC.IsBewitched())
				&& (xy == thisCharMaybeNPC.GetXY()))
			{
				// --- select next ---
				SelectNextCoord(xy);
				return;
			}
			else if (mReg.objList.IsOutpostAlly(xy.GetX(), xy.GetY()) && (thisCharMaybeNPC == null)
				&& mReg.allyPool.IsAnyCharActivailable())
			{
				// --- select NPC before free empty outpost, if any is available in pool ---
				SelectNextCoord(xy);
				return;
			}
		}
	}

	/// <summary>
	/// Turns the tile's world position into viewport coordinates (0 to 1 across the camera view)
	/// and accepts only 0 to 0.8 on both axes. The outer 20 percent on the high side of each axis
	/// counts as hidden, so viewport x 0.85 returns false.
	/// </summary>
	public bool IsTileFullyVisible(int x, int y)
	{
		Vector3 worldPos = new Vector3(mReg.tileGrid.GetWorldX(x), mReg.tileGrid.GetWorldY(y), 0);
		Vector3 viewportPos = mReg.camera.camera.WorldToViewportPoint(worldPos);
		if ((viewportPos.x >= 0) && (viewportPos.x <= 0.8f) && (viewportPos.y >= 0) && (viewportPos.y <= 0.8f))
		{
			return true;
		}
		return false;
	}

	private void SelectNextCoord(Coord coord)
	{
		ScrollCursorTo(coord);
	}

	/// <summary>
	/// Blocks the char pool flag and hides the battlefield until CallbackShowCharPool runs.
	/// </summary>
	public void ShowCharPool(int callType)
	{
		flagCharPoolBlock = true;
		SwitchOffBattlefield();
		panelCharPool.Show(mReg, CallbackShowCharPool, callType, false);
	}

	/// <summary>
	/// Undoes ShowCharPool and, in a camp scenario, writes the suspension save.
	/// </summary>
	public void CallbackShowCharPool(int dummy)
	{
		flagCharPoolBlock = false;
		SwitchOnBattlefield();
		if (mReg.cmps.IsCampScenario(mReg.sm.GetScenId()))
		{
			mReg.game.SuspendSave();
		}
	}

	public void ShowCharPoolFromAllyCamp()
	{
		panelCharPool.Show(mReg, CallbackShowCharPoolFromAllyCamp, PanelCharPool.CALL_TYPE_NORMAL, false);
	}

	public void CallbackShowCharPoolFromAllyCamp(int dummy)
	{
		if (mReg.cmps.IsCampScenario(mReg.sm.GetScenId()))
		{
			mReg.game.SuspendSave();
		}
		ShowAllyCamp();
	}

	/// <summary>
	/// Hides the result and statistics panels and the battlefield, then shows the camp. Many
	/// callbacks in this class return here.
	/// </summary>
	public void ShowAllyCamp()
	{
		panelMissionResult.SetActive(false);
		panelScenarioStats.SetActive(false);

		SwitchOffBattlefield();
		panelAllyCamp.Show(mReg, CallbackAllyCamp);
	}

	public void CallbackAllyCamp(int dummy)
	{
	}

	public void ShowItemMerchant()
	{
		panelItemManager.Show(mReg, null, CallbackSaveAndBackToAllyCamp);
	}

	/// <summary>
	/// Shared return path for the camp's sub-screens: write the suspension save in a camp scenario,
	/// then reopen the camp.
	/// </summary>
	public void CallbackSaveAndBackToAllyCamp(int dummy)
	{
		if (mReg.cmps.IsCampScenario(mReg.sm.GetScenId()))
		{
			mReg.game.SuspendSave();
		}
		ShowAllyCamp();
	}

	public void ShowEquipItem(Char showSpecificChar)
	{
		// With an empty pool it shows the info message and reopens the camp. Otherwise the pool is
		// sorted, and the first character is used when none is given.
		if (mReg.allyPool.GetSize() == 0)
		{
			mReg.game.dlgMessage.Show(mReg, "Info", "No character available.", GameConfiguration.COLOR_BLACK,
				CallbackNotEligibleForTraining);
			ShowAllyCamp();
			return;
		}
		// --- apply sort ---
		mReg.allyPool.ApplyCurrenSortAlgorithm(GameOptions.currentSortAlgorithm);
		CharVector charVector = mReg.allyPool.GetChars();
		if (showSpecificChar == null)
		{
			showSpecificChar = (Char)charVector.FirstElement();
		}
		panelCharacterInv.Show(mReg, showSpecificChar, charVector, CallbackSaveAndBackToAllyCamp);
	}

	public void ShowUnitStats(Char showSpecificChar)
	{
		// --- apply sort ---
		if (mReg.allyPool.GetSize() == 0)
		{
			mReg.game.dlgMessage.Show(mReg, "Info", "No character available.", GameConfiguration.COLOR_BLACK,
				CallbackNotEligibleForTraining);
			return;
		}
		// Sorting happens before GetChars, so both the panel's order and the default first
		// character follow the current sort option.
		mReg.allyPool.ApplyCurrenSortAlgorithm(GameOptions.currentSortAlgorithm);
		CharVector charVector = mReg.allyPool.GetChars();
		if (showSpecificChar == null)
		{
			showSpecificChar = (Char)charVector.FirstElement();
		}
		panelCharacterStats.Show(mReg, showSpecificChar, charVector, CallbackSaveAndBackToAllyCamp);
	}

	/// <summary>
	/// The return path depends on the caller: from the char pool the pool is reopened, otherwise
	/// the game saves and goes back to the camp.
	/// </summary>
	public void ShowMercenaryMarket(bool flagCalledFromCharPool)
	{
		SwitchOffBattlefield();
		if (flagCalledFromCharPool)
		{
			panelMercenaryMarket.Show(mReg, CallbackShowMercenaryMarketComingFromPool);
		}
		else
		{
			panelMercenaryMarket.Show(mReg, CallbackSaveAndBackToAllyCamp);
		}
	}

	public void CallbackShowMercenaryMarketComingFromPool(int dummy)
	{
		if (mReg.cmps.IsCampScenario(mReg.sm.GetScenId()))
		{
			mReg.game.SuspendSave();
		}
		// The pool panel is re-initialised and reactivated, because the market was opened from it.
		panelCharPool.Reinit();
		panelCharPool.gameObject.SetActive(true);
	}

	public void ActionHurryUp()
	{
		// Only non-ally characters have their pending moves finished at once; allies keep theirs.
		bHurryUpMode = true;
		// --- remove all pending movements and set new position immediately ---
		foreach (Char thisChar in mReg.charList)
		{
			if (!thisChar.IsAlly()) // but do not stress NPC allies ---
			{
				thisChar.ExecutePendingMoveImmediately();
			}
		}
	}

	public void MenuActionCharacters()
	{
		// Action panel visibility is saved here, and CallbackMenuActionCharacters restores it once
		// the stats screen closes.
		flagBackupManagerActionActive = actionPanel.IsActive();
		actionPanel.SetActive(false);
		mReg.game.SwitchOffBattlefield();
		panelCharacterStats.Show(mReg, mReg.ce.GetCharacterCursored(), mReg.charList.GetCharVector(), CallbackMenuActionCharacters);
	}

	public void CallbackMenuActionCharacters(int dummy)
	{
		Char lastVisitedChar = panelCharacterStats.GetLastVisitedChar();
		// The camera and cursor jump to the last viewed character only if the user browsed away
		// from the first one and no action character is selected, so an action in progress keeps
		// its cursor.
		if ((lastVisitedChar != null) && (lastVisitedChar != panelCharacterStats.GetFirstVisitedChar())
			&& (mReg.ce.GetActionChar() == null))
		{
			mReg.camera.SetGridPositionCentred(lastVisitedChar.GetX(), lastVisitedChar.GetY());
			mReg.cursor.SetXY(lastVisitedChar.GetX(), lastVisitedChar.GetY());
		}
		mReg.game.SwitchOnBattlefield();
		actionPanel.SetActive(flagBackupManagerActionActive);
	}

	/// <summary>
	/// While the pool can deploy someone and an ally outpost exists, the cursor goes to the first
	/// outpost before the turn ends. With no outpost, the turn ends directly, skipping the list
	/// reset and the cursor save that CallbackEndTurn performs. With nobody deployable, the turn
	/// ends through CallbackEndTurn where the cursor is.
	/// </summary>
	public void MenuActionEndTurn()
	{
		if (mReg.allyPool.IsAnyCharActivailable())
		{
			Coord xy = (mReg.objList.GetCoords(ObjType.OUTPOST_ALLY)).GetFirst();
			if (xy == null)
			{
				ExecuteEndOfUserTurn();
				return;
			}
			else
			{
				// --- set to an empty outpost ---
				SetCursorPosition(xy.GetX(), xy.GetY());
			}
		}
		CallbackEndTurn(DlgYesNo.RESPONSE_YES);
	}

	/// <summary>
	/// Battlefield input and the next-ally button are restored whatever the answer. Only YES flags
	/// the list for a rebuild, saves the cursor for after hurry-up and ends the turn.
	/// </summary>
	public void CallbackEndTurn(int choice)
	{
		mReg.game.isBattlefieldInputActive = true;
		panelHud.SetButtonMode(GameService.MODE_NEXT_ALLY);
		if (choice == DlgYesNo.RESPONSE_YES)
		{
			nextAllyListResetRequired = true;
			cHurryUpCursorCoord.Set(mReg.cursor.GetX(), mReg.cursor.GetY());
			ExecuteEndOfUserTurn();
		}
	}

	/// <summary>
	/// Battlefield input is blocked while the dialog is open, and the callback re-enables it.
	/// Tutorial campaigns get a shorter question.
	/// </summary>
	public void MenuActionRetreat()
	{
		mReg.game.isBattlefieldInputActive = false;
		string dialogText = "You will lose all collected chests.^" 
			+ "You will keep all XP, items, and silver looted from opponents.^^" 
			+ "Do you really want to retreat?";
		if (mReg.game.Cmp().GetId().Equals(CampaignRecord.TUTORIAL_ID))
		{
			dialogText = "Do you want to abort this lesson?";
		}
		dlgYesNo.Show(mReg, "Retreat", dialogText, CallbackRetreatConfirmation);
	}

	public void CallbackRetreatConfirmation(int choice)
	{
		// YES sets the retreat state, which FinishScenario checks, counts the retreat, fades in,
		// shows the retreat screen and hides the HUD and range tiles. Input is re-enabled whatever
		// the answer.
		if (choice == DlgYesNo.RESPONSE_YES)
		{
			mReg.sm.SetScenarioState(ManagerScenario.STATE_RETREAT);
			mReg.noOfRetreats++;
			// -------------------
			// added to make retreat earlier doable
			mReg.sm.SetCanBeFinished(true);
			// -------------------
			mReg.fader.FadeIn();
			mReg.sm.DisplayMissionRetreatScreen();
			panelHud.SetActive(false);
			mReg.mat.RemoveRangeTilesMov();
			mReg.mat.RemoveRangeTilesSPMAttack();
		}
		mReg.game.isBattlefieldInputActive = true;
	}

	// --- menu in battlefield ---
	public void MenuActionLoad()
	{
		SwitchOffBattlefield();
		panelLoadSave.Show(mReg, GameSavesList.MODE_LOAD, CallbackLoadGame);
	}

	// --- slotNo = -1 if back, or fileId ---
	public void CallbackLoadGame(int slotNo, int modeLocalCloud)
	{
		// For a chosen slot, the old battlefield is destroyed and a new empty object registered
		// before loading. A failed load shows a message and the main menu. On back, or after a
		// successful load, the ally camp opens, and that also switches the battlefield off.
		if (slotNo >= 0)
		{
			// --- destroy curr battlefield and load file ---
			DestroyBattlefield();
			mReg.battlefield = new GameObject();
			mReg.battlefield.name = "Battlefield";
			if (!LoadScenario(modeLocalCloud, slotNo))
			{
				// --- incompatible save file ---
				dlgMessage.Show(mReg, string.Empty, "Incompatible save game");
				DisplayMainMenu();
				return; // go back to main menu
			}
		}
		ShowAllyCamp();
	}
	// ----------------------------------- gui action end ---

	// ----------------------------------- gui main menu action ---
	public void DisplayMainMenu() // destroys a scenario, which has been running
	{
		// Blocks the main update and hides the battlefield before the menu opens. The running
		// scenario's objects are left in place.
		mReg.game.flagMainUpdateBlocked = true;
		mReg.game.SwitchOffBattlefield();
		mReg.game.SwitchOnMainMenu();
		mainMenu.Show(mReg, mReg.game.CallbackMainMenu);
	}

	// --- menu in main menu ---
	public void MenuActionLoadFromMainMenu()
	{
		gameLogo.SetActive(false);
		panelLoadSave.Show(mReg, GameSavesList.MODE_LOAD, CallbackLoadGameFromMainMenu);
	}

	// --- slotNo = -1 if back, or fileId ---
	public void CallbackLoadGameFromMainMenu(int slotNo, int modeLocalCloud)
	{
		// A chosen slot runs the battlefield load path and hides the logo. Back reactivates the
		// main menu and the logo.
		if (slotNo >= 0)
		{
			CallbackLoadGame(slotNo, modeLocalCloud);
			gameLogo.SetActive(false);
		}
		else
		{
			mainMenu.gameObject.SetActive(true);
			gameLogo.SetActive(true);
		}
	}
	// ----------------------------------- gui main menu action end ---

	// --- menu ---
	public void MenuActionSave() // -> to scenario end
	{
		SwitchOffBattlefield();
		panelLoadSave.Show(mReg, GameSavesList.MODE_SAVE, CallbackSaveGame);
	}

	// --- fileId = -1 if back ---
	public void CallbackSaveGame(int fileId, int modeLocalCloud)
	{
		// Writes the current campaign, scenario, turn and grid to the chosen slot, and in cloud
		// mode also uploads that file. Only back (-1) returns to the camp; after a save, no screen
		// change happens here.
		if (fileId >= 0)
		{
			mReg.pm.Save(mReg, modeLocalCloud, fileId, mReg.sm.GetCampaignId(), mReg.sm.GetScenId(),
				mReg.sm.GetTurnNo(), mReg.tileGrid);
			if (modeLocalCloud == GameSavesList.MODE_CLOUD)
			{
				mReg.myCloud.UploadFile(mReg.gameSavesList.GetFilename(modeLocalCloud, fileId));
			}
		}
		else
		{
			ShowAllyCamp();
		}
	}

	// --- menu ---
	public void MenuActionOptions()
	{
		mReg.game.isBattlefieldInputActive = false;
		panelOptions.Show(mReg, CallbackOptions);
	}

	/// <summary>
	/// Options are saved and the main menu reactivated whatever the choice.
	/// </summary>
	public void CallbackOptions(int choice)
	{
		mainMenu.ResetSettingsButton();
		mainMenu.gameObject.SetActive(true);
		GameOptions.Save(mReg);
	}

	// --- menu ---
	public void MenuActionExit()
	{
		// Calls the confirmation with YES directly, so no dialog is shown.
		CallbackExitConfirmation(DlgYesNo.RESPONSE_YES);
	}

	public void CallbackExitConfirmation(int choice)
	{
		// The suspension save is written before teardown, so Continue can restore it later. Then
		// range tiles are cleared, the battlefield object is replaced and the main menu shown.
		if (choice == DlgYesNo.RESPONSE_YES)
		{
			// --- save current battlefield ---
			SuspendSave();
			mReg.mat.RemoveAffectedAreaTiles();
			mReg.mat.RemoveRangeTilesMov();
			mReg.mat.RemoveRangeTilesSPMAttack();

			// --- destroy current battlefield ---
			DestroyBattlefield();
			mReg.battlefield = new GameObject();
			mReg.battlefield.name = "Battlefield";
			SwitchOffBattlefield();
			SwitchOnMainMenu();
			mainMenu.Show(mReg, CallbackMainMenu);
		}
		else // cancel back to battlefield
		{
			mReg.battlefield.SetActive(true);
			mReg.game.isBattlefieldInputActive = true;
		}
	}

	public void CallbackMainMenu(int choice)
	{
		// Continue loads the local suspension file, hides the menu and fades in. Choices 3 and 4
		// are matched as plain numbers and start or restore the purchase with the menu kept
		// active. Unknown choices reopen the menu.
		switch (choice)
		{
			case PanelMainMenu.ITEM_CONTINUE: // continue
				LoadScenario(GameSavesList.MODE_LOCAL, GameSavesList.FILE_ID_SUSPENSION);
				SwitchOffMainMenu();
				mReg.fader.FadeIn();
				break;

			case PanelMainMenu.ITEM_NEW_CAMPAIGN: // new game
				panelCampaign.Show(mReg, CallbackCampaignSelected);
				break;

			case PanelMainMenu.ITEM_LOAD: // load game
				MenuActionLoadFromMainMenu();
				break;

			case 3: // get full version
				((GameObject)mainMenu.gameObject).SetActive(true);
				mReg.iap.BuyFullVersion();
				break;

			case 4: // restore
				((GameObject)mainMenu.gameObject).SetActive(true);
				mReg.iap.RestoreTransactions();
				break;

			default:
				mainMenu.Show(mReg, CallbackMainMenu);
				break;
		}
	}

	private void CallbackCampaignSelected(int index)
	{
		// A negative index goes back to the main menu. When a suspension file exists, a warning
		// must be confirmed first; otherwise the confirmation runs directly with YES.
		if (index >= 0)
		{
			lastNewCampaignChosen = index;
			if (mReg.gameSavesList.ExistsSuspensionFile())
			{
				dlgYesNo.Show(mReg, "Warning", "If you start a new campaign, your auto-saved game progress is lost.^^"
					+ "Do you really want to continue?", CallbackNewCampaignConfirmation);
			}
			else
			{
				CallbackNewCampaignConfirmation(DlgYesNo.RESPONSE_YES);
			}
		}
		else
		{
			mainMenu.Show(mReg, CallbackMainMenu);
		}
	}

	private void CallbackNewCampaignConfirmation(int yesNo)
	{
		if (yesNo == DlgYesNo.RESPONSE_YES && lastNewCampaignChosen >= 0)
		{
			// --- forced update list in case long Intro screen is viewed ---
			try
			{
				// If rebuilding throws, the previous mReg.cmps stays and is indexed instead.
				mReg.cmps = new Campaigns(mReg);
			}
			catch
			{ }

			// lastNewCampaignChosen indexes the list GetCampaigns returns, so index 1 picks the
			// second record.
			CampaignRecord cmp = (CampaignRecord)mReg.cmps.GetCampaigns()[lastNewCampaignChosen];
			currCampaignId = cmp.id;
			// --- to ensure refresh allyCamp and loadSave screen ---
			mReg.sm.SetScenId(START_SCENARIO);
			// Turn number and campaign play time restart, and the reload timestamp is taken now.
			mReg.sm.SetTurnNo(1);
			mReg.gameTimeSecondsCampaign = 0L;
			mReg.timestampAtReload = System.DateTime.Now;

			// Only the description is shown here. CallbackScenarioDescriptionNewGame later starts
			// the scenario with the stored currCampaignId.
			Scenario currScenario = new Scenario(mReg, currCampaignId, START_SCENARIO, true);
			currScenario.LoadScenarioInfo();
			currScenario.DisplayScenarioDescriptionNewGame();

			// --- to ensure loadSave screen ---
			mReg.game.flagMainUpdateBlocked = false;
			gameLogo.SetActive(false);
		}
		else
		{
			panelCampaign.Show(mReg, CallbackCampaignSelected);
		}
	}

	public void CallbackScenarioDescriptionNewGame(int selection)
	{
			SwitchOnBattlefield();
			StartScenario(currCampaignId, START_SCENARIO, true);
	}

	private void ShowTutorial()
	{
		Platform.LaunchBrowser("http://www.youtube.com/watch?v=RRpli7agW4E");
	}

	/// <summary>
	/// Works from the cursor. It kills the character there, or changes one outpost or pillar: ally
	/// and enemy outposts swap, and a pillar goes enemy to ally, ally to neutral, neutral to enemy.
	/// Only when the cursor holds none of these does it turn every enemy outpost and every enemy or
	/// neutral pillar to ally. It then kills all enemies, and neutrals as well while
	/// Faction.IsWarNeutralAlly holds.
	/// </summary>
	public void KillCommand()
	{
		// --- hero ---
		Char killChar = mReg.ce.GetCharacterCursored();
		if (killChar != null)
		{
			mReg.ce.DoHPChangeAndRemovalOnDeath(killChar, -killChar.GetHP(), false);
			return;
		}
		// --- outpost ---
		if (mReg.objList.IsOutpostAlly(mReg.cursor.GetX(), mReg.cursor.GetY()))
		{
			mReg.objList.SwitchFaction(mReg.cursor.GetX(), mReg.cursor.GetY(), Faction.ENEMY);
			return;
		}
		if (mReg.objList.IsOutpostEnemy(mReg.cursor.GetX(), mReg.cursor.GetY()))
		{
			mReg.objList.SwitchFaction(mReg.cursor.GetX(), mReg.cursor.GetY(), Faction.ALLY);
			return;
		}
		// --- pillar ---
		if (mReg.objList.IsPillarEnemy(mReg.cursor.GetX(), mReg.cursor.GetY()))
		{
			mReg.objList.SwitchFaction(mReg.cursor.GetX(), mReg.cursor.GetY(), Faction.ALLY);
			return;
		}
		if (mReg.objList.IsPillarAlly(mReg.cursor.GetX(), mReg.cursor.GetY()))
		{
			mReg.objList.SwitchFaction(mReg.cursor.GetX(), mReg.cursor.GetY(), Faction.NEUTRAL);
			return;
		}
		if (mReg.objList.IsPillarNeutral(mReg.cursor.GetX(), mReg.cursor.GetY()))
		{
			mReg.objList.SwitchFaction(mReg.cursor.GetX(), mReg.cursor.GetY(), Faction.ENEMY);
			return;
		}
		// --- kill all outposts / pillars ---
		foreach (Obj thisObj in mReg.objList)
		{
			if (mReg.objList.IsOutpostEnemy(thisObj.GetX(), thisObj.GetY()))
			{
				mReg.objList.SwitchFaction(thisObj.GetX(), thisObj.GetY(), Faction.ALLY);
				nextAllyListResetRequired = true;
				// One pool-conquered event is raised for each enemy outpost taken, and the ally
				// list is flagged for a rebuild because outposts are part of it.
				mReg.cmdQueue.CheckEvent(new GameEvent(GameEvent.EVT_POOL_CONQUERED, Faction.ALLY,
					string.Empty, -1, GameEvent.IGNORE_COORD, GameEvent.IGNORE_COORD, null));
			}
			else if (mReg.objList.IsPillarEnemy(thisObj.GetX(), thisObj.GetY()))
			{
				// Each enemy pillar moves one active-member slot from the enemy pool to the ally
				// pool, so 5 and 5 become 6 and 4. A neutral pillar only adds an ally slot.
				mReg.allyPool.SetMaxActiveFactionMembers(mReg.allyPool.GetMaxActiveFactionMembers() + 1);
				mReg.enemyPool.SetMaxActiveFactionMembers(mReg.enemyPool.GetMaxActiveFactionMembers() - 1);
				mReg.objList.SwitchFaction(thisObj.GetX(), thisObj.GetY(), Faction.ALLY);
			}
			else if (mReg.objList.IsPillarNeutral(thisObj.GetX(), thisObj.GetY()))
			{
				mReg.allyPool.SetMaxActiveFactionMembers(mReg.allyPool.GetMaxActiveFactionMembers() + 1);
				mReg.objList.SwitchFaction(thisObj.GetX(), thisObj.GetY(), Faction.ALLY);
			}
		}
		// --- kill all enemies in the end ---
		foreach (Char killMePlaceholder in mReg.charList)
		{
			if (killMePlaceholder.IsEnemy()
				|| (Faction.IsWarNeutralAlly() && killMePlaceholder.IsNeutral()))
			{
				mReg.ce.DoHPChangeAndRemovalOnDeath(killMePlaceholder, -killMePlaceholder.GetHP(), false);
			}
		}
	}

	// --- InfoPanel: SecondLine ---
	public void SetTextUsedSPM(string text)
	{
		// Text is set before positioning, because the x position is derived from the text's
		// centre.
		textUsedSPM.SetText(text);
		textUsedSPM.SetPosition(textUsedSPM.GetCenterXBattelfield(), 0.863f, -0.1f);
	}

	// --- cllback DlgYesNo ---
	public void CallbackGetFullVersion(int yesNo)
	{
		// Camp input is re-enabled before any purchase starts, whatever the answer.
		mReg.game.isAllyCampInputActive = true;
		if (yesNo == DlgYesNo.RESPONSE_YES)
		{
			mReg.iap.BuyFullVersion();
		}
	}

	// --- cllback DlgYesNo ---
	public void CallbackRestorePurchase(int yesNo)
	{
		mReg.game.isAllyCampInputActive = true;
		if (yesNo == DlgYesNo.RESPONSE_YES)
		{
			mReg.iap.RestoreTransactions();
		}
	}

	public void CallbackNotEligibleForTraining(int dummy)
	{
	}

	/// <summary>
	/// Returns true only when the scenario map opens. In the tutorial, after all free lessons are
	/// done, a hint appears once and returns false. Without the full version, exactly
	/// NO_FREE_TO_PLAY accomplished scenarios offers the upgrade, and more than that asks to
	/// restore the purchase; both return false.
	/// </summary>
	public bool ShowMap()
	{
		CampaignRecord cmp = mReg.sm.GetCampaignRecord(); // curr campaign

		if (mReg.game.Cmp().GetId().Equals(CampaignRecord.TUTORIAL_ID))
		{
			// --- ask user if tutorial and all lessons passed ---
			if ((cmp.accomplishedScenarios == GameConfiguration.NO_FREE_TO_PLAY)
				&& firstNotification)
			{
				mReg.game.dlgMessage.Show(mReg, string.Empty, "Start the main story by tapping on the 'Menu' button below and 'New Campaign' afterwards.^^"
					+ "Or you can repeat single tutorial lessons via 'Next Scenario'.");
				firstNotification = false;
				return false;
			}
			panelScenarioSelection.Show(mReg, CallbackShowMap);
			return true;
		}

		// --- ask user for full version if all scenarios accomplished ---
		if (!mReg.iap.IsFullVersion() && (cmp.accomplishedScenarios == GameConfiguration.NO_FREE_TO_PLAY))
		{
			// --- digits are stripped from the texts ---
			Regex regEx = new Regex(@"[0-9]");
			// Title and text are built by removing all digits from the literals before the dialog
			// shows them.
			string title = regEx.Replace("1314I72n6878f24o255", string.Empty);
			string text = regEx.Replace("654T359h42e6346 f24r5472e848e636 2424v66e75r5s7i85o83n25 62e757n4d67s257 23h63e75r754e253.^^56Y66o7u36 364c36a63n737 1p255la354y22 11a747l457l457 ", string.Empty)
				+ "85" + regEx.Replace(" 51s56c9e69n6a568ri848os63 w623i865t58h p58le745n7ty 74o7f 2253ne46w c36la74483s74s2646e24s 754a7f3t47er 253up457gr4a77di7n4g 4t72o 52t663he7 2f62u333l7l 25ve634rs36364i634o3n25.^^Do you want to upgrade now?", string.Empty);
			mReg.game.dlgYesNo.Show(mReg, title, text, CallbackGetFullVersion);
			return false;
		}

		// --- ask user to restore the purchase if progress exceeds the free version ---
		if (!mReg.iap.IsFullVersion() && (cmp.accomplishedScenarios > GameConfiguration.NO_FREE_TO_PLAY))
		{
			// --- digits are stripped from the texts ---
			Regex regEx = new Regex(@"[0-9]");
			string title = regEx.Replace("1314I72n6878f24o255", string.Empty);
			string text = regEx.Replace("824I546t568 35345s5678e478e35m568s93 25y70o44u25 645h688a34v74e58 235r75e7i4n25s747t25a822ll5e67d7 t35h6e266 256ap36p36 13o235r225 525y14o7u92 63a7r58e36 36u3636si36n36g63 2a626 36n8568e56w8 58d0e88v474i8c858e58.^^W58e58 58n36e25e35d56 46t56o25 364q53u25i53c35k25l35y25 9r36e7s57to775r57e57 57y57o57u63r63 33i74n7-a4p72554p33 p235u354r65c46ha2s35e525. 25^^147T475h7an7k74s74 74f74o74547r2574 y35o64u7r6 p3a7475t74ie7477n2436c2e25.632", string.Empty);
			mReg.game.dlgYesNo.Show(mReg, title, text, CallbackRestorePurchase);
			return false;
		}

		// --- show map if user is full version or minor campaign ---
		panelScenarioSelection.Show(mReg, CallbackShowMap);
		return true;
	}

	public void CallbackShowMap(int selectedScenId)
	{
		// A positive id loads and shows that scenario's description. 0, or any non-positive id,
		// returns to the camp.
		if (selectedScenId > 0)
		{
			Scenario selectedScen = new Scenario(mReg, mReg.sm.GetCampaignId(), selectedScenId, true);
			selectedScen.LoadScenarioInfo();
			selectedScen.DisplayScenarioDescription(true, CallbackScenarioDescription);
		}
		else // selectedScenId == 0
		{
			ShowAllyCamp();
		}
	}

	public void CallbackScenarioDescriptionFromBattlfefield(int dummy)
	{
		SwitchOnBattlefield();
		panelMissionDescription.SetActive(false);
	}

	/// <summary>
	/// -1 goes back to the map. Any other value becomes nextScenId, and a new seed between 100000
	/// and 900000 is drawn and applied. The state is set to camp decision and marked finishable,
	/// busy and pool flags are cleared, and the battlefield is shown without the HUD.
	/// </summary>
	public void CallbackScenarioDescription(int selectedScenId)
	{
		if (selectedScenId == -1)
		{
			panelMissionDescription.SetActive(false);
			panelScenarioSelection.Show(mReg, CallbackShowMap);
		}
		else
		{
			nextScenId = selectedScenId;
			// --- renew seed before a new scen is started ---
			mReg.lastUsedSeed = Randomizer.getInt(100000, 900000);
			Randomizer.SetPseudoSeed(mReg.lastUsedSeed);

			mReg.sm.SetScenarioState(ManagerScenario.STATE_CAMP_DECISION);
			mReg.sm.SetCanBeFinished(true);

			mReg.game.isBusy = false;
			mReg.game.flagCharPoolBlock = false;
			SwitchOnBattlefield();
			panelHud.SetActive(false);
		}
	}
	// ---------------------------------------- gui action end ---

	// --- save full scenario ---
	public void AutoSave()
	{
		// Full save of the current campaign, scenario, turn and grid into the local auto-save
		// slot.
		mReg.pm.Save(mReg, GameSavesList.MODE_LOCAL, GameSavesList.FILE_ID_AUTOSAVE, mReg.sm.GetCampaignId(),
			mReg.sm.GetScenId(), mReg.sm.GetTurnNo(), mReg.tileGrid);
	}

	// --- save reduced scenario ---
	public void SuspendSave()
	{
		// --- do not save if cursor resp. char position was changed so far ---
		if ((mReg.action.GetUIState() != ManagerAction.UI_STATE_START)
			&& !mReg.ce.GetActionChar().GetXY().Equals(mReg.ce.GetActionCharOrigCoord()))
		{
			// Skipped when an action is under way and the action character has left its original
			// tile, so a half-finished move is not written. In UI_STATE_START it always saves.
			return;
		}
		mReg.pm.Save(mReg, GameSavesList.MODE_LOCAL, GameSavesList.FILE_ID_SUSPENSION, mReg.sm.GetCampaignId(),
			mReg.sm.GetScenId(), mReg.sm.GetTurnNo(), mReg.tileGrid);
	}

	/// <summary>
	/// Uses Unity's Android bridge to call a Java helper with the current activity, and returns
	/// false only when the helper's GetSigHash value equals the fixed constant. It works only on
	/// Android, where those Java classes exist.
	/// </summary>
	public bool IsHighscore()
	{
		AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass actionClass = new AndroidJavaClass("com.zalletra.unity.Tools");
		AndroidJavaObject action = actionClass.CallStatic<AndroidJavaObject>("instance");
		int hash = action.Call<int>("GetSigHash", activity);

		if (hash == -192858675)
		{
			return false;
		}
		return true;
	}

	public bool IsHighscore2()
	{
		// True when the cached Check value differs from mReg.sum.
		if (Check() != mReg.sum)
		{
			return true;
		}
		return false;
	}

	public long Check()
	{
		// Fetched once from the Java helper's GetCheck and kept in the static field. A helper
		// result of -1 would look unfetched, so it would be requested again on each call.
		if (check == -1L)
		{
			AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass actionClass = new AndroidJavaClass("com.zalletra.unity.Tools");
			AndroidJavaObject action = actionClass.CallStatic<AndroidJavaObject>("instance");
			check = action.Call<long>("GetCheck", activity);
		}
		return check;
	}

	/// <summary>
	/// Hides the battlefield object and the HUD and blocks their input. It leaves
	/// flagMainUpdateBlocked alone, and only SwitchOnBattlefield clears that flag.
	/// </summary>
	public void SwitchOffBattlefield()
	{
		mReg.game.isBattlefieldInputActive = false;
		mReg.battlefield.SetActive(false);
		panelHud.SetActive(false);
	}

	public void SwitchOnBattlefield()
	{
		mReg.game.isBattlefieldInputActive = true;
		mReg.battlefield.SetActive(true);
		panelHud.SetActive(true);
		// Showing the battlefield always lifts the main-update block that DisplayMainMenu sets.
		mReg.game.flagMainUpdateBlocked = false;
	}

	/// <summary>
	/// The grid is destroyed first, with exceptions swallowed, and then the battlefield object.
	/// Unity's Object.Destroy takes effect at the end of the frame, and callers register a new
	/// battlefield object right after.
	/// </summary>
	public void DestroyBattlefield()
	{
		// --- CPU saving ---
		try
		{
			if (mReg.tileGrid != null)
			{
				mReg.tileGrid.Destroy();
			}
		}
		catch
		{ }
		UnityEngine.Object.Destroy(mReg.battlefield);
	}

	public void SwitchOffMainMenu()
	{
		// Hides the logo together with the menu; SwitchOnMainMenu shows both again.
		gameLogo.gameObject.SetActive(false);
		mainMenu.gameObject.SetActive(false);
	}

	public void SwitchOnMainMenu()
	{
		gameLogo.gameObject.SetActive(true);
		mainMenu.gameObject.SetActive(true);
	}
}
