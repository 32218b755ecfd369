/*
 * Runs the camp screen between scenarios. Tiles from one sprite sheet open the map, unit pool,
 * item merchant, mercenary market, equipment and a quick team check, and three icons open load,
 * save and the main menu. Show creates all sprites and fonts once, then InitEntries refreshes
 * counters, "new" badges and the team-check status icon each time. Update reacts to mouse releases
 * only while the game's ally-camp input flag is set and no message is pending. A hit hides the
 * panel and hands control to the matching game screen. The team check comes back through
 * CallbackOptimizeArmy, which shows and refreshes the panel again.
 */
using UnityEngine;

public class PanelAllyCamp : MonoBehaviour {
	/// <summary>
	/// Layout coordinates passed to SetPosition: three rows and the left and right tile columns.
	/// The middle tiles use each sprite's own centre x instead.
	/// </summary>
	private const float ROW_1 = 0.13f;
	private const float ROW_2 = 0.44f;
	private const float ROW_3 = 0.75f;
	private const float COL_1 = 0.11f;
	private const float COL_3 = 0.668f;
	
	private const float LOCAL_SCALE = 1f;
	
	/// <summary>
	/// Last play-time minute count drawn. -1 forces the first UpdatePlayTimer call to draw.
	/// </summary>
	private long oldTime = -1L;
	
	private ScreenSprite background;

	private ScreenSprite spriteMap;
	private ScreenSprite spriteUnits;
	
	private ScreenSprite spriteMenuBackground;
	private ScreenSprite spriteLoad;
	private ScreenSprite spriteSave;
	private ScreenSprite spriteMainMenu;
	
	private ScreenSprite spriteItemManager;
	private ScreenSprite spriteMercenaryMarket;
	
	private ScreenSprite spriteTeamCheck;
	private ScreenSprite spriteTeamCheckStatusIcon;
	private ScreenSprite spriteEquipItem;
	
	private ScreenSprite spriteNewMercenary;
	private ScreenSprite spriteNewAlly;
	
	private FontBasic fontVictories;
	private FontBasic fontDefeats;
	private FontBasic fontRetreats;
	private FontBasic fontSilver;
	private FontBasic fontPlayTime;
	private FontBasic fontTutorialHint;
	
	protected MouseController mouseController = new MouseController();
	private GUICallbackDelegate callInputHandler;
	
	private SystemRegistry mReg;
	
	private bool flagInitialized = false;
	/// <summary>
	/// Written by IsTeamWellPrepared and read by InitEntries to pick the status icon frame.
	/// </summary>
	private bool flagSkillPointsDistributed = false;
	private bool flagOptimizedEquimpent = false;
	
	public PanelAllyCamp() {
	}
	
