/// <summary>
/// Y offset where list rows past the end of a list are parked, above the top of the list where the
/// scroll camera never looks (PanelItemManager parks its rows at -1 and -10 the same way).
/// </summary>
public class GUIContext
{
	public const float OUTSIDE_THE_SCREEN = -1f;
}
