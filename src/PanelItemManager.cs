/*
 * Shows a scrolling item panel with three tabbed modes: equip and sell list the shared unused
 * inventory, and buy lists vendor stock. Show must be called first; on the first call it builds
 * the sprites, buttons and a fixed pool of row entries, and later calls reuse them. The scroll
 * list camera reports scrolling and clicks back through CallbackTopIndexChange and
 * CallbackIndexClicked. Dialogs and the item assignment panel report back through callbacks that
 * turn input on again and rebuild the list with ResetList. Update polls mouse releases only while
 * isInputActive is set, and Close hides the panel and passes -1 to the delegate given to Show.
 */
using UnityEngine;


public class PanelItemManager : MonoBehaviour {

	/// <summary>
	/// shopMode holds one of these values; ResetList loads vendor stock for MODE_BUY and the
	/// inventory for the other two.
	/// </summary>
	public const byte MODE_BUY = 1;
	public const byte MODE_EQUIP = 2;
	public const byte MODE_SELL = 3;
	
	// Background
	private ScreenSprite background;
	private ScreenSprite backgroundHeader;

	//Buttons
	private Button btnClose;
	private Button btnSellAll;
	private Button btnOptimizeAll;
	private Button btnSort;
	
	// Tabs Buy /Sell
	private ScreenSprite tabBuySell;
	/// <summary>
	/// Screen-pixel borders on the tab sprite, scaled by mReg.scaleY in Update: a release at or
	/// above the upper border picks buy, at or below the lower border picks sell, and anything
	/// between picks equip.
	/// </summary>
	private float TAB_SWITCH_BORDER_Y_UPPER = 563;
	private float TAB_SWITCH_BORDER_Y_LOWER = 495;
	
	private FontBasic fontSilver;
	private FontBasic fontItemComparison;

	
	private GUICallbackDelegate callInputHandler = null; 
	private SystemRegistry mReg;
	private bool flagInitialized = false;
	/// <summary>
	/// Pool of visibleListSize row entries that are reassigned to different items as the list
	/// scrolls, so rows are never created per item.
	/// </summary>
	private FlexList visibleListEntries;
	private int visibleListSize = 0;
	private int noOfListItems = 0;
	/// <summary>
	/// A click only acts on an item when it hits the same index as the click before it; the first
	/// click just selects the item and updates the comparison line.
	/// </summary>
	private int clickedIndex = 0;
	private int previouslyClickedIndex = 0;
	private FlexList itemList;
	private byte shopMode = MODE_EQUIP;
	/// <summary>
	/// Cleared while a confirmation dialog or message is open so that Update ignores clicks until
	/// the dialog's callback sets it again.
	/// </summary>
	private bool isInputActive;
	private Item cursoredItem = null;
	/// <summary>
	/// Vendor catalog passed to GetVendorItemsSpecial; the Sort button cycles it through 13 to 16.
	/// </summary>
	private byte itemCatalogId = 13;
	private int topIndex = 0;
	/// <summary>
	/// When null, the comparison line searches all allies for the one the cursored item improves;
	/// otherwise it compares only against this character.
	/// </summary>
	private Char charPanelCalledFor = null;
	private Char charBetterItemCursored = null;
	protected MouseController mouseController = new MouseController();

	/// <summary>
	/// Always opens in equip mode on the inventory list. itemList and noOfListItems are set before
	/// CreateEntries because that method reads them to fill the first rows.
	/// </summary>
	public void Show(SystemRegistry reg, Char _charPanelCalledFor, GUICallbackDelegate callbackFunction) {
		mReg = reg;
		charPanelCalledFor = _charPanelCalledFor;
		shopMode = MODE_EQUIP;
		topIndex = 0;
		itemList = GetSellItems();
		noOfListItems = itemList.Count;
		isInputActive = true;
		if(!flagInitialized) {
			CreateEntries();
			flagInitialized = true;
		} else {
			// When reused, the pooled rows are repositioned and the equip background is restored,
			// since the previous session may have closed in buy or sell mode.
			InitEntries(0);
			background.ChangeMaterial(mReg.factory.GetMaterial("bg_tile_non_fight.png"));
		}


		tabBuySell.SetFrameSequence(new int[]{1});
		charBetterItemCursored = null;
		AdjustSilverDisplay();
		fontItemComparison.SetText(string.Empty);
		this.gameObject.SetActive(true);
		btnSellAll.SetActive(false);
		btnSort.SetActive(false);
		btnOptimizeAll.SetActive(true);
		mReg.game.isScrollListInputActive = true;
		reg.game.scrollListCamera.SetActive(true);
		reg.game.scrollListCamera.Init(reg, noOfListItems, ItemEntry.GetHeight(), CallbackTopIndexChange, CallbackIndexClicked);
		mouseController.Reset();
		callInputHandler = callbackFunction;
		// With previouslyClickedIndex at 0, item 0 counts as already selected, so a single click
		// on it acts on it right away.
		previouslyClickedIndex = 0;
		AdjustItemHeaderDisplay(0);
	}
	
