/// <summary>
/// Ids for special moves. These values are passed to SPMFactory.Create, some of them as plain
/// numbers. Changing one breaks those lookups. Some ids, such as 48 and 51, are not defined here.
/// </summary>
public class SPMType
{
	/// <summary>
	/// Each id is a compile-time const, so any other assembly that uses one embeds its value and
	/// must be rebuilt if the value changes.
	/// </summary>
	public const int ID_BEWITCH = 1;

	public const int ID_SPIN_ATTACK = 2;

	public const int ID_HEAL = 3;

	/// <summary>
	/// SPMThrowKnifeRogue reads this skill's level, not its own, to compute its hide chance.
	/// </summary>
	public const int ID_STEALTH = 4;

	public const int ID_SHIELD = 5;

	public const int ID_MASS_THUNDER = 6;

	public const int ID_MASS_FIRE = 7;

	public const int ID_BEAST_SHOT = 8;

	public const int ID_POWER_STRIKE = 9;

	public const int ID_BRUTE_STRIKE = 10;

	public const int ID_HOLY_SMITE = 11;

	public const int ID_REND_ARMOR = 12;

	public const int ID_SKILL_STRIKE = 13;

	public const int ID_PLATE_BREAK = 14;

	public const int ID_MAGIC_SHIELD = 15;

	public const int ID_BULWARK = 16;

	public const int ID_CHANGE_BLADE = 17;

	public const int ID_SPIDER_WEB = 18;

	public const int ID_STEALTH_STRIKE = 19;

	public const int ID_MAGIC_ARROW = 20;

	public const int ID_MASS_HEAL = 21;

	public const int ID_EXECUTE = 22;

	public const int ID_SUMMON = 23;

	public const int ID_THUNDER = 24;

	public const int ID_FIRE = 25;

	public const int ID_ASSASSINATE = 26;

	public const int ID_CHANGE_SPEAR = 27;

	public const int ID_MASS_WEAKEN = 28;

	public const int ID_INTERVENTION = 29;

	/// <summary>
	/// SPMRemedy reads this skill's level; at 3 or more, Remedy also clears negative MOV_RG buffs.
	/// </summary>
	public const int ID_FIRST_AID = 30;

	public const int ID_COMBINED_STRIKE = 31;

	public const int ID_PURSE_STRIKE = 32;

	public const int ID_RETREAT = 33;

	public const int ID_CRITICAL_SHOT = 34;

	public const int ID_SUCK_BLOOD = 35;

	public const int ID_AIMED_SHOT = 36;

	public const int ID_FLURRY = 37;

	public const int ID_LEG_SHOT = 38;

	public const int ID_CHARGE = 39;

	public const int ID_CHANGE_POSITIONS = 40;

	public const int ID_REACH_OUT = 41;

	public const int ID_PRAY = 42;

	public const int ID_DEFEND = 43;

	public const int ID_CRIPPLING_SHOT = 44;

	public const int ID_PHYSICAL_SHOT = 45;

	public const int ID_LEG_STRIKE = 46;

	public const int ID_UNHORSE = 47;

	/// <summary>
	/// This follows 47 directly, skipping 48.
	/// </summary>
	public const int ID_DRAIN_LIFE = 49;

	public const int ID_DEATH_STRIKE = 50;

	public const int ID_ARROW_HAIL = 52;

	public const int ID_INFERNO = 53;

	public const int ID_BLESSING = 54;

	public const int ID_SPOT_HIDDEN = 55;

	public const int ID_FEAST_BLOOD = 56;

	/// <summary>
	/// The values jump from 56 to 59. The ids 57, 58, 63, 66, 67 and 70 are also left undefined, so
	/// neighbouring names do not mean neighbouring ids.
	/// </summary>
	public const int ID_PURSE_SHOT = 59;

	public const int ID_FEAR_SHOT = 60;

	public const int ID_SAY_GOODBYE = 61;

	public const int ID_ALLY_CALL = 62;

	public const int ID_HOLY_FIRE = 64;

	public const int ID_STEALTH_SHOT = 65;

	public const int ID_BATTLE_CRY = 68;

	public const int ID_ARMAGEDDON = 69;

	public const int ID_DOUBLE_SHOT = 71;

	public const int ID_DOUBLE_STRIKE = 72;

	public const int ID_MAGIC_MISSILE = 73;

	public const int ID_FEAR_STRIKE = 74;

	public const int ID_SEND_HOME = 75;

	public const int ID_THROW_KNIFE = 76;

	public const int ID_PREPARE = 77;

	public const int ID_POISON_SHOT = 78;

	/// <summary>
	/// SPMPoisonStrike passes this id to SPMFactory.Create to read its own skill level for the
	/// poison chance and the cursor text.
	/// </summary>
	public const int ID_POISON_STRIKE = 79;

	/// <summary>
	/// SPMSilenceStrike looks itself up the same way to get its silence chance.
	/// </summary>
	public const int ID_SILENCE_STRIKE = 80;

	public const int ID_MASS_MISSILE = 81;

	public const int ID_MASS_WIND = 82;

	public const int ID_SNIPE = 83;

	public const int ID_RAM = 84;

	public const int ID_PAWING = 85;

	public const int ID_WEB_HAUL = 86;

	public const int ID_ESCAPE_SHOT = 87;

	public const int ID_REPLACE = 88;

	public const int ID_REMEDY = 89;

	public const int ID_THROW_KNIFE_ROGUE = 90;
}
