/*
 * Builds game items from a type code and a level. GetItem creates an Item and fills its stats with
 * integer formulas that scale with the level. It then prices the item from the stats it has
 * already written and names it from a material or weapon table, indexed by the level capped at 21.
 * Rare variants pick one of two class abilities and name prefixes by whether the level is even or
 * odd. The other static methods map type codes and catalog ids to inventory slots, sprite frame
 * numbers and display labels.
 */
using UnityEngine;

public class ItemSpec
{
	/// <summary>
	/// Highest index into the name tables. GetItem applies Mathf.Min with this value only when it
	/// picks a name, so a level above 21 keeps its higher stats but reuses the level-21 name.
	/// </summary>
	public const int ITEM_MAX_LEVEL = 21;
	/// <summary>
	/// Divides every armour defence formula except those of the legendary plate. With a factor of
	/// 10 per level it gives about 1.43 defence per level, e.g. level 7 → 70 / 7 = 10.
	/// </summary>
	private const int ITEM_ARMOR_DIVISOR = 7;
	/// <summary>
	/// Items per catalog. GetFrameForItemType places the items of each catalog at offsets 1 to 6
	/// after its stride.
	/// </summary>
	private const int ITEMS_PER_CATALOG = 7;
	
	/// <summary>
	/// Each name table holds 22 entries, so index n is the name for level n from 1 to 21 and entry
	/// 0 sits before the level-1 name. This one names the plate, chain and magic mail armours.
	/// </summary>
	private static string[] METAL_ARMOR_TYPE =
	{
		"",
		"Waistcoat",
		"Brass",
		"Praetorian",
		"Scale",
		"Iron",
		"Nordic",
		"Cuirass",
		"Steel",
		"Noble's",
		"War",
		"Crystal",
		"Knight's",
		"Warhero",
		"Duke's",
		"King's",
		"Queen's",
		"Ancient",
		"Celestial",
		"Divine",
		"Almighty",
		"Ultimate"
	};
	
	/// <summary>
	/// Names the HP, MP and Dual Charm amulets and the even-level Talisman; the other amulet
	/// branches build their names from a bonus number instead.
	/// </summary>
	private static string[] GEM_QUALITY =
	{
		"",
		"Turquoise",
		"Jade",
		"Moonstone",
		"Opal",
		"Agate",
		"Citrine",
		"Onyx",
		"Peridot",
		"Amethyst",
		"Malachite",
		"Aquamarine",
		"Topaz",
		"Emerald",
		"Ruby",
		"Sapphire",
		"Diamond",
		"Ancient",
		"Celestial",
		"Divine",
		"Almighty",
		"Ultimate"
	};
	
	/// <summary>
	/// Names every robe, tunic and coat case, with the variant word appended after the quality.
	/// </summary>
	private static string[] CLOTH_QUALITY =
	{
		"",
		"Fur",
		"Linen",
		"Down",
		"Flannel",
		"Cotton",
		"Denim",
		"Cambric",
		"Mohair",
		"Gossamer",
		"Burlap",
		"Jute",
		"Whipcord",
		"Brocade",
		"Satin",
		"Silk",
		"Velvet",
		"Ancient",
		"Celestial",
		"Divine",
		"Almighty",
		"Ultimate"
	};
	
	/// <summary>
	/// Shared by the leather armours and by the three basic boot types, so one level gives the same
	/// material word to both.
	/// </summary>
	private static string[] LEATHER_QUALITY =
	{
		"",
		"Sheep",
		"Goat",
		"Beaver",
		"Wolf",
		"Hog",
		"Ox",
		"Yak",
		"Deer",
		"Elk",
		"Snake",
		"Bison",
		"Bear",
		"Spider",
		"Elephant",
		"Crocodile",
		"Troll",
		"Ancient",
		"Celestial",
		"Divine",
		"Almighty",
		"Ultimate"
	};
	
	/// <summary>
	/// Read by every sword case, with a prefix added for the higher tiers; for example level 4
	/// selects "Soldier Blade".
	/// </summary>
	private static string[] BLADE_TYPE =
	{
		"",
		"Bronze Carver",
		"Shortsword",
		"Dueling Sword",
		"Soldier Blade",
		"Squire Blade",
		"Scimitar",
		"Longsword",
		"Barbarian Sword",
		"Knight Sword",
		"Steel Blade",
		"Warblade",
		"Quick Blade",
		"King's Sword",
		"Spine Ripper",
		"Dark Blade",
		"Diamond Edge",
		"Ancient Sword",
		"Celestial Sword",
		"Divine Sword",
		"Almighty Sword",
		"Ultimate Sword"
	};
	
	/// <summary>
	/// Read by every spear case in the same way BLADE_TYPE is read for swords.
	/// </summary>
	private static string[] SPEAR_TYPE =
	{
		"",
		"Wooden Spear",
		"Boar Spear",
		"Pilum",
		"Hunting Spear",
		"Military Fork",
		"Half Pike",
		"Ox Tongue Spear",
		"Pike",
		"Fauchard",
		"Glaive",
		"Poleaxe",
		"Trident",
		"Halberd",
		"Lance",
		"Ice Lance",
		"Dragon Lance",
		"Ancient Spear",
		"Celestial Lance",
		"Divine Spear",
		"Almighty Lance",
		"Ultimate Lance"
	};
		
	/// <summary>
	/// Read by every bow case; the basic tiers add "Curved" or "Fine" in place of the sword and
	/// spear prefixes.
	/// </summary>
	private static string[] BOW_TYPE =
	{
		"",
		"Chestnut Bow",
		"Pine Bow",
		"Lacewood Bow",
		"Heart Pine Bow",
		"Cherry Bow",
		"Teak Bow",
		"Oak Bow",
		"Angelique Bow",
		"Ash Bow",
		"Cypress Bow",
		"Maple Bow",
		"Spruce Bow",
		"Purpleheart Bow",
		"Rosewood Bow",
		"Bloodwood Bow",
		"Ebony Bow",
		"Ancient Bow",
		"Celestial Bow",
		"Divine Bow",
		"Almighty Bow",
		"Ultimate Bow"
	};
	
	/// <summary>
	/// Read by the staff cases. These cases compute their stats inline rather than through the
	/// shared weapon helpers.
	/// </summary>
	private static string[] STAFF_TYPE =
	{
		"",
		"Novice Rod",
		"Oak Staff",
		"Apprentice Rod",
		"Light Wand",
		"Ice Rod",
		"Journeyman Rod",
		"Priest Staff",
		"Mystic Staff",
		"Power Wand",
		"Fire Staff",
		"Serpent Staff",
		"Master Staff",
		"Rainbow Rod",
		"Lich Staff",
		"Angel Staff",
		"Archangel Rod",
		"Ancient Staff",
		"Celestial Staff",
		"Divine Rod",
		"Almighty Staff",
		"Ultimate Staff"
	};
	
