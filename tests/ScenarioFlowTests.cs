using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The scenario flow around a battle, one test per job: the scripted talk (13), chests (14), the
/// mission result (15), retreat (16), exit to the main menu (17) and Continue (4).
/// Tutorial battle 1: Aldric (2,4), Mira (2,5), Snag (5,4), Grub (5,5), a chest of 50 silver on
/// (3,6); lost when Aldric ends a turn on (1,1).
/// </summary>
public class ScenarioFlowTests
{
	[Fact]
	public void TheOpeningTalkShowsItsSpeakersAndSkipEndsIt()
	{
		using (GameProcess game = new GameProcess()) {
			game.Tap("New campaign", 10);
			game.Tap("Tutorial", 20);
			game.Tap("Proceed", 100);
			// Portrait frame 0 goes with Aldric; frame 1 goes with Mira.
			Assert.True(game.Shows("\"Aldric\"") && game.Shows("Bandits ahead") && game.Shows("sprite character_portraits_new frame 0"), "no talk of Aldric\n" + Battle.Dump(game));
			Assert.False(game.Shows("\"End Turn\""));

			// a tap on the talk finishes the typed line or goes on to the next one
			Assert.True(Battle.Until(game, () => { game.Tap(500, 600); return game.Shows("My fire reaches"); }, 60), "the talk does not go on\n" + Battle.Dump(game));
			Assert.True(game.Shows("\"Mira\"") && game.Shows("sprite character_portraits_new frame 1"), Battle.Dump(game));

			game.Tap("Skip", 30);
			Assert.False(game.Shows("\"Skip\""));
			Assert.False(game.Shows("Your silver or your life"));
			Assert.True(game.Shows("\"End Turn\"") && game.Shows("\"Turn 1\""), "Skip does not lead to the battle\n" + Battle.Dump(game));
		}
	}

