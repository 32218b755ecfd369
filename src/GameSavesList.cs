/*
 * Keeps the table of save games shown by the load/save screen as two lists of GameSavesEntry
 * objects, one for local saves and one for cloud saves. Load and Save keep the local entries in a
 * binary table-of-contents file in Application.persistentDataPath, while LoadCloudGameSaveEntries
 * rebuilds the cloud list from the cloud save files themselves. AddOrChangeEntry inserts or
 * updates an entry by file id and builds its display strings. GetSaveGames returns a sorted copy
 * for the screen, with an empty slot in front when saving and room is left. A static
 * running-number counter, raised to the highest cloud running number whenever it is read, numbers
 * manual saves.
 */
using System;
using UnityEngine;
using System.IO;

public class GameSavesList {
	
	/// <summary>
	/// Load/save and local/cloud are separate choices that reuse the values 1 and 2, so each must
	/// be passed to the matching parameter.
	/// </summary>
	public const byte MODE_LOAD						= 1;
	public const byte MODE_SAVE						= 2;
	
	public const byte MODE_LOCAL					= 1;
	public const byte MODE_CLOUD					= 2;
	
	public static String CLOUD_FILENAME_ICLOUD_PREFIX = "tactics_maiden_icloud";
	public static String CLOUD_FILENAME_DROPBOX_PREFIX = "tactics_maiden_dropbox";
	
	/// <summary>
	/// Special file ids: -1 only sets the suspension flag and 0 is the autosave; manual saves use
	/// positive ids.
	/// </summary>
	public const int FILE_ID_SUSPENSION				= -1;
	public const int FILE_ID_AUTOSAVE				= 0;
	
	/// <summary>
	/// Static, so every instance shares it; it is written to the table-of-contents file and raised
	/// by GetSaveCounter.
	/// </summary>
	private static int	saveCounter;
	
	private static String FILE_NAME_GAME_SAVES_LIST = "games_toc.sav";

	private FlexList	gameSaves;
	private FlexList	cloudSaves;
	
	/// <summary>
	/// Set when a suspension entry is added or read from the file; no list entry is stored for it.
	/// </summary>
	private bool		flagSuspenseSaveExists;
	
	
	//--------------------------------------------------------------------------------
	// constructor
	//
	public GameSavesList(){
		gameSaves = new FlexList();
		cloudSaves = new FlexList();
	}
	
	
	
	//--------------------------------------------------------------------------------
	// GetListSize
	//
	public int GetListSize(int localCloudMode){
		
		if(localCloudMode == MODE_LOCAL){
			// One less than the local entry count; GetSaveGames compares this against the maximum
			// of 90 to decide whether to offer an empty slot.
			return gameSaves.Count - 1;
		}else{
			return cloudSaves.Count;
		}
	}
	
	
	
	//--------------------------------------------------------------------------------
	// GetListSizeMax
	//
	public int GetListSizeMax(int localCloudMode){
		
		if(localCloudMode == MODE_LOCAL){
			return 90;
		}else{
			return 5;
		}
	}
	
	
	
	//--------------------------------------------------------------------------------
	// AddOrChangeEntry
	//
	public void AddOrChangeEntry(SystemRegistry reg, int modeLocalCloud, int fileId, int runningNo, string timestamp, string campaignName, int noScenWon, int silver, int rating, int ratingMax, int minDifficultyUsed, long playtime){
	
		FlexList	list = gameSaves;
		
		if(modeLocalCloud == MODE_CLOUD){
			list = cloudSaves;
		}
		
		// suspension file?
		if(fileId == GameSavesList.FILE_ID_SUSPENSION){
			// Returns before the list lookup, so the suspension save is tracked only by the flag
			// and never appears in either list.
			flagSuspenseSaveExists = true;
			return;
		}
		
		int			size = list.Count;
		GameSavesEntry	entry = null;

		// Matches on fileId only; the first match is updated in place, otherwise a new entry is
		// appended.
		for(int i = 0; i < size; i++){
			GameSavesEntry comp = (GameSavesEntry) list[i];
			
			if(comp.fileId == fileId){
				entry = comp;
				break;
			}
		}
		
		if(entry == null){
			entry = new GameSavesEntry();
			list.Add(entry);
		}
		
		entry.fileId			= fileId;
		entry.timestamp			= timestamp;
		entry.accomplishedScenarios	= noScenWon;
		entry.campaignName		= campaignName;
		entry.silver			= silver;
		entry.rating			= rating;
		entry.ratingMax			= ratingMax;
		
		// Keeps the lower of the given value and the current difficulty setting, so raising the
		// difficulty never lifts the recorded minimum.
		minDifficultyUsed = Mathf.Min(minDifficultyUsed, GameOptions.difficulty);
		entry.minDifficultyUsed	= minDifficultyUsed;
		
		entry.playtime			= playtime;
		
		// autosave
		if(fileId == GameSavesList.FILE_ID_AUTOSAVE){
			entry.content	= "autosave: Replay last scenario.   Won: " + noScenWon + "   Silver: " + silver;
			// A fixed running number of 999999999 instead of a counter value, which makes the
			// autosave compare at least as large as any counter-based entry in LeqRunningNumber.
			entry.runningNo = 999999999;
		}else{
			// increment running number on manual save
			if(runningNo == -1){
				// A running number of -1 asks for a new number: the counter is incremented and
				// read back through GetSaveCounter, which may lift it to the highest cloud number.
				// Example: counter 4 with cloud numbers up to 3 gives 5.
				IncSaveCounter();
				entry.runningNo = GetSaveCounter();
			}else{
				entry.runningNo = runningNo;
			}

			entry.content	= "#" + entry.runningNo + "   Won: " + noScenWon + "   Silver: " + silver + "   " + entry.timestamp;
		}

		entry.campaignInfo	= campaignName + " - " + GetPlayTimeString(reg, playtime) + " - Min. difficulty: " + GameOptions.GetDifficulty(minDifficultyUsed);
	}
	
	
	
