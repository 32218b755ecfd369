/*
 * Gives each kind of placed object a unique int code: treasure, outposts and pillars in ally,
 * enemy and neutral variants, target markers, a skeleton orb, and torch, well and building kinds.
 * No code uses 10 to 13 or 19.
 */
using UnityEngine;

public class ObjType {

	public const int TREASURE = 0;
	public const int OUTPOST_ALLY = 1;
	public const int OUTPOST_ENEMY = 2;
	public const int OUTPOST_NEUTRAL = 3;
	public const int PILLAR_ALLY = 4;
	public const int PILLAR_ENEMY = 5;
	public const int PILLAR_NEUTRAL = 6;
	public const int TARGET_MARKER_ALLY = 7;
	public const int TARGET_MARKER_ENEMY = 8;

	public const int OUTPOST_RANDOM_FACTION = 9;

	public const int ORB_SKELETON = 14;

	public const int TORCH = 15;
	public const int FIRE_POT = 16;
	public const int WELL = 17;
	public const int WATER_ANIMATION = 18;

	public const int HOUSE_1 = 20;
	public const int HOUSE_2 = 21;

	public const int HUT_1 = 22;
	public const int HUT_2 = 23;
	public const int BARN = 24;
	public const int CHURCH = 25;
	public const int MAGE_TOWER = 26;
	public const int HOUSE_UNDERGROUND = 27;

}
