/*
 * Describes one item: its type code, level, price, texts and the stat bonuses it gives, plus the
 * tables that group type codes into catalogs. Type codes fall into bands: standard 1 to 27, rare
 * 50 to 71 and legendary 80 to 88. GetColor picks a display color from those bands. The stat
 * methods share the same fields: GetValueForAttributeType reads one by Attributes code,
 * GetPrimaryAttributeType finds the largest, and HasAtLeastOneBetterAttributeThan compares two
 * items stat by stat.
 */
using System;

public class Item
{
	#region CONSTANTS and CONSTANT Types

	#region STANDARD ITEMS
	
	/// <summary>
	/// Marker codes outside every band. ClassTemplate uses 255 and 254 as its defaults for no
	/// weapon and no armor.
	/// </summary>
	public const byte TYPE_WPN_NONE       = 255;
	public const byte TYPE_ARMOR_NONE      = 254;
	// type of an empty equipment slot (ManagerItems.UnequipItem writes 0, Char reads 0 as empty)
	public const byte TYPE_NONE            = 0;
	// for ShopBuySell.TYPE_LIST_ALL
	public const byte TYPE_ALL             = 200;
	
	/// <summary>
	/// Each weapon and armor family takes three consecutive codes, one per tier, and the trailing
	/// comments give the name each code is shown with.
	/// </summary>
	public const byte TYPE_WPN_SWORD       = 1;		// Iron Sword
	public const byte TYPE_WPN_SWORD_2     = 2;		// Steel Sword
	public const byte TYPE_WPN_SWORD_3     = 3;		// Mythril Sword
	
	public const byte TYPE_WPN_SPEAR       = 4;		// Spear
	public const byte TYPE_WPN_SPEAR_2     = 5;		// Lance
	public const byte TYPE_WPN_SPEAR_3     = 6;		// Titan's Lance
	
	public const byte TYPE_WPN_BOW         = 7;		// Short Bow
	public const byte TYPE_WPN_BOW_2       = 8;		// Long Bow
	public const byte TYPE_WPN_BOW_3       = 9;		// The Praetor

	public const byte TYPE_WPN_STAFF       = 10;	// Hickory Staff
	public const byte TYPE_WPN_STAFF_2     = 11;  // Willow Wand
	public const byte TYPE_WPN_STAFF_3     = 12;	// Laurel Scepter

	public const byte TYPE_ARMOR_ROBE      = 13;  // Apprentice's Robe
	public const byte TYPE_ARMOR_ROBE_2    = 14;  // Magic Robe
	public const byte TYPE_ARMOR_ROBE_3    = 15;  // Priestess Robe
	
	public const byte TYPE_ARMOR_LEATHER   = 16;  // Leather Armor
	public const byte TYPE_ARMOR_LEATHER_2 = 17;  // Chain Armor
	public const byte TYPE_ARMOR_LEATHER_3 = 18;  // Scale Armor
	
	public const byte TYPE_ARMOR_PLATE     = 19;	// Iron Armor
	public const byte TYPE_ARMOR_PLATE_2   = 20;  // Steel Armor
	public const byte TYPE_ARMOR_PLATE_3   = 21;  // Mythril Armor

	/// <summary>
	/// The accessories end the standard band at 27, which STANDARD_ITEMS_MAX_ID and GetColor treat
	/// as its upper limit.
	/// </summary>
	public const byte TYPE_AMULET_HEALTH   = 22;					// large hp bonus
	public const byte TYPE_AMULET_SKILLS   = 23;					// four different synergy+  (high tier)
	public const byte TYPE_AMULET_DUAL_HOLY= 24;					// dual hit %
	public const byte TYPE_BOOT_LUCK   		 = 25;					// large luck bonus
	public const byte TYPE_BOOT_POW   		 = 26;					// large pow bonus
	public const byte TYPE_BOOT_ATK   		 = 27;					// large atk bonus

	// aux
	public const int STANDARD_ITEMS_MAX_ID = TYPE_BOOT_ATK;
	#endregion

