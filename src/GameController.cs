using UnityEngine;
using System;

/// <summary>
/// Entry point of the game: builds the shared SystemRegistry once, picks the save sync backend,
/// then drives scenario flow and battlefield input every frame.
/// </summary>
public class GameController : MonoBehaviour 
{
	public string _sum;
	public int _gameWidth;
	public int _gameHeight;
	public float _scaleFactor = 1.0f;

	public ScreenSprite gameLogo;
	public FontHP textUsedSPM;
	public Camera orthoCamera;
	public Camera messageCamera;
	public Camera objectsCamera;
	public Camera zoomImageCamera;
	public ScrollListCamera scrollListCamera;
	public PanelHud panelHud;
	public PanelTalk panelTalk;
	public PanelAllyCamp panelAllyCamp;
	public PanelMainMenu mainMenu;
	public PanelAction actionPanel;
	public PanelScenarioSelection panelScenarioSelection;
	public PanelCharPool panelCharPool;
	public PanelItemManager panelItemManager;
	public PanelMissionDescription panelMissionDescription;
	public PanelMissionResult panelMissionResult;
	public PanelMissionStatistics panelMissionStatistics;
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
    public FontBasic gameVersion;
    public ScreenSprite[] starTwinkle;

	public Boxit.BoxitClient boxitClient;

	public CameraFade fader;
	
	private TileGridCamera tileGridCamera;

	private SystemRegistry mReg 	= null;
	private bool isEffectBusy 		= false;
	public static bool flagMultiTouchActive = false;

	private bool mouseClickStarted = false;
	private float timestampClickStarted = 0.0f;
	private Vector2 prevTouch 		= new Vector2(0, 0);
	private Vector2 currTouch 		= new Vector2(0, 0);
	private float sensitivity 		= 1.5f;

	private Ray ray;
	private RaycastHit hit;

	private bool flagInitFinished 	= false;

	private Touch t0;
	private Touch t1;
	private float touchDelta;

	private bool flagMouseWheelActive	= false;
	private float timestampMouseWheelActivation;

	private void OnApplicationPause(bool pauseStatus) {
		if (mReg != null) {
			// save campaign start timestamp if the game is paused due to closing it while the battle is ongoing
			if (pauseStatus) {
				// Adds the time since the last reload to the campaign total, then moves the
				// reference point to now so a later pause or resume does not count the same
				// seconds twice.
				mReg.gameTimeSecondsCampaign += (long)Mathf.Floor((float)(DateTime.Now.Subtract(mReg.timestampAtReload).TotalSeconds));
				mReg.timestampAtReload = System.DateTime.Now;
				// Same accumulation for the scenario clock; Floor drops partial seconds, so each
				// pause can lose up to one second.
				mReg.gameTimeSecondsScenario += (long)Mathf.Floor((float)(DateTime.Now.Subtract(mReg.timestampAtScenarioStart).TotalSeconds));
				mReg.timestampAtScenarioStart = System.DateTime.Now;
			}
			else {
				// re-set counters
				mReg.timestampAtReload = System.DateTime.Now;
				// On resume the paused interval is skipped: both reference points restart at now
				// instead of at the pause moment.
				mReg.timestampAtScenarioStart = System.DateTime.Now;
			}
		}
	}

	private void Start() {
		InitOnce();
		Run();
		// Set only after both steps, so Update does nothing until mReg and all services exist; an
		// exception inside InitOnce is swallowed and the flag is still set, while one inside Run
		// propagates to the engine, which logs it, and leaves the flag unset.
		flagInitFinished = true;
	}

	private void Run() {
		// first check whether the game options are already present
		GameOptions.Load(mReg);
		// first ever game start -> determine most nice option (cloud is benefitial for iOS only)
		if (GameOptions.flagFirstGameStart) {
			if (Application.platform == RuntimePlatform.IPhonePlayer)
				GameOptions.cloud = GameOptions.CLOUD_ICLOUD;
			else 
				GameOptions.cloud = GameOptions.CLOUD_DROPBOX;
			// The backend is chosen from cloudAfterRestart, so a change in options takes
			// effect only on the next launch.
			GameOptions.cloudAfterRestart = GameOptions.cloud;
		}
		if (GameOptions.cloudAfterRestart == GameOptions.CLOUD_ICLOUD) {
			mReg.myCloud = new ICloudWrapper();
			mReg.myCloud.SynchronizePull(true);
		}
		else {
			mReg.myCloud = new BoxitWrapper(mReg, boxitClient);
			mReg.myCloud.SynchronizePull(true);
		}
		// Keeps the live option equal to the backend actually in use this session.
		GameOptions.cloud = GameOptions.cloudAfterRestart;

		// some game configuration
		mReg.iap = IAPUnibill.GetInstance(mReg);
		mReg.game.SetFullVersionTag(mReg.iap.IsFullVersion());

		mReg.game.CreateStarTwinkles();

		mReg.gameSavesList = new GameSavesList();
		mReg.gameSavesList.Load();
		if (GameOptions.musicVol > 0) {
			mReg.mgrSound.SetActiveDialogMusic();
			mReg.mgrSound.PlayGameMusic();	
		}

		// show up the main menu
		mReg.game.DisplayMainMenu();
	}

