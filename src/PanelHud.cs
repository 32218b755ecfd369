/*
 * Builds and drives the battlefield HUD: tiled backgrounds, ally/enemy/turn counters, menu
 * buttons, zoom buttons, a two-row stat panel for the character under the cursor and an info panel
 * for empty tiles. Init must run first, because it stores the registry and creates or initialises
 * every sprite and font that Update and FixedUpdate use. Update reacts to button presses and
 * releases. FixedUpdate handles zooming while a button is held, refreshes the counters, and swaps
 * between the character tab and the non-character tab when the cursor moves. Each shown value is
 * mirrored in a cached field, so text and colour are rewritten only when the value changes.
 */
using System;
using UnityEngine;

public class PanelHud : MonoBehaviour {
	
	/// <summary>
	/// Scale passed to CreateScreenFont for every stat, info and SPM font created in Init.
	/// </summary>
	private const float SCALE_STAT = 0.85f;
	
	/// <summary>
	/// Container objects for grouped display items. They are toggled with SetActive, so all their
	/// children show or hide together; tabReplacable holds the menu and zoom buttons that
	/// HideReplacables hides.
	/// </summary>
	public GameObject tabChar;
	public GameObject tabNonChar;
	public GameObject tabReplacable;
	
	public FontBasic fontGridPosition;
	public FontBasic fontSPMText;
	public FontBasic fontSPMText2;
	
	private FontBasic fontInfoLine1;
	private FontBasic fontInfoLine2;
	
	private FontBasic fontName;
	private FontBasic fontLvl;
	private FontBasic fontRet;
	private	FontBasic fontHP;
	private FontBasic fontSP;
	private FontBasic fontAtk;
	private FontBasic fontPow;
	private FontBasic fontDPhy;
	private FontBasic fontDMag;
	private FontBasic fontDBow;
	private FontBasic fontMov;
	private FontBasic fontCrit;
	
	public ScreenSprite spriteFlags;
	public FontBasic fontAllies;
	public FontBasic fontEnemies;
	public FontBasic fontEnemiesSpawn;
	public FontBasic fontTurn;
	
	private ScreenSprite backgroundVer;
	private ScreenSprite backgroundHor;
	private ScreenSprite backgroundHorUpper;
	private ScreenSprite delimiterLine;
	private ScreenSprite backgroundCorner;
	
	private Button btnMainMenu;
	private Button btnMission;
	private Button btnRetreat;
	private Button btnEndTurn;
	private Button btnCancelNextAlly;
	
	private ScreenSprite btnDefaultDistance;
	private ScreenSprite btnMagnify;
	private ScreenSprite btnMinify;
	/// <summary>
	/// Single-frame sequences given to SetFrameSequence: the ACTIVE frame while a zoom button is
	/// pressed, the INACTIVE frame after release. Magnify and minify share one sheet and split
	/// frames 0 to 3 between them.
	/// </summary>
	private int[] FRAME_SEQ_MAGNIFY_ACTIVE = {1};
	private int[] FRAME_SEQ_MAGNIFY_INACTIVE = {3};
	private int[] FRAME_SEQ_MINIFY_ACTIVE = {0};
	private int[] FRAME_SEQ_MINIFY_INACTIVE = {2};
	private int[] FRAME_SEQ_DEFAULT_DISTANCE_ACTIVE = {0};
	private int[] FRAME_SEQ_DEFAULT_DISTANCE_INACTIVE = {1};
	
	private SystemRegistry mReg;
	
	private TileGridCamera tileGridCamera;
	
	/// <summary>
	/// FixedUpdate refreshes the panel only when the cursor position differs from this value, so a
	/// cursor resting at (0,0) leaves the panel unchanged.
	/// </summary>
	private Coord cachedCursorPos = new Coord(0, 0);
	private String cachedName = String.Empty;
	/// <summary>
	/// The -1 values differ from any stat at the first comparison, so every field is drawn on first
	/// use and after ResetCharCache.
	/// </summary>
	private int cachedLvl = -1;
	private int cachedHP = -1;
	private int cachedHPMax = -1;
	private int cachedSP = -1;
	private int cachedSPMax = -1;
	private int cachedExp = -1;
	private int cachedRet = -1;
	private int cachedAtk = -1;
	private int cachedAtkType = -1;
	private int cachedPow = -1;
	private int cachedMov = -1;
	private int cachedCrit = -1;
	private int cachedDPhy = - 1;
	private int cachedDMag = - 1;
	private int cachedDBow = - 1;
	
	private int cachedAlliesActive = -1;
	private int cachedAlliesMax = -1;
	private int cachedEnemiesActive = -1;
	private int cachedEnemiesMax = -1;
	private int cachedEnemiesSpawn = -1;
	private int cachedTurn = -1;
	