	#region RARE ITEMS
	/// <summary>
	/// Rare codes run from 50 to RARE_ITEMS_MAX_ID (71). Codes 28 to 49 are not assigned, but
	/// GetColor would still color them as rare.
	/// </summary>
	public const int RARE_ITEMS_MIN_ID = 50;
	public const byte TYPE_AMULET_RARE    			= 50;			// good bonus to synergies
	public const byte TYPE_AMULET_RARE_2   			= 51;			// balanced good bonus to everything
	public const byte TYPE_BOOT_RARE   					= 52;			// ok bonus to everything
	public const byte TYPE_BOOT_RARE_2  				= 53; 		// good bonus to everything
	public const byte TYPE_WPN_SWORD_RARE   		= 54;  		// Iron Sword (rusty)
	public const byte TYPE_WPN_SWORD_RARE_2   	= 55;		  // Steel Sword (sharp)
	public const byte TYPE_WPN_SPEAR_RARE   		= 56;			// Spear (wooden)
	public const byte TYPE_WPN_SPEAR_RARE_2   	= 57;			// Lance (reinforced)
	public const byte TYPE_WPN_BOW_RARE   			= 58;			// Short Bow (wears out)
	public const byte TYPE_WPN_BOW_RARE_2   		= 59;			// Long Bow (reinforced)
	public const byte TYPE_WPN_STAFF_RARE   		= 60;			// Hickory Staff (ok)
	public const byte TYPE_WPN_STAFF_RARE_2   	= 61; 		// Willow Wand (strong)
	public const byte TYPE_ARMOR_ROBE_RARE   		= 62;			// Apprentice's Robe (moth-bitten) 
	public const byte TYPE_ARMOR_ROBE_RARE_2   	= 63;			// Magic Robe (more protective)
	public const byte TYPE_ARMOR_LEATHER_RARE   = 64;			// Leather Armor (good leather)
	public const byte TYPE_ARMOR_LEATHER_RARE_2 = 65;			// Chain Armor (heavier)
	public const byte TYPE_ARMOR_PLATE_RARE   	= 66;			// Iron Armor (rusted parts)
	public const byte TYPE_ARMOR_PLATE_RARE_2		= 67;			// Steel Armor 
	public const byte TYPE_WPN_SWORD_RARE_3   	= 68;  		
	public const byte TYPE_WPN_SPEAR_RARE_3   	= 69;		  	
	public const byte TYPE_WPN_BOW_RARE_3   		= 70;		  	
	public const byte TYPE_WPN_STAFF_RARE_3   	= 71;		  
	
	// aux
	public const int RARE_ITEMS_MAX_ID = TYPE_WPN_STAFF_RARE_3;
	#endregion
	
	#region LEGENDARY ITEMS
	/// <summary>
	/// Legendary codes run from 80 to 88. GetColor treats every code from 80 upward as legendary,
	/// including the 200, 254 and 255 markers.
	/// </summary>
	public const int LEGENDARY_ITEMS_MIN_ID = 80;
	public const byte TYPE_WPN_SWORD_LEGENDARY   		= 80;  		// Germ's Sword
	public const byte TYPE_WPN_SPEAR_LEGENDARY   		= 81;		  // Sweeper
	public const byte TYPE_WPN_BOW_LEGENDARY   			= 82;			// Bow_Lamiel
	public const byte TYPE_WPN_STAFF_LEGENDARY   		= 83;			// Amon's Staff
	public const byte TYPE_BOOT_LEGENDARY   				= 84;			// Vedal's Boots
	public const byte TYPE_AMULET_LEGENDARY  				= 85;			// Dice of Fate
	public const byte TYPE_ARMOR_ROBE_LEGENDARY   	= 86;			// Robe of Deneb
	public const byte TYPE_ARMOR_LEATHER_LEGENDARY  = 87;			// Greenwood Plate
	public const byte TYPE_ARMOR_PLATE_LEGENDARY   	= 88;			// Fane's Armor

	// aux
	public const int LEGENDARY_ITEMS_MAX_ID = TYPE_ARMOR_PLATE_LEGENDARY;
	#endregion

