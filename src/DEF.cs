/// <summary>
/// Z_NEAR: the depth at which the list panels put their header texts, arrows and buttons, in
/// front of the background at 0 (PanelCharPool writes it as -1).
/// </summary>
public class DEF
{
	public const float Z_NEAR = -1f;
}
