using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The main menu and camp jobs (tip of the day, new campaign over a suspended game, ally camp,
/// map and briefing, save, load, cloud saves), each run from the start through the host.
/// </summary>
public class CampTests
{
	static string NewDataDir()
	{
		return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	}

	static void DeleteDir(string dir)
	{
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
	}

	static string Dump(GameProcess game)
	{
		return string.Join("\n", game.ScreenLines());
	}

	/// <summary>Taps the lower (cloud) half of the local/cloud tab of the load/save panel.</summary>
	static void TapCloudTab(GameProcess game)
	{
		GameProcess.Item tab = game.Find("tabs_local_cloud");
		// If the tab is missing, the failure message is the screen text.
		Assert.True(tab != null, Dump(game));
		// 40 pixels down lands in the cloud half of the tab.
		game.Tap(tab.CX, tab.Y + 40, 10);
	}

	/// <summary>A copy of a save as another device would have written it: other file id and running number.</summary>
	static void CopySave(string from, string to, int fileId, int runningNo)
	{
		byte[] bytes = File.ReadAllBytes(from);
		// the header starts with the identifier "TM_02" (a length byte and 5 chars), then file id
		// and running number
		BitConverter.GetBytes(fileId).CopyTo(bytes, 6);
		BitConverter.GetBytes(runningNo).CopyTo(bytes, 10);
		File.WriteAllBytes(to, bytes);
	}

	[Fact]
	public void TappingTheTipBoxShowsAnotherTip()
	{
		using (GameProcess game = new GameProcess()) {
			Func<string> tip = delegate {
				GameProcess.Item box = game.Find("bg_tip_of_the_day");
				// Single throws unless exactly one text lies inside the tip box.
				return game.Screen().Single(i => i.What.StartsWith("text") && i.Y >= box.Y && i.Y + i.H <= box.Y + box.H).What;
			};
			string first = tip();
			game.Tap("bg_tip_of_the_day");
			Assert.NotEqual(first, tip());
		}
	}

	[Fact]
	public void ANewCampaignOverASuspendedGameAsksFirst()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			game.Tap("Main Menu", 30);
			game.Tap("New campaign", 10);
			game.Tap("Tutorial", 20);
			Assert.True(game.Shows("If you start a new campaign"), Dump(game));
			// No keeps the suspended game, so Tutorial asks again.
			game.Tap("No", 10);
			game.Tap("Tutorial", 20);
			game.Tap("Yes", 20);
			Assert.True(game.Shows("First Steps") && game.Shows("Proceed"), Dump(game));
		}
	}

	[Fact]
	public void TheCampShowsTheCampaignRecordAndLeadsToTheUnits()
	{
		using (GameProcess game = new GameProcess()) {
			game.ReachCamp();
			// ReachCamp leaves a camp with one retreat and nothing won.
			foreach (string text in new string[] { "Victories: 0", "Defeats: 0", "Retreats: 1", "Silver: 0", "Play Time 0:0" })
				Assert.True(game.Shows(text), text + "\n" + Dump(game));
			game.Tap("panel_camp frame 0", 20);
			Assert.True(game.Shows("Aldric") && game.Shows("Mira"), Dump(game));
			game.Tap("Close", 20);
			Assert.True(game.Shows("Retreats: 1"), Dump(game));
		}
	}

	[Fact]
	public void TheMapBriefsAndStartsTheChosenScenario()
	{
		using (GameProcess game = new GameProcess()) {
			game.ReachCamp();
			game.Tap("panel_camp frame 1", 20);
			Assert.True(game.Shows("map_marker") && game.Shows("\"Lv.1\""), Dump(game));
			game.Tap("map_marker", 20);
			Assert.True(game.Shows("First Steps") && game.Shows("Two bandits block the road."), Dump(game));
			game.Tap("Proceed", 20);
			Assert.True(game.WaitFor("Bandits ahead."), Dump(game));
			Assert.Contains(game.ScreenLines(), l => l.StartsWith("tiles 8x8"));
		}
	}

	[Fact]
	public void ASaveStaysInTheSlotListAfterARestartAndADeletedOneGoes()
	{
		string dir = NewDataDir();
		try {
			using (GameProcess game = new GameProcess(dir)) {
				game.ReachCamp();
				game.Tap("icon_save", 20);
				// Each tap on an empty row fills the first empty slot, #1 and then #2.
				game.Tap("[ Empty ]", 10);
				game.Tap("[ Empty ]", 10);
				Assert.True(game.Shows("#1   Won: 0") && game.Shows("#2   Won: 0"), Dump(game));
				game.Tap("#1   ");
				game.Tap("Delete", 10);
				Assert.True(game.Shows("Delete game save #1?"), Dump(game));
				game.Tap("Yes", 10);
				Assert.False(game.Shows("#1   "), Dump(game));
				// Local saves are stored as game<n>.sav in the data folder.
				Assert.False(File.Exists(Path.Combine(dir, "game1.sav")));
				Assert.True(File.Exists(Path.Combine(dir, "game2.sav")));
			}
			// A new process has to build the slot list from the files alone.
			using (GameProcess game = new GameProcess(dir)) {
				game.Tap("Load", 20);
				Assert.True(game.Shows("#2   Won: 0   Silver: 0") && !game.Shows("#1   "), Dump(game));
			}
		}
		finally {
			DeleteDir(dir);
		}
	}

	[Fact]
	public void LoadFromTheCampAndFromTheMainMenuLeadsToTheSavedCamp()
	{
		string dir = NewDataDir();
		try {
			using (GameProcess game = new GameProcess(dir)) {
				game.ReachCamp();
				game.Tap("icon_save", 20);
				game.Tap("[ Empty ]", 10);
				game.Tap("Close", 20);
				// a second retreat changes the camp after the save
				game.Tap("panel_camp frame 1", 20);
				game.Tap("map_marker", 20);
				game.Tap("Proceed", 20);
				Assert.True(game.WaitFor("\"Skip\""), Dump(game));
				game.Tap("Skip", 30);
				game.Tap("Retreat");
				game.Tap("Yes");
				Assert.True(game.WaitFor("\"Continue\""), Dump(game));
				game.Tap("Continue");
				Assert.True(game.WaitFor("Retreats: 2"), Dump(game));
				game.Tap("icon_load", 20);
				game.Tap("#1   ");
				game.Tap("#1   ");
				game.Tap("Yes");
				Assert.True(game.WaitFor("Retreats: 1"), Dump(game));
			}
			using (GameProcess game = new GameProcess(dir)) {
				game.Tap("Load", 20);
				// the wheel does not move a list that fits on the screen
				string slot = game.Find("#1   ").ToString();
				game.Send("scroll 1");
				game.Wait(5);
				// With ?., a vanished slot gives null and fails the comparison instead of
				// throwing.
				Assert.Equal(slot, game.Find("#1   ")?.ToString());
				game.Tap("#1   ");
				game.Tap("#1   ");
				game.Tap("Yes");
				Assert.True(game.WaitFor("Retreats: 1"), Dump(game));
			}
		}
		finally {
			DeleteDir(dir);
		}
	}

	[Fact]
	public void CloudSavesLinkUploadPullAndDeleteThroughTheRemoteFolder()
	{
		using (GameProcess game = new GameProcess()) {
			game.ReachCamp();
			game.Tap("icon_save", 20);
			game.Tap("[ Empty ]", 10);
			Assert.True(game.Shows("#1   "), Dump(game));
			string local = Path.Combine(game.DataDir, "game1.sav");
			string remote = Path.Combine(game.DataDir, "cloud");
			// This is the file of the device with file id 2, in the remote folder under the data
			// directory.
			string otherDevice = Path.Combine(remote, "tactics_maiden_dropbox2.sav");
			Directory.CreateDirectory(remote);
			// That device's save carries running number 5.
			CopySave(local, otherDevice, 2, 5);

			TapCloudTab(game);
			game.Tap("[ Empty ]", 10);
			Assert.True(game.Shows("has to be linked to your Dropbox account"), Dump(game));
			game.Tap("Yes", 10);
			// linking refreshes the list from the remote folder
			Assert.True(game.WaitFor("#5   "), Dump(game));
			game.Tap("[ Empty ]", 10);
			// The new upload is numbered 6, one above the highest number seen.
			Assert.True(game.Shows("#6   "), Dump(game));
			Assert.True(File.Exists(Path.Combine(remote, "tactics_maiden_dropbox1.sav")));

			CopySave(local, otherDevice, 2, 9);
			// The newer write time makes Refresh take the rewritten file.
			File.SetLastWriteTimeUtc(otherDevice, DateTime.UtcNow.AddMinutes(1));
			game.Tap("Close", 20);
			game.Tap("icon_load", 20);
			TapCloudTab(game);
			game.Tap("Refresh", 10);
			// The same file now carries number 9, so #5 is gone.
			Assert.True(game.WaitFor("#9   ") && !game.Shows("#5   "), Dump(game));

			game.Tap("Close", 20);
			game.Tap("icon_save", 20);
			TapCloudTab(game);
			game.Tap("#6   ");
			game.Tap("Delete", 10);
			Assert.True(game.Shows("Delete game save #6?"), Dump(game));
			game.Tap("Yes", 10);
			Assert.False(game.Shows("#6   "), Dump(game));
			// Deleting #6 removes only this device's file and leaves the other device's file in
			// place.
			Assert.False(File.Exists(Path.Combine(remote, "tactics_maiden_dropbox1.sav")));
			Assert.True(File.Exists(otherDevice));
		}
	}
}