	/// <summary>
	/// Returns null for TYPE_NONE. For any other code it returns a new Item whose fields the
	/// matching case fills. A code that matches no case comes back with only type and lvl set. The
	/// stat formulas all use the raw level, while the name tables use the capped level.
	/// </summary>
	public static Item GetItem(byte itemType, byte itemLvl)
	{
		if(itemType == Item.TYPE_NONE)
			return null;
		
		// A fresh Item is made on every call, so no state is shared between the items returned.
		Item item = new Item();
		item.type = itemType;
		// lvl must be stored before the switch, because the weapon helpers and GetWpnBuyPrice read
		// item.lvl rather than the itemLvl argument.
		item.lvl = itemLvl;
				
		// Most cases set the stats first, then the price, then the name. The price must follow the
		// stats because the pricing helpers read the stat fields off the item.
		switch(itemType)
		{
/////////////////////////////////////////////////////////////////////////
//WEAPONS
/////////////////////////////////////////////////////////////////////////
			//Bronze Carver(1)-Ultimate Sword(21)
			
			//Normal-Level Swords
			case Item.TYPE_WPN_SWORD:
				
				SetWpnNormal1Attributes(item);
				// Level 8 gives atk = 2 + 88 / 8 = 13, so the price is 13 * 7 + 8 * 8 = 155.
				item.price = GetWpnBuyPrice(item);
				
				// Level 8 reads BLADE_TYPE[8], "Barbarian Sword"; a level of 30 is capped to index
				// 21.
				item.name = BLADE_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;
				
			case Item.TYPE_WPN_SWORD_2:
				
				SetWpnNormal2Attributes(item);
				item.price = GetWpnBuyPrice(item);
				
				item.name = "Jagged " + BLADE_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;
				
			case Item.TYPE_WPN_SWORD_3:
				
				SetWpnNormal3Attributes(item);
				item.price = GetWpnBuyPrice(item);
				
				item.name = "Broad " + BLADE_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;				
				
			//Rare Swords: Major Damage and Status Change
			case Item.TYPE_WPN_SWORD_RARE:
				
				SetWpnRare1Attributes(item);
				item.price = GetWpnBuyPrice(item);			
				
				// Level 4 is even, so it yields BERSERKER and the name "Angry Soldier Blade";
				// level 5 yields MASSIVE_CRITICALS and "Brutal Squire Blade".
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.BERSERKER; //Berserk
					item.name = "Angry " + BLADE_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
					
				}
				else
				{
					item.classAbility = ClassAbility.MASSIVE_CRITICALS; //Crit+
					item.name = "Brutal " + BLADE_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				break;
				
			//Rare Swords: Major Damage or Ability
			case Item.TYPE_WPN_SWORD_RARE_2:
				
				SetWpnRare2Attributes(item);
				item.price = GetWpnBuyPrice(item);
				
				// Parity picks the ability, as in the first rare tier, but the stats here come
				// from SetWpnRare2Attributes, which gives pow instead of critChance.
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.POISONER; //Poison
					item.name = "Toxic " + BLADE_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				else
				{
					item.classAbility = ClassAbility.STEALTH_HUNTER; //Hit+
					item.name = "Seeking " + BLADE_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				break;
			
			//Rare Sword: Major Damage or Ability
			case Item.TYPE_WPN_SWORD_RARE_3:
				
				// TYPE_WPN_SWORD_RARE_3 uses the same stats as tier 2; only its abilities and names
				// differ.
				SetWpnRare2Attributes(item);
				item.price = GetWpnBuyPrice(item);
				
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.SILENCER; //Win Inflict HP
					item.name = "Dreaded " + BLADE_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				else
				{
					item.classAbility = ClassAbility.UNDEAD_HUNTER; //Undead
					item.name = "Undead " + BLADE_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				break;
			//Legendary Weapon
			case Item.TYPE_WPN_SWORD_LEGENDARY:
				
				SetWpnEpicAttributes(item);
				item.classAbility = ClassAbility.BERSERKER;
				// Multiplying before dividing keeps the half under integer division: a base of 155
				// becomes 465 / 2 = 232.
				item.price = GetWpnBuyPrice(item) * 3 / 2;
				

				item.name = "Legendary " + BLADE_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;
				
			//Normal-Level Spears
			case Item.TYPE_WPN_SPEAR:
				
				SetWpnNormal1Attributes(item);
				item.price = GetWpnBuyPrice(item);		
				item.name = SPEAR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];				
				break;
			case Item.TYPE_WPN_SPEAR_2:
				
				SetWpnNormal2Attributes(item);
				item.price = GetWpnBuyPrice(item);
								
				item.name = "Jagged " + SPEAR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;
			case Item.TYPE_WPN_SPEAR_3:
				
				SetWpnNormal3Attributes(item);
				item.price = GetWpnBuyPrice(item);
				item.name = "Broad " + SPEAR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;	
			//Rare Spears: Major Damage and Status Change
			case Item.TYPE_WPN_SPEAR_RARE:

				SetWpnRare1Attributes(item);
				item.price = GetWpnBuyPrice(item);
				
				// Even spear levels take BEAST_HUNTER and the "Beast" prefix; odd levels share the
				// sword's MASSIVE_CRITICALS and "Brutal".
				if(itemLvl % 2 == 0)
				{
					item.name = "Beast " + SPEAR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
					item.classAbility = ClassAbility.BEAST_HUNTER; //Beast
				}
				else
				{
					item.classAbility = ClassAbility.MASSIVE_CRITICALS; //Crit+
					item.name = "Brutal " + SPEAR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				break;
			//Rare Spears: Major Damage or Ability
			case Item.TYPE_WPN_SPEAR_RARE_2:

				SetWpnRare2Attributes(item);
				item.price = GetWpnBuyPrice(item);
				
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.SILENCER; //Win Inflict HP
					item.name = "Dreaded " + SPEAR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				else
				{
					item.classAbility = ClassAbility.UNDEAD_HUNTER; //Undead
					item.name = "Undead " + SPEAR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}		
				break;
			//Rare Spear: Major Damage or Ability
			case Item.TYPE_WPN_SPEAR_RARE_3:

				SetWpnRare2Attributes(item);
				item.price = GetWpnBuyPrice(item);
				
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.POISONER; //Poison
					item.name = "Toxic " + SPEAR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				else
				{
					item.classAbility = ClassAbility.MAN_HUNTER;
					item.name = "Deadly " + SPEAR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				break;
			//Legendary Weapon
			case Item.TYPE_WPN_SPEAR_LEGENDARY:
				
				SetWpnEpicAttributes(item);
				item.price = GetWpnBuyPrice(item) * 3 / 2;
				item.name = "Legendary " + SPEAR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;
				
			//Normal-Level Bows
			case Item.TYPE_WPN_BOW:
				
				SetWpnNormal1Attributes(item);
				item.price = GetWpnBuyPrice(item);
				item.name = BOW_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;
			case Item.TYPE_WPN_BOW_2:
				
				SetWpnNormal2Attributes(item);
				item.price = GetWpnBuyPrice(item);
				item.name = "Curved " + BOW_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;
			case Item.TYPE_WPN_BOW_3:
				
				SetWpnNormal3Attributes(item);
				item.price = GetWpnBuyPrice(item);
				item.name = "Fine " + BOW_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;				
			//Rare Bows: Major Damage and Status Change			
			case Item.TYPE_WPN_BOW_RARE:

				SetWpnRare1Attributes(item);
				item.price = GetWpnBuyPrice(item);
				
				// For bows the parity split puts UNDEAD_HUNTER on even levels and BEAST_HUNTER on
				// odd levels.
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.UNDEAD_HUNTER; //Undead
					item.name = "Undead " + BOW_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				else
				{
					item.classAbility = ClassAbility.BEAST_HUNTER; //beast
					item.name = "Beast " + BOW_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				break;
				
			//Rare Bows: Major Damage or Ability
			case Item.TYPE_WPN_BOW_RARE_2:

				SetWpnRare2Attributes(item);
				item.price = GetWpnBuyPrice(item);
				
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.MAN_HUNTER;
					item.name = "Deadly " + BOW_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				else
				{
					item.classAbility = ClassAbility.TEAM_SPIRIT; //team
					item.name = "Team " + BOW_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				break;
			//Rare Bow: Major Damage or Ability
			case Item.TYPE_WPN_BOW_RARE_3:

				SetWpnRare2Attributes(item);
				item.price = GetWpnBuyPrice(item);
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.SILENCER; //Win Inflict HP
					item.name = "Dreaded " + BOW_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				else
				{
					item.classAbility = ClassAbility.MASSIVE_CRITICALS; //crit+
					item.name = "Brutal " + BOW_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				break;
			//Legendary Weapon
			case Item.TYPE_WPN_BOW_LEGENDARY:
				
				SetWpnEpicAttributes(item);
				item.price = GetWpnBuyPrice(item) * 3 / 2;
				item.name = "Legendary " + BOW_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;
			
			//Normal-Level Staves
			case Item.TYPE_WPN_STAFF:
				
				// Level 5 gives pow = 2 + 15 / 2 = 9 and a price of 9 * 7 + 25 = 88.
				item.pow = 2 + item.lvl * 3 / 2;
				item.price = GetWpnBuyPrice(item);
				
				item.name = STAFF_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;
				
			case Item.TYPE_WPN_STAFF_2:
				
				// Level 8 gives pow = 2 + 88 / 8 = 13 and critChance = 1 + 4 = 5.
				item.pow = 2 + item.lvl * 11 / 8;
				item.critChance = 1 + item.lvl / 2;
				item.price = GetWpnBuyPrice(item);
								
				item.name = "Fiery " + STAFF_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;
				
			case Item.TYPE_WPN_STAFF_3:
				
				item.pow = 2 + item.lvl * 11 / 8;
				// 4 / 8 halves the level with truncation: level 5 gives atk = 2 + 20 / 8 = 4.
				item.atk = 2 + item.lvl * 4 / 8;
				item.price = GetWpnBuyPrice(item);
								
				item.name = "Sturdy " + STAFF_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;
							
			//Rare Staves: Major Damage and Status Change			
			case Item.TYPE_WPN_STAFF_RARE:
				
				// This rare staff has one ability and one name prefix for every level, with no
				// parity split.
				item.pow = 4 + item.lvl * 3 / 2;
				item.critChance = 1 + item.lvl;
				item.price = GetWpnBuyPrice(item);
				item.classAbility = ClassAbility.BEAST_HUNTER; //Beast
								
				item.name = "Revenge " + STAFF_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;
				
			//Rare Staves: Major Damage or Ability
			case Item.TYPE_WPN_STAFF_RARE_2:
				
				item.pow = 4 + item.lvl * 3 / 2;
				item.atk = 2 + item.lvl;
				item.price = GetWpnBuyPrice(item);
				
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.SILENCE_IMMUNITY; //Vocal
					item.name = "Vocal " + STAFF_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				else
				{
					item.classAbility = ClassAbility.UNDEAD_HUNTER; //Undead
					item.name = "Rune " + STAFF_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				break;
			
			//Rare Staff: Major Damage or Ability
			case Item.TYPE_WPN_STAFF_RARE_3:
				
				item.pow = 4 + item.lvl * 3 / 2;
				item.atk = 2 + item.lvl;
				item.price = GetWpnBuyPrice(item);
				
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.POISONER; //Poison
					item.name = "Toxic " + STAFF_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				else
				{
					item.classAbility = ClassAbility.MASSIVE_CRITICALS; //Crit+
					item.name = "Brutal " + STAFF_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				}
				break;
			//Legendary Weapon
			case Item.TYPE_WPN_STAFF_LEGENDARY:

				// Level 8 gives pow = 4 + 80 / 8 = 14 and atk = 5 + 24 / 8 = 8. The base price is
				// 22 * 7 + 64 = 218, which becomes 327 after the * 3 / 2.
				item.pow = 4 + item.lvl * 10 / 8;
				item.atk = 5 + item.lvl * 3 / 8;
				item.price = GetWpnBuyPrice(item) * 3 / 2;
				
				item.name = "Legendary " + STAFF_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)];
				break;
			
			
/////////////////////////////////////////////////////////////////////////
//ARMOR
/////////////////////////////////////////////////////////////////////////
			//Cloth Armor
			case Item.TYPE_ARMOR_ROBE:
				
				// Level 7 gives defMag = 2 + 70 / 7 = 12. The cloth price then reads (12 + 7) * 8
				// = 152 when the other two defences are zero.
				item.defMag = 2 + (itemLvl * 10 / ITEM_ARMOR_DIVISOR);
				item.price = GetArmorClothBuyPrice(item);
				item.name = CLOTH_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Robe";
				break;
			case Item.TYPE_ARMOR_ROBE_2:
				
				// The factors 6 and 4 split the basic robe's 10 between two defences: level 7
				// gives defMag 1 + 6 = 7 and defPhy 1 + 4 = 5.
				item.defMag = 1 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.defPhy = 1 + (itemLvl * 4 / ITEM_ARMOR_DIVISOR);
				item.price = GetArmorClothBuyPrice(item);
				item.name = CLOTH_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Tunic";
				break;
			case Item.TYPE_ARMOR_ROBE_3:
				
				item.defMag = 1 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.defBow = 1 + (itemLvl * 4 / ITEM_ARMOR_DIVISOR);
				item.price = GetArmorClothBuyPrice(item);
				item.name = CLOTH_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Coat";
				break;
				
			//Rare Cloth Armor
			case Item.TYPE_ARMOR_ROBE_RARE:
				
				// Level 7 gives defMag 3 + 6 = 9 and defPhy 3 + 3 = 6.
				item.defMag = 3 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.defPhy = 3 + (itemLvl * 3 / ITEM_ARMOR_DIVISOR);
				item.classAbility = ClassAbility.SILENCE_IMMUNITY; //vocal
				item.price = GetArmorClothBuyPrice(item);
				item.name = "Superb " + CLOTH_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Tunic";
				break;
				
			case Item.TYPE_ARMOR_ROBE_RARE_2:

				item.defMag = 3 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.defBow = 3 + (itemLvl * 3 / ITEM_ARMOR_DIVISOR);
				item.price = GetArmorClothBuyPrice(item);
				
				// Even levels give GOLD_DIGGER and "Lucky"; odd levels give LOYALTY and "Elegant";
				// both are named as coats.
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.GOLD_DIGGER; //magen
					item.name = "Lucky " + CLOTH_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Coat";
				}
				else
				{
					item.classAbility = ClassAbility.LOYALTY; //Eful
					item.name = "Elegant " + CLOTH_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Coat";
				}
				break;
			
			//Legendary Armor
			case Item.TYPE_ARMOR_ROBE_LEGENDARY:

				// A factor of 7 over a divisor of 7 makes each defence exactly 3 + level, e.g. 10
				// at level 7.
				item.defMag = 3 + (itemLvl * 7 / ITEM_ARMOR_DIVISOR);
				item.defPhy = 3 + (itemLvl * 7 / ITEM_ARMOR_DIVISOR);
				item.classAbility = ClassAbility.PIERCE_DAMAGE_RESISTANCE; //Incense
				item.price = GetArmorClothBuyPrice(item);
				
				item.name = "Legendary " + CLOTH_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Robe";
				break;
			
			//Leather Armor
			case Item.TYPE_ARMOR_LEATHER:

				// Leather mirrors the cloth formulas with defBow as the main defence; level 7
				// gives defBow 12.
				item.defBow = 2 + (itemLvl * 10 / ITEM_ARMOR_DIVISOR);
				item.price = GetArmorLeatherBuyPrice(item);
				item.name = LEATHER_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Leather";
				break;
				
			case Item.TYPE_ARMOR_LEATHER_2:

				item.defBow = 1 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.defMag = 1 + (itemLvl * 4 / ITEM_ARMOR_DIVISOR);
				item.price = GetArmorLeatherBuyPrice(item);
				item.name = LEATHER_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Suede";
				break;
					
			case Item.TYPE_ARMOR_LEATHER_3:

				item.defBow = 1 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.defPhy = 1 + (itemLvl * 4 / ITEM_ARMOR_DIVISOR);
				item.price = GetArmorLeatherBuyPrice(item);
				item.name = LEATHER_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Hide";
				break;
					
			//Rare Leather Armor
			case Item.TYPE_ARMOR_LEATHER_RARE:

				item.defBow = 3 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.defMag = 3 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.price = GetArmorLeatherBuyPrice(item);
				
				// Both branches are named as suede, and parity decides between LIFE_SAVER and
				// UNSTOPPABLE.
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.LIFE_SAVER; //Interveen
					item.name = "Rescue " + LEATHER_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Suede";
				}
				else
				{
					item.classAbility = ClassAbility.UNSTOPPABLE; //Unbreakable
					item.name = "Unstoppable " + LEATHER_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Suede";
				}
				break;
				
			case Item.TYPE_ARMOR_LEATHER_RARE_2:

				item.defBow = 3 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.defPhy = 3 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.price = GetArmorLeatherBuyPrice(item);
				
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.EVADE; //Evade+
					item.name = "Evasive " + LEATHER_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Leather";
				}
				else
				{
					item.classAbility = ClassAbility.SILENCE_IMMUNITY; //Vocal
					item.name = "Vocal " + LEATHER_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Leather";
				}
				break;
		
			//Legendary Leather Armor
			case Item.TYPE_ARMOR_LEATHER_LEGENDARY:

				item.defBow = 3 + (itemLvl * 7 / ITEM_ARMOR_DIVISOR);
				item.defMag = 3 + (itemLvl * 7 / ITEM_ARMOR_DIVISOR);
				item.classAbility = ClassAbility.IMMUNITY_CRITICAL;
				item.price = GetArmorLeatherBuyPrice(item);
				
				item.name = "Legendary " + LEATHER_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Leather";
				break;
			
			//Metals
			case Item.TYPE_ARMOR_PLATE:

				item.defPhy = 2 + (itemLvl * 10 / ITEM_ARMOR_DIVISOR);
				item.price = GetArmorMetalBuyPrice(item);
				item.name = METAL_ARMOR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Plate Mail";
				break;
			
			case Item.TYPE_ARMOR_PLATE_2:

				item.defPhy = 1 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.defBow = 1 + (itemLvl * 4 / ITEM_ARMOR_DIVISOR);
				item.price = GetArmorMetalBuyPrice(item);
				item.name = METAL_ARMOR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Chain Mail";
				break;
					
			case Item.TYPE_ARMOR_PLATE_3:
				item.defPhy = 1 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.defMag = 1 + (itemLvl * 4 / ITEM_ARMOR_DIVISOR);
				item.price = GetArmorMetalBuyPrice(item);
				item.name = METAL_ARMOR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Magic Mail";
				break;
			
			//Rare Metals
			case Item.TYPE_ARMOR_PLATE_RARE:

				item.defPhy = 3 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.defBow = 3 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.classAbility = ClassAbility.LOYALTY;
				item.price = GetArmorMetalBuyPrice(item);
				
				item.name = "Loyal " + METAL_ARMOR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Plate Mail";
				break;
				
			case Item.TYPE_ARMOR_PLATE_RARE_2:
				// Here the ability and name are set before the stats. The price still comes after
				// both defences, so GetArmorMetalBuyPrice sees them.
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.POISON_IMMUNITY; //Antipoison
					item.name = "Antidote " + METAL_ARMOR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Plate Mail";
				}
				else
				{
					item.classAbility = ClassAbility.PIERCE_DAMAGE_RESISTANCE;
					item.name = "Old " + METAL_ARMOR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Plate Mail";
				}
				item.defPhy = 3 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.defMag = 3 + (itemLvl * 6 / ITEM_ARMOR_DIVISOR);
				item.price = GetArmorMetalBuyPrice(item);

				break;
				
			//Legendary Metals
			case Item.TYPE_ARMOR_PLATE_LEGENDARY:
				// This case bypasses ITEM_ARMOR_DIVISOR. Level 10 gives defPhy and defBow of 13
				// each and hpRegen = 3 + 70 / 5 = 17. The price sums only defences and level, so
				// hpRegen adds nothing to it.
				item.defPhy = 3 + (itemLvl);
				item.defBow = 3 + (itemLvl);
				item.hpRegen = 3 + (itemLvl * 7 / 5);
				item.price = GetArmorMetalBuyPrice(item);
				
				item.name = "Legendary " + METAL_ARMOR_TYPE[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Plate Mail";
				break;
				
/////////////////////////////////////////////////////////////////////////
//ACCESSORIES
/////////////////////////////////////////////////////////////////////////
			//Amulets Class A
			case Item.TYPE_AMULET_HEALTH:
				
				// Level 5 gives hp 10 and a price of 2 + 10 * 10 + 25 = 127.
				item.hp = itemLvl * 2;
				item.price = GetAmuletBuyPrice(item.hp, itemLvl);
				item.name = GEM_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " HP Amulet";
				break;
			case Item.TYPE_AMULET_SKILLS:
				
				// Level 5 gives mp = 25 / 2 = 12 and mpRegen = 1 + 1 = 2. The price bonus is 12 *
				// 2 / 3 = 8, so the price is 2 + 80 + 25 = 107, and mpRegen is not priced.
				item.mp = itemLvl * 5 / 2;
				item.mpRegen = 1 + itemLvl / 3;
				item.price = GetAmuletBuyPrice(item.mp * 2 / 3, itemLvl);
				item.name = GEM_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " MP Amulet";
				break;
			case Item.TYPE_AMULET_DUAL_HOLY:
				
				// Level 8 gives hp 12, mpRegen 3 and a bonus of 18, for a price of 2 + 180 + 64 =
				// 246.
				item.hp = itemLvl * 12 / 8;
				item.mpRegen = 1 + itemLvl / 4;
				item.price = GetAmuletBuyPrice(item.hp * 3 / 2, itemLvl);
				item.name = GEM_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Dual Charm";
				break;
			
			//Amulets Class B
			case Item.TYPE_AMULET_RARE:
				//Lvl 2 - Lvl 30
				
				if(itemLvl % 2 == 0)
				{
					// Level 8 gives hp and mp of 11 each. The bonus is 11 + 22 = 33, so the price
					// is 2 + 330 + 64 = 396.
					item.hp = itemLvl * 11 / 8;
					item.mp = itemLvl * 11 / 8;
					item.price = GetAmuletBuyPrice(item.hp + item.mp * 2, itemLvl);
					item.classAbility = ClassAbility.WOUNDED_PRIDE;
					item.name = GEM_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Talisman";
				}
				else
				{
					// The odd branch uses a flat formula and puts the hp bonus in the name instead
					// of a gem: level 3 gives "Antidote Charm +6" at (6 + 3) * 16 = 144.
					item.hp = itemLvl * 2;
					item.hpRegen = itemLvl;
					item.price = (item.hp + item.hpRegen) * 16;
					item.classAbility = ClassAbility.POISON_IMMUNITY;
					item.name = "Antidote Charm +" + item.hp;
				}
				break;
			
			case Item.TYPE_AMULET_RARE_2:
				//Lvl 2-34
				
				if(itemLvl % 2 == 0)
				{
					// Level 6 gives 2 + 30 / 12 = 4 for each of the three defences, a price of 12
					// * 21 = 252, and the name "Shield Necklace +4".
					item.defPhy = 2 + (itemLvl * 5 / 12);
					item.defMag = 2 + (itemLvl * 5 / 12);
					item.defBow = 2 + (itemLvl * 5 / 12);
					item.price = (item.defPhy + item.defMag + item.defBow) * 21;
					item.name = "Shield Necklace +" + item.defPhy;
				}
				else
				{
					// Level 5 gives hp 10 and hpRegen 2, priced at 12 * 16 = 192.
					item.hp = itemLvl * 2;
					item.hpRegen = itemLvl / 2;
					item.price = (item.hp + item.hpRegen) * 16;
					item.classAbility = ClassAbility.SILENCE_IMMUNITY;
					item.name = "Amulet of Life +" + item.hp;
				}
				break;
			case Item.TYPE_AMULET_LEGENDARY:
				//Lvl 3 - 37
				
				if(itemLvl % 2 == 0)
				{
					// Level 6 gives hp 12 and mpRegen 4, priced at 16 * 16 = 256, and the name
					// "Night Charm +12".
					item.hp = itemLvl * 2;
					item.mpRegen = 2 + itemLvl / 3;					
					item.classAbility = ClassAbility.STEALTH_MASTER;
					item.price = (item.hp + item.mpRegen) * 16;
					item.name = "Night Charm +" + item.hp;
				}
				else
				{
					// Level 7 gives hp 14, mp 14 and mpRegen 4, priced at 32 * 16 = 512.
					item.hp = itemLvl * 2;
					item.mp = itemLvl * 2;
					item.mpRegen = 2 + itemLvl / 3;
					item.classAbility = ClassAbility.MASSIVE_CRITICALS;
					item.price = (item.hp + item.mpRegen + item.mp) * 16;
					item.name = "Caster's Dream +" + item.hp;
				}
				break;
				
/////////////////////////////////////////////////////////////////////////
//BOOTS
/////////////////////////////////////////////////////////////////////////
			case Item.TYPE_BOOT_ATK:
				// Level 4 gives atk = 1 + 8 / 3 = 3.
				item.atk = 1 + (itemLvl * 2 / 3);
				// The extra point lands on levels 1, 4, 7 and so on, so levels 1 to 4 give
				// critChance 1, 0, 1, 2. Level 4 then costs 20 + (3 + 2) * 13 + 16 = 101.
				item.critChance = ((itemLvl % 3 == 1) ? 1 : 0) + (itemLvl * 1 / 3);
				item.price = GetBootsBuyPrice(item.atk + item.critChance, itemLvl);
				
				item.name = LEATHER_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Fighter Boots";
				break;
				
			case Item.TYPE_BOOT_POW:
				item.pow = 1 + (itemLvl * 2 / 3);
				item.critChance = ((itemLvl % 3 == 1) ? 1 : 0) + (itemLvl * 1 / 3);
				item.price = GetBootsBuyPrice(item.pow + item.critChance, itemLvl);
				item.name = LEATHER_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Magic Boots";
				break;
			
			case Item.TYPE_BOOT_LUCK:
				// Rounding up on atk and down on pow makes atk + pow equal the level at every
				// level, so the price is 20 + 13 * level + level squared.
				item.atk = (itemLvl + 1) / 2;
				item.pow = itemLvl / 2;
				item.price = GetBootsBuyPrice(item.atk + item.pow, itemLvl);
				
				item.name = LEATHER_QUALITY[Mathf.Min(ITEM_MAX_LEVEL, itemLvl)] + " Dual Boots";
				break;
				
			//A-Level Boots
			case Item.TYPE_BOOT_RARE:
				
				// Both branches add 150 to the boots formula. On the even branch the price sums
				// atk and critChance, so hpRegen and the movRange bonus add nothing to the price.
				if(itemLvl % 2 == 0)
				{
					item.atk = 1 + (itemLvl * 2 / 3);
					item.hpRegen = 1 + (itemLvl * 5 / 6);
					item.movRange = 1;
					item.price = 150 + GetBootsBuyPrice(item.atk + item.critChance, itemLvl);
					item.name = "Swift Regen Boots +" + item.atk;
				}
				else
				{
					item.pow = 1 + (itemLvl * 2 / 3);
					item.critChance = ((itemLvl % 3 == 1) ? 1 : 0) + (itemLvl * 1 / 3);
					item.price = 150 + GetBootsBuyPrice(item.pow + item.critChance, itemLvl);
					item.classAbility = ClassAbility.UNSTOPPABLE;
					item.name = "Unstoppable Magic Boots +" + item.pow;
				}
				break;
			
			case Item.TYPE_BOOT_RARE_2:
				
				if(itemLvl % 2 == 0)
				{
					// The even branch adds 2 to pow and names the item after pow; the odd branch
					// adds 2 to atk and names it after atk.
					item.atk = (itemLvl + 1) / 2;
					item.pow = 2 + itemLvl / 2;
					item.price = 150 + GetBootsBuyPrice(item.atk + item.pow, itemLvl);
					item.name = "Rabbit Boots +" + item.pow;
					item.classAbility = ClassAbility.RABBIT_RUN;
				}
				else
				{
					item.atk = 2 + (itemLvl + 1) / 2;
					item.pow = itemLvl / 2;
					item.price = 150 + GetBootsBuyPrice(item.atk + item.pow, itemLvl);
					item.name = "Berserker Boots +" + item.atk;
					item.classAbility = ClassAbility.BERSERKER;
				}
				break;
			
			//S-Level Boots
			case Item.TYPE_BOOT_LEGENDARY:
				// Level 6 gives atk 6 and pow 5, priced at 250 + 20 + 11 * 13 + 36 = 449. Both
				// branches grant movRange 1 and differ only in ability and name.
				item.atk = 3 + (itemLvl + 1) / 2;
				item.pow = 2 + itemLvl / 2;
				item.price = 250 + GetBootsBuyPrice(item.atk + item.pow, itemLvl);
				
				if(itemLvl % 2 == 0)
				{
					item.classAbility = ClassAbility.LOYALTY;
					item.movRange = 1;
					item.name = "Royal Boots +" + item.atk;
				}
				else
				{
					item.classAbility = ClassAbility.FAST_RECOVERY;
					item.movRange = 1;
					item.name = "Recovery Boots +" + item.atk;
				}
				break;
		}
		
		return item;
	}
	
	/// <summary>
	/// The six helpers each write atk plus one of pow or critChance from item.lvl, so lvl must be
	/// set before they run. Here level 8 gives atk 13.
	/// </summary>
	private static void SetWpnNormal1Attributes(Item item)
	{
		item.atk = 2 + item.lvl * 11 / 8;
	}
	
	private static void SetWpnNormal2Attributes(Item item)
	{
		// Level 8 gives atk 10 and critChance 1 + 24 / 8 = 4.
		item.atk = item.lvl * 10 / 8;
		item.critChance = 1 + item.lvl * 3 / 8;
	}
	
	private static void SetWpnNormal3Attributes(Item item)
	{
		// Level 8 gives atk 10 and pow 2 + 3 = 5.
		item.atk = item.lvl * 10 / 8;
		item.pow = 2 + item.lvl * 3 / 8;
	}
	
	private static void SetWpnRare1Attributes(Item item)
	{
		// Level 8 gives atk 13 and critChance 4 + 3 = 7.
		item.atk = 3 + item.lvl * 10 / 8;
		item.critChance = 4 + item.lvl * 3 / 8;
	}
	
	private static void SetWpnRare2Attributes(Item item)
	{
		// Shared by every RARE_2 and RARE_3 sword, spear and bow; level 8 gives atk 13 and pow 7.
		item.atk = 3 + item.lvl * 10 / 8;
		item.pow = 4 + item.lvl * 3 / 8;
	}
	
	private static void SetWpnEpicAttributes(Item item)
	{
		// Level 8 gives atk 14 and pow 8. The legendary cases then scale the price built from
		// these stats by 3 / 2.
		item.atk = 4 + item.lvl * 10 / 8;
		item.pow = 5 + item.lvl * 3 / 8;
	}
	
/////////////////////////////////////////
//PRICING
/////////////////////////////////////////
	protected static int GetWpnBuyPrice(Item item)
	{
		// The price is 7 per stat point plus the level squared, so at level 21 the level term
		// alone adds 441.
		int lvl = item.lvl;
		int sumWpnStats = (item.atk + item.pow + item.critChance);
		
		return sumWpnStats * 7 + lvl * lvl;
	}
	
	protected static int GetArmorClothBuyPrice(Item item)
	{
		// The price is 8 per defence point plus 8 per level; level 7 with 12 total defence costs
		// 152.
		return (item.defPhy + item.defMag + item.defBow + item.lvl) * 8;
	}
	
	protected static int GetArmorLeatherBuyPrice(Item item)
	{
		// Uses the same formula and factor as cloth.
		return (item.defPhy + item.defMag + item.defBow + item.lvl) * 8;
	}
	
	protected static int GetArmorMetalBuyPrice(Item item)
	{
		// Metal uses a factor of 9, so a level-7 plate with defPhy 12 costs (12 + 7) * 9 = 171.
		return (item.defPhy + item.defMag + item.defBow + item.lvl) * 9;
	}
	
	protected static int GetAmuletBuyPrice(int baseBonus, int itemLvl)
	{
		// Callers pass an already weighted bonus; each point adds 10 on top of a base of 2 and the
		// level squared.
		return 2 + baseBonus * 10 + itemLvl * itemLvl;
	}
	
	protected static int GetBootsBuyPrice(int baseBonus, int itemLvl)
	{
		// Each bonus point adds 13 on top of a base of 20 and the level squared. The rare boots
		// add their own 150 or 250 outside this call.
		return 20 + baseBonus * 13 + itemLvl * itemLvl;
	}
	
/////////////////////////////////////////////////////////////////
// Catalog/Item Accessors
/////////////////////////////////////////////////////////////////
	public static byte GetItemSlotForCatalogId(byte itemCatalogId)
	{
		// Weapon, armour, amulet and boot catalogs map to their slots, and any unrecognised
		// catalog id falls back to the weapon slot.
		switch(itemCatalogId)
		{
		case Item.CATALOG_ID_SWORDS:
		case Item.CATALOG_ID_SPEARS:
		case Item.CATALOG_ID_BOWS:
		case Item.CATALOG_ID_STAFFS:
			return ItemInventory.SLOT_WEAPON;
		case Item.CATALOG_ID_ROBES:
		case Item.CATALOG_ID_LEATHERS:
		case Item.CATALOG_ID_PLATES:
			return ItemInventory.SLOT_ARMOR;
		case Item.CATALOG_ID_AMULETS:
			return ItemInventory.SLOT_AMULET;
		case Item.CATALOG_ID_BOOTS:
			return ItemInventory.SLOT_BOOTS;
		default:
			return ItemInventory.SLOT_WEAPON;
		}
	}
	
	/// <summary>
	/// IsAmulet and IsBoots both go through GetItemSlotForItemType, so a new type code must be
	/// listed there, or it falls to the 255 default.
	/// </summary>
	public static bool IsAmulet(int itemType)
	{
		return GetItemSlotForItemType(itemType) == ItemInventory.SLOT_AMULET;
	}
	
	public static bool IsBoots(int itemType)
	{
		return GetItemSlotForItemType(itemType) == ItemInventory.SLOT_BOOTS;
	}
	
	public static byte GetItemSlotForItemType(int itemType)
	{
		// Every type that GetItem handles appears here. The groups must stay in step with GetItem
		// and the frame and label switches when a code is added.
		switch(itemType)
		{
			case Item.TYPE_WPN_SWORD:
			case Item.TYPE_WPN_SWORD_2:
			case Item.TYPE_WPN_SWORD_3:
			case Item.TYPE_WPN_SPEAR:
			case Item.TYPE_WPN_SPEAR_2:
			case Item.TYPE_WPN_SPEAR_3:
			case Item.TYPE_WPN_BOW:
			case Item.TYPE_WPN_BOW_2:
			case Item.TYPE_WPN_BOW_3:
			case Item.TYPE_WPN_STAFF:
			case Item.TYPE_WPN_STAFF_2:
			case Item.TYPE_WPN_STAFF_3:

			case Item.TYPE_WPN_SWORD_RARE:
			case Item.TYPE_WPN_SWORD_RARE_2:
			case Item.TYPE_WPN_SPEAR_RARE:
			case Item.TYPE_WPN_SPEAR_RARE_2:
			case Item.TYPE_WPN_BOW_RARE:
			case Item.TYPE_WPN_BOW_RARE_2:
			case Item.TYPE_WPN_BOW_RARE_3:
			case Item.TYPE_WPN_STAFF_RARE:
			case Item.TYPE_WPN_STAFF_RARE_2:

			case Item.TYPE_WPN_SWORD_RARE_3:
			case Item.TYPE_WPN_SPEAR_RARE_3:
			case Item.TYPE_WPN_STAFF_RARE_3:
			
			case Item.TYPE_WPN_SWORD_LEGENDARY:
			case Item.TYPE_WPN_SPEAR_LEGENDARY:
			case Item.TYPE_WPN_BOW_LEGENDARY:
			case Item.TYPE_WPN_STAFF_LEGENDARY:
				return ItemInventory.SLOT_WEAPON;
				
			case Item.TYPE_ARMOR_ROBE:
			case Item.TYPE_ARMOR_ROBE_2:
			case Item.TYPE_ARMOR_ROBE_3:
			case Item.TYPE_ARMOR_LEATHER:
			case Item.TYPE_ARMOR_LEATHER_2:
			case Item.TYPE_ARMOR_LEATHER_3:
			case Item.TYPE_ARMOR_PLATE:
			case Item.TYPE_ARMOR_PLATE_2:
			case Item.TYPE_ARMOR_PLATE_3:
				
			case Item.TYPE_ARMOR_ROBE_RARE:
			case Item.TYPE_ARMOR_ROBE_RARE_2:
			case Item.TYPE_ARMOR_LEATHER_RARE:
			case Item.TYPE_ARMOR_LEATHER_RARE_2:
			case Item.TYPE_ARMOR_PLATE_RARE:
			case Item.TYPE_ARMOR_PLATE_RARE_2:
				
			case Item.TYPE_ARMOR_ROBE_LEGENDARY:
			case Item.TYPE_ARMOR_LEATHER_LEGENDARY:
			case Item.TYPE_ARMOR_PLATE_LEGENDARY:
				return ItemInventory.SLOT_ARMOR;
				
			case Item.TYPE_AMULET_HEALTH:
			case Item.TYPE_AMULET_SKILLS:
			case Item.TYPE_AMULET_DUAL_HOLY:
			case Item.TYPE_AMULET_RARE:
			case Item.TYPE_AMULET_RARE_2:
			case Item.TYPE_AMULET_LEGENDARY:
				return ItemInventory.SLOT_AMULET;
				
			case Item.TYPE_BOOT_ATK:
			case Item.TYPE_BOOT_POW:
			case Item.TYPE_BOOT_LUCK:
			case Item.TYPE_BOOT_RARE:
			case Item.TYPE_BOOT_RARE_2:
			case Item.TYPE_BOOT_LEGENDARY:
				return ItemInventory.SLOT_BOOTS;
				
			default:
				// Unlisted codes, including TYPE_NONE, get 255 instead of a slot from
				// ItemInventory.
				return 255;
		}
	}

	public static int GetFrameForCatalogId(int itemCatalogId)
	{
		// Returns only the base of each catalog's stride; GetFrameForItemType adds 1 to 6 to the
		// same base for the items in that catalog. Unknown ids get 63.
		switch(itemCatalogId)
		{
		case Item.CATALOG_ID_SWORDS:
			{
				return ItemManager.SWORD_STRIDE;
			}
		case Item.CATALOG_ID_SPEARS:
			{
				return ItemManager.SPEAR_STRIDE;
			}
		case Item.CATALOG_ID_BOWS:
			{
				return ItemManager.BOW_STRIDE;
			}
		case Item.CATALOG_ID_STAFFS:
			{
				return ItemManager.STAFF_STRIDE;
			}
		case Item.CATALOG_ID_ROBES:
			{
				return ItemManager.ROBE_STRIDE;
			}
		case Item.CATALOG_ID_LEATHERS:
			{
				return ItemManager.LEATHER_STRIDE;
			}
		case Item.CATALOG_ID_PLATES:
			{
				return ItemManager.METAL_STRIDE;
			}
		case Item.CATALOG_ID_AMULETS:
			{
				return ItemManager.AMULET_STRIDE;
			}
		case Item.CATALOG_ID_BOOTS:
			{
				return ItemManager.BOOT_STRIDE;
			}
		default:
			return 63;
		}
	}
	
	public static int GetFrameForItemType(int itemType)
	{
		// Each item's frame is its catalog stride plus a variant offset from 1 to 6; unlisted
		// codes return 0.
		switch(itemType)
		{
		case Item.TYPE_WPN_SWORD:
			return ItemManager.SWORD_STRIDE + 1;
		case Item.TYPE_WPN_SWORD_2:
			return ItemManager.SWORD_STRIDE + 2;
		case Item.TYPE_WPN_SWORD_3:
			return ItemManager.SWORD_STRIDE + 3;
		case Item.TYPE_WPN_SWORD_RARE:
			return ItemManager.SWORD_STRIDE + 4;
		// The second and third rare swords share offset 5 and so draw the same sprite; bows and
		// staves do the same.
		case Item.TYPE_WPN_SWORD_RARE_2:
		case Item.TYPE_WPN_SWORD_RARE_3:
			return ItemManager.SWORD_STRIDE + 5;
		case Item.TYPE_WPN_SWORD_LEGENDARY:
			return ItemManager.SWORD_STRIDE + 6;
		
		case Item.TYPE_WPN_SPEAR:
			return ItemManager.SPEAR_STRIDE + 1;
		case Item.TYPE_WPN_SPEAR_2:
			return ItemManager.SPEAR_STRIDE + 2;
		case Item.TYPE_WPN_SPEAR_3:
			return ItemManager.SPEAR_STRIDE + 3;
		// For spears the first two rare tiers share offset 4 and the third rare tier takes 5.
		case Item.TYPE_WPN_SPEAR_RARE:
		case Item.TYPE_WPN_SPEAR_RARE_2:
			return ItemManager.SPEAR_STRIDE + 4;
		case Item.TYPE_WPN_SPEAR_RARE_3:
			return ItemManager.SPEAR_STRIDE + 5;
		case Item.TYPE_WPN_SPEAR_LEGENDARY:
			return ItemManager.SPEAR_STRIDE + 6;

		
		case Item.TYPE_WPN_BOW:
			return ItemManager.BOW_STRIDE + 1;
		case Item.TYPE_WPN_BOW_2:
			return ItemManager.BOW_STRIDE + 2;
		case Item.TYPE_WPN_BOW_3:
			return ItemManager.BOW_STRIDE + 3;
		case Item.TYPE_WPN_BOW_RARE:
			return ItemManager.BOW_STRIDE + 4;
		case Item.TYPE_WPN_BOW_RARE_2:
		case Item.TYPE_WPN_BOW_RARE_3:
			return ItemManager.BOW_STRIDE + 5;
		case Item.TYPE_WPN_BOW_LEGENDARY:
			return ItemManager.BOW_STRIDE + 6;

		
		case Item.TYPE_WPN_STAFF:
			return ItemManager.STAFF_STRIDE + 1;
		case Item.TYPE_WPN_STAFF_2:
			return ItemManager.STAFF_STRIDE + 2;
		case Item.TYPE_WPN_STAFF_3:
			return ItemManager.STAFF_STRIDE + 3;
		case Item.TYPE_WPN_STAFF_RARE:
			return ItemManager.STAFF_STRIDE + 4;
		case Item.TYPE_WPN_STAFF_RARE_2:
		case Item.TYPE_WPN_STAFF_RARE_3:
			return ItemManager.STAFF_STRIDE + 5;
		case Item.TYPE_WPN_STAFF_LEGENDARY:
			return ItemManager.STAFF_STRIDE + 6;

		
		case Item.TYPE_ARMOR_ROBE:
			return ItemManager.ROBE_STRIDE + 1;
		case Item.TYPE_ARMOR_ROBE_2:
			return ItemManager.ROBE_STRIDE + 2;
		case Item.TYPE_ARMOR_ROBE_3:
			return ItemManager.ROBE_STRIDE + 3;
		case Item.TYPE_ARMOR_ROBE_RARE:
			return ItemManager.ROBE_STRIDE + 4;
		case Item.TYPE_ARMOR_ROBE_RARE_2:
			return ItemManager.ROBE_STRIDE + 5;
		case Item.TYPE_ARMOR_ROBE_LEGENDARY:
			return ItemManager.ROBE_STRIDE + 6;

		case Item.TYPE_ARMOR_LEATHER:
			return ItemManager.LEATHER_STRIDE + 1;
		case Item.TYPE_ARMOR_LEATHER_2:
			return ItemManager.LEATHER_STRIDE + 2;
		case Item.TYPE_ARMOR_LEATHER_3:
			return ItemManager.LEATHER_STRIDE + 3;
		case Item.TYPE_ARMOR_LEATHER_RARE:
			return ItemManager.LEATHER_STRIDE + 4;
		case Item.TYPE_ARMOR_LEATHER_RARE_2:
			return ItemManager.LEATHER_STRIDE + 5;
		case Item.TYPE_ARMOR_LEATHER_LEGENDARY:
			return ItemManager.LEATHER_STRIDE + 6;
		
	
		case Item.TYPE_ARMOR_PLATE:
			return ItemManager.METAL_STRIDE + 1;
		case Item.TYPE_ARMOR_PLATE_2:
			return ItemManager.METAL_STRIDE + 2;
		case Item.TYPE_ARMOR_PLATE_3:
			return ItemManager.METAL_STRIDE + 3;
		case Item.TYPE_ARMOR_PLATE_RARE:
			return ItemManager.METAL_STRIDE + 4;
		case Item.TYPE_ARMOR_PLATE_RARE_2:
			return ItemManager.METAL_STRIDE + 5;
		case Item.TYPE_ARMOR_PLATE_LEGENDARY:
			return ItemManager.METAL_STRIDE + 6;
		
		case Item.TYPE_AMULET_HEALTH:
			return ItemManager.AMULET_STRIDE + 1;
		case Item.TYPE_AMULET_SKILLS:
			return ItemManager.AMULET_STRIDE + 2;
		case Item.TYPE_AMULET_DUAL_HOLY:
			return ItemManager.AMULET_STRIDE + 3;
		case Item.TYPE_AMULET_RARE_2:
			return ItemManager.AMULET_STRIDE + 5;
		case Item.TYPE_AMULET_LEGENDARY:
			return ItemManager.AMULET_STRIDE + 6;
		case Item.TYPE_AMULET_RARE:
			return ItemManager.AMULET_STRIDE + 4;
		
		// Boots do not follow the order the types appear in GetItem: LUCK takes offset 1, ATK 2
		// and POW 3.
		case Item.TYPE_BOOT_ATK:
			return ItemManager.BOOT_STRIDE + 2;
		case Item.TYPE_BOOT_POW:
			return ItemManager.BOOT_STRIDE + 3;
		case Item.TYPE_BOOT_LUCK:
			return ItemManager.BOOT_STRIDE + 1;
		case Item.TYPE_BOOT_RARE:
			return ItemManager.BOOT_STRIDE + 4;
		case Item.TYPE_BOOT_RARE_2:
			return ItemManager.BOOT_STRIDE + 5;
		case Item.TYPE_BOOT_LEGENDARY:
			return ItemManager.BOOT_STRIDE + 6;
		
		default:
			return 0;
		}
	}

	/// <summary>
	/// Rare and legendary armour labels do not always match their default type; TYPE_ARMOR_ROBE_RARE is
	/// labelled "Robe" and TYPE_ARMOR_PLATE_RARE "Plate".
	/// </summary>
	public static string GetItemTypeLabel(int itemType)
	{
		// Weapons get one label per family whatever the tier, and armour gets a label per variant.
		// Any code not listed returns "UNKNOWN".
		switch(itemType)
		{
			case Item.TYPE_WPN_SWORD:
			case Item.TYPE_WPN_SWORD_2:
			case Item.TYPE_WPN_SWORD_3:			
			case Item.TYPE_WPN_SWORD_RARE:		
			case Item.TYPE_WPN_SWORD_RARE_2:
			case Item.TYPE_WPN_SWORD_RARE_3:
			case Item.TYPE_WPN_SWORD_LEGENDARY:
				return "Sword";
			
			case Item.TYPE_WPN_SPEAR:
			case Item.TYPE_WPN_SPEAR_2:
			case Item.TYPE_WPN_SPEAR_3:
			case Item.TYPE_WPN_SPEAR_RARE:
			case Item.TYPE_WPN_SPEAR_RARE_2:
			case Item.TYPE_WPN_SPEAR_RARE_3:
			case Item.TYPE_WPN_SPEAR_LEGENDARY:
				return "Spear";
				
			case Item.TYPE_WPN_BOW:
			case Item.TYPE_WPN_BOW_2:
			case Item.TYPE_WPN_BOW_3:
			case Item.TYPE_WPN_BOW_RARE:
			case Item.TYPE_WPN_BOW_RARE_2:
			case Item.TYPE_WPN_BOW_RARE_3:
			case Item.TYPE_WPN_BOW_LEGENDARY:
				return "Bow";
				
			case Item.TYPE_WPN_STAFF:
			case Item.TYPE_WPN_STAFF_2:
			case Item.TYPE_WPN_STAFF_3:
			case Item.TYPE_WPN_STAFF_RARE:
			case Item.TYPE_WPN_STAFF_RARE_2:
			case Item.TYPE_WPN_STAFF_RARE_3:
			case Item.TYPE_WPN_STAFF_LEGENDARY:
				return "Staff";
				
			case Item.TYPE_ARMOR_ROBE:
				return "Robe";
			case Item.TYPE_ARMOR_ROBE_2:
				return "Tunic";
			case Item.TYPE_ARMOR_ROBE_3:
				return "Coat";
			case Item.TYPE_ARMOR_ROBE_RARE:
				return "Robe";
			case Item.TYPE_ARMOR_ROBE_RARE_2:
				return "Coat";
			case Item.TYPE_ARMOR_ROBE_LEGENDARY:
				return "Robe";
				
			case Item.TYPE_ARMOR_LEATHER:
				return "Leather";
			case Item.TYPE_ARMOR_LEATHER_2:
				return "Suede";
			case Item.TYPE_ARMOR_LEATHER_3:
				return "Hide";
			case Item.TYPE_ARMOR_LEATHER_RARE:
				return "Leather";
			case Item.TYPE_ARMOR_LEATHER_RARE_2:
				return "Hide";
			case Item.TYPE_ARMOR_LEATHER_LEGENDARY:
				return "Leather";
				
			case Item.TYPE_ARMOR_PLATE:
				return "Plate";
			case Item.TYPE_ARMOR_PLATE_2:
				return "Chain";
			case Item.TYPE_ARMOR_PLATE_3:
				return "Mithril";
			case Item.TYPE_ARMOR_PLATE_RARE:
				return "Plate";
			case Item.TYPE_ARMOR_PLATE_RARE_2:
				return "Mithril";
			case Item.TYPE_ARMOR_PLATE_LEGENDARY:
				return "Plate";
				
			case Item.TYPE_AMULET_HEALTH:
			case Item.TYPE_AMULET_SKILLS:
			case Item.TYPE_AMULET_DUAL_HOLY:
			case Item.TYPE_AMULET_RARE_2:
			case Item.TYPE_AMULET_LEGENDARY:
			case Item.TYPE_AMULET_RARE:
				return "Amulet";
			
			case Item.TYPE_BOOT_ATK:
			case Item.TYPE_BOOT_POW:
			case Item.TYPE_BOOT_LUCK:
			case Item.TYPE_BOOT_RARE:
			case Item.TYPE_BOOT_RARE_2:
			case Item.TYPE_BOOT_LEGENDARY:
				return "Boots";
				
			default:
				return "UNKNOWN";
		}
	}

	/// <summary>
	/// Labels armour by material group only, with one label for all six variants in each group.
	/// Weapon, amulet, boot and unknown codes all return "No Armor".
	/// </summary>
	public static string GetArmorCategoryLabel(int itemType)
	{
		switch(itemType)
		{
			case Item.TYPE_ARMOR_ROBE:
			case Item.TYPE_ARMOR_ROBE_2:
			case Item.TYPE_ARMOR_ROBE_3:
			case Item.TYPE_ARMOR_ROBE_RARE:
			case Item.TYPE_ARMOR_ROBE_RARE_2:
			case Item.TYPE_ARMOR_ROBE_LEGENDARY:
				return "Robe";
			
			case Item.TYPE_ARMOR_LEATHER:
			case Item.TYPE_ARMOR_LEATHER_2:
			case Item.TYPE_ARMOR_LEATHER_3:
			case Item.TYPE_ARMOR_LEATHER_RARE:
			case Item.TYPE_ARMOR_LEATHER_RARE_2:
			case Item.TYPE_ARMOR_LEATHER_LEGENDARY:
				return "Leather";
				
			case Item.TYPE_ARMOR_PLATE:
			case Item.TYPE_ARMOR_PLATE_2:
			case Item.TYPE_ARMOR_PLATE_3:
			case Item.TYPE_ARMOR_PLATE_RARE:
			case Item.TYPE_ARMOR_PLATE_RARE_2:
			case Item.TYPE_ARMOR_PLATE_LEGENDARY:
				return "Plate";

			default:
				return "No Armor";
		}
	}
}