	//--------------------------------------------------------------------------------
	// GetPlayTimeString
	//
	private string GetPlayTimeString(SystemRegistry reg, long playtime){
		long minutes = 0;
		
		if(playtime == -1){
			// A playtime of -1 means the current campaign: stored campaign seconds plus the whole
			// seconds elapsed since reg.timestampAtReload.
			minutes = (reg.gameTimeSecondsCampaign + (long) Mathf.Floor((float) DateTime.Now.Subtract(reg.timestampAtReload).TotalSeconds)) / 60;
		}else{
			minutes = playtime / 60;
		}
		
		// Example: 7500 seconds is 125 minutes, shown as "Play Time 2:05"; seconds short of a full
		// minute are dropped.
		return string.Format("Play Time {0:0}:{1:00}", minutes / 60, minutes % 60);
	}

	
	
	
	//--------------------------------------------------------------------------------
	// LoadCloudGameSaveEntries
	//
	public void LoadCloudGameSaveEntries(SystemRegistry reg)
	{		
		// Replaces the cloud list on each call, so entries whose files are no longer found
		// disappear.
		cloudSaves = new FlexList();
		
		int size = GetListSizeMax(MODE_CLOUD);
		
		for(int i=1; i<=size; i++){
			GameSavesEntry entry;
			
			if(GameOptions.cloud == GameOptions.CLOUD_DROPBOX){		// dropbox
				// Dropbox saves are read as ordinary files by name, and iCloud saves through the
				// cloud-file reader; a null result skips that id.
				entry = reg.pm.GetGameSavesEntryFromFile(GetFilename(MODE_CLOUD, i));
			}else{							// icloud
				entry = reg.pm.GetGameSavesEntryFromCloudFile(GetFilename(MODE_CLOUD, i));
			}

			if(entry != null){
				// Re-adding through AddOrChangeEntry rebuilds the display strings and applies the
				// minimum-difficulty clamp against the current setting.
				AddOrChangeEntry(reg, MODE_CLOUD, entry.fileId, entry.runningNo, entry.timestamp, entry.campaignName, entry.accomplishedScenarios, entry.silver, entry.rating, entry.ratingMax, entry.minDifficultyUsed, entry.playtime);
			}
		}
	}
	
	
	
	//--------------------------------------------------------------------------------
	// RemoveEntry
	//
	public void RemoveEntry(int modeLocalCloud, int fileId){
		
		FlexList	list = gameSaves;
		
		if(modeLocalCloud == MODE_CLOUD){
			list = cloudSaves;
		}
		
		int			size = list.Count;
		GameSavesEntry	entry = null;
		
		for(int i = 0; i < size; i++){
			GameSavesEntry comp = (GameSavesEntry) list[i];
			
			if(comp.fileId == fileId){
				entry = comp;
				break;
			}
		}
		
		if(entry != null){
			// Removes the first entry with that id; nothing happens when none matches.
			list.Remove(entry);
		}
	}
	
	
	