	private int cachedChests = -1;
	private int cachedSilver = -1;
	
	/// <summary>
	/// Reset is called on it whenever the HUD or the replaceable buttons are shown or hidden.
	/// </summary>
	protected MouseController mouseController = new MouseController();
	
	private int buttonMode;
	private bool flagReplacablesHidden;
	
	/// <summary>
	/// Set when a zoom or default-distance button is pressed, so that only one of them takes the
	/// pressed look per click; cleared once the click ends.
	/// </summary>
	private bool flagBtnActive = false;
	/// <summary>
	/// Camera z saved for the default-distance toggle; 0 means nothing has been saved yet.
	/// </summary>
	public float previousDistance = 0.0f;
	/// <summary>
	/// Zoom step passed to Magnify/Minify. It grows each fixed step while a zoom button is held and
	/// drops back to the camera's minimum when the button is not held.
	/// </summary>
	private float zoomSpeedZ = 0.0f;	
	
	/// <summary>
	/// X positions of the six stat columns and Y positions of the upper and lower stat rows, passed
	/// to SetPosition.
	/// </summary>
	private float COL_1 = 0.008f;
	private float COL_2 = 0.175f;
	private float COL_3 = 0.325f;
	private float COL_4 = 0.485f;
	private float COL_5 = 0.63f;
	private float COL_6 = 0.77f;
	private float ROW_1 = 0.9255f;
	private float ROW_2 = 0.961f;
	
	/// <summary>
	/// ROW_FLAG_ALLY is also reused in SetSPMInfo as an offset added to fontSPMText's Y.
	/// </summary>
	private float ROW_FLAG_ALLY = 0.01f;
	private float ROW_FLAG_ENEMY = 0.085f;
	
	/// <summary>
	/// Colour applied to the lower-row fonts (level, MP) and to both info lines.
	/// </summary>
	private int colorLowerLine = GameConfiguration.COLOR_HUD;
	