	private void Update () 
	{
		if (!flagInitFinished)
			return;

		// While a block flag is set or a message is pending, no input, scenario end or command
		// processing happens this frame, and a press begun before it is dropped.
		if (mReg.game.flagMainUpdateBlocked || mReg.game.flagCharPoolBlock || messageDisplayer.IsMessagePending()) {
			mouseClickStarted = false;
			return;
		}

		if (mReg.game.isBattlefieldInputActive)
			ProcessUserInput();
		else
			mouseClickStarted = false;

		// scenario finished?
		if (mReg.sm.GetScenarioState() != ManagerScenario.STATE_ONGOING && !mReg.game.isBusy && mReg.sm.CanBeFinished()) {
			// Cleared first so the end handling below runs once per finished scenario.
			mReg.sm.SetCanBeFinished(false);
			int scenId = mReg.sm.GetScenId();
			// Result is the scenario to start next; it is overwritten with the current scenario
			// when a replay is chosen.
			int nextScenario = mReg.game.FinishScenario ();

			if (panelMissionResult.flagReplayChosen) {
				bool fail = false;
				if (mReg.sm.GetScenarioState() == ManagerScenario.STATE_LOST)
					fail = true;
				// go for replay
				mReg.game.CallbackLoadGame(GameSavesList.FILE_ID_AUTOSAVE, GameSavesList.MODE_LOCAL);
				if (fail)
					mReg.noOfDefeats++;
				// State -2 makes the second FinishScenario close the reloaded state without
				// treating it as a fresh win or loss.
				mReg.sm.SetScenarioState(-2);
				mReg.game.FinishScenario ();
				mReg.sm.SetCanBeFinished(true);
				panelAllyCamp.SetActive(false);
				mReg.game.panelMissionResult.flagReplayChosen = false;
				nextScenario = scenId;
			}
			else {
				// A defeat without replay reloads and sends the player to the ally camp; returning
				// skips StartScenario.
				if (mReg.sm.GetScenarioState() == ManagerScenario.STATE_LOST) {
					// go to AllyCamp
					mReg.game.CallbackLoadGame(GameSavesList.FILE_ID_AUTOSAVE, GameSavesList.MODE_LOCAL);
					mReg.noOfDefeats++;
					mReg.mgrSound.FadeToDialogMusic();
					mReg.game.ShowAllyCamp();
					return;
				}
			}
			mReg.game.StartScenario(mReg.sm.GetCampaignId(), nextScenario, false);
		}
		
		// manage view (use status in game manager)
		if (!mReg.game.IsUserTurn() && mReg.action.GetState() != ManagerAction.ST_START) // lock camera if enemy char is acting?
			mReg.camera.Lock(mReg.cursor.transform);
		else
			mReg.camera.Unlock();
		
		// allow to stop effect animation by tapping the grid
		if (mReg.game.IsHurryUp()) 
			mReg.effects.Purge();

		// is effect busy?
		isEffectBusy = mReg.effects.IsBusy();

		// is char busy?
		mReg.game.isCharBusy = mReg.charList.IsBusy();

		// involved into some animation => do not process commands
		mReg.game.isBusy = mReg.game.isCharBusy || isEffectBusy || mReg.cursor.IsBusy() || mReg.game.panelTalk.IsBusy();
		// The queue may keep the game busy; bCriticalUserInput is only released once nothing is
		// animating or queued.
		mReg.game.isBusy = mReg.cmdQueue.ProcessCommands(mReg.game.isBusy, mReg.game.IsHurryUp());
		if (!mReg.game.isBusy)
			mReg.action.bCriticalUserInput = false;
	}

