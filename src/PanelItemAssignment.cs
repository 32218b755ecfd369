/*
 * Shows a paged grid of the ally characters who can equip one chosen item, and equips the item on
 * whichever character the player taps. Show builds a filtered, sorted list of references into the
 * ally pool. The first Show creates the fonts, sprites and entry widgets, and later calls only
 * refill them for the current page. Update turns presses and releases into paging, closing,
 * inspecting (long tap) or equipping (short tap). An equip rebuilds the entries and then, after a
 * short delay, hands a result back to the stored callback and reshows the item manager.
 */
using UnityEngine;
using System.Collections;

public class PanelItemAssignment : MonoBehaviour {
private const float 				ROW_ARROWS = 0.35f;
public const int 					MAX_CHAR_ENTRIES = 12;
private FontBasic 					fontHeader;
private FontBasic 					fontHeaderAppendix;
private FontBasic 					fontHeaderActiveInfo;
private FontBasic 					fontPageInfo;
private FontBasic 					fontLongTapMessage;
private ScreenSprite 				background;
private Button 						btnClose;
private ScreenSprite 				arrowRight;
private ScreenSprite 				arrowLeft;
private ScreenSprite 				spriteFlags;
private FontBasic 					fontAllies;
private ItemAssignEntry[]			charEntry;

private GUICallbackDelegate 		callInputHandler;
private SystemRegistry 				mReg;
private bool 						flagInitialized = false;
private int 						noOfListItems;
private int 						pageNo;
private int							pageNoMax;
/// <summary>
/// Single-frame sequences into the four-frame arrow sheet. The left inactive sequence is frame 0,
/// which is also used for the flags sprite.
/// </summary>
private int 						[] FRAME_SEQ_RIGHT_ACTIVE = {3};
private int 						[] FRAME_SEQ_RIGHT_INACTIVE = {1};
private int 						[] FRAME_SEQ_LEFT_ACTIVE = {2};
private int 						[] FRAME_SEQ_LEFT_INACTIVE = new int[1];
protected MouseController 			mouseController = new MouseController();
private Coord						lastCursorCoord = new Coord();
private FlexList 					charList = new FlexList(); // List with references to character pool
private Item 						assignedItem;
private int 						slotNo;
private bool 						flagBtnActive;

// CORRECTION FACTORS
private float CORRECTION_FACTOR_X = 0.95f;
/// <summary>
/// Shrink each entry's hit rectangle to 95% of column width and 80% of row height, so taps in the
/// gaps between entries match nothing.
/// </summary>
private float CORRECTION_FACTOR_Y = 0.8f;

//=======================
public PanelItemAssignment() {
	}
//=======================
public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction, Item _assignedItem) {
	Show(reg, callbackFunction, 1, _assignedItem);
	}
//=======================
public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction, int _pageNo, Item _assignedItem) {
	// The registry, page and item are stored before the list is built, because BuildCharList and
	// the sort comparer both read mReg and assignedItem.
	mReg = reg;
	pageNo = _pageNo;
	assignedItem = _assignedItem;
	lastCursorCoord.Set(mReg.cursor.GetX(), mReg.cursor.GetY());
	BuildCharList();
	noOfListItems = charList.Count;
	// Widgets are created only once; later calls such as Reinit or the return from the inspector
	// reuse them and only reassign the page contents.
	if (!flagInitialized) {
		CreateEntries();
		flagInitialized = true;
		}
	else {
		InitEntries(pageNo);
		}
	this.gameObject.SetActive(true);
	mouseController.Reset();
	callInputHandler = callbackFunction;
	RefreshHeaderInfo();
	}
//=======================
private void BuildCharList() { // Creates a list with references to the char pool. THIS IS NOT A COPIED LIST!
	// Keeps only allies for whom CanEquip holds, in pool order. slotNo is set before the sort
	// because the comparer reads each character's item in that slot.
	charList.Clear();
	int size = mReg.allyPool.GetSize();
	for (int i = 0; i < size; i++) {
		Char chr = mReg.allyPool.GetChar(i);
		if (mReg.items.CanEquip(chr, assignedItem)) charList.Add(chr);
		}
	slotNo = mReg.items.GetItemSlot(assignedItem);
	charList.Sort(new FlexList.DelegateLeq(LeqBestItem));
	}
