using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The first battle won once; each test goes on from a copy of its saves.</summary>
public sealed class CampFixture : IDisposable
{
	readonly string campData = Path.Combine(Path.GetTempPath(), "game-camp-" + Guid.NewGuid().ToString("N"));
	readonly List<string> copies = new List<string>();

	public CampFixture()
	{
		using (GameProcess game = new GameProcess(campData))
			Battle.WinFirstBattleToCamp(game);
	}

	/// <summary>A new start on a copy of the saves, continued from the main menu into the camp.</summary>
	public GameProcess AtCamp()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		foreach (string file in Directory.GetFiles(campData))
			File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
		copies.Add(dir);
		GameProcess game = new GameProcess(dir);
		game.Tap("\"Continue\"", 30);
		Assert.True(game.Shows("Victories"), string.Join("\n", game.ScreenLines()));
		return game;
	}

	public void Dispose()
	{
		foreach (string dir in copies.Concat(new string[] { campData }))
			try { Directory.Delete(dir, true); } catch {}
	}
}

/// <summary>The jobs of the main menu's options and full version and of the camp's market, items and units.</summary>
public class CampPanelTests : IClassFixture<CampFixture>
{
	readonly CampFixture camp;

	public CampPanelTests(CampFixture camp) { this.camp = camp; }

	static string ScreenText(GameProcess game) { return string.Join("\n", game.ScreenLines()); }

	/// <summary>The number after the label in the first screen text holding it.</summary>
	static int Number(GameProcess game, string label)
	{
		string line = game.ScreenLines().First(l => l.Contains(label));
		string rest = line.Substring(line.IndexOf(label) + label.Length);
		return int.Parse(new string(rest.TakeWhile(char.IsDigit).ToArray()));
	}