	#region CATALOGS
	// ITEM CATALOGS
	public const byte CATALOG_ID_NONE      		 = (byte)0;
	// weapons
	public const byte CATALOG_ID_ALL_WEAPONS     = (byte)1;
	/// <summary>
	/// Catalog ids double as indexes into CATALOG, so they must stay consecutive and match its row
	/// order.
	/// </summary>
	public const byte CATALOG_ID_SWORDS          = (byte)2;
	public const byte CATALOG_ID_BOWS          	 = (byte)3;
	public const byte CATALOG_ID_SPEARS          = (byte)4;
	public const byte CATALOG_ID_STAFFS        	 = (byte)5;
	// armors
	public const byte CATALOG_ID_ALL_ARMOR 			 = (byte)6;
	public const byte CATALOG_ID_ROBES  				 = (byte)7;
	public const byte CATALOG_ID_LEATHERS  			 = (byte)8;
	public const byte CATALOG_ID_PLATES  				 = (byte)9;
	// accessories
	public const byte CATALOG_ID_AMULETS   			 = (byte)10;
	public const byte CATALOG_ID_BOOTS   				 = (byte)11;
	public const byte CATALOG_ID_ALL_ACCESSORIES = (byte)12;
	// other
	public const byte CATALOG_ID_ALL_MARKET      = (byte)13;
	public const byte CATALOG_ID_ALL_MARKET_ARMOR_SORT  = (byte)14;
	public const byte CATALOG_ID_ALL_MARKET_AMULET_SORT = (byte)15;
	public const byte CATALOG_ID_ALL_MARKET_BOOTS_SORT  = (byte)16;
	public const byte CATALOG_ID_CUSTOM					 = (byte)17;
	