//=======================
protected bool LeqBestItem(object a, object b) {
	// Returns true when A may come no later than B. That is the case when A's item in the assigned
	// slot has lower quality, or the qualities are equal and A's pool index is lower or the same.
	// Characters with weaker gear in that slot are therefore ordered first, and ties keep pool
	// order.
	Char chrA = (Char)a;
	Char chrB = (Char)b;
	Item itemA = chrA.GetEquippedItemInSlot(slotNo);
	Item itemB = chrB.GetEquippedItemInSlot(slotNo);
	int qualityA = mReg.items.GetItemQuality(itemA);
	int qualityB = mReg.items.GetItemQuality(itemB);
	int indexA = mReg.allyPool.GetCharIndex(chrA);
	int indexB = mReg.allyPool.GetCharIndex(chrB);
	if (qualityA == qualityB) {
		if (indexA <= indexB) {
			return true;
			}
		else {
			return false;
			}
		}
	else {
		if (qualityA < qualityB) return true;
		else return false;
		}
}
//=======================
private void CreateEntries() {
	fontHeaderActiveInfo = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.8f);
	fontHeaderActiveInfo.transform.parent = this.gameObject.transform;
	fontHeaderActiveInfo.SetColorMaterial(GameConfiguration.COLOR_BLUE);
	
	fontHeader = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
	fontHeader.transform.parent = this.gameObject.transform;
	fontHeader.SetColorMaterial(GameConfiguration.COLOR_WHITE);
	
	fontHeaderAppendix = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
	fontHeaderAppendix.transform.parent = this.gameObject.transform;
	fontHeaderAppendix.SetColorMaterial(GameConfiguration.COLOR_WHITE);
	
	fontPageInfo = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
	fontPageInfo.transform.parent = this.gameObject.transform;
	fontPageInfo.SetColorMaterial(GameConfiguration.COLOR_WHITE);
	fontPageInfo.SetPosition(0.015f, 0.025f, DEF.Z_NEAR);

	fontLongTapMessage = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.8f);
	fontLongTapMessage.transform.parent = this.gameObject.transform;
	fontLongTapMessage.SetColorMaterial(GameConfiguration.COLOR_GREY);
	fontLongTapMessage.SetText("A short tap will equip the item. With a long tap you can inspect the unit.");
	fontLongTapMessage.SetPosition(fontLongTapMessage.GetCenterX(), 0.908f, DEF.Z_NEAR);
	fontLongTapMessage.SetActive(true);

	background = mReg.factory.CreateScreenSpriteTiled(mReg, mReg.game.orthoCamera.camera, "bg_tile_non_fight.png", 7, 5);
	background.transform.parent = this.gameObject.transform;
	background.SetPosition(-0.005f, 0.0f, 0.0f);
	background.name = "Background";

	spriteFlags = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 2, 1, "flagstoprow.png");
	spriteFlags.transform.parent = this.gameObject.transform;
	spriteFlags.SetFrameSequence(FRAME_SEQ_LEFT_INACTIVE);

	fontAllies = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
	fontAllies.transform.parent = this.gameObject.transform;
	fontAllies.SetColorMaterial(GameConfiguration.COLOR_BLUE);

	arrowLeft = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "btnArrows.png");
	arrowLeft.transform.parent = this.gameObject.transform;
	arrowLeft.SetFrameSequence(FRAME_SEQ_LEFT_INACTIVE);
	arrowLeft.SetPosition(-0.002f, arrowLeft.GetCenterY(), DEF.Z_NEAR);
	arrowLeft.name = "Button Left";

	arrowRight = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "btnArrows.png");
	arrowRight.transform.parent = this.gameObject.transform;
	arrowRight.SetFrameSequence(FRAME_SEQ_RIGHT_INACTIVE);
	arrowRight.SetPosition(0.903f, arrowRight.GetCenterY(), DEF.Z_NEAR);
	arrowRight.name = "Button Right";

	btnClose = mReg.factory.CreateButton(mReg, false);
	btnClose.transform.parent = this.gameObject.transform;
	btnClose.SetStateBlackAndWhite();
	btnClose.SetText("Close");
	btnClose.SetPosition(0.8665f, 0.866f, DEF.Z_NEAR);
	btnClose.name = "Button Close";

	// Twelve entry widgets are built once and reused for every page.
	charEntry = new ItemAssignEntry[MAX_CHAR_ENTRIES];
	for (int i = 0; i < MAX_CHAR_ENTRIES; i++) {
		ItemAssignEntry entry = new ItemAssignEntry(mReg, this.gameObject);
		charEntry[i] = entry;
		// Page p starts at list index (p-1)*12, so page 2 slot 0 is index 12.
		int index = (pageNo-1) * MAX_CHAR_ENTRIES + i;
		if (i < noOfListItems) {
			charEntry[i].Init(i, (Char)charList[index], assignedItem);
			}
		else {
			charEntry[i].Init(i, null, assignedItem);
			}
		}
	InitHeaderAndArrowButtons();
}
//=======================
private void InitEntries(int pageNo) {
	btnClose.SetStateBlackAndWhite();
	InitHeaderAndArrowButtons();
	for (int i = 0; i < MAX_CHAR_ENTRIES; i++) {
		int index = (pageNo-1) * MAX_CHAR_ENTRIES + i;
		if (index < noOfListItems) {
			charEntry[i].Assign((Char)charList[index], i, pageNo, assignedItem);
			charEntry[i].SetPosition(i);
			}
		else {
			charEntry[i].Assign(null, i, pageNo, assignedItem);
			}
		}
}
//=======================
private void InitHeaderAndArrowButtons() {
	// Ceiling division with a minimum of one page. For 25 characters: 25/12 = 2, the remainder 1
	// makes 3 pages. For 0 characters: 0 raised to 1, shown as "Page 1/1".
	pageNoMax = noOfListItems / MAX_CHAR_ENTRIES;
	if ((noOfListItems % MAX_CHAR_ENTRIES) > 0) pageNoMax++;
	pageNoMax = Mathf.Max(1,pageNoMax);
	fontPageInfo.SetText("Page " + pageNo + "/" + pageNoMax);
	// Arrows only appear when the list needs more than one page.
	if (noOfListItems <= MAX_CHAR_ENTRIES) {
		arrowLeft.SetActive(false);
		arrowRight.SetActive(false);
		}
	else {
		arrowLeft.SetActive(true);
		arrowRight.SetActive(true);
		}
	// In camp scenarios the flags sprite and allies label are hidden. Otherwise the flags sit
	// 0.048 to the left of the allies label.
	if (mReg.cmps.IsCampScenario(mReg.sm.GetScenId())) {
		spriteFlags.SetActive(false);
		fontAllies.SetActive(false);
		}
	else {
		spriteFlags.SetActive(true);
		fontAllies.SetActive(true);
		spriteFlags.SetPosition(fontAllies.GetX() - 0.048f, 0.02f, DEF.Z_NEAR);
		}
}
//=======================
public void Reinit() {
	Show(mReg, callInputHandler, pageNo, assignedItem);
	}
