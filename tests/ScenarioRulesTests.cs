using Xunit;

/// <summary>
/// Rules the scenario flow rests on: chests pay only on a win, a lost battle is replayed without
/// asking, and the main menu offers Continue only while a suspension save exists, also after a
/// restart.
/// </summary>
public class ScenarioRulesTests
{
	[Fact]
	public void ARetreatLosesTheCollectedChest()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			FlowSteps.Move(game, 2, 5, 3, 6);
			Battle.EndTurn(game);
			Assert.True(Battle.StandsAt(game, "hero", 3, 6) && !Battle.StandsAt(game, "objects", 3, 6), "no chest taken\n" + Battle.Dump(game));
			game.Tap("Retreat");
			game.Tap("Yes");
			Assert.True(game.WaitFor("You retreated from battle."), "no retreat screen\n" + Battle.Dump(game));
			game.Tap("\"Continue\"");
			Assert.True(game.WaitFor("Retreats: 1"), "no camp\n" + Battle.Dump(game));
			// The 50 silver of the chest must not reach the camp after a retreat.
			Assert.True(game.Shows("\"Silver: 0\""), "the chest is paid after a retreat\n" + Battle.Dump(game));
		}
	}

	[Fact]
	public void ALostBattleIsReplayedWithoutAsking()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			FlowSteps.Move(game, 2, 4, 1, 2);
			Battle.EndTurn(game);
			FlowSteps.Move(game, 1, 2, 1, 1);
			Battle.EndTurn(game);
			Assert.True(game.Shows("Aldric has reached position (1,1)."), "no defeat\n" + Battle.Dump(game));
			game.Tap("\"Replay\"", 10);
			// No question is asked, unlike the replay of a won battle.
			Assert.False(game.Shows("\"Yes\""));
			Assert.True(game.WaitFor("Bandits ahead"), "the lost battle does not start again\n" + Battle.Dump(game));
			game.Tap("Skip", 30);
			Assert.True(game.Shows("\"Turn 1\"") && Battle.StandsAt(game, "hero", 2, 4), Battle.Dump(game));
		}
	}

	[Fact]
	public void TheMainMenuOffersContinueOnlyWithASuspensionSave()
	{
		string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
		try {
			using (GameProcess game = new GameProcess(data)) {
				// A fresh data folder has no suspension save, so Continue is not offered.
				Assert.False(game.Shows("\"Continue\""));
				game.StartFirstBattle();
				game.Tap("Main Menu", 20);
			}
			// The first process has quit; this is a new start on the same folder, and it must find
			// the save that Main Menu wrote.
			using (GameProcess game = new GameProcess(data)) {
				game.Tap("\"Continue\"", 40);
				Assert.True(game.Shows("\"Turn 1\"") && Battle.StandsAt(game, "hero", 2, 4) && Battle.StandsAt(game, "ch_warrior", 5, 5), "Continue after a restart does not bring the battle back\n" + Battle.Dump(game));
			}
		}
		finally {
			System.IO.Directory.Delete(data, true);
		}
	}
}
