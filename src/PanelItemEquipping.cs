/*
 * Runs a scrolling item list for equipping, buying and selling, either for one character or, when
 * charPanelCalledFor is null, for all units. Show loads the equip list, builds a pooled set of
 * ItemEntry rows once and hands the list size and two callbacks to the shared scrollListCamera,
 * which reports scrolling and clicks back. Update polls mouse releases for the tabs and buttons,
 * and yes/no dialogs answer through the Confirm callbacks. isInputActive is cleared before each
 * dialog and set again in its callback, and ResetList keeps itemList, noOfListItems, topIndex and
 * clickedIndex in step with the scroll camera.
 */
using UnityEngine;

public class PanelItemEquipping : MonoBehaviour 
{
	/// <summary>
	/// Values stored in shopMode; equip and sell both list inventory plus equipped items, buy lists
	/// vendor stock.
	/// </summary>
	public const byte MODE_BUY = 1;
	public const byte MODE_EQUIP = 2;
	public const byte MODE_SELL = 3;
	
	private ScreenSprite background;
	private ScreenSprite backgroundHeader;
	
	private Button btnClose;
	
	private Button btnSellAll;
	private Button btnOptimize;
	private Button btnSort;
	
	private ScreenSprite tabBuySell;

	private FontBasic fontSilver;
	private FontBasic fontItemComparison;
	
	private GUICallbackDelegate callInputHandler;
	
	private SystemRegistry mReg;

	private bool flagInitialized = false;
	
	/// <summary>
	/// Pool of reused rows; only visibleListSize rows exist whatever the list length, and
	/// InitEntries reassigns them when scrolling.
	/// </summary>
	private FlexList visibleListEntries;
	private int visibleListSize;

	private int noOfListItems = 0;	
	private int clickedIndex = 0;
	/// <summary>
	/// Last selected row, so a second click on the same row acts on it; set to -1 when the list is
	/// empty.
	/// </summary>
	private int previouslyClickedIndex = 0;
	
	private FlexList itemList;
	private byte itemCatalogId;

	private byte shopMode;
	
	private bool isInputActive;

	protected MouseController mouseController = new MouseController();

	/// <summary>
	/// Item picked by the last acting click; the confirm callbacks read it after their dialog
	/// closes.
	/// </summary>
	private Item cursoredItem;
	
	protected int sortOrder = 1;

	private int topIndex;
	
	/// <summary>
	/// Tab boundaries in unscaled screen pixels; Update multiplies them by mReg.scaleY before
	/// comparing with the mouse y.
	/// </summary>
	private float TAB_SWITCH_BORDER_Y_UPPER = 563.0f;
	private float TAB_SWITCH_BORDER_Y_LOWER = 495.0f;
	
	private Char charPanelCalledFor;
	/// <summary>
	/// Character the header compares the selected item against, set by AdjustItemHeaderDisplay;
	/// equip and buy actions use it as the target and leave equipment alone when it is null.
	/// </summary>
	private Char charBetterItemCursored;
	
