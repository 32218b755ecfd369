using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The battlefield as the screen listing shows it, and the moves a player makes on it.
/// Tutorial data: battle 1 has Aldric (2,4) and Mira (2,5) against Snag (5,4) and Grub (5,5);
/// allies use the "hero" sheet, enemies "ch_warrior".
/// </summary>
public static class Battle
{
	/// <summary>The grid tiles on which sprites of the texture stand still (not between two tiles).</summary>
	public static List<int[]> Tiles(GameProcess game, string texture)
	{
		List<string> lines = game.ScreenLines();
		Match m = Regex.Match(lines.First(l => l.StartsWith("tiles ")), @"centre at (-?[\d.]+) (-?[\d.]+), next column \+([\d.]+), next row -([\d.]+)");
		float cx = F(m.Groups[1].Value), cy = F(m.Groups[2].Value), dx = F(m.Groups[3].Value), dy = F(m.Groups[4].Value);
		List<int[]> tiles = new List<int[]>();
		foreach (string line in lines) {
			string[] p = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (p.Length >= 6 && p[4] == "sprite" && p[5] == texture) {
				float x = (F(p[0]) + F(p[2]) / 2 - cx) / dx, y = (cy - F(p[1]) - F(p[3]) / 2) / dy;
				if (Math.Abs(x - Math.Round(x)) < 0.05 && Math.Abs(y - Math.Round(y)) < 0.05)
					tiles.Add(new int[] { (int)Math.Round(x) + 1, (int)Math.Round(y) + 1 });
			}
		}
		return tiles;
	}

	public static bool StandsAt(GameProcess game, string texture, int x, int y)
	{
		return Tiles(game, texture).Any(t => t[0] == x && t[1] == y);
	}

	/// <summary>The hit points shown under the unit on tile (x, y), -1 if none.</summary>
	public static int HP(GameProcess game, int x, int y)
	{
		GameProcess.Item tile = game.Tile(x, y);
		foreach (GameProcess.Item i in game.Screen()) {
			Match m = Regex.Match(i.What, "^text \"(\\d+)\"$");
			if (m.Success && Math.Abs(i.CX - tile.CX) < tile.W / 2 && Math.Abs(i.CY - tile.CY) < tile.H / 2)
				return int.Parse(m.Groups[1].Value);
		}
		return -1;
	}

	/// <summary>The first number after the label in the first text that holds it, e.g. "MP " in "MP 42/42" gives 42.</summary>
	public static int Stat(GameProcess game, string label)
	{
		GameProcess.Item i = game.Screen().FirstOrDefault(t => t.What.StartsWith("text \"") && t.What.Contains(label));
		Assert.True(i != null, "no " + label + " on screen\n" + Dump(game));
		return int.Parse(Regex.Match(i.What.Substring(i.What.IndexOf(label) + label.Length), "\\d+").Value);
	}

	/// <summary>The PanelAction button that carries the label.</summary>
	public static GameProcess.Item Button(GameProcess game, string label)
	{
		GameProcess.Item text = game.Find("\"" + label + "\"");
		Assert.True(text != null, "no " + label + " on screen\n" + Dump(game));
		return game.Screen().First(i => i.What.EndsWith("Button") && Math.Abs(i.CX - text.CX) < i.W / 2 && Math.Abs(i.CY - text.CY) < i.H / 2);
	}

	/// <summary>The MP cost written on the button of the skill.</summary>
	public static int Cost(GameProcess game, string skill)
	{
		GameProcess.Item b = Button(game, skill);
		GameProcess.Item cost = game.Screen().First(i => Regex.IsMatch(i.What, "^text \".*\\d+ MP\"$") && Math.Abs(i.CX - b.CX) < b.W / 2 && Math.Abs(i.CY - b.CY) < b.H / 2);
		return int.Parse(Regex.Match(cost.What, "(\\d+) MP").Groups[1].Value);
	}

	/// <summary>Runs frames until the condition holds; false after maxFrames.</summary>
	public static bool Until(GameProcess game, Func<bool> condition, int maxFrames = 300)
	{
		for (int waited = 0; !condition(); waited += 5) {
			if (waited >= maxFrames)
				return false;
			game.Wait(5);
		}
		return true;
	}