	//--------------------------------------------------------------------------------
	// GetFilename
	//
	public string GetFilename(int modeLocalCloud, int fileId){
		
		// Suspension and autosave names are the same for local and cloud; other ids get a mode-
		// and service-specific name. For example, local id 7 gives "game7.sav", and cloud id 3
		// under Dropbox gives the Dropbox prefix followed by "3.sav".
		switch(fileId){
			
		case GameSavesList.FILE_ID_SUSPENSION:
			return "suspension.sav";
			
		case GameSavesList.FILE_ID_AUTOSAVE:
			return "autosave.sav";

		default:		
			if(modeLocalCloud == GameSavesList.MODE_LOCAL){
				return "game" + fileId + ".sav";
			}else{
				if(GameOptions.cloud == GameOptions.CLOUD_ICLOUD){ // ICloud
					return GameSavesList.CLOUD_FILENAME_ICLOUD_PREFIX + fileId + ".sav";
				}else{						// Dropbox
					return GameSavesList.CLOUD_FILENAME_DROPBOX_PREFIX + fileId + ".sav";
				}
			}
		}
	}
	
	
	
	//--------------------------------------------------------------------------------
	// Load
	//
	public void	Load(){
		
		// The local list is cleared first, so a missing or unreadable file leaves it empty.
		gameSaves = new FlexList();
		
		// check if TOC file exists
		try {
			// This first open only checks that the file can be read; if it fails, Save writes a
			// new file with the current counter, the flag and the empty list, and loading stops.
			using(FileStream fs = new FileStream(Application.persistentDataPath + "/" + GameSavesList.FILE_NAME_GAME_SAVES_LIST, FileMode.Open, FileAccess.Read)){
				using(BinaryReader br = new BinaryReader(fs)){
					br.Close();
				}
			}
		}catch {
			Save();
			return;
		}
		
		try {
			using(FileStream fs = new FileStream(Application.persistentDataPath + "/" + GameSavesList.FILE_NAME_GAME_SAVES_LIST, FileMode.Open, FileAccess.Read)){
				using(BinaryReader br = new BinaryReader(fs)){
			
					// Field order must stay identical to Save: counter, suspension flag, entry
					// count, then per entry fileId, runningNo, campaignName, silver, scenarios
					// won, timestamp, content and campaignInfo. Rating, playtime and minimum
					// difficulty are not in the file.
					br.BaseStream.Seek(0, SeekOrigin.Begin);
					SetSaveCounter(br.ReadInt32());
					
					flagSuspenseSaveExists = br.ReadBoolean();
					
					int size = br.ReadInt32();
					// A read error stops loading at that entry without notice; entries already
					// added stay in the list.
					for(int s=0; s<size; s++){
						GameSavesEntry	gse = new GameSavesEntry();
						
						gse.fileId					= br.ReadInt32();
						gse.runningNo				= br.ReadInt32();
						gse.campaignName			= br.ReadString();
						gse.silver					= br.ReadInt32();
						gse.accomplishedScenarios	= br.ReadInt32();
						gse.timestamp				= br.ReadString();
						gse.content					= br.ReadString();
						gse.campaignInfo			= br.ReadString();

						gameSaves.Add(gse);
					}
					
					br.Close(); 
				}
			}
		}catch(System.Exception){
			
		}
		
		return;
	}
	
	
	
	//--------------------------------------------------------------------------------
	// Save
	//
	public void	Save(){
		
		try {
			// Load reads only the stored number of entries, so bytes left past the last entry of
			// an older, longer file are never read.
			using(FileStream fs = new FileStream(Application.persistentDataPath + "/" + GameSavesList.FILE_NAME_GAME_SAVES_LIST, FileMode.OpenOrCreate, FileAccess.Write)){
				using(BinaryWriter bw = new BinaryWriter(fs)){
			
					// Only the local list is written, since cloud entries are rebuilt from the
					// cloud files; any exception is swallowed.
					bw.Write(GetSaveCounter());
					
					bw.Write(flagSuspenseSaveExists);
					
					int size = gameSaves.Count;

					bw.Write(size);
					
					// save entries
					for(int i=0; i<size; i++){
						GameSavesEntry	gse = (GameSavesEntry) gameSaves[i];
						
						bw.Write(gse.fileId);
						bw.Write(gse.runningNo);
						bw.Write(gse.campaignName);
						bw.Write(gse.silver);
						bw.Write(gse.accomplishedScenarios);
						bw.Write(gse.timestamp);
						bw.Write(gse.content);
						bw.Write(gse.campaignInfo);
					}
					
					bw.Close(); 		
				}
			}
		}catch(System.Exception){
			
		}
		
		return;
	}
	
	
	
	//--------------------------------------------------------------------------------
	// ExistsSuspensionFile
	//
	public bool	ExistsSuspensionFile(){
		return flagSuspenseSaveExists;
	}
	
	
	
	//--------------------------------------------------------------------------------
	// SetSuspensionFileCorrupted
	//
	public void	SetSuspensionFileCorrupted(){
		// Clears only the in-memory flag; the file keeps the old value until the next Save.
		flagSuspenseSaveExists = false;
	}

	
	