	/// <summary>
	/// Creates every HUD element and positions it. The inspector-assigned fonts are initialised in
	/// place, while fontSPMText and fontSPMText2 are replaced by factory-created fonts.
	/// </summary>
	public void Init(SystemRegistry reg) {
		mReg = reg;
		
		tileGridCamera = mReg.camera;
		
		// Background sprites are parented to this object, so SetActive on the HUD hides them as
		// well.
		backgroundVer = mReg.factory.CreateScreenSpriteTiled(mReg, mReg.game.orthoCamera.camera, "bg_tile_opaque.png", 1, 4);
		backgroundVer.SetPosition(0.8644f, -0.0011f, 0f);
		backgroundVer.transform.parent = this.gameObject.transform;
		backgroundVer.name = "Bg Vert";
		
		backgroundHor = mReg.factory.CreateScreenSpriteTiled(mReg, mReg.game.orthoCamera.camera, "bg_tile_opaque.png", 7, 0);
		backgroundHor.transform.parent = this.gameObject.transform;
		backgroundHor.SetPosition(-0.005f, 0.924f, 0f);
		backgroundHor.name = "Bg Hor";
		
		backgroundHorUpper = mReg.factory.CreateScreenSpriteTiled(mReg, mReg.game.orthoCamera.camera, "bg_tile_opaque.png", 7, 0);
		backgroundHorUpper.transform.parent = this.gameObject.transform;
		backgroundHorUpper.SetPosition(-0.005f, -0.158f, 0f);
		backgroundHorUpper.name = "Bg Hor";		

		// Top row for the flags sprite and the ally, enemy and spawn counters.
		float row = 0.0f;
	
		spriteFlags.Init(mReg, mReg.game.orthoCamera);
		// spriteFlags is positioned first because the three counter fonts take their X from
		// spriteFlags.GetX().
		spriteFlags.SetPosition(spriteFlags.GetCenterX() - 0.13f, row, -1.5f);
		
		fontAllies.Init(reg, mReg.game.orthoCamera);
		fontAllies.SetPosition(spriteFlags.GetX() + 0.040f, row + 0.0025f, -1f);
		
		fontEnemies.Init(reg, mReg.game.orthoCamera);
		fontEnemies.SetPosition(spriteFlags.GetX() + 0.176f, row + 0.0025f, -1f);
		
		fontEnemiesSpawn.Init(reg, mReg.game.orthoCamera);
		fontEnemiesSpawn.SetPosition(spriteFlags.GetX() + 0.260f, row + 0.0020f, -1f);
		
		// fontTurn gets no position here; UpdateInfoLine1 places it the first time the turn number
		// changes.
		fontTurn.Init(reg, mReg.game.orthoCamera);
		
		// xm is the button column, ym the first slot and yd the spacing. For example, End Turn in
		// slot 3 sits at y = 0.03 + 3 × 0.1375 = 0.4425; slot 5 holds minify, with magnify 0.067
		// to its right.
		float xm = 0.865f;
		float ym = 0.03f;
		float yd = 0.1375f;
		
		btnMainMenu = mReg.factory.CreateButton(mReg, false);
		// Parented to tabReplacable so that HideReplacables hides it. btnCancelNextAlly is
		// parented to the HUD itself instead and stays visible.
		btnMainMenu.transform.parent = tabReplacable.transform;
		btnMainMenu.SetStateBlackAndWhite();
		btnMainMenu.SetText("Main Menu");
		btnMainMenu.SetPosition(xm, ym + 0.0f*yd, -1f);

		btnMission = mReg.factory.CreateButton(mReg, false);
		btnMission.transform.parent = tabReplacable.transform;
		btnMission.SetStateBlackAndWhite();
		btnMission.SetText("Mission");
		btnMission.SetPosition(xm, ym + 1.0f*yd, -1f);

		btnRetreat = mReg.factory.CreateButton(mReg, false);
		btnRetreat.transform.parent = tabReplacable.transform;
		btnRetreat.SetStateBlackAndWhite();
		btnRetreat.SetText("Retreat");
		btnRetreat.SetPosition(xm, ym + 2.0f*yd, -1f);

		btnEndTurn = mReg.factory.CreateButton(mReg, false);
		btnEndTurn.transform.parent = tabReplacable.transform;
		btnEndTurn.SetStateBlackAndWhite();
		btnEndTurn.SetText("End Turn");
		btnEndTurn.SetPosition(xm, ym + 3.0f*yd, -1f);
		
		btnCancelNextAlly = mReg.factory.CreateButton(mReg, false);
		btnCancelNextAlly.transform.parent = this.transform;
		btnCancelNextAlly.SetGreenButton();
		btnCancelNextAlly.SetText("Next Ally");
		btnCancelNextAlly.SetPosition(0.8665f, 0.866f, -0.9f);

		fontGridPosition.Init(mReg, mReg.game.orthoCamera);
		fontGridPosition.SetPosition(0.005f, 0.0048f, -0.1f);

		// Overwrites any font assigned to this public field in the inspector with a newly created
		// one.
		fontSPMText = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		fontSPMText.transform.parent = this.gameObject.transform;
		fontSPMText.Init(reg, mReg.game.orthoCamera);
		
		fontSPMText2 = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		fontSPMText2.transform.parent = this.gameObject.transform;
		fontSPMText2.SetColorMaterial(GameConfiguration.COLOR_GREEN); //hack because colors below are overwritten
		fontSPMText2.Init(reg, mReg.game.orthoCamera);

		btnDefaultDistance = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 2, 1, "btnDefaultDistance.png");
		// The default-distance sheet uses frames 0 and 1; the magnify/minify sheet below uses
		// frames 0 to 3.
		btnDefaultDistance.Init(mReg, mReg.game.orthoCamera, 1, 2);
		btnDefaultDistance.transform.parent = tabReplacable.transform;
		btnDefaultDistance.SetFrameSequence(FRAME_SEQ_DEFAULT_DISTANCE_INACTIVE);
		btnDefaultDistance.SetPosition(xm, ym + 4.0f * yd, -1f);

