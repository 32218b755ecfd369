using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The slot list (games_toc.sav) and the save headers, in-process: GameSavesList and
/// ManagerPersistency.GetGameSavesEntryFromFile work without the scene.
/// </summary>
[Collection("InProcess")]
public class SaveListRulesTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// persistentDataPath and GameOptions are static and shared by all tests; the InProcess
	/// collection keeps xUnit from running these tests side by side, and Dispose puts the path
	/// back.
	/// </summary>
	readonly string oldDataPath = Application.persistentDataPath;

	public SaveListRulesTests()
	{
		Directory.CreateDirectory(dir);
		Application.persistentDataPath = dir;
		// These options are set before every test so no test inherits values left by another.
		GameOptions.difficulty = GameOptions.DIFFICULTY_3;
		GameOptions.cloud = GameOptions.CLOUD_DROPBOX;
	}

	public void Dispose()
	{
		Application.persistentDataPath = oldDataPath;
		Directory.Delete(dir, true);
	}

	static void AddLocal(GameSavesList list, int fileId, int won, int silver, long playtime)
	{
		// The timestamp ends in the file id, so slot 2 gets "1/2/2025 10:00:02", as the expected
		// texts require.
		list.AddOrChangeEntry(null, GameSavesList.MODE_LOCAL, fileId, -1, "1/2/2025 10:00:0" + fileId, "Tutorial", won, silver, 0, 0, GameOptions.DIFFICULTY_3, playtime);
	}

	static List<GameSavesEntry> Entries(GameSavesList list, byte loadSave, byte localCloud)
	{
		return list.GetSaveGames(loadSave, localCloud).Cast<GameSavesEntry>().ToList();
	}

	[Fact]
	public void TheSlotListComesBackFromItsFileNewestFirst()
	{
		GameSavesList saved = new GameSavesList();
		saved.SetSaveCounter(0);
		AddLocal(saved, GameSavesList.FILE_ID_AUTOSAVE, 1, 10, 60);
		AddLocal(saved, 1, 1, 20, 3725);
		AddLocal(saved, 2, 2, 30, 7200);
		AddLocal(saved, GameSavesList.FILE_ID_SUSPENSION, 2, 30, 7200);
		saved.Save();
		saved.SetSaveCounter(0);

		GameSavesList loaded = new GameSavesList();
		loaded.Load();
		List<GameSavesEntry> load = Entries(loaded, GameSavesList.MODE_LOAD, GameSavesList.MODE_LOCAL);
		// The autosave (0) comes first, then the highest number. The suspension entry is not
		// listed; ExistsSuspensionFile reports it instead.
		Assert.Equal(new int[] { 0, 2, 1 }, load.Select(e => e.fileId));
		Assert.Equal("autosave: Replay last scenario.   Won: 1   Silver: 10", load[0].content);
		Assert.Equal("#2   Won: 2   Silver: 30   1/2/2025 10:00:02", load[1].content);
		// 3725 seconds is 1 h 2 min 5 s, shown as hours:minutes, "1:02".
		Assert.Equal("Tutorial - Play Time 1:02 - Min. difficulty: 3 Bishop", load[2].campaignInfo);
		Assert.True(loaded.ExistsSuspensionFile());

		// saving offers a new slot after the highest number, and no autosave
		List<GameSavesEntry> save = Entries(loaded, GameSavesList.MODE_SAVE, GameSavesList.MODE_LOCAL);
		// The highest slot is 2, so the new one is 3.
		Assert.Equal(new int[] { 3, 2, 1 }, save.Select(e => e.fileId));
		Assert.Equal("[ Empty ]", save[0].content);
	}

	[Fact]
	public void ADeletedSlotStaysGoneThoughTheFileIsRewrittenShorter()
	{
		GameSavesList saved = new GameSavesList();
		saved.SetSaveCounter(0);
		AddLocal(saved, GameSavesList.FILE_ID_AUTOSAVE, 0, 0, 0);
		AddLocal(saved, 1, 0, 0, 0);
		AddLocal(saved, 2, 0, 0, 0);
		saved.Save();
		saved.RemoveEntry(GameSavesList.MODE_LOCAL, 2);
		// This write is shorter than the first. The load must not find slot 2 in the bytes the
		// first write left after the new end.
		saved.Save();

		GameSavesList loaded = new GameSavesList();
		loaded.Load();
		Assert.Equal(new int[] { 0, 1 }, Entries(loaded, GameSavesList.MODE_LOAD, GameSavesList.MODE_LOCAL).Select(e => e.fileId));
	}

	[Fact]
	public void WithoutASlotListFileTheListIsEmptyAndTheFileIsWritten()
	{
		GameSavesList loaded = new GameSavesList();
		loaded.Load();
		Assert.Empty(Entries(loaded, GameSavesList.MODE_LOAD, GameSavesList.MODE_LOCAL));
		Assert.False(loaded.ExistsSuspensionFile());
		// Loading without a slot list file writes one.
		Assert.True(File.Exists(Path.Combine(dir, "games_toc.sav")));
	}

	[Theory]
	[InlineData(GameSavesList.MODE_LOCAL, 89, 90)]
	[InlineData(GameSavesList.MODE_LOCAL, 90, -1)]
	[InlineData(GameSavesList.MODE_CLOUD, 4, 3)]
	[InlineData(GameSavesList.MODE_CLOUD, 5, -1)]
	public void AFreeSlotIsOfferedOnlyBelowTheLimit(byte localCloud, int used, int freeFileId)
	{
		GameSavesList list = new GameSavesList();
		list.SetSaveCounter(0);
		if (localCloud == GameSavesList.MODE_LOCAL) {
			AddLocal(list, GameSavesList.FILE_ID_AUTOSAVE, 0, 0, 0);
			for (int i = 1; i <= used; i++)
				AddLocal(list, i, 0, 0, 0);
		}
		else {
			// cloud slots are numbered 1 to 5; the one left out (3) is the free one
			foreach (int id in new int[] { 1, 2, 4, 5, 3 }.Take(used))
				list.AddOrChangeEntry(null, GameSavesList.MODE_CLOUD, id, id, "t", "Tutorial", 0, 0, 0, 0, GameOptions.DIFFICULTY_3, 0);
		}
		// The first entry of the save list is the offered free slot. When the list is full, the
		// first entry is an existing slot instead of "[ Empty ]".
		GameSavesEntry first = Entries(list, GameSavesList.MODE_SAVE, localCloud).First();
		if (freeFileId < 0)
			Assert.NotEqual("[ Empty ]", first.content);
		else
			Assert.Equal(freeFileId, first.fileId);
	}

	/// <summary>A save file header: layout TM_02 holds the play times, TM_01 does not.</summary>
	static byte[] Header(string layout, string campaignId)
	{
		using (MemoryStream ms = new MemoryStream()) {
			using (BinaryWriter bw = new BinaryWriter(ms)) {
				bw.Write(layout);
				bw.Write(4);			// file id
				bw.Write(17);			// running number
				bw.Write("1/2/2025 10:00:00");
				bw.Write(campaignId);
				bw.Write(345);			// silver
				bw.Write(5);			// rating
				bw.Write(8);			// max rating
				bw.Write(GameOptions.DIFFICULTY_2);
				bw.Write(2);			// scenarios won
				if (layout == "TM_02") {
					bw.Write(3725L);	// campaign seconds
					bw.Write(61L);		// scenario seconds
				}
			}
			return ms.ToArray();
		}
	}

	[Theory]
	[InlineData("TM_02")]
	[InlineData("TM_01")]
	public void BothLayoutsGiveTheSlotHeader(string layout)
	{
		SystemRegistry reg = new SystemRegistry();
		reg.cmps = new Campaigns(reg);
		File.WriteAllBytes(Path.Combine(dir, "a.sav"), Header(layout, "Tut"));

		GameSavesEntry e = new ManagerPersistency(reg).GetGameSavesEntryFromFile("a.sav");
		// The id "Tut" comes back as the campaign name "Tutorial". TM_01 carries no play time in
		// the header, so it reads as 0.
		Assert.Equal(new object[] { 4, 17, "1/2/2025 10:00:00", "Tutorial", 345, 5, 8, GameOptions.DIFFICULTY_2, 2, layout == "TM_02" ? 3725L : 0L },
			new object[] { e.fileId, e.runningNo, e.timestamp, e.campaignName, e.silver, e.rating, e.ratingMax, e.minDifficultyUsed, e.accomplishedScenarios, e.playtime });
	}

	[Theory]
	[InlineData("missing")]
	[InlineData("cut short")]
	[InlineData("unknown campaign")]
	public void ABrokenSaveGivesNoSlotHeader(string fault)
	{
		SystemRegistry reg = new SystemRegistry();
		reg.cmps = new Campaigns(reg);
		// Thirty bytes end inside the timestamp: 6 for "TM_02" with its length byte, 8 for the two
		// ints, then 18 for the timestamp up to byte 32.
		byte[] header = Header("TM_02", fault == "unknown campaign" ? "Xyz" : "Tut");
		if (fault == "cut short")
			File.WriteAllBytes(Path.Combine(dir, "a.sav"), header.Take(30).ToArray());
		else if (fault != "missing")
			File.WriteAllBytes(Path.Combine(dir, "a.sav"), header);

		Assert.Null(new ManagerPersistency(reg).GetGameSavesEntryFromFile("a.sav"));
	}
}