//=======================
private void RefreshHeaderInfo() {
	// With no item there is nothing to title, and the header keeps its previous text.
	if (assignedItem == null) return;
	fontHeader.SetText(assignedItem.name + " ");
	fontHeader.SetColorMaterial(assignedItem.GetColor());
	fontHeaderAppendix.SetText(mReg.items.GetItemInfo(assignedItem));
	// Header and appendix are centred together. A combined width of 0.4 gives startX 0.3, and the
	// appendix starts where the header text ends.
	float width = fontHeader.GetWidthInScreenSpace() + fontHeaderAppendix.GetWidthInScreenSpace();
	float startX = 0.5f - width/2;
	fontHeader.SetPosition(startX, 0.025f, DEF.Z_NEAR);
	fontHeaderAppendix.SetPosition(fontHeader.GetX() + fontHeader.GetWidthInScreenSpace(), 0.025f, DEF.Z_NEAR);
	}
//=======================
private void EquipItem(Char chr, Item itemToEquip) {
	// Any item already in the slot for this item type goes back to the inventory with its type,
	// level and class ability, and is then unequipped. After that the chosen item leaves the
	// inventory and is equipped.
	byte itemType = itemToEquip.type;
	// Put back any equipped item to inventory
	if (chr.equipment[(int)mReg.items.GetItemSlotForItemType(itemType)].type != Item.TYPE_NONE) {
		mReg.items.AddItemToInventory(chr.equipment[(int)mReg.items.GetItemSlotForItemType(itemType)].type, chr.equipment[(int)mReg.items.GetItemSlotForItemType(itemType)].lvl, chr.equipment[(int)mReg.items.GetItemSlotForItemType(itemType)].classAbility);
		mReg.items.UnequipItem(chr, chr.equipment[(int)mReg.items.GetItemSlotForItemType(itemType)].type, chr.equipment[(int)mReg.items.GetItemSlotForItemType(itemType)].lvl);
		}
	// Equip selected item
	if (itemToEquip != null) {
		itemToEquip.flagEquipped = true;
		mReg.items.RemoveItemFromInventory(itemToEquip.type, itemToEquip.lvl);
		mReg.items.EquipItem(chr, itemToEquip.type, itemToEquip.lvl);
		}
}
//=======================
public void CallbackIndexClicked(int indexCharPool) {
	// Scroll-list input is switched off here so Update ignores taps during the close delay.
	// DelayedListClose turns it back on.
	mReg.game.isScrollListInputActive = false;
	// The argument is an index into the filtered charList, not into the ally pool.
	Char tempChr = (Char)charList[indexCharPool]; // indexCharPool puts it into list at right position
	tempChr.tempMarker = true;
	EquipItem(tempChr, assignedItem);
	// Refreshing the page right away lets the new equipment show during the 0.25 s pause before
	// the panel closes.
	InitEntries(pageNo);
	StartCoroutine(DelayedListClose());
	}
