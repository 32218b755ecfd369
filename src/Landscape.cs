 /// <summary>
 /// Static tables of walkable flags, one for each landscape set (grass, town, dungeon and
 /// interior), written in rows of eight. Lookups must stay within each table's length: 56 for
 /// grass, 48 for town and 32 each for dungeon and interior. An index past the end throws
 /// IndexOutOfRangeException.
 /// </summary>
 public class Landscape 
{
	///////////////////////////////////////////////////////////
	// BASE MAP LANDSCAPE DATA
	///////////////////////////////////////////////////////////

	public static bool[] WALKABLE_GRASS = new bool[] {
		true, 	true,	true,	true,	true,	true,	false, 	false,
		true,	true, 	true,	false, 	false, 	false, 	false,	false,
		false, 	false,  false,  false,  false,  true,   false,  false,
		false,  true,   true,	true,	true,	true,	true,	true,
		true,	true,	true,	true,	false,	false,	false,	false,
		false,	false,  false,  false,	true,	true,	false,	false,
		true,	true,	true,	true,	false,	false,	true,	true
	};

	/// <summary>
	/// Town is eight entries shorter than grass, so an index that works for grass can be out of
	/// range here.
	/// </summary>
	public static bool[] WALKABLE_TOWN = new bool[] {
		true,	true, 	true, 	true,	true,	false, 	true, 	true,
		false, 	true,  	true,   true, 	true, 	true, 	true, 	true,
		false,  false, 	false,  false,  false,  false,  false,  true,
		false,  false, 	false,  true,   true,	true,   true,   false,
		true,	true,	true,	true,	true,	true,	true,	true,
		true, 	false,	false,  true,  	false,  true,	false,  false
	};

	/// <summary>
	/// These arrays are public static and not readonly, so any code can change an entry or replace
	/// a table, and every reader sees the change.
	/// </summary>
	public static bool[] WALKABLE_DUNGEON = new bool[] {
		false, 	true,	true,	true,	true, 	false, 	false, 	false,
		false, 	false, 	false, 	false, 	false, 	false, 	false, 	false,
		true,   false,  true,   false,  true,	true,   false, 	true,
		true,   true,  	false,  true,   false,  false,  false,  true
	};

	/// <summary>
	/// Interior has the same length as dungeon: 32 entries.
	/// </summary>
	public static bool[] WALKABLE_INTERIOR = new bool[] {
		true, 	false, 	false, 	false,	true,	true,	true,	true,
		true,	true,	true,	true,	true,	false,	false,	false,
		false,	false, 	false,  false,	false,	true,   false,  false,
		false, 	false, 	false,  false,  false,  false,  false, false
	};


}