	[Fact]
	public void EachOptionChangesAndTheNextStartReadsItBack()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		try {
			using (GameProcess game = new GameProcess(dir)) {
				game.Tap("img_options");
				Assert.False(game.Shows("Cloud"));		// the cloud choice is for iPhone only
				foreach (string option in new string[] { "Music", "Sound", "Difficulty", "Friendly Fire", "Portraits", "Pinch Zoom" })
					game.Tap(option);
				game.Tap("img_options");				// back to the menu: saved
				Assert.True(game.Shows("New campaign"), ScreenText(game));
			}
			using (GameProcess game = new GameProcess(dir)) {
				game.Tap("img_options");
				foreach (string changed in new string[] { "Music - 70%", "Sound - Off", "Difficulty - 4 Rook", "Friendly Fire - Offense", "Portraits - On", "Pinch Zoom - 4 Faster" })
					Assert.True(game.Shows(changed), changed + "\n" + ScreenText(game));
			}
		}
		finally {
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void TheFullVersionIsNeitherOfferedNorTaggedWhileUnpaid()
	{
		using (GameProcess game = new GameProcess()) {
			// The signature check (tripped here) hides Buy and Restore; the billing answers unpaid.
			Assert.True(game.Shows("New campaign"), ScreenText(game));
			Assert.False(game.Shows("Buy full version"));
			Assert.False(game.Shows("Restore purchase"));
			Assert.True(game.Shows("text \" 1.9.4\""), ScreenText(game));
		}
	}

	[Fact]
	public void HiringAMercenaryCostsHisPriceAndReleasingPutsHimBackForFree()
	{
		using (GameProcess game = camp.AtCamp()) {
			game.Tap("panel_camp frame 3", 20);
			int silver = Number(game, "Silver: ");
			Assert.True(game.Shows("Price: 78"), ScreenText(game));
			game.Tap("Brom");
			game.Tap("\"Yes\"");
			Assert.Equal(silver - 78, Number(game, "Silver: "));
			Assert.True(game.Shows("Player units: 3/"), ScreenText(game));
			Assert.True(game.Shows("0 mercenaries can be hired"), ScreenText(game));

			GameProcess.Item tabs = game.Find("tabs_buy_sell");
			game.Tap(tabs.CX, tabs.Y + tabs.H / 4);		// release tab
			game.Tap("Brom");
			game.Tap("\"Yes\"");
			Assert.True(game.Shows("Player units: 2/"), ScreenText(game));
			game.Tap(tabs.CX, tabs.Y + tabs.H * 3 / 4);	// hire tab
			Assert.True(game.Shows("Brom") && game.Shows("Price: 0"), ScreenText(game));
		}
	}

	[Fact]
	public void BoughtAndSoldItemsMoveSilverAndGearChangesAUnitsValues()
	{
		using (GameProcess game = camp.AtCamp()) {
			game.Tap("panel_camp frame 2", 20);			// item manager
			GameProcess.Item tabs = game.Find("tabs_buy_inv");
			game.Tap(tabs.CX, tabs.Y + tabs.H * 3 / 4);	// buy tab
			int silver = Number(game, "Silver: ");
			game.Tap("\"Bronze Carver\"");
			game.Tap("\"Bronze Carver\"");
			game.Tap("\"Yes\"");
			game.Tap("Close", 10);						// assign it later
			Assert.Equal(silver - 22, Number(game, "Silver: "));
			game.Tap(tabs.CX, tabs.Y + tabs.H * 3 / 10);	// unused items tab
			game.Tap("\"Bronze Carver\"");
			Assert.True(game.Shows("A short tap will equip"), ScreenText(game));
			game.Tap("Aldric", 30);						// wear it: the old sword goes to the inventory
			game.Tap(tabs.CX, tabs.Y + 20);				// sell tab
			game.Tap("Jagged Bronze Carver");
			game.Tap("Jagged Bronze Carver");
			Assert.True(game.Shows("for 3 silver"), ScreenText(game));	// a fifth of its price, 15
			game.Tap("\"Yes\"");
			Assert.Equal(silver - 22 + 3, Number(game, "Silver: "));
			game.Tap("Close", 20);

			game.Tap("panel_camp frame 4", 20);			// equip: Aldric first
			GameProcess.Item tab = game.Find("tabs_character");
			game.Tap(tab.CX, tab.Y + tab.H * 3 / 4);		// stats tab
			Assert.True(game.Shows("\"27 Phy\""), ScreenText(game));
			game.Tap(tab.CX, tab.Y + tab.H / 4);			// gear tab
			game.Tap("Unequip All");
			game.Tap(tab.CX, tab.Y + tab.H * 3 / 4);
			Assert.True(game.Shows("\"23 Phy\""), ScreenText(game));	// sword Atk+3 and boots Atk+1 off
			game.Tap(tab.CX, tab.Y + tab.H / 4);
			game.Tap("Weapon available in inventory");	// the weapon slot: its picker
			game.Tap("\"Bronze Carver\"");				// the first row: one tap wears it
			Assert.True(game.Shows("\"Equipped\""), ScreenText(game));
			game.Tap("Close");
			game.Tap(tab.CX, tab.Y + tab.H * 3 / 4);
			Assert.True(game.Shows("\"26 Phy\""), ScreenText(game));
		}
	}

	[Fact]
	public void FocusPointsRenameStatisticsAndTheTeamCheckWorkOnAUnit()
	{
		using (GameProcess game = camp.AtCamp()) {
			game.Tap("panel_camp frame 0", 20);			// units
			game.Tap("Aldric", 10);
			Assert.True(game.Shows("\"25 Phy\""), ScreenText(game));
			game.Tap("Reset");								// all focus points back: Atk loses its +3
			Assert.True(game.Shows("\"22 Phy\"") && game.Shows("Distribute"), ScreenText(game));
			game.Tap("\"Atk\"");
			game.Tap("\"+\"");
			Assert.True(game.Shows("\"25 Phy\""), ScreenText(game));
			game.Tap("\"-\"");
			Assert.True(game.Shows("\"22 Phy\""), ScreenText(game));

			game.Tap("\"Aldric\"");						// the name: the touch keyboard opens
			game.Send("type Sir Aldric");
			game.Wait(5);
			Assert.True(game.Shows("\"Sir Aldric\""), ScreenText(game));
			game.Tap("character_portraits");				// statistics
			Assert.True(game.Shows("Defeated opponents: "), ScreenText(game));
			game.Tap("Close", 10);
			game.Tap("Close", 20);

			Assert.True(game.Shows("question_mark frame 2"), ScreenText(game));	// points left
			game.Tap("panel_camp frame 5", 20);			// team check
			game.Tap("Skill Points");
			game.Tap("Close", 20);
			Assert.True(game.Shows("question_mark frame 0"), ScreenText(game));
		}
	}

	[Fact]
	public void ALongPressOnAUnitInBattleOpensItsPanel()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			GameProcess.Item aldric = game.Tile(2, 4);
			game.Send(string.Format("press {0:0} {1:0}", aldric.CX, aldric.CY));
			game.Wait(60);
			game.Send("release");
			game.Wait(5);
			Assert.True(game.Shows("Skill Points") && game.Shows("\"Aldric\""), ScreenText(game));
			game.Tap("Close");
			Assert.True(game.Shows("End Turn"), ScreenText(game));
		}
	}
}
