/// <summary>
/// z depth of the modal message boxes (DlgMessage, DlgYesNo). Their bars sit 0.5 nearer still, so
/// both lie in front of every panel sprite, the nearest of which the panels put at -2.3.
/// </summary>
public class ZInfo
{
	public const float MESSAGE_BOX = -3f;
}
