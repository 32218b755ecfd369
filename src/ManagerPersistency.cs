/*
 * Saves and restores a whole running game as one binary stream. The stream goes either to a file
 * under the app's persistent data path or, as a byte array, to the cloud helper on mReg. Save and
 * Delete change the slot list under mSaveLock and then persist it. Save and GetByteArrayForSaving
 * both go through WriteContents. Load and LoadFromByteArray both go through ReadContents, which
 * empties the live character lists and object list and rebuilds the scenario from the stream.
 * WriteContents and ReadContents, and likewise WriteCharacter and ReadCharacter, must keep exactly
 * the same field order and types, because nothing in the stream marks where one field ends.
 */
using UnityEngine;
using System;
using System.IO;

	public class ManagerPersistency
	{
        /// <summary>
        /// These four references are taken from the registry once, in the constructor, so a later
        /// reassignment of those registry fields is not seen here.
        /// </summary>
        private CharList charList;
        private CharPool allyPool;

	    private SystemRegistry mReg;
	    private ManagerScenario sm;
		private ManagerItems items;
	    /// <summary>
	    /// Locked by Save and Delete so that slot-list changes and file writes do not interleave;
	    /// it is public, so code outside this class can lock on it too.
	    /// </summary>
	    public object mSaveLock;

	    /// <summary>
	    /// Only sm, charList, allyPool and items are cached; enemyPool, objList, buffList and the
	    /// cloud helper are read through mReg on each use.
	    /// </summary>
	    public ManagerPersistency(SystemRegistry reg)
	    {
	        mReg = reg;
	        sm = mReg.sm;
	        charList = mReg.charList;
	        allyPool = mReg.allyPool;
			items = mReg.items;
	        mSaveLock = new object();
	    }


		/// <summary>
		/// Reads only the header prefix of a local save, for display in the slot list. Any
		/// exception, such as a missing file or a stream that is too short, gives null. An
		/// unrecognised identifier gives an entry whose fields keep their defaults, not null.
		/// </summary>
		public GameSavesEntry GetGameSavesEntryFromFile (string filename)
		{
			GameSavesEntry gameSaveEntry = new GameSavesEntry ();
			try {
				using (FileStream fs = new FileStream (Application.persistentDataPath + "/" + filename, FileMode.Open, FileAccess.Read)) {
					using (BinaryReader br = new BinaryReader(fs))
					{
						br.BaseStream.Seek(0, SeekOrigin.Begin);
						LoadGameSavesEntry(br, gameSaveEntry);
						br.Close();
					}
				}
			}
			catch {
				gameSaveEntry = null;
			}
			return gameSaveEntry;
		}


		/// <summary>
		/// Cloud counterpart of GetGameSavesEntryFromFile: returns null when the cloud reports no
		/// such file, and also on any exception while loading or parsing.
		/// </summary>
		public GameSavesEntry GetGameSavesEntryFromCloudFile (string filename)
		{
			GameSavesEntry gameSaveEntry = new GameSavesEntry ();
			try {
				if (!mReg.myCloud.ExistsFile (filename)) {
					return null;
				}
				byte[] byteArray = mReg.myCloud.LoadFromCloudFile (filename);

			    using (MemoryStream fs = new MemoryStream(byteArray))
			    {
			        using (BinaryReader br = new BinaryReader(fs))
			        {
			            br.BaseStream.Seek(0, SeekOrigin.Begin);
			            LoadGameSavesEntry(br, gameSaveEntry);
			            br.Close();
			        }
			    }
			}
			catch {
				gameSaveEntry = null;
			}
			return gameSaveEntry;
		}


		/// <summary>
		/// Consumes the same header fields that WriteContents writes first, but only up to the play
		/// time. For TM_02 it reads the campaign play-time counter and leaves the scenario counter
		/// after it unread. TM_01 headers hold no play time, so playtime keeps its default.
		/// </summary>
		public void LoadGameSavesEntry (BinaryReader br, GameSavesEntry gameSaveEntry)
		{
			string loadIdentifier = br.ReadString();
			
			if (!loadIdentifier.Equals("TM_01") && !loadIdentifier.Equals("TM_02")) return;
			
			gameSaveEntry.fileId = br.ReadInt32 ();
			gameSaveEntry.runningNo = br.ReadInt32 ();
			gameSaveEntry.timestamp = br.ReadString ();
			string campaignId = br.ReadString ();
			// The campaign id itself is not kept; it is resolved to the campaign's display name.
			gameSaveEntry.campaignName = mReg.cmps.GetCampaignRecord (campaignId).GetName ();
			gameSaveEntry.silver = br.ReadInt32 ();
			gameSaveEntry.rating = br.ReadInt32 ();
			gameSaveEntry.ratingMax = br.ReadInt32 ();
			gameSaveEntry.minDifficultyUsed = br.ReadInt32 ();
			gameSaveEntry.accomplishedScenarios = br.ReadInt32 ();
			if (loadIdentifier.Equals ("TM_02")) {
					gameSaveEntry.playtime = br.ReadInt64();
			}
		}

		/// <summary>
		/// Returns null on any failure, since exceptions are swallowed here and ReadContents also
		/// returns null on its own errors.
		/// </summary>
		public TileGrid Load (int modeLocalCloud, int fileId)
		{
			TileGrid tileGrid = null;
			try {
				// Cloud is used only when the slot mode is 2 and the cloud option is not Dropbox;
				// every other case reads the local file.
				if (modeLocalCloud == GameSavesList.MODE_CLOUD && GameOptions.cloud != GameOptions.CLOUD_DROPBOX) {
					// not local but in cloud
					byte[] byteArray = mReg.myCloud.LoadFromCloudFile (mReg.gameSavesList.GetFilename(modeLocalCloud, fileId));
					// This path goes through LoadFromByteArray, so ReadContents receives -1 as the
					// file id instead of fileId, unlike the local branch.
					tileGrid = LoadFromByteArray (byteArray);
				} else {
					// locally 
					using (FileStream fs = new FileStream (Application.persistentDataPath + "/" + mReg.gameSavesList.GetFilename(modeLocalCloud, fileId), FileMode.Open, FileAccess.Read)) {
						using (BinaryReader br = new BinaryReader(fs))
						{
							br.BaseStream.Seek(0, SeekOrigin.Begin);
							tileGrid = ReadContents (br, fileId);
							br.Close();
						}
					}
				}

			}
			catch {
			}
			return tileGrid;
		}


		/// <summary>
		/// Under the save lock the slot list entry is updated first, and its save counter becomes
		/// the running number written into the file. Returns -1 when the write fails.
		/// </summary>
		public int Save(SystemRegistry reg, int modeLocalCloud, int fileId, string campaignId, int scenId, int turnNo, TileGrid tileGrid)
		{
			int newSaveCounter = -1;
		    lock (mSaveLock)
		    {
				// The slot entry is written first, so that GetSaveCounter on the next line yields
				// the counter that becomes this file's running number.
				mReg.gameSavesList.AddOrChangeEntry(reg, modeLocalCloud, fileId, -1, mReg.gameSavesList.GetTimeStamp(), mReg.sm.GetCampaignRecord().GetName(), mReg.sm.GetCampaignRecord().accomplishedScenarios, Char.GetSilver(), mReg.rating, mReg.game.Cmp().GetMaxRating(), mReg.minDifficultyUsed, -1L);
				newSaveCounter = mReg.gameSavesList.GetSaveCounter();

				try {
					if (modeLocalCloud == GameSavesList.MODE_CLOUD && GameOptions.cloud != GameOptions.CLOUD_DROPBOX) {
						// not local but in cloud
						byte[] byteArray = GetByteArrayForSaving(newSaveCounter, fileId, campaignId, scenId, turnNo, tileGrid); 
						mReg.myCloud.SaveToCloudFile (mReg.gameSavesList.GetFilename(modeLocalCloud, fileId), byteArray);
					} else {
						// locally 
						using (FileStream fs = new FileStream (Application.persistentDataPath + "/" + mReg.gameSavesList.GetFilename(modeLocalCloud, fileId), FileMode.Create, FileAccess.Write)) {
							using (BinaryWriter bw = new BinaryWriter (fs)) {
								WriteContents  (bw, fileId, newSaveCounter, campaignId, scenId, turnNo, tileGrid);
								bw.Close ();
							}
						}
					}
				} catch {
					// A write that fails partway leaves neither a partial file nor a slot entry behind,
					// and -1 tells the caller that nothing was saved.
					File.Delete (Application.persistentDataPath + "/" + mReg.gameSavesList.GetFilename(modeLocalCloud, fileId));
					mReg.gameSavesList.RemoveEntry (modeLocalCloud, fileId);
					newSaveCounter = -1;
				}

				// The slot list is persisted on both paths, so after a failed write it is stored
				// with this slot's entry removed.
				mReg.gameSavesList.Save ();
			}
			return newSaveCounter;
		}

		/// <summary>
		/// A null array makes the MemoryStream constructor throw, which is caught, so the result is
		/// null just as for a corrupt stream.
		/// </summary>
		public TileGrid LoadFromByteArray(byte[] byteArray)
		{
			TileGrid tileGrid = null;
			try {
			    using (MemoryStream fs = new MemoryStream(byteArray))
			    {
			        using (BinaryReader br = new BinaryReader(fs))
			        {
			            br.BaseStream.Seek(0, SeekOrigin.Begin);
			            tileGrid = ReadContents(br, -1);
			            br.Close();
			        }
			    }
			}
			catch {
			}
			return tileGrid;
		}

		/// <summary>
		/// Produces the same bytes that the local branch of Save writes to disk. WriteContents
		/// rethrows its errors, and nothing here catches them.
		/// </summary>
		public byte[] GetByteArrayForSaving (int runningNo, int fileId, string campaignId, int scenId, int turnNo, TileGrid tileGrid)
		{
		    using (MemoryStream fs = new MemoryStream())
		    {
		        using (BinaryWriter bw = new BinaryWriter(fs))
		        {
		            WriteContents(bw, fileId, runningNo, campaignId, scenId, turnNo, tileGrid);
			        bw.Close();
		        }
		        // MemoryStream.ToArray still returns every byte written after the writer has
		        // closed the stream.
		        return fs.ToArray();
		    }
		}

		/// <summary>
		/// Runs under the same lock as Save. The slot entry is removed and the list saved only
		/// after the file deletions above return.
		/// </summary>
		public void Delete (int modeLocalCloud, int fileId)
		{
			lock (mSaveLock) {
				// Mode 1 deletes only the local file. Any other mode with the Dropbox cloud option
				// deletes the local file and also asks the cloud to delete it.
				if (modeLocalCloud == GameSavesList.MODE_LOCAL) {
					File.Delete (Application.persistentDataPath + "/" + mReg.gameSavesList.GetFilename(modeLocalCloud, fileId));
				}
				else {
					if (GameOptions.cloud == GameOptions.CLOUD_DROPBOX) {
						// remove from local too
						File.Delete (Application.persistentDataPath + "/" + mReg.gameSavesList.GetFilename (modeLocalCloud, fileId));
						mReg.myCloud.DelteFile (mReg.gameSavesList.GetFilename (modeLocalCloud, fileId));
					} else {
						mReg.myCloud.DelteFile (mReg.gameSavesList.GetFilename (modeLocalCloud, fileId));
					}
				}
				mReg.gameSavesList.RemoveEntry (modeLocalCloud, fileId);
				mReg.gameSavesList.Save ();
			}
		}


	    /// <summary>
	    /// Always writes the "TM_02" layout, where the two play-time counters follow the
	    /// accomplished-scenario count in the header. Any exception is logged and passed on to the
	    /// caller.
	    /// </summary>
	    private void WriteContents(BinaryWriter bw, int fileId, int runningNo, string campaignId, int scenId, int turnNo, TileGrid tileGrid)
	    {
	        try
	        {
	            // The identifier must come first: both readers reject any stream whose first
	            // string is not TM_01 or TM_02.
	            bw.Write("TM_02");
				bw.Write(fileId);
				bw.Write(runningNo);
				bw.Write(mReg.gameSavesList.GetTimeStamp());
				bw.Write(campaignId);
				bw.Write(Char.GetSilver());
	            bw.Write(mReg.rating);
				bw.Write(mReg.game.Cmp().GetMaxRating());
				// Keeps the lowest difficulty ever used in this campaign, as a side effect of
				// saving. For example, a stored 2 with the current option 1 becomes 1, and it
				// stays 1 after the option goes back to 2.
				mReg.minDifficultyUsed = Mathf.Min (mReg.minDifficultyUsed, GameOptions.difficulty);
	            bw.Write(mReg.minDifficultyUsed);
				bw.Write (mReg.sm.GetCampaignRecord().accomplishedScenarios);
				// Adds the whole seconds since the last save or reload, then restarts that timer,
				// so each save counts only new time. For example, 100 stored plus 42.7 s elapsed
				// writes 142 and resets timestampAtReload to now.
				mReg.gameTimeSecondsCampaign += (long)Mathf.Floor ((float)DateTime.Now.Subtract (mReg.timestampAtReload).TotalSeconds);
				bw.Write (mReg.gameTimeSecondsCampaign);
				mReg.timestampAtReload = DateTime.Now;
				// Same accumulation for the scenario counter, measured from
				// timestampAtScenarioStart, which is then reset.
				mReg.gameTimeSecondsScenario += (long)Mathf.Floor ((float)DateTime.Now.Subtract (mReg.timestampAtScenarioStart).TotalSeconds);
				bw.Write (mReg.gameTimeSecondsScenario);
				mReg.timestampAtScenarioStart = DateTime.Now;

				// Only scenario ids are stored; ReadContents clears the campaign's list and
				// re-marks each id.
				FlexList accomplished = mReg.sm.GetCampaignRecord().GetScenariosAccomplished ();
				bw.Write (accomplished.Count);
				for (int i = 0; i < accomplished.Count; i++) {
					ScenarioRecord sr = (ScenarioRecord)accomplished [i];
					bw.Write (sr.id);
				}
	            bw.Write(mReg.noOfDefeats);
	            bw.Write(mReg.noOfRetreats);

	            bw.Write(mReg.lastUsedSeed);

				int chestLen = mReg.sm.collectedChests.Count;
				bw.Write (chestLen);
				for (int i = 0; i < chestLen; i++) {
					Reward reward = mReg.sm.collectedChests [i];
					// Silver rewards carry no subtype, so -1 marks them. ReadContents turns -1
					// back into TYPE_SILVER with subtype 0, and any other value into TYPE_ITEM
					// with that subtype.
					if (reward.type == Reward.TYPE_SILVER) {
						bw.Write (-1);
					} else {
						bw.Write (reward.subType);
					}
					bw.Write (reward.lvlAmount);
				}

				// hired mercs
				FlexList mercList = mReg.sm.GetCampaignRecord().GetHirableMercs();
				// Count followed by each merc's seven fields; ReadContents reads classId back as a
				// single byte.
				bw.Write (mercList.Count);
				for (int i = 0; i < mercList.Count; i++) {
					MercRecord mr = (MercRecord)mercList[i];
					bw.Write (mr.classId);
					bw.Write (mr.name);
					bw.Write (mr.displayName);
					bw.Write (mr.lvl);
					bw.Write (mr.eliteLvl);
					bw.Write (mr.exp);
					bw.Write (mr.wasBought);
				}
	            bw.Write(scenId);
	            bw.Write(turnNo);
				// Read back with ReadInt32 and passed to SetSpawnProbability.
				bw.Write(mReg.enemyPool.GetSpawnProbability());


				bw.Write(mReg.cursor.GetX ());
				bw.Write(mReg.cursor.GetY ());



				// Three floats; the reader applies them after the camera has been set up for the
				// rebuilt scenario.
				bw.Write(Camera.main.transform.position.x);
				bw.Write(Camera.main.transform.position.y);
				bw.Write(Camera.main.transform.position.z);


				bw.Write(Faction.IsWarNeutralAlly());
				bw.Write(Faction.IsWarNeutralEnemy());

				// ReadContents reads each object's type back as one byte, then its info string and
				// its two coordinates.
				bw.Write (mReg.objList.GetSize ());
				foreach (Obj obj in mReg.objList) {
					bw.Write(obj.GetType ());
					bw.Write(obj.GetInfo ());
					bw.Write(obj.GetX ());
					bw.Write(obj.GetY ());
				}

				// Header entry 4
				// Ally pool chars
				bw.Write(allyPool.GetMaxActiveFactionMembers());
				// After the two member limits come three character lists, in this order: ally
				// pool, enemy pool, charList. Each is a count followed by WriteCharacter records.
				bw.Write(mReg.enemyPool.GetMaxActiveFactionMembers());

	            bw.Write(allyPool.GetSize());
				foreach (Char chr in allyPool)
	            {
	                WriteCharacter(chr, bw);
	            }


				// Header entry 5
				// Enemy pool chars
				bw.Write(mReg.enemyPool.GetSize());
				foreach (Char chr in mReg.enemyPool) {
					WriteCharacter (chr, bw);
				}

	            // Header entry
	            bw.Write(charList.GetSize());
	            foreach (Char chr in charList)
	            {
	                WriteCharacter(chr, bw);
	            }

				// buffList
				bw.Write(mReg.buffList.GetSize());
				// The reader takes attrib as one byte, and factionSrc, amount and duration as
				// Int32 values.
				foreach (Buff buff in mReg.buffList) {
					bw.Write (buff.name);
					bw.Write (buff.factionSrc);
					bw.Write (buff.attrib);
					bw.Write (buff.amount);
					bw.Write (buff.duration);
				}
				
				// Inventory and scenario statistics write their own sections; their Load
				// counterparts are called at the same point in ReadContents. The spare zero and
				// the campaign-finished flag follow them.
				items.SaveInventoryItems(bw);

				// Scenario statistics
				mReg.sm.GetCurrentScenarioStats().Save(bw);

				// spare for future use
				bw.Write(0);
				
				// Campaign finished
				bw.Write(mReg.sm.GetCampaignRecord().flagFinishedCampaign);
	        }
	        catch
	        {
	            // The rethrow lets Save's catch remove the file and the slot entry and return -1.
	            Debug.Log("Error while saving the game");
	            throw;
	        }
	    }

		/// <summary>
		/// The per-character layout is mirrored field for field by ReadCharacter. A failure partway
		/// is passed on to the outer save.
		/// </summary>
		private void WriteCharacter(Char chr, BinaryWriter bw)
		{
			// The first ten values are exactly the ones ReadCharacter passes to
			// CharFactory.Create.
			bw.Write(chr.GetClassId());
			bw.Write(chr.GetLvl());
			bw.Write(chr.GetFirstName());
			bw.Write(chr.GetDisplayName());
			bw.Write(chr.GetX());
			bw.Write(chr.GetY());
			bw.Write(chr.GetFaction());
			bw.Write(chr.IsKeyChar());
			bw.Write(chr.GetEliteLvl());
			bw.Write(chr.IsSummoned());
			bw.Write(chr.GetNoOfTimesDefeated());
			// Read back as one byte and restored through AddCondition.
			bw.Write(chr.GetConditions());

			// equipment
			bw.Write(chr.equipment[0].type);
			// Exactly four equipment slots, each stored as type, level and class ability.
			// ReadCharacter reads every value as a byte and then re-equips the four slots by type
			// and level.
			bw.Write(chr.equipment[0].lvl);
			bw.Write(chr.equipment[0].classAbility);

			bw.Write(chr.equipment[1].type);
			bw.Write(chr.equipment[1].lvl);
			bw.Write(chr.equipment[1].classAbility);

			bw.Write(chr.equipment[2].type);
			bw.Write(chr.equipment[2].lvl);
			bw.Write(chr.equipment[2].classAbility);

			bw.Write(chr.equipment[3].type);
			bw.Write(chr.equipment[3].lvl);
			bw.Write(chr.equipment[3].classAbility);

			bw.Write(chr.GetExp());
			bw.Write(chr.GetHP());
			bw.Write(chr.GetTurnsStillKnockedOut());
			bw.Write(chr.GetMP());
			bw.Write(chr.GetAgg());
			bw.Write(chr.HasFinishedTurn());
			bw.Write(chr.IsHidden());
			bw.Write(chr.canLootChest);
			// polymorph
			bw.Write(chr.IsPoolCharacter());
			// AI role, followed by three coordinate pairs: courier target, waypoint 1 and waypoint
			// 2.
			bw.Write(chr.GetAIRole());
			bw.Write(chr.GetAICourierTarget ().GetX ());
			bw.Write(chr.GetAICourierTarget ().GetY ());
			bw.Write(chr.GetAIWaypoint1 ().GetX ());
			bw.Write(chr.GetAIWaypoint1 ().GetY ());
			bw.Write(chr.GetAIWaypoint2 ().GetX ());
			bw.Write(chr.GetAIWaypoint2 ().GetY ());


			// Meta-Skills
			bw.Write(chr.defaultSkill);
			// The focus object writes its own block, which must match what ReadFocusLevels
			// consumes.
			chr.focus.WriteFocusLevels (bw);


			// The statistics block exists only for allies. ReadCharacter asks IsAlly on the
			// rebuilt character, so the faction restored earlier decides on both sides whether
			// these nineteen values and two spares are present.
			if (chr.IsAlly()) {
				// statistics
				bw.Write (chr.statEmployed);
				bw.Write (chr.statNoOfKills);
				bw.Write (chr.statNoOfDeaths);
				bw.Write (chr.statTurnsSurvived);
				bw.Write (chr.statMoved);
				bw.Write (chr.statMaxDamage);
				bw.Write (chr.statTotalDamageDirect);
				bw.Write (chr.statTotalDamageRetaliation);
				bw.Write (chr.statTotalHPLoss);
				bw.Write (chr.statOutpostsConquered);
				bw.Write (chr.statPillarsConquered);
				bw.Write (chr.statGoldLooted);
				bw.Write (chr.statItemsLooted);
				bw.Write (chr.statChestsCollected);
				bw.Write (chr.statNoOfTimesAttacked);
				bw.Write (chr.statNoOfAttacks);
				bw.Write (chr.statHealingDone);
				bw.Write (chr.statHealingReceived);
				bw.Write (chr.statUnitsAffectedBySkills);

				// spare for future use
				bw.Write (0);
				// Two zero spares; ReadCharacter skips exactly two Int32 values for allies.
				bw.Write (0);
			}

			// Written for every character, after the optional ally block.
			bw.Write(chr.statDamageThisTurn);
	    }


	    /// <summary>
	    /// Pools, character list and objects are cleared before anything is read, so a failed load
	    /// still leaves them empty. Exceptions are logged and null is returned.
	    /// </summary>
	    private TileGrid ReadContents (BinaryReader br, int fileId)
	    {
	        charList.Clear();
	        allyPool.Clear();
	        mReg.enemyPool.Clear();
			mReg.objList.Clear();

	        TileGrid tg = null;
	        try
	        {
	            string loadIdentifier = br.ReadString();

				// An unknown identifier returns before silver, rating or campaign data are
				// touched, but the lists cleared above stay empty.
				if (!loadIdentifier.Equals("TM_01") && !loadIdentifier.Equals("TM_02")) return null;

				// Slot id, running number, timestamp and maximum rating are read to keep the
				// stream in step; nothing here assigns them.
				int savedFileId = br.ReadInt32();
	            int runningNo = br.ReadInt32();
	            string timestamp = br.ReadString();

				string campaignId = br.ReadString();

				Char.SetSilver (br.ReadInt32());
	            mReg.rating = br.ReadInt32();
	            int ratingMax = br.ReadInt32();

	            mReg.minDifficultyUsed = br.ReadInt32();

				mReg.cmps.GetCampaignRecord (campaignId).accomplishedScenarios = br.ReadInt32();
	            if (loadIdentifier.Equals("TM_02"))
	            { // attach gametimes
		            // Both timers restart at load time, so only time played after this reload is
		            // added at the next save. If the header ends early, both counters become zero.
		            try
		            {
		                mReg.timestampAtReload = DateTime.Now;
		                mReg.timestampAtScenarioStart = DateTime.Now;
		                mReg.gameTimeSecondsCampaign = br.ReadInt64();
		                mReg.gameTimeSecondsScenario = br.ReadInt64();
		            }
		            catch
		            {
		                mReg.gameTimeSecondsCampaign = 0;
		                mReg.gameTimeSecondsScenario = 0;
		            }

	            }

				// Resetting before re-marking means scenarios missing from the save end up not
				// accomplished.
				mReg.cmps.GetCampaignRecord (campaignId).ResetScenarioAccomplished ();
				int len = br.ReadInt32();
				for (int j = 0; j < len; j++) {
					int scenarioId = br.ReadInt32 ();
					mReg.cmps.GetCampaignRecord (campaignId).EnforceScenarioAccomplished (scenarioId);
				}
				

				// The count is always read to keep the stream aligned, but an autosave keeps the
				// current live value.
				int noOfDefeats = br.ReadInt32();
	            // in case of successfull campaign noOfDefeats is reset
	            if (fileId != GameSavesList.FILE_ID_AUTOSAVE)
	            {
	                mReg.noOfDefeats = noOfDefeats;
	            }

	            mReg.noOfRetreats = br.ReadInt32();

	            mReg.lastUsedSeed = br.ReadInt32();

				int chestLen = br.ReadInt32();
				// A new list replaces any chests collected before the load.
				mReg.sm.collectedChests = new RewardList ();
	            for (int i = 0; i < chestLen; i ++) {
					int rewardType = br.ReadInt32 ();
					int rewardAmount =  br.ReadInt32();
					if (rewardType == -1) mReg.sm.collectedChests.Add (Reward.TYPE_SILVER, 0, rewardAmount);
					else mReg.sm.collectedChests.Add (Reward.TYPE_ITEM, rewardType, rewardAmount);
				}

				// hired mercs
				mReg.cmps.GetCampaignRecord (campaignId).ResetHirableMercs ();
				// The campaign's merc list is emptied and rebuilt from the stream, passing true as
				// the final argument for every entry.
				int mercLen = br.ReadInt32();
				for (int i = 0; i < mercLen; i ++) {
					byte classId = br.ReadByte ();
					string name = br.ReadString ();
					string displayName = br.ReadString ();
					int lvl = br.ReadInt32 ();
					int eliteLvl = br.ReadInt32 ();
					int exp = br.ReadInt32 ();
					bool wasBought = br.ReadBoolean();
					
					mReg.cmps.GetCampaignRecord (campaignId).AddHirableMerc (classId, name, displayName, lvl, eliteLvl, exp, wasBought, true);
				}

				int scenId = br.ReadInt32();
	            sm.SetScenId(scenId);
				sm.SetTurnNo(br.ReadInt32());
				mReg.enemyPool.SetSpawnProbability(br.ReadInt32());

	            if (fileId == GameSavesList.FILE_ID_AUTOSAVE)
	            {
	                // An autosave builds scenario 0 with the flag set, instead of the stored
	                // scenario id used by other slots.
	                tg = sm.CreateScenario (campaignId, 0, true);
	            }
	            else
	            {
	                tg = sm.CreateScenario (campaignId, scenId, false);
	            }

				// needs to be called after scenario is built, sets camera min/max
				mReg.camera.Init (tg);

				// Both coordinates are always read so the stream stays aligned, even when the
				// cursor is not moved.
				int gx = br.ReadInt32();
				int gy = br.ReadInt32();
				if (fileId != GameSavesList.FILE_ID_AUTOSAVE)
				{
					// cursor is set to initial position at creation of scenario above
					mReg.cursor.SetXY(gx, gy);
				}
				
				float xcam = br.ReadSingle();
				float ycam = br.ReadSingle();
				float zcam = br.ReadSingle();
				// The stored position is applied after Init, and only then do Reset and SnapToGrid
				// run.
				mReg.camera.transform.position = new Vector3(xcam, ycam, zcam);
				mReg.camera.Reset ();
				mReg.camera.SnapToGrid ();
				
				Faction.DeclareWarNeutralAlly (br.ReadBoolean ());
				Faction.DeclareWarNeutralEnemy (br.ReadBoolean ());

				// Objects are re-added in stored order with the same four fields that
				// WriteContents wrote.
				int noOfObjs = br.ReadInt32();
				for (int i = 0; i < noOfObjs; i++) {
					byte objType = br.ReadByte();
					string objInfo = br.ReadString();
					int objX = br.ReadInt32();
					int objY = br.ReadInt32();
					mReg.objList.Add (objType, objInfo, objX, objY);
				}


				// Header entry 4
				// Ally pool chars
				allyPool.SetMaxActiveFactionMembers (br.ReadInt32());
				mReg.enemyPool.SetMaxActiveFactionMembers(br.ReadInt32());

				// Characters are added back to the same three lists in the order they were
				// written: ally pool, enemy pool, then charList.
				int numChars = br.ReadInt32();
				for (int i = 0; i < numChars; i++) {
					Char chr = ReadCharacter (br);
					allyPool.Add(chr);
				}


	            // Header entry 5
				// Enemy pool chars
				numChars = br.ReadInt32();
				for (int i = 0; i < numChars; i++) {
					Char chr = ReadCharacter (br);
					mReg.enemyPool.Add(chr);
				}

	            // Header entry
	            numChars = br.ReadInt32();
	            for (int i = 0; i < numChars; i++)
	            {
	                Char chr = ReadCharacter(br);
	                charList.Add(chr);
	            }


				// buff list
				mReg.buffList.Clear ();
				// The buff list is cleared only here, so a failure earlier in the load leaves the
				// previous buffs in place.
				numChars = br.ReadInt32 ();
				for (int i = 0; i < numChars; i++) {
					string buffName = br.ReadString ();
					int factionSrc = br.ReadInt32 ();
					byte attrib = br.ReadByte ();
					int amount = br.ReadInt32 ();
					int duration = br.ReadInt32 ();
					Buff buff = new Buff (buffName, factionSrc, attrib, amount, duration);
					mReg.buffList.AddBuff (buff);
				}

				// Must consume exactly what SaveInventoryItems wrote; the statistics section and
				// one spare Int32 follow.
				items.LoadInventoryItems(br);

				// Scenario statistics
				mReg.sm.GetCurrentScenarioStats().Load(br);
				
				// spare for future use
				br.ReadInt32();

				// Campaign finished
				try {
					// A stream that ends before this flag gives false instead of failing the whole
					// load.
					mReg.cmps.GetCampaignRecord (campaignId).flagFinishedCampaign = br.ReadBoolean();
				}
				catch {
					mReg.cmps.GetCampaignRecord(campaignId).flagFinishedCampaign = false;
				}

				if (loadIdentifier.Equals("TM_01"))
				{
					// TM_01 streams carry the two play-time counters after the campaign flag
					// rather than in the header; a stream that ends here gives zero for both.
					try
					{
						mReg.timestampAtReload = DateTime.Now;
						mReg.timestampAtScenarioStart = DateTime.Now;
						mReg.gameTimeSecondsCampaign = br.ReadInt64();
						mReg.gameTimeSecondsScenario = br.ReadInt64();
					}
					catch
					{
						mReg.gameTimeSecondsCampaign = 0;
						mReg.gameTimeSecondsScenario = 0;
					}

				}


	        }
	        catch
	        {
	            // On any failure the result is null, and the pools and lists may hold whatever was
	            // read before the error.
	            Debug.Log("Error while loading the save game");
	            tg = null;
	        }
	        return tg;
	    }

		/// <summary>
		/// Reads the first ten fields and builds the character through CharFactory.Create, then
		/// applies the remaining fields to that object in the order WriteCharacter wrote them.
		/// </summary>
		private Char ReadCharacter(BinaryReader br)
	    {
	        byte classId = br.ReadByte();
	        int lvl = br.ReadInt32();
	        string name = br.ReadString();
	        string displayName = br.ReadString();
	        int gx = br.ReadInt32();
	        int gy = br.ReadInt32();
			int faction = br.ReadInt32();
	        bool isKeyChar = br.ReadBoolean();
	        int eliteLvl = br.ReadInt32();
	        bool summoned = br.ReadBoolean();

			// workaround: Jennifer advanced directly to May-promotion-level due to bug in Level-Up
			if (name.Equals("Jennifer") && eliteLvl == 0) eliteLvl = 1;

			Char chr = CharFactory.Create (mReg, true, classId, lvl, name, displayName, gx, gy, faction, isKeyChar, eliteLvl, summoned, true, lvl);
	        
            chr.SetNoOfTimesDefeated(br.ReadInt32());
            // One byte, added through AddCondition on the newly created character.
            chr.AddCondition(br.ReadByte());

	        // Equipment
			chr.equipment [0].type = br.ReadByte ();
			chr.equipment [0].lvl = br.ReadByte ();
			chr.equipment [0].classAbility = br.ReadByte ();

			chr.equipment[1].type = br.ReadByte();
			chr.equipment[1].lvl = br.ReadByte();
            chr.equipment[1].classAbility = br.ReadByte();

			chr.equipment[2].type = br.ReadByte();
			chr.equipment[2].lvl = br.ReadByte();
            chr.equipment[2].classAbility = br.ReadByte();

			chr.equipment[3].type = br.ReadByte();
			chr.equipment[3].lvl = br.ReadByte();
            chr.equipment[3].classAbility = br.ReadByte();
            
            // Equipping starts only after all four slots are read, so each call sees complete slot
            // data; it uses mReg.items, not the cached items field.
            for (int i = 0; i <= 3; i++)
            {
				mReg.items.EquipItem(chr, chr.equipment[i].type, chr.equipment[i].lvl);
            }


			// HP is set here, before the focus levels are read; the final SetHP, which runs after
			// the focus changes are applied, sets it again.
			chr.SetExp(br.ReadInt32());
			chr.SetHP(br.ReadInt32());
			chr.SetTurnsStillKnockedOut(br.ReadInt32());
			chr.SetMP(br.ReadInt32());
			chr.SetAgg(br.ReadInt32());
			chr.SetFinishedTurn(br.ReadBoolean());
			chr.SetHidden (br.ReadBoolean ());
			chr.canLootChest = br.ReadBoolean ();
			// polymorph
			chr.SetPoolCharacter (br.ReadBoolean ());
			chr.SetAIRole (br.ReadInt32 ());
			int cx =  br.ReadInt32 ();
			int cy =  br.ReadInt32 ();
			chr.SetAICourierTarget (new Coord (cx, cy));
			int w1x =  br.ReadInt32 ();
			int w1y =  br.ReadInt32 ();
			chr.SetAIWaypoint1(new Coord (w1x, w1y));
			int w2x =  br.ReadInt32 ();
			int w2y =  br.ReadInt32 ();
			chr.SetAIWaypoint2(new Coord (w2x, w2y));

			// meta-skills
			chr.defaultSkill = br.ReadInt32 ();
			chr.focus.ReadFocusLevels (chr, br);

			// statistics
			if (chr.IsAlly ()) {
				// IsAlly is asked on the rebuilt character, so its restored faction decides
				// whether this block is read, matching the check in WriteCharacter.
				chr.statEmployed = br.ReadInt32 ();
				chr.statNoOfKills = br.ReadInt32 ();
				chr.statNoOfDeaths = br.ReadInt32 ();
				chr.statTurnsSurvived = br.ReadInt32 ();
				chr.statMoved = br.ReadInt32 ();
				chr.statMaxDamage = br.ReadInt32 ();
				chr.statTotalDamageDirect = br.ReadInt32 ();
				chr.statTotalDamageRetaliation = br.ReadInt32 ();
				chr.statTotalHPLoss = br.ReadInt32 ();
				chr.statOutpostsConquered = br.ReadInt32 ();
				chr.statPillarsConquered = br.ReadInt32 ();
				chr.statGoldLooted = br.ReadInt32 ();
				chr.statItemsLooted = br.ReadInt32 ();
				chr.statChestsCollected = br.ReadInt32 ();
				chr.statNoOfTimesAttacked = br.ReadInt32 ();
				chr.statNoOfAttacks = br.ReadInt32 ();
				chr.statHealingDone = br.ReadInt32 ();
				chr.statHealingReceived = br.ReadInt32 ();
				chr.statUnitsAffectedBySkills = br.ReadInt32 ();

				// spare for future use
				br.ReadInt32();
				// Skips the two spare values that WriteCharacter writes for allies.
				br.ReadInt32();
			}

			// Read for every character, after the optional ally block.
			chr.statDamageThisTurn = br.ReadInt32();

			// Runs only after the focus levels have been read, and before the final HP adjustment.
			chr.focus.ApplyFocusBasedChangesAferCharReload (chr);
			chr.SetHP (chr.GetHP()); // adjust based on new max HP
	        return chr;
	    }
	}