	/// <summary>
	/// Turns camp input on and hides the scroll list camera. Creation happens only on the first
	/// call, and a full garbage collection runs on every call.
	/// </summary>
	public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction) { 
		mReg = reg; 
		mReg.game.isAllyCampInputActive = true; 
		mReg.game.scrollListCamera.SetActive(false);
		
		if (!flagInitialized) {
			CreateEntries();
			flagInitialized = true;
		}
		
		InitEntries();
		
		gameObject.SetActive(true);
		mouseController.Reset();
		callInputHandler = callbackFunction;
		
		System.GC.Collect();
	}
	
	/// <summary>
	/// Every sprite and font is parented to this panel, so SetActive on the panel shows or hides
	/// them all. Tiles come from the 3x2 panel_camp sheet, and each one picks its own frame (0 to
	/// 5).
	/// </summary>
	private void CreateEntries() {
		background = mReg.factory.CreateScreenSpriteTiled(mReg, mReg.game.orthoCamera.camera, "bg_tile_non_fight.png", 7, 5);
		background.transform.parent = this.gameObject.transform;
		background.SetPosition(-0.005f, 0f, 0f);
		background.name = "Background";
		
		fontVictories = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontVictories.transform.parent = this.gameObject.transform;
		fontVictories.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		
		fontDefeats = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontDefeats.transform.parent = this.gameObject.transform;
		fontDefeats.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		
		fontRetreats = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontRetreats.transform.parent = this.gameObject.transform;
		fontRetreats.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		
		fontSilver = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontSilver.transform.parent = this.gameObject.transform;
		fontSilver.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		
		fontPlayTime = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.8f);
		fontPlayTime.transform.parent = this.gameObject.transform;
		fontPlayTime.SetColorMaterial(GameConfiguration.COLOR_HUD);
		
		// Takes ROW_3 as the value for its size argument, where the other fonts pass a literal.
		fontTutorialHint = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, ROW_3);
		fontTutorialHint.transform.parent = this.gameObject.transform;
		fontTutorialHint.SetColorMaterial(GameConfiguration.COLOR_HUD);
		
		spriteMap = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 3, 2, "panel_camp.png", LOCAL_SCALE);
		spriteMap.transform.parent = this.gameObject.transform;
		spriteMap.SetFrameSequence(new int [] { 1 });
		spriteMap.SetPosition(spriteMap.GetCenterX(), ROW_1, -1); 
		
		spriteUnits = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 3, 2, "panel_camp.png", LOCAL_SCALE);
		spriteUnits.transform.parent = this.gameObject.transform;
		spriteUnits.SetFrameSequence(new int [] { 0 });
		spriteUnits.SetPosition(spriteUnits.GetCenterX(), ROW_2, -1); 
		
		spriteEquipItem = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 3, 2, "panel_camp.png", LOCAL_SCALE);
		spriteEquipItem.transform.parent = this.gameObject.transform;
		spriteEquipItem.SetFrameSequence(new int [] { 4 });
		spriteEquipItem.SetPosition(COL_3, ROW_2, -1); 
		
		spriteTeamCheck = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 3, 2, "panel_camp.png", LOCAL_SCALE);
		spriteTeamCheck.transform.parent = this.gameObject.transform;
		spriteTeamCheck.SetFrameSequence(new int [] { 5 });
		spriteTeamCheck.SetPosition(COL_3, ROW_1, -1); 
		
		spriteTeamCheckStatusIcon = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "question_mark.png", LOCAL_SCALE);
		spriteTeamCheckStatusIcon.transform.parent = this.gameObject.transform;
		spriteTeamCheckStatusIcon.SetFrameSequence(new int [] { 0 });
		spriteTeamCheckStatusIcon.SetPosition((float)0.793, ROW_1, -1.5f);
		
		spriteItemManager = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 3, 2, "panel_camp.png", LOCAL_SCALE);
		spriteItemManager.transform.parent = this.gameObject.transform;
		spriteItemManager.SetFrameSequence(new int [] { 2 });
		spriteItemManager.SetPosition(COL_1, ROW_2, -1); 
		
		spriteMercenaryMarket = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 3, 2, "panel_camp.png", LOCAL_SCALE);
		spriteMercenaryMarket.transform.parent = this.gameObject.transform;
		spriteMercenaryMarket.SetFrameSequence(new int [] { 3 });
		spriteMercenaryMarket.SetPosition(COL_1, ROW_1, -1); 
		
		spriteNewMercenary = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "new.png", LOCAL_SCALE);
		spriteNewMercenary.transform.parent = this.gameObject.transform;
		spriteNewMercenary.name = "New";
		// Centres the badge over the mercenary tile: x = COL_1 + (tile width - badge width) / 2,
		// and the same for y with heights.
		spriteNewMercenary.SetPosition(COL_1 + (spriteMercenaryMarket.GetWidthInScreenSpace() - spriteNewMercenary.GetWidthInScreenSpace()) / 2, ROW_1 + (spriteMercenaryMarket.GetHeightInScreenSpace() - spriteNewMercenary.GetHeightInScreenSpace()) / 2, -2);
		
		spriteNewAlly = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "new.png", LOCAL_SCALE);
		spriteNewAlly.transform.parent = this.gameObject.transform;
		spriteNewAlly.name = "New 2";
		spriteNewAlly.SetPosition(spriteUnits.GetCenterX() + (spriteUnits.GetWidthInScreenSpace() - spriteNewAlly.GetWidthInScreenSpace()) / 2, ROW_2 + (spriteUnits.GetHeightInScreenSpace() - spriteNewAlly.GetHeightInScreenSpace()) / 2, -2);
		
		spriteMenuBackground =  mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "panel_camp_menu_background.png", LOCAL_SCALE);
		spriteMenuBackground.transform.parent = this.gameObject.transform;
		spriteMenuBackground.SetPosition(spriteMenuBackground.GetCenterX(), ROW_3, -0.8f);
		
		spriteSave = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "icon_save.png", 1.15f);
		spriteSave.transform.parent = this.gameObject.transform;
		spriteSave.SetPosition(spriteSave.GetCenterX(), 0.77f, -1f);

		spriteLoad = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "icon_load.png", 1.15f);
		spriteLoad.transform.parent = this.gameObject.transform;
		// Load and main-menu icons sit 0.12 to the left and right of the save icon, so the save
		// icon must be positioned first.
		spriteLoad.SetPosition(spriteSave.GetX() - 0.12f, 0.77f, -1f);
		
		spriteMainMenu = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "icon_menu.png", 1.15f);
		spriteMainMenu.transform.parent = this.gameObject.transform;
		spriteMainMenu.SetPosition(spriteSave.GetX() + 0.12f, 0.77f, -1f);
	}
	
	/// <summary>
	/// Runs IsTeamWellPrepared first only for the flags it sets, and ignores the returned value.
	/// </summary>
	private void InitEntries() {
		IsTeamWellPrepared();
		
		// The badge shows only in scenario 0, and the flag is cleared once used, so each badge
		// appears on one showing only.
		if (mReg.sm.GetScenId() == 0 && mReg.sm.flagNewMercenaryAvailable) {
			spriteNewMercenary.SetActive(true);
			mReg.sm.flagNewMercenaryAvailable = false;
		} else {
			spriteNewMercenary.SetActive(false);
		}
		
		if (mReg.sm.GetScenId() == 0 && mReg.sm.flagNewAllyAvailable) {
			spriteNewAlly.SetActive(true);
			mReg.sm.flagNewAllyAvailable = false;
		} else {
			spriteNewAlly.SetActive(false);
		}
		
		fontVictories.SetText("Victories: " + mReg.sm.GetCampaignRecord().accomplishedScenarios); 
		fontVictories.SetPosition(0.015f, 0.025f, -1);

		fontDefeats.SetText("Defeats: " + mReg.noOfDefeats);
		fontDefeats.SetPosition(0.015f, 0.93f, -1);
		
		fontRetreats.SetText("Retreats: " + mReg.noOfRetreats);
		// Right-aligned: x = 1 - text width - 0.015. The text is set before its width is read.
		fontRetreats.SetPosition(1 - fontRetreats.GetWidthInScreenSpace() - 0.015f, 0.93f, -1);
		
		fontSilver.SetText("Silver: " + Char.GetSilver());
		fontSilver.SetPosition(1 - fontSilver.GetWidthInScreenSpace() - 0.015f, 0.025f, -1);
		
		if (mReg.sm.GetCampaignId().Equals("Tut")) {
			fontTutorialHint.SetActive(true);
		} else {
			fontTutorialHint.SetActive(false);
		}
		
		fontTutorialHint.SetText("Start the main campaign by using the Menu button below.");
		fontTutorialHint.SetPosition(fontTutorialHint.GetCenterX(), 0.03f, -1);
		
		// Frame 2 when any unit has unspent focus points, frame 1 when points are spent but
		// equipment is not at best stats, frame 0 when both hold.
		if (!flagSkillPointsDistributed) {
			spriteTeamCheckStatusIcon.SetFrameSequence(new int [] { 2 });
		} else if (!flagOptimizedEquimpent) {
			spriteTeamCheckStatusIcon.SetFrameSequence(new int [] { 1 });
		} else {
			spriteTeamCheckStatusIcon.SetFrameSequence(new int [] { 0 });
		}
	}

	/// <summary>
	/// Hides the camp while the army optimizer is open. CallbackOptimizeArmy brings it back.
	/// </summary>
	private void QuickTeamCheck() {
		gameObject.SetActive(false);
		
		mReg.game.panelOptimizeArmy.Show(mReg, CallbackOptimizeArmy);
	}
	
	/// <summary>
	/// The argument is ignored. Shows the panel again, refreshes it so the status icon reflects the
	/// changes, then calls SuspendSave.
	/// </summary>
	public void CallbackOptimizeArmy(int dummy) {
		gameObject.SetActive(true);
		InitEntries();
		
		mReg.game.SuspendSave();
	}
	
	/// <summary>
	/// Starts with both flags true, and any ally can clear either one. The loop stops early once
	/// both are false. An empty pool counts as well prepared.
	/// </summary>
	private bool IsTeamWellPrepared() {
		flagSkillPointsDistributed = true;
		flagOptimizedEquimpent = true;
			
		int partyUnitsCount = mReg.allyPool.GetSize();
			
		for (int i = 0; i < partyUnitsCount; i++) {
			Char partyMember = mReg.allyPool.GetChar(i);	
				
			if (!mReg.items.IsOptimizedBestStats(partyMember)) {
				flagOptimizedEquimpent = false;
			}
				
			if (partyMember.focus.GetPoints() > 0) {
				flagSkillPointsDistributed = false;
			}
				
			if (!flagOptimizedEquimpent && !flagSkillPointsDistributed) {
				break;
			}
		}
			
		if (flagSkillPointsDistributed && flagOptimizedEquimpent) {
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// On yes, the panel hides only if ShowMap returns true. If it returns false, camp input is
	/// switched off. On no, camp input is switched back on. Update calls this directly with yes.
	/// </summary>
	public void CallbackConfirmMapStart(int yesNo) {
		if (yesNo == DlgYesNo.RESPONSE_YES) {
			if (mReg.game.ShowMap()) {
				gameObject.SetActive(false);
			} else {
				mReg.game.isAllyCampInputActive = false; 
			}
		} else {
			mReg.game.isAllyCampInputActive = true; 
		}
	}
	
	private void Update() {
		if (!mReg.game.isAllyCampInputActive) return;
		
		if (mReg.game.messageDisplayer.IsMessagePending()) {
			return;
		}
		
		UpdatePlayTimer();
		
	    // Hit tests run in order and the first hit returns. The icons pass an extra 0.2f to
	    // HitTest, unlike the tiles.
	    if (mouseController.IsButtonReleased()) { 
			if (spriteMap.HitTest(Input.mousePosition)) {
				try {
					// Blocks the map only when the pool is larger than its maximum size. The panel
					// stays open with an info message.
					if (mReg.allyPool.GetSize() > mReg.allyPool.GetMaxSize()) {
						mReg.game.ShowMessageBox("Info", "Unit limit reached (" + mReg.allyPool.GetMaxSize() + "). Release some mercs first.");
						return;
					}
					                                       
					CallbackConfirmMapStart(DlgYesNo.RESPONSE_YES);
					return;
				} catch {
				}
			}
			if (spriteUnits.HitTest(Input.mousePosition)) {
				try {
					gameObject.SetActive(false);
					mReg.game.ShowCharPoolFromAllyCamp(); 
					return;
				} catch {
				}
			}
			if (spriteMainMenu.HitTest(Input.mousePosition, 0.2f)) { 
				gameObject.SetActive(false);
				mReg.fader.FadeIn();
				mReg.game.MenuActionExit();
				return;
			}
			if (spriteLoad.HitTest(Input.mousePosition, 0.2f)) {
				gameObject.SetActive(false);
				mReg.game.MenuActionLoad();
				return;
			}
			if (spriteSave.HitTest(Input.mousePosition, 0.2f)) {
				gameObject.SetActive(false);
				mReg.game.MenuActionSave();
				return;
			}
			if (spriteItemManager.HitTest(Input.mousePosition)) {
				gameObject.SetActive(false);
				// Applies the current sort option to the ally pool before the merchant opens.
				mReg.allyPool.ApplyCurrenSortAlgorithm(GameOptions.currentSortAlgorithm);
				mReg.game.ShowItemMerchant();
				return;
			}
			if (spriteMercenaryMarket.HitTest(Input.mousePosition)) {
				gameObject.SetActive(false);
				mReg.game.ShowMercenaryMarket(false);
				return;
			}
			if (spriteEquipItem.HitTest(Input.mousePosition)) {
				gameObject.SetActive(false);
				mReg.game.ShowEquipItem(null);
				return;
			}
			
			if (spriteTeamCheck.HitTest(Input.mousePosition)) {
				QuickTeamCheck();
				return;
			}
		}
	}
	
	/// <summary>
	/// Minutes played are the saved campaign seconds plus whole seconds since reload, divided by
	/// 60. For example, 7,500 saved seconds plus 30 more gives 125 minutes, drawn as "Play Time
	/// 2:05". The text and its centred position are rebuilt only when the minute count changes.
	/// </summary>
	private void UpdatePlayTimer() {
		long newTime = (mReg.gameTimeSecondsCampaign + (long)Mathf.Floor((float)System.DateTime.Now.Subtract(mReg.timestampAtReload).TotalSeconds)) / 60L;
		
		if (oldTime != newTime) {
			oldTime = newTime;
			
			System.String sPlayTime = System.String.Format("Play Time {0:0}:{1:00}", newTime / 60L, newTime % 60L);
			fontPlayTime.SetText(sPlayTime);
			
			fontPlayTime.SetPosition(fontPlayTime.GetCenterX(), 0.94f, -1);
		}
	}
	
	public void SetActive(bool flag) {
		gameObject.SetActive(flag);
	}
	
	/// <summary>
	/// Hides the panel before handing the result to the callback stored by Show.
	/// </summary>
	private void ReturnResult(int result) {
		gameObject.SetActive(false);
		callInputHandler(result);
	}
}
