using Xunit;

/// <summary>
/// Each test starts its own game process from the main menu.
/// </summary>
public class BootTests
{
	[Fact]
	public void TheStartShowsTheMainMenu()
	{
		using (GameProcess game = new GameProcess()) {
			// The failure message is the whole screen text, so a failing run shows what was drawn
			// instead.
			Assert.True(game.Shows("New campaign"), string.Join("\n", game.ScreenLines()));
		}
	}

	[Fact]
	public void ANewCampaignReachesTheFirstBattle()
	{
		using (GameProcess game = new GameProcess()) {
			game.StartFirstBattle();
			Assert.True(game.Shows("End Turn"), string.Join("\n", game.ScreenLines()));
		}
	}
}