	protected void ProcessUserInput() {

		// quick scroll up/down
		float scroll;
		scroll = Input.GetAxis("Mouse ScrollWheel");
		// The wheel counts as released only after one second without motion, so a burst of wheel
		// steps is one zoom gesture.
		if (scroll == 0.0f) {
			// stop zooming if mouse wheel was used but not longer
			if (flagMouseWheelActive && Time.time - timestampMouseWheelActivation > 1.0f) {
				flagMouseWheelActive = false;
			}
		}
		else if (scroll > 0) { // forward
			if (!flagMouseWheelActive) {
				flagMouseWheelActive = true;
				// The camera distance at the start of a zoom gesture is saved once per gesture,
				// not on every step.
				mReg.game.panelHud.previousDistance = mReg.camera.transform.position.z;
				timestampMouseWheelActivation = Time.time;
			}
			mReg.camera.Magnify(1f);
		}
		else if (scroll < 0) { // backward
			if (!flagMouseWheelActive) {
				flagMouseWheelActive = true;
				mReg.game.panelHud.previousDistance = mReg.camera.transform.position.z;
				timestampMouseWheelActivation = Time.time;
			}
			mReg.camera.Minify(1f);
		}
                
		// Two fingers always end input handling for this frame, so a pinch never also produces a
		// tap or long press.
		if (Input.touchCount == 2) { // pinch detected
			// check two fingers touch
			t0 = Input.GetTouch(0);
			t1 = Input.GetTouch(1);
			if (t0.phase == TouchPhase.Moved || t1.phase == TouchPhase.Moved) {
				if (!flagMultiTouchActive)
					mReg.game.panelHud.previousDistance = mReg.camera.transform.position.z;
				flagMultiTouchActive = true;
				mouseClickStarted = false;
				// zoom using pinch gestures
				currTouch = t0.position - t1.position;
				// Finger distance in the previous frame, rebuilt from each touch's deltaPosition.
				prevTouch = (t0.position - t0.deltaPosition) - (t1.position - t1.deltaPosition);
				// Positive when the fingers spread. With sensitivity 1.5, a change of 1 pixel is
				// ignored to filter jitter.
				touchDelta = currTouch.magnitude - prevTouch.magnitude;
				
				// detect zoom
				if (touchDelta > sensitivity) { // zoom in
					mReg.camera.Magnify(Time.deltaTime * touchDelta * GameOptions.zoomSensitivity);
				}
				else if (touchDelta < - sensitivity) { // zoom out
					mReg.camera.Minify(Time.deltaTime * -touchDelta * GameOptions.zoomSensitivity);
				}
			}
			return;
		}
		else if (flagMultiTouchActive) {
			// check one finger
			if (Input.touchCount <= 1) {
				// After a pinch, one remaining finger resets the drag origin so the camera does
				// not jump; no tap is read this frame.
				flagMultiTouchActive = false;
				if (Input.touchCount == 1)
					mReg.camera.FixDragOriginAfterPinch(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
			}
			return;
		}

		// check whether panning is active atm
		if (tileGridCamera.IsPanningActive())
			return;

		if (Input.GetMouseButtonDown(0)) {
			mouseClickStarted = true; // mark mouse click
			timestampClickStarted = Time.time;
		}
		
		// touch moves pointer
		if (mReg.game.IsUserTurn()  && !mReg.game.isBusy && Input.GetMouseButton(0) & mouseClickStarted)
			if (Input.mousePosition.y >= GameConfiguration.BATTLEFIELD_Y * Screen.height)
				if (Input.mousePosition.x <= GameConfiguration.BATTLEFIELD_WIDTH * Screen.width) {
					// Holding for over 0.52 s without dragging is a long press. The lower 10 % and
					// the right 13.5 % of the screen are left to UI panels.
					if (Time.time - timestampClickStarted > GameConfiguration.LONG_TAP_TIMER && !tileGridCamera.IsDragActive()) {
						// new way to find Coordinates
						Coord gridPos = null;
						ray = Camera.main.ScreenPointToRay(Input.mousePosition);  // from the center of the screen
						if (Physics.Raycast(ray, out hit))
							gridPos = mReg.tileGrid.GetHitPosition(hit);

						// The move runs only on an empty tile. gridPos stays null when the ray
						// hits nothing.
						if (mReg.action.uiState != ManagerAction.UI_STATE_START && gridPos != null && mReg.charList.Get(gridPos) == null) {
							mReg.game.previouslyTappedGridPos.Set(mReg.cursor.GetX(), mReg.cursor.GetY());
							mReg.cursor.SetXY(gridPos);
							mouseClickStarted = false;
							mReg.action.Move();
						}
					}

					// outpost and character touch
					if (Time.time - timestampClickStarted > GameConfiguration.LONG_TAP_TIMER && !tileGridCamera.IsDragActive()) {
						// new way to find Coordinates
						Coord gridPos = null;
						ray = Camera.main.ScreenPointToRay(Input.mousePosition);  // from the center of the screen
						if (Physics.Raycast(ray, out hit))
							gridPos = mReg.tileGrid.GetHitPosition(hit);

						// A long press on an ally outpost opens the character pool, but only while
						// the scenario is running and no action mode is active.
						if (gridPos != null && mReg.objList.IsOutpostAlly(gridPos.GetX(), gridPos.GetY()) && mReg.sm.GetScenarioState() == ManagerScenario.STATE_ONGOING && mReg.action.uiState == ManagerAction.UI_STATE_START) {
							mReg.game.previouslyTappedGridPos.Set(mReg.cursor.GetX(), mReg.cursor.GetY());
							mReg.cursor.SetXY(gridPos);
							mouseClickStarted = false;
							mReg.game.ShowCharPool(PanelCharPool.CALL_TYPE_NORMAL);
							return;
						}

						// character touch
						Char c = gridPos != null ? mReg.charList.Get(gridPos) : null;
						if (c != null && mReg.sm.GetScenarioState() == ManagerScenario.STATE_ONGOING) {
							mReg.game.previouslyTappedGridPos.Set(mReg.cursor.GetX(), mReg.cursor.GetY());
							mReg.cursor.SetXY(gridPos);
							mouseClickStarted = false;
							mReg.game.MenuActionCharacters();
							return;
						}
					}
				}
		
		// mouse button was released (also used on mobile getTap)
		if (mouseClickStarted && !Input.GetMouseButton(0)) { 
			mouseClickStarted = false; // unmark mouse click

			// clicked on battleground?
			if (!tileGridCamera.IsDragActive() && mReg.game.IsUserTurn() && !mReg.action.bCriticalUserInput && !mReg.game.isCharBusy)
				if (Input.mousePosition.y >= GameConfiguration.BATTLEFIELD_Y * Screen.height)
					if (Input.mousePosition.x <= GameConfiguration.BATTLEFIELD_WIDTH * Screen.width) {

						// see what game coordinates we're clicking at
						ray = Camera.main.ScreenPointToRay(Input.mousePosition);  // from the center of the screen
						if (Physics.Raycast(ray, out hit)) {
							Coord gridPos = mReg.tileGrid.GetHitPosition(hit);
							// Any raycast hit is passed on; GridTap discards coordinates outside
							// the grid.
							GridTap(gridPos.GetX(), gridPos.GetY());
						}
					} 
		}
		
		if (mReg.game.IsUserTurn())
			tileGridCamera.ProcessUserInput();
	}

	private void InitOnce() {
		try {
			// Order matters: the registry must exist before AdaptToScreenDimensions writes into
			// it, and GameService before gameLogo uses mReg.game.orthoCamera.
			mReg = new SystemRegistry();
			mReg.fader = fader;

			// adapt panels to the device's resolution
			AdaptToScreenDimensions();

			textUsedSPM.Init(mReg, orthoCamera.camera);
			textUsedSPM.EnforceRenderQueue(0);
	
			mReg.game = new GameService(mReg, textUsedSPM, orthoCamera, scrollListCamera, panelHud, panelTalk, panelAllyCamp,
										actionPanel, panelCharPool, panelItemManager, 
										panelMissionDescription, panelMissionResult, panelMissionStatistics, panelCampaign, panelOptions, 
										panelCharacterStats, panelCharacterInv, panelCharacterStatistics, panelItemEquipping, 
										panelItemAssignment, panelMercenaryMarket, 
										panelOptimizeArmy, dlgYesNo, dlgMessage, 
										panelLoadSave, messageDisplayer, mainMenu, gameLogo, panelScenarioSelection, 
										gameVersion, starTwinkle);
	
			mReg.cfg = new GameConfiguration();

			AndroidBackButton androidBackButton = gameObject.GetComponent<AndroidBackButton>();
			androidBackButton.Init(mReg);
			
			// setup game logo
			gameLogo.Init(mReg, mReg.game.orthoCamera);
			gameLogo.SetPosition(0.0f, 0.0f, 1.0f);

			mReg.factory = GameObject.Find("PrefabFactory").GetComponent<PrefabFactory>();
			mReg.mgrSound = GameObject.Find("ManagerSound").GetComponent<ManagerSound>();
			mReg.battlefield = GameObject.Find("Battlefield");
			
			// randomly change the background of the game logo
			if (Randomizer.getInt(1, 2) == 2) 
				gameLogo.ChangeMaterial(mReg.factory.GetMaterial("l1.png"));	
			
			// begin with servicemap=dummy
			mReg.tileGrid = mReg.factory.CreateTileGrid(mReg, 0, new int[,] {{1}});
			tileGridCamera = Camera.main.GetComponent<TileGridCamera>();
			
			mReg.camera = tileGridCamera;
			mReg.cameraObjects = objectsCamera;
			mReg.cameraZoomImage = zoomImageCamera;
			mReg.cameraMessage = messageCamera;
			mReg.cameraScroll = scrollListCamera.camera;
			// The camera is initialised only after mReg.camera is set and the grid exists.
			tileGridCamera.Init(mReg.tileGrid);
			
			mReg.cursor = mReg.factory.CreateCursor(mReg);
			mReg.cursor.SetActive(false);
			
			mReg.effects = new EffectList();
			mReg.charList = new CharList(mReg);
			mReg.buffList = new BuffList(mReg);
			mReg.allyPool = new CharPool(mReg, Faction.ALLY);
			mReg.enemyPool = new CharPool(mReg, Faction.ENEMY);
			
			mReg.sm = new ManagerScenario(mReg);
			mReg.cmdQueue = new CommandQueue(mReg);
			mReg.objList = new ObjList(mReg);
			mReg.rangeTilesMov = new CoordList();
			mReg.rangeTilesSPMAttack = new CoordList();
			mReg.affectedAreaTiles = new CoordList();
			mReg.items = new ManagerItems(mReg);
			mReg.cmps = new Campaigns(mReg);
			mReg.pm = new ManagerPersistency(mReg);
			mReg.action = new ManagerAction(mReg, actionPanel);
			SPMMini.SetReg(mReg);
		
			panelHud.Init(mReg);

			messageDisplayer.Init(mReg);
		}
		catch {}
	}

	private void AdaptToScreenDimensions() {
		// Scale is the screen size over the design size, e.g. a 2048 wide screen with _gameWidth
		// 1024 and factor 1 gives scaleX 2.
		mReg.scaleX = _scaleFactor * ((float)Screen.width  / (float)_gameWidth);
		mReg.scaleY = _scaleFactor * ((float)Screen.height / (float)_gameHeight);

		mReg.screenWidthGame  = _gameWidth;
		mReg.screenHeightGame = _gameHeight;
		
        try {
            // Sum stays unchanged when _sum is not a valid long.
            mReg.sum = Int64.Parse(_sum);
        }
        catch {}

        // Drag thresholds follow screen height: at 1080 px, 60 px for the battlefield and 43 px
        // for the scroll list.
        SystemRegistry.DRAG_THRESHOLD_PIXEL = (int)(Screen.height * 0.056f);
		SystemRegistry.DRAG_THRESHOLD_PIXEL_SCROLL_LIST = (int)(Screen.height * 0.04f);

		// scale the cameras according to display settings
		orthoCamera.orthographicSize = Screen.height / 2;
		scrollListCamera.camera.orthographicSize = Screen.height / 2;
		messageCamera.camera.orthographicSize = Screen.height / 2;
	}

	protected void GridTap(int gridX, int gridY) {
		// Grid coordinates are 1-based; anything outside 1..cols or 1..rows is ignored.
		if (gridX < 1 || gridY < 1 || gridX > mReg.tileGrid.GetColsCount() || gridY > mReg.tileGrid.GetRowsCount())
			return;

		// The old cursor position is kept before the move so the last tap can be undone or
		// compared.
		mReg.game.previouslyTappedGridPos.Set(mReg.cursor.GetX(), mReg.cursor.GetY());
		mReg.cursor.SetXY(gridX, gridY);

		// outpost detection
		if (mReg.ce.GetCharacterCursored() == null && mReg.objList.IsOutpostAlly(mReg.cursor.GetX(), mReg.cursor.GetY()) && mReg.action.uiState == ManagerAction.UI_STATE_START) {
			mReg.mat.RemoveRangeTilesMov();
			mReg.mat.RemoveRangeTilesSPMAttack();
			mReg.game.ShowCharPool(PanelCharPool.CALL_TYPE_NORMAL);
			return;
		}

		// still some delay during animation
		try {
			// Exceptions from Execute are swallowed so a tap during an animation does not break
			// the frame.
			mReg.action.Execute();
		}
		catch {}
	}
}