//=======================
IEnumerator DelayedListClose(){
	yield return new WaitForSeconds(0.25f);
	ReturnResult(PanelItemInspector.RESULT_CHAR_NOT_ADDED);
	// The item manager is reshown after the callback, and only then is input allowed again.
	mReg.game.panelItemManager.Reshow();
	mReg.game.isScrollListInputActive = true;
	}
//=======================
void Update() {
	if (!mReg.game.isScrollListInputActive) return;
	// On the first frame of a press, the entry and any arrow under the pointer are highlighted.
	// The modulo turns the list index into the widget slot on this page, so 15 maps to slot 3.
	if (!flagBtnActive && mouseController.IsMouseClickActive()) {
		flagBtnActive = true;
		int charPoolIndex = GetCharPoolIndexClicked(Input.mousePosition);
		if (charPoolIndex != -1) {
			charEntry[charPoolIndex % MAX_CHAR_ENTRIES].SetEntrySelected(true);
			}
		if (arrowLeft.HitTest(Input.mousePosition)) arrowLeft.SetFrameSequence(FRAME_SEQ_LEFT_ACTIVE);
		if (arrowRight.HitTest(Input.mousePosition)) arrowRight.SetFrameSequence(FRAME_SEQ_RIGHT_ACTIVE);
		}
	// On release, every highlight is cleared.
	if (flagBtnActive && !mouseController.IsMouseClickActive()) {
		flagBtnActive = false;
		for (int i = 0; i < charEntry.GetLength(0); i++) charEntry[i].SetEntrySelected(false);
		arrowLeft.SetFrameSequence(FRAME_SEQ_LEFT_INACTIVE);
		arrowRight.SetFrameSequence(FRAME_SEQ_RIGHT_INACTIVE);
		}
	// A long press that is not a drag opens the character inspector instead of equipping. The
	// return skips the release handling below.
	if (mouseController.IsLongPressOnce() && !mouseController.IsDragActive()) {
		int index = GetCharPoolIndexClicked(Input.mousePosition);
		if (index != -1) {
			InfoButtonClicked(index);
			return;
			}
		}
	if (mouseController.IsButtonReleased()) {
		// Release actions are checked in this order: close, right arrow, left arrow, entry. The
		// first hit wins.
		if (btnClose.HitTest(Input.mousePosition)) {
			mReg.game.panelHud.ResetInput();
			ReturnResult(PanelItemInspector.RESULT_CANCEL);
			return;
			}
		if (arrowRight.HitTest(Input.mousePosition) && noOfListItems > MAX_CHAR_ENTRIES) {
			// Paging wraps around: right on the last page goes to page 1, and left on page 1 goes
			// to the last page.
			if (pageNo < pageNoMax) pageNo++;
			else pageNo = 1;
			InitEntries(pageNo);
			return;
			}
		if (arrowLeft.HitTest(Input.mousePosition) && noOfListItems > MAX_CHAR_ENTRIES) {
			if (pageNo > 1) pageNo--;
			else pageNo = pageNoMax;
			InitEntries(pageNo);
			return;
			}
		int index = GetCharPoolIndexClicked(Input.mousePosition);
		if (index != -1) {
			CallbackIndexClicked(index);
			return;
			}
		}
}
//=======================
private int GetCharPoolIndexClicked(Vector3 mouse) {
	// Mouse coordinates become screen fractions. y is flipped so 0 is the top, which matches the
	// entry layout constants.
	float x = mouse.x/Screen.width;
	float y = 1.0f - mouse.y/Screen.height;
	int index = -1;
	int ly = 0;
	int lx = 0;
	for (int i = 0; i < ItemAssignEntry.ROWS_PER_PAGE; i++) {
		for (int j = 0; j < ItemAssignEntry.COLS_PER_PAGE; j++) {
			float pStartX = ItemAssignEntry.START_X + (j * ItemAssignEntry.COL_WIDTH);
			float pStartY = ItemAssignEntry.START_Y + (i * ItemAssignEntry.ROW_HEIGHT);
			if (XVector3.IsInRectangle(x, y, pStartX, pStartY, ItemAssignEntry.COL_WIDTH * CORRECTION_FACTOR_X, ItemAssignEntry.ROW_HEIGHT * CORRECTION_FACTOR_Y)) {
				// The grid position is stored 1-based, so zero means no hit.
				ly = i + 1;
				lx = j + 1;
				break;
				}
			}
		}
	if ((ly > 0) && (lx > 0)) {
		// Row and column become a slot on the page, offset by the page start. On page 2, slot 3
		// gives list index 15.
		int local = (ly-1)*ItemAssignEntry.COLS_PER_PAGE+(lx-1);
		index = (pageNo-1) * MAX_CHAR_ENTRIES + local;
		}
	// Taps on empty slots past the end of the list return -1.
	if (index >= noOfListItems) return -1;
	return index;
}
//=======================
private void InfoButtonClicked(int index) {
	if (index != -1) {
		// The panel hides while the inspector is open. The inspector's callback reshows it on the
		// same page with a rebuilt list.
		this.gameObject.SetActive(false);
		mReg.game.panelCharacterInv.Show(mReg, (Char)charList[index], mReg.allyPool.GetChars(), CallbackFromPanelItemAssignment);
		}
}
//=======================
private void CallbackFromPanelItemAssignment(int dummy) {
	Show(mReg, callInputHandler, pageNo, assignedItem);
	}
//=======================
private void ReturnResult(int result) {
	// The panel is deactivated before the callback runs.
	this.gameObject.SetActive(false);
	callInputHandler(result);
	}
//=======================
private void MoveOutAndWalk(Char chr) {
	// Sets the HUD to cancel mode, then runs the registry's pending action. Any exception it
	// throws is caught and dropped.
	mReg.game.panelHud.SetButtonMode(GameService.MODE_CANCEL);
	try {mReg.action.Execute();} 
	catch {}
	}
}