/// <summary>
/// Whole save files, through the game: written and read back, the old TM_01 layout, and broken
/// files placed in the --data folder.
/// </summary>
public class SaveFileRulesTests
{
	static string Dump(GameProcess game)
	{
		return string.Join("\n", game.ScreenLines());
	}

	/// <summary>
	/// The file without what changes from one save to the next: file id, running number,
	/// timestamp and the two play-time counters.
	/// </summary>
	static byte[] Body(byte[] save)
	{
		// BinaryWriter prefixes a string shorter than 128 bytes with one length byte. The layout
		// is bytes 0 to 5, the two ints 6 to 13, and the timestamp starts at 14. With a
		// 17-character timestamp, afterTimestamp = 32. With "Tut", playTimes = 32 + 4 + 20 = 56.
		int timestamp = 14, afterTimestamp = timestamp + 1 + save[timestamp];
		int campaign = afterTimestamp, playTimes = campaign + 1 + save[campaign] + 5 * 4;
		// This keeps the layout, the campaign and the five ints after it, then drops the two
		// 8-byte play times. It holds only for TM_02, where the play times follow those ints.
		return save.Take(6).Concat(save.Skip(afterTimestamp).Take(playTimes - afterTimestamp)).Concat(save.Skip(playTimes + 16)).ToArray();
	}