	public static void LongPress(GameProcess game, float x, float y, int frames)
	{
		game.Send(string.Format(CultureInfo.InvariantCulture, "press {0:0} {1:0}", x, y));
		game.Wait(frames);
		game.Send("release");
		game.Wait(5);
	}

	/// <summary>Selects the unit on (fromX, fromY), walks it to (toX, toY) and waits for it to arrive.</summary>
	public static void Walk(GameProcess game, int fromX, int fromY, int toX, int toY)
	{
		game.TapTile(fromX, fromY);
		if (fromX == toX && fromY == toY)
			return;
		WalkSelected(game, fromX, fromY, toX, toY);
	}

	/// <summary>Walks the selected unit from (fromX, fromY) to (toX, toY) and waits for it to arrive.</summary>
	public static void WalkSelected(GameProcess game, int fromX, int fromY, int toX, int toY)
	{
		game.TapTile(toX, toY);
		Assert.True(Until(game, () => StandsAt(game, "hero", toX, toY) && !StandsAt(game, "hero", fromX, fromY)), "no walk to (" + toX + "," + toY + ")\n" + Dump(game));
	}

	/// <summary>Taps the foe twice (with the selected unit's attack or chosen skill) and waits until its hit points drop.</summary>
	public static void Strike(GameProcess game, int x, int y)
	{
		int before = HP(game, x, y);
		game.TapTile(x, y);
		game.TapTile(x, y);
		Assert.True(Until(game, () => HP(game, x, y) < before, 400), "no damage on (" + x + "," + y + ")\n" + Dump(game));
		game.Wait(60);
	}

	/// <summary>
	/// Ends the turn (unless it ended by itself as every ally has acted), hurries the computer up and
	/// waits until the turn comes back.
	/// </summary>
	public static void EndTurn(GameProcess game)
	{
		string next = "\"Turn " + (Stat(game, "Turn ") + 1) + "\"";
		// End Turn counts only in the player's turn and once nothing moves any more
		Assert.True(Until(game, () => {
			if (game.Shows(next) || game.Shows("\"Continue\""))
				return true;
			if (!Tapped(game, "\"Speed up\""))
				Tapped(game, "\"End Turn\"");
			return false;
		}, 1500), "the turn does not come back\n" + Dump(game));
		Until(game, () => game.Shows("\"Continue\"") || !game.Shows("sprite msg_victory_defeat") && !game.Shows("sprite dlg_message_bg"), 400);
	}

	/// <summary>Taps the text if it is on the screen; true if it was.</summary>
	public static bool Tapped(GameProcess game, string what)
	{
		GameProcess.Item i = game.Find(what);
		if (i != null)
			game.Tap(i.CX, i.CY, 10);
		return i != null;
	}

	/// <summary>Turn 1 of battle 1: Aldric walks to (4,4) and strikes Snag, Mira's Firestorm hits both bandits.</summary>
	public static void FirstTurn(GameProcess game)
	{
		Walk(game, 2, 4, 4, 4);
		Strike(game, 5, 4);
		game.TapTile(2, 5);
		game.Tap("Firestorm");
		Strike(game, 5, 4);
	}