	public void Show(SystemRegistry reg, byte _itemCatalogId, 
					 Char _charPanelCalledFor, GUICallbackDelegate callbackFunction, 
					 int _sortOrder)
	{	
		mReg = reg;
		itemCatalogId = _itemCatalogId;
		charPanelCalledFor = _charPanelCalledFor;

		// Every Show starts in equip mode, so the inventory list is loaded before rows are built
		// or refreshed.
		shopMode = MODE_EQUIP;
		topIndex = 0;
		sortOrder = _sortOrder;

		itemList = GetSellItems();
		noOfListItems = itemList.Count;
		
		isInputActive = true;
		
		// The first Show builds rows from itemList; later calls reuse them and restore the equip
		// background that buy or sell mode may have swapped in.
		if (flagInitialized == false)
		{
			CreateEntries();
			flagInitialized = true;
		}
		else
		{
			InitEntries(0);
			background.ChangeMaterial(mReg.factory.GetMaterial("bg_tile_non_fight.png"));
		}
		
		// Frame 1 of the three-frame tab strip marks equip; buy uses frame 0 and sell frame 2.
		tabBuySell.SetFrameSequence(new int[] {1});
		
		charBetterItemCursored = null;
		
		AdjustSilverDisplay();
		fontItemComparison.SetText(string.Empty);

		this.gameObject.SetActive(true);
		btnSellAll.SetActive(false);
		btnOptimize.SetActive(true);
		btnSort.SetActive(false);
		
		mReg.game.isScrollListInputActive = true;
		reg.game.scrollListCamera.SetActive(true);
		// The scroll camera owns scrolling and row hit detection and reports back through these
		// two callbacks.
		reg.game.scrollListCamera.Init(reg, noOfListItems, ItemEntry.GetHeight(),
										new GUICallbackDelegate(CallbackTopIndexChange),
										new GUICallbackDelegate(CallbackIndexClicked));

		mouseController.Reset();
		
		callInputHandler = callbackFunction;
		
		// Starting at 0 means a first click on row 0 acts at once, while any other row first needs
		// a selecting click.
		previouslyClickedIndex = 0;
		
		AdjustItemHeaderDisplay(0);
	}
	
	private void CreateEntries()
	{
		backgroundHeader = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "bg_tile_header_small.png");
		backgroundHeader.transform.parent = this.gameObject.transform;
		backgroundHeader.SetPosition(0, 0, -0.1f);
		backgroundHeader.name = "Background Header";

		background = mReg.factory.CreateScreenSpriteTiled(mReg, mReg.game.orthoCamera.camera, "bg_tile_non_fight.png", 7, 5);
		background.transform.parent = this.gameObject.transform;
		background.SetPosition(-0.005f, 0, 0);
		background.name = "Background";
		
