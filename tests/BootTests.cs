using Xunit;

public class BootTests
{
	[Fact]
	public void TheStartShowsTheMainMenu()
	{
		using (GameProcess game = new GameProcess()) {
			Assert.True(game.Shows("New campaign"), string.Join("\n", game.ScreenLines()));
		}
	}
}
