/*
 * Builds and fills one cell of a three-column grid of character cards, shown on the orthographic
 * camera, for choosing who gets a new item. Init creates every sprite and font under the parent
 * object, fills them through Assign, then places them through SetPosition. Assign can be called
 * again to reuse the cell for another character or page. A null character hides the cell. For a
 * real character, the cell shows its number, portrait, elite badge, name, and either the attribute
 * change the item would bring or an equipped mark.
 */
using Boxit.Resource;
using System;
using UnityEngine;

public class ItemAssignEntry {
    // display settings
    public const int COLS_PER_PAGE = 3;
    public const int ROWS_PER_PAGE = 4; // only applies to select unit
    /// <summary>
    /// This is a literal that equals COLS_PER_PAGE * ROWS_PER_PAGE (3 * 4). Assign uses it to
    /// continue numbering across pages, so it has to be kept in step with those two constants.
    /// </summary>
    const int ENTRIES_PER_PAGE = 12; // only applies to select unit
    public const float START_X = 0.097f;
    public const float START_Y = 0.105f;
    public const float COL_WIDTH = 0.2745f;
    public const float ROW_HEIGHT = 0.192f;
    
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
    private FontBasic fontDelta;
    private ScreenSprite spriteEquipped;

    // Animation frame seqeunces
    int[] FRAME_SEQUENCE_0 = new int[] { 0 };
    int[] FRAME_SEQUENCE_1 = new int[] { 1 };
    int[] FRAME_SEQUENCE_5 = new int[] { 5 };         // inactive

    // Display properties
    float spriteScale = 0.81f;
    float fontScale = 0.8f;
    float FONT_DIST_X = 0.092f;
    float FONT_ROW_0 = 0.013f;
    /// <summary>
    /// FONT_ROW_0 and FONT_ROW_1 share the same value, so the number and the name sit on one line,
    /// with the name moved right by FONT_DIST_X.
    /// </summary>
    float FONT_ROW_1 = 0.013f;
    float FONT_ROW_2 = 0.055f;

    public ItemAssignEntry(SystemRegistry reg, GameObject _parent) {
        mReg = reg;
        parent = _parent;
    }

    /// <summary>
    /// This must run once before any other method, since every other method uses the widgets it
    /// creates. Assign runs before SetPosition, so the cell is filled before it is laid out.
    /// </summary>
    public void Init(int _entryIndex, Char chr, Item newItem) {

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
        spriteCharBg = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 1, 2, "bg_char_dark.png", 1.00f);
        spriteCharBg.transform.parent = parent.transform;

