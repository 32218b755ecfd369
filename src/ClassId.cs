/*
 * Assigns each character class a fixed byte identifier, so a class can be stored and compared as
 * one small number. Values are grouped by range with gaps between groups: heroes 1 to 4, playable
 * characters 10 and 11, enemies 20 to 113, and animals 115 to 118.
 */
using UnityEngine;

public class ClassId {

	/// <summary>
	/// Zero sits below every concrete class value, so it can never collide with a real class.
	/// </summary>
	public const byte CLASS_RANDOM_SPAWN = 0;
	
	public const byte CLASS_HERO_FEMALE_1 = 1;
	public const byte CLASS_HERO_MALE_1 = 2;
	public const byte CLASS_HERO_FEMALE_2 = 3;
	public const byte CLASS_HERO_VANCE = 4;

	
	//PLAYABLE CHARACTER
	public const byte CLASS_PALADIN_FALLEN = 10;
	public const byte CLASS_LASSANDRA = 11;
	
	
	//ENEMIES
	
	public const byte CLASS_KNIGHT = 20;

	public const byte CLASS_PALADIN = 25;
	
	public const byte CLASS_PALACE_GUARD = 27;
	public const byte CLASS_RIDER = 30;
	public const byte CLASS_WARRIOR = 35;

	public const byte CLASS_BANDIT = 37;
	
	public const byte CLASS_ASSASSIN = 40;
	
	public const byte CLASS_PALACE_ARCHER = 42;
	public const byte CLASS_ARCHER = 45;

	public const byte CLASS_BANDIT_ARCHER = 47;
	
	public const byte CLASS_RANGER = 50;

	public const byte CLASS_MAGE = 55;
	

	public const byte CLASS_WITCH = 58;
	public const byte CLASS_PRIEST = 60;
	public const byte CLASS_DRUID = 65;

	public const byte CLASS_QUEEN = 68;
	public const byte CLASS_NOBLE = 69;
	
	public const byte CLASS_NOBLE_2 = 71;
	public const byte CLASS_NOBLE_3 = 72;
	public const byte CLASS_NOBLE_4 = 73;
	
	public const byte CLASS_COMMONER_FEMALE = 74;



	public const byte CLASS_DEATH_KNIGHT = 75;
	public const byte CLASS_VAMPIRE = 78; 
	
	public const byte CLASS_RIDER_UNDEAD = 80;
	
	public const byte CLASS_SKELETON = 81;
	public const byte CLASS_SKELETON_ARCHER = 84;

	
	public const byte CLASS_LICH = 85;
	public const byte CLASS_UNDEAD_MAGE = 87;
	
	public const byte CLASS_SHADOW_PRIEST = 90;

	
	public const byte CLASS_GIANT = 93;

	public const byte CLASS_GORGON = 96;
	
	public const byte CLASS_DARK_ELEMENTAL = 98;
	
	public const byte CLASS_FIRE_ELEMENTAL = 99;

	/// <summary>
	/// These two sit at the top of the enemy range, just below the animal range that starts at 115.
	/// </summary>
	public const byte CLASS_BEAR_BLACK = 112;
	public const byte CLASS_SPIDER_BLACK = 113;

	
	
	
	//Animals
	public const byte CLASS_BEAR = 115;
	public const byte CLASS_SPIDER = 116;
	public const byte CLASS_WOLF = 117;
	public const byte CLASS_BOAR = 118;



	
	/// <summary>
	/// Instances carry no state; every value is a constant read through the type name.
	/// </summary>
	public ClassId(){
		
	}
	
}