	//--------------------------------------------------------------------------------
	// GetSaveCounter
	//
	public int	GetSaveCounter(){
		
		// Returns the larger of the static counter and the highest cloud running number, and
		// stores that maximum back. Example: counter 4 with cloud entries numbered 2 and 7 returns
		// 7, and the counter becomes 7.
		int counter = 0;
		
		int size = cloudSaves.Count;
		for(int i=0; i<size; i++){
			GameSavesEntry entry = (GameSavesEntry) cloudSaves[i];
			
			if(counter < entry.runningNo){
				counter = entry.runningNo;
			}
		}
		
		if(counter > saveCounter){
			saveCounter = counter;
		}
		
		return saveCounter;
	}
	

	
	//--------------------------------------------------------------------------------
	// SetSaveCounter
	//	
	public void	SetSaveCounter(int i){
		saveCounter = i;
	}
	
	
	
	//--------------------------------------------------------------------------------
	// IncSaveCounter
	//
	public void	IncSaveCounter(){
		saveCounter++;
	}
	
	
	
	//--------------------------------------------------------------------------------
	// GetTimeStamp
	//
	public string GetTimeStamp(){
		// Formatted with the current culture's default date and time pattern.
		return DateTime.Now.ToString();
	}
	
	
	
	//--------------------------------------------------------------------------------
	// GetSaveGames
	//
	public FlexList	GetSaveGames(int modeLoadSave, int modeLocalCloud){
		
		FlexList	list = gameSaves;
		
		if(modeLocalCloud == MODE_CLOUD){
			list = cloudSaves;
		}
		
		int	size = list.Count;
		
		// Works on a new list, so sorting and the inserted empty slot leave the stored lists
		// unchanged, though the entries themselves are shared.
		FlexList newList = new FlexList();

		for(int i=0; i<size; i++){
			GameSavesEntry	gse = (GameSavesEntry) list[i];
			
			// ignore autosave-entry for manual saves
			if((modeLoadSave == GameSavesList.MODE_SAVE) && (gse.fileId == GameSavesList.FILE_ID_AUTOSAVE)){
				// Leaving out the autosave in save mode keeps it from being offered as a slot to
				// save into.
				continue;
			}

			newList.Add(gse);
		}
			
		// sort list
		newList.Sort(LeqRunningNumber);
		
		// put new save section
		if(modeLoadSave == GameSavesList.MODE_SAVE && GetListSize(modeLocalCloud) < GetListSizeMax(modeLocalCloud) ){
			// The room check uses the full stored list, not the filtered copy: with 91 local
			// entries GetListSize gives 90, which is not below 90, so no empty slot is added.
			GameSavesEntry	gseEmpty = new GameSavesEntry();
			
			if(modeLocalCloud == MODE_LOCAL){
				// Local slots take the next counter value as file id; cloud slots take the lowest
				// free id from 1 to 5 among the listed entries.
				gseEmpty.fileId			= GetSaveCounter() + 1;
			}else{
				gseEmpty.fileId = GetFreeCloudFileId(newList);
			}
			
			// Only a proposal: the counter is not incremented here.
			gseEmpty.runningNo		= GetSaveCounter() + 1;
			
			gseEmpty.content		= "[ Empty ]";
			gseEmpty.campaignName	= String.Empty;
			gseEmpty.campaignInfo	= String.Empty;
			
			// Placed at index 0 so the empty slot appears ahead of the sorted saves.
			newList.Insert(0, gseEmpty);
		}
		
		return newList;
	}
	
	
	
	//--------------------------------------------------------------------------------
	// GetFreeCloudFileId
	//
	private int GetFreeCloudFileId(FlexList list){
		
		int size = GetListSizeMax(GameSavesList.MODE_CLOUD);
		
		// The method returns the first id from 1 to 5 that no entry uses. When all are used it returns 6,
		// which is outside the five Dropbox names.
		for(int i = 1; i <= size; ++i){
			
			bool taken = false;
			
			int size2 = list.Count;
			for(int j=0; j<size2; j++){
				GameSavesEntry	gse = (GameSavesEntry) list[j];
				
				if(gse.fileId == i){
					taken = true;
					break;
				}
			}
			
			if(!taken){
				return i;
			}
		}
		
		return GetListSizeMax(GameSavesList.MODE_CLOUD) + 1;
	}
	
	
	
	//--------------------------------------------------------------------------------
	// LeqRunningNumber
	//
	protected bool LeqRunningNumber(System.Object a, System.Object b){		
		// True when a's running number is at least b's; used as the ordering test for
		// FlexList.Sort.
		return ((GameSavesEntry) a).runningNo >= ((GameSavesEntry) b).runningNo;
	}
} 