		tabBuySell = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 3, 1, "tabs_buy_inv.png");
		tabBuySell.transform.parent = this.gameObject.transform;
		tabBuySell.SetPosition(0.872f, 0.008f, -1.0f);
		tabBuySell.name = "Tabs Buy Sell";
		
		btnClose = mReg.factory.CreateButton(mReg, false);
		btnClose.transform.parent = this.gameObject.transform;
		btnClose.SetStateBlackAndWhite();
		btnClose.SetText("Close");
		btnClose.SetPosition(0.8665f, 0.866f, -1.0f);
		btnClose.name = "Button Close";
		
		btnOptimize = mReg.factory.CreateButton(mReg, false);
		btnOptimize.transform.parent = this.gameObject.transform;
		btnOptimize.SetStateBlackAndWhite();
		btnOptimize.SetText("Optimize");
		btnOptimize.SetPosition(btnOptimize.GetCenterX(), 0.866f, -1.0f);
		btnOptimize.name = "Optimize";

		btnSort = mReg.factory.CreateButton(mReg, false);
		btnSort.transform.parent = this.gameObject.transform;
		btnSort.SetStateBlackAndWhite();
		btnSort.SetText("Sort");
		btnSort.SetPosition(0.001f, 0.866f, -1.0f);
		btnSort.name = "Sort";
		btnSort.SetActive(false);
		
		btnSellAll = mReg.factory.CreateButton(mReg, false);
		btnSellAll.transform.parent = this.gameObject.transform;
		btnSellAll.SetStateBlackAndWhite();
		btnSellAll.SetText("Sell all", "unused");
		btnSellAll.SetPosition(btnSellAll.GetCenterX(), 0.866f, -1.0f);
		btnSellAll.name = "Sell All";

		fontSilver = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f); 		
		fontSilver.transform.parent = this.gameObject.transform;
		fontSilver.SetColorMaterial(GameConfiguration.COLOR_BLACK);
		
		fontItemComparison = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera); 		
		fontItemComparison.scale = 0.85f;
		fontItemComparison.transform.parent = this.gameObject.transform;
				
		// Enough rows to cover one screen height plus one for a partly visible row; with a row
		// height of 0.15, Ceil(6.67) + 1 gives 8 rows.
		visibleListSize = (int)Mathf.Ceil(1.0f / ItemEntry.GetHeight()) + 1;
		visibleListEntries = new FlexList();
		
		for (int i = 0; i < visibleListSize; i++)
		{		
			ItemEntry itemEntry = new ItemEntry(mReg, this.gameObject);
		
			// Rows with no matching item are created at index -10; with a non-empty list those
			// surplus rows still get item 0 assigned.
			if (noOfListItems == 0)
			{
				itemEntry.Create(-10, null, shopMode, charPanelCalledFor, false);
			}
			else
			{
				if (i >= noOfListItems)
				{
					itemEntry.Create(-10, (Item)itemList[0], shopMode, charPanelCalledFor, false);
				}
				else
				{
					itemEntry.Create(i, (Item)itemList[i], shopMode, charPanelCalledFor, false);
				}
			}
			visibleListEntries.Add(itemEntry);
		}
	}

	private void InitEntries(int startIndex)
	{
		int size = visibleListEntries.Count;

		for (int i = 0; i < size; i++)
		{
			ItemEntry itemEntry = (ItemEntry)visibleListEntries[i];

			// Rows past the list end go to position -1; the rest show item startIndex + i at its
			// absolute offset, e.g. startIndex 3 puts row 0 at 3 * GetHeight().
			if (startIndex + i < noOfListItems)
			{				
				if (i <noOfListItems)
				{
					itemEntry.Assign((Item)itemList[startIndex + i], shopMode, charPanelCalledFor, false);
					itemEntry.SetPosition((startIndex + i) * ItemEntry.GetHeight(), shopMode, false);
				}
				else
				{
					itemEntry.SetPosition(-10, shopMode, false);
				}
			}
			else
			{
				itemEntry.SetPosition(-1, shopMode, false);
			}
		}
	}

	public void CallbackTopIndexChange(int newTopIndex)
	{
		// topIndex is kept so later refreshes redraw the same scroll window.
		topIndex = newTopIndex;
		InitEntries(newTopIndex);
	}
	
	public void CallbackIndexClicked(int _clickedIndex)
	{
		clickedIndex = _clickedIndex;
		
		// Every click updates the header and charBetterItemCursored first, so the action below
		// targets the character just shown.
		AdjustItemHeaderDisplay(clickedIndex);
		
		// A click on a new row only selects it; a second click on the same row performs the mode's
		// action. Clicks on 2 then 2 act, 2 then 5 only move the selection.
		if (previouslyClickedIndex != clickedIndex)
		{
			previouslyClickedIndex = clickedIndex;
			return;
		}
		switch (shopMode)
		{
			case MODE_BUY:
				
				isInputActive = false; // will be reactivated at different places
				
				cursoredItem = (Item)itemList[clickedIndex];
				
				// Silver is one shared pool read through Char.GetSilver and is checked before
				// asking, so the buy callback deducts without checking again.
				if (Char.GetSilver() < cursoredItem.price)
				{
					mReg.game.dlgMessage.Show(mReg, "Info", "You can't afford this item.", GameConfiguration.COLOR_BLACK, 
					                          new GUICallbackDelegate(CallbackCantAfford));
				}
				else
				{
					mReg.game.dlgYesNo.Show(mReg, "Query", "Buy and equip " + cursoredItem.name + "?", 
				                    new GUICallbackDelegate(CallbackConfirmBuy));
				}
				break;
				
			case MODE_EQUIP:
				
				if (noOfListItems == 0)
					return;
				
				cursoredItem = (Item)itemList[clickedIndex];

				// Equipping needs a target from the header; when no ally would improve, it stays
				// null and the click does nothing. An equipped item is unequipped instead, so
				// repeated clicks toggle it.
				if (charBetterItemCursored != null && cursoredItem != null) 
				{
					if (cursoredItem.flagEquipped)
					{
						//keeping in backpack so it can later be re-equipped to restore its special abilities
						UnequipItem(charBetterItemCursored, cursoredItem); 
					}
					else
					{
						EquipItem(charBetterItemCursored, cursoredItem);
					}
					// Rows are redrawn from the same itemList, whose flagEquipped values were just
					// changed in place.
					InitEntries(topIndex);
					fontItemComparison.SetText(string.Empty);
					
					if (noOfListItems > 0)
					{
						previouslyClickedIndex = clickedIndex;
						AdjustItemHeaderDisplay(clickedIndex);
					}
					else 
					{
						previouslyClickedIndex = -1;
						AdjustItemHeaderDisplay(1);
					}
					
					
				}
				break;
				
			case MODE_SELL:

				if (noOfListItems == 0)
					return;
								
				cursoredItem = (Item)itemList[clickedIndex];
				
				isInputActive = false; // will be reactivated at different places
				// The resale value is SELL_PER_CENT (20%) of the price with integer division, so a price of 57
				// yields 1140 / 100 = 11 silver. CallbackConfirmSell must use the same formula.
				mReg.game.dlgYesNo.Show(mReg, "Query", "Sell " + cursoredItem.name + " for " + ((cursoredItem.price * GameConfiguration.SELL_PER_CENT)/100) + " silver?", 
				                        new GUICallbackDelegate(CallbackConfirmSell));

				break;
		}
	}
	
	public void CallbackConfirmSell(int choice)
	{
		if (choice == DlgYesNo.RESPONSE_YES)
		{
			/*
			 * Unequip the item in case it has been equipped
			 */
			if (cursoredItem.flagEquipped)
			{
				// An equipped item is first put back into the inventory and taken off the
				// character, so the removal below finds it there.
				mReg.items.AddItemToInventory(cursoredItem.type, cursoredItem.lvl, cursoredItem.classAbility);
				mReg.items.UnequipItem(charPanelCalledFor, cursoredItem.type, cursoredItem.lvl);
			}
			
			mReg.items.RemoveItemFromInventory(cursoredItem.type, cursoredItem.lvl);
			
			try {mReg.mgrSound.PlaySound(GameConfiguration.SOUND_CASH_REGISTER);} catch {}
			
			// Uses the same integer formula as the prompt, so the paid amount matches the shown
			// amount.
			Char.AddSilver((cursoredItem.price*GameConfiguration.SELL_PER_CENT)/100);
			AdjustSilverDisplay();
			
			// ResetList reloads the list and keeps the selection near the sold row; the following
			// call with -1 returns at once.
			ResetList(clickedIndex);
			AdjustItemHeaderDisplay(-1);
		}
		// Input resumes whether or not the player confirmed.
		isInputActive = true;
	}

	public void CallbackCantAfford(int dummy)
	{
		isInputActive = true;
	}
	
	public void CallbackConfirmBuy(int choice)
	{		
		if (choice == DlgYesNo.RESPONSE_YES)
		{
			Char.AddSilver(-cursoredItem.price); // negative value will _decrease_ silver 
			
			// The bought item goes to the inventory first, because EquipItem below removes it from
			// there when equipping.
			mReg.items.AddItemToInventory(cursoredItem.type, cursoredItem.lvl, cursoredItem.classAbility);
			
			try {mReg.mgrSound.PlaySound(GameConfiguration.SOUND_CASH_REGISTER);} catch {}
			
			AdjustSilverDisplay();
			InitEntries(topIndex);
			
			if (charBetterItemCursored != null)
			{
				// The target is the character from the header; EquipItem swaps out whatever
				// occupies the matching slot.
				EquipItem(charBetterItemCursored, cursoredItem);
				AdjustItemHeaderDisplay(clickedIndex);
				InitEntries(topIndex);
			}
		}
		isInputActive = true;
	}
	
	private void EquipItem(Char chr, Item itemToEquip)
	{		
		byte itemType = itemToEquip.type;

		// If the slot for this item type is occupied, that item is returned to the inventory and
		// unequipped first, freeing the slot before the new item goes in.
		if (chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].type != Item.TYPE_NONE)
		{
			int size = itemList.Count; // this backpack-sized item list also contains equipped items
			
			// Only the first equipped list entry matching type and level loses its flag, so
			// exactly one row stops showing as equipped.
			for (int i = 0; i < size; i++)
			{
				Item itemInBackpack = (Item)itemList[i];
				
				if (itemInBackpack.flagEquipped)
				{
					if (itemInBackpack.type == chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].type
						&& itemInBackpack.lvl == chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].lvl)
					{
						itemInBackpack.flagEquipped = false;
						break;
					}
				}
			}

			mReg.items.AddItemToInventory(chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].type, 
										  chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].lvl, 
										  chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].classAbility);
			mReg.items.UnequipItem(chr, chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].type, chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].lvl);	
		}
		
		if (itemToEquip != null)
		{
			itemToEquip.flagEquipped = true;
			
			mReg.items.RemoveItemFromInventory(itemToEquip.type, itemToEquip.lvl);
			mReg.items.EquipItem(chr, itemToEquip.type, itemToEquip.lvl);
		}
	}
	
	private void UnequipItem(Char chr, Item itemToUnEquip)
	{
		byte itemType = itemToUnEquip.type;
		
		// Nothing happens when the slot for this type is empty. Otherwise the item actually in
		// that slot goes back to the inventory, while only itemToUnEquip's flag is cleared.
		if (chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].type == Item.TYPE_NONE)
			return;
			
		itemToUnEquip.flagEquipped = false;
		
		mReg.items.AddItemToInventory(chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].type, 
									  chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].lvl, 
									  chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].classAbility);
		mReg.items.UnequipItem(chr, chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].type, chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].lvl);
	}
	
	
	private void SellAll()
	{
		if (noOfListItems == 0)
			return;
				
		int totalPrice = mReg.items.GetTotalPriceForAllStandardItems(itemList);
				
		// A total of 0 means no unused standard items in this list, so a message replaces the
		// dialog.
		if (totalPrice == 0)
		{
			mReg.game.ShowMessageBox(string.Empty, "No unused standard items for sale.");
			return;
		}
		// Both the scroll list and this panel stop taking input until CallbackConfirmSellAll turns
		// them back on.
		mReg.game.isScrollListInputActive = false;
		isInputActive = false;
		
		mReg.game.dlgYesNo.Show(mReg, "Query", "Sell all unused standard items for " + totalPrice + " silver? ^^(Rare and legendary items have to be sold individually)",
		                        new GUICallbackDelegate(CallbackConfirmSellAll));
	}
	
	private void OptimizeAll()
	{
		// Needs a single character; in the all-units view the button does nothing.
		if (itemList.Count == 0 || charPanelCalledFor == null)
			return;
		
		// Each catalog is optimized on its own; amulets and boots only for characters that can
		// wear them.
		mReg.items.OptimizeBestStats(charPanelCalledFor, charPanelCalledFor.GetWpnCatalogId());
		mReg.items.OptimizeBestStats(charPanelCalledFor, charPanelCalledFor.GetArmorCatalogId());
		
		if (charPanelCalledFor.CanWearAmulet())
		{
			mReg.items.OptimizeBestStats(charPanelCalledFor, Item.CATALOG_ID_AMULETS);
		}
		
		if (charPanelCalledFor.CanWearBoots())
		{
			mReg.items.OptimizeBestStats(charPanelCalledFor, Item.CATALOG_ID_BOOTS);
		}
			
		ResetList(0);
	}
	
	public void CallbackConfirmSellAll(int choice)
	{
		if (choice == DlgYesNo.RESPONSE_YES)
		{
			try {mReg.mgrSound.PlaySound(GameConfiguration.SOUND_CASH_REGISTER);} catch {}
			// SellAllStandardItems returns the silver earned, which is added to the shared pool.
			Char.AddSilver(mReg.items.SellAllStandardItems(itemList));
			AdjustSilverDisplay();
			ResetList(0);
			AdjustItemHeaderDisplay(-1);
		}
		mReg.game.isScrollListInputActive = true;
		isInputActive = true;
	}

	private FlexList GetBuyItems()
	{
		// Vendor level is capped at one above the strongest ally and at ITEM_MAX_LEVEL; a top ally
		// level of 4 allows level 5 items unless the cap is lower.
		int availableLvl = Mathf.Min(ItemSpec.ITEM_MAX_LEVEL, mReg.allyPool.GetMaxLvl()+1);
		
		// With no character selected, amulets and boots are always offered.
		bool flagShowAmulets = charPanelCalledFor == null || charPanelCalledFor.CanWearAmulet();
		bool flagShowBoots = charPanelCalledFor == null || charPanelCalledFor.CanWearBoots();
		
		return mReg.items.GetVendorItemsSpecial(availableLvl, itemCatalogId, flagShowAmulets, flagShowBoots);
	}
	
	private FlexList GetSellItems()
	{		
		return mReg.items.GetInventoryAndEquipedItems(itemCatalogId, charPanelCalledFor);
	}
	
	private void AdjustSilverDisplay()
	{
		// Silver is shared, so the label names either all units or the chosen character next to
		// the same total.
		if (charPanelCalledFor == null)
		{
			fontSilver.SetText("All units - Silver: " + Char.GetSilver());	
		}
		else
		{
			fontSilver.SetText(charPanelCalledFor.GetDisplayName() + " - Silver: " + Char.GetSilver());	
		}
		
		fontSilver.SetPosition(fontSilver.GetCenterX(), 0.016f, -1.0f);
	}
	
	private void AdjustItemHeaderDisplay(int clickedIndex)
	{
		// A negative index or an empty list leaves the header text untouched, so callers passing
		// -1, or 1 with an empty list, get no refresh.
		if (clickedIndex < 0 || noOfListItems == 0)
		{
			return;
		}

		string strToDisplay = string.Empty;
		
		if (charPanelCalledFor == null)
		{
			// For all units, the ally that benefits most is picked; null means no ally improves
			// and the text is white.
			charBetterItemCursored = mReg.items.GetCharNameForItemImprovement(mReg.allyPool.GetChars(),(Item)itemList[clickedIndex]);
			
			if (charBetterItemCursored == null)
			{
				strToDisplay = "No improvement";
				fontItemComparison.SetColorMaterial(GameConfiguration.COLOR_WHITE);
			}
			else
			{
				strToDisplay = "Most needed by " + charBetterItemCursored.GetDisplayName();
				strToDisplay += ": " + mReg.items.GetAttributeDeltaInfo(charBetterItemCursored, (Item)itemList[clickedIndex]);
			}
		}
		else
		{		
			charBetterItemCursored = charPanelCalledFor;
			strToDisplay = charBetterItemCursored.GetDisplayName();
			string strToAppend = mReg.items.GetAttributeDeltaInfo(charBetterItemCursored, (Item)itemList[clickedIndex]);
			
			// An empty delta string means the item changes nothing for this character.
			if (strToAppend.Length == 0)
			{
				strToAppend = "No change";
			}
			
			strToDisplay = strToDisplay + ": " + strToAppend;
		}
		
		fontItemComparison.SetText(strToDisplay);	
		fontItemComparison.SetPosition(fontItemComparison.GetCenterX(), 0.062f, -1.0f);
		
		if (charBetterItemCursored != null) 
		{	
			// The final color reflects whether the item improves or worsens the target's
			// attributes.
			fontItemComparison.SetColorMaterial(mReg.items.GetAttributeDelatColor(charBetterItemCursored,
			                                                                      (Item)itemList[clickedIndex]));
		}
	}

	
	// Button handling:
	
	protected void SwitchToBuyMode()
	{
			// Buying and selling are only allowed in camp scenarios; equip mode works everywhere.
			if (mReg.cmps.IsCampScenario(mReg.sm.GetScenId()) == false)
			{
				mReg.game.ShowMessageBox(string.Empty, "The shop cannot be visited on the battlefield.");
				return;
			}
			
			// Mode already active
			if (shopMode == MODE_BUY)
				return;

			shopMode = PanelItemEquipping.MODE_BUY;
			background.ChangeMaterial(mReg.factory.GetMaterial("bg_tile_opaque_shop.png"));
			btnSellAll.SetActive(false);
			btnOptimize.SetActive(false);
			btnSort.SetActive(true);
			// new int[1] holds a single 0, the buy frame of the tab strip.
			tabBuySell.SetFrameSequence(new int[1]);
			ResetList(0);
	}
	
	protected void SwitchToEquipMode()
	{
		// Nothing to do. Mode already active
		if (shopMode == MODE_EQUIP)
			return;
		
		// Equip and sell show the same list, so switching between them only redraws at the current
		// scroll; arriving from buy reloads the list.
		bool flagCalledFromSell = (shopMode == MODE_SELL);
		
		shopMode = MODE_EQUIP;
		background.ChangeMaterial(mReg.factory.GetMaterial("bg_tile_non_fight.png"));
		btnOptimize.SetActive(true);
		btnSellAll.SetActive(false);
		btnSort.SetActive(false);
		tabBuySell.SetFrameSequence(new int[] {1});
		
		if (flagCalledFromSell)
		{
			InitEntries(topIndex);
		}
		else
		{
			ResetList(0);
		}
	}
	
	protected void SwitchToSellMode()
	{
		if (mReg.cmps.IsCampScenario(mReg.sm.GetScenId()) == false)
		{
			mReg.game.ShowMessageBox(string.Empty, "The shop cannot be visited on the battlefield.");
			return;
		}

		// Nothing to do. Mode already active
		if (shopMode == MODE_SELL)
			return;

		bool flagCalledFromEquip = (shopMode == MODE_EQUIP);
		
		shopMode = MODE_SELL;
		background.ChangeMaterial(mReg.factory.GetMaterial("bg_tile_opaque_shop.png"));
		btnOptimize.SetActive(false);
		btnSellAll.SetActive(true);
		btnSort.SetActive(false);
		tabBuySell.SetFrameSequence(new int[] {2});
		
		if (flagCalledFromEquip)
		{
			InitEntries(topIndex);
		}
		else
		{
			ResetList(0);
		}
	}
	
	public void ResetList(int newSelectedIndex)
	{	
		switch (shopMode)
		{
			case MODE_BUY:
				itemList = GetBuyItems();
				break;
			default:
				itemList = GetSellItems();
				break;
		}
		
		noOfListItems = itemList.Count;
		
		fontItemComparison.SetText(string.Empty);
		
		// Index 0 jumps to the top; other values try to keep the selection near where it was after
		// the list shrank.
		if (newSelectedIndex == 0)
		{
			topIndex = 0;
			clickedIndex = 0;
		}
		else
		{
			clickedIndex = newSelectedIndex;
			
			// New item list is shorter then display list
			if (noOfListItems <= visibleListSize - 1)
			{
				// Only remaining top entry is underlined
				if (topIndex > 0)
				{
					clickedIndex--;
				}
				topIndex = 0;
				// Prevent newSelectedIndex being out of bounds
				// even though offest is y > 0 
				if (newSelectedIndex >= noOfListItems)
					clickedIndex = noOfListItems - 1;
			}
			else if (topIndex > noOfListItems - visibleListSize + 1 
				&& clickedIndex > noOfListItems - visibleListSize) 
			{
				if (topIndex > 0)
				{
					topIndex--;
				}
				if (newSelectedIndex > 0)
				{
					clickedIndex = newSelectedIndex - 1;
				}		
			}
		}
		
		InitEntries(topIndex);
		
		// The scroll camera gets the new size, top and selection so its hit detection matches the
		// redrawn rows.
		mReg.game.scrollListCamera.Reset(noOfListItems, topIndex, clickedIndex);
		
		if (noOfListItems > 0)
		{
			previouslyClickedIndex = clickedIndex;
			AdjustItemHeaderDisplay(clickedIndex);
		}
		else 
		{
			previouslyClickedIndex = -1;
			AdjustItemHeaderDisplay(1);
		}
	}
	
	private void Update()
	{
		// Stays off while a dialog opened by this panel is waiting for an answer.
		if (isInputActive == false)
		{
			return;
		}
		
		// Actions fire on mouse release, not on press.
		if (mouseController.IsButtonReleased())
		{
			if (tabBuySell.HitTest(Input.mousePosition))
			{
				// Unity's mouse y grows upward, so the top band of the tab selects buy, the bottom
				// band sell and the middle equip.
				if (Input.mousePosition.y >= TAB_SWITCH_BORDER_Y_UPPER * mReg.scaleY)
				{
					SwitchToBuyMode();
				}
				else if (Input.mousePosition.y <= TAB_SWITCH_BORDER_Y_LOWER * mReg.scaleY)
				{
					SwitchToSellMode();
				}
				else
				{
					SwitchToEquipMode();
				}
			}
			
			if (btnClose.HitTest(Input.mousePosition))
			{
				// -1 tells the caller the panel was closed.
				ReturnResult(-1);
				return;
			}
			
			if (btnSort.HitTest(Input.mousePosition))
			{
				// The catalog is rebuilt first, then the list reloads from the top in the new
				// order.
				ChangeSortOrder();
				ResetList(0);
				return;
			}
			
			// Optimize only responds in equip mode and Sell all only in sell mode, matching which
			// button each mode shows.
			switch (shopMode)
			{
				case MODE_EQUIP:
				
					if (btnOptimize.HitTest(Input.mousePosition))
					{							
						try {mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK);} catch {}
						OptimizeAll();
					}
				
					break;
				
				case MODE_SELL:
					
					if (btnSellAll.HitTest(Input.mousePosition))
					{
						try {mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK);} catch {}
						SellAll();
						
						return;
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// Cycles the sort order through 1 to 4 and rebuilds the catalog with the chosen category
	/// first. Amulets and boots become CATALOG_ID_NONE when the unit cannot wear them. The caller must
	/// call ResetList afterwards to show the new order.
	/// </summary>
	private void ChangeSortOrder()
	{
		sortOrder++;
		
		if (sortOrder > 4)
			sortOrder = 1;
		
		byte item1 = Item.CATALOG_ID_AMULETS;
		byte item2 = Item.CATALOG_ID_BOOTS;
		
		if (charPanelCalledFor.CanWearAmulet() == false)
		{
			item1 = Item.CATALOG_ID_NONE;
		}
		
		if (charPanelCalledFor.CanWearBoots() == false)
		{
			item2 = Item.CATALOG_ID_NONE;
		}
		
		switch (sortOrder)
		{
			case 1:
				mReg.items.BuildCustomItemCatalog(charPanelCalledFor.GetWpnCatalogId(), 
					charPanelCalledFor.GetArmorCatalogId(), item1, item2);
				break;
			case 2:
				mReg.items.BuildCustomItemCatalog(charPanelCalledFor.GetArmorCatalogId(), 
					charPanelCalledFor.GetWpnCatalogId(), item1, item2);
				break;
			case 3:
				mReg.items.BuildCustomItemCatalog(item1, 
					charPanelCalledFor.GetWpnCatalogId(), charPanelCalledFor.GetArmorCatalogId(), item2);	
				break;
			case 4:
				mReg.items.BuildCustomItemCatalog(item2, 
					charPanelCalledFor.GetWpnCatalogId(), charPanelCalledFor.GetArmorCatalogId(), item1);	
				break;
		}
	}

	private void ReturnResult(int result)
	{
		// The panel hides itself before handing on the result, so the handler sees it already
		// closed.
		mReg.game.scrollListCamera.SetActive(false);
		this.gameObject.SetActive(false);
		callInputHandler(result);
	}
}
