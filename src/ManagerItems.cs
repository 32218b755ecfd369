/*
 * Keeps a party's pool of unequipped items and the rules for moving items between that pool and a
 * character's equipment slots. The pool is stored as compact MiniItem records (type, level, class
 * ability). Full Item objects with stats are rebuilt from type and level through ItemSpec whenever
 * a query, sort, price or description needs them. Equipping and unequipping add or subtract every
 * item stat on the character. The optimizer methods put the current item back into the pool, ask a
 * best-item search for a replacement, then take that replacement out of the pool and equip it.
 * Random pickers choose drop and equipment types, vendor methods list buyable standard items, and
 * save/load write the pool as a count followed by three bytes per record.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

public class ManagerItems
{
    /// <summary>
    /// Registry used to reach the items manager, which the optimizer and lookup methods call, and
    /// the class templates, which are read when a piercing weapon is removed.
    /// </summary>
    SystemRegistry mReg;
	
    /// <summary>
    /// Unequipped items as MiniItem records; any stats, price or description are rebuilt from type
    /// and level via GetItem. Duplicates are allowed, and each record counts as one item.
    /// </summary>
    FlexList inventory;

    const int PROBABILITY_RARE_ITEM = 1;
    
    /// <summary>
    /// Starts with an empty pool; LoadInventoryItems or AddItemToInventory fill it.
    /// </summary>
    public ManagerItems(SystemRegistry reg)
    {
        mReg = reg;
        inventory = new FlexList();
    }
    
    //
    // Factory method.
    //
    public Item GetItem(byte itemType, byte itemLvl)
    {
        // Every Item built in this class comes through here. Only type and level are passed, so
        // the result carries ItemSpec's definition for that pair.
        return ItemSpec.GetItem(itemType, itemLvl);
    }
    
    //
    // This is used by the AI.
    // It generates an item that is not used by
    // the char, but it can potentially be dropped when
    // the char is killed.
    public Item GetRandomItem(Char chrKilled, int lowLvl, int highLvl)
    {
        // Picks a tier first, then a type within that tier's id range, then a level. The tier
        // checks run in order: the one-value roll for non-elite chars, the elite roll, then the
        // rare roll. Each check uses a fresh roll, and standard types are the fallback.
        int type = 0;
        
        // These defaults hold for a null or non-elite char: 2 percent rare odds and 0 elite odds.
        int rareItemProbability = 2; // % chance of a rare item drop
        int eliteItemProbability = 0; // % chance of an elite item drop
        
        // Elite chars have better drop chances.
        if (chrKilled != null && chrKilled.GetEliteLvl() > 0)
        {
            // Elite odds scale with the elite level modulo 100. Elite level 2 gives rare 2 * 9 =
            // 18 and elite 2; elite level 105 wraps to 5, giving 45 and 5.
            rareItemProbability = (chrKilled.GetEliteLvl() % 100) * 9;
            eliteItemProbability = (chrKilled.GetEliteLvl() % 100) ;
        }
        
        // Small chance for a normal char to drop an elite item.
        if (chrKilled != null && chrKilled.GetEliteLvl() == 0 && Randomizer.getInt(1, 1000) == 748)
        {
            // Reached only by a non-elite char whose roll lands on the single value 748. The
            // result comes from the legendary id range even though that char's elite odds are 0.
            type = Randomizer.getInt(Item.LEGENDARY_ITEMS_MIN_ID, Item.LEGENDARY_ITEMS_MAX_ID);
        }
        else if (Randomizer.getInt(1, 100) <= eliteItemProbability)
        {
            // The elite roll is checked before the rare roll, so an elite char's rare odds apply
            // only after its elite roll misses.
            type = Randomizer.getInt(Item.LEGENDARY_ITEMS_MIN_ID, Item.LEGENDARY_ITEMS_MAX_ID);
        }
        else if (Randomizer.getInt(1, 100) <= rareItemProbability)
        {
            type = Randomizer.getInt(Item.RARE_ITEMS_MIN_ID, Item.RARE_ITEMS_MAX_ID);
        }
        else
        {
            type = Randomizer.getInt(1, Item.STANDARD_ITEMS_MAX_ID);
        }
        
        // The level is clamped to 1..21 before the byte cast, so a negative lowLvl or a highLvl
        // above 21 cannot wrap; a roll of 25 becomes 21.
        int lvl = Randomizer.getInt(lowLvl, highLvl);
        if (lvl < 1)
            lvl = 1;
        if (lvl > 21)
            lvl = 21;
        
        return GetItem((byte)type, (byte)lvl);
    }
    
    /// <summary>
    /// Starts from the given standard type and may swap it for entry 3 to 5 of the char's weapon
    /// catalog. For non-allies only, it may then upgrade to entry 1 or 2. Upgrade odds are 1 +
    /// level/2 + difficulty percent with integer division: level 7 at difficulty 2 gives 1 + 3 + 2
    /// = 6.
    /// </summary>
    public byte GetRandomWpnType(Char chr, byte standardItemType)
    {
        byte catalogId = chr.GetWpnCatalogId();
    
        byte type = standardItemType;
        // The roll must land exactly on 2. Indexing up to 5 requires the catalog to have at least
        // six entries.
        if (Randomizer.getInt(1, 3) == 2)
            type = Item.CATALOG[catalogId][Randomizer.getInt(3, 5)];
        
        // Chance of being upgraded, higher with level and difficulty.
        if (!chr.IsAlly() &&
            Randomizer.getInt(1, 100) <= 1 + (chr.GetLvl() / 2) + GameOptions.difficulty)
        {
            // The upgrade replaces whatever the previous step chose, whether that was the standard
            // type or the swapped one.
            type = Item.CATALOG[catalogId][Randomizer.getInt(1, 2)];
        }
     
        return type;
    }

    /// <summary>
    /// The same two-stage pick as GetRandomWpnType, applied to the char's armor catalog.
    /// </summary>
    public byte GetRandomArmorType(Char chr, byte standardItemType)
    {
        byte catalogId = chr.GetArmorCatalogId();
    
        byte type = standardItemType;
        if (Randomizer.getInt(1, 3) == 2)
            type = Item.CATALOG[catalogId][Randomizer.getInt(3, 5)];
        
        // Chance of being upgraded, higher with level and difficulty.
        if (!chr.IsAlly() &&
            Randomizer.getInt(1, 100) <= 1 + (chr.GetLvl() / 2) + GameOptions.difficulty)
        {
            type = Item.CATALOG[catalogId][Randomizer.getInt(1, 2)];
        }
     
        return type;
    }
    
    /// <summary>
    /// Unlike the weapon and armor pickers, there is no standard default. The base type always
    /// comes from entry 3 to 5 of the amulet catalog, and non-allies may then be upgraded to entry
    /// 1 or 2.
    /// </summary>
    public byte GetRandomAmuletType(Char chr)
    {
        byte catalogId = Item.CATALOG_ID_AMULETS;
    
        byte type = Item.CATALOG[catalogId][Randomizer.getInt(3, 5)];
        
        // Chance of being upgraded, higher with level and difficulty.
        if (!chr.IsAlly() &&
            Randomizer.getInt(1, 100) <= 1 + (chr.GetLvl() / 2) + GameOptions.difficulty)
        {
            type = Item.CATALOG[catalogId][Randomizer.getInt(1, 2)];
        }
     
        return type;
    }
    
    /// <summary>
    /// Defaults to luck boots, usually swaps them for boots matching the higher of pow and atk,
    /// then applies the same non-ally upgrade roll as the other pickers.
    /// </summary>
    public byte GetRandomBootsType(Char chr)
    {
        byte catalogId = Item.CATALOG_ID_BOOTS;
    
        byte type = Item.TYPE_BOOT_LUCK;
        
        // Usually pick boots matching the char's stronger stat.
		if (Randomizer.getInt(0, 100) <= 72)
        {
            // A tie between pow and atk gives atk boots.
            if (chr.GetPow() > chr.GetAtk())
                type = Item.TYPE_BOOT_POW;
            else
                type = Item.TYPE_BOOT_ATK;
        }
        
        // Chance of being upgraded, higher with level and difficulty.
        if (!chr.IsAlly() &&
            Randomizer.getInt(1, 100) <= 1 + (chr.GetLvl() / 2) + GameOptions.difficulty)
        {
            type = Item.CATALOG[catalogId][Randomizer.getInt(1, 2)];
        }
     
        return type;
    }

    /// <summary>
    /// Reads the layout SaveInventoryItems writes: an Int32 count, then type, level and class
    /// ability bytes for each record. The pool is cleared first, so a read that throws midway
    /// leaves only the records read before the failure; the exception is swallowed.
    /// </summary>
    public void LoadInventoryItems(BinaryReader br)
    {
        try
        {
            inventory.Clear();
            // A negative count makes the loop run zero times, leaving an empty pool.
            int noOfItems = br.ReadInt32();
        
            for (int i=0; i<noOfItems ; i++)
            {
                MiniItem item = new MiniItem();
                item.type = br.ReadByte();
                item.lvl = br.ReadByte();
                item.classAbility = br.ReadByte();
                inventory.Add(item);
            }
        }
        catch { }
    }
    /// <summary>
    /// Writes the count and then three bytes per record, in the same field order LoadInventoryItems
    /// reads them; the two must change together. An exception is swallowed and leaves whatever was
    /// already written.
    /// </summary>
    public void SaveInventoryItems(BinaryWriter bw)
    {
        try
        {
            bw.Write(inventory.Count);
            foreach (MiniItem item in inventory)
            {
                bw.Write(item.type);
                bw.Write(item.lvl);
                bw.Write(item.classAbility);
            }
        }
        catch { }
    }
    
    /// <summary>
    /// TYPE_NONE is ignored, so an empty equipment slot can be passed without creating a record.
    /// There is no duplicate check: adding the same type and level twice gives two records.
    /// </summary>
    public void AddItemToInventory(byte itemType, byte itemLvl, byte classAbility)
    {
        if (itemType == Item.TYPE_NONE)
            return;
            
        MiniItem mini = new MiniItem();
        mini.type = itemType;
        mini.lvl = itemLvl;
        mini.classAbility = classAbility;
       
        inventory.Add(mini);
    }
    /// <summary>
    /// Removes only the first record matching type and level. Class ability is not compared, so
    /// when two records differ only by ability, the earlier one is removed.
    /// </summary>
    public void RemoveItemFromInventory(byte itemType, byte itemLvl)
    {
        if (itemType == Item.TYPE_NONE)
            return;
    
        int size = inventory.Count;
        for (int i=0; i<size ; i++)
        {
            MiniItem mini = (MiniItem) inventory[i];
    
            if (mini.type == itemType && mini.lvl == itemLvl)
            {
                inventory.RemoveAt(i);
                // Stopping after one removal is required: the count was read before the loop, and
                // each removal shifts later records down one index.
                break;
            }
        }
    }
    
    // Sells all standard items. Removes items from the current inventory
    // but not the one in the usable category.
    public int SellAllStandardItems(FlexList oldInventory)
    {
        // Sums the sell price of each unequipped standard item in oldInventory and removes one
        // matching record from the pool per item sold. Only ids up to STANDARD_ITEMS_MAX_ID count,
        // so rare and legendary items stay.
        int totalSum = 0;
        foreach (Item item in oldInventory)
        {
            if (item.flagEquipped)
                continue;

            if (item.type <= Item.STANDARD_ITEMS_MAX_ID)
            {
                // Multiplication comes before division: price 75 at 50 percent gives 3750 / 100 =
                // 37. The formula matches GetTotalPriceForAllStandardItems, so the quoted total
                // equals the paid total.
                totalSum += item.price * GameConfiguration.SELL_PER_CENT/100;
                // The record removed is whichever one GetInventoryItem finds first for that type
                // and level.
                inventory.Remove( GetInventoryItem(item.type, item.lvl) );
            }
        }
        
        return totalSum;
    }

    /// <summary>
    /// Same filter and price formula as SellAllStandardItems, but the pool is left untouched, so
    /// the total can be quoted before the sale.
    /// </summary>
    public int GetTotalPriceForAllStandardItems(FlexList oldInventory)
    {
        int totalSum = 0;

        foreach (Item item in oldInventory)
        {
            if (item.flagEquipped)
                continue;

            if (item.type <= Item.STANDARD_ITEMS_MAX_ID)
            {
                totalSum += item.price * GameConfiguration.SELL_PER_CENT/100;
            }
        }

        return totalSum;
    }
    
    //
    // The calculations are based on the original item
    // definition given in Itemspec.cs
    public void EquipItem(Char chr, byte itemType, byte itemLevel)
    {
        // Writes the item into its slot on the char and adds each stat of ItemSpec's definition.
        // UnequipItem subtracts the same set, so any stat added here needs a matching subtraction
        // there. A null char or a null Item from GetItem returns without change, and any exception
        // is swallowed, so steps already applied stay applied.
        try
        {
            if (chr == null)
                return;
                
            Item item = GetItem(itemType, itemLevel);
            if (item == null)
                return;
            
            // Slot the item
            chr.equipment[GetItemSlot(item)].type = itemType;
            // The slot comes from the item type, and any item already in that slot is overwritten
            // without its stats being removed. The optimizers unequip the old item before
            // equipping a new one.
            chr.equipment[GetItemSlot(item)].lvl = itemLevel;
            // The class ability stored is the one from ItemSpec's definition, not one supplied by
            // the caller.
            chr.equipment[GetItemSlot(item)].classAbility = item.classAbility;
            
            // Apply the stats
            chr.SetHPMax(chr.GetHPMax() + item.hp);
            chr.SetHP(chr.GetHP() + item.hp); // To be sure that HP are healed when maxed
            chr.SetHPRegen(chr.GetHPRegen() + item.hpRegen);
            
            chr.SetMPMax(chr.GetMPMax() + item.mp);
            chr.SetMP(chr.GetMP() + item.mp); // To be sure that MP are healed when maxed
            chr.SetMPRegen(chr.GetMPRegen() + item.mpRegen);

            chr.SetAtk(chr.GetAtk() + item.atk);
            chr.SetPow(chr.GetPow() + item.pow);

            chr.SetDefPhy(chr.GetDefPhy() + item.defPhy);
            chr.SetDefMag(chr.GetDefMag() + item.defMag);
            chr.SetDefBow(chr.GetDefBow() + item.defBow);
            
            // Aggro changes through IncAgg as a delta; UnequipItem passes the negated value.
            chr.IncAgg(item.aggro);
            
            chr.SetCritChance(chr.GetCritChance() + item.critChance);
            chr.SetMovRange(chr.movRange + item.movRange);
           
            chr.SetRetaliate(chr.GetRetaliate() + item.retaliate);
            chr.SetLuck(chr.GetLuck() + item.luck);
            chr.SetXPBonus(chr.GetXPBonus() + item.xpBonus);

            // Piercing weapons
            if (itemType >= 80 && itemType <= 83)
            {
                // Types 80 to 83 switch the char to piercing attacks. UnequipItem, GetItemQuality
                // and GetItemInfo test the same range.
                chr.SetAtkType(Item.ATK_TYPE_PIERCE);
            }
        }
        catch { }
    }
    
    //
    // Unequip an item.
    public void UnequipItem(Char chr, byte itemType, byte itemLevel)
    {
        // Mirror of EquipItem: resets the slot to TYPE_NONE, level 0 and no ability, then
        // subtracts each stat the item adds.
        try
        {
            if (chr == null)
                return;
                
            Item item = GetItem(itemType, itemLevel);
            if (item == null)
                return;
            
            // Clear the slot
            chr.equipment[GetItemSlot(item)].type = Item.TYPE_NONE;
            chr.equipment[GetItemSlot(item)].lvl = 0;
            chr.equipment[GetItemSlot(item)].classAbility = ClassAbility.NONE;
            
            // Remove the stats
            chr.SetHPMax(chr.GetHPMax() - item.hp);
            // Current HP drops by the item's hp as well as the maximum, so removing an item worth
            // 20 HP also takes 20 from current HP.
            chr.SetHP(chr.GetHP() - item.hp);
            chr.SetHPRegen(chr.GetHPRegen() - item.hpRegen);
            
            chr.SetMPMax(chr.GetMPMax() - item.mp);
            chr.SetMP(chr.GetMP() - item.mp);
            chr.SetMPRegen(chr.GetMPRegen() - item.mpRegen);

            chr.SetAtk(chr.GetAtk() - item.atk);
            chr.SetPow(chr.GetPow() - item.pow);

            chr.SetDefPhy(chr.GetDefPhy() - item.defPhy);
            chr.SetDefMag(chr.GetDefMag() - item.defMag);
            chr.SetDefBow(chr.GetDefBow() - item.defBow);
            
            chr.IncAgg(-item.aggro);
            
            chr.SetCritChance(chr.GetCritChance() - item.critChance);
            chr.SetMovRange(chr.movRange - item.movRange);
           
            chr.SetRetaliate(chr.GetRetaliate() - item.retaliate);
            chr.SetLuck(chr.GetLuck() - item.luck);
            chr.SetXPBonus(chr.GetXPBonus() - item.xpBonus);

            // Piercing weapons: restore the class attack type
            if (itemType >= 80 && itemType <= 83)
            {
                // The attack type comes from the class template for the char's templateId, looked
                // up through the registry.
                chr.SetAtkType(CharFactory.GetClassTemplate(mReg, chr.templateId).atkType);
            }
        }
        catch { }
    }
    
    /// <summary>
    /// For each of the weapon, armor, amulet and boots slots that holds an item, puts a record back
    /// into the pool and then strips the item from the char, so no equipped item is lost. The
    /// record's class ability is copied from the equipped Item.
    /// </summary>
    public void UnequipAll(Char chr)
    {
        Item wpnItem = chr.GetEquippedItem(chr.GetWpnCatalogId());
        Item armorItem = chr.GetEquippedItem(chr.GetArmorCatalogId());
        Item amuletItem = chr.GetEquippedItem(Item.CATALOG_ID_AMULETS);
        Item bootsItem = chr.GetEquippedItem(Item.CATALOG_ID_BOOTS);

        if (wpnItem != null)
        {
            AddItemToInventory(wpnItem.type, wpnItem.lvl, wpnItem.classAbility);
            UnequipItem(chr, wpnItem.type, wpnItem.lvl);
        }
        if (armorItem != null)
        {
            AddItemToInventory(armorItem.type, armorItem.lvl, armorItem.classAbility);
            UnequipItem(chr, armorItem.type, armorItem.lvl);
        }
        if (amuletItem != null)
        {
            AddItemToInventory(amuletItem.type, amuletItem.lvl, amuletItem.classAbility);
            UnequipItem(chr, amuletItem.type, amuletItem.lvl);
        }
        if (bootsItem != null)
        {
            AddItemToInventory(bootsItem.type, bootsItem.lvl, bootsItem.classAbility);
            UnequipItem(chr, bootsItem.type, bootsItem.lvl);
        }
    }
    
    //
    // Given the current party inventory,
    // check to see if there is room for improvement
    public bool IsOptimizedBestStats(Char chr)
    {
        // Returns false as soon as the highest-stat search proposes something other than the
        // equipped item, checking weapon, then armor, then amulet and boots when wearable. The
        // search returns the equipped item itself when nothing beats it, so Equals on the result
        // is what signals no change.
        Item wpnItem = chr.GetEquippedItem( chr.GetWpnCatalogId() );
        Item armorItem = chr.GetEquippedItem( chr.GetArmorCatalogId() );
        Item amuletItem = chr.GetEquippedItem( Item.CATALOG_ID_AMULETS );
        Item bootsItem = chr.GetEquippedItem( Item.CATALOG_ID_BOOTS );
    
        Item wpnInventoryItem = null;
        Item armorInventoryItem = null;
        Item amuletInventoryItem = null;
        Item bootsInventoryItem = null;
    
        wpnInventoryItem = mReg.items.GetBestInventoryItemHighestStat(chr, chr.GetWpnCatalogId(), wpnItem);
        if (wpnInventoryItem != null && !wpnInventoryItem.Equals(wpnItem))
            return false;
        
        armorInventoryItem = mReg.items.GetBestInventoryItemHighestStat(chr, chr.GetArmorCatalogId(), armorItem);
        if (armorInventoryItem != null && !armorInventoryItem.Equals(armorItem))
            return false;

        // When the char cannot wear amulets, the candidate stays null and the next check passes;
        // boots work the same way.
        if (chr.CanWearAmulet())
            amuletInventoryItem = mReg.items.GetBestInventoryItemHighestStat(chr, Item.CATALOG_ID_AMULETS, amuletItem);     
        if (amuletInventoryItem != null && !amuletInventoryItem.Equals(amuletItem))
            return false;
        
        if (chr.CanWearBoots())
            bootsInventoryItem = mReg.items.GetBestInventoryItemHighestStat(chr, Item.CATALOG_ID_BOOTS, bootsItem);
        if (bootsInventoryItem != null && !bootsInventoryItem.Equals(bootsItem))
            return false;
        
        return true;
    }
    
    //
    // Same as above, but we are only optimizing
    // the item type instead.
    public bool IsOptimizedKeepType(Char chr)
    {
        // The same test as IsOptimizedBestStats, but using the same-type search, which also
        // rejects a candidate when the equipped item is better on any single attribute. All four
        // searches run before any comparison.
        Item wpnItem = chr.GetEquippedItem( chr.GetWpnCatalogId() );
        Item armorItem = chr.GetEquippedItem( chr.GetArmorCatalogId() );
        Item amuletItem = chr.GetEquippedItem( Item.CATALOG_ID_AMULETS );
        Item bootsItem = chr.GetEquippedItem( Item.CATALOG_ID_BOOTS );
    
        Item wpnInventoryItem = null;
        Item armorInventoryItem = null;
        Item amuletInventoryItem = null;
        Item bootsInventoryItem = null;
    
        wpnInventoryItem = mReg.items.GetBestInventoryItemOfSameType(chr, chr.GetWpnCatalogId(), wpnItem);
        armorInventoryItem = mReg.items.GetBestInventoryItemOfSameType(chr, chr.GetArmorCatalogId(), armorItem);
        if (chr.CanWearAmulet())
            amuletInventoryItem = mReg.items.GetBestInventoryItemOfSameType(chr, Item.CATALOG_ID_AMULETS, amuletItem);
        if (chr.CanWearBoots())
            bootsInventoryItem = mReg.items.GetBestInventoryItemOfSameType(chr, Item.CATALOG_ID_BOOTS, bootsItem);
        
        if (wpnInventoryItem != null && !wpnInventoryItem.Equals(wpnItem))
            return false;
        if (armorInventoryItem != null && !armorInventoryItem.Equals(armorItem))
            return false;
        if (amuletInventoryItem != null && !amuletInventoryItem.Equals(amuletItem))
            return false;
        if (bootsInventoryItem != null && !bootsInventoryItem.Equals(bootsItem))
            return false;
        
        return true;
    }
    
    /// <summary>
    /// For each slot, runs the same-type pass and then the highest-stat pass, so the second pass
    /// starts from whatever the first left equipped. Amulet and boots are skipped for chars that
    /// cannot wear them.
    /// </summary>
    public void OptimizeBestStats(Char chr)
    {
        // Iterate all of the inventory items and see
        // if any of the items will provide any benefit.
        // Check this for all the equipment item catalogs.
        OptimizeKeepType(chr, chr.GetWpnCatalogId());
        OptimizeBestStats(chr, chr.GetWpnCatalogId());
        OptimizeKeepType(chr, chr.GetArmorCatalogId());
        OptimizeBestStats(chr, chr.GetArmorCatalogId());
        if (chr.CanWearAmulet())
        {
            OptimizeKeepType(chr, Item.CATALOG_ID_AMULETS);
            OptimizeBestStats(chr, Item.CATALOG_ID_AMULETS);
        }
        if (chr.CanWearBoots())
        {
            OptimizeKeepType(chr, Item.CATALOG_ID_BOOTS);
            OptimizeBestStats(chr, Item.CATALOG_ID_BOOTS);
        }
    }
    
    //
    // The char will equip the best items of the same type.
    public void OptimizeKeepType(Char chr)
    {
        // Runs only the same-type pass: weapon and armor always, amulet and boots when wearable.
        OptimizeKeepType(chr, chr.GetWpnCatalogId());
        OptimizeKeepType(chr, chr.GetArmorCatalogId());
        if (chr.CanWearAmulet())
            OptimizeKeepType(chr, Item.CATALOG_ID_AMULETS);
        if (chr.CanWearBoots())
            OptimizeKeepType(chr, Item.CATALOG_ID_BOOTS);
    }
    
    //
    // Will optimize attribs
    public void OptimizeBestStats(Char chr, byte itemCatalogId)
    {
        // The wearability check is repeated here, so a direct call for an amulet or boots catalog
        // does nothing for a char that cannot wear them.
        byte itemSlot = GetItemSlotForCatalogId(itemCatalogId);
        if (itemSlot == ItemInventory.SLOT_AMULET && !chr.CanWearAmulet())
            return;
        if (itemSlot == ItemInventory.SLOT_BOOTS && !chr.CanWearBoots())
            return;
    
        // First unequip the currently carried item.
        Item oldItem = chr.GetEquippedItem(itemCatalogId);
        // The old item goes back into the pool before the search. If nothing beats it, the search
        // returns oldItem, and the remove and equip below take its record back out and re-equip
        // it. With nothing equipped and no candidates, the slot stays empty.
        if (oldItem != null)
        {
            AddItemToInventory(oldItem.type, oldItem.lvl, oldItem.classAbility);
            UnequipItem(chr, oldItem.type, oldItem.lvl);
        }
        
        // Try to find an improved item.
        Item newItem = mReg.items.GetBestInventoryItemHighestStat(chr, itemCatalogId, oldItem);
        
        // If there is an improvement, then equip the improvement,
        // and remove the improvement from the inventory.
        if (newItem != null)
        {
            // Removal matches type and level and takes the first such record; it happens before
            // equipping, so the pool never holds the item while it is worn.
            mReg.items.RemoveItemFromInventory(newItem.type, newItem.lvl);
            mReg.items.EquipItem(chr, newItem.type, newItem.lvl);
        }
    }
    
    //
    // Will optimize item type
    public void OptimizeKeepType(Char chr, byte itemCatalogId)
    {
        // The same unequip, search, remove and re-equip sequence as the best-stats overload, using
        // the same-type search. With nothing equipped, that search takes the highest-quality
        // allowed item in the catalog.
        byte itemSlot = GetItemSlotForCatalogId(itemCatalogId);
        if (itemSlot == ItemInventory.SLOT_AMULET && !chr.CanWearAmulet())
            return;
        if (itemSlot == ItemInventory.SLOT_BOOTS && !chr.CanWearBoots())
            return;
            
        // First unequip the currently carried item.
        Item oldItem = chr.GetEquippedItem(itemCatalogId);
        if (oldItem != null)
        {
            AddItemToInventory(oldItem.type, oldItem.lvl, oldItem.classAbility);
            UnequipItem(chr, oldItem.type, oldItem.lvl);
        }
        
        // Try to find an improved item.
        Item newItem = mReg.items.GetBestInventoryItemOfSameType(chr, itemCatalogId, oldItem);
        
        // If there is an improvement, then equip the improvement,
        // and remove the improvement from the inventory.
        if (newItem != null)
        {
            mReg.items.RemoveItemFromInventory(newItem.type, newItem.lvl);
            mReg.items.EquipItem(chr, newItem.type, newItem.lvl);
        }
    }
    
    /// <summary>
    /// Builds an Item for each record and filters by the given weapon and armor catalogs unless
    /// wpnCatalogId is CATALOG_ID_NONE. Items in slots above 1 always pass the filter. The result
    /// is sorted by LeqItems.
    /// </summary>
    public FlexList GetAllInventoryItems(byte wpnCatalogId, byte armorCatalogId)
    {
        FlexList list = new FlexList();
        
        foreach (MiniItem item in inventory)
        {
            Item realItem = GetItem(item.type, item.lvl);
            
            // If the char has nothing equipped, don't do a filter and show all items
            if ((wpnCatalogId != Item.CATALOG_ID_NONE) &&
                !IsCorrectItemCatalog(realItem, wpnCatalogId, armorCatalogId) )
            {
                continue;
            }
            // A second GetItem call supplies the listed Item; realItem is used only by the filter.
            list.Add(GetItem(item.type, item.lvl));
        }
        // Sort by type, then by level.
        list.Sort(new FlexList.DelegateLeq(LeqItems));
        
        return list;
    }
    
    /// <summary>
    /// Less-or-equal test for FlexList.Sort: lower type first, and within one type, higher level
    /// first. For example, (type 4, lvl 9) sorts before (type 4, lvl 2), which sorts before (type
    /// 6, lvl 1).
    /// </summary>
    protected bool 
    LeqItems(object a, object b)
    {
    	if (((Item)a).type == ((Item)b).type)
    		return ((Item)a).lvl >= ((Item)b).lvl;    	
        else
            return ((Item)a).type <= ((Item)b).type;
    }
    
    // Inventory items whose type is in the given catalog, sorted by type and level.
    public FlexList GetInventoryItems(byte itemCatalogId)
    {
        // Scans the whole pool once per catalog type, so the cost grows with catalog length times
        // pool size, and a type listed twice in the catalog yields its items twice. The result is
        // re-sorted by LeqItems, so catalog order is not kept.
        FlexList list = new FlexList();
        byte[] types = Item.CATALOG[itemCatalogId];

        for (int i = 0; i < types.Length; ++i)
        {
    		for (IEnumerator e = inventory.GetEnumerator(); e.MoveNext(); )
    		{
                MiniItem item = (MiniItem)e.Current;
                if (item.type == types[i])
                {
                    list.Add(GetItem(item.type, item.lvl));
                }
            }
        }
		list.Sort(new FlexList.DelegateLeq(LeqItems));

        return list;
    }

    // Inventory and equipped items whose type is in the given catalog.
    public FlexList GetInventoryAndEquipedItems(byte itemCatalogId, Char chr)
    {
        // Like GetInventoryItems, but also adds the char's equipped items of each catalog type,
        // marked with flagEquipped; the sell methods skip items carrying that flag. Sorting uses
        // the custom catalog rank, so the order follows whatever BuildCustomItemCatalog last
        // stored.
        FlexList list = new FlexList();
        byte[] types = Item.CATALOG[itemCatalogId];

        for (int i = 0; i < types.Length; ++i)
        {
            // Items in the inventory
            for (IEnumerator e = inventory.GetEnumerator(); e.MoveNext(); )
            {
                MiniItem item = (MiniItem)e.Current;
                if (item.type == types[i])
                {
                    list.Add(GetItem(item.type, item.lvl));
                }
            }

            // Items that are currently equipped
            for (int j = 0; j < 4; j++)
            {
                // Only the first four equipment slots are scanned.
                if (chr.equipment[j].type == types[i])
                {
                    Item currEqItem = mReg.items.GetItem(chr.equipment[j].type, chr.equipment[j].lvl);
                    // The flag is set on the Item returned by GetItem; pool records have no such
                    // flag, which is how equipped and unequipped entries are told apart in this
                    // list.
                    currEqItem.flagEquipped = true;
                    list.Add(currEqItem);
                }
            }
        }

        list.Sort(new FlexList.DelegateLeq(LeqItemsLvlButNoTypeChange));

        return list;
    }

    // Used to sort the list first by custom item catalog order and then by level.
    private int GetCustomItemCatalogRank(byte queriedType)
    {
        // Returns the index of the type's first occurrence in the custom catalog, or 100 when it
        // is absent. Absent types therefore sort after listed ones, but a listed type at position
        // 100 or beyond ties with them.
        byte[] catalog = Item.CATALOG[Item.CATALOG_ID_CUSTOM];
        int catalogRangeMax = catalog.GetLength(0);

        for (int j = 0; j < catalogRangeMax; ++j)
        {
            if (catalog[j] == queriedType)
            {
                return j;
            }
        }
        return 100;
    }

    /// <summary>
    /// Orders by custom catalog rank, then by level descending within equal rank, scanning the
    /// custom catalog up to four times per comparison. If the custom catalog starts [12, 7], a
    /// type-7 item ranks 1 and sorts after any type-12 item at rank 0.
    /// </summary>
    protected bool LeqItemsLvlButNoTypeChange(object a, object b)
    {
        if (GetCustomItemCatalogRank(((Item) a).type) ==
            GetCustomItemCatalogRank(((Item) b).type))
        {
            return ((Item) a).lvl >= ((Item) b).lvl;
        }
        else
        {
            return GetCustomItemCatalogRank(((Item) a).type) <= GetCustomItemCatalogRank(((Item) b).type);
        }
    }

    /// <summary>
    /// Returns the first record matching type and level, or null; class ability is ignored.
    /// </summary>
    public MiniItem GetInventoryItem(byte itemType, byte itemLvl)
    {
        for (IEnumerator e = inventory.GetEnumerator(); e.MoveNext(); )
        {
            MiniItem item = (MiniItem)e.Current;
            if (item.type == itemType && item.lvl == itemLvl)
                return item;
        }
        return null;
    }
    
    /// <summary>
    /// Searches the pool's items in the catalog via GetInventoryItems. With an equipped item, the
    /// result is that item unless a candidate meets all of these: same slot, allowed for the char's
    /// stealth status, strictly higher quality, and not beaten by the equipped item on any single
    /// attribute. With nothing equipped, the result is the highest-quality allowed item, or null
    /// when there is none.
    /// </summary>
    public Item GetBestInventoryItemOfSameType(Char chr, byte itemCatalogId, Item equippedItem)
    {
        int bestQuality = 0;
        Item bestItem = null;

        FlexList itemTypes = GetInventoryItems(itemCatalogId);

        IEnumerator itemPtr = itemTypes.GetEnumerator();
                
        // Chosen item is the same type as the equipped item, but better.
        if (equippedItem != null)
        {
            bestItem = equippedItem;
            bestQuality = GetItemQuality(equippedItem);

            while (itemPtr.MoveNext())
            {
                Item item = (Item)itemPtr.Current;

                if (GetItemSlot(item) != GetItemSlot(equippedItem))
                    continue;

                // Only stealth classes are allowed to use stealth items.
                if (item.classAbility == ClassAbility.STEALTH_MASTER && !chr.IsStealthClass())
                    continue;

                // Item must be better than the currently equipped item, and
                // the equipped item cannot be better than this item.
                if (GetItemQuality(item) > bestQuality &&
                   !equippedItem.HasAtLeastOneBetterAttributeThan(item))
                {
                    // bestQuality rises with each accepted candidate, but the attribute veto
                    // always compares against the equipped item, not the current best.
                    bestItem = item;
                    bestQuality = GetItemQuality(item);
                }
            }
            
            return bestItem;
        }
        
        // Just get the best item.
        else
        {
            bestItem = null;

            while (itemPtr.MoveNext())
            {
                Item item = (Item)itemPtr.Current;

                // The first allowed item is always taken while bestItem is null, and a skipped
                // stealth item leaves bestItem unchanged. Ties keep the earlier item in LeqItems
                // order: lower type, then higher level.
                if (bestItem == null || GetItemQuality(item) > bestQuality)
                {
                    // Only stealth classes are allowed to use stealth items.
                    if (item.classAbility == ClassAbility.STEALTH_MASTER && !chr.IsStealthClass())
                        continue;
                    
                    bestItem = item;
                    bestQuality = GetItemQuality(item);
                }
            }
        }
        
        return bestItem;
    }
    
    /// <summary>
    /// The same search as GetBestInventoryItemOfSameType without the attribute veto: with an
    /// equipped item, any same-slot, allowed candidate of strictly higher quality wins. Equal
    /// quality keeps the equipped item, which lets the optimizers re-equip it.
    /// </summary>
    public Item GetBestInventoryItemHighestStat(Char chr, byte itemCatalogId, Item equippedItem)
    {
        int bestQuality = 0;
        Item bestItem = null;

        FlexList itemTypes = GetInventoryItems(itemCatalogId);

        IEnumerator itemPtr = itemTypes.GetEnumerator();
        
        // Chosen item is in the same slot as the equipped item, but better.
        if (equippedItem != null)
        {
            bestItem = equippedItem;
            bestQuality = GetItemQuality(equippedItem);       
            
            while (itemPtr.MoveNext())
            {
                Item item = (Item)itemPtr.Current;

                if (GetItemSlot(item) != GetItemSlot(equippedItem))
                    continue;
                    
                // Only stealth classes are allowed to use stealth items.
                if (item.classAbility == ClassAbility.STEALTH_MASTER && !chr.IsStealthClass())
                    continue;

                // Item must be better than the currently equipped item.
                if (GetItemQuality(item) > bestQuality)
                {
                    bestItem = item;
                    bestQuality = GetItemQuality(item);
                }
            }
            
            return bestItem;                
        }
        
        // Just get the best item.
        else
        {
            bestItem = null;
            
            while (itemPtr.MoveNext())
            {
                Item item = (Item)itemPtr.Current;

                if (bestItem == null || GetItemQuality(item) > bestQuality)
                {
                    // Only stealth classes are allowed to use stealth items.
                    if (item.classAbility == ClassAbility.STEALTH_MASTER && !chr.IsStealthClass())
                        continue;
                    
                    bestItem = item;
                    bestQuality = GetItemQuality(item);
                }
            }
        }
        
        return bestItem;
    }
    
    /// <summary>
    /// Lists each standard type at every level from highLevel down to lowLevel. Types come from the
    /// market catalog, or from the amulet, armor, weapon and boots catalogs combined when a weapon
    /// catalog is given. For low 3 and high 5, each type appears at 5, 4 and 3; a low above high
    /// gives an empty list.
    /// </summary>
    public FlexList GetBuyableItemsInLevelRange(int lowLevel, int highLevel, byte wpnCatalogId, byte armorCatalogId)
    {
        byte[] catalog = Item.CATALOG[Item.CATALOG_ID_ALL_MARKET];
        // The combined array is rebuilt on every call, and its order (amulets, armor, weapon,
        // boots) becomes the list order.
        if (wpnCatalogId != Item.CATALOG_ID_NONE)
            catalog = Combine(Item.CATALOG[Item.CATALOG_ID_AMULETS], Item.CATALOG[armorCatalogId], Item.CATALOG[wpnCatalogId], Item.CATALOG[Item.CATALOG_ID_BOOTS]);
        
        FlexList list = new FlexList();
        for (int i=0; i<catalog.Length ; i++)
        {
            // Only standard items are added to the list.
            if (catalog[i] > Item.STANDARD_ITEMS_MAX_ID)
                continue;
            
            for (int j=highLevel; j>=lowLevel ; j--)
            {
                list.Add( GetItem(catalog[i], (byte) j) );
            }
        }
    
        return list;
    }

    /// <summary>
    /// Offers each standard type at the given level plus one lower level. Level 4 or more adds
    /// level minus 3, level 3 or 2 adds level 1, and level 1 adds nothing; for level 6, each type
    /// appears at 6 and 3.
    /// </summary>
    public FlexList GetVendorItemsSpecial(int level, byte wpnCatalogId, byte armorCatalogId)
    {
        byte[] catalog = Item.CATALOG[Item.CATALOG_ID_ALL_MARKET];
        if (wpnCatalogId != Item.CATALOG_ID_NONE)
            catalog = Combine(Item.CATALOG[Item.CATALOG_ID_AMULETS], Item.CATALOG[armorCatalogId], Item.CATALOG[wpnCatalogId], Item.CATALOG[Item.CATALOG_ID_BOOTS]);
        
        FlexList list = new FlexList();
        for (int i=0; i<catalog.Length ; i++)
        {
            // Only standard items are added to the list.
            if (catalog[i] > Item.STANDARD_ITEMS_MAX_ID)
                continue;
            
            list.Add( GetItem(catalog[i], (byte) (level  )) );
            if (level >= 4)
            {
                list.Add( GetItem(catalog[i], (byte) (level-3)) );
            }
            else if (level >= 3)
            {
                list.Add( GetItem(catalog[i], (byte) (level-2)) );
            }
            else if (level >= 2)
            {
                list.Add( GetItem(catalog[i], (byte) (level-1)) );
            }
        }
    
        return list;
    }

    //
    // This one also enables the shopkeeper to choose
    // item types even if the char cannot use them
    public FlexList GetVendorItemsSpecial(int level, byte catalogId, bool canWearAmulet, bool canWearBoots)
    {
        // The same level pairing as the other overload, drawn from a single catalog id. Amulet and
        // boots types are dropped when the flags say they cannot be worn, judged on the Item built
        // at the main level.
        byte[] catalog = Item.CATALOG[catalogId];
        
        FlexList list = new FlexList();
        for (int i=0; i<catalog.Length ; i++)
        {
            // Only standard items are added to the list.
            if (catalog[i] > Item.STANDARD_ITEMS_MAX_ID)
                continue;
            var curItem = GetItem(catalog[i], (byte) level);
            if (ItemSpec.IsAmulet(curItem.type) && !canWearAmulet)
                continue;   // don't add amulets if chars can't wear amulets
            else if (ItemSpec.IsBoots(curItem.type) && !canWearBoots)
                continue;
            
            list.Add( curItem );
            if (level >= 4)
            {
                list.Add( GetItem(catalog[i], (byte) (level-3)) );
            }
            else if (level >= 3)
            {
                list.Add( GetItem(catalog[i], (byte) (level-2)) );
            }
            else if (level >= 2)
            {
                list.Add( GetItem(catalog[i], (byte) (level-1)) );
            }
        }
    
        return list;
    }
    
    //
    // Used to combine certain items into one big item catalog.
    // The new catalog will be places at index 17 in the items catalog, and
    // overwrite the current data at 17.
    public void BuildCustomItemCatalog(byte catalogId1, byte catalogId2, byte catalogId3, byte catalogId4)
    {
        // Replaces the custom entry of the static Item.CATALOG with the four catalogs concatenated
        // in argument order. Every reader of that entry sees the change, and that order is the
        // rank LeqItemsLvlButNoTypeChange sorts by.
        Item.CATALOG[Item.CATALOG_ID_CUSTOM] = Combine(
                                        Item.CATALOG[catalogId1],
                                        Item.CATALOG[catalogId2],
                                        Item.CATALOG[catalogId3],
                                        Item.CATALOG[catalogId4]);
    }
    
    /// <summary>
    /// Allocates the summed length once, then copies each array in argument order. Buffer.BlockCopy
    /// counts bytes, which equals the element count because these are byte arrays; arrays of 3 and
    /// 2 entries give 5 entries, with the second array at offset 3.
    /// </summary>
    public static byte[] Combine(params byte[][] arrays)
    {
        byte[] rv = new byte[SumIndices(arrays)];
        int offset = 0;
        foreach (byte[] array in arrays)
        {
            System.Buffer.BlockCopy(array, 0, rv, offset, array.Length);
            offset += array.Length;
        }
        return rv;
    }
    
    //
    // For calculating the length of the arrays.
    public static int SumIndices(params byte[][] arrays)
    {
        // Total element count across all arrays, used by Combine to size its result.
        int sum = 0;
        foreach (byte[] array in arrays)
        {
            sum += array.Length;
        }
        return sum;
    }

    /// <summary>
    /// Chooses the text color by type range: null or standard types get the plain text color, types
    /// at or above LEGENDARY_ITEMS_MIN_ID get purple, and any other type gets blue.
    /// </summary>
    public void SetItemColor(Item item, FontBasic font)
    {
        if (item == null || item.type <= Item.STANDARD_ITEMS_MAX_ID)
        {
            font.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        }
        else if (item.type >= Item.LEGENDARY_ITEMS_MIN_ID)
        {
            font.SetColorMaterial(GameConfiguration.COLOR_PURPLE);
        }
        else
        {
            font.SetColorMaterial(GameConfiguration.COLOR_BLUE);
        }
    }
    /// <summary>
    /// Builds a comma-separated summary of the item's non-zero stats and caches it in
    /// item.description. Later calls return the cache, so stats changed afterwards do not appear in
    /// the text.
    /// </summary>
    public string GetItemInfo(Item item)
    {
        if (item == null)
            return string.Empty;
        if (!item.description.Equals(string.Empty))
            return item.description;
        
        string str = string.Empty;
        
        // Each stat adds " Name+value," when positive. A negative value relies on its own minus
        // sign, so hp -5 gives " HP-5,", and zero adds nothing.
        if (item.hp > 0)
            str += " HP+" + item.hp + ",";
        if (item.hp < 0)
            str += " HP" + item.hp + ",";

        if (item.hpRegen > 0)
            str += " HP Regen+" + item.hpRegen +",";
        if (item.hpRegen < 0)
            str += " HP Regen" + item.hpRegen +",";

        if (item.mp > 0)
            str += " MP+" + item.mp + ",";
        if (item.mp < 0)
            str += " MP" + item.mp + ",";

        if (item.mpRegen > 0)
            str += " MP Regen+" + item.mpRegen +",";
        if (item.mpRegen < 0)
            str += " MP Regen" + item.mpRegen +",";

        if (item.atk > 0)
            str += " Atk+" + item.atk +",";
        if (item.atk < 0)
            str += " Atk" + item.atk +",";

        if (item.pow > 0)
            str += " Pow+" + item.pow +",";
        if (item.pow < 0)
            str += " Pow" + item.pow +",";

        if (item.defPhy > 0)
            str += " DPhy+" + item.defPhy +",";
        if (item.defPhy < 0)
            str += " DPhy" + item.defPhy +",";

        if (item.defMag > 0)
            str += " DMag+" + item.defMag +",";
        if (item.defMag < 0)
            str += " DMag" + item.defMag +",";

        if (item.defBow > 0)
            str += " DBow+" + item.defBow +",";
        if (item.defBow < 0)
            str += " DBow" + item.defBow +",";

        if (item.aggro > 0)
            str += " Agg+" + item.aggro +",";
        if (item.aggro < 0)
            str += " Agg" + item.aggro +",";

        // Crit, retaliate, luck and experience are shown with a percent sign.
        if (item.critChance > 0)
            str += " Crit+" + item.critChance + "%,";
        if (item.critChance < 0)
            str += " Crit" + item.critChance + "%,";

        if (item.movRange > 0)
            str += " Mov+" + item.movRange +",";
        if (item.movRange < 0)
            str += " Mov" + item.movRange +",";

        if (item.retaliate > 0)
            str += " Retal.+" + item.retaliate + "%,";
        if (item.retaliate < 0)
            str += " Retal." + item.retaliate + "%,";

        if (item.luck > 0)
            str += " Luck+" + item.luck + "%,";
        if (item.luck < 0)
            str += " Luck" + item.luck + "%,";

        if (item.xpBonus > 0)
            str += " Exp+" + item.xpBonus + "%,";
        if (item.xpBonus < 0)
            str += " Exp" + item.xpBonus + "%,";

        if (item.classAbility != ClassAbility.NONE)
            str += " " + ClassAbility.GetName(item.classAbility) + ",";

        // Piercing weapons
        if (item.type >= 80 && item.type <= 83)
            str += " Pierce,";

        // Strips the leading space and trailing comma, so " HP+10, Atk+2," becomes "HP+10, Atk+2".
        // An item with no stats keeps the empty string.
        if (str.Length >= 2)
            str = str.Substring(1, str.Length - 2);
        
        // The text is stored even when empty; only a non-empty description returns early, so an
        // empty one is rebuilt on the next call.
        item.description = str;
        
        return str;
    }
    
    /// <summary>
    /// Counts records of one type across all levels.
    /// </summary>
    public int GetNoOfUnequipedItems(byte itemType)
    {
        int count = 0;
    
        for (IEnumerator e=inventory.GetEnumerator(); e.MoveNext() ; )
        {
            MiniItem item = (MiniItem) e.Current;
    
            if (item.type == itemType)
                count++;
        }
        
        return count;
    }

    public int GetNoOfUnequipedItems()
    {
        return inventory.Count;
    }

    /// <summary>
    /// Sums the per-type counts over the catalog; a type listed twice is counted twice.
    /// </summary>
    public int GetNoOfUnequipedItems(byte[] itemCatalog)
    {
        int count = 0;
        for (int i=0; i<itemCatalog.Length; i++)
        {
            count += GetNoOfUnequipedItems(itemCatalog[i]);
        }
        return count;
        
    }
    
    public void ClearInventoryItems()
    {
        inventory.Clear();
    }
    
    /// <summary>
    /// Returns -1 for a null item, otherwise the slot ItemSpec gives for the type; the int return
    /// type lets -1 stand apart from the byte slot values.
    /// </summary>
    public int GetItemSlot(Item item)
    {
        if (item == null)
            return -1;
        return GetItemSlotForItemType(item.type);
    }

    public byte GetItemSlotForCatalogId(byte itemCatalogId)
    {
        return ItemSpec.GetItemSlotForCatalogId(itemCatalogId);
    }
    
    public byte GetItemSlotForItemType(byte itemType)
    {
        return ItemSpec.GetItemSlotForItemType(itemType);
    }

    // Get the item type label.
    public string GetItemTypeLabel(byte itemType)
    {
        return ItemSpec.GetItemTypeLabel(itemType);
    }
    
    /// <summary>
    /// Returns the char, not a name, that gains most from the item. The first eligible char with
    /// nothing in that slot wins at once; otherwise the char with the largest positive quality gain
    /// wins, the earlier one on ties, and null means no eligible char gains. For an item of quality
    /// 30, char A holding 20 and char B holding 25, A wins with delta 10.
    /// </summary>
    public Char GetCharNameForItemImprovement(CharVector chars, Item item)
    {
        Char currChr = null;
        int qualityDelta = 0;
    
        int itemSlot = GetItemSlot(item);
        foreach (Char chr in chars)
        {
            if (itemSlot == ItemInventory.SLOT_AMULET && !chr.CanWearAmulet())
                continue;
            if (itemSlot == ItemInventory.SLOT_BOOTS && !chr.CanWearBoots())
                continue;

            // Slots 0 and 1 require the type to be in the char's weapon or armor catalog; other
            // slots are open to every class.
            if (itemSlot <= 1 && 
                !IsItemTypeInCatalog(item, chr.GetWpnCatalog()) &&
                !IsItemTypeInCatalog(item, chr.GetArmorCatalog()) )
            {
                continue;
            }

            Item prev = mReg.items.GetItem(chr.equipment[itemSlot].type, chr.equipment[itemSlot].lvl);

            // There is nothing equipped, so this char benefits.
            if (prev == null)
                return chr;
                
            int delta = GetItemQuality(item) - GetItemQuality(prev);
            if (delta > qualityDelta)
            {
                currChr = chr;
                qualityDelta = delta;
            }
        }
        
        return currChr;
    }
    
    // Equipping is possible if the char has the item type inside itemCatalog, OR
    // if the char has cloth/leather/etc.
    public bool CanEquip(Char currChr, Item item)
    {
        // To check if the char can equip this item, we resolve
        // its type. The returned index represents the catalog id.
        int itemSlot = GetItemSlot(item);
        // Applies the same eligibility rules as GetCharNameForItemImprovement to one char:
        // wearability for the amulet and boots slots, catalog membership for slots 0 and 1, and
        // everything else allowed.
        if (itemSlot == ItemInventory.SLOT_AMULET && !currChr.CanWearAmulet())
            return false;
        if (itemSlot == ItemInventory.SLOT_BOOTS && !currChr.CanWearBoots())
            return false;

        if (itemSlot <= 1 && 
            !IsItemTypeInCatalog(item, currChr.GetWpnCatalog()) &&
            !IsItemTypeInCatalog(item, currChr.GetArmorCatalog()) )
        {
            return false;
        }
        return true;  
    }
    
	/// <summary>
	/// The score behind the best-item searches, the improvement pick and the delta color. Integer
	/// division truncates each term: hp 30, mp 10, hpRegen 1, atk 4 and defPhy 3 give 15 + 2 + 1 +
	/// 4 + 3 = 25. Aggro is not counted.
	/// </summary>
	public int GetItemQuality(Item item)
	{
		if (item == null)
			return 0;

		int quality = (
		item.hp         / 2 +
		item.mp         / 5 + 
		item.hpRegen    * 3 / 2 +
		item.mpRegen    * 3 / 2 +
		item.atk        +
		item.pow        +
		item.defPhy     +
		item.defMag     +
		item.defBow     +
		item.critChance +
		item.movRange   * 5 +
		item.retaliate  / 5 +
		item.luck       / 5 +
		item.xpBonus    / 5 );

		// A class ability adds a flat 5, piercing types add 100, and amulets also add their level,
		// so a level 6 amulet gets +6.
		if (item.classAbility != ClassAbility.NONE)
			quality += 5;

		// Piercing weapons
		if (item.type >= 80 && item.type <= 83)
			quality += 100;

		if (GetItemSlotForItemType(item.type) == ItemInventory.SLOT_AMULET)
			quality += item.lvl;

		return quality;
	}
    
    /// <summary>
    /// Linear scan on type only; level plays no part.
    /// </summary>
    public bool IsItemTypeInCatalog(Item item, byte[] catalog)
    {
        for (int i=0; i<catalog.Length ; i++)
        {
            if (catalog[i] == item.type)
                return true;
        }
        
        return false;
    }

    //
    // Accessories and boots are applicable to all classes.
    public bool IsCorrectItemCatalog(Item item, byte wpnCatalogId, byte armorCatalaogId)
    {
        // Slots above 1 always pass; slots 0 and 1 need the type in either the weapon or the armor
        // catalog.
        if (GetItemSlotForItemType(item.type) > 1)
            return true;
            
        if (IsItemTypeInCatalog(item, Item.CATALOG[wpnCatalogId]) ||
            IsItemTypeInCatalog(item, Item.CATALOG[armorCatalaogId]) )
        {
            return true;
        }
        
        return false;
    }

	/// <summary>
	/// Describes the change from the item now in the same slot to this one, new minus old per stat.
	/// GetItemInfo formats it, so gains show "+": old atk 5 against new atk 8 reads "Atk+3". With
	/// nothing in the slot, returns the item's own description. Class ability and type are not
	/// copied into the delta.
	/// </summary>
	public string GetAttributeDeltaInfo(Char chr, Item item)
	{
		byte itemType = item.type;
		Item oldItem = mReg.items.GetItem(
		    chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].type, chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].lvl);

		if (oldItem == null)
			return mReg.items.GetItemInfo(item);

		// A fresh Item means GetItemInfo caches its text on this throwaway object rather than on
		// either real item.
		Item deltaInfo = new Item();
		deltaInfo.hp = -oldItem.hp + item.hp;
		deltaInfo.hpRegen = -oldItem.hpRegen + item.hpRegen;
		deltaInfo.mp = -oldItem.mp + item.mp;
		deltaInfo.mpRegen = -oldItem.mpRegen + item.mpRegen;
		deltaInfo.atk = -oldItem.atk + item.atk;
		deltaInfo.pow = -oldItem.pow + item.pow;
		deltaInfo.defPhy = -oldItem.defPhy + item.defPhy;
		deltaInfo.defMag = -oldItem.defMag + item.defMag;
		deltaInfo.defBow = -oldItem.defBow + item.defBow;
		deltaInfo.aggro = -oldItem.aggro + item.aggro;
		deltaInfo.critChance = -oldItem.critChance + item.critChance;
		deltaInfo.movRange = -oldItem.movRange + item.movRange;
		deltaInfo.retaliate = -oldItem.retaliate + item.retaliate;
		deltaInfo.luck = -oldItem.luck + item.luck;
		deltaInfo.xpBonus = -oldItem.xpBonus + item.xpBonus;		
		return mReg.items.GetItemInfo(deltaInfo);
	}
	
	//
	// 0=equal, 1=less, 2=more
	public int GetAttributeDelatColor(Char chr, Item item)
	{
		// Returns 0 when the equipped and new items have equal quality, 1 when the slot is empty
		// or the new item scores higher, and 2 when the equipped item scores higher. Equipped
		// quality 20 against new quality 25 gives 1.
		byte itemType = item.type;
		Item oldItem = mReg.items.GetItem(
		    chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].type, chr.equipment[mReg.items.GetItemSlotForItemType(itemType)].lvl);
		
		if (oldItem == null)
		    return 1;
		
		int oldItemQuality = GetItemQuality(oldItem);
		int itemQuality = GetItemQuality(item);		
		
		if (oldItemQuality == itemQuality)
		    return 0;
		    
		if (oldItemQuality < itemQuality)
		    return 1;
		    
		return 2;
	}    
	
}
