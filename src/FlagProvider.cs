/// <summary>
/// Width of the faction flag sprite plus its gap, as a screen fraction; PanelHud places the ally
/// count the same 0.040 right of its flags.
/// </summary>
public class FlagProvider
{
	public const float FLAG_WIDTH_GAME = 0.040f;
}