	[Fact]
	public void AnAllyOnTheChestTakesItWhenTheTurnEnds()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			// Mira walks from (2,5) onto the chest on (3,6).
			FlowSteps.Move(game, 2, 5, 3, 6);
			Assert.True(Battle.StandsAt(game, "objects", 3, 6), "the chest is gone before the turn ends\n" + Battle.Dump(game));
			game.Tap("\"End Turn\"");
			Assert.True(Battle.Until(game, () => game.Shows("Chest: 50 Silver"), 1500), "no chest taken\n" + Battle.Dump(game));
			Assert.True(Battle.StandsAt(game, "hero", 3, 6) && !Battle.StandsAt(game, "objects", 3, 6), Battle.Dump(game));
		}
	}

	[Fact]
	public void AWinShowsTheResultAndItsStatisticsAndContinueLeadsToTheCamp()
	{
		using (GameProcess game = new GameProcess()) {
			Battle.WinFirstBattle(game);
			// The opening quote alone matches the Chests label whatever count follows it.
			foreach (string text in new string[] { "sprite msg_victory_defeat frame 0", "You defeated all enemies.", "\"Rewards\"", "\"100 Silver\"", "\"Chests " })
				Assert.True(game.Shows(text), text + " is not on the result\n" + Battle.Dump(game));

			// the tab strip: its lower part is the statistics tab, its upper part the result tab
			GameProcess.Item tabs = game.Find("sprite tabs_mission_result");
			game.Tap(tabs.CX, tabs.Y + 40, 10);
			Assert.True(game.Shows("Turns played: ") && game.Shows("Defeated opponents: 2") && game.Shows("Employed allies: 2"), "no statistics\n" + Battle.Dump(game));
			game.Tap(tabs.CX, tabs.Y + tabs.H - 40, 10);
			Assert.True(game.Shows("You defeated all enemies."), "no way back to the result\n" + Battle.Dump(game));

			game.Tap("\"Continue\"");
			Assert.True(game.WaitFor("Victories: 1"), "Continue does not lead to the camp\n" + Battle.Dump(game));
			// The win's 100 silver means the camp must not show 0 silver.
			Assert.True(game.Shows("Defeats: 0") && !game.Shows("\"Silver: 0\""), Battle.Dump(game));
		}
	}

	[Fact]
	public void ReplayAfterAWinStartsTheBattleAgainWithoutItsGains()
	{
		using (GameProcess game = new GameProcess()) {
			Battle.WinFirstBattle(game);
			game.Tap("\"Replay\"", 10);
			Assert.True(game.Shows("repeat the last tutorial lesson"), "a won battle is replayed without asking\n" + Battle.Dump(game));
			game.Tap("Yes");
			Assert.True(game.WaitFor("Bandits ahead"), "the battle does not start again\n" + Battle.Dump(game));
			game.Tap("Skip", 30);
			Assert.True(game.Shows("\"Turn 1\"") && Battle.StandsAt(game, "hero", 2, 4) && Battle.StandsAt(game, "hero", 2, 5)
				&& Battle.StandsAt(game, "ch_warrior", 5, 4) && Battle.StandsAt(game, "ch_warrior", 5, 5) && Battle.StandsAt(game, "objects", 3, 6), Battle.Dump(game));
			game.TapTile(7, 2);
			Assert.True(game.Shows("Silver: 0 "), "the silver of the win is kept\n" + Battle.Dump(game));
		}
	}

	[Fact]
	public void NoOnTheReplayQuestionKeepsTheResultOnBothTabs()
	{
		using (GameProcess game = new GameProcess()) {
			Battle.WinFirstBattle(game);
			game.Tap("\"Replay\"", 10);
			game.Tap("\"No\"", 20);
			Assert.True(game.Shows("You defeated all enemies.") && !game.Shows("repeat the last") && !game.Shows("Victories: "), "No leaves the result\n" + Battle.Dump(game));
			GameProcess.Item tabs = game.Find("sprite tabs_mission_result");
			game.Tap(tabs.CX, tabs.Y + 40, 10);
			game.Tap("\"Replay\"", 10);
			game.Tap("\"No\"", 20);
			Assert.True(game.Shows("Turns played: ") && !game.Shows("repeat the last") && !game.Shows("Victories: "), "No leaves the statistics\n" + Battle.Dump(game));
			game.Tap("\"Continue\"");
			Assert.True(game.WaitFor("Victories: 1"), "Continue does not lead to the camp\n" + Battle.Dump(game));
		}
	}

	[Fact]
	public void ADefeatShowsItsHintsAndLeadsToTheCamp()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			FlowSteps.Move(game, 2, 4, 1, 2);
			Battle.EndTurn(game);
			FlowSteps.Move(game, 1, 2, 1, 1);
			// the defeat on (1,1) is checked at the end of the turn
			Assert.False(game.Shows("\"Continue\""));
			Battle.EndTurn(game);
			foreach (string text in new string[] { "sprite msg_victory_defeat frame 1", "Aldric has reached position (1,1).", "\"Hints\"", "Mira hits several foes" })
				Assert.True(game.Shows(text), text + " is not on the result\n" + Battle.Dump(game));

			game.Tap("\"Continue\"");
			Assert.True(game.WaitFor("Defeats: 1"), "a defeat does not lead to the camp\n" + Battle.Dump(game));
			Assert.True(game.Shows("Victories: 0"), Battle.Dump(game));
		}
	}

	[Fact]
	public void ARetreatLeadsThroughItsScreenToTheCamp()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			game.Tap("Retreat");
			Assert.True(game.Shows("Do you want to abort this lesson?"), "no question\n" + Battle.Dump(game));
			game.Tap("Yes");
			Assert.True(game.WaitFor("You retreated from battle."), "no retreat screen\n" + Battle.Dump(game));
			Assert.True(game.Shows("sprite msg_victory_defeat frame 2") && game.Shows("\"Hints\""), Battle.Dump(game));
			game.Tap("\"Continue\"");
			Assert.True(game.WaitFor("Retreats: 1"), "a retreat does not lead to the camp\n" + Battle.Dump(game));
		}
	}

	[Fact]
	public void MainMenuInTheBattleWritesTheSuspensionSave()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			string suspension = Path.Combine(game.DataDir, "suspension.sav");
			// The old file is deleted first, so that a file found afterwards was written by this
			// Main Menu tap.
			File.Delete(suspension);
			game.Tap("Main Menu", 20);
			Assert.True(game.Shows("\"Continue\"") && game.Shows("\"New campaign\"") && !game.Shows("\"End Turn\""), "no main menu\n" + Battle.Dump(game));
			Assert.True(File.Exists(suspension), "no suspension save");
		}
	}

	[Fact]
	public void ContinueInTheMainMenuBringsTheBattleBack()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			FlowSteps.Move(game, 2, 5, 2, 6);
			Battle.EndTurn(game);
			// Positions are taken after the turn ends, so Continue must restore turn 2 exactly as
			// it was left.
			string units = Units(game);
			game.Tap("Main Menu", 20);
			game.Tap("\"Continue\"", 40);
			Assert.True(game.Shows("\"Turn 2\"") && game.Shows("\"End Turn\""), "Continue does not bring the battle back\n" + Battle.Dump(game));
			Assert.Equal(units, Units(game));
		}
	}

	/// <summary>The tiles of the allies and of the foes, e.g. "hero 2,4 2,6 ch_warrior 3,5 5,5".</summary>
	static string Units(GameProcess game)
	{
		return string.Join(" ", new string[] { "hero", "ch_warrior" }.Select(texture =>
			texture + " " + string.Join(" ", Battle.Tiles(game, texture).Select(t => t[0] + "," + t[1]).OrderBy(t => t))));
	}
}

/// <summary>Steps through tutorial battle 1 as a player takes them, waiting for each to play out.</summary>
public static class FlowSteps
{
	/// <summary>Walks the ally on (fromX, fromY) to (toX, toY) and finishes its turn there.</summary>
	public static void Move(GameProcess game, int fromX, int fromY, int toX, int toY)
	{
		Battle.Walk(game, fromX, fromY, toX, toY);
		// the HUD takes taps again once the walk is over
		Assert.True(Battle.Until(game, () => { if (game.Shows("\"End Turn\"")) return true; Battle.Tapped(game, "\"Finish\""); return false; }, 200), "the unit turn does not end\n" + Battle.Dump(game));
	}
}
