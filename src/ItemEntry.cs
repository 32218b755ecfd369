/*
 * Builds and fills one row of a scrolling item list, drawn by the scroll-list camera, for the
 * equip, buy and sell shop modes. Create makes each sprite and font under the parent object,
 * places the row at entryIndex * GetHeight(), and fills it through Assign. Assign can be called
 * again to reuse the row. Assign looks up which character the item concerns and compares item
 * quality against that character's equipped item in the same slot to show an up or down arrow. The
 * mode then decides whether the price column shows equip status or a silver price, and greys out
 * items that cannot be afforded.
 */
using System;
using UnityEngine;

public class ItemEntry {
    // columns
    private const float COL_1 = 0.010f;
    private const float COL_2 = 0.135f;
    private const float COL_3 = 0.770f;
    
    // system
    SystemRegistry mReg;
    GameObject parent;
    
    // Entry
    private int entryIndex;
    private ScreenSprite spriteItem;
    private ScreenSprite spriteCoins;
    private ScreenSprite spriteUpDown;
    private ScreenSprite spriteEquipped;
    private FontBasic fontName;
    private FontBasic fontCharNameBestFit;
    private FontBasic fontAttributes;
    private FontBasic fontPrice;
    /// <summary>
    /// When this is set, the arrow and the "Equip for" label refer to this character. When it is
    /// null, Assign searches the ally pool for a character instead.
    /// </summary>
    private Char chrPanelCalledFor = null;

    // Animation frame seqeunces
    int[] FRAME_SEQ_UP = new int[] { 0 };
    int[] FRAME_SEQ_DOWN = new int[] { 1 };

    // Display properties
    float localScale = 1.3f;

    public ItemEntry(SystemRegistry reg, GameObject _parent) {
        mReg = reg;
        parent = _parent;
    }

    /// <summary>
    /// Every sprite and font is created before SetPosition and Assign run, since both of those use
    /// all of them.
    /// </summary>
    public void Create(int _entryIndex, Item item, byte shopMode, Char _chrPanelCalledFor, bool flagSelectUnit) {        
        // store properties
        entryIndex = _entryIndex;
        chrPanelCalledFor = _chrPanelCalledFor;

        // item sprite
        spriteItem = mReg.factory.CreateScreenSprite(mReg, mReg.game.scrollListCamera.camera, 6, 11, "items.png", localScale - 0.06f);
        spriteItem.transform.parent = parent.transform;

        // coins
        spriteCoins = mReg.factory.CreateScreenSprite(mReg, mReg.game.scrollListCamera.camera, 1, 1, "silver_coins.png", localScale);
        spriteCoins.transform.parent = parent.transform;

        // Up/down
        spriteUpDown = mReg.factory.CreateScreenSprite(mReg, mReg.game.scrollListCamera.camera, 2, 1, "up_down.png", localScale);
        spriteUpDown.transform.parent = parent.transform;

        // Equipped
        spriteEquipped = mReg.factory.CreateScreenSprite(mReg, mReg.game.scrollListCamera.camera, 1, 1, "dlg_yes.png", localScale - 0.6f);
        spriteEquipped.transform.parent = parent.transform;

        // text
        fontName = mReg.factory.CreateScreenFont(mReg, mReg.game.scrollListCamera.camera, localScale);
        fontName.transform.parent = parent.transform;
        fontName.SetColorMaterial(GameConfiguration.COLOR_TEXT);

        // text char name
        fontCharNameBestFit = mReg.factory.CreateScreenFont(mReg, mReg.game.scrollListCamera.camera, localScale -0.22f);
        fontCharNameBestFit.transform.parent = parent.transform;
        fontCharNameBestFit.SetColorMaterial(GameConfiguration.COLOR_BLUE);

        // attribs
        fontAttributes = mReg.factory.CreateScreenFont(mReg, mReg.game.scrollListCamera.camera, localScale - 0.15f);
        fontAttributes.transform.parent = parent.transform;

        // equip price
        fontPrice = mReg.factory.CreateScreenFont(mReg, mReg.game.scrollListCamera.camera, localScale);
        fontPrice.transform.parent = parent.transform;
        fontPrice.SetColorMaterial(GameConfiguration.COLOR_TEXT);

        // position ysPos = entryIndex * yInc
        SetPosition((float)entryIndex * GetHeight(), shopMode, flagSelectUnit);

        // assign
        Assign(item, shopMode, chrPanelCalledFor, flagSelectUnit);
    }

    public void SetPosition(float yPos, byte shopMode, bool flagSelectUnit) {
        spriteItem.SetPosition(COL_1, yPos + 0.017f, -2f);

        fontName.SetPosition(COL_2, yPos + 0.04f, -2f);
                
        spriteCoins.SetPosition(0.71f, yPos + 0.046f, -2f);

        // In equip mode the price font holds a status label. It sits lower when flagSelectUnit is
        // set, and the character name goes below it.
        if (shopMode == PanelItemManager.MODE_EQUIP) {
            if (flagSelectUnit) {
                fontPrice.SetPosition(0.71f, yPos + 0.060f, -2f);
            } else {
                fontPrice.SetPosition(0.71f, yPos + 0.04f, -2f);
            }
            fontCharNameBestFit.SetPosition(0.71f, yPos + 0.100f, -2f);
        } else {
            // Outside equip mode, the character-name font is never positioned, and the price sits
            // just right of the coin sprite at 0.71.
            fontPrice.SetPosition(0.775f, yPos + 0.060f, -2f);
        }

        spriteUpDown.SetPosition(0.662f, yPos + 0.052f, -2f);
        // A negative x places the equipped mark left of the item sprite at COL_1.
        spriteEquipped.SetPosition(-0.080f, yPos + 0.042f, -2f);

        fontAttributes.SetPosition(COL_2, yPos + 0.110f, -2f);
    }

