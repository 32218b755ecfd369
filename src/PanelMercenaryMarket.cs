/*
 * Runs the mercenary market screen, where the player hires mercenaries from the campaign's hirable
 * records or releases non-key units from the ally pool. Show picks the buy or sell list, builds
 * the sprites and nine MercEntry slots on its first call, and after that only reassigns the slots
 * for the current page. Update turns presses, releases and long presses into slot highlighting,
 * page flips, tab switches, the stats panel or a yes/no dialog. The dialog callbacks change
 * silver, the ally pool and the hirable records, then ResetList rebuilds the list. mercList,
 * mercRecords, noOfListItems, pageNo and shopMode are shared by all of these methods.
 */
using UnityEngine;

public class PanelMercenaryMarket : MonoBehaviour
{
	private ScreenSprite background;
	private ScreenSprite backgroundHeader;
	private FontBasic fontHeadline;
	private FontBasic fontHeader2;
	private FontBasic fontPageInfo;
	private FontBasic fontLongTapMessage;
	
	private Button btnClose;
	private ScreenSprite arrowRight;
	private ScreenSprite arrowLeft;	
	private ScreenSprite tabBuySell;
	private FontBasic fontNumberUnits;
	private MercEntry[] mercEntry;

	/// <summary>
	/// Frame indices into the four-frame btnArrows sheet: each arrow shows its inactive frame at
	/// rest and its active frame while pressed.
	/// </summary>
	int[] FRAME_SEQ_RIGHT_ACTIVE   = new int[] {3};		
	int[] FRAME_SEQ_RIGHT_INACTIVE = new int[] {1};
	int[] FRAME_SEQ_LEFT_ACTIVE    = new int[] {2};		
	int[] FRAME_SEQ_LEFT_INACTIVE  = new int[] {0};
	/// <summary>
	/// Screen-pixel y border on the tab sprite, multiplied by mReg.scaleY in Update; releases at or
	/// below it select sell mode, above it buy mode.
	/// </summary>
	float TAB_SWITCH_BORDER_Y = 563;
	private const float ROW_ARROWS = 0.35f;
	
	protected MouseController mouseController = new MouseController();
	
	/// <summary>
	/// Receives the panel's result when it closes; Update passes -1 for the Close button.
	/// </summary>
	GUICallbackDelegate callInputHandler;
	private SystemRegistry mReg;
	private bool flagInitialized = false;
	private int noOfListItems;
	/// <summary>
	/// pageNo is 1-based; pageNoMax is recomputed by InitArrowButtons and is at least 1.
	/// </summary>
	private int pageNo;
	private int pageNoMax;
	
	/// <summary>
	/// Slots per page, laid out as a 3x3 grid; GetCharPoolIndexClicked divides it by 3 to get the
	/// row stride.
	/// </summary>
	public const int MAX_CHAR_ENTRIES = 9;
	/// <summary>
	/// Index into mercList of the last clicked entry, kept so the confirmation callbacks know which
	/// mercenary to hire or release after the dialog returns.
	/// </summary>
	private int currIndexMercList;
	public const int SELL_PER_CENT_MERC = 40;

	private CharVector mercList;
	/// <summary>
	/// Hirable records from the campaign, filled by GetBuyList; the price and rehire checks index
	/// it with the same index as mercList.
	/// </summary>
	private FlexList mercRecords;
	public const byte MODE_BUY  = 1;
	public const byte MODE_SELL = 2;
	/// <summary>
	/// 255 matches neither mode until Show sets it.
	/// </summary>
	private byte shopMode = 255;

	//CorrectionFactors for the description popup.
	private float CORRECTION_FACTOR_X=0.95f;
	private float CORRECTION_FACTOR_Y=0.8f;

	public PanelMercenaryMarket()
	{
	}