	/// <summary>
	/// Fights battle 1 on from the end of turn 1 until its result shows: each turn Aldric walks up to
	/// the nearest bandit and strikes, Mira strikes it from where she stands or with Fire Bolt.
	/// </summary>
	public static void FinishFirstBattle(GameProcess game, int[] aldric, int[] mira)
	{
		for (int turn = 0; turn < 5 && !game.Shows("\"Continue\""); turn++) {
			EndTurn(game);
			if (game.Shows("\"Continue\""))
				break;
			foreach (int[] hero in new int[][] { aldric, mira }) {
				List<int[]> foes = Tiles(game, "ch_warrior");
				List<int[]> heroes = Tiles(game, "hero");
				if (foes.Count == 0 || !heroes.Any(h => h[0] == hero[0] && h[1] == hero[1]))
					continue;
				int[] foe = foes.OrderBy(f => Distance(f, hero)).First();
				if (hero == aldric) {
					int[] spot = Neighbours(foe).Where(n => n[0] >= 1 && n[1] >= 1 && n[0] <= 8 && n[1] <= 8
						&& (Distance(n, hero) == 0 || !heroes.Concat(foes).Any(u => Distance(u, n) == 0)))
						.OrderBy(n => Distance(n, hero)).First();
					if (Distance(spot, hero) > 3)
						continue;
					Walk(game, hero[0], hero[1], spot[0], spot[1]);
					hero[0] = spot[0];
					hero[1] = spot[1];
				}
				else if (Distance(foe, hero) <= 3) {
					game.TapTile(hero[0], hero[1]);
					if (Distance(foe, hero) == 3)
						game.Tap("Fire Bolt");
				}
				else
					continue;
				Strike(game, foe[0], foe[1]);
				Until(game, () => game.Shows("\"End Turn\"") || game.Shows("\"Continue\""), 600);
				if (game.Shows("\"Continue\""))
					break;
			}
		}
		Assert.True(Until(game, () => game.Shows("\"Continue\""), 600), "battle 1 is not won\n" + Dump(game));
	}

	/// <summary>From the main menu to the result screen of a won battle 1.</summary>
	public static void WinFirstBattle(GameProcess game)
	{
		game.StartFirstBattle();
		FirstTurn(game);
		FinishFirstBattle(game, new int[] { 4, 4 }, new int[] { 2, 5 });
	}

	/// <summary>From the main menu through a won battle 1 to the ally camp.</summary>
	public static void WinFirstBattleToCamp(GameProcess game)
	{
		WinFirstBattle(game);
		game.Tap("Continue");
		Assert.True(game.WaitFor("Victories: "), "no camp\n" + Dump(game));
		game.Wait(20);
	}

	/// <summary>From the main menu through a won battle 1 and the camp map to battle 2, "The Outpost".</summary>
	public static void StartSecondBattle(GameProcess game)
	{
		WinFirstBattleToCamp(game);
		// the camp's map icon: the upper middle panel
		game.Tap(game.Screen().First(i => i.What.StartsWith("sprite panel_camp frame 1")).CX, game.Screen().First(i => i.What.StartsWith("sprite panel_camp frame 1")).CY, 30);
		GameProcess.Item marker = game.Screen().First(i => i.What.StartsWith("sprite map_marker"));
		game.Tap(marker.CX, marker.CY, 30);
		Assert.True(game.Shows("The Outpost"), "no briefing of battle 2\n" + Dump(game));
		game.Tap("Proceed", 100);
		Assert.True(Until(game, () => game.ScreenLines().Any(l => l.StartsWith("tiles 9x9")) && game.Shows("\"End Turn\"")), "battle 2 does not start\n" + Dump(game));
	}

	public static int Distance(int[] a, int[] b) { return Math.Abs(a[0] - b[0]) + Math.Abs(a[1] - b[1]); }

	static IEnumerable<int[]> Neighbours(int[] t)
	{
		yield return new int[] { t[0] - 1, t[1] };
		yield return new int[] { t[0], t[1] - 1 };
		yield return new int[] { t[0], t[1] + 1 };
		yield return new int[] { t[0] + 1, t[1] };
	}

	public static string Dump(GameProcess game) { return string.Join("\n", game.ScreenLines()); }

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}