		btnMinify = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 2, 1, "btnMagnifyMinify.png");
		btnMinify.Init(mReg, mReg.game.orthoCamera, 2, 2);
		btnMinify.transform.parent = tabReplacable.transform;
		btnMinify.SetFrameSequence(FRAME_SEQ_MINIFY_INACTIVE);
		btnMinify.SetPosition(xm, ym + 5.0f * yd, -1f);

		btnMagnify = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 2, 1, "btnMagnifyMinify.png");
		btnMagnify.Init(mReg, mReg.game.orthoCamera, 2, 2);
		btnMagnify.transform.parent = tabReplacable.transform;
		btnMagnify.SetFrameSequence(FRAME_SEQ_MAGNIFY_INACTIVE);
		btnMagnify.SetPosition(xm + 0.067f, ym + 5.0f * yd, -1f);
		
		
		//Chars info		
		fontName = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		// The stat fonts are children of tabChar, so FixedUpdate and SetSPMInfo can show or hide
		// the whole panel with one SetActive call.
		fontName.transform.parent = tabChar.transform;
		fontName.SetColorMaterial(GameConfiguration.COLOR_TEXT); //hack because colors below are overwritten
		fontName.Init(reg, mReg.game.orthoCamera);
		fontName.SetPosition(COL_1, ROW_1, -1f);

		fontLvl = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		fontLvl.transform.parent = tabChar.transform;
		fontLvl.Init(reg, mReg.game.orthoCamera);
		fontLvl.SetPosition(COL_1, ROW_2, -1f);
		fontLvl.SetColorMaterial(colorLowerLine);

		fontHP = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		fontHP.transform.parent = tabChar.transform;
		fontHP.Init(reg, mReg.game.orthoCamera);
		fontHP.SetPosition(COL_2, ROW_1, -1f);
		
		fontSP = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		fontSP.transform.parent = tabChar.transform;
		fontSP.Init(reg, mReg.game.orthoCamera);
		fontSP.SetPosition(COL_2, ROW_2, -1f);
		fontSP.SetColorMaterial(colorLowerLine);

		fontAtk = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		fontAtk.transform.parent = tabChar.transform;
		fontAtk.Init(reg, mReg.game.orthoCamera);
		fontAtk.SetPosition(COL_3, ROW_1, -1f);
		
		fontDPhy = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		fontDPhy.transform.parent = tabChar.transform;
		fontDPhy.Init(reg, mReg.game.orthoCamera);
		fontDPhy.SetPosition(COL_3, ROW_2, -1f);

		fontPow = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		fontPow.transform.parent = tabChar.transform;
		fontPow.Init(reg, mReg.game.orthoCamera);
		fontPow.SetPosition(COL_4, ROW_1, -1f);
		
		fontDMag = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		fontDMag.transform.parent = tabChar.transform;
		fontDMag.Init(reg, mReg.game.orthoCamera);
		fontDMag.SetPosition(COL_4, ROW_2, -1f);
		
		fontRet = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		fontRet.transform.parent = tabChar.transform;
		fontRet.Init(reg, mReg.game.orthoCamera);
		fontRet.SetPosition(COL_5, ROW_1, -1f);
		
		fontDBow = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		fontDBow.transform.parent = tabChar.transform;
		fontDBow.Init(reg, mReg.game.orthoCamera);
		fontDBow.SetPosition(COL_5, ROW_2, -1f);

		fontCrit = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		fontCrit.transform.parent = tabChar.transform;
		fontCrit.Init(reg, mReg.game.orthoCamera);
		fontCrit.SetPosition(COL_6, ROW_1, -1f);

		fontMov = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		fontMov.transform.parent = tabChar.transform;
		fontMov.Init(reg, mReg.game.orthoCamera);
		fontMov.SetPosition(COL_6, ROW_2, -1f);
		
		fontInfoLine1 = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		// The info lines live under tabNonChar and are shown when no character is found for the
		// cursor tile.
		fontInfoLine1.transform.parent = tabNonChar.transform;
		fontInfoLine1.Init(reg, mReg.game.orthoCamera);
		fontInfoLine1.SetColorMaterial(colorLowerLine);
		fontInfoLine1.SetPosition(0.0f, ROW_1, -1f);
		
		fontInfoLine2 = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, SCALE_STAT);
		fontInfoLine2.transform.parent = tabNonChar.transform;
		fontInfoLine2.Init(reg, mReg.game.orthoCamera);
		fontInfoLine2.SetColorMaterial(colorLowerLine);
		fontInfoLine2.SetPosition(0.0f, ROW_2, -1f);
		
		fontSPMText.Init(reg, mReg.game.orthoCamera);
		fontSPMText2.Init(reg, mReg.game.orthoCamera);
		
		
	}
	
	/// <summary>
	/// On press it only changes the look of the zoom buttons and records the camera distance; the
	/// zooming itself happens in FixedUpdate. On release it fires button actions.
	/// </summary>
	private void Update() {
		
		if(mReg.game.isHudInputActive) {			
			
				// Each later check also requires !flagBtnActive, so only the first button hit in
				// this order takes the pressed state.
				if(!flagBtnActive) {
					
					if(mouseController.IsMouseClickActive()) {
					
						//Magnify button
						if (btnMagnify.HitTest(Input.mousePosition)) {
							btnMagnify.SetFrameSequence(FRAME_SEQ_MAGNIFY_ACTIVE);
							flagBtnActive = true;
							
							// Saves the distance before zooming so that the default-distance
							// button can return to it.
							previousDistance = mReg.camera.transform.position.z;

						}			

						//Minify button
						if (btnMinify.HitTest(Input.mousePosition) && !flagBtnActive) {
							btnMinify.SetFrameSequence(FRAME_SEQ_MINIFY_ACTIVE);
							flagBtnActive = true;
						
							previousDistance = mReg.camera.transform.position.z;
						}			
						
						//Default distance button
						if (btnDefaultDistance.HitTest(Input.mousePosition) && !flagBtnActive) {
							btnDefaultDistance.SetFrameSequence(FRAME_SEQ_DEFAULT_DISTANCE_ACTIVE);
							flagBtnActive = true;
						}
					}
				
			}
				
			
			// Once the click is no longer active, all three buttons revert to their inactive
			// frames.
			if (flagBtnActive && !mouseController.IsMouseClickActive() ) {
				flagBtnActive = false;
				
				btnMagnify.SetFrameSequence(FRAME_SEQ_MAGNIFY_INACTIVE);
				btnMinify.SetFrameSequence(FRAME_SEQ_MINIFY_INACTIVE);
				btnDefaultDistance.SetFrameSequence(FRAME_SEQ_DEFAULT_DISTANCE_INACTIVE);
				
			}
			
			// Actions fire on release, with HitTest using the mouse position at release time.
			if(mouseController.IsButtonReleased()) {
			
				//Next Ally button
				if (btnCancelNextAlly.HitTest(Input.mousePosition)) {
					mReg.game.RightButtonPressed();
				}
				
				//Default distance button
				if (btnDefaultDistance.HitTest(Input.mousePosition)) {
					
					if(previousDistance == 0.0f) {
						previousDistance = mReg.camera.transform.position.z;
					}
					
					float tempDistance = mReg.camera.transform.position.z;
					
					tileGridCamera.ZoomToDistance(previousDistance);
					
					previousDistance = tempDistance;
				}		
				
				//Do not launch actions if any window panel is in action
				if(mReg.action.GetUIState() == ManagerAction.UI_STATE_START) {
					if(!flagReplacablesHidden) {				
						if(mReg.game.IsUserTurn() && !mReg.action.bCriticalUserInput && !mReg.game.isBusy) {
						
							//End turn button
							if (btnEndTurn.HitTest(Input.mousePosition)) {
								mReg.game.MenuActionEndTurn();
								// Each return ends Update, so a single release triggers at most
								// one menu action.
								return;
							}			

							//Mission button
							if (btnMission.HitTest(Input.mousePosition)) {
								// The battlefield is switched off before the scenario description
								// is shown; the callback passed in handles the way back.
								mReg.game.SwitchOffBattlefield();
								
								mReg.sm.DisplayScenarioDescription(false, mReg.game.CallbackScenarioDescriptionFromBattlfefield);
								return;
							}			
							
							//Retreat button
							if (btnRetreat.HitTest(Input.mousePosition)) {
								mReg.game.MenuActionRetreat();
								return;
							}		

							//Main menu button
							if (btnMainMenu.HitTest(Input.mousePosition)) {
								mReg.fader.FadeIn();
								mReg.game.MenuActionExit();
								return;
							}		
						}
					}				
				}

			}
		}		

	}
	
	/// <summary>
	/// Handles hold-to-zoom at a fixed rate, refreshes the counters, and redraws the stat or info
	/// panel when the cursor moves.
	/// </summary>
	private void FixedUpdate() {
		
		if(mReg.game.isHudInputActive) {

			// Zooming requires the action panel to be inactive and the left button held. Otherwise
			// the speed is reset to the minimum, so each new hold starts slowly.
			if(!mReg.game.actionPanel.IsActive() && Input.GetMouseButton(0)) {
				
					if(!mouseController.IsDragActive() && mouseController.IsMouseClickActive()) {
						
						if (btnMagnify.HitTest(Input.mousePosition)) {
							
							tileGridCamera.Magnify(zoomSpeedZ);
							
							// The speed grows while it is at or below the maximum, so it can pass
							// the maximum by one step. Example: min 0.1, step 0.3, max 1.0 gives
							// 0.1, 0.4, 0.7, 1.0, 1.3, and it stays at 1.3.
							if(zoomSpeedZ <= tileGridCamera.zoomSpeedMax) {
								zoomSpeedZ += tileGridCamera.zoomSpeedAcceleration;
							}
						}

						if (btnMinify.HitTest(Input.mousePosition)) {
							
							tileGridCamera.Minify(zoomSpeedZ);
							
							if(zoomSpeedZ <= tileGridCamera.zoomSpeedMax) {
								zoomSpeedZ += tileGridCamera.zoomSpeedAcceleration;
							}
						}
					}
					
			} else {
				zoomSpeedZ = tileGridCamera.zoomSpeedMin;
			}
		
			// These run every fixed step, but they rewrite text only when their cached values
			// differ.
			UpdateAlliesEnemies();
			UpdateInfoLine1();
		
		// The panel is redrawn only when the cursor exists and has moved since the last redraw.
		if(mReg.cursor != null && !cachedCursorPos.Equals(mReg.cursor.GetXY())) {
			cachedCursorPos.Set(mReg.cursor.GetX(), mReg.cursor.GetY());
			fontGridPosition.SetText(("(" + mReg.cursor.GetX() + "," + mReg.cursor.GetY() + ")"));
			
			Char chr = mReg.charList.Get(cachedCursorPos.GetX(), cachedCursorPos.GetY());
			
			// When no character stands on the tile and the UI has left the start state, the acting
			// character is shown instead.
			if(chr == null && mReg.action.GetUIState() != ManagerAction.UI_STATE_START) {
				chr = mReg.ce.GetActionChar();
			}
			
			// Exactly one of tabChar and tabNonChar is shown, and the SPM lines are hidden in both
			// branches.
			if(chr != null) {
				UpdateChar(chr);
				tabChar.SetActive(true);
				tabNonChar.SetActive(false);
				fontSPMText.SetActive(false);
				fontSPMText2.SetActive(false);

			} else {
				tabChar.SetActive(false);
				tabNonChar.SetActive(true);
				fontSPMText.SetActive(false);
				fontSPMText2.SetActive(false);
				UpdateInfoLine2();

			}
		}
		}				
	}
	
	/// <summary>
	/// Clears the cursor and chest caches, so the next FixedUpdate redraws the info line and,
	/// unless the cursor is at (0,0), the panel.
	/// </summary>
	public void EnforceUpdate() {
		cachedCursorPos.Set(0, 0);
		cachedChests = -1;
	}
	
	/// <summary>
	/// Compares each stat with its cache and rewrites only the text, and where relevant the buff
	/// colour, of the stats that changed.
	/// </summary>
	public void UpdateChar(Char chr) {
		
		if(chr == null) {
			return;
		}

		// A new name clears every stat cache, so all fields, including their buff colours, are
		// redrawn for the new character even where a value equals the previous one.
		if(!cachedName.Equals(chr.GetDisplayName())) {
			cachedName = chr.GetDisplayName();
			fontName.SetText(cachedName);
			
			ResetCharCache();
		}

		if(cachedLvl != chr.GetLvl() || cachedExp != chr.GetExp()) {
			cachedLvl = chr.GetLvl();
			cachedExp = chr.GetExp();
			
			// At or above the campaign's level cap, XP is hidden. Example with cap 10: level 10
			// gives "Lvl 10 max"; level 7 with 45 XP gives "Lvl 7  XP 45%".
			if (chr.GetLvl() >= mReg.game.Cmp().maxLvlUnits) {
				fontLvl.SetText("Lvl " + cachedLvl + " max");
			} else {
				fontLvl.SetText("Lvl " + cachedLvl + "  XP " + cachedExp + "%");
			}
		}
		
		if(cachedRet != chr.GetRetaliate()) {
			cachedRet = chr.GetRetaliate();
			fontRet.SetText("Ret " + cachedRet + "%");
			fontRet.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.RETALIATE));
		}

		if(cachedHP != chr.GetHP() || cachedHPMax != chr.GetHPMax()) {
			cachedHP = chr.GetHP();
			cachedHPMax = chr.GetHPMax();
			fontHP.SetText("HP " + cachedHP + "/" + cachedHPMax);
		}
		
		if(cachedSP != chr.GetMP() || cachedSPMax != chr.GetMPMax()) {
			cachedSP = chr.GetMP();
			cachedSPMax = chr.GetMPMax();
			fontSP.SetText("MP " + cachedSP + "/" + cachedSPMax);
		}
		
		// Both the value and the type are watched because the text also shows the attack type.
		if(cachedAtkType != chr.GetAtkType() || cachedAtk != chr.GetAtk()) {
			cachedAtkType = chr.GetAtkType();
			cachedAtk = chr.GetAtk();
			fontAtk.SetText("Atk " + cachedAtk + " " + chr.GetAtkTypeText());
			fontAtk.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.ATK));
		}
		
		if(cachedPow != chr.GetPow()) {
			cachedPow = chr.GetPow();
			fontPow.SetText("Pow " + cachedPow);
			fontPow.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.POW));
		}
		
		if(cachedMov != chr.GetMovRange()) {
			cachedMov = chr.GetMovRange();
			fontMov.SetText("Mov " + cachedMov);
			fontMov.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.MOV_RG));
		}

		if(cachedCrit != chr.GetCritChance()) {
			cachedCrit = chr.GetCritChance();
			fontCrit.SetText("Crit " + cachedCrit + "%");
			fontCrit.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.CRIT));
		}
		
		if(cachedDPhy != chr.GetDefPhy()) {
			cachedDPhy = chr.GetDefPhy();
			fontDPhy.SetText("D-Phy " + cachedDPhy + "%");
			fontDPhy.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.DPHY));
		}

		if(cachedDMag != chr.GetDefMag()) {
			cachedDMag = chr.GetDefMag();
			fontDMag.SetText("D-Mag " + cachedDMag + "%");
			fontDMag.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.DMAG));
		}

		if(cachedDBow != chr.GetDefBow()) {
			cachedDBow = chr.GetDefBow();
			fontDBow.SetText("D-Bow " + cachedDBow + "%");
			fontDBow.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.DBOW));
		}
		
	}
	
	/// <summary>
	/// cachedName is left alone because UpdateChar sets it just before calling this.
	/// </summary>
	private void ResetCharCache() {
		cachedLvl = -1;
		cachedHP = -1;
		cachedHPMax = -1;
		cachedSP = -1;
		cachedSPMax = -1;
		cachedExp = -1;
		cachedRet = -1;
		cachedAtk = -1;
		cachedAtkType = -1;
		cachedPow = -1;
		cachedMov = -1;
		cachedCrit = -1;
		cachedDPhy = - 1;
		cachedDMag = - 1;
		cachedDBow = - 1;
	}

	/// <summary>
	/// Reads the current counts from the character list and pools and rewrites each counter only
	/// when its pair of values changes.
	/// </summary>
	public void UpdateAlliesEnemies() {
		
		int _cachedAlliesActive = mReg.charList.GetNoOfAllies();
		int _cachedAlliesMax = mReg.allyPool.GetMaxActiveFactionMembers();
		int _cachedEnemiesActive = mReg.charList.GetNoOfEnemies();
		int _cachedEnemiesMax = mReg.enemyPool.GetMaxActiveFactionMembers();
		int _cachedEnemiesSpawn = mReg.enemyPool.GetSpawnProbability();
		
		if(cachedAlliesActive != _cachedAlliesActive || cachedAlliesMax != _cachedAlliesMax) {
			cachedAlliesActive = _cachedAlliesActive;
			cachedAlliesMax = _cachedAlliesMax;
			fontAllies.SetText(_cachedAlliesActive + "/" + _cachedAlliesMax);
		}
		
		if(cachedEnemiesActive != _cachedEnemiesActive || cachedEnemiesMax != _cachedEnemiesMax) {
			cachedEnemiesActive = _cachedEnemiesActive;
			cachedEnemiesMax = _cachedEnemiesMax;
			fontEnemies.SetText(_cachedEnemiesActive + "/" + _cachedEnemiesMax);
		}

		if(cachedEnemiesSpawn != _cachedEnemiesSpawn) {
			cachedEnemiesSpawn = _cachedEnemiesSpawn;
			// Shows the complement of the spawn probability; for example, 30 gives "Injured 70%".
			fontEnemiesSpawn.SetText("Injured " + (100 - _cachedEnemiesSpawn) + "%");
		}
		
	}
	
	/// <summary>
	/// Refreshes the turn counter and the silver/chests line, each only when its watched values
	/// change.
	/// </summary>
	public void UpdateInfoLine1() {
		
		if(cachedTurn != mReg.sm.GetTurnNo()) {
			cachedTurn = mReg.sm.GetTurnNo();
			fontTurn.SetText("Turn " + cachedTurn);
			fontTurn.SetPosition(0.79f, 0.003f, -1f);
		}
		
		if(cachedSilver != Char.GetSilver() || cachedChests != mReg.objList.GetTreasureCount()) {
			
			cachedSilver = Char.GetSilver();
			cachedChests = mReg.objList.GetTreasureCount();
			
			// The total is the collected count plus the treasures still on the map. For example, 2
			// collected and 3 remaining give "Chests: 2/5". A redraw is triggered by a change in
			// silver or in the remaining count.
			fontInfoLine1.SetText("Silver: " + cachedSilver + "      Chests: " + mReg.sm.collectedChests.Count + "/" + (mReg.sm.collectedChests.Count + cachedChests));
			// The position is recomputed after SetText each time the text changes.
			fontInfoLine1.SetPosition(fontInfoLine1.GetCenterXBattelfield(), ROW_1, -1f);
		}
		

	}
	
	/// <summary>
	/// Called only when the cursor moves onto a tile without a character. It shows the number of
	/// ready allies when an ally outpost exists, and an empty line otherwise.
	/// </summary>
	public void UpdateInfoLine2() {
		
		if(mReg.objList.ContainsType(ObjType.OUTPOST_ALLY)) {
			fontInfoLine2.SetText(mReg.allyPool.GetNoOfReadyForBattleChars() + " Allies standing ready in outpost");
			fontInfoLine2.SetPosition(fontInfoLine2.GetCenterXBattelfield(), ROW_2, -1f);
		} else {
			fontInfoLine2.SetText(String.Empty);
		}
		
	}
	
	/// <summary>
	/// Looks up the buff on this attribute by the character's first name. A positive buff gives
	/// green and a negative one red. Unbuffed defences and move range are blue, a healer's unbuffed
	/// attack is green, and everything else is white.
	/// </summary>
	private int GetColorBasedOnBuff(Char chr, byte attrib) {
		
		int bufAmount = mReg.buffList.GetBuffAmount(chr.GetFirstName(), attrib);
		
		if(bufAmount > 0) {
			return GameConfiguration.COLOR_GREEN;
		} else if(bufAmount < 0) {
			return GameConfiguration.COLOR_RED;		
		} else {
			if(attrib == Attributes.DPHY || attrib == Attributes.DBOW || attrib == Attributes.DMAG || attrib == Attributes.MOV_RG) {
				return GameConfiguration.COLOR_BLUE;
			}
			if(attrib == Attributes.ATK && chr.GetAtkType() == ConstantsInteraction.ATK_TYPE_HEAL) {
				return GameConfiguration.COLOR_GREEN;
			}
		}
		
		return GameConfiguration.COLOR_WHITE;
	}
	
	
	
	/// <summary>
	/// With an acting character that has an SPM in use, both tabs are hidden and its two
	/// description lines are shown centred. Otherwise the character tab is shown and the SPM lines
	/// are hidden.
	/// </summary>
	public void SetSPMInfo() {
		
		if(mReg.ce.GetActionChar() != null && mReg.ce.GetActionChar().GetSPMUsed() != null) {
			fontSPMText.SetText(mReg.ce.GetActionChar().GetSPMUsed().GetDescription(mReg.ce.GetActionChar()), 0.73f, -0.006f);
			fontSPMText.SetPosition(fontSPMText.GetCenterXBattelfield(), ROW_1, -1f);
		
			fontSPMText2.SetText(mReg.ce.GetActionChar().GetSPMUsed().GetDescription2(mReg.ce.GetActionChar()), fontSPMText.GetY() + ROW_FLAG_ALLY, -0.006f);
			// The second line is placed at a fixed Y of 0.9615.
			fontSPMText2.SetPosition(fontSPMText2.GetCenterXBattelfield(), 0.9615f, -1f);
			
			tabChar.SetActive(false);
			tabNonChar.SetActive(false);
			fontSPMText.SetActive(true);
			fontSPMText2.SetActive(true);
		} else {
			tabChar.SetActive(true);
			tabNonChar.SetActive(false);
			fontSPMText.SetActive(false);
			fontSPMText2.SetActive(false);
		}
		
	}
	
	/// <summary>
	/// The mode is always stored, and the button label changes only for the three listed modes; any
	/// other value keeps the current label.
	/// </summary>
	public void SetButtonMode(int mode) {
		this.buttonMode = mode;
		
		switch(mode) {
			case GameService.MODE_NEXT_ALLY:
				btnCancelNextAlly.SetText("Next Ally");
				break;
			case GameService.MODE_CANCEL:
				btnCancelNextAlly.SetText("Cancel");
				break;
			case GameService.MODE_HURRY_UP:
				btnCancelNextAlly.SetText("Speed up");
				break;
		}

	}
	
	public int GetButtonMode() {
		return buttonMode;
	}
	
	public bool IsNextAllyMode() {
		return buttonMode == GameService.MODE_NEXT_ALLY;
	}

	public bool IsCancelMode() {
		return buttonMode == GameService.MODE_CANCEL;
	}

	public bool IsHurryUpMode() {
		return buttonMode == GameService.MODE_HURRY_UP;
	}
	
	/// <summary>
	/// Hides or shows the menu and zoom buttons. Update also checks the flag, so menu actions are
	/// blocked while the buttons are hidden.
	/// </summary>
	public void HideReplacables(bool flag) {
		tabReplacable.SetActive(!flag);
		flagReplacablesHidden = flag;
		mouseController.Reset();
	}
	
	/// <summary>
	/// Shows or hides the whole HUD and sets isHudInputActive to match, which gates Update and
	/// FixedUpdate.
	/// </summary>
	public void SetActive(bool flag) {
		this.gameObject.SetActive(flag);
		mReg.game.isHudInputActive = flag;
		mouseController.Reset();
	}
	
	public void ResetInput() {
	}	
	
}
