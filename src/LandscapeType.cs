 public class LandscapeType 
{
	/// <summary>
	/// Values 2 is not assigned here.
	/// </summary>
	public const byte NULL 			= 0;
	public const byte GRASS			= 1;
	public const byte TOWN			= 3;
	public const byte DUNGEON		= 4;
	public const byte INTERIOR		= 5; // the interior of a fortress or other interior scenario
}
