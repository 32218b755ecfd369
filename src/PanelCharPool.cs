/*
 * Shows the ally pool as a paged grid of twelve portrait entries (four rows of three). The player
 * can sort, page, hire mercenaries or inspect a unit, and the chosen pool index, or -1 on close,
 * goes back through the callback given to Show. Show records the call type and cursor tile, sorts
 * the pool, builds the widgets on first use or refills them later, then enables the object so
 * Update starts polling the mouse. Update turns presses, long presses and releases into
 * highlights, page changes and selections. CallbackIndexClicked decides by call type whether a
 * selection returns, opens a character panel or activates the unit; character panels come back
 * through CallbackBackFromCharacterPanel, which calls Show again on the same page.
 */
using UnityEngine;

public class PanelCharPool : MonoBehaviour {

	/// <summary>
	/// Call types passed to Show: NORMAL inspects or deploys units, while ALLY_CALL and REPLACE
	/// only pick a unit whose first name is stored in the pending action, and REPLACE also accepts
	/// a unit refused only for the active faction limit.
	/// </summary>
	public const int CALL_TYPE_NORMAL = 0;
	public const int CALL_TYPE_ALLY_CALL = 1;
	public const int CALL_TYPE_REPLACE = 2;
	
	private const float ROW_ARROWS = 0.35f;
	
	/// <summary>
	/// Slots per page; page p shows pool indexes (p - 1) * 12 through (p - 1) * 12 + 11.
	/// </summary>
	public const int MAX_CHAR_ENTRIES = 12;

	/// <summary>
	/// Single-frame sequences for the four-frame arrow sheet: frames 2 and 3 are the pressed left
	/// and right arrows, frames 0 and 1 their idle look.
	/// </summary>
	private int[] FRAME_SEQ_RIGHT_ACTIVE = { 3 };
	private int[] FRAME_SEQ_RIGHT_INACTIVE = { 1 };
	private int[] FRAME_SEQ_LEFT_ACTIVE = { 2 };
	private int[] FRAME_SEQ_LEFT_INACTIVE = { 0 };
	
	private FontBasic fontHeader;
	private FontBasic fontHeaderAppendix;
	private FontBasic fontHeaderActiveInfo;
	private FontBasic fontPageInfo;
	private FontBasic fontSilver;
	private FontBasic fontLongTapMessage;
	private ScreenSprite background;
	private Button btnClose;
	private Button btnSort;
	private Button btnHire;
	private ScreenSprite arrowRight;
	private ScreenSprite arrowLeft;

	private ScreenSprite spriteFlags;
	private FontBasic fontAllies;
	
	/// <summary>
	/// Fixed set of twelve slot widgets, created once and reassigned on every page change rather
	/// than rebuilt.
	/// </summary>
	private CharPoolEntry[] charEntry;
	
	private int callType;
	/// <summary>
	/// Label shown after the header text; set by ApplyCurrentSortAlgorithm, or by Show while the
	/// temporary unoptimized order is active.
	/// </summary>
	private string strSortedBy;
	
	private GUICallbackDelegate callInputHandler;
	
	private SystemRegistry mReg;
	/// <summary>
	/// Set once CreateEntries has built the widgets on the first Show; later calls only refill
	/// them.
	/// </summary>
	private bool flagInitialized;
	/// <summary>
	/// Pool size captured in Show; paging, hit tests and the header all use this copy.
	/// </summary>
	private int noOfListItems;

	// Page nos are 1-n
	private int pageNo;
	private int pageNoMax;
	
	private int currIndexCharPool;
	
	/// <summary>
	/// Decides whether a release on the hire button counts; recomputed on every Show.
	/// </summary>
	private bool flagCanHireMerc; 
	
	private bool flagComingFromOptimizeArmyScreen;

	/// <summary>
	/// True while a press is held, so the press branch in Update runs once per press and the
	/// release branch once per release.
	/// </summary>
	private bool flagBtnActive;
	