	[Fact]
	public void ALoadedSaveIsWrittenAgainUnchanged()
	{
		using (GameProcess game = new GameProcess()) {
			game.ReachCamp();
			game.Tap("icon_save", 20);
			game.Tap("[ Empty ]", 10);
			game.Tap("Close", 20);
			game.Tap("icon_load", 20);
			game.Tap("#1   ");
			game.Tap("#1   ");
			game.Tap("Yes");
			Assert.True(game.WaitFor("Victories: "), Dump(game));
			game.Tap("icon_save", 20);
			game.Tap("[ Empty ]", 10);
			// The second save goes to slot 2, that is game2.sav.
			Assert.True(game.Shows("#2   "), Dump(game));

			byte[] first = File.ReadAllBytes(Path.Combine(game.DataDir, "game1.sav"));
			byte[] second = File.ReadAllBytes(Path.Combine(game.DataDir, "game2.sav"));
			Assert.Equal(Body(first), Body(second));
		}
	}

	/// <summary>
	/// A camp save with empty pools (layout TM_01 keeps the play times at the end), and a slot list
	/// with its one entry.
	/// </summary>
	static void WriteCampSave(string dir, string layout)
	{
		Directory.CreateDirectory(dir);
		using (BinaryWriter bw = new BinaryWriter(File.Create(Path.Combine(dir, "game1.sav")))) {
			bw.Write(layout);
			bw.Write(1); bw.Write(1);			// file id, running number
			bw.Write("1/2/2025 10:00:00");
			bw.Write("Tut");
			bw.Write(345); bw.Write(0); bw.Write(4);	// silver, rating, max rating
			bw.Write(0); bw.Write(1);			// min difficulty, scenarios won
			if (layout == "TM_02") {
				bw.Write(3725L); bw.Write(5L);	// play times
			}
			bw.Write(1); bw.Write(1);			// scenarios won: [1]
			bw.Write(0); bw.Write(3); bw.Write(0);		// defeats, retreats, seed
			bw.Write(0); bw.Write(0);			// chests, mercenaries
			bw.Write(0); bw.Write(1); bw.Write(100);	// scenario 0 (camp), turn, spawn probability
			bw.Write(4); bw.Write(4);			// cursor
			bw.Write(4f); bw.Write(-3.5f); bw.Write(-8f);	// camera
			bw.Write(false); bw.Write(false);		// war with neutrals
			bw.Write(0);					// objects
			bw.Write(3); bw.Write(0);			// max active allies, enemies
			bw.Write(0); bw.Write(0); bw.Write(0);		// ally pool, enemy pool, battlefield
			bw.Write(0); bw.Write(0);			// buffs, inventory
			// scenario statistics
			for (int i = 0; i < 8; i++) bw.Write(0);
			bw.Write(string.Empty); bw.Write(0); bw.Write(string.Empty);
			for (int i = 0; i < 21; i++) bw.Write(0);
			bw.Write(string.Empty); bw.Write(string.Empty);
			bw.Write(0);					// spare
			bw.Write(false);				// campaign finished
			// TM_01 keeps the play times after everything else, TM_02 right after the header.
			if (layout == "TM_01") {
				bw.Write(3725L); bw.Write(5L);	// play times
			}
		}
		using (BinaryWriter bw = new BinaryWriter(File.Create(Path.Combine(dir, "games_toc.sav")))) {
			bw.Write(1); bw.Write(false); bw.Write(1);	// save counter, suspension, entries
			bw.Write(1); bw.Write(1); bw.Write("Tutorial"); bw.Write(345); bw.Write(1);
			bw.Write("1/2/2025 10:00:00"); bw.Write("#1   Won: 1   Silver: 345"); bw.Write("Tutorial");
		}
	}