	/// <summary>
	/// Row i lists the item types of catalog id i. Weapon and armor rows put the legendary item
	/// first, then the rare ones, then the three standard tiers. Armor families have only two rare
	/// codes, so their rows have six entries against seven for weapons. Market rows hold standard
	/// items only, and each _SORT row moves one group to the front. The rows for no catalog and for
	/// the custom catalog are empty. Example: CATALOG[CATALOG_ID_BOWS] starts with
	/// TYPE_WPN_BOW_LEGENDARY (82).
	/// </summary>
	public static byte[][] CATALOG = {
		new byte[]{},					//CATALOG_ID_NONE
		//CATALOG_ID_ALL_WEAPONS
		new byte[]{TYPE_WPN_SWORD_LEGENDARY, TYPE_WPN_SWORD_RARE, TYPE_WPN_SWORD_RARE_2,TYPE_WPN_SWORD_RARE_3, TYPE_WPN_SWORD, TYPE_WPN_SWORD_2, TYPE_WPN_SWORD_3,
								 TYPE_WPN_SPEAR_LEGENDARY, TYPE_WPN_SPEAR_RARE,  TYPE_WPN_SPEAR_RARE_2, TYPE_WPN_SPEAR_RARE_3, TYPE_WPN_SPEAR, TYPE_WPN_SPEAR_2, TYPE_WPN_SPEAR_3,
								 TYPE_WPN_BOW_LEGENDARY, TYPE_WPN_BOW_RARE,   TYPE_WPN_BOW_RARE_2, TYPE_WPN_BOW_RARE_3, TYPE_WPN_BOW, TYPE_WPN_BOW_2, TYPE_WPN_BOW_3,
								 TYPE_WPN_STAFF_LEGENDARY,TYPE_WPN_STAFF_RARE,TYPE_WPN_STAFF_RARE_2,TYPE_WPN_STAFF_RARE_3, TYPE_WPN_STAFF, TYPE_WPN_STAFF_2, TYPE_WPN_STAFF_3},
		//CATALOG_ID_SWORDS
		new byte[]{TYPE_WPN_SWORD_LEGENDARY, TYPE_WPN_SWORD_RARE, TYPE_WPN_SWORD_RARE_2,TYPE_WPN_SWORD_RARE_3, TYPE_WPN_SWORD, TYPE_WPN_SWORD_2, TYPE_WPN_SWORD_3},
		//CATALOG_ID_BOWS
		new byte[]{TYPE_WPN_BOW_LEGENDARY, TYPE_WPN_BOW_RARE,   TYPE_WPN_BOW_RARE_2, TYPE_WPN_BOW_RARE_3, TYPE_WPN_BOW, TYPE_WPN_BOW_2, TYPE_WPN_BOW_3},
		//CATALOG_ID_SPEARS
		new byte[]{TYPE_WPN_SPEAR_LEGENDARY, TYPE_WPN_SPEAR_RARE,  TYPE_WPN_SPEAR_RARE_2, TYPE_WPN_SPEAR_RARE_3, TYPE_WPN_SPEAR, TYPE_WPN_SPEAR_2, TYPE_WPN_SPEAR_3},
		//CATALOG_ID_STAFFS
		new byte[]{TYPE_WPN_STAFF_LEGENDARY,TYPE_WPN_STAFF_RARE,TYPE_WPN_STAFF_RARE_2,TYPE_WPN_STAFF_RARE_3, TYPE_WPN_STAFF, TYPE_WPN_STAFF_2, TYPE_WPN_STAFF_3},
		//CATALOG_ID_ALL_ARMOR
		new byte[]{TYPE_ARMOR_ROBE_LEGENDARY,TYPE_ARMOR_ROBE_RARE,   TYPE_ARMOR_ROBE_RARE_2, TYPE_ARMOR_ROBE, TYPE_ARMOR_ROBE_2, TYPE_ARMOR_ROBE_3,
							TYPE_ARMOR_LEATHER_LEGENDARY,TYPE_ARMOR_LEATHER_RARE, TYPE_ARMOR_LEATHER_RARE_2, TYPE_ARMOR_LEATHER, TYPE_ARMOR_LEATHER_2, TYPE_ARMOR_LEATHER_3,
							TYPE_ARMOR_PLATE_LEGENDARY,TYPE_ARMOR_PLATE_RARE,  TYPE_ARMOR_PLATE_RARE_2, TYPE_ARMOR_PLATE, TYPE_ARMOR_PLATE_2, TYPE_ARMOR_PLATE_3,},
		//CATALOG_ID_ROBES
		new byte[]{TYPE_ARMOR_ROBE_LEGENDARY,TYPE_ARMOR_ROBE_RARE,   TYPE_ARMOR_ROBE_RARE_2, TYPE_ARMOR_ROBE, TYPE_ARMOR_ROBE_2, TYPE_ARMOR_ROBE_3},
		//CATALOG_ID_LEATHERS
		new byte[]{TYPE_ARMOR_LEATHER_LEGENDARY,TYPE_ARMOR_LEATHER_RARE, TYPE_ARMOR_LEATHER_RARE_2, TYPE_ARMOR_LEATHER, TYPE_ARMOR_LEATHER_2, TYPE_ARMOR_LEATHER_3},
		//CATALOG_ID_PLATES
		new byte[]{TYPE_ARMOR_PLATE_LEGENDARY,TYPE_ARMOR_PLATE_RARE,  TYPE_ARMOR_PLATE_RARE_2, TYPE_ARMOR_PLATE, TYPE_ARMOR_PLATE_2, TYPE_ARMOR_PLATE_3},
		//CATALOG_ID_AMULETS
		new byte[]{TYPE_AMULET_LEGENDARY,TYPE_AMULET_RARE,TYPE_AMULET_RARE_2, TYPE_AMULET_HEALTH, TYPE_AMULET_SKILLS, TYPE_AMULET_DUAL_HOLY},
		//CATALOG_ID_BOOTS
		new byte[]{TYPE_BOOT_LEGENDARY,TYPE_BOOT_RARE, TYPE_BOOT_RARE_2, TYPE_BOOT_ATK, TYPE_BOOT_POW, TYPE_BOOT_LUCK},
		//CATALOG_ID_ALL_ACCESSORIES
		new byte[]{TYPE_AMULET_LEGENDARY,TYPE_AMULET_RARE,TYPE_AMULET_RARE_2, TYPE_AMULET_HEALTH, TYPE_AMULET_SKILLS, TYPE_AMULET_DUAL_HOLY,TYPE_BOOT_LEGENDARY,TYPE_BOOT_RARE, TYPE_BOOT_RARE_2, TYPE_BOOT_ATK, TYPE_BOOT_POW, TYPE_BOOT_LUCK},
		//CATALOG_ID_ALL_MARKET
		new byte[]{TYPE_WPN_SWORD, TYPE_WPN_SWORD_2, TYPE_WPN_SWORD_3, TYPE_WPN_SPEAR, TYPE_WPN_SPEAR_2, TYPE_WPN_SPEAR_3,
								TYPE_WPN_BOW, TYPE_WPN_BOW_2, TYPE_WPN_BOW_3,TYPE_WPN_STAFF, TYPE_WPN_STAFF_2,TYPE_WPN_STAFF_3,
								TYPE_ARMOR_ROBE, TYPE_ARMOR_ROBE_2, TYPE_ARMOR_ROBE_3, TYPE_ARMOR_LEATHER, TYPE_ARMOR_LEATHER_2, TYPE_ARMOR_LEATHER_3, 
								TYPE_ARMOR_PLATE, TYPE_ARMOR_PLATE_2, TYPE_ARMOR_PLATE_3,
								TYPE_AMULET_HEALTH, TYPE_AMULET_SKILLS, TYPE_AMULET_DUAL_HOLY, TYPE_BOOT_ATK, TYPE_BOOT_POW, TYPE_BOOT_LUCK},
		//CATALOG_ID_ALL_MARKET_ARMOR_SORT
		new byte[]{TYPE_ARMOR_ROBE, TYPE_ARMOR_ROBE_2, TYPE_ARMOR_ROBE_3, TYPE_ARMOR_LEATHER, TYPE_ARMOR_LEATHER_2, TYPE_ARMOR_LEATHER_3, TYPE_ARMOR_PLATE, TYPE_ARMOR_PLATE_2, TYPE_ARMOR_PLATE_3,
								TYPE_WPN_SWORD, TYPE_WPN_SWORD_2, TYPE_WPN_SWORD_3, TYPE_WPN_SPEAR, TYPE_WPN_SPEAR_2, TYPE_WPN_SPEAR_3,
								TYPE_WPN_BOW, TYPE_WPN_BOW_2, TYPE_WPN_BOW_3,TYPE_WPN_STAFF, TYPE_WPN_STAFF_2,TYPE_WPN_STAFF_3,
								TYPE_AMULET_HEALTH, TYPE_AMULET_SKILLS, TYPE_AMULET_DUAL_HOLY, TYPE_BOOT_ATK, TYPE_BOOT_POW, TYPE_BOOT_LUCK},
		//CATALOG_ID_ALL_MARKET_AMULET_SORT
		new byte[]{TYPE_AMULET_HEALTH, TYPE_AMULET_SKILLS, TYPE_AMULET_DUAL_HOLY,
								TYPE_WPN_SWORD, TYPE_WPN_SWORD_2, TYPE_WPN_SWORD_3, TYPE_WPN_SPEAR, TYPE_WPN_SPEAR_2, TYPE_WPN_SPEAR_3,
								TYPE_WPN_BOW, TYPE_WPN_BOW_2, TYPE_WPN_BOW_3,TYPE_WPN_STAFF, TYPE_WPN_STAFF_2,TYPE_WPN_STAFF_3,
								TYPE_ARMOR_ROBE, TYPE_ARMOR_ROBE_2, TYPE_ARMOR_ROBE_3, TYPE_ARMOR_LEATHER, TYPE_ARMOR_LEATHER_2, TYPE_ARMOR_LEATHER_3, 
								TYPE_ARMOR_PLATE, TYPE_ARMOR_PLATE_2, TYPE_ARMOR_PLATE_3,
								TYPE_BOOT_ATK, TYPE_BOOT_POW, TYPE_BOOT_LUCK},
		//CATALOG_ID_ALL_MARKET_BOOTS_SORT
		new byte[]{TYPE_BOOT_ATK, TYPE_BOOT_POW, TYPE_BOOT_LUCK,
								TYPE_WPN_SWORD, TYPE_WPN_SWORD_2, TYPE_WPN_SWORD_3, TYPE_WPN_SPEAR, TYPE_WPN_SPEAR_2, TYPE_WPN_SPEAR_3,
								TYPE_WPN_BOW, TYPE_WPN_BOW_2, TYPE_WPN_BOW_3,TYPE_WPN_STAFF, TYPE_WPN_STAFF_2,TYPE_WPN_STAFF_3,
								TYPE_ARMOR_ROBE, TYPE_ARMOR_ROBE_2, TYPE_ARMOR_ROBE_3, TYPE_ARMOR_LEATHER, TYPE_ARMOR_LEATHER_2, TYPE_ARMOR_LEATHER_3, 
								TYPE_ARMOR_PLATE, TYPE_ARMOR_PLATE_2, TYPE_ARMOR_PLATE_3,
								TYPE_AMULET_HEALTH, TYPE_AMULET_SKILLS, TYPE_AMULET_DUAL_HOLY},
		new byte[]{}		//CATALOG_ID_CUSTOM
	};
	
