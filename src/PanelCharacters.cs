/*
 * Shows one character on an abstract panel page: portrait, elite mark, name, class, level and XP
 * bar, faction flag and skill points, plus a close button, arrows, tabs and a rename zone. Show
 * stores the registry, the character and the ring of characters. It builds the sprites once
 * through CreateEntries, then InitEntries fills them for the character. Update polls the
 * MouseController every frame and handles each release. Arrows step through the ring, tabs and the
 * portrait hand over to sibling panels in mReg.game, and those panels receive the same character,
 * ring and callback. Subclasses add their own content through InitCallbackFromParent and
 * OnClicked.
 */
using UnityEngine;

public abstract class PanelCharacters : MonoBehaviour {
	/// <summary>
	/// Horizontal screen-space positions passed to SetPosition; SHIFT_EXP_BAR_RIGHT is added to the
	/// x of the name and XP texts.
	/// </summary>
	private const float COL_FACTION_AND_SKILLS = 0.74f;
	private const float COL_RACE_AND_CLASS     = 0.152f;
	private const float COL_NAME               = 0.4f;
	private const float COL_EXP_BAR            = 0.4f;
	private const float ROW_ARROWS             = 0.4f;
	private const float SHIFT_EXP_BAR_RIGHT    = 0.0048f;

	private ScreenSprite background;
	private ScreenSprite bgInputZoneRename;
	private Button btnClose;
	/// <summary>
	/// Frame indices used on both arrow sprites, which share btnArrows.png: left inactive 0, right
	/// inactive 1, left active 2, right active 3.
	/// </summary>
	private int[] FRAME_SEQ_RIGHT_ACTIVE   = new int[] { 3 };
	private int[] FRAME_SEQ_RIGHT_INACTIVE = new int[] { 1 };
	private int[] FRAME_SEQ_LEFT_ACTIVE    = new int[] { 2 };
	private int[] FRAME_SEQ_LEFT_INACTIVE  = new int[] { 0 };
	/// <summary>
	/// Compared with Input.mousePosition.y multiplied by mReg.scaleY; a release on the tab sprite
	/// at or below that height opens the inventory page, above it the stats page.
	/// </summary>
	private float TAB_SWITCH_BORDER_Y = 563;
	/// <summary>
	/// Frames of tabCharacter: TAB_NONE marks the statistics page, which has no tab of its own.
	/// </summary>
	protected static int[] TAB_STATS = new int[] { 0 };
	protected static int[] TAB_INV   = new int[] { 1 };
	protected static int[] TAB_NONE  = new int[] { 2 };
	protected ScreenSprite tabCharacter;
	private ScreenSprite arrowRight;
	private ScreenSprite arrowLeft;
	private ScreenSprite spritePortrait;
	private ScreenSprite spriteEliteMark;
	private ScreenSprite spriteProgressFrame;
	private ScreenSprite spriteProgressBar;
	private ScreenSprite spriteFlag;
	private FontBasic fontFocusPointsLabel;
	private FontBasic fontFocusPoints;
	private FontBasic fontName;
	private FontBasic fontClass;
	private FontBasic fontExp;
	private FontBasic fontCurrIndex;
	private GUICallbackDelegate callInputHandler;
	protected SystemRegistry mReg;
	private bool flagInitialized;
	/// <summary>
	/// charPanelCalledFor changes as the arrows step through the ring, while
	/// charPanelInitiallyCalledFor keeps the character given to Show; GetLastVisitedChar and
	/// GetFirstVisitedChar return them.
	/// </summary>
	protected Char charPanelCalledFor;
	protected Char charPanelInitiallyCalledFor;
	protected FlexList ringVector;
	protected MouseController mouseController = new MouseController();
	/// <summary>
	/// While true, Update only watches touchScreenKeyboard and skips every hit test.
	/// </summary>
	private bool flagKeyboardInputActive;
	private TouchScreenKeyboard touchScreenKeyboard;
	/// <summary>
	/// Set when a press on an arrow shows its pressed frame, so only one arrow lights per press;
	/// cleared on release, when both arrows return to their inactive frames.
	/// </summary>
	private bool flagBtnActive;

	
	/// <summary>
	/// Shows this item
	/// </summary>
	public void Show(SystemRegistry reg, Char chr, FlexList _ringVector, GUICallbackDelegate callbackFunction) {
		mReg             = reg;
		charPanelCalledFor          = chr;
		charPanelInitiallyCalledFor = chr;
		ringVector       = _ringVector;
		// Update ignores taps while isCharPanelInputActive is false, and DlgMessage.Show clears
		// that flag until its message box is closed.
		mReg.game.isCharPanelInputActive = true;
		flagKeyboardInputActive = false;

		// Anchors the ring on chr so NextElement, PrevElement and GetCurrentIndex work from it;
		// the returned element is the one displayed.
		chr = (Char)ringVector.SetElementAnchor(chr);		// just to be sure
		
		// CreateEntries needs mReg, so it runs after mReg is set, and only on the first Show;
		// later calls just refresh the contents in InitEntries.
		if (!flagInitialized) {
			CreateEntries();
			flagInitialized = true;
		}
		InitEntries(chr);

		gameObject.SetActive(true);
		mouseController.Reset();
		callInputHandler = callbackFunction;
	}
	/// <summary>
	/// Makes the same image choice as CreateEntries from GameOptions.flagPortraits; before the
	/// first Show there is no portrait, so it returns.
	/// </summary>
	public void ResetPortraits() {
		if (spritePortrait == null) return;
		string imgName = "character_portraits_new.png";
		if (GameOptions.flagPortraits != 0) {
			imgName = "character_portraits.png";
		}
		spritePortrait.ChangeMaterial(mReg.factory.GetMaterial(imgName));
	}
	private void CreateEntries() {
		background = mReg.factory.CreateScreenSpriteTiled(mReg,mReg.game.orthoCamera.camera, "bg_tile_non_fight.png", 7, 5);
		background.transform.parent = gameObject.transform;
		background.SetPosition(-0.005f, 0.000f, 0);
		background.name = "Background";

		bgInputZoneRename = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "bg_input_zone_rename.png");
		bgInputZoneRename.transform.parent = gameObject.transform;
		bgInputZoneRename.SetPosition(0.405f, 0.010f, -2.0f);
		// Although invisible, the zone is still hit-tested in Update to start a rename.
		bgInputZoneRename.SetInvisible(true);
		bgInputZoneRename.name = "InputZoneRename";
		