    /// <summary>
    /// The character argument is stored even when the item is null.
    /// </summary>
    public void Assign(Item item, byte shopMode, Char _chrPanelCalledFor, bool flagSelectUnit) {

        chrPanelCalledFor = _chrPanelCalledFor;

        // With a null item, the sprites and texts keep whatever an earlier Assign gave them.
        if (item == null) {
            return;
        }

        // item sprite frame
        spriteItem.ReplaceFirstFrame(ItemSpec.GetFrameForItemType(item.type));

        // item name
        fontName.SetText(item.name);

        // attribs
        fontAttributes.SetText(mReg.items.GetItemInfo(item));

        // arrows
        Char chrNameFromResponsibility = chrPanelCalledFor;
        // This finds the character the item would improve. If none is found, the item is treated
        // as obsolete further down.
        if (chrPanelCalledFor == null) {
            chrNameFromResponsibility = mReg.items.GetCharNameForItemImprovement(mReg.allyPool.GetChars(), item);
        }
        if (chrNameFromResponsibility == null) {
            spriteUpDown.SetActive(false);
        } else {
            spriteUpDown.SetActive(true);
            // The comparison is against whatever the character currently wears in the slot this
            // item belongs to.
            MiniItem miniItem = chrNameFromResponsibility.equipment[mReg.items.GetItemSlot(item)];
            Item item2 = mReg.items.GetItem(miniItem.type, miniItem.lvl); // get the equipped item
            int equippedQuality = mReg.items.GetItemQuality(item2);
            int itemQuality = mReg.items.GetItemQuality(item);
            // Higher quality shows the up arrow and lower shows the down arrow. Equal quality
            // hides the arrow altogether.
            if (itemQuality > equippedQuality) {
                spriteUpDown.SetFrameSequence(FRAME_SEQ_UP);
            } else if (itemQuality < equippedQuality) {
                spriteUpDown.SetFrameSequence(FRAME_SEQ_DOWN);
            } else {
                spriteUpDown.SetActive(false);
            }
        }

        // equipped flag
        if (shopMode != PanelItemManager.MODE_BUY && item.flagEquipped) {
            // This is never reached in MODE_BUY, so items on offer never show the equipped mark.
            spriteEquipped.SetActive(true);
        } else {
            spriteEquipped.SetActive(false);
        }

        // Shop mode
        if (shopMode == PanelItemManager.MODE_EQUIP) {
            // price
            fontPrice.SetColorMaterial(GameConfiguration.COLOR_WHITE);

            // Color
            fontName.SetColorMaterial(item.GetColor());

            // attribs
            fontAttributes.SetColorMaterial(GameConfiguration.COLOR_WHITE);

            // silver coins hidden
            spriteCoins.SetActive(false);

            // equip price
            if (chrNameFromResponsibility == null) {
                // With no character to improve, the price column reads "Obsolete" and no name is
                // shown.
                fontPrice.SetText("Obsolete");
                fontCharNameBestFit.SetActive(false);
            } else if (!item.flagEquipped) {
                if (flagSelectUnit) {
                    fontPrice.SetText("Select unit");
                    fontCharNameBestFit.SetActive(false);
                } else {
                    fontPrice.SetText("Equip for");
                    fontCharNameBestFit.SetActive(true);
                    // formatted name
                    fontCharNameBestFit.SetText(chrNameFromResponsibility.GetDisplayName());
                }
            } else {
                // The item is already worn, so the name line is hidden.
                fontPrice.SetText("Equipped");
                fontCharNameBestFit.SetActive(false);
            }
        } else {
            // In buy and sell modes the coins are shown and the price column holds a number.
            spriteCoins.SetActive(true);
            fontCharNameBestFit.SetActive(false);

            int itemPrice = item.price;
            if (shopMode == PanelItemManager.MODE_SELL) {
                // The sale pays SELL_PER_CENT of the price in integer maths: price 47 gives 9.
                itemPrice = itemPrice * GameConfiguration.SELL_PER_CENT / 100;
            }
            // In sell mode, the number shown is the reduced sale value, not the item's price.
            fontPrice.SetText("" + itemPrice);

            // Active state
            if (shopMode == PanelItemManager.MODE_BUY && item.price > Char.GetSilver()) {
                // In buy mode the item is dimmed when its price exceeds the silver held. Here
                // item.price equals itemPrice, since only sell mode reduces it.
                fontName.SetColorMaterial(GameConfiguration.COLOR_GREY_DARK);
                fontPrice.SetColorMaterial(GameConfiguration.COLOR_GREY_DARK);
                fontAttributes.SetColorMaterial(GameConfiguration.COLOR_GREY_DARK);
            } else {
                fontPrice.SetColorMaterial(GameConfiguration.COLOR_WHITE);
                fontAttributes.SetColorMaterial(GameConfiguration.COLOR_WHITE);
                fontName.SetColorMaterial(item.GetColor());
            }
        }
    }

    /// <summary>
    /// This is the fixed spacing between rows. For example, entryIndex 3 is placed at yPos 0.6.
    /// </summary>
    public static float GetHeight() {
        return 0.2f;
    }
    
    /// <summary>
    /// Assign never switches fontPrice back on, so the price stays hidden after any later Assign.
    /// </summary>
    public void DisablePrice() {
        fontPrice.SetActive(false);
    }

}