	/// <summary>
	/// Called after the item assignment panel closes; rebuilds the list while keeping the previous
	/// selection, because the assignment may have removed the item from the inventory.
	/// </summary>
	public void Reshow() {
		this.gameObject.SetActive(true);
		mReg.game.isScrollListInputActive = true;
		mReg.game.scrollListCamera.SetActive(true);
		ResetList(clickedIndex);
		isInputActive = true;
		mouseController.Reset();
	}

	private void CreateEntries() {

		background = mReg.factory.CreateScreenSpriteTiled(mReg, mReg.game.orthoCamera.camera, "bg_tile_non_fight.png", 7,5);
		background.transform.parent = this.gameObject.transform;
		background.SetPosition(-0.005f, 0,0);
		background.name = "Background";

		backgroundHeader = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "bg_tile_header_small.png");
		backgroundHeader.transform.parent = this.gameObject.transform;
		backgroundHeader.SetPosition(0,0,-0.1f);
		backgroundHeader.name = "Background Header";
		
		tabBuySell = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 3, 1, "tabs_buy_inv.png");
		tabBuySell.transform.parent = this.gameObject.transform;
		tabBuySell.SetPosition(0.872f, 0.008f,-1);
		tabBuySell.name = "Tabs Buy Sell";


		btnClose = mReg.factory.CreateButton(mReg, false);	
		btnClose.transform.parent = this.gameObject.transform;
		btnClose.SetStateBlackAndWhite();
		btnClose.SetText("Close");
		btnClose.SetPosition(0.8665f, 0.866f, -1);
		btnClose.name = "Button Close";
		
		btnOptimizeAll = mReg.factory.CreateButton(mReg, false);	
		btnOptimizeAll.transform.parent = this.gameObject.transform;
		btnOptimizeAll.SetStateBlackAndWhite();
		btnOptimizeAll.SetText("Optimize");
		btnOptimizeAll.SetPosition(btnOptimizeAll.GetCenterX(), 0.866f, -1);
		btnOptimizeAll.name = "Optimize All";
		
		btnSort = mReg.factory.CreateButton(mReg, false);	
		btnSort.transform.parent = this.gameObject.transform;
		btnSort.SetStateBlackAndWhite();
		btnSort.SetText("Sort");
		btnSort.SetPosition(0.001f, 0.866f, -1);
		btnSort.name = "Sort";
		btnSort.SetActive(false);
		
		btnSellAll = mReg.factory.CreateButton(mReg, false);	
		btnSellAll.transform.parent = this.gameObject.transform;
		btnSellAll.SetStateBlackAndWhite();
		btnSellAll.SetText("Sell All");
		btnSellAll.SetPosition(btnSellAll.GetCenterX(), 0.866f, -1);
		btnSellAll.name = "Sell All";
		

		fontSilver = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontSilver.transform.parent = this.gameObject.transform;
		fontSilver.SetColorMaterial(GameConfiguration.COLOR_TEXT);


		fontItemComparison = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontItemComparison.scale = 0.85f;
		fontItemComparison.transform.parent = this.gameObject.transform;

		
		// Create item entries
		visibleListSize = (int) Mathf.Ceil(1 / ItemEntry.GetHeight()) + 1;
		visibleListEntries = new FlexList();
		for(int i=0; i<visibleListSize; i++) {
			ItemEntry entry = new ItemEntry(mReg, this.gameObject);
			// Rows with no item are created at -10, using item 0 as a placeholder when one exists
			// and null when the list is empty.
			if(noOfListItems == 0) {
				entry.Create(-10, null, shopMode, charPanelCalledFor, true);
			} else if (i >= noOfListItems) {
				entry.Create(-10, (Item)itemList[0], shopMode, charPanelCalledFor, true);
			} else {
				entry.Create(i, (Item)itemList[i], shopMode, charPanelCalledFor, true);
			}
			visibleListEntries.Add(entry);	
		}
	}	
	
	
	/// <summary>
	/// Row i shows item startIndex + i at height (startIndex + i) * row height; rows past the end
	/// of the list are moved off screen.
	/// </summary>
	private void InitEntries(int startIndex) {
		int size = visibleListEntries.Count;
		for(int i=0; i<size; i++) {
			ItemEntry entry = ((ItemEntry)visibleListEntries[i]);
			if(startIndex + i >= noOfListItems) {
				entry.SetPosition(GUIContext.OUTSIDE_THE_SCREEN, shopMode, true);
			} else if (i >= noOfListItems) {
				entry.SetPosition(-10, shopMode, true);
			} else {
				entry.Assign((Item) itemList[startIndex + i], shopMode, charPanelCalledFor, true);
				entry.SetPosition((startIndex + i) * ItemEntry.GetHeight(), shopMode, true);
			}
		}
	}
	

	public void CallbackTopIndexChange(int newTopIndex) {
		topIndex = newTopIndex;
		InitEntries(newTopIndex);
	}

	/// <summary>
	/// Called by the scroll list camera with the list index that was clicked.
	/// </summary>
	public void CallbackIndexClicked(int _clickedIndex) {

		clickedIndex = _clickedIndex;
		AdjustItemHeaderDisplay(clickedIndex);
		if(previouslyClickedIndex != clickedIndex) {
			previouslyClickedIndex = clickedIndex;
			return;
		} else {		
			if(shopMode == MODE_BUY) {
				isInputActive = false;
				cursoredItem = (Item) itemList[clickedIndex];
				// Uses the shared silver total from Char; both dialogs call back to turn input on
				// again.
				if(Char.GetSilver() < cursoredItem.price) {
					mReg.game.dlgMessage.Show(mReg, "Info", "You can't afford this item.",4, CallbackCantAfford);		
				} else {
					mReg.game.dlgYesNo.Show(mReg, "Query", "Buy " + cursoredItem.name + "?", CallbackConfirmBuy);	
				}
			} else if (shopMode == MODE_EQUIP) {
				if(noOfListItems == 0) {
					return;
				}
				cursoredItem = (Item) itemList[clickedIndex];
				if(cursoredItem != null) {
					mReg.game.scrollListCamera.SetActive(false);
					this.gameObject.SetActive(false);
					// Hides this panel and the scroll camera while the assignment panel is open;
					// its callback calls Reshow.
					mReg.game.panelItemAssignment.Show(mReg, CallbackPanelItemAssignment, cursoredItem);
				}
			} else if (shopMode == MODE_SELL) {
				if(noOfListItems == 0) {
					return;
				}
				cursoredItem = (Item) itemList[clickedIndex];
				isInputActive = false; 
				// The sell price uses integer division, for example a price of 250 at 40 per cent
				// gives 100 silver; CallbackConfirmSell credits the same formula, so the offer and
				// the payout match.
				mReg.game.dlgYesNo.Show(mReg, "Query", "Sell " + cursoredItem.name + " for " + (cursoredItem.price * GameConfiguration.SELL_PER_CENT / 100) + " silver?", CallbackConfirmSell);	
			}
		}
	}
	
	private void CallbackPanelItemAssignment(int dummy) {
		Reshow();
	}
	
	public void CallbackConfirmSell(int choice) {
		if(choice == DlgYesNo.RESPONSE_YES) {
			// The item is removed by type and level, not by list position. ResetList then keeps
			// clickedIndex and moves it back if the list has become shorter.
			mReg.items.RemoveItemFromInventory(cursoredItem.type, cursoredItem.lvl);
			try {mReg.mgrSound.PlaySound(GameConfiguration.SOUND_CASH_REGISTER);} catch {}
			
			Char.AddSilver(cursoredItem.price * GameConfiguration.SELL_PER_CENT / 100);
			AdjustSilverDisplay();
			ResetList(clickedIndex);
		} 
		
		isInputActive = true;
	}
	public void CallbackCantAfford(int dummy) {
		isInputActive = true;
	}
	public void CallbackConfirmBuy(int choice) {
		if(choice == DlgYesNo.RESPONSE_YES) {
			// Silver is deducted before the item is added, and the new item is then opened
			// straight in the assignment panel.
			Char.AddSilver(-cursoredItem.price);
			mReg.items.AddItemToInventory(cursoredItem.type, cursoredItem.lvl, cursoredItem.classAbility);
			try {mReg.mgrSound.PlaySound(GameConfiguration.SOUND_CASH_REGISTER);} catch {}
			AdjustSilverDisplay();
			InitEntries(topIndex);
			
			mReg.game.scrollListCamera.SetActive(false);
			this.gameObject.SetActive(false);
			mReg.game.panelItemAssignment.Show(mReg, CallbackPanelItemAssignment, cursoredItem);
			isInputActive = true;
		} else {
			isInputActive = true;
		}
	}
	
	/// <summary>
	/// Finds the equipment slot for the item's type; if it is occupied, the worn item goes back to
	/// the inventory and is unequipped before the new item is taken from the inventory and
	/// equipped.
	/// </summary>
	private void EquipItem(Char chr, Item itemToEquip) {
		byte itemType = itemToEquip.type;
		if(chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].type != Item.TYPE_NONE) {
			mReg.items.AddItemToInventory(chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].type, chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].lvl, chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].classAbility);
			mReg.items.UnequipItem(chr, chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].type, chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].lvl);
		}
		if(itemToEquip != null) {
			mReg.items.RemoveItemFromInventory(itemToEquip.type, itemToEquip.lvl);			
			mReg.items.EquipItem(chr, itemToEquip.type, itemToEquip.lvl);
		}	
	}
	
	/// <summary>
	/// Asks only when there is something to sell. Both scroll and panel input stay off until
	/// CallbackConfirmSellAll answers.
	/// </summary>
	private void SellAll() {
		if(noOfListItems == 0) {
			return;
		}
		int totalValue = mReg.items.GetTotalPriceForAllStandardItems(itemList);
		if(totalValue == 0) {
			mReg.game.ShowMessageBox(string.Empty, "No standard items for sale.");
			return;
		}
		mReg.game.isScrollListInputActive = false;
		isInputActive = false;
		mReg.game.dlgYesNo.Show(mReg, "Query", "Sell all unused standard items for " + mReg.items.GetTotalPriceForAllStandardItems(itemList) + " silver? " +
		                        		"^^(Rare and legendary items have to be sold individually)", CallbackConfirmSellAll);	
	}
	
	/// <summary>
	/// Allies are sorted by the current sort option first, so earlier allies get the first pick of
	/// unused items; the loop stops early once no unused items are left.
	/// </summary>
	private void OptimizeAll() {
		if(itemList.Count == 0) {
			return;
		}
		mReg.allyPool.ApplyCurrenSortAlgorithm(GameOptions.currentSortAlgorithm);
		int size = mReg.allyPool.GetSize();
		for(int i=0; i<size; i++) {
			if(mReg.items.GetNoOfUnequipedItems() == 0) {
				break;
			}
			mReg.items.OptimizeBestStats(mReg.allyPool.GetChar(i));
		}
		ResetList(0);
	}
	
	public void CallbackConfirmSellAll(int choice) {
		if(choice == DlgYesNo.RESPONSE_YES) {
			try {mReg.mgrSound.PlaySound(GameConfiguration.SOUND_CASH_REGISTER);} catch {}
			// The silver credited is whatever SellAllStandardItems returns, not the total shown in
			// the dialog.
			Char.AddSilver(mReg.items.SellAllStandardItems(itemList));
			AdjustSilverDisplay();
			ResetList(0);	
			// -1 makes AdjustItemHeaderDisplay return at once, leaving the comparison line that
			// ResetList cleared.
			AdjustItemHeaderDisplay(-1);
		}
		mReg.game.isScrollListInputActive = true;
		isInputActive = true;
	}
	
	private FlexList GetBuyItems() {
		// Vendor items go up to one level above the strongest ally, capped at the item maximum;
		// for example, a highest ally level of 4 gives level 5.
		int maxLvl = Mathf.Min(ItemSpec.ITEM_MAX_LEVEL, mReg.allyPool.GetMaxLvl() + 1);
		return mReg.items.GetVendorItemsSpecial(maxLvl, itemCatalogId, true, true);
	}
	
	private FlexList GetSellItems() {
		return mReg.items.GetAllInventoryItems(0,0);
	}

	/// <summary>
	/// Fills the top line: in equip mode it shows a header, and in the other modes it shows the
	/// shared silver total.
	/// </summary>
	private void AdjustSilverDisplay() {
		string s = "All unused items - ";
		if(charPanelCalledFor != null) {
			s = charPanelCalledFor.GetDisplayName();
		}
		if(shopMode == MODE_EQUIP) {
			s += "Suggested optimization:";
		} else {
			s += "Silver: " + Char.GetSilver();
		}
		fontSilver.SetText(s);
		fontSilver.SetPosition(fontSilver.GetCenterX(), 0.016f, -1);
	}
	
	/// <summary>
	/// Does nothing for a negative index or an empty list. Otherwise it shows the attribute change
	/// the item at that index gives, either for the best improved ally or for charPanelCalledFor,
	/// colored by that change.
	/// </summary>
	private void AdjustItemHeaderDisplay(int clickedIndex) {
		if((clickedIndex < 0) || (noOfListItems == 0)) {
			return;
		}
		string s = string.Empty;
		if(charPanelCalledFor == null) {
			charBetterItemCursored = mReg.items.GetCharNameForItemImprovement(mReg.allyPool.GetChars(), (Item) itemList[clickedIndex]);
			if(charBetterItemCursored == null) {
				s = "No improvement";
				fontItemComparison.SetColorMaterial(GameConfiguration.COLOR_WHITE);
			} else {
				s = charBetterItemCursored.GetDisplayName();
				s = s + ": " + mReg.items.GetAttributeDeltaInfo(charBetterItemCursored, (Item) itemList[clickedIndex]);
			}
		} else {
			charBetterItemCursored = charPanelCalledFor;
			s = charBetterItemCursored.GetDisplayName();		
			string tmp = mReg.items.GetAttributeDeltaInfo(charBetterItemCursored, (Item) itemList[clickedIndex]);
			if(tmp.Length == 0) {
				tmp = "No change";
			}
			s = s + ": " + tmp;
		}
		fontItemComparison.SetText(s);
		fontItemComparison.SetPosition(fontItemComparison.GetCenterX(), 0.064f, -1);
		if(charBetterItemCursored != null) {
			fontItemComparison.SetColorMaterial(mReg.items.GetAttributeDelatColor(charBetterItemCursored, (Item) itemList[clickedIndex]));
		}
	}
	
	/// <summary>
	/// Each mode switch does nothing if the panel is already in that mode, and it updates the
	/// background, buttons and tab frame before reloading.
	/// </summary>
	protected void SwitchToBuyMode() {
		if(shopMode == MODE_BUY) {
			return;
		}
		shopMode = MODE_BUY;
		background.ChangeMaterial(mReg.factory.GetMaterial("bg_tile_opaque_shop.png"));
		btnSellAll.SetActive(false);
		btnOptimizeAll.SetActive(false);
		btnSort.SetActive(true);


		tabBuySell.SetFrameSequence(new int[]{0});
		ResetList(0);
		AdjustSilverDisplay();
	}
	
	protected void SwitchToEquipMode() {
		if(shopMode == MODE_EQUIP) {
			return;
		}
		// Equip and sell show the same inventory list, so switching between them only redraws the
		// rows at the current scroll position; coming from buy reloads the inventory from the top.
		bool switchFromSell = shopMode == MODE_SELL;
		shopMode = MODE_EQUIP;
		background.ChangeMaterial(mReg.factory.GetMaterial("bg_tile_non_fight.png"));
		btnOptimizeAll.SetActive(true);
		btnSellAll.SetActive(false);
		btnSort.SetActive(false);


		tabBuySell.SetFrameSequence(new int[]{1});
		if(switchFromSell) {
			InitEntries(topIndex);
		} else {
			ResetList(0);
		}
		AdjustSilverDisplay();
	}
	
	protected void SwitchToSellMode() {
		if(shopMode == MODE_SELL) {
			return;
		}
		bool switchFromEquip = shopMode == MODE_EQUIP;
		shopMode = MODE_SELL;
		background.ChangeMaterial(mReg.factory.GetMaterial("bg_tile_opaque_shop.png"));
		btnOptimizeAll.SetActive(false);
		btnSellAll.SetActive(true);
		btnSort.SetActive(false);


		tabBuySell.SetFrameSequence(new int[]{2});
		if(switchFromEquip) {
			InitEntries(topIndex);
		} else {
			ResetList(0);
		}
		AdjustSilverDisplay();
	}
	

	/// <summary>
	/// Reloads the list for the current mode and keeps the selection inside it. For example, with 8
	/// pooled rows and 5 items left after a sale, a request for index 5 becomes index 4 with the
	/// top at 0.
	/// </summary>
	public void ResetList(int newSelectedIndex) { 
		switch(shopMode) {
			case MODE_BUY: 
				itemList = GetBuyItems(); 
				break;
			case MODE_EQUIP: 
			case MODE_SELL: 
			default: 
				itemList = GetSellItems(); 
				break;
		}
		noOfListItems = itemList.Count;
		fontItemComparison.SetText(string.Empty);

		
	
		// Index 0 also scrolls back to the top of the list.
		if(newSelectedIndex == 0) { // Reset to bottom		
			topIndex = 0; 
			clickedIndex = 0;
		} else { 
			clickedIndex = newSelectedIndex;
			if(noOfListItems <= (visibleListSize - 1)) { // List is smaller than viewable area
				if(topIndex > 0) {
					clickedIndex -= 1;
				}
				topIndex = 0;
				if(newSelectedIndex >= noOfListItems) {
					clickedIndex = noOfListItems - 1;
				}
			} else if((topIndex > noOfListItems - visibleListSize + 1) && (clickedIndex > noOfListItems - visibleListSize)) { // At the end of the list
				if(topIndex > 0) {
					topIndex -= 1;
				}
				if(newSelectedIndex > 0) {
					clickedIndex = newSelectedIndex - 1;
				}
			}	
		}
	
		InitEntries(topIndex);
		// The scroll camera must learn the new count and positions, or its scrolling and clicks
		// would use the old list length.
		mReg.game.scrollListCamera.Reset(noOfListItems, topIndex, clickedIndex);
		if(noOfListItems > 0) {
			previouslyClickedIndex = clickedIndex; 
			AdjustItemHeaderDisplay(clickedIndex);
		} else {
			// -1 matches no index, so the next click on an empty list only selects. The call below
			// then returns at once because the list is empty.
			previouslyClickedIndex = -1;
			AdjustItemHeaderDisplay(1);
		}
	}


	void Update() {
		if (!isInputActive) {
			return;
		}
		// A release on the tabs switches mode first; the buttons are still tested on that same
		// release.
		if(mouseController.IsButtonReleased()) {
			if(tabBuySell.HitTest(Input.mousePosition)) {
				if(Input.mousePosition.y >= TAB_SWITCH_BORDER_Y_UPPER * mReg.scaleY) {
					SwitchToBuyMode();
				} else if(Input.mousePosition.y <= TAB_SWITCH_BORDER_Y_LOWER * mReg.scaleY) {
					SwitchToSellMode();
				} else {
					SwitchToEquipMode();
				}
			}
			if(btnClose.HitTest(Input.mousePosition)) {
				ReturnResult(-1);
				return;
			} else if(btnSort.HitTest(Input.mousePosition)) {
				// Cycles 13, 14, 15, 16 and back to 13, then reloads the vendor list from the top.
				itemCatalogId++;
				if(itemCatalogId > 16) {
					itemCatalogId = 13;
				}
				ResetList(0);
				return;
			} else if(shopMode == PanelItemManager.MODE_EQUIP && btnOptimizeAll.HitTest(Input.mousePosition)) {
				try {
					mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK);
				} catch {
				}
				OptimizeAll();
			} else if((shopMode == PanelItemManager.MODE_SELL) && btnSellAll.HitTest(Input.mousePosition)) {
				try {
					mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK);
				} catch {}
				SellAll();
				return;
			}
		}
	}

	/// <summary>
	/// The panel and scroll camera are hidden before the caller's handler runs, so the handler can
	/// show other screens.
	/// </summary>
	private void ReturnResult(int result) {
		mReg.game.scrollListCamera.SetActive(false);
		this.gameObject.SetActive(false);			
		callInputHandler(result);		
	}
}