		btnClose = mReg.factory.CreateButton(mReg, false);
		btnClose.transform.parent = gameObject.transform;
		btnClose.SetStateBlackAndWhite();
		btnClose.SetText("Close");
		btnClose.SetPosition(0.8665f, 0.866f, -1);
		btnClose.name = "Button Close";

		arrowLeft = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "btnArrows.png");
		arrowLeft.transform.parent = gameObject.transform;
		arrowLeft.SetFrameSequence(FRAME_SEQ_LEFT_INACTIVE);
		arrowLeft.SetPosition(-0.002f, arrowLeft.GetCenterY(), -1);
		arrowLeft.name = "Button Left";

		arrowRight = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "btnArrows.png");
		arrowRight.transform.parent = gameObject.transform;
		arrowRight.SetFrameSequence(FRAME_SEQ_RIGHT_INACTIVE);
		arrowRight.SetPosition(0.903f, arrowRight.GetCenterY(), -1);
		arrowRight.name = "Button Right";

		fontFocusPointsLabel = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontFocusPointsLabel.transform.parent = gameObject.transform;
		fontFocusPointsLabel.scale = 0.8f;
		fontFocusPointsLabel.SetColorMaterial(GameConfiguration.COLOR_GREEN);
		fontFocusPointsLabel.name = "Skills Label";

		fontFocusPoints = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontFocusPoints.transform.parent = gameObject.transform;
		fontFocusPoints.scale = 0.95f;
		fontFocusPoints.SetColorMaterial(GameConfiguration.COLOR_GREEN);
		fontFocusPoints.name = "Skills";

		spriteProgressFrame = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "progress_frame.png");
		spriteProgressFrame.transform.parent = gameObject.transform;
		spriteProgressFrame.SetPosition(spriteProgressFrame.GetCenterX() + 0.005f, 0.066f, -0.6f);
		spriteProgressFrame.name = "Progress Frame";

		spriteProgressBar = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "progress_bar.png");
		spriteProgressBar.transform.parent = gameObject.transform;
		spriteProgressBar.SetPosition(spriteProgressFrame.GetCenterX() + 0.005f, 0.066f, -0.8f);
		spriteProgressBar.name = "Progress bar";

		spriteFlag = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 10, 4, "flags.png");
		spriteFlag.transform.parent = gameObject.transform;
		spriteFlag.SetPosition(0.14999999f, 0.06f, -1);
		spriteFlag.SetFillRateVertically(0.6f);
		spriteFlag.name = "Flags";

		string imgName = "character_portraits_new.png";
		if (GameOptions.flagPortraits != 0) {
			imgName = "character_portraits.png";
		}
		spritePortrait = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 7, 7, imgName, 0.94f);
		spritePortrait.transform.parent = gameObject.transform;
		spritePortrait.SetPosition(0.004f, 0.009f, -1);
		spritePortrait.name = "Char Portrait";

		tabCharacter = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 3, 1, "tabs_character.png");
		tabCharacter.transform.parent = gameObject.transform;
		tabCharacter.SetPosition(0.872f, 0.010f, -1);
		tabCharacter.name = "Tabs Character";

		spriteEliteMark = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 2, 1, "elite.png", 1.0f);
		spriteEliteMark.transform.parent = gameObject.transform;
		// Positioned from the portrait's position and height, so spritePortrait must already
		// exist.
		spriteEliteMark.SetPosition(spritePortrait.GetX() + 0.0015f, spritePortrait.GetY() + spritePortrait.GetHeightInScreenSpace() - 0.054f, -1.5f);
		spriteEliteMark.SetFrameSequence(new int[] { 1 });
		spriteEliteMark.name = "Elite mark";

		fontClass = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontClass.transform.parent = gameObject.transform;
		fontClass.scale = 0.8f;
		fontClass.SetPosition(COL_RACE_AND_CLASS, 0.016f, -1);
		fontClass.name = "Class";

		fontCurrIndex = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontCurrIndex.scale = 0.76f;
		fontCurrIndex.transform.parent = gameObject.transform;
		fontCurrIndex.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		fontCurrIndex.SetPosition(0.008f, 0.016f, -1.5f);
		fontCurrIndex.name  ="Index";

		fontName = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontName.transform.parent = gameObject.transform;
		fontName.scale = 0.9f;
		fontName.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		fontName.name = "Name";

		fontExp = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontExp.scale = 0.8f;
		fontExp.transform.parent = gameObject.transform;
		fontExp.name = "Exp";
	}
	
	/// <summary>
	/// Refreshes every entry for chr; called by Show, by the arrows and after a rename. Each text
	/// is positioned after SetText because centering uses its new width; for example, a label 0.2
	/// wide and points 0.04 wide put the points at 0.74 + 0.08 = 0.82.
	/// </summary>
	protected void InitEntries(Char chr) {
		fontFocusPointsLabel.SetText("Skill Points");
		fontFocusPointsLabel.SetPosition(COL_FACTION_AND_SKILLS, 0.0185f, -1);

		fontFocusPoints.SetText(string.Empty + chr.focus.GetPoints());
		fontFocusPoints.SetPosition(COL_FACTION_AND_SKILLS + (fontFocusPointsLabel.GetWidthInScreenSpace() - fontFocusPoints.GetWidthInScreenSpace())/2, 0.056f, -1);

		btnClose.ResetFlagActive();
		btnClose.SetStateBlackAndWhite();
		spritePortrait.SetFrameSequence(new int[] { chr.GetPortraitIndex() });
		if (chr.GetEliteLvl() > 0) {
			spriteEliteMark.SetActive(true);
		} else {
			spriteEliteMark.SetActive(false);
		}
	
		fontName.SetText(chr.GetDisplayName());
		fontName.SetPosition(SHIFT_EXP_BAR_RIGHT+fontName.GetCenterX(), 0.0185f, -1);
		// Shown 1-based: ring index 0 displays "1 ".
		fontCurrIndex.SetText((ringVector.GetCurrentIndex() + 1) + " ");
		fontClass.SetText(chr.GetClassName());
		// At or above the campaign's maxLvlUnits the XP figure is replaced; otherwise level 10
		// with 45 exp shows "Lv.10  XP 45%".
		if (chr.GetLvl() >= mReg.game.Cmp().maxLvlUnits) {
			fontExp.SetText("Lv." + chr.GetLvl() + "  maxed out");
		} else {
			fontExp.SetText("Lv." + chr.GetLvl() + "  XP " + chr.GetExp() + "%");
		}
		fontExp.SetPosition(SHIFT_EXP_BAR_RIGHT+spriteProgressBar.GetX() + (spriteProgressFrame.GetWidthInScreenSpace() - fontExp.GetWidthInScreenSpace())/2, 0.08f, -1);

		// Exp is read as a percentage, so 45 fills 0.45 of the bar; the 100f literal keeps the
		// division in floating point.
		spriteProgressBar.SetFillRateHorizontally(chr.GetExp()/100f);
		// Flag frames: ally 8, enemy 18, any other faction 28 when Faction.IsWarNeutralAlly()
		// holds and 38 otherwise.
		switch (chr.GetFaction()) {
		case Faction.ALLY: spriteFlag.SetFrameSequence(new int[] {8}); break;
		case Faction.ENEMY: spriteFlag.SetFrameSequence(new int[] {18}); break;
		default: if (Faction.IsWarNeutralAlly())
				spriteFlag.SetFrameSequence(new int[] {28});
			else
				spriteFlag.SetFrameSequence(new int[] {38});
			break;
		}
	}
	
	/// <summary>
	/// Does nothing when the stats page is already active; otherwise it hides this page and passes
	/// the current character, ring and callback on, so closing any page still reaches the caller of
	/// the first Show.
	/// </summary>
	protected void SwitchToStats() {
		if (mReg.game.panelCharacterStats.gameObject.activeInHierarchy) return;
		gameObject.SetActive(false);
		tabCharacter.SetFrameSequence(TAB_STATS);
		mReg.game.panelCharacterStats.SetActive(true);
		mReg.game.panelCharacterStats.Show(mReg, charPanelCalledFor, ringVector, callInputHandler);
	}
	protected void SwitchToInv() {
		if (mReg.game.panelCharacterInv.gameObject.activeInHierarchy) return;
		gameObject.SetActive(false);
		tabCharacter.SetFrameSequence(TAB_INV);
		mReg.game.panelCharacterInv.SetActive(true);
		mReg.game.panelCharacterInv.Show(mReg, charPanelCalledFor, ringVector, callInputHandler);
	}
	/// <summary>
	/// A portrait tap toggles the statistics page: while it is open, the tap returns to inventory
	/// or stats according to flagWasInvActiveBefore, recorded when it was opened.
	/// </summary>
	protected void SwitchToStatistics() {
		if (mReg.game.panelCharacterStatistics.gameObject.activeInHierarchy) {
			if (mReg.game.panelCharacterStatistics.flagWasInvActiveBefore) {
				SwitchToInv();
			} else {
				SwitchToStats();
			}
			return;
		} else {
			// This check runs before this page is hidden, so a portrait tap on the inventory page
			// sets the flag, and the next portrait tap leads back to the inventory page.
			if (mReg.game.panelCharacterInv.gameObject.activeInHierarchy) {
				mReg.game.panelCharacterStatistics.flagWasInvActiveBefore = true;
			} else {
				mReg.game.panelCharacterStatistics.flagWasInvActiveBefore = false;
			}
		}
		gameObject.SetActive(false);
		tabCharacter.SetFrameSequence(TAB_NONE);
		mReg.game.panelCharacterStatistics.SetActive(true);
		mReg.game.panelCharacterStatistics.Show(mReg, charPanelCalledFor, ringVector, callInputHandler);
	}

	/// <summary>
	/// Sets whether this panel is active or not
	/// </summary>
	public void SetActive(bool flag) {
		gameObject.SetActive(flag);
	}

	public Char GetLastVisitedChar() {
		return charPanelCalledFor;
	}
	public Char GetFirstVisitedChar() {
		return charPanelInitiallyCalledFor;
	}

	/// <summary>
	/// Override normal update cycle
	/// </summary>
	void Update() {
		// When the keyboard finishes without cancel, the name is cut to 12 characters (a
		// 15-character entry keeps its first 12), the panel is refreshed and the HUD is forced to
		// update.
		if (flagKeyboardInputActive) {
			if (touchScreenKeyboard.done || touchScreenKeyboard.wasCanceled) {
				flagKeyboardInputActive = false;
				if (!touchScreenKeyboard.wasCanceled) {
					if (touchScreenKeyboard.text.Length > 12) {
						charPanelCalledFor.SetDisplayName(touchScreenKeyboard.text.Substring(0, 12));
					} else {
						charPanelCalledFor.SetDisplayName(touchScreenKeyboard.text);
					}
					InitEntries(charPanelCalledFor);
					mReg.game.panelHud.EnforceUpdate();
				}
			}
			// do not check for hit tests inside here
			return;
		}
		if (!mReg.game.isCharPanelInputActive) return;
		// Press feedback only; selection happens on release below.
		if (!flagBtnActive && mouseController.IsMouseClickActive() && arrowLeft.HitTest(Input.mousePosition)) {
			arrowLeft.SetFrameSequence(FRAME_SEQ_LEFT_ACTIVE);
			flagBtnActive = true;
		}
		if (!flagBtnActive && mouseController.IsMouseClickActive() && arrowRight.HitTest(Input.mousePosition)) {
			arrowRight.SetFrameSequence(FRAME_SEQ_RIGHT_ACTIVE);
			flagBtnActive = true;
		}
		if (flagBtnActive && !mouseController.IsMouseClickActive()) {
			flagBtnActive = false;
			arrowLeft.SetFrameSequence(FRAME_SEQ_LEFT_INACTIVE);
			arrowRight.SetFrameSequence(FRAME_SEQ_RIGHT_INACTIVE);
		}
		// Release checks run in order: tab, right arrow, left arrow, portrait, close, rename zone.
		// The first five return, so OnClicked gets releases that hit none of them, including
		// rename taps.
		if (mouseController.IsButtonReleased()) {
			if (tabCharacter.HitTest(Input.mousePosition)) {
				if (Input.mousePosition.y <= TAB_SWITCH_BORDER_Y * mReg.scaleY) {
					SwitchToInv();
				} else {
					SwitchToStats();
				}
				return;
			} else if (arrowRight.HitTest(Input.mousePosition)) {
				// After stepping the ring, InitCallbackFromParent lets the subclass refresh its
				// content for the new character.
				charPanelCalledFor = (Char)ringVector.NextElement();
				InitEntries(charPanelCalledFor);
				InitCallbackFromParent(charPanelCalledFor);
				return;
			} else if (arrowLeft.HitTest(Input.mousePosition)) {
				charPanelCalledFor = (Char)ringVector.PrevElement();
				InitEntries(charPanelCalledFor);
				InitCallbackFromParent(charPanelCalledFor);
				return;
			} else if (spritePortrait.HitTest(Input.mousePosition)) {
				SwitchToStatistics();
				return;
			} else if (btnClose.HitTest(Input.mousePosition)) {
				// SuspendSave is called only for pool characters, before the HUD input is reset
				// and -1 is returned.
				if (charPanelCalledFor.IsInPool()) {
					mReg.game.SuspendSave();
				}
				mReg.game.panelHud.ResetInput();
				ReturnResult(-1);
				return;
			} else if (bgInputZoneRename.HitTest(Input.mousePosition)) {
				// Only an ally that is a pool character may be renamed, and only in a camp
				// scenario. The keyboard opens with its first name, and the flag stays false if
				// Open returns null.
				if (!charPanelCalledFor.IsAlly() || !charPanelCalledFor.IsPoolCharacter()) {
					mReg.game.ShowMessageBox(string.Empty, "You can only rename your own units.");
				} else if (charPanelCalledFor.IsAlly() && mReg.cmps.IsCampScenario(mReg.sm.GetScenId())) {
					touchScreenKeyboard = TouchScreenKeyboard.Open(charPanelCalledFor.GetFirstName());
					if (touchScreenKeyboard != null) {
						flagKeyboardInputActive = true;
					}
				} else {
					mReg.game.ShowMessageBox(string.Empty, "You can rename your units after the battle is over.");
				}
			}
			OnClicked(Input.mousePosition);
		}
	}

	protected abstract void OnClicked(Vector3 mousePosition);
	protected abstract void InitCallbackFromParent(Char chr);

	/// <summary>
	/// The callback is called without a null check, so Show must receive one.
	/// </summary>
	private void ReturnResult(int result) {
		gameObject.SetActive(false);
		callInputHandler(result);
	}
}
