/*
 * Runs the full-screen load/save slot browser with local and cloud tabs. Show must be called
 * first: it reloads cloud entries, fetches the slot list for the chosen mode, builds or reuses the
 * pooled row objects and gives the item count and two callbacks to the shared scroll-list camera.
 * Scrolling arrives through CallbackTopIndexChange, which repositions rows, and taps through
 * CallbackIndexClicked, where a second tap on the same row starts the load or save. isInputActive
 * blocks Update while a dialog or cloud pull is pending, and ReturnResult hides the panel and
 * hands a file id, or -1 on Close, to the caller's delegate.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class PanelLoadSave : MonoBehaviour
{	
	// GameObjects
	private ScreenSprite background;
	private ScreenSprite backgroundHeader;
	protected ScreenSprite tabLocalCloud;

	private Button btnCancel;
	private Button btnDelete;
    private Button btnRefresh;
	private Button btnLink;
	
	private FontBasic fontMode;
	
	/// <summary>
	/// Receives a file id and the local/cloud mode for a load or save, and -1 with local mode on
	/// Close.
	/// </summary>
	private GUICallbackDelegate2 callInputHandler;

	private SystemRegistry mReg;

	private bool flagInitialized;

	/// <summary>
	/// Fixed pool of row objects reused while scrolling; only their content and position change.
	/// </summary>
	private FlexList		visibleListEntries;
	private int			visibleListSize;	
    private int noOfListItems;
    /// <summary>
    /// Index into saveSlotList of the tapped row; Show sets a negative value, which the Delete
    /// handler's clickedIndex &gt;= 0 check treats as no selection.
    /// </summary>
    private int clickedIndex;
	/// <summary>
	/// A tap whose index equals this one is the confirming second tap.
	/// </summary>
	private int previouslyClickedIndex;

	// Input
	protected MouseController mouseController = new MouseController();
	
	// List
	private FlexList saveSlotList;
	
	private byte modeLoadSave;
	private byte modeLocalCloud;
	protected static int[] TAB_LOCAL = { 0 };
	protected static int[] TAB_CLOUD = { 1 };
	/// <summary>
	/// Unscaled screen y; Update multiplies it by reg.scaleY, and a release on the tab sprite at or
	/// below it switches to cloud, above it to local.
	/// </summary>
	private float TAB_SWITCH_BORDER_Y = 563.0f;
	
	private bool isInputActive;
	private int topIndex;
	
	/// <summary>
	/// Cleared when Refresh starts a pull and set by CallbackSynchronizePullComplete;
	/// DelayedListReset reloads the list itself only while it is still false.
	/// </summary>
	private bool flagSynchronizeComplete = true;

	// ________________________________________________________________________________________
	public void Show(SystemRegistry reg, byte _loadSaveMode, GUICallbackDelegate2 callbackFunction)
	{
		mReg = reg;
	
		clickedIndex = -8;

		modeLoadSave = _loadSaveMode;
        topIndex = 0;		
	
		mReg.gameSavesList.LoadCloudGameSaveEntries(mReg);		
		modeLocalCloud = GameSavesList.MODE_LOCAL;
		saveSlotList = mReg.gameSavesList.GetSaveGames(modeLoadSave, modeLocalCloud);
	
		noOfListItems = saveSlotList.Count;

		isInputActive = true;

		// Rows and sprites are built only on the first Show; later calls reuse them and just
		// refill their content through InitEntries(0).
		if (!flagInitialized)
		{
			CreateEntries();
			flagInitialized = true;
		}
		else
		{
			InitEntries(0);
		}
		
        tabLocalCloud.SetFrameSequence(TAB_LOCAL);
		// Delete appears only in save mode; Link and Refresh belong to the cloud tab and stay
		// hidden on the local tab.
		if (modeLoadSave == GameSavesList.MODE_SAVE)
		{
			btnDelete.SetActive(true);
		}
		else
		{
			btnDelete.SetActive(false);			
		}			
		btnLink.SetActive(false);			
		btnRefresh.SetActive(false);			
		
		gameObject.SetActive(true);
		
		mReg.game.isScrollListInputActive = true;
		// The scroll camera owns scrolling and row hit-testing and reports back through the two
		// callbacks, so it must be set up after the row pool exists.
		reg.game.scrollListCamera.Init(reg, noOfListItems, LoadSaveEntry.GetHeight(), new GUICallbackDelegate(CallbackTopIndexChange), new GUICallbackDelegate(CallbackIndexClicked));
		reg.game.scrollListCamera.SetActive(true);
		
		// Clears press state left over from earlier frames, so the first release Update sees
		// belongs to a press made on this panel.
		mouseController.Reset();
		
		callInputHandler = callbackFunction;
		
		// With this at 0, a single tap on row 0 already matches and starts the action without a
		// first selecting tap.
		previouslyClickedIndex = 0;
		
		AdjustHeaderDisplay();
	}
	// ________________________________________________________________________________________
	private void CreateEntries()
	{		
		background = mReg.factory.CreateScreenSpriteTiled(mReg, mReg.game.orthoCamera.camera, "bg_tile_non_fight.png", 7, 5);
		background.transform.parent = gameObject.transform;
		background.SetPosition(-0.005f, 0f, 0f);
		background.name = "Background";
		
		backgroundHeader = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "bg_tile_header_small.png");
		backgroundHeader.transform.parent = gameObject.transform;
		backgroundHeader.SetPosition(0.0f, 0f, SystemRegistry.Z_BACKGROUND_HEADER);
		backgroundHeader.name = "Background Header";

		tabLocalCloud	= mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 2, 1, "tabs_local_cloud.png");
		tabLocalCloud.transform.parent = gameObject.transform;
		tabLocalCloud.SetPosition(0.872f, 0.008f, SystemRegistry.Z_GUI_MAIN);
		tabLocalCloud.name = "Tabs Local Cloud";

		btnCancel = mReg.factory.CreateButton(mReg, false);
		btnCancel.transform.parent = gameObject.transform;
		btnCancel.SetStateBlackAndWhite();
		btnCancel.SetText("Close");
		btnCancel.SetPosition(0.8665f, 0.866f, SystemRegistry.Z_GUI_MAIN);
		btnCancel.name = "Button Cancel";

		btnDelete = mReg.factory.CreateButton(mReg, false);
		btnDelete.transform.parent = gameObject.transform;
		btnDelete.SetStateBlackAndWhite();
		btnDelete.SetText("Delete");
		btnDelete.SetPosition(btnDelete.GetCenterX(), 0.866f, SystemRegistry.Z_GUI_MAIN);
		btnDelete.SetActive(false);
		
		btnLink = mReg.factory.CreateButton(mReg, false);
		btnLink.transform.parent = gameObject.transform;
		btnLink.SetStateBlackAndWhite();
		btnLink.SetText("Change", "Account");
		btnLink.SetPosition(0.001f, 0.866f, SystemRegistry.Z_GUI_MAIN);
		btnLink.SetActive(false);		

		btnRefresh = mReg.factory.CreateButton(mReg, false);
		btnRefresh.transform.parent = gameObject.transform;
		btnRefresh.SetStateBlackAndWhite();
		btnRefresh.SetText("Refresh");
		btnRefresh.SetPosition(btnDelete.GetCenterX(), 0.866f, SystemRegistry.Z_GUI_MAIN);
		btnRefresh.SetActive(false);
		
		fontMode = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 1.1f);
		fontMode.transform.parent = gameObject.transform;
		
		// Enough rows to fill the screen plus one for a partly scrolled row: a row height of 0.15
		// gives Ceil(6.67) + 1 = 8 rows.
		visibleListSize = (int) Mathf.Ceil(1f / LoadSaveEntry.GetHeight()) + 1;
		visibleListEntries = new FlexList();

		for (int i = 0; i < visibleListSize; i++)
		{
			LoadSaveEntry newEntry = new LoadSaveEntry(mReg, gameObject);

			// Rows with no item, including every row when the list is empty, get index -10 and a
			// blank entry.
			if (noOfListItems == 0)
			{
				newEntry.Create(-10, new GameSavesEntry(), modeLoadSave, modeLocalCloud);
			}
			else if (i >= noOfListItems)
			{
				// make sure the whole screen is covered by a modal panel
				newEntry.Create(-10, new GameSavesEntry(), modeLoadSave, modeLocalCloud);
			}
			else
			{	
				newEntry.Create(i, (GameSavesEntry) saveSlotList[i], modeLoadSave, modeLocalCloud);
			}

			visibleListEntries.Add(newEntry);
		}
	}

	// ________________________________________________________________________________________
	private void InitEntries(int startIndex)
	{
		// The background tile follows the tab: the shop tile in cloud mode, the non-fight tile in
		// local mode.
		if (modeLocalCloud == GameSavesList.MODE_CLOUD)
		{
			background.ChangeMaterial(mReg.factory.GetMaterial("bg_tile_opaque_shop.png"));
		}
		else
		{
			background.ChangeMaterial(mReg.factory.GetMaterial("bg_tile_non_fight.png"));			
		}
		
        	for (int i = 0, cnt = visibleListEntries.Count; i < cnt; i++)
		{
			LoadSaveEntry entry = (LoadSaveEntry)visibleListEntries[i];
	
			// Rows past the end are parked off-screen; the rest show item startIndex + i and are
			// placed by that absolute index, not by screen slot. With 8 rows, 9 items and
			// startIndex 3, rows 0 to 5 show items 3 to 8 and rows 6 and 7 are parked.
			if ((startIndex + i) >= noOfListItems)
			{
				entry.SetPosition(GUIContext.OUTSIDE_THE_SCREEN);
			}
			else
			{
				if (i >= noOfListItems)
				{
					entry.SetPosition(GUIContext.OUTSIDE_THE_SCREEN * 10);
				}
				else
				{
					entry.Assign((GameSavesEntry) saveSlotList[startIndex + i], modeLoadSave, modeLocalCloud);
					entry.SetPosition((startIndex + i) * LoadSaveEntry.GetHeight());
				}
	        	}	        
		}
		AdjustHeaderDisplay();
	}

	// ________________________________________________________________________________________
	public void CallbackTopIndexChange(int newTopIndex)
	{
		topIndex = newTopIndex;
		InitEntries(topIndex);
	}

	// ________________________________________________________________________________________
	private int GetClickedFileId()
	{
		// Requires clickedIndex to be a valid index into saveSlotList.
		GameSavesEntry entry = (GameSavesEntry) saveSlotList[clickedIndex];
		
		return entry.fileId;		
	}
	
	// ________________________________________________________________________________________
	public void CallbackIndexClicked(int _clickedIndex)
	{
		clickedIndex = _clickedIndex;
		
		// The first tap on a row only selects it; tapping the same row again runs the load or save
		// for the current mode.
		if (previouslyClickedIndex != clickedIndex)
		{
			previouslyClickedIndex = clickedIndex;
		}
		else
		{
			switch (modeLoadSave)
			{
				case GameSavesList.MODE_LOAD:	
					if (noOfListItems == 0)
					{
						return;
					}
					
					// An unlinked cloud can be linked from here only when Dropbox is the cloud. Any
					// other service just reports an error.
					if ((modeLocalCloud == GameSavesList.MODE_CLOUD) && (!mReg.myCloud.IsLinked()))
					{
						if (GameOptions.cloud == GameOptions.CLOUD_DROPBOX)
						{
							isInputActive = false;
							mReg.game.dlgYesNo.Show(mReg, string.Empty, "Tactics Maiden has to be linked to your " + mReg.myCloud.GetCloudName() + " account first." + TextConstants.NEWLINE + TextConstants.NEWLINE + "This has to be done only once, but can take some time depending on network speed and traffic." + TextConstants.NEWLINE + TextConstants.NEWLINE + "Do you want to link the app now?", new GUICallbackDelegate(CallbackLinkApp));
							return;							
						}
						else
						{
							mReg.game.ShowMessageBox(string.Empty, "Problem accessing " + mReg.myCloud.GetCloudName() + ".");
							return;														
						}
					}
					
					// Loading asks first; CallbackLoadGame then returns the selected row's file
					// id.
					isInputActive = false;					
					mReg.game.dlgYesNo.Show(mReg, "Load Game", "You will lose the recent game progress. Do you really want to continue?", new GUICallbackDelegate(CallbackLoadGame));
					break;
				
				case GameSavesList.MODE_SAVE:					
					if (noOfListItems == 0)
					{
						return;
					}

					if ((modeLocalCloud == GameSavesList.MODE_CLOUD) && (!mReg.myCloud.IsLinked()))
					{
						if (GameOptions.cloud == GameOptions.CLOUD_DROPBOX)
						{
							isInputActive = false;
							mReg.game.dlgYesNo.Show(mReg, string.Empty, "Tactics Maiden has to be linked to your " + mReg.myCloud.GetCloudName() + " account first." + TextConstants.NEWLINE + TextConstants.NEWLINE + "This has to be done only once, but can take some time depending on network speed and traffic." + TextConstants.NEWLINE + TextConstants.NEWLINE + "Do you want to link the app now?", new GUICallbackDelegate(CallbackLinkApp));
							return;							
						}
						else
						{
							mReg.game.ShowMessageBox(string.Empty, "Problem accessing " + mReg.myCloud.GetCloudName() + ".");
							return;														
						}
					}
					
					GameSavesEntry entry = (GameSavesEntry) saveSlotList[clickedIndex];
					
					// A slot with a campaign name already holds a save and needs overwrite
					// confirmation; an empty slot is saved at once as if Yes had been chosen.
					if (!entry.campaignName.Equals(string.Empty))
					{
						isInputActive = false;
						mReg.game.dlgYesNo.Show(mReg, "Save game", "Overwrite game save #" + entry.runningNo + "?", new GUICallbackDelegate(CallbackSaveGame));
					}
					else
					{
						CallbackSaveGame(DlgYesNo.RESPONSE_YES);						
					}
					break;
			}
		}
	}
	
	// ________________________________________________________________________________________
	public void CallbackLinkApp(int choice)
	{
		if (choice == DlgYesNo.RESPONSE_YES)
		{		    
			mReg.game.DisplayMessage("Waiting for login screen ...", 3f);
			mReg.myCloud.Link();
		}

		isInputActive = true;
	}	
	
	// ________________________________________________________________________________________
	public void CallbackLoadGame(int choice)
	{
		if (choice == DlgYesNo.RESPONSE_YES)
		{
			ReturnResult(GetClickedFileId(), modeLocalCloud);	
		}

		isInputActive = true;
	}	

	// ________________________________________________________________________________________
	public void CallbackSaveGame(int choice)
	{
		if (choice == DlgYesNo.RESPONSE_YES)
		{
			// Unlike loading, saving keeps the panel open: the caller writes the save, then the
			// list is re-read from the top to show it.
			callInputHandler(GetClickedFileId(), modeLocalCloud);
			
			// reload the whole list
			ResetList(0);
		}
		isInputActive = true;
	}	
	// ________________________________________________________________________________________
	private void AdjustHeaderDisplay()
	{
		if (modeLoadSave == GameSavesList.MODE_SAVE)
		{
			// Save mode shows the counts from GetListSize and GetListSizeMax for the current tab,
			// for example "Save Game  3 / 10".
			fontMode.SetText("Save Game  " + mReg.gameSavesList.GetListSize(modeLocalCloud) + " / " + mReg.gameSavesList.GetListSizeMax(modeLocalCloud));	
		}
		else
		{
			fontMode.SetText("Load Game");
		}
		fontMode.SetPosition(fontMode.GetCenterX(), 0.03f, SystemRegistry.Z_GUI_MAIN);
	}

	// ________________________________________________________________________________________
	public void ResetList(int newSelectedIndex)
	{
		// Re-reads the slot list, then picks topIndex and clickedIndex so the selection stays on
		// screen after a delete; an index of 0 always returns to the top.
		saveSlotList = mReg.gameSavesList.GetSaveGames(modeLoadSave, modeLocalCloud);
		noOfListItems = saveSlotList.Count;
		
		if (newSelectedIndex == 0)
		{
			 // = start of list
			topIndex = 0;
			clickedIndex = 0;
		}
		else
		{
			clickedIndex = newSelectedIndex;
			
			// visibleListSize - 1 rows fit on screen; the extra pooled row only covers partial
			// scrolling.
			if (noOfListItems <= (visibleListSize - 1))
			{
				// List is SHORTER than #entries on screen => everything has to be displayed
				if (topIndex > 0)
				{ 
					// Snapping a scrolled view back to the top shifts the selection up one:
					// topIndex 1, selected 5, 6 items left with 8 rows gives topIndex 0 and
					// clickedIndex 4.
					clickedIndex--;
				}
				topIndex = 0;

				// For example, 4 items left after deleting index 4 gives clickedIndex 3.
				if (newSelectedIndex >= noOfListItems)
				{
					// When a user deletes the last entry, the cursor has to jump to the next position above 
					//  (otherwise there is no highlighting for the last entry)
					clickedIndex = noOfListItems - 1;
				}
			}
			else
			{		
				// Only when the view was scrolled past the last full page of the shorter list and
				// the selection lies in that tail: 8 rows, 12 items, topIndex 6, selected 10 gives
				// 6 > 5 and 10 > 4, so topIndex becomes 5 and clickedIndex 9.
				if ((topIndex > noOfListItems - visibleListSize + 1) && (clickedIndex > (noOfListItems - visibleListSize)))
				{
					// scrolled down the list => delete behind the end of the list => move everything to the bottom (see also the else branch above) 
					//  the clickedIndex works out fine on its own
					if (topIndex > 0)
					{ 
						topIndex--;
					}

					// if you reset the list with the very last entry deleted, the -1 results in '0xFFFFFFFF' which produces an ArrayIndexOutOfBounds error
					if (newSelectedIndex > 0)
					{
						clickedIndex = newSelectedIndex - 1;						
					}
				}
			}
		}

		InitEntries(topIndex);
		
		// Gives the scroll camera the new count, top and selection so its scrolling and highlight
		// match the rebuilt rows.
		mReg.game.scrollListCamera.Reset(noOfListItems, topIndex, clickedIndex);
		if (noOfListItems > 0)
		{
			previouslyClickedIndex = clickedIndex;
		}
		else
		{
			// -1 matches no row, so on an empty list the next tap only records a selection.
			previouslyClickedIndex = -1;
		}
		
		AdjustHeaderDisplay();
	}
	
	// ________________________________________________________________________________________
	protected void SwitchToLocal()
	{
		if (modeLocalCloud == GameSavesList.MODE_LOCAL)
		{
			return;
		}
		
		modeLocalCloud = GameSavesList.MODE_LOCAL;
		tabLocalCloud.SetFrameSequence(TAB_LOCAL);

		if (modeLoadSave == GameSavesList.MODE_SAVE)
		{
			btnDelete.SetActive(true);
		}
		else
		{
			btnDelete.SetActive(false);			
		}		
		
		btnLink.SetActive(false);		
		btnRefresh.SetActive(false);			

		ResetList(0);
	}

	// ________________________________________________________________________________________
	protected void SwitchToCloud()
	{
		if (modeLocalCloud == GameSavesList.MODE_CLOUD)
		{
			return;
		}
		
		modeLocalCloud = GameSavesList.MODE_CLOUD;		
		tabLocalCloud.SetFrameSequence(TAB_CLOUD);
		
		// In cloud mode, Delete is offered only when saving and Refresh only when loading. Link
		// appears only when Dropbox is the cloud.
		if (modeLoadSave == GameSavesList.MODE_SAVE)
		{
			btnRefresh.SetActive(false);
			btnDelete.SetActive(true);
		}
		else
		{
			btnRefresh.SetActive(true);
			btnDelete.SetActive(false);
		}
		
		if (GameOptions.cloud == GameOptions.CLOUD_DROPBOX)
		{
			btnLink.SetActive(true);
		}
		
		// Cloud entries are reloaded before ResetList fetches the list for the cloud tab.
		mReg.gameSavesList.LoadCloudGameSaveEntries(mReg);
		ResetList(0);
	}

	// ________________________________________________________________________________________
	void Update() 
	{
		if (!isInputActive)
		{
			return;
		}
		
		// Hit tests run only on the frame a non-drag press ends, so scrolling the list by dragging
		// never presses a button.
		if (mouseController.IsButtonReleased())
		{
			if (tabLocalCloud.HitTest(Input.mousePosition)) 
			{
 				// Unity's mouse y grows upward from the bottom of the screen, so taps on the lower
 				// part of the tab sprite pick cloud.
 				if (Input.mousePosition.y <= (TAB_SWITCH_BORDER_Y * mReg.scaleY)) 
				{
					SwitchToCloud();
				}
				else
				{
					SwitchToLocal();
				}
				return;
			}
			
			if (btnCancel.HitTest(Input.mousePosition))
			{
				ReturnResult(-1, GameSavesList.MODE_LOCAL);
				return;
			}
			
			// Delete needs a selected row and asks only for slots holding a save; a tap on an
			// empty slot is ignored.
			if (btnDelete.HitTest(Input.mousePosition))
			{
				if (clickedIndex >= 0)
				{
					GameSavesEntry entry = (GameSavesEntry) saveSlotList[clickedIndex];
					
					if (!entry.campaignName.Equals(string.Empty))
					{
						isInputActive = false;
						mReg.game.dlgYesNo.Show(mReg, "Save game", "Delete game save #" + entry.runningNo + "?", new GUICallbackDelegate(CallbackConfirmDelete));
					}
				}
			}

			if (btnRefresh.HitTest(Input.mousePosition))
			{
				Refresh();
			}
			
			if (btnLink.HitTest(Input.mousePosition))
			{				
				mReg.game.DisplayMessage("Waiting for login screen ...", 3f);
				mReg.myCloud.Link();
			}
		}
	}
	
	// ________________________________________________________________________________________
	public void Refresh()
	{
		// With Dropbox, cached cloud copies are deleted first so that only files still in the cloud
		// reappear after the pull, and the fallback reload waits 8 s. Other services keep their
		// copies and wait 4 s.
		if (GameOptions.cloud == GameOptions.CLOUD_DROPBOX)
		{
			// An unlinked cloud tab offers linking first, and the refresh does not start.
			if ((modeLocalCloud == GameSavesList.MODE_CLOUD) && (!mReg.myCloud.IsLinked()))
			{
				isInputActive = false;
				mReg.game.dlgYesNo.Show(mReg, string.Empty, "Tactics Maiden has to be linked to your " + mReg.myCloud.GetCloudName() + " account first." + TextConstants.NEWLINE + TextConstants.NEWLINE + "This has to be done only once, but can take some time depending on network speed and traffic." + TextConstants.NEWLINE + TextConstants.NEWLINE + "Do you want to link the app now?", new GUICallbackDelegate(CallbackLinkApp));
				return;							
			}
			
			isInputActive = false;					
			mReg.game.DisplayMessage("Just a moment please...", 8f);

			RemoveAllLocalCopies();	// then read out again only the files that are in the cloud
			
			ResetList(0);
			
			// Lets DelayedListReset tell whether CallbackSynchronizePullComplete already reloaded
			// the list.
			flagSynchronizeComplete = false;
			
			mReg.myCloud.SynchronizePull(false);

			// Fallback: when no completion arrives within the wait, the coroutine reloads cloud
			// entries itself and re-enables input.
			StartCoroutine(DelayedListReset(8));					
		}
		else
		{
			if ((modeLocalCloud == GameSavesList.MODE_CLOUD) && (!mReg.myCloud.IsLinked()))
			{
				mReg.game.ShowMessageBox(string.Empty, "Problem accessing " + mReg.myCloud.GetCloudName() + ".");
				return;							
			}
			
			isInputActive = false;					
			mReg.game.DisplayMessage("Just a moment please...", 4f);
			
			ResetList(0);		
	
			flagSynchronizeComplete = false;			
			mReg.myCloud.SynchronizePull(false);
	
			StartCoroutine(DelayedListReset(4));					
		}
	}

	// ________________________________________________________________________________________
	private void RemoveAllLocalCopies()
	{
		// For each entry in saveSlotList, deletes the cloud-mode file with that fileId under
		// persistentDataPath and drops its cloud entry; File.Delete does not throw when the file
		// is already gone.
		for (int i = 0; i < saveSlotList.Count; i++)
		{
			int fileId = ((GameSavesEntry) saveSlotList[i]).fileId;
			
			File.Delete(Application.persistentDataPath + "/" + mReg.gameSavesList.GetFilename(GameSavesList.MODE_CLOUD, fileId));
			mReg.gameSavesList.RemoveEntry(GameSavesList.MODE_CLOUD, fileId);
		}		
	}
	
	// ________________________________________________________________________________________
	private IEnumerator DelayedListReset(float seconds)
	{
		// WaitForSeconds counts scaled game time, so a changed Time.timeScale stretches or shrinks
		// this delay.
		yield return new WaitForSeconds(seconds);
		
		// Actually, now CallbackSynchronizePullComplete() should have made a ResetList when it received from GooglePlayService
		if (!flagSynchronizeComplete)
		{
			mReg.gameSavesList.LoadCloudGameSaveEntries(mReg);
			ResetList(0);
		}

		// Allow user inputs again since otherwise number of entries does not match with content of array
		isInputActive = true;
	}
	
	// ________________________________________________________________________________________
	public void CallbackSynchronizePullComplete()
	{
		// Cloud entries are always reloaded, but the rows are rebuilt only while the cloud tab is
		// showing.
		mReg.gameSavesList.LoadCloudGameSaveEntries(mReg);
		if (modeLocalCloud == GameSavesList.MODE_CLOUD)
		{
			ResetList(0);	
		}

		// Clears the waiting message queued by Refresh before its timer ends.
		mReg.game.messageDisplayer.RemoveAllMessages();
		
		// Allow user inputs again since otherwise number of entries does not match with content of array
		isInputActive = true;
		
		// Set last so a DelayedListReset still waiting skips its own reload.
		flagSynchronizeComplete = true;
	}
		
	// ________________________________________________________________________________________
	public void CallbackConfirmDelete(int choice)
	{
		if (choice == DlgYesNo.RESPONSE_YES)
		{
			mReg.pm.Delete(modeLocalCloud, GetClickedFileId());
			// Passing the deleted index lets ResetList keep the selection next to the removed row.
			ResetList(clickedIndex);
		}
		isInputActive = true;
	}
	
	// ________________________________________________________________________________________
	private void ReturnResult(int result, int mode)
	{
		// Hides the scroll camera and panel before calling back, so the handler runs with the
		// panel already closed.
		mReg.game.scrollListCamera.SetActive(false);
		gameObject.SetActive(false);
		
		callInputHandler(result, mode);	
	}
}