        // elite
        spriteElite = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera, 2, 1, "elite.png", 0.90f);
        spriteElite.transform.parent = parent.transform;

        // name
        fontName = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, fontScale + 0.01f);
        fontName.transform.parent = parent.transform;

        // Delta
        fontDelta = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, fontScale-0.15f);
        fontDelta.transform.parent = parent.transform;

        // Equipped
        spriteEquipped = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "dlg_yes.png", 0.6f);
        spriteEquipped.transform.parent = parent.transform;
        // The equipped mark stays hidden until Assign finds tempMarker set on the character.
        spriteEquipped.SetActive(false);
        
        // assign values
        Assign(chr, entryIndex, 1, newItem);

        SetPosition(entryIndex);
    }

    /// <summary>
    /// The background sheet has two frames: frame 1 is the selected look and frame 0 the normal
    /// one.
    /// </summary>
    public void SetEntrySelected(bool flag) {
        if (flag == true) {
            spriteCharBg.SetFrameSequence(FRAME_SEQUENCE_1);
        } else {
            spriteCharBg.SetFrameSequence(FRAME_SEQUENCE_0);
        }
    }

    public void SetPosition(int entryIndex) {

        // For example, entryIndex 7 gives row 2 and column 1, so x = 0.097 + 0.2745 = 0.3715 and y
        // = 0.105 + 2 * 0.192 = 0.489.
        int rowIdx = entryIndex / COLS_PER_PAGE;
        int colIdx = entryIndex % COLS_PER_PAGE;

        float x = START_X + colIdx * COL_WIDTH;
        float y = START_Y + rowIdx * ROW_HEIGHT;

        spriteCharBg.SetPosition(x, y - 0.005f, -1.2f);
        // Repositioning resets the highlight to unselected, so SetEntrySelected(true) must be
        // called again after any SetPosition.
        spriteCharBg.SetFrameSequence(FRAME_SEQUENCE_0);

        fontNumber.SetPosition(x + 0.007f, y + FONT_ROW_0, -2.0f);

        spriteCharacter.SetPosition(x - 0.006f, y + 0.005f, -2f);
        spriteElite.SetPosition(x + 0.003f, y + 0.122f, -2.2f);

        fontName.SetPosition(x + FONT_DIST_X, y + FONT_ROW_1, -2.0f);
        fontDelta.SetPosition(x + FONT_DIST_X, y + FONT_ROW_2, -2.0f);
        // This centres the mark horizontally inside the background, on the same row as the delta
        // text it replaces.
        spriteEquipped.SetPosition(x + (spriteCharBg.GetWidthInScreenSpace() - spriteEquipped.GetWidthInScreenSpace())/2f, y + FONT_ROW_2, -2.3f);
    }

    public void Assign(Char chr, int listIndex, int pageNo, Item newItem) {
        if (chr == null) {
            SetActive(false);
            return;
        }

        // activate portrait and text
        SetActive(true);

        // The number counts across pages. For example, page 2 with listIndex 4 gives (2 - 1) * 12
        // + 5 = 17.
        int num = (pageNo - 1) * ENTRIES_PER_PAGE + (listIndex + 1);
        fontNumber.SetText("" + num);
        
        spriteCharacter.ChangeMaterial(mReg.factory.GetMaterial(
            CharFactory.GetCharClassSpecification(mReg, chr.GetClassId()).classImageName));
        spriteCharacter.SetFrameSequence(FRAME_SEQUENCE_5);
        
        // render elite sprite
        spriteElite.SetFrameSequence(FRAME_SEQUENCE_1);
        if (chr.GetEliteLvl() > 0) {
            spriteElite.SetActive(true);
        } else {
            spriteElite.SetActive(false);
        }

        // name
        fontName.SetText(chr.GetDisplayName());

        // delta
        string s = mReg.items.GetAttributeDeltaInfo(chr, newItem);
        // A null or empty delta string means the item changes nothing for this character, so a
        // white fixed label is shown instead.
        if (string.IsNullOrEmpty(s)) {
            s = "No change";
            fontDelta.SetColorMaterial(GameConfiguration.COLOR_WHITE);
        } else {
            fontDelta.SetColorMaterial(mReg.items.GetAttributeDelatColor(chr, newItem));
        }
        fontDelta.SetText(s, 0.15f, 0f);

        // Active state
        fontName.SetColorMaterial(GameConfiguration.COLOR_TEXT);

        // tempMarker
        if (chr.tempMarker) {
            // The marker is cleared as soon as it is read, so only this one Assign shows the
            // equipped mark. The next Assign for the same character shows the delta text again.
            chr.tempMarker = false;
            spriteEquipped.SetActive(true);
            fontDelta.SetActive(false);
        } else {
            spriteEquipped.SetActive(false);
            fontDelta.SetActive(true);
        }
    }

    /// <summary>
    /// The elite badge and the equipped mark are switched off whatever the flag is, because Assign
    /// decides their visibility afterwards for each character.
    /// </summary>
    void SetActive(bool flag) {        
        fontNumber.SetActive(flag);
        spriteCharacter.SetActive(flag);
        spriteElite.SetActive(false); // will be rendered when we get frame info
        fontName.SetActive(flag);
        fontDelta.SetActive(flag);
        spriteEquipped.SetActive(false);
    }

}
