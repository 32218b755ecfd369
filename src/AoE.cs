/// <summary>
/// Areas of effect of skills. An area type is a set of tiles given as (dx, dy) offsets from the
/// targeted tile.
/// </summary>
public static class AoE {

	/// <summary>
	/// Only the targeted tile.
	/// </summary>
	public const int BURST1 = 1;

	// type 1: the targeted tile
	private static readonly int[,] single = { { 0, 0 } };
	// type 2: the tile and its four neighbours
	private static readonly int[,] cross = { { 0, 0 }, { 0, -1 }, { 1, 0 }, { 0, 1 }, { -1, 0 } };
	// type 3: the tile and all eight neighbours (3x3)
	private static readonly int[,] square = { { 0, 0 }, { -1, -1 }, { 0, -1 }, { 1, -1 }, { -1, 0 }, { 1, 0 }, { -1, 1 }, { 0, 1 }, { 1, 1 } };
	// type 5: the eight neighbours without the tile
	private static readonly int[,] ring = { { -1, -1 }, { 0, -1 }, { 1, -1 }, { -1, 0 }, { 1, 0 }, { -1, 1 }, { 0, 1 }, { 1, 1 } };
	// type 6: the four neighbours without the tile
	private static readonly int[,] crossRing = { { 0, -1 }, { 1, 0 }, { 0, 1 }, { -1, 0 } };

	/// <summary>
	/// Rows of (dx, dy) offsets from the targeted tile. The array is shared: do not change it.
	/// </summary>
	public static int[,] GetPattern(int aoeType) {
		switch (aoeType) {
		case 2:
			return cross;
		case 3:
			return square;
		case 5:
			return ring;
		case 6:
			return crossRing;
		default:
			return single;
		}
	}

	/// <summary>
	/// Board coordinates of the tiles affected when center is targeted.
	/// </summary>
	public static CoordList GetAreaEffectCoords(Coord center, int aoeType) {
		CoordList coords = new CoordList();
		int[,] pattern = GetPattern(aoeType);
		for (int i = 0; i < pattern.GetLength(0); i++) {
			coords.Add(new Coord(center.GetX() + pattern[i, 0], center.GetY() + pattern[i, 1]));
		}
		return coords;
	}
}