	static void LoadFirstSlot(GameProcess game)
	{
		game.Tap("Load", 20);
		game.Tap("#1   ");
		game.Tap("Yes", 20);
	}

	[Theory]
	[InlineData("TM_02")]
	[InlineData("TM_01")]
	public void BothLayoutsLoadToTheCamp(string layout)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		try {
			WriteCampSave(dir, layout);
			using (GameProcess game = new GameProcess(dir)) {
				LoadFirstSlot(game);
				Assert.True(game.WaitFor("Victories: 1"), Dump(game));
				foreach (string text in new string[] { "Silver: 345", "Retreats: 3", "Play Time 1:02" })
					Assert.True(game.Shows(text), text + "\n" + Dump(game));
			}
		}
		finally {
			// GameProcess does not delete a folder it was given, so the test deletes it.
			Directory.Delete(dir, true);
		}
	}

	[Theory]
	[InlineData("missing")]
	[InlineData("cut short")]
	[InlineData("unknown layout")]
	public void ABrokenSaveIsRefusedWithAMessage(string fault)
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		try {
			WriteCampSave(dir, "TM_02");
			string save = Path.Combine(dir, "game1.sav");
			byte[] bytes = File.ReadAllBytes(save);
			if (fault == "missing")
				File.Delete(save);
			else if (fault == "cut short")
				File.WriteAllBytes(save, bytes.Take(40).ToArray());
			else {
				// Byte 5 is the last character of "TM_02", which becomes "TM_09", a layout no
				// reader knows.
				bytes[5] = (byte)'9';
				File.WriteAllBytes(save, bytes);
			}
			using (GameProcess game = new GameProcess(dir)) {
				LoadFirstSlot(game);
				// A refused load shows the message and leaves the player on the main menu.
				Assert.True(game.Shows("Incompatible save game") && game.Shows("New campaign"), Dump(game));
			}
		}
		finally {
			Directory.Delete(dir, true);
		}
	}
}