	#endregion

	#region ATTACK TYPES
	// attack (damage) types: EngineCharacter.CalculateHPLoss picks D-Phy, D-Mag or D-Bow for 1..3;
	// any other type meets the lowest of the three defences
	public const int ATK_TYPE_PHY    = 1;
	public const int ATK_TYPE_MAG    = 2;
	public const int ATK_TYPE_BOW    = 3;
	public const int ATK_TYPE_PIERCE = 4;
	#endregion
	#endregion CONSTANTS and CONSTANT Types
	
	/// <summary>
	/// One of the TYPE_ codes above; GetColor chooses the color from it.
	/// </summary>
	public byte type;
	/// <summary>
	/// Nothing in this class reads lvl or price.
	/// </summary>
	public byte lvl;
	public int price;

	/// <summary>
	/// Both texts start as String.Empty rather than null.
	/// </summary>
	public string name = String.Empty;
	public string description = String.Empty;

	/// <summary>
	/// Stat bonuses. All but aggro can be read by Attributes code through GetValueForAttributeType.
	/// Neither aggro nor classAbility is used by GetPrimaryAttributeType or
	/// HasAtLeastOneBetterAttributeThan.
	/// </summary>
	public int hp;
	public int mp;
	public int atk;
	public int pow;
	public int defPhy;
	public int defMag;
	public int defBow;
	public int aggro;
	public int critChance;
	public int movRange;
	public int hpRegen;
	public int mpRegen;
	public int retaliate;
	public int luck;
	public int xpBonus;
	public byte classAbility;
	
