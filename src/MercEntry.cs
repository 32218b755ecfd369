/*
 * Builds and fills one card in a 3 by 3 grid of mercenaries on the orthographic camera. Each card
 * shows a number, portrait, elite badge, name, level, HP, the attack or power value, and a price
 * or release label. Init creates the widgets under the parent object, calls Assign, then calls
 * SetPosition. Assign can be called again to reuse the card, and a null character hides it. In buy
 * mode, a card the player cannot pay for is drawn in grey, with plain portrait and badge frames.
 */
using System;
using UnityEngine;

public class MercEntry {
    // display settings
    public const int COLS_PER_PAGE = 3;
    public const int ROWS_PER_PAGE = 3;
    /// <summary>
    /// This is a literal that equals COLS_PER_PAGE * ROWS_PER_PAGE (3 * 3), and Assign uses it to
    /// continue numbering across pages.
    /// </summary>
    const int ENTRIES_PER_PAGE = 9;
    public const float START_X = 0.097f;
    public const float START_Y = 0.248f;
    public const float COL_WIDTH = 0.2745f;
    public const float ROW_HEIGHT = 0.197f;

    // system
    SystemRegistry mReg;
    GameObject parent;
    
    // Entry
    private int entryIndex;
    private FontBasic fontNumber;
    private ScreenSprite spriteCharacter;
    private ScreenSprite spriteCharBg;
    private ScreenSprite spriteElite;
    private FontBasic fontName;
    private FontBasic fontHP;
    private FontBasic fontAtk;
    private FontBasic fontLvl;
    private FontBasic fontPrice;

    // Animation frame seqeunces
    int[] FRAME_SEQUENCE_0 = new int[] { 0 };
    int[] FRAME_SEQUENCE_1 = new int[] { 1 };
    int[] FRAME_SEQUENCE_5 = new int[] { 5 };         // inactive

    // Display properties
    float spriteScale = 0.81f;
    float fontScale = 0.8f;
    float FONT_DIST_X = 0.098f;
    float FONT_ROW_0 = 0.007f;
    float FONT_ROW_1 = 0.045f;
    float FONT_ROW_2 = 0.08f;

    public MercEntry(SystemRegistry reg, GameObject _parent) {
        mReg = reg;
        parent = _parent;
    }

    /// <summary>
    /// This must run once before any other method. The page number passed to Assign is fixed at 1,
    /// so a new card is numbered entryIndex + 1.
    /// </summary>
    public void Init(int _entryIndex, byte shopMode, Char chr, int price) {

        // store properties
        entryIndex = _entryIndex;

        fontNumber = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 0.78f);
        fontNumber.transform.parent = parent.transform;
        fontNumber.SetColorMaterial(GameConfiguration.COLOR_TEXT);

