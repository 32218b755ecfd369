using System;

/// <summary>
/// Random numbers. getInt draws from a free-running generator; GetPseudoInt draws from a separate
/// stream that SetPseudoSeed restarts, so the same seed gives the same sequence again (replays).
/// </summary>
public static class Randomizer {

	private static Random rnd = new Random();
	private static Random pseudoRnd = new Random();

	/// <summary>
	/// Random number from min to max, both included.
	/// </summary>
	public static int getInt(int min, int max) {
		return min + rnd.Next(max - min + 1);
	}

	/// <summary>
	/// Restarts the pseudo stream with the given seed.
	/// </summary>
	public static void SetPseudoSeed(int seed) {
		pseudoRnd = new Random(seed);
	}

	/// <summary>
	/// Next number of the pseudo stream, from min to max, both included.
	/// </summary>
	public static int GetPseudoInt(int min, int max) {
		return min + pseudoRnd.Next(max - min + 1);
	}
}