	/// <summary>
	/// Set by ChangeTemporarilyToUnusedSkillPointsOrder and cleared only by the close button, so
	/// Show keeps sorting by unoptimized units across character-panel round trips without touching
	/// the saved sort option.
	/// </summary>
	private bool flagLastCallWithTemporarilyChangedSkillOrder = false;

	/// <summary>
	/// Cursor tile captured in Show; skirmish activation uses it and is refused while a unit
	/// already stands there.
	/// </summary>
	private Coord lastCursorCoord = new Coord();

	protected MouseController mouseController = new MouseController();

	/// <summary>
	/// Shrink each grid cell's hit rectangle to 95% of its width and 80% of its height.
	/// </summary>
	float CORRECTION_FACTOR_X = 0.95f;
	float CORRECTION_FACTOR_Y = 0.80f;

	/// <summary>
	/// Opens on page 1.
	/// </summary>
	public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction, int _callType, bool _flagComingFromOptimizeArmyScreen) {
		Show(reg, callbackFunction, _callType, 1, _flagComingFromOptimizeArmyScreen);
	}
	
	public void Show(
			SystemRegistry reg, 
			GUICallbackDelegate callbackFunction, 
			int _callType,
			int _pageNo,
			bool _flagComingFromOptimizeArmyScreen) {
		
		mReg = reg;
		callType = _callType;

		flagComingFromOptimizeArmyScreen = _flagComingFromOptimizeArmyScreen;
		
		pageNo = _pageNo;

		// Captured before any input so later activation uses the tile selected when the panel
		// opened.
		lastCursorCoord.Set( mReg.cursor.GetX(), mReg.cursor.GetY() );
		
		// The temporary order sorts the pool directly and leaves GameOptions.currentSortAlgorithm
		// untouched.
		if ( flagLastCallWithTemporarilyChangedSkillOrder ) {
			strSortedBy = "Unoptimized";
			mReg.allyPool.ApplyCurrenSortAlgorithm( Char.SORT_BY_UNOPTIMIZED );
		}
		else {	
			strSortedBy = ApplyCurrentSortAlgorithm( GameOptions.currentSortAlgorithm );
		}
		
		// Read before CreateEntries or InitEntries, which fill the slots and compute the page
		// count from it.
		noOfListItems = mReg.allyPool.GetSize();
		
		// CreateEntries also builds btnHire and fontLongTapMessage, so it has to run before the
		// hire check below.
		if ( !flagInitialized ) {
			CreateEntries();
			flagInitialized = true;
		}
		else {
			InitEntries( pageNo );
		}
		
		// Hiring needs a camp scenario, at least one hirable mercenary and a pool below its size
		// limit; otherwise the hire button is hidden and the long-press hint shows instead.
		if (mReg.cmps.IsCampScenario(mReg.sm.GetScenId()) && 
				mReg.game.Cmp().GetHirableMercs().Count > 0 &&
				noOfListItems < GameConfiguration.DEF_MAX_CHAR_POOL_SIZE ) {
			flagCanHireMerc = true;
			btnHire.SetActive(true);
			fontLongTapMessage.SetActive( false );
		} else {
			flagCanHireMerc = false;
			btnHire.SetActive(false);
			fontLongTapMessage.SetActive( true );
		}

		gameObject.SetActive(true);

		// Reset so a press still held from the previous screen is not read as input here.
		mouseController.Reset();

		callInputHandler=callbackFunction;

		RefreshHeaderInfo();
	}
	
	/// <summary>
	/// Builds every widget once and parents it to this object so hiding the panel hides them all,
	/// then fills the twelve slots and sets up page info and arrows.
	/// </summary>
	private void CreateEntries() {
		fontHeaderActiveInfo = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.8f);
		fontHeaderActiveInfo.transform.parent = gameObject.transform;
		fontHeaderActiveInfo.SetColorMaterial(GameConfiguration.COLOR_BLUE);

		fontHeader = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontHeader.transform.parent = gameObject.transform;
		fontHeader.SetColorMaterial(GameConfiguration.COLOR_WHITE);
		
		fontHeaderAppendix = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontHeaderAppendix.transform.parent = gameObject.transform;
		fontHeaderAppendix.SetColorMaterial(GameConfiguration.COLOR_WHITE);

		fontPageInfo = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontPageInfo.transform.parent = gameObject.transform;
		fontPageInfo.SetColorMaterial(GameConfiguration.COLOR_WHITE);
		fontPageInfo.SetPosition(0.015f, 0.025f, -1);
		
		fontSilver = mReg.factory.CreateScreenFont(
			mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontSilver.transform.parent = gameObject.transform;
		fontSilver.SetColorMaterial(
			GameConfiguration.COLOR_WHITE);

		fontLongTapMessage = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.8f);
		fontLongTapMessage.transform.parent = gameObject.transform;
		fontLongTapMessage.SetColorMaterial(GameConfiguration.COLOR_PURPLE);
		fontLongTapMessage.SetText("Press a unit until its stats and gear dialog pops up.");
		fontLongTapMessage.SetPosition(fontLongTapMessage.GetCenterX(), 0.908f, -1f);
		fontLongTapMessage.SetActive(false);
		
		background = mReg.factory.CreateScreenSpriteTiled(mReg, mReg.game.orthoCamera.camera, "bg_tile_non_fight.png", 7, 5);
		background.transform.parent = gameObject.transform;
		background.SetPosition(-0.005f, 0.00f, 0);
		background.name = "Background";
		
		// Two-frame sheet; the left-inactive sequence selects frame 0.
		spriteFlags = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 2, 1, "flagstoprow.png");
		spriteFlags.transform.parent = gameObject.transform;
		spriteFlags.SetFrameSequence(FRAME_SEQ_LEFT_INACTIVE);
		
		fontAllies = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontAllies.transform.parent = gameObject.transform;
		fontAllies.SetColorMaterial(GameConfiguration.COLOR_BLUE);
		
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

		btnClose = mReg.factory.CreateButton(mReg, false);
		btnClose.transform.parent = gameObject.transform;
		btnClose.SetStateBlackAndWhite();
		btnClose.SetText("Close");
		btnClose.SetPosition(0.8665f, 0.866f, -1.0f);
		btnClose.name = "Button Close";
		
		btnSort = mReg.factory.CreateButton(mReg, false);
		btnSort.transform.parent = gameObject.transform;
		btnSort.SetStateBlackAndWhite();					
		btnSort.SetText("Sort");
		btnSort.SetPosition(0.001f, 0.866f, -1.0f);			
		btnSort.name = "Button Sort";
		
		btnHire = mReg.factory.CreateButton(mReg, false);
		btnHire.transform.parent = gameObject.transform;
		btnHire.SetStateBlackAndWhite();
		btnHire.SetText("Mercs");
		btnHire.SetPosition(btnSort.GetCenterX(), 0.866f, -1f);			
		btnHire.name = "Button Hire";			

		charEntry = new CharPoolEntry[MAX_CHAR_ENTRIES];
		
		// Slot i takes the pool character at the page offset plus i while i is below the pool
		// size, otherwise it is initialised empty with null.
		for (int i = 0; i < MAX_CHAR_ENTRIES; i++) {
			CharPoolEntry ce = new CharPoolEntry(mReg, gameObject);
			charEntry[i] = ce;
			int indexPoolChar = (pageNo - 1) * MAX_CHAR_ENTRIES + i; 
			if (i < noOfListItems) {
				charEntry[i].Init( 
					i, 
					mReg.allyPool.GetChar(indexPoolChar), 
					callType, 
					flagComingFromOptimizeArmyScreen );				
			} else {
				charEntry[i].Init( 
					i, 
					null, 
					callType, 
					flagComingFromOptimizeArmyScreen );
			}
		}
		
		InitHeaderAndArrowButtons();
	}
	
	/// <summary>
	/// Refills the existing slots: pool index (pageNo - 1) * 12 + i goes into slot i, and slots
	/// past the end of the pool get null. Example: 17 units on page 2 fill slots 0 to 4 with
	/// indexes 12 to 16 and clear slots 5 to 11. Only filled slots are repositioned.
	/// </summary>
	private void InitEntries(int pageNo) {
		btnClose.SetStateBlackAndWhite();
		InitHeaderAndArrowButtons();
		for (int i = 0; i < MAX_CHAR_ENTRIES; i++) {
			int indexPoolChar = (pageNo - 1) * MAX_CHAR_ENTRIES + i; 
			if (indexPoolChar < noOfListItems) {
				charEntry[i].Assign(
					mReg.allyPool.GetChar(indexPoolChar), 
					i,
					pageNo, 
					callType, 
					flagComingFromOptimizeArmyScreen);
				charEntry[i].SetPosition(i);
			} else {
				charEntry[i].Assign(
					null, 
					i,
					pageNo, 
					callType, 
					flagComingFromOptimizeArmyScreen);
			}
		}
	}
	
	private void InitHeaderAndArrowButtons() {
		// Ceiling of size / 12 with a minimum of 1: 25 units give 25 / 12 = 2 plus one for the
		// remainder, so 3 pages, and an empty pool still reads 1/1.
		pageNoMax = noOfListItems / MAX_CHAR_ENTRIES;
		if (noOfListItems % MAX_CHAR_ENTRIES > 0)
			pageNoMax++;
			
		pageNoMax = Mathf.Max(1, pageNoMax);
		fontPageInfo.SetText("Page " + pageNo + "/" + pageNoMax);

		// Arrows appear only when there is more than one page.
		if (noOfListItems <= MAX_CHAR_ENTRIES) {
			arrowLeft.SetActive( false );
			arrowRight.SetActive( false );
		} else {
			arrowLeft.SetActive( true );
			arrowRight.SetActive( true );
		}
		
		// Camp scenarios show silver in the top-right corner; elsewhere that spot shows active
		// allies against the activation limit, with the flag sprite placed just left of the count.
		if (mReg.cmps.IsCampScenario( mReg.sm.GetScenId() )) {
			fontSilver.SetActive(true);
			
			spriteFlags.SetActive( false );
			fontAllies.SetActive( false );
		}else {
			fontSilver.SetActive(false);
			
			spriteFlags.SetActive( true );
			fontAllies.SetActive( true );
			
			int noOfAllies = mReg.charList.GetNoOfAllies();
			int maxNoOfAllies = mReg.allyPool.GetMaxActiveFactionMembers();
			
			fontAllies.SetText(noOfAllies + "/" + maxNoOfAllies);
			fontAllies.SetPosition(1.0f - fontAllies.GetWidthInScreenSpace() - 0.015f, 0.025f, -1);
			// The flag is placed from the text's x, so the text has to be positioned first.
			spriteFlags.SetPosition(fontAllies.GetX() - FlagProvider.FLAG_WIDTH_GAME, 0.02f, -1);
		}
	}
	
	/// <summary>
	/// Re-shows with the stored callback, call type and current page, re-sorting and refilling from
	/// the current pool.
	/// </summary>
	public void Reinit() {
		Show( mReg, callInputHandler, callType, pageNo, flagComingFromOptimizeArmyScreen );
	}

	/// <summary>
	/// Builds a header such as "5 units sorted by Level" and centres prefix and appendix together:
	/// widths 0.30 and 0.10 give x = 0.5 - 0.2 = 0.3, with the appendix starting at 0.6. Only
	/// counts above one get the plural, so 0 and 1 both read "unit".
	/// </summary>
	private void RefreshHeaderInfo() {
		string headerInfo = noOfListItems + " unit";
		if ( noOfListItems > 1 ) {
			headerInfo += "s";
		}
		
		headerInfo += " sorted by ";
		
		fontHeader.SetText(headerInfo);
		fontHeaderAppendix.SetText(strSortedBy);
		
		float xCoord = 0.5f - ( fontHeader.GetWidthInScreenSpace() + fontHeaderAppendix.GetWidthInScreenSpace() ) / 2.0f;
		
		fontHeader.SetPosition(xCoord, 0.025f, -1);
		fontHeaderAppendix.SetPosition(fontHeader.GetX() + fontHeader.GetWidthInScreenSpace(), 0.025f, -1);
		
		// Rebuilt and right-aligned on every call, even when hidden outside camp scenarios.
		fontSilver.SetText("Silver: " + Char.GetSilver());
		fontSilver.SetPosition(
			1.0f - fontSilver.GetWidthInScreenSpace() - 0.015f, 0.025f, -1);
	}
	
	public void CallbackIndexClicked(int indexCharPool) {
		currIndexCharPool = indexCharPool;
		if (callType != CALL_TYPE_NORMAL) {
			// for ally-calls and for replacements

			Char selChar = mReg.allyPool.GetChar( currIndexCharPool );
			
			// An empty pool entry still returns the index, with no ally name set.
			if ( selChar == null )
				mReg.action.allyCallName = null;
			else {		
				int failureCode = mReg.allyPool.CanBeActivated( selChar );
				
				// Any refusal other than the accepted cases shows a message and leaves the panel
				// open without calling back.
				if ( failureCode == CharPool.ACT_OK || 
				    ( failureCode == CharPool.ACT_MAX_ACTIVE_FACTION_LIMIT_REACHED && 
					callType == CALL_TYPE_REPLACE ) )
					mReg.action.allyCallName = selChar.GetFirstName();
				else {
					mReg.action.allyCallName = null;
					DisplayActivationFailure( failureCode, selChar );
					return;
				}
			}
			
			ReturnResult(currIndexCharPool);

		}
		else if (mReg.cmps.IsCampScenario( mReg.sm.GetScenId() )) {
			// Camp: the panel hides and a character panel opens; its callback re-shows this panel
			// on the same page.
			gameObject.SetActive(false);
			
			Char chr = mReg.allyPool.GetChar( currIndexCharPool );
			
			// Coming from the optimize-army screen, a unit not at its best stats and with zero
			// focus points opens the inventory panel; every other case opens the stats panel.
			if ( flagComingFromOptimizeArmyScreen && 
					!mReg.items.IsOptimizedBestStats( chr ) &&
					chr.focus.GetPoints() == 0 ) {
				mReg.game.panelCharacterInv.Show(mReg, 
					chr, 
					mReg.allyPool.GetChars(),
					CallbackBackFromCharacterPanel);			
			}
			else {
				mReg.game.panelCharacterStats.Show(mReg, 
					chr, 
					mReg.allyPool.GetChars(),
					CallbackBackFromCharacterPanel);
			}
		}
		else {
			// Skirmish or arena: deployment is refused while a unit stands on the captured cursor
			// tile.
			Char c = mReg.charList.Get( lastCursorCoord );
			if ( c != null ) {
				mReg.game.ShowMessageBox("Info","Units cannot move out from an occupied outpost.");
				return;
			}

			// for skirmish/arena call
			if ( ActivateCharacter( mReg.allyPool.GetChar( currIndexCharPool ) ) == CharPool.ACT_OK ) {
				mReg.game.panelHud.SetButtonMode( GameService.MODE_CANCEL );
				ReturnResult(currIndexCharPool);
			}
		}
	}
	
	/// <summary>
	/// Return path for the character panels; Show runs again so sort, size and slots reflect
	/// changes made there.
	/// </summary>
	public void CallbackBackFromCharacterPanel(int choice) {
		Show(mReg, callInputHandler, callType, pageNo, flagComingFromOptimizeArmyScreen);
	}
	
	/// <summary>
	/// Long-press path: opens the stats panel whatever the call type.
	/// </summary>
	private void InfoButtonClicked(int index) {
		currIndexCharPool = index;
		if (currIndexCharPool != -1) {
			gameObject.SetActive(false);
			mReg.game.panelCharacterStats.Show(mReg, 
				mReg.allyPool.GetChar(currIndexCharPool), 
				mReg.allyPool.GetChars(),
				CallbackBackFromCharacterPanel);
		}
	}
	
	// touch and update controls	
	void Update () {
		// All input is ignored while the game's scroll-list input flag is off.
		if ( !mReg.game.isScrollListInputActive )
			return;
		
		// Press edge: highlight the slot under the pointer, where pool index mod 12 gives the slot
		// (17 on page 2 is slot 5), and show pressed arrows.
		if ( ! flagBtnActive && mouseController.IsMouseClickActive( ) ) {
			flagBtnActive = true;

				// check wich entry the user clicked
			int indexCharPool = GetCharPoolIndexClicked( Input.mousePosition );
			if ( indexCharPool != -1 )
				charEntry[ indexCharPool % MAX_CHAR_ENTRIES ].SetEntrySelected( true );
			
			if ( arrowLeft.HitTest( Input.mousePosition ) )
				arrowLeft.SetFrameSequence( FRAME_SEQ_LEFT_ACTIVE );
			
			if ( arrowRight.HitTest( Input.mousePosition ) )
				arrowRight.SetFrameSequence( FRAME_SEQ_RIGHT_ACTIVE );
		}
				
		// Release edge: clear every highlight and return both arrows to idle.
		if ( flagBtnActive && ! mouseController.IsMouseClickActive( ) ) {
			flagBtnActive = false;
			
			for ( int i = 0; i < charEntry.GetLength( 0 ); i++ )
				charEntry[ i ].SetEntrySelected( false );

			arrowLeft.SetFrameSequence( FRAME_SEQ_LEFT_INACTIVE );
			arrowRight.SetFrameSequence( FRAME_SEQ_RIGHT_INACTIVE );
		}
		
		// A long press opens the stats panel and returns, skipping release handling in this frame.
		if ( mouseController.IsLongPressOnce() ) {
			int index = GetCharPoolIndexClicked(Input.mousePosition);
			if ( index != -1 ) {
				InfoButtonClicked( index ); 
				return;
			}				
		}
		
		// Release checks run in a fixed order and stop at the first hit: close, sort, right arrow,
		// left arrow, hire, then grid entries.
		if (mouseController.IsButtonReleased()) {
			
			// check close button
			if ( btnClose.HitTest( Input.mousePosition ) ) {
				mReg.game.panelHud.ResetInput();
				// Closing ends the temporary unoptimized order, so the next Show uses the saved
				// sort option again.
				flagLastCallWithTemporarilyChangedSkillOrder = false;
				ReturnResult( -1 );
				return;
			}
				
			// check sort button
			if ( btnSort.HitTest( Input.mousePosition ) ) {
				ChangeToNextSortOrder();
				return;
			}
				
			// check right arrow
			if ( arrowRight.HitTest( Input.mousePosition ) && 
					noOfListItems > MAX_CHAR_ENTRIES ) {
				// Paging wraps: right from the last page goes to page 1 and left from page 1 goes
				// to the last page; the size check keeps a single-page list from paging.
				if ( pageNo < pageNoMax )
					pageNo++;
				else
					pageNo = 1; // Page No are 1-n
				
				InitEntries( pageNo );
				return;
			}
			
			// check left arrow
			if ( arrowLeft.HitTest( Input.mousePosition ) && 
					noOfListItems > MAX_CHAR_ENTRIES ) {
				if ( pageNo > 1 )
					pageNo--;
				else
					pageNo = pageNoMax; // Page No are 1-n
				
				InitEntries( pageNo );
				return;
			}

			//check hire button
			if ( flagCanHireMerc && btnHire.HitTest( Input.mousePosition ) ) {
				// Hiring hides this panel and opens the mercenary market without calling back.
				mReg.game.panelHud.ResetInput();
				gameObject.SetActive(false);
				mReg.game.ShowMercenaryMarket( true );
				return;
			}

			// check entry portraits
			int indexCharPool = GetCharPoolIndexClicked( Input.mousePosition );
			if ( indexCharPool != -1 ) {
				CallbackIndexClicked( indexCharPool );
				return;
			}
		
		}
	}

	/// <summary>
	/// Maps the pointer to a pool index or -1. Position is normalised to 0..1 with y flipped to
	/// grow downward; cell (row, column) starts at x = 0.097 + column * (portrait width + 0.019)
	/// and y = 0.105 + row * 0.192, with its size scaled by the correction factors.
	/// </summary>
	private int GetCharPoolIndexClicked( Vector3 mouse ) {
		float correctedMouseScreenX = mouse.x / Screen.width;
		float correctedMouseScreenY = 1.0f - mouse.y / Screen.height; // origin is at bottom of screen
		int indexCharPool = -1;
		int noRow = 0;
		int noCol = 0;

		for ( int i = 0; i < 4; i++ ) {
			for ( int j = 0; j < 3; j++) {
				
				float entryCoordX = 0.097f + j * (CharPoolEntry.ENTRY_PORTRAIT_WIDTH + 0.019f); // + j * row_distance_x
				float entryCoordY =	0.105f + i * 0.192f; //	+ i * row_distance_y,
				
				if ( XVector3.IsInRectangle(
						correctedMouseScreenX, 
						correctedMouseScreenY,
						entryCoordX,
						entryCoordY,
						(CharPoolEntry.ENTRY_PORTRAIT_WIDTH + 0.019f) * CORRECTION_FACTOR_X,
						0.192f * CORRECTION_FACTOR_Y ) ) {
					noRow = i + 1;
					noCol = j + 1;
					// The break leaves only the column loop; the row loop keeps running.
					break;
				}
			}
		}
		
		// Example: row 2, column 3 on page 2 gives entry 3 + 2 = 5 and pool index 12 + 5 = 17.
		if ( noRow != 0 && noCol != 0 ) {
			int indexEntry = (noRow - 1) * 3 + (noCol - 1); // index 0...11 = current row and col in char pool entry
			indexCharPool = (pageNo - 1) * MAX_CHAR_ENTRIES + indexEntry; // index = page offs + index in entry list
		}
			
		// A hit on an empty slot past the end of the pool yields -1.
		if ( indexCharPool >= noOfListItems )
			return -1;

		return indexCharPool;
	}
		
	/// <summary>
	/// Hides before the callback so the receiver can open another panel, or this one again, without
	/// it being switched off afterwards.
	/// </summary>
	private void ReturnResult(int result) {
		gameObject.SetActive(false);
		callInputHandler( result );
	}
	
	/// <summary>
	/// Sorts by unoptimized units and refreshes header and slots in place, and later Show calls
	/// keep that order until the panel is closed. Needs the widgets built by an earlier Show.
	/// </summary>
	public void ChangeTemporarilyToUnusedSkillPointsOrder() {
		strSortedBy = ApplyCurrentSortAlgorithm( Char.SORT_BY_UNOPTIMIZED );
		RefreshHeaderInfo();
		InitEntries(pageNo);
		flagLastCallWithTemporarilyChangedSkillOrder = true;
	}
	
	private void ChangeToNextSortOrder() {
		// Sort orders cycle from 1 to CharPool.NUMBER_OF_SORT_ALGORITHMS and then wrap back to 1.
		if ( GameOptions.currentSortAlgorithm == 
				CharPool.NUMBER_OF_SORT_ALGORITHMS )
			GameOptions.currentSortAlgorithm = 1;
		else
			GameOptions.currentSortAlgorithm++;

		// The new order is saved in GameOptions and applied to the pool before the header and
		// current page are refreshed.
		strSortedBy = ApplyCurrentSortAlgorithm( 
			GameOptions.currentSortAlgorithm );
		
		RefreshHeaderInfo();
		InitEntries(pageNo);
	}
	
	/// <summary>
	/// Returns the pool's activation code; an empty pool reports OK without activating anything.
	/// </summary>
	private int ActivateCharacter(Char chr) {
		if ( mReg.allyPool.GetSize() == 0 )
			return CharPool.ACT_OK;
		
		int result = mReg.allyPool.Activate( chr, lastCursorCoord );

		if (result != CharPool.ACT_OK) {	
			DisplayActivationFailure( result, chr );
		} else {
			// On success the unit is flagged as invoked from the pool, the unit's and the
			// scenario's employment counters go up, and the pending action runs.
			chr.SetActionInvokedFromPool( true );
			chr.statEmployed++;
			mReg.sm.GetCurrentScenarioStats().statEmployedAllies++;
			MoveOutAndWalk( chr );
		}
	
		return result;
	}
	
	/// <summary>
	/// Codes other than these three show no message.
	/// </summary>
	private void DisplayActivationFailure( int result, Char chr ) {
		switch ( result ) {
			case CharPool.ACT_MAX_ACTIVE_FACTION_LIMIT_REACHED:
				mReg.game.ShowMessageBox("Info", 
					"Activation limit reached (" + 
					mReg.charList.GetNoOfFactionMembers( Faction.ALLY ) + 
					"/" + 
					mReg.allyPool.GetMaxActiveFactionMembers() + ").");
				break;
			case CharPool.ACT_WOUNDED:
				mReg.game.ShowMessageBox("Info", 
					chr.GetDisplayName() + " is not available.");
				break;
			case CharPool.ACT_FINISHED_TURN:
				mReg.game.ShowMessageBox("Info", 
					chr.GetDisplayName() + " has finished the turn already.");
				break;
		}
	}

	/// <summary>
	/// Sorts the pool by the given code, stores the matching label in strSortedBy and returns it;
	/// an unmatched code still sorts but leaves the label "Unknown sort algorithm".
	/// </summary>
	public string ApplyCurrentSortAlgorithm(
			int sortAlgorithm) {
		strSortedBy = "Unknown sort algorithm";
		
		mReg.allyPool.ApplyCurrenSortAlgorithm( sortAlgorithm );
		
		switch ( sortAlgorithm ) {
			case Char.SORT_BY_CLASS: 
				strSortedBy = "Class";
				break;
			case Char.SORT_BY_LEVEL: 
				strSortedBy = "Level";
				break;
			case Char.SORT_BY_HP: 
				strSortedBy = "HP";
				break;
			case Char.SORT_BY_DAMAGE: 
				strSortedBy = "Damage";
				break;
			case Char.SORT_BY_MOV: 
				strSortedBy = "Mov";
				break;
			// Both unoptimized orders share one label.
			case Char.SORT_BY_UNOPTIMIZED:
			case Char.SORT_BY_UNOPTIMIZEDSTATS: 
				strSortedBy = "Unoptimized";
				break;
		}
		return strSortedBy;
	}
	
	/// <summary>
	/// Puts the HUD into cancel mode and runs the pending action; any exception from Execute is
	/// caught and discarded, so ActivateCharacter still returns OK.
	/// </summary>
	private void MoveOutAndWalk(Char chr) {
		mReg.game.panelHud.SetButtonMode( GameService.MODE_CANCEL );
		
		try {
			mReg.action.Execute();
		} catch {
			
		}		
	}
	
}