        // character sprite
        if (chr == null) {
            spriteCharacter = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 4, 4, "ch_warrior.png", spriteScale);
            spriteCharacter.SetFrameSequence(FRAME_SEQUENCE_5);
        } else {
            spriteCharacter = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 4, 4, 
                CharFactory.GetCharClassSpecification(mReg, chr.GetClassId()).classImageName, spriteScale);
            spriteCharacter.SetFrameSequence(FRAME_SEQUENCE_5);
        }
        spriteCharacter.transform.parent = parent.transform;

        // background sprite
        spriteCharBg = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 1, 2, "bg_char.png", 1.00f);
        spriteCharBg.transform.parent = parent.transform;

        // elite
        spriteElite = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 2, 1, "elite.png", 0.90f);
        spriteElite.transform.parent = parent.transform;

        // name
        fontName = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, fontScale+0.01f);
        fontName.transform.parent = parent.transform;

        // lvl
        fontLvl = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, fontScale);
        fontLvl.transform.parent = parent.transform;

        // hp
        fontHP = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, fontScale);
        fontHP.transform.parent = parent.transform;

        // attack
        fontAtk = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, fontScale);
        fontAtk.transform.parent = parent.transform;

        // price
        fontPrice = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 0.74f);
        fontPrice.transform.parent = parent.transform;

        // assign values
        Assign(chr, shopMode, entryIndex, 1, price);

        // Assign runs first so that fontLvl, fontHP and fontPrice hold their text when SetPosition
        // measures their widths. After an Assign that changes those texts, SetPosition has to run
        // again to realign them.
        SetPosition(entryIndex);
    }

    public void SetEntrySelected(bool flag) {
        if (flag == true) {
            spriteCharBg.SetFrameSequence(FRAME_SEQUENCE_1);
        } else {
            spriteCharBg.SetFrameSequence(FRAME_SEQUENCE_0);
        }
    }

    public void SetPosition(int entryIndex) {

        // For example, entryIndex 5 gives row 1 and column 2, so x = 0.097 + 2 * 0.2745 = 0.646
        // and y = 0.248 + 0.197 = 0.445.
        int rowIdx = entryIndex / COLS_PER_PAGE;
        int colIdx = entryIndex % COLS_PER_PAGE;

        float x = START_X + colIdx * COL_WIDTH;
        float y = START_Y + rowIdx * ROW_HEIGHT;

        spriteCharBg.SetPosition(x, y - 0.005f, -1.2f);
        // Repositioning resets the highlight to unselected, so SetEntrySelected must be called
        // again afterwards.
        spriteCharBg.SetFrameSequence(FRAME_SEQUENCE_0);

        fontNumber.SetPosition(x + 0.007f, y + FONT_ROW_0, -2.0f);
        // This right-aligns the level text 0.010 inside the background's right edge, on the
        // number's line.
        fontLvl.SetPosition(x + spriteCharBg.GetWidthInScreenSpace() - fontLvl.GetWidthInScreenSpace() - 0.010f, y + FONT_ROW_0, -2.0f);

        spriteCharacter.SetPosition(x - 0.006f, y + 0.005f, -2f);
        spriteElite.SetPosition(x + 0.003f, y + 0.122f, -2.2f);

        fontName.SetPosition(x + FONT_DIST_X, y + FONT_ROW_1, -2.0f);
        fontHP.SetPosition(x + FONT_DIST_X, y + FONT_ROW_2, -2.0f);
        // The attack text starts 0.01 after the end of the HP text, so its x depends on the
        // current HP text.
        fontAtk.SetPosition(x + FONT_DIST_X + fontHP.GetWidthInScreenSpace() + 0.01f, y + FONT_ROW_2, -2.0f);
        // The price is right-aligned near the card's bottom edge.
        fontPrice.SetPosition(x + spriteCharBg.GetWidthInScreenSpace() - fontPrice.GetWidthInScreenSpace() - 0.008f, y + 0.134f, -2.0f);
    }

    public void Assign(Char chr, byte shopMode, int listIndex, int pageNo, int price) {
        if (chr == null) {
            SetActive(false);
            return;
        }

        // activate portrait and text
        SetActive(true);

        // For example, page 3 with listIndex 0 gives 2 * 9 + 1 = 19.
        int num = (pageNo - 1) * ENTRIES_PER_PAGE + (listIndex + 1);
        fontNumber.SetText("" + num);
        spriteCharacter.ChangeMaterial(mReg.factory.GetMaterial(
            CharFactory.GetCharClassSpecification(mReg, chr.GetClassId()).classImageName));

        // render elite sprite
        if (chr.GetEliteLvl() > 0) {
            spriteElite.SetActive(true);
        } else {
            spriteElite.SetActive(false);
        }

        // name
        fontName.SetText(chr.GetDisplayName());
        fontHP.SetText("HP " + chr.GetHP());
        // Characters whose damage attribute is POW show their power; every other character shows
        // its attack.
        if (chr.GetDamageAttrib() == Attributes.POW) {
            fontAtk.SetText("Pow " + chr.GetPow());
        } else {
            fontAtk.SetText("Atk " + chr.GetAtk());
        }
        fontLvl.SetText("Lvl " + chr.GetLvl());
        // Any shopMode other than MODE_BUY turns the price into a release label.
        if (shopMode == PanelMercenaryMarket.MODE_BUY) {
            fontPrice.SetText("Price: " + price);
        } else {
            fontPrice.SetText("Release");
        }

        // Active state
        if (shopMode == PanelMercenaryMarket.MODE_BUY && price > Char.GetSilver()) {
            // In buy mode a price above the silver held greys every text and switches the portrait
            // and badge to frame 0. The badge frame is set even when the badge is hidden.
            fontPrice.SetColorMaterial(GameConfiguration.COLOR_GREY);
            fontName.SetColorMaterial(GameConfiguration.COLOR_GREY);
            fontLvl.SetColorMaterial(GameConfiguration.COLOR_GREY);
            fontHP.SetColorMaterial(GameConfiguration.COLOR_GREY);
            fontAtk.SetColorMaterial(GameConfiguration.COLOR_GREY);
            spriteElite.SetFrameSequence(FRAME_SEQUENCE_0);
            spriteCharacter.SetFrameSequence(FRAME_SEQUENCE_0);
        } else {
            // Affordable, or not in buy mode: green price, normal colours, badge frame 1 and
            // portrait frame 5.
            fontPrice.SetColorMaterial(GameConfiguration.COLOR_GREEN);
            fontName.SetColorMaterial(GameConfiguration.COLOR_TEXT);
            fontLvl.SetColorMaterial(GameConfiguration.COLOR_WHITE);
            fontHP.SetColorMaterial(GameConfiguration.COLOR_WHITE);
            fontAtk.SetColorMaterial(GameConfiguration.COLOR_WHITE);
            spriteElite.SetFrameSequence(FRAME_SEQUENCE_1);
            spriteCharacter.SetFrameSequence(FRAME_SEQUENCE_5);
        }
    }

    /// <summary>
    /// The elite badge is always switched off here, and Assign turns it back on for elite
    /// characters.
    /// </summary>
    void SetActive(bool flag) {        
        fontNumber.SetActive(flag);
        spriteCharacter.SetActive(flag);
        spriteElite.SetActive(false); // will be rendered when we get frame info
        fontName.SetActive(flag);
        fontHP.SetActive(flag);
        fontAtk.SetActive(flag);
        fontLvl.SetActive(flag);
        fontPrice.SetActive(flag);
    }
}