	public bool flagEquipped;
	
	/// <summary>
	/// Maps an Attributes code to the matching stat of this item. Codes without a matching field
	/// give 0 rather than failing.
	/// </summary>
	public int GetValueForAttributeType(byte attributeType)
	{
		// Each case maps one Attributes code to one field. For example, MP_MAX reads mp and CRIT
		// reads critChance.
		switch (attributeType)
		{	
		case Attributes.HP_MAX:
			return hp;
		case Attributes.HP_REGEN:
			return hpRegen;
		case Attributes.MP_MAX:
			return mp;
		case Attributes.MP_REGEN:
			return mpRegen;
		case Attributes.ATK:
			return atk;
		case Attributes.POW:
			return pow;
		case Attributes.CRIT:
			return critChance;
		case Attributes.MOV_RG:
			return movRange;
		case Attributes.DPHY:
			return defPhy;
		case Attributes.DMAG:
			return defMag;
		case Attributes.DBOW:
			return defBow;
		case Attributes.RETALIATE:
			return retaliate;
		case Attributes.LUCK:
			return luck;
		case Attributes.XP_BONUS:
			return xpBonus;
		default:
			return 0;
		}
		
	}
	
	/**
	 * Returns the strongest attribute type of an item.
	 * Useful when the item is not equipped but displayed together with other items.
	 **/
	public byte GetPrimaryAttributeType()
	{
		// Starts from hp with type code 0, so when no other stat is strictly larger than hp the
		// result is 0, not one of the Attributes codes set below.
		byte primaryType = (byte)0;
		int primaryAmount = hp;
		// A later stat wins only when it is strictly larger, so ties go to the stat checked first.
		// Example: hp 0, atk 5 and defPhy 5 give ATK.
		if (hpRegen > primaryAmount)
		{
			primaryAmount = hpRegen;
			primaryType = Attributes.HP_REGEN;
		}
		if (mp > primaryAmount)
		{
			primaryAmount = mp;
			primaryType = Attributes.MP_MAX;
		}
		if (mpRegen > primaryAmount)
		{
			primaryAmount = mpRegen;
			primaryType = Attributes.MP_REGEN;
		}
		if (atk > primaryAmount)
		{
			primaryAmount = atk;
			primaryType = Attributes.ATK;
		}
		if (pow > primaryAmount)
		{
			primaryAmount = pow;
			primaryType = Attributes.POW;
		}
		if (critChance > primaryAmount)
		{
			primaryAmount = critChance;
			primaryType = Attributes.CRIT;
		}
		if (movRange > primaryAmount)
		{
			primaryAmount = movRange;
			primaryType = Attributes.MOV_RG;
		}
		if (defPhy > primaryAmount)
		{
			primaryAmount = defPhy;
			primaryType = Attributes.DPHY;
		}
		if (defMag > primaryAmount)
		{
			primaryAmount = defMag;
			primaryType = Attributes.DMAG;
		}
		if (defBow > primaryAmount)
		{
			primaryAmount = defBow;
			primaryType = Attributes.DBOW;
		}
		if (retaliate > primaryAmount)
		{
			primaryAmount = retaliate;
			primaryType = Attributes.RETALIATE;
		}
		if (luck > primaryAmount)
		{
			primaryAmount = luck;
			primaryType = Attributes.LUCK;
		}
		if (xpBonus > primaryAmount)
		{
			primaryAmount = xpBonus;
			primaryType = Attributes.XP_BONUS;
		}
		return primaryType;
	}
	
