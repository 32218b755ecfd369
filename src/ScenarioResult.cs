/// <summary>
/// Stars one scenario can earn; PanelMissionResult awards one each for outposts, pillars, chests
/// and losses.
/// </summary>
public class ScenarioResult
{
	public const int MAX_STARS = 4;
}
