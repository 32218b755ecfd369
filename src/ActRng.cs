/// <summary>
/// Action ranges of attacks and skills. A range type is a set of tiles given as (dx, dy) offsets
/// from the acting unit; distances are Manhattan (|dx| + |dy|), like Coord.GetDistance.
/// </summary>
public static class ActRng {

	/// <summary>
	/// Straight lines in the four directions (Charge, Ram, Web Haul); a free line of sight is
	/// checked by the callers.
	/// </summary>
	public const int CROSSARROW = 8;

	// Per range type: nearest and farthest distance. Type 0 is the unit itself; 1-4 reach 1 to n
	// tiles; 5 and 7 are bow ranges that skip adjacent tiles; 6 is the spear reach; 9-12 include
	// the unit's own tile.
	private static readonly int[] minDist = { 0, 1, 1, 1, 1, 2, 2, 2, 2, 0, 0, 0, 0 };
	private static readonly int[] maxDist = { 0, 1, 2, 3, 4, 4, 2, 3, 4, 1, 3, 5, 7 };

	private static readonly int[][,] patterns = CreatePatterns();

	private static int[][,] CreatePatterns() {
		int[][,] result = new int[minDist.Length][,];
		for (int type = 0; type < minDist.Length; type++) {
			int max = maxDist[type];
			int count = 0;
			int[,] tmp = new int[(2 * max + 1) * (2 * max + 1), 2];
			for (int dy = -max; dy <= max; dy++) {
				for (int dx = -max; dx <= max; dx++) {
					int dist = UnityEngine.Mathf.Abs(dx) + UnityEngine.Mathf.Abs(dy);
					if (dist < minDist[type] || dist > max) {
						continue;
					}
					if (type == CROSSARROW && dx != 0 && dy != 0) {
						continue;
					}
					tmp[count, 0] = dx;
					tmp[count, 1] = dy;
					count++;
				}
			}
			result[type] = new int[count, 2];
			for (int i = 0; i < count; i++) {
				result[type][i, 0] = tmp[i, 0];
				result[type][i, 1] = tmp[i, 1];
			}
		}
		return result;
	}

	/// <summary>
	/// Farthest distance the range type reaches.
	/// </summary>
	public static int GetMaxRange(int rangeType) {
		return maxDist[rangeType];
	}

	/// <summary>
	/// True when to lies in the range of a unit standing on from.
	/// </summary>
	public static bool IsInRange(Coord from, Coord to, int rangeType) {
		int dx = to.GetX() - from.GetX();
		int dy = to.GetY() - from.GetY();
		int[,] pattern = patterns[rangeType];
		for (int i = 0; i < pattern.GetLength(0); i++) {
			if (pattern[i, 0] == dx && pattern[i, 1] == dy) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rows of (dx, dy) offsets from the acting unit. The array is shared: do not change it.
	/// </summary>
	public static int[,] GetRangePattern(int rangeType) {
		return patterns[rangeType];
	}
}
