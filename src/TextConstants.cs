/// <summary>
/// ScreenFontBaseClass breaks a line at '^'.
/// </summary>
public class TextConstants
{
	public const string NEWLINE = "^";
}