public class BattleTests
{
	[Fact]
	public void AUnitIsSelectedMovedAndPutBack()
	{
		// (The GameController object carries the AndroidBackButton that InitOnce initialises before
		// the managers: without it no battle would come up.)
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			game.TapTile(2, 4);
			Assert.True(game.Shows("\"Finish\"") && game.Shows("\"Attack\"") && game.Shows("sprite ra_range"), "no action panel and range\n" + Battle.Dump(game));

			Battle.WalkSelected(game, 2, 4, 3, 3);
			game.Tap("Cancel");
			Assert.True(Battle.StandsAt(game, "hero", 2, 4) && !Battle.StandsAt(game, "hero", 3, 3), "cancel does not put Aldric back\n" + Battle.Dump(game));
			Assert.False(game.Shows("\"Finish\""));

			game.TapTile(2, 4);
			GameProcess.Item empty = game.Tile(3, 5);
			Battle.LongPress(game, empty.CX, empty.CY, 35);
			Assert.True(Battle.Until(game, () => Battle.StandsAt(game, "hero", 3, 5) && !Battle.StandsAt(game, "hero", 2, 4)), "a long press does not move Aldric\n" + Battle.Dump(game));
		}
	}

	[Fact]
	public void ALongPressBesideTheBoardThrowsNothing()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			// inside the battlefield's input area, right of the 8x8 board
			Battle.LongPress(game, 783, 389, 40);
			game.TapTile(2, 4);
			Battle.LongPress(game, 783, 389, 40);
			Assert.True(Battle.StandsAt(game, "hero", 2, 4), Battle.Dump(game));
			lock (game.Errors)
				Assert.False(game.Errors.Any(e => e.Contains("Exception")), string.Join("\n", game.Errors));
		}
	}

	[Fact]
	public void AnAttackHurtsTheFoeDrawsTheCounterAndKillsWin()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			int aldric = Battle.HP(game, 2, 4);
			Battle.Walk(game, 2, 4, 4, 4);
			Battle.Strike(game, 5, 4);
			Assert.True(Battle.Until(game, () => Battle.HP(game, 4, 4) < aldric), "no counter-attack on Aldric\n" + Battle.Dump(game));
			game.TapTile(4, 4);
			Assert.True(Battle.Stat(game, "XP ") > 0, "no XP for the blow\n" + Battle.Dump(game));

			game.TapTile(2, 5);
			game.Tap("Firestorm");
			Battle.Strike(game, 5, 4);
			Battle.FinishFirstBattle(game, new int[] { 4, 4 }, new int[] { 2, 5 });
			Assert.True(game.Shows("You defeated all enemies."), Battle.Dump(game));
			// the camp's silver: the battle's reward of 100 and what the kills looted
			game.Tap("Continue");
			Assert.True(game.WaitFor("Silver: "), "no camp\n" + Battle.Dump(game));
			Assert.True(Battle.Stat(game, "Silver: ") > 100, "no loot from the kills\n" + Battle.Dump(game));
		}
	}

	[Fact]
	public void SkillsHitATargetAndAnAreaAndCostMP()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			game.TapTile(2, 4);
			int aldricMP = Battle.Stat(game, "MP ");
			int cost = Battle.Cost(game, "Power Stab");
			GameProcess.Item skill = Battle.Button(game, "Power Stab");
			Battle.LongPress(game, skill.CX, skill.CY, 70);
			Assert.True(game.Shows("default skill to Power Stab"), "no default skill query\n" + Battle.Dump(game));
			game.Tap("Yes", 10);
			Assert.True(Battle.StandsAt(game, "hero", 2, 4), "confirming the default skill moves Aldric\n" + Battle.Dump(game));
			game.Tap("Cancel");
			game.TapTile(2, 4);
			Assert.True(Battle.Button(game, "Power Stab").What.Contains("frame 2"), "Power Stab is not preselected\n" + Battle.Dump(game));

			Battle.WalkSelected(game, 2, 4, 4, 4);
			Battle.Strike(game, 5, 4);
			game.TapTile(4, 4);
			Assert.Equal(aldricMP - cost, Battle.Stat(game, "MP "));

			// the area: Firestorm on Snag reaches Grub beside him
			game.TapTile(2, 5);
			game.Tap("Firestorm");
			int grub = Battle.HP(game, 5, 5);
			Battle.Strike(game, 5, 4);
			Assert.True(Battle.HP(game, 5, 5) < grub, "Firestorm does not reach the neighbour\n" + Battle.Dump(game));
			lock (game.Errors)
				Assert.False(game.Errors.Any(e => e.Contains("Exception")), string.Join("\n", game.Errors));
		}
	}

	[Fact]
	public void NextAllyEndTurnAndHurryUpHandTheTurnToTheComputerAndBack()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			game.Tap("Next Ally");
			string first = game.Shows("text \"Aldric\"") ? "Aldric" : "Mira";
			game.Tap("Next Ally");
			Assert.True(game.Shows("text \"" + (first == "Aldric" ? "Mira" : "Aldric") + "\""), "Next Ally does not go on to the other ally\n" + Battle.Dump(game));

			game.Tap("End Turn", 2);
			Assert.True(game.Shows("\"Speed up\""), "no hurry-up button in the computer's turn\n" + Battle.Dump(game));
			game.TapTile(2, 4);
			Assert.False(game.Shows("\"Finish\""), "the player acts in the computer's turn");
			Assert.True(game.Shows("\"Turn 1\""));
			game.Tap("Speed up");
			Assert.True(Battle.Until(game, () => game.Shows("\"Turn 2\""), 300), "the turn does not come back\n" + Battle.Dump(game));
			Assert.True(game.Shows("\"Next Ally\""));
			Assert.False(Battle.StandsAt(game, "ch_warrior", 5, 4) && Battle.StandsAt(game, "ch_warrior", 5, 5), "the bandits did not move");
			game.Wait(30);
			game.TapTile(2, 4);
			Assert.True(game.Shows("\"Finish\""), "the player gets no input back\n" + Battle.Dump(game));
		}
	}

	[Fact]
	public void TheCameraPansAndZooms()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			float size = game.Tile(1, 1).W;
			game.Send("scroll 1");
			game.Wait(5);
			Assert.True(game.Tile(1, 1).W > size, "the wheel does not zoom in");
			game.Send("scroll -1");
			game.Wait(5);
			Assert.Equal(size, game.Tile(1, 1).W);

			GameProcess.Item magnify = game.Find("sprite btnMagnifyMinify frame 3");
			Battle.LongPress(game, magnify.CX, magnify.CY, 10);
			float step = game.Tile(1, 1).W;
			Battle.LongPress(game, magnify.CX, magnify.CY, 30);
			float zoomed = game.Tile(1, 1).W;
			Assert.True(zoomed > step && step > size, "the magnify button does not zoom in step by step: " + size + " " + step + " " + zoomed);

			GameProcess.Item before = game.Tile(1, 1);
			game.Send("drag 400 500 300 400");
			game.Wait(5);
			GameProcess.Item after = game.Tile(1, 1);
			Assert.True(after.CX != before.CX || after.CY != before.CY, "a drag does not pan: " + before + " / " + after);
			Assert.False(game.Shows("\"Finish\""), "a drag selects a unit");

			GameProcess.Item minify = game.Find("sprite btnMagnifyMinify frame 2");
			Battle.LongPress(game, minify.CX, minify.CY, 10);
			float minified = game.Tile(1, 1).W;
			Assert.True(minified < zoomed, "the minify button does not zoom out");
			game.Send("pinch 500 400 100 300");
			game.Wait(5);
			Assert.True(game.Tile(1, 1).W > minified, "spreading two fingers does not zoom in");
		}
	}
}

