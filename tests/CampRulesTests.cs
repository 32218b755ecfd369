using System.Reflection;
using Xunit;

/// <summary>
/// The camp rules in-process: item prices and the 20% sell rule, who may equip what and in which
/// slot, and focus (skill) points.
/// </summary>
[Collection("InProcess")]
public class CampRulesTests
{
	/// <summary>A registry with items, the campaign list and the Tut campaign current, as units need.</summary>
	static SystemRegistry NewRegistry()
	{
		SystemRegistry reg = new SystemRegistry();
		// Only the registry is given to the first constructor; its other parameters stay null or
		// default.
		ConstructorInfo ctor = typeof(GameService).GetConstructors()[0];
		object[] args = new object[ctor.GetParameters().Length];
		args[0] = reg;
		reg.game = (GameService)ctor.Invoke(args);
		reg.items = new ManagerItems(reg);
		reg.buffList = new BuffList(reg);
		reg.charList = new CharList(reg);
		reg.allyPool = new CharPool(reg, 0);
		reg.cmps = new Campaigns(reg);
		reg.sm = new ManagerScenario(reg);
		// The private campaign id is set so that units built later find the Tut campaign current.
		typeof(ManagerScenario).GetField("campaignId", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(reg.sm, CampaignRecord.TUTORIAL_ID);
		return reg;
	}

	/// <summary>A level 2 unit of the class without gear, its starting points spent as the game spends them.</summary>
	static Char NewUnit(SystemRegistry reg, byte classId)
	{
		return CharFactory.Create(reg, false, classId, 2, "Unit" + classId, string.Empty, 0, 0, Faction.ALLY, false, 0, false, false, 0);
	}

	const byte WARRIOR = 35, MAGE = 55;

	// ---- prices and selling ----

	[Theory]
	[InlineData(Item.TYPE_WPN_SWORD, 1, 22)]		// weapons: (atk + pow + crit) * 7 + lvl * lvl: Atk+3
	[InlineData(Item.TYPE_WPN_SWORD_2, 1, 15)]		// Atk+1, Crit+1%
	[InlineData(Item.TYPE_WPN_SWORD, 3, 51)]		// Atk+6
	[InlineData(Item.TYPE_WPN_SWORD_2, 3, 44)]		// Atk+3, Crit+2%
	[InlineData(Item.TYPE_BOOT_ATK, 4, 101)]		// boots: 20 + (atk 3 + crit 2) * 13 + lvl * lvl
	public void AnItemsPriceFollowsItsStatsAndLevel(byte type, byte lvl, int price)
	{
		Assert.Equal(price, ItemSpec.GetItem(type, lvl).price);
	}

	[Fact]
	public void SellAllPaysAFifthOfEachUnusedStandardItemAndKeepsTheRest()
	{
		// A bare registry is enough for the inventory alone.
		ManagerItems items = new ManagerItems(new SystemRegistry());
		items.AddItemToInventory(Item.TYPE_WPN_SWORD, 1, 0);			// 22 -> 4
		items.AddItemToInventory(Item.TYPE_WPN_SWORD_2, 1, 0);			// 15 -> 3
		items.AddItemToInventory(Item.TYPE_WPN_SWORD_RARE, 2, 0);		// rare: sold one by one only
		FlexList list = items.GetAllInventoryItems(0, 0);
		Item equipped = ItemSpec.GetItem(Item.TYPE_BOOT_ATK, 4);		// worn: never sold
		equipped.flagEquipped = true;
		list.Add(equipped);

		// 22 / 5 rounds down to 4 and 15 / 5 is 3, so 4 + 3 = 7. The rare item and the worn boots
		// add nothing.
		Assert.Equal(7, items.GetTotalPriceForAllStandardItems(list));
		Assert.Equal(7, items.SellAllStandardItems(list));
		// Only the rare sword is left unused.
		Assert.Equal(1, items.GetNoOfUnequipedItems());
		Assert.Equal(1, items.GetNoOfUnequipedItems(Item.TYPE_WPN_SWORD_RARE));
	}

	// ---- who equips what ----

	[Theory]
	[InlineData(WARRIOR, Item.TYPE_WPN_SWORD, true)]
	[InlineData(WARRIOR, Item.TYPE_ARMOR_PLATE, true)]
	[InlineData(WARRIOR, Item.TYPE_WPN_STAFF, false)]
	[InlineData(WARRIOR, Item.TYPE_ARMOR_ROBE, false)]
	[InlineData(MAGE, Item.TYPE_WPN_STAFF, true)]
	[InlineData(MAGE, Item.TYPE_ARMOR_ROBE, true)]
	[InlineData(MAGE, Item.TYPE_WPN_SWORD, false)]
	[InlineData(MAGE, Item.TYPE_BOOT_ATK, true)]		// boots and amulets fit every class
	[InlineData(WARRIOR, Item.TYPE_AMULET_HEALTH, true)]
	public void AClassEquipsOnlyItsWeaponAndArmourKinds(byte classId, byte type, bool canEquip)
	{
		SystemRegistry reg = NewRegistry();
		Assert.Equal(canEquip, reg.items.CanEquip(NewUnit(reg, classId), ItemSpec.GetItem(type, 1)));
	}

	[Theory]
	[InlineData(Item.TYPE_WPN_SWORD, ItemInventory.SLOT_WEAPON)]
	[InlineData(Item.TYPE_ARMOR_PLATE_3, ItemInventory.SLOT_ARMOR)]
	[InlineData(Item.TYPE_AMULET_HEALTH, ItemInventory.SLOT_AMULET)]
	[InlineData(Item.TYPE_BOOT_LEGENDARY, ItemInventory.SLOT_BOOTS)]
	public void EquippingFillsTheItemsSlotAndAddsItsValuesUnequippingTakesThemOff(byte type, int slot)
	{
		SystemRegistry reg = NewRegistry();
		Char unit = NewUnit(reg, WARRIOR);
		Item item = ItemSpec.GetItem(type, 4);
		// The values are taken before equipping so both steps can be compared with them.
		int atk = unit.GetAtk(), hpMax = unit.GetHPMax(), defPhy = unit.GetDefPhy();

		reg.items.EquipItem(unit, type, 4);
		Assert.Equal(type, unit.equipment[slot].type);
		Assert.Equal(atk + item.atk, unit.GetAtk());
		Assert.Equal(hpMax + item.hp, unit.GetHPMax());
		Assert.Equal(defPhy + item.defPhy, unit.GetDefPhy());

		reg.items.UnequipItem(unit, type, 4);
		// A slot type of 0 means the slot is empty.
		Assert.Equal(0, unit.equipment[slot].type);
		Assert.Equal(atk, unit.GetAtk());
		Assert.Equal(hpMax, unit.GetHPMax());
		Assert.Equal(defPhy, unit.GetDefPhy());
	}

	[Fact]
	public void OptimizeWearsTheBestInventoryItemAndPutsTheOldOneBack()
	{
		SystemRegistry reg = NewRegistry();
		Char unit = NewUnit(reg, WARRIOR);
		reg.items.EquipItem(unit, Item.TYPE_WPN_SWORD, 1);
		reg.items.AddItemToInventory(Item.TYPE_WPN_SWORD, 5, 0);
		reg.items.AddItemToInventory(Item.TYPE_WPN_STAFF, 9, 0);		// better, but not for a warrior

		reg.items.OptimizeBestStats(unit);

		Assert.Equal(5, unit.equipment[ItemInventory.SLOT_WEAPON].lvl);
		// The old level 1 sword is back in the inventory.
		Assert.Equal(1, reg.items.GetNoOfUnequipedItems(Item.TYPE_WPN_SWORD));
		// The staff stays unworn.
		Assert.Equal(1, reg.items.GetNoOfUnequipedItems(Item.TYPE_WPN_STAFF));
	}

	// ---- focus points ----

	[Theory]
	[InlineData(0, 1, 2)]
	[InlineData(1, 2, 1)]
	[InlineData(4, 7, 5)]
	[InlineData(3, 3, 0)]
	public void ALevelUpGivesTwoFocusPointsOnOddLevelsAndOneOnEven(int oldLvl, int newLvl, int points)
	{
		// From 4 to 7: level 5 gives 2, level 6 gives 1, level 7 gives 2, so 5. No level gained
		// gives 0.
		Assert.Equal(points, Focus.GetPointsForLevelUp(oldLvl, newLvl));
	}

	[Fact]
	public void RaisingAFocusLevelCostsTheNewLevelAndLoweringItRefunds()
	{
		SystemRegistry reg = NewRegistry();
		Char unit = NewUnit(reg, WARRIOR);
		unit.focus.ResetAll(unit);
		int points = unit.focus.GetPoints(), atk = unit.GetAtk();
		Assert.Equal(3, points);

		Assert.True(unit.focus.IncLevel(unit, Attributes.ATK));			// level 1 costs 1
		Assert.True(unit.focus.IncLevel(unit, Attributes.ATK));			// level 2 costs 2
		Assert.Equal(0, unit.focus.GetPoints());
		// Focus level 1 adds 3 Atk and level 2 adds 5 more, so 8. The two levels cost 1 + 2 = 3,
		// all the points.
		Assert.Equal(atk + 8, unit.GetAtk());
		Assert.False(unit.focus.IncLevel(unit, Attributes.POW));		// nothing left
		Assert.Equal(0, unit.focus.GetLevel(Attributes.POW));

		Assert.True(unit.focus.DecLevel(unit, Attributes.ATK));
		// Lowering level 2 refunds its cost of 2.
		Assert.Equal(2, unit.focus.GetPoints());
		Assert.Equal(atk + 3, unit.GetAtk());

		unit.focus.ResetAll(unit);
		Assert.Equal(points, unit.focus.GetPoints());
		Assert.Equal(atk, unit.GetAtk());
		Assert.False(unit.focus.DecLevel(unit, Attributes.ATK));		// not below 0
	}

	[Fact]
	public void AFocusLevelStopsAtThreeAndOnlyTheThirdMovLevelMoves()
	{
		SystemRegistry reg = NewRegistry();
		Char unit = NewUnit(reg, WARRIOR);
		unit.focus.ResetAll(unit);
		// 3 starting points plus 20 makes 23.
		unit.focus.IncPoints(20);
		int mov = unit.GetMovRange();

		Assert.True(unit.focus.IncLevel(unit, Attributes.MOV_RG));
		Assert.True(unit.focus.IncLevel(unit, Attributes.MOV_RG));
		// Levels 1 and 2 of MOV_RG do not change the range.
		Assert.Equal(mov, unit.GetMovRange());
		Assert.True(unit.focus.IncLevel(unit, Attributes.MOV_RG));
		Assert.Equal(mov + 1, unit.GetMovRange());
		Assert.False(unit.focus.IncLevel(unit, Attributes.MOV_RG));
		// Levels 1 + 2 + 3 cost 6, and the refused fourth costs nothing.
		Assert.Equal(23 - 6, unit.focus.GetPoints());
	}

	[Fact]
	public void DistributeSpendsEveryFocusPoint()
	{
		SystemRegistry reg = NewRegistry();
		Char unit = NewUnit(reg, MAGE);
		unit.focus.ResetAll(unit);
		Assert.True(unit.focus.GetPoints() > 0);

		unit.focus.DistributeFocusPoints(unit);

		Assert.Equal(0, unit.focus.GetPoints());
		// The unit reports its points as used once none remain.
		Assert.True(unit.focus.AreFocusPointsUsed(unit));
	}
}
