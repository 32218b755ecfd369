/// <summary>
/// Results PanelItemAssignment hands to its caller: closed without a choice (-1, as the close
/// button of every list panel returns) or an item given to a unit, with no unit added to the
/// field (-2, apart from -1 and from any list index).
/// </summary>
public class PanelItemInspector
{
	public const int RESULT_CANCEL = -1;
	public const int RESULT_CHAR_NOT_ADDED = -2;
}