	public bool HasAtLeastOneBetterAttributeThan(Item otherItem)
	{
		// Returns true at the first stat where this item is strictly higher, checked in the same
		// order as GetPrimaryAttributeType. Equal items give false. Two items can each count as
		// better than the other: atk 5 with defPhy 0 against atk 0 with defPhy 3 is true both
		// ways.
		if (hp > otherItem.hp)
		{
			return true;
		}
		if (hpRegen > otherItem.hpRegen)
		{
			return true;
		}
		if (mp > otherItem.mp)
		{
			return true;
		}
		if (mpRegen > otherItem.mpRegen)
		{
			return true;
		}
		if (atk > otherItem.atk)
		{
			return true;
		}
		if (pow > otherItem.pow)
		{
			return true;
		}
		if (critChance > otherItem.critChance)
		{
			return true;
		}
		if (movRange > otherItem.movRange)
		{
			return true;
		}
		if (defPhy > otherItem.defPhy)
		{
			return true;
		}
		if (defMag > otherItem.defMag)
		{
			return true;
		}
		if (defBow > otherItem.defBow)
		{
			return true;
		}
		if (retaliate > otherItem.retaliate)
		{
			return true;
		}
		if (luck > otherItem.luck)
		{
			return true;
		}
		if (xpBonus > otherItem.xpBonus)
		{
			return true;
		}
		// Reached only when the other item is at least as high in every compared stat.
		return false;
	}
	
	public int GetColor()
	{
		// Bands by type: up to 27 is white, including TYPE_NONE 0; 80 and above is purple;
		// anything in between is green. Example: 54 gives COLOR_GREEN and 88 gives
		// COLOR_ITEM_PURPLE.
		if (this.type <= STANDARD_ITEMS_MAX_ID)
		{
			return GameConfiguration.COLOR_WHITE;
		}
		else if (this.type >= LEGENDARY_ITEMS_MIN_ID)
		{
			// The marker codes 200, 254 and 255 also end up here, since they are above 80.
			return GameConfiguration.COLOR_ITEM_PURPLE;
		}
		// normal rare ones
		return GameConfiguration.COLOR_GREEN;
	}
}