public class BattleOutpostTests
{
	[Fact]
	public void AnAllyIsDeployedFromTheOutpost()
	{
		using (GameProcess game = new GameProcess()) {
			Battle.StartSecondBattle(game);
			game.TapTile(1, 5, 20);
			Assert.True(game.Shows("\"Tobin\""), "the outpost shows no pool\n" + Battle.Dump(game));
			game.Tap("Tobin", 40);
			Assert.True(Battle.StandsAt(game, "hero", 1, 5) && game.Shows("\"3/3\""), "Tobin is not deployed\n" + Battle.Dump(game));
		}
	}

	[Fact]
	public void TheEnemyWalksAndSpawnsFromItsOutpost()
	{
		using (GameProcess game = new GameProcess()) {
			Battle.StartSecondBattle(game);
			List<int[]> before = Battle.Tiles(game, "ch_warrior");
			Assert.Equal(3, before.Count);
			Battle.EndTurn(game);
			List<int[]> after = Battle.Tiles(game, "ch_warrior");
			Assert.True(after.Count == 4, "no bandit spawned\n" + Battle.Dump(game));
			Assert.True(before.Any(b => !after.Any(a => Battle.Distance(a, b) == 0)), "no bandit walked\n" + Battle.Dump(game));
			Assert.True(game.Shows("\"Next Ally\""));
		}
	}
}