	public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction)
	{
		Show(reg, callbackFunction, 1, MODE_BUY);
	}
	public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction, int _pageNo, byte _shopMode)
	{
	    mReg   = reg;
		pageNo = _pageNo;
		shopMode = _shopMode;
		// The list must be loaded before CreateEntries or InitEntries, because both read mercList
		// and noOfListItems to fill the slots.
		switch (shopMode) {
		case MODE_BUY:
			mercList = GetBuyList ();
			break;
		case MODE_SELL:
			mercList = GetSellList ();
			break;
		}
		noOfListItems = mercList.Count;
		// Sprites and slots are created only on the first Show; later calls reuse them and only
		// reassign the slots for pageNo.
		if(!flagInitialized)
		{
			CreateEntries();
			flagInitialized = true;
		}
		else
		{
			InitEntries(pageNo);
		}

		// Frame 0 of the tab sprite marks buy mode and frame 1 marks sell mode, as in the two
		// Switch methods.
		if (shopMode == MODE_BUY)
			tabBuySell.SetFrameSequence (new int[] {0});
		else
			tabBuySell.SetFrameSequence(new int[] {1});

		gameObject.SetActive(true);
		mouseController.Reset();
		callInputHandler = callbackFunction;
		RefreshHeaderInfo ();
	}

	/// <summary>
	/// Builds every sprite, font and button once and parents each to this panel, so they are shown
	/// and hidden with it, then creates the MercEntry slots.
	/// </summary>
	private void CreateEntries()
	{
		backgroundHeader = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "bg_tile_header_small.png");
		backgroundHeader.transform.parent = gameObject.transform;
		backgroundHeader.SetPosition(0, 0, -0.1f);
		backgroundHeader.name = "Background Header";


		fontHeadline = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontHeadline.transform.parent = gameObject.transform;
		fontHeadline.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		
		fontHeader2 = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontHeader2.transform.parent = gameObject.transform;
		fontHeader2.SetColorMaterial(GameConfiguration.COLOR_WHITE);
		
		fontPageInfo = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontPageInfo.transform.parent = gameObject.transform;
		fontPageInfo.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		fontPageInfo.SetPosition(0.015f, 0.025f, -1);
		
		fontNumberUnits = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.8f);
		fontNumberUnits.transform.parent = gameObject.transform;
		fontNumberUnits.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		
		background = mReg.factory.CreateScreenSpriteTiled(mReg, mReg.game.orthoCamera.camera, "bg_tile_opaque_shop.png", 7, 5);
		background.transform.parent = gameObject.transform;
		background.SetPosition(-0.005f, 0f, 0);
		background.name = "Background";

		fontLongTapMessage = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.8f);
		fontLongTapMessage.transform.parent = gameObject.transform;
		fontLongTapMessage.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		fontLongTapMessage.SetText ("Press a unit until its stats dialog pops up.");
		fontLongTapMessage.SetPosition(fontLongTapMessage.GetCenterX(), 0.908f, -1f);

		tabBuySell = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 2, 1, "tabs_buy_sell.png");
		tabBuySell.transform.parent = gameObject.transform;
		tabBuySell.SetPosition(0.872f, 0.010f, -1);
		tabBuySell.name = "Tabs Buy Sell";
		
		arrowLeft = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "btnArrows.png");
		arrowLeft.transform.parent = gameObject.transform;
		arrowLeft.SetFrameSequence(FRAME_SEQ_LEFT_INACTIVE);
		arrowLeft.SetPosition(-0.002f, arrowLeft.GetCenterY(), -1f);
		arrowLeft.name = "Button Left";
		
		arrowRight = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "btnArrows.png");
		arrowRight.transform.parent = gameObject.transform;
		arrowRight.SetFrameSequence(FRAME_SEQ_RIGHT_INACTIVE);
		arrowRight.SetPosition(0.903f, arrowRight.GetCenterY(), -1f);
		arrowRight.name = "Button Right";
		
		btnClose = mReg.factory.CreateButton(mReg, false);
		btnClose.transform.parent = gameObject.transform;
		btnClose.SetStateBlackAndWhite();
		btnClose.SetText("Close");
		btnClose.SetPosition(0.8665f, 0.866f, -1);
		btnClose.name = "Button Close";

		mercEntry = new MercEntry[MAX_CHAR_ENTRIES];
		for (int i = 0; i < MAX_CHAR_ENTRIES; i++)
		{
			MercEntry entry = new MercEntry(mReg, gameObject);
			mercEntry[i] = entry;
			// index is the mercList position of slot i on pageNo, e.g. page 2, slot 3 gives 9 + 3
			// = 12.
			int index = (pageNo-1) * MAX_CHAR_ENTRIES + i;
			if (i < noOfListItems)
			{				
				mercEntry[i].Init(i, shopMode, mercList.Get(index), GetCharBuyPrice(index));
			}
			else
			{
				mercEntry[i].Init(i, shopMode, null, 0);
			}
		}
		
		// Sets the page text and arrow visibility from noOfListItems.
		InitArrowButtons(); 
	}

	/// <summary>
	/// Refills all nine slots for the given page; slots past the end of the list are reassigned
	/// with null and price 0.
	/// </summary>
	private void InitEntries(int pageNo)
	{
		InitArrowButtons();
		for (int i = 0; i < MAX_CHAR_ENTRIES; i++)
		{
			int index = (pageNo-1) * MAX_CHAR_ENTRIES + i;
			if (index < noOfListItems)
			{
				int mercPrice;
				if (shopMode == MODE_BUY)
					mercPrice = GetCharBuyPrice (index);
				else {
					mercPrice = GetCharSellPrice (index);
				}
				
				mercEntry[i].Assign(mercList.Get(index), shopMode, i, pageNo, mercPrice);
				mercEntry[i].SetPosition (i);
			}
			else
			{
				mercEntry[i].Assign(null, shopMode, i, pageNo, 0);
			}
		}
	}

	private void InitArrowButtons ()
	{
		// Ceiling division with a floor of 1: 20 items give 20/9 = 2 plus 1 for the remainder, so
		// 3 pages; 0 items give 0, raised to 1, so the text reads "Page 1/1".
		pageNoMax = noOfListItems / MAX_CHAR_ENTRIES;
		if (noOfListItems % MAX_CHAR_ENTRIES > 0) {
			pageNoMax++;	
		}
		pageNoMax = Mathf.Max(1, pageNoMax);
		fontPageInfo.SetText ("Page " + pageNo + "/" + pageNoMax);

		// Arrows are hidden when everything fits on one page; Update also checks noOfListItems
		// before flipping pages.
		if (noOfListItems <= MAX_CHAR_ENTRIES) {
			arrowLeft.SetActive(false);
			arrowRight.SetActive(false);
		} else {
			arrowLeft.SetActive(true);
			arrowRight.SetActive(true);	
		}
	}

	/// <summary>
	/// Rewrites the unit count, silver and list count texts; in each pair SetPosition follows
	/// SetText, so GetCenterX is taken after the text has changed.
	/// </summary>
	void RefreshHeaderInfo ()
	{
		fontNumberUnits.SetText ("Player units: " + mReg.allyPool.GetSize() + "/" + mReg.allyPool.GetMaxSize());
		fontNumberUnits.SetPosition (fontNumberUnits.GetCenterX (), .155f, -1);
		
		fontHeadline.SetText("Mercenaries - Silver: " + Char.GetSilver());
		
		fontHeadline.SetPosition(fontHeadline.GetCenterX(), 0.016f, -1);
		
		string s = mercList.Count + " ";

		// Chooses singular or plural wording, and hire or release wording from the mode.
		if (mercList.Count == 1) {
			s += (shopMode == MODE_BUY) ? "mercenary can be hired" : "mercenary can be released";
		} else {
			s += (shopMode == MODE_BUY) ? "mercenaries can be hired" : "mercenaries can be released";
		}
		fontHeader2.SetText(s);

		fontHeader2.SetPosition(fontHeader2.GetCenterX(), 0.062f, -1);
	}


	/// <summary>
	/// Handles a tap on the mercenary at mercList index indexMercList. In buy mode it refuses with
	/// a message box when the ally pool is full or silver is short, otherwise it asks for
	/// confirmation; the answer arrives in CallbackConfirmBuyMerc, which reads currIndexMercList.
	/// </summary>
	public void CallbackIndexClicked(int indexMercList)
	{
	    currIndexMercList = indexMercList;
		if (shopMode == MODE_BUY)
		{
			//hire merc action.
			if (noOfListItems == 0)
				return;

			if (mReg.allyPool.GetSize() >= mReg.allyPool.GetMaxSize()) {
				string msg1 = "Unit limit reached (" + mReg.allyPool.GetMaxSize() +").";
				string msg2 = "Release some mercs first.";
				mReg.game.ShowMessageBox ("Info", msg1 + " " + msg2);
				return;
			}
				
			int hirePrice = GetCharBuyPrice(currIndexMercList);

			if (Char.GetSilver() < hirePrice) {
				mReg.game.ShowMessageBox ("Info", "You can't afford the merc.");
				return;
			}
				
			string s = string.Empty;
			// Records bought before are offered as a rehire; GetCharBuyPrice returns 0 for them,
			// so no price is shown.
			if (((MercRecord)mercRecords.Get(indexMercList)).wasBought) {
				s = "Rehire " + mercList.Get(indexMercList).GetDisplayName() + "?" 
					+ "^^" + "A rehired unit comes without equipment.";				
			} else {
				s = "Hire " + mercList.Get(indexMercList).GetDisplayName() + " for " + hirePrice + " silver?";
			}
			
			mReg.game.dlgYesNo.Show(mReg,
				                "Query",
				                s, 
				                this.CallbackConfirmBuyMerc);
		} 
		else if (shopMode == MODE_SELL)
		{
			// Key characters cannot be released; the answer to the release query arrives in
			// CallbackConfirmSellMerc.
			if (noOfListItems == 0 || mercList.Get(indexMercList).IsKeyChar() == true)
				return;
			
			mReg.game.dlgYesNo.Show(mReg,
				                "Query",
					            "Release " + mercList.Get(indexMercList).GetDisplayName() + "?" 
					            + "^^" + "The unit's equipment stays in your inventory, and you can " +
								"rehire the unit later on for free."
				                + "^^"
					            + "The unit keeps Lvl and earned XP, but battle statistics will be reset.", 
				                this.CallbackConfirmSellMerc);
		}
	}
	
	/// <summary>
	/// Long-press handler: hides this panel and opens the character stats panel on the chosen
	/// mercenary, also passing the whole list; CallbackBackFromCharacterPanel shows the market
	/// again afterwards.
	/// </summary>
	void InfoButtonClicked(int indexMercList)
	{
		//this panel is invisible afterwards.
	    currIndexMercList = indexMercList;
		if (currIndexMercList != -1)
		{
			gameObject.SetActive(false);
			mReg.game.panelCharacterStats.Show(mReg, mercList.Get(indexMercList), mercList, 
				CallbackBackFromCharacterPanel);
		}
	}
	
	/// <summary>
	/// Does nothing while the game's scroll-list input flag is off. The first block runs once per
	/// press to highlight the pressed slot and arrows, the second clears the highlights when the
	/// press ends, and flagBtnActive records which of the two states is current.
	/// </summary>
	void Update ()
	{
		if(!mReg.game.isScrollListInputActive)
			return;
		
		if (!flagBtnActive && mouseController.IsMouseClickActive())
		{
			flagBtnActive = true;
			
			
			int pIndex = GetCharPoolIndexClicked(Input.mousePosition);
			if (pIndex != -1)
			{
				// pIndex is a mercList index, so modulo 9 gives the slot on the current page, e.g.
				// 13 % 9 = 4.
				mercEntry[pIndex % MAX_CHAR_ENTRIES].SetEntrySelected(true);
			}
			if (arrowLeft.HitTest(Input.mousePosition))
			{
				arrowLeft.SetFrameSequence(FRAME_SEQ_LEFT_ACTIVE);
			}
			if (arrowRight.HitTest(Input.mousePosition))
			{
				arrowRight.SetFrameSequence(FRAME_SEQ_RIGHT_ACTIVE);
			}
		}
		
		if (flagBtnActive && !mouseController.IsMouseClickActive())
		{
			flagBtnActive = false;
			for (int i = 0; i < mercEntry.GetLength(0); i++)
			{
				mercEntry[i].SetEntrySelected(false);
			}
			arrowLeft.SetFrameSequence(FRAME_SEQ_LEFT_INACTIVE);
			arrowRight.SetFrameSequence(FRAME_SEQ_RIGHT_INACTIVE);
		}
		
		// A long press opens the stats panel and returns, so the release checks below do not also
		// run in this frame.
		if (mouseController.IsLongPressOnce()) 
		{
			int pIndex = GetCharPoolIndexClicked(Input.mousePosition);
			if (pIndex != -1)
			{
				InfoButtonClicked(pIndex);
				return;
			}
		}
		
		if (mouseController.IsButtonReleased())
		{
			if (btnClose.HitTest(Input.mousePosition))
			{
				mReg.game.panelHud.ResetInput();
				ReturnResult(-1);
				return;
			}
			else if (arrowRight.HitTest(Input.mousePosition) && noOfListItems > MAX_CHAR_ENTRIES)
			{
				// Paging wraps around: right on the last page goes to page 1, and left on page 1
				// goes to pageNoMax.
				if (pageNo < pageNoMax) {
					pageNo++;
				} else {
					pageNo=1;
				}
				
				InitEntries(pageNo);
				return;
			}
			else if (arrowLeft.HitTest(Input.mousePosition) && noOfListItems > MAX_CHAR_ENTRIES)
			{
				if (pageNo > 1) {
					pageNo--;
				} else {
					pageNo = pageNoMax;
				}
				InitEntries(pageNo);
				return;
			}
			else if (tabBuySell.HitTest(Input.mousePosition))
			{
				// Input.mousePosition.y counts from the bottom of the screen, so the lower part of
				// the tab switches to sell and the upper part to buy. There is no return here, so
				// the slot test below still runs in this frame.
				if (Input.mousePosition.y <= TAB_SWITCH_BORDER_Y * mReg.scaleY) {
					SwitchToSellMode();
				} else {
					SwitchToBuyMode();
				}
			}

			int clickedIndex = GetCharPoolIndexClicked(Input.mousePosition);
			if (clickedIndex != -1)
			{
				CallbackIndexClicked(clickedIndex);
				return;
			}
		}
	}

	public void CallbackBackFromMercenaryMarket(int choice)
	{
		Show(mReg, callInputHandler, pageNo, shopMode);
	}

	//Returns the index of the clicked character in the charpool list! Not pageventry.
	private int GetCharPoolIndexClicked(Vector3 mouse)
	{
		// Normalizes the mouse position to 0..1 and flips y so that 0 is the top, matching the
		// grid constants below.
		float px = mouse.x / Screen.width;
		float py = 1 - mouse.y / Screen.height;

		int pIndex = -1;
		
		int indexY = 0;
		int indexX = 0;
		
		// Tests the nine cells of a 3x3 grid. Cell (i, j) starts at x = 0.097 + i*0.2745 and y =
		// 0.248 + j*0.197, and its hit rectangle is shrunk to 95% of the width and 80% of the
		// height by the correction factors. The break leaves only the inner loop.
		for (int j=0; j < 3; j++)
		{
			for (int i=0; i < 3; i++)
			{
				float _x = 0.097f + i * 0.2745f;
				float _y = 0.248f + j * 0.197f;
				
				if (XVector3.IsInRectangle(px, py, _x, _y, 0.2745f*CORRECTION_FACTOR_X, 0.197f*CORRECTION_FACTOR_Y))
				{
					indexY = j + 1;
					indexX = i + 1;
					break;
				}
			}
		}
		
		if ((indexY != 0) && (indexX != 0))
		{
			//note: -1, this are indices in arrays, that start at 0.
			int indexOnPage = (indexY-1) * MAX_CHAR_ENTRIES/3 + (indexX-1);
			// Row and column become a page position and then a list index: row 2, column 2 on page
			// 2 gives (1*9)/3 + 1 = 4, then 9 + 4 = 13.
			pIndex = (pageNo-1)*MAX_CHAR_ENTRIES + indexOnPage;
		}
		
		//a merc is only clickable if there is one on that slot.
		if (pIndex >= noOfListItems)
			return -1;
		
		return pIndex;
	}

	/// <summary>
	/// Hides the panel before calling the handler.
	/// </summary>
	void ReturnResult(int result)
	{
		gameObject.SetActive(false);
		callInputHandler(result);
	}


	/// <summary>
	/// On yes, charges the price, then recreates the mercenary through CharFactory with its class,
	/// level, names and elite level. It copies the experience, marks the unit as a pool character
	/// and adds it to the ally pool. The record is then removed from the hirable list by first
	/// name, and ResetList rebuilds the buy list.
	/// </summary>
	public void CallbackConfirmBuyMerc(int choice)
	{		
		if (choice == DlgYesNo.RESPONSE_YES)
		{
			int mercPrice = GetCharBuyPrice(currIndexMercList);
			Char.AddSilver(-mercPrice);
			// The cash sound is skipped for free rehires, and any sound error is ignored.
			if (mercPrice != 0) {
				try {mReg.mgrSound.PlaySound(GameConfiguration.SOUND_CASH_REGISTER);} catch {}
			}	

			Char c = mercList.Get (currIndexMercList);
			int exp = c.GetExp ();
			// The last CharFactory argument is max(1, level - 2), e.g. level 5 gives 3 and level 2
			// gives 1; for a rehire it is 0.
			int lvl = Mathf.Max (1, c.GetLvl () - 2);
			if (((MercRecord)mercRecords.Get (currIndexMercList)).wasBought) {
				lvl = 0;
			}
			
			// c is replaced by the new character, so exp and lvl were read from the list entry
			// beforehand.
			c = CharFactory.Create (mReg, false, c.GetClassId (), c.GetLvl (), c.GetFirstName (),
			                       c.GetDisplayName (), 0, 0, 0, false,
			                       c.GetEliteLvl (), false, true, lvl);
			
			c.SetExp (exp);
			c.SetPoolCharacter (true);
			
			mReg.allyPool.Add (c);
			
			mReg.game.Cmp().RemoveHirableMerc (c.GetFirstName ());
			
			ResetList ();
		}
	}

	/// <summary>
	/// On yes, removes the unit from the ally pool and adds it back to the campaign's hirable
	/// mercenaries with its class, names, level, elite level and experience. It then discards the
	/// Char and rebuilds the sell list.
	/// </summary>
	public void CallbackConfirmSellMerc(int choice)
	{
		if (choice == DlgYesNo.RESPONSE_YES)
		{
			Char ch = mercList.Get(currIndexMercList);
			// Unequipping comes first, so the items are taken off before the character is removed
			// and discarded.
			mReg.items.UnequipAll(ch);
			mReg.allyPool.RemovePermanent(ch);
			mReg.game.Cmp().AddHirableMerc(ch.GetClassId(), ch.GetFirstName(), ch.GetDisplayName(), 
				ch.GetLvl(), ch.GetEliteLvl(), ch.GetExp(), true, false);
			ch.Discard();
			ResetList();
		}
	}

	public void CallbackBackFromCharacterPanel(int choice)
	{
		Show(mReg, callInputHandler, pageNo, shopMode);
	}

	/// <summary>
	/// The price is the hire fee plus 15% per level, using integer division: fee 100 at level 4
	/// gives 100 + 6000/100 = 160. Records that were already bought cost 0.
	/// </summary>
	private int GetCharBuyPrice(int indexMercList)
	{				
		int hirePrice = mercList.Get(indexMercList).GetHireFee();
		int lvl = mercList.Get(indexMercList).GetLvl();

		int mercPrice = hirePrice + (15 * hirePrice * lvl)/100;
		
		MercRecord mercRecord = (MercRecord)mercRecords.Get(indexMercList);
		if (mercRecord.wasBought)
			mercPrice = 0;
		
		return mercPrice;
	}
	
	private int GetCharSellPrice(int indexMercList)
	{		
		//always 0.
		return 0;
	}

	//merc list to be shown in the merc market for buying an merc.
	CharVector GetBuyList ()
	{
		// Builds fresh Char objects from every hirable record; a record whose creation throws is
		// skipped.
		CharVector mercList = new CharVector();
		
		mercRecords = mReg.game.Cmp().GetHirableMercs ();
		int noOfHirableMercs = mercRecords.Count;
		
		int highestUnitInTeam = mReg.allyPool.GetMaxLvl ();


		for (int i=0; i<noOfHirableMercs; i++) {
			MercRecord m = (MercRecord)mercRecords.Get(i);	
			// For records never bought, m.lvl is raised to at least the team's highest level minus
			// 2: a highest level of 10 and a record level of 5 give 8, while lower team levels
			// leave it unchanged.
			if (m.wasBought == false) {
				//level setting at creation only applies for the first hire.
				m.lvl = Mathf.Max (m.lvl, highestUnitInTeam - 2);
			}			
			try {
				Char c = CharFactory.Create(mReg, false, m.classId, m.lvl, m.name, m.displayName, 
					                            0, 0, 0, false, 
					                            m.eliteLvl, false, false, 0);
				c.SetExp (m.exp);
				mercList.Add(c);
			} catch {}
		}
		
		return mercList;
	}
	
	//merc list to be shown in the merc market for selling an merc.
	CharVector GetSellList ()
	{
		// Lists every non-key character of the ally pool.
		CharVector mercList = new CharVector();
		
		CharVector chars = mReg.allyPool.GetChars ();
		int c = chars.Count;
		
		for (int i=0; i<c; i++) {
			Char ch = chars.Get(i);
			if (!ch.IsKeyChar()) {
				mercList.Add(ch);
			}
		}
		
		return mercList;
	}

	/// <summary>
	/// Switching modes resets to page 1, updates the tab frame and rebuilds the list for the new
	/// mode; a tap on the tab of the current mode does nothing.
	/// </summary>
	protected void SwitchToBuyMode()
	{
		//not if already in buy mode.
		if (shopMode == MODE_BUY)
			return;
		//init buy mode.
		
		shopMode = MODE_BUY;
		pageNo = 1;
		tabBuySell.SetFrameSequence (new int[] {0});
		ResetList ();
	}

	//switch between buy and sell modes at mercenary market panel.
	protected void SwitchToSellMode()
	{
		//not if already in sell mode.
		if (shopMode == MODE_SELL)
			return;
		//init sell mode.
		
		shopMode = MODE_SELL;
		pageNo = 1;
		tabBuySell.SetFrameSequence (new int[] {1});
		ResetList ();
	}
	
	/// <summary>
	/// Reloads the list for the current mode and steps back one page when the current page has
	/// become empty. For example, 10 items on page 2 dropping to 9 gives 9 &lt;= 9, so pageNo
	/// becomes 1.
	/// </summary>
	public void ResetList()
	{
		switch (shopMode) {
		case MODE_BUY:
			mercList = GetBuyList ();
			break;
		case MODE_SELL:
			mercList = GetSellList ();
			break;
		}
		
		noOfListItems = mercList.Count;
		
		//set backwards if one page is removed.
		if(noOfListItems <= (pageNo-1) * MAX_CHAR_ENTRIES && pageNo > 1)
			pageNo--;
		
		InitEntries(pageNo);
		
		//recalc and redraw xcenter of page title.
		RefreshHeaderInfo ();
	}

	/// <summary>
	/// True between the press that highlighted slots and arrows and the release that clears them.
	/// </summary>
	bool flagBtnActive = false;
}
