/*
 * Builds and runs the stats page of the character panel: a grid of tiles showing a character's
 * derived attributes, four skill slots, a focus-level fill sprite per entry, a two-line
 * explanation area and buttons that raise or lower the character's focus levels. Show hands the
 * character to the base panel, builds every sprite and font once through CreateEntriesDerived,
 * then fills them through InitEntriesDerived, which calls InitSkills and DisplayCursor. OnClicked
 * turns a tile click into a selection stored in selectedItem, and the plus, minus and reset
 * buttons change focus levels for that selection, refill HP and MP and redraw this page and the
 * base entries. A coroutine shows a brief focus-point warning, and a yes/no dialog callback pays
 * silver to level the character up.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Builds on PanelCharacters and uses its mReg, charPanelCalledFor, tabCharacter and InitEntries,
/// overriding its OnClicked and InitCallbackFromParent hooks; every drawn object is parented to
/// this panel's game object.
/// </summary>
public class PanelCharacterStats : PanelCharacters {
    /// <summary>
    /// Attribute code of the tile last selected, or -1 for none; the focus calls in OnClicked take
    /// it as the attribute to change, and DisplayCursor reads and sets it to place the cursor.
    /// </summary>
    private int selectedItem;

    private ScreenSprite backgroundHeader;

    /// <summary>
    /// Action buttons, active only while the character is in the pool; Reset All either refunds or
    /// distributes focus points depending on modeResetSkills, while minus and plus lower or raise
    /// the selected entry by one focus level.
    /// </summary>
    private Button btnResetAll;
    private Button btnMinus;
    private Button btnPlus;

    /// <summary>
    /// Shown for 1.45 seconds by DisplaySkillWarning when plus fails for lack of points; its
    /// visibility is also what OnClicked checks before starting another warning.
    /// </summary>
    private ScreenSprite spriteSkillPointWarning;

    /// <summary>
    /// Highlight drawn over the selected tile: cursorStat fits the small stat tiles, cursorSkill is
    /// used for the four skill slots and also for the wider HP and MP tiles.
    /// </summary>
    private ScreenSprite cursorStat;
    private ScreenSprite cursorSkill;

    // Background sprites
    private ScreenSprite bgStatHP;
    /// <summary>
    /// Each stat tile is both a drawn background and the hit area OnClicked tests; label, value,
    /// fill and cursor positions are all taken from the tile's position, so moving a tile moves
    /// everything drawn on it.
    /// </summary>
    private ScreenSprite bgStatSP;
    private ScreenSprite bgStatAtk;
    private ScreenSprite bgStatPow;
    private ScreenSprite bgStatCrit;
    private ScreenSprite bgStatRet;
    private ScreenSprite bgStatMov;
    private ScreenSprite bgStatDPhy;
    private ScreenSprite bgStatDMag;
    private ScreenSprite bgStatDBow;

    /// <summary>
    /// Skill slot tiles in column 3, rows 2 to 5, matching indexes 0 to 3 of the character's spmId
    /// array.
    /// </summary>
    private ScreenSprite bgSkill1;
    private ScreenSprite bgSkill2;
    private ScreenSprite bgSkill3;
    private ScreenSprite bgSkill4;

    // Focus point hint sprite
    private ScreenSprite focusStatHP;
    private ScreenSprite focusStatSP;
    private ScreenSprite focusStatAtk;
    private ScreenSprite focusStatPow;
    private ScreenSprite focusStatCrit;
    private ScreenSprite focusStatRet;
    private ScreenSprite focusStatMov;
    private ScreenSprite focusStatDPhy;
    private ScreenSprite focusStatDMag;
    private ScreenSprite focusStatDBow;
    /// <summary>
    /// Fill sprites for skill slots 0 to 3; InitSkills hides the ones whose slot is empty or whose
    /// skill the factory cannot create.
    /// </summary>
    private ScreenSprite[] focusSkill;

    /// <summary>
    /// One single-frame sequence per focus level, so FRAME_SEQUENCE_FOCUS[level] shows frame number
    /// level; only levels 0 to 3 have a row.
    /// </summary>
    private int[][] FRAME_SEQUENCE_FOCUS;

    // Fonts
    private FontBasic fontHP;
    private FontBasic fontHPRegen;
    private FontBasic fontSP;
    private FontBasic fontSPRegen;
    private FontBasic fontAtk;
    private FontBasic fontPow;
    private FontBasic fontCrit;
    private FontBasic fontRet;
    private FontBasic fontMov;
    private FontBasic fontDPhy;
    private FontBasic fontDMag;
    private FontBasic fontDBow;

    /// <summary>
    /// Per-slot value fonts (MP cost or level requirement) and name labels, indexed like spmId.
    /// </summary>
    private FontBasic[] fontSkill;
    private FontBasic[] fontSkillLabel;       

    private FontBasic focusExplanation;      // skill/attrib description
    private FontBasic focusExplanation2;     // skill/attrib description

    // misc
    private const float SCALE_LABELS = 0.92f;
    /// <summary>
    /// Values are drawn at 0.8 scale against 0.92 for labels; both explanation lines also use the
    /// value scale.
    /// </summary>
    private const float SCALE_VALUES = 0.8f;

    /// <summary>
    /// Rows of the two explanation lines; 0.7 is the wrap width passed to SetText for descriptions
    /// and attribute names.
    /// </summary>
    private const float EXPLANATION_Y = 0.148f;
    private const float EXPLANATION2_Y = 0.184f;
    private const float EXPLANATION_WIDTH = 0.7f;

    // background positions
    private const float DIST_COL_REGEN = 0.178f;

    /// <summary>
    /// Tile rows are spaced by BTN_ROW_DIFF: 0.269 + 0.116 = 0.385, then 0.501, 0.617 and 0.733.
    /// </summary>
    private const float BTN_ROW_DIFF = 0.116f;
    private const float BTN_ROW_1 = 0.269f;
    private const float BTN_ROW_2 = 0.385f;
    private const float BTN_ROW_3 = 0.501f;
    private const float BTN_ROW_4 = 0.617f;
    private const float BTN_ROW_5 = 0.733f;

    /// <summary>
    /// Columns 1 and 2 are 0.16 apart (0.164 to 0.324), as are columns 3 and 4 (0.523 to 0.683).
    /// </summary>
    private const float BTN_COL_DIFF = 0.16f;
    private const float BTN_COL_1 = 0.164f;
    private const float BTN_COL_2 = 0.324f;
    private const float BTN_COL_3 = 0.523f;
    private const float BTN_COL_4 = 0.68299997f;

    /// <summary>
    /// Offsets from a tile's position: labels sit 0.016 along x and 0.013 along y, values 0.054
    /// along y; the HP tile at (0.164, 0.269) puts its label at (0.180, 0.282) and its value at
    /// (0.180, 0.323).
    /// </summary>
    private const float DIST_ROW_ATTRIBUTE = 0.013f;
    private const float DIST_ROW_VALUE = 0.054f;
    private const float DIST_COL = 0.016f;

    /// <summary>
    /// Depth of the focus fill sprites; the other layers use -0.1 for the header, -0.5 for tiles,
    /// -0.8 for the cursor, -1 for texts and buttons and -1.2 for the explanations.
    /// </summary>
    private const float FOCUS_FILL_Z = -2f;

    /// <summary>
    /// Set after the first CreateEntriesDerived so later Show calls reuse the same objects instead
    /// of building a second set.
    /// </summary>
    private bool flagSubInitialized = false;
    /// <summary>
    /// Warning animations for a missing cost of 1, 2 or 3 focus points; DisplaySkillWarning picks
    /// row requiredFP - 1, and each row pairs frame 0 with frame 1, 2 or 3.
    /// </summary>
    private int[][] FRAME_SEQUENCE_SKILL_WARNING = new int[][] {
        new int[] {0, 1},
        new int[] {0, 2},
        new int[] {0, 3}
    };

    /// <summary>
    /// True while the character has used focus points, making Reset All refund them; false makes it
    /// call DistributeFocusPoints instead. Recomputed by CheckAndSwitchModeResetSkills after every
    /// change.
    /// </summary>
    private bool modeResetSkills = true;
    /// <summary>
    /// Length of the character's spmId array as read by the last InitSkills.
    /// </summary>
    private int noOfSkills;


    public PanelCharacterStats() { }


    /// <summary>
    /// Entry point for the page. A null chr is replaced by the ring's current element before
    /// anything else, so the base panel and every later step get a character.
    /// </summary>
    public void Show(SystemRegistry reg, Char chr, FlexList _ringVector, GUICallbackDelegate callbackFunction) {
        if (chr == null)
            chr = (Char) _ringVector.CurrentElement();

        // Hands the character, ring and callback to the base panel before any of this page's
        // objects are touched.
        base.Show(reg, chr, _ringVector, callbackFunction);

        // Switches the shared tab sprite to the TAB_STATS frame sequence.
        tabCharacter.SetFrameSequence(TAB_STATS);

        // Sprites and fonts must exist before InitEntriesDerived writes into them, so creation
        // comes first on the first call only.
        if (!flagSubInitialized) {
            CreateEntriesDerived();
            flagSubInitialized = true;
        }

        // Each opening starts with no selection, so the explanation area shows the class ability
        // and both cursors are hidden.
        selectedItem = -1;
        InitEntriesDerived(chr);

        // Focus levels can only be changed for a character in the pool; otherwise the three
        // buttons are hidden, and OnClicked also checks IsInPool before testing them.
        if (chr.IsInPool()) {
            btnResetAll.SetActive(true);
            btnPlus.SetActive(true);
            btnMinus.SetActive(true);
        }
        else {
            btnResetAll.SetActive(false);
            btnPlus.SetActive(false);
            btnMinus.SetActive(false);
        }
    }


    /// <summary>
    /// Refreshes this page for chr through the base class hook; it clears the selection as Show
    /// does, without rebuilding any objects.
    /// </summary>
    protected override void InitCallbackFromParent(Char chr) {        
        selectedItem = -1;
        InitEntriesDerived(chr);
    }


    // set the data within all of the entries
    private void CreateEntriesDerived() {

        // Each skill array has exactly four slots, matching the four skill tiles and the index
        // range InitSkills uses.
        fontSkill = new FontBasic[4];
        fontSkillLabel = new FontBasic[4];

        focusSkill = new ScreenSprite[4];
        FRAME_SEQUENCE_FOCUS = new int[][] {
            new int[] {0},
            new int[] {1},
            new int[] {2},
            new int[] {3}
        };

        // warning sprite
        spriteSkillPointWarning = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 4, "skill_warning.png");
        // Parenting every object to the panel makes it follow the panel's transform and active
        // state.
        spriteSkillPointWarning.transform.parent = this.gameObject.transform;
        spriteSkillPointWarning.SetPosition(0.724f, 0.095f, -1f);
        spriteSkillPointWarning.name = "Skill Warning";
        // Starts on the first warning sequence; DisplaySkillWarning replaces it before each
        // showing, and InitEntriesDerived hides the sprite.
        spriteSkillPointWarning.SetFrameSequence(new int[] {0, 1});

        backgroundHeader = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "bg_tile_header.png");
        backgroundHeader.transform.parent = this.gameObject.transform;
        backgroundHeader.SetPosition(0f, 0f, -0.1f);
        backgroundHeader.name = "Background Header";

        // The reset button gets its two-line caption from CheckAndSwitchModeResetSkills and is
        // placed at the x its own GetCenterX returns; minus and plus sit at fixed x positions in
        // the same row at 0.866.
        btnResetAll = mReg.factory.CreateButton(mReg, false);
        btnResetAll.transform.parent = this.gameObject.transform;
        btnResetAll.SetStateBlackAndWhite();
        btnResetAll.SetPosition(btnResetAll.GetCenterX(), 0.866f, -1f);
        btnResetAll.name = "Reset All";

        btnMinus = mReg.factory.CreateButton(mReg, false);
        btnMinus.transform.parent = this.gameObject.transform;
        btnMinus.SetStateBlackAndWhite();
        btnMinus.SetText("-");
        btnMinus.SetPosition(0.285f, 0.866f, -1f);
        btnMinus.name = "Button Minus";

        btnPlus = mReg.factory.CreateButton(mReg, false);
        btnPlus.transform.parent = this.gameObject.transform;
        btnPlus.SetStateBlackAndWhite();
        btnPlus.SetText("+");
        btnPlus.SetPosition(0.580f, 0.866f, -1f);
        btnPlus.name = "Button Plus";

        // Both cursors start hidden and are only moved onto a tile by DisplayCursor.
        cursorStat = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "stats_selected_bg.png");
        cursorStat.transform.parent = this.gameObject.transform;
        cursorStat.SetActive(false);

        cursorSkill = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "skills_selected_bg.png");
        cursorSkill.transform.parent = this.gameObject.transform;
        cursorSkill.SetActive(false);


        // HP and MP use the wider stats_hp_bg tile, which leaves room for the Regen column; the
        // other stats use stats_bg.
        bgStatHP = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "stats_hp_bg.png");
        bgStatHP.transform.parent = this.gameObject.transform;
        bgStatHP.SetPosition(BTN_COL_1, BTN_ROW_1, -0.5f);

        bgStatSP = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "stats_hp_bg.png");
        bgStatSP.transform.parent = this.gameObject.transform;
        bgStatSP.SetPosition(BTN_COL_3, BTN_ROW_1, -0.5f);

        // Column 1 holds Atk, D-Phy, D-Mag and D-Bow under HP; column 2 holds Pow, Crit, Ret and
        // Mov; column 3 holds MP above the four skills.
        bgStatAtk = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "stats_bg.png");
        bgStatAtk.transform.parent = this.gameObject.transform;
        bgStatAtk.SetPosition(BTN_COL_1, BTN_ROW_2, -0.5f);

        bgStatPow = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "stats_bg.png");
        bgStatPow.transform.parent = this.gameObject.transform;
        bgStatPow.SetPosition(BTN_COL_2, BTN_ROW_2, -0.5f);

        bgStatCrit = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "stats_bg.png");
        bgStatCrit.transform.parent = this.gameObject.transform;
        bgStatCrit.SetPosition(BTN_COL_2, BTN_ROW_3, -0.5f);

        bgStatRet = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "stats_bg.png");
        bgStatRet.transform.parent = this.gameObject.transform;
        bgStatRet.SetPosition(BTN_COL_2, BTN_ROW_4, -0.5f);

        bgStatDPhy = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "stats_bg.png");
        bgStatDPhy.transform.parent = this.gameObject.transform;
        bgStatDPhy.SetPosition(BTN_COL_1, BTN_ROW_3, -0.5f);

        bgStatDMag = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "stats_bg.png");
        bgStatDMag.transform.parent = this.gameObject.transform;
        bgStatDMag.SetPosition(BTN_COL_1, BTN_ROW_4, -0.5f);

        bgStatDBow = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "stats_bg.png");
        bgStatDBow.transform.parent = this.gameObject.transform;
        bgStatDBow.SetPosition(BTN_COL_1, BTN_ROW_5, -0.5f);

        bgStatMov = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "stats_bg.png");
        bgStatMov.transform.parent = this.gameObject.transform;
        bgStatMov.SetPosition(BTN_COL_2, BTN_ROW_5, -0.5f);

        bgSkill1 = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "skills_bg.png");
        bgSkill1.transform.parent = this.gameObject.transform;
        bgSkill1.SetPosition(BTN_COL_3, BTN_ROW_2, -0.5f);

        bgSkill2 = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "skills_bg.png");
        bgSkill2.transform.parent = this.gameObject.transform;
        bgSkill2.SetPosition(BTN_COL_3, BTN_ROW_3, -0.5f);

        bgSkill3 = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "skills_bg.png");
        bgSkill3.transform.parent = this.gameObject.transform;
        bgSkill3.SetPosition(BTN_COL_3, BTN_ROW_4, -0.5f);

        bgSkill4 = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "skills_bg.png");
        bgSkill4.transform.parent = this.gameObject.transform;
        bgSkill4.SetPosition(BTN_COL_3, BTN_ROW_5, -0.5f);


        // skill and attribute labels
        FontBasic fontLabel = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontLabel.transform.parent = this.gameObject.transform;
        fontLabel.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontLabel.SetText("HP");
        // Fixed labels are only held in a local; nothing later refers to them, and they stay on
        // screen as children of the panel.
        fontLabel.SetPosition(bgStatHP.GetX() + DIST_COL, bgStatHP.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        fontLabel = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontLabel.transform.parent = this.gameObject.transform;
        fontLabel.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontLabel.SetText("Regen");
        // Regen texts sit 0.178 along x from the tile: for HP that is x = 0.164 + 0.178 = 0.342.
        fontLabel.SetPosition(bgStatHP.GetX() + DIST_COL_REGEN, bgStatHP.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        fontLabel = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontLabel.transform.parent = this.gameObject.transform;
        fontLabel.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontLabel.SetText("MP");
        // The label reads MP although the tile and font fields are named SP.
        fontLabel.SetPosition(bgStatSP.GetX() + DIST_COL, bgStatSP.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        fontLabel = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontLabel.transform.parent = this.gameObject.transform;
        fontLabel.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontLabel.SetText("Regen");
        fontLabel.SetPosition(bgStatSP.GetX() + DIST_COL_REGEN, bgStatSP.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        fontLabel = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontLabel.transform.parent = this.gameObject.transform;
        fontLabel.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontLabel.SetText("Atk");
        fontLabel.SetPosition(bgStatAtk.GetX() + DIST_COL, bgStatAtk.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        fontLabel = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontLabel.transform.parent = this.gameObject.transform;
        fontLabel.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontLabel.SetText("Pow");
        fontLabel.SetPosition(bgStatPow.GetX() + DIST_COL, bgStatPow.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        fontLabel = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontLabel.transform.parent = this.gameObject.transform;
        fontLabel.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontLabel.SetText("Crit");
        fontLabel.SetPosition(bgStatCrit.GetX() + DIST_COL, bgStatCrit.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        fontLabel = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontLabel.transform.parent = this.gameObject.transform;
        fontLabel.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontLabel.SetText("Ret");
        fontLabel.SetPosition(bgStatRet.GetX() + DIST_COL, bgStatRet.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        fontLabel = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontLabel.transform.parent = this.gameObject.transform;
        fontLabel.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontLabel.SetText("Mov");
        fontLabel.SetPosition(bgStatMov.GetX() + DIST_COL, bgStatMov.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        fontLabel = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontLabel.transform.parent = this.gameObject.transform;
        fontLabel.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontLabel.SetText("D-Phy");
        fontLabel.SetPosition(bgStatDPhy.GetX() + DIST_COL, bgStatDPhy.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        fontLabel = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontLabel.transform.parent = this.gameObject.transform;
        fontLabel.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontLabel.SetText("D-Mag");
        fontLabel.SetPosition(bgStatDMag.GetX() + DIST_COL, bgStatDMag.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        fontLabel = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontLabel.transform.parent = this.gameObject.transform;
        fontLabel.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontLabel.SetText("D-Bow");
        fontLabel.SetPosition(bgStatDBow.GetX() + DIST_COL, bgStatDBow.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        // Skill labels get no text or colour here; InitSkills fills and colours them per
        // character.
        fontSkillLabel[0] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontSkillLabel[0].transform.parent = this.gameObject.transform;
        fontSkillLabel[0].SetPosition(bgSkill1.GetX() + DIST_COL, bgSkill1.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        fontSkillLabel[1] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontSkillLabel[1].transform.parent = this.gameObject.transform;
        fontSkillLabel[1].SetPosition(bgSkill2.GetX() + DIST_COL, bgSkill2.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        fontSkillLabel[2] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontSkillLabel[2].transform.parent = this.gameObject.transform;
        fontSkillLabel[2].SetPosition(bgSkill3.GetX() + DIST_COL, bgSkill3.GetY() + DIST_ROW_ATTRIBUTE, -1f);

        fontSkillLabel[3] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_LABELS);
        fontSkillLabel[3].transform.parent = this.gameObject.transform;
        fontSkillLabel[3].SetPosition(bgSkill4.GetX() + DIST_COL, bgSkill4.GetY() + DIST_ROW_ATTRIBUTE, -1f);


        // attribute values
        fontHP = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontHP.transform.parent = this.gameObject.transform;
        // Value fonts are kept in fields because InitEntriesDerived rewrites their text and colour
        // on every refresh.
        fontHP.SetPosition(bgStatHP.GetX() + DIST_COL, bgStatHP.GetY() + DIST_ROW_VALUE, -1f);

        fontHPRegen = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontHPRegen.transform.parent = this.gameObject.transform;
        fontHPRegen.SetPosition(bgStatHP.GetX() + DIST_COL_REGEN, bgStatHP.GetY() + DIST_ROW_VALUE, -1f);

        fontSP = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontSP.transform.parent = this.gameObject.transform;
        fontSP.SetPosition(bgStatSP.GetX() + DIST_COL, bgStatSP.GetY() + DIST_ROW_VALUE, -1f);

        fontSPRegen = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontSPRegen.transform.parent = this.gameObject.transform;
        fontSPRegen.SetPosition(bgStatSP.GetX() + DIST_COL_REGEN, bgStatSP.GetY() + DIST_ROW_VALUE, -1f);

        fontAtk = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontAtk.transform.parent = this.gameObject.transform;
        fontAtk.SetPosition(bgStatAtk.GetX() + DIST_COL, bgStatAtk.GetY() + DIST_ROW_VALUE, -1f);

        fontPow = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontPow.transform.parent = this.gameObject.transform;
        fontPow.SetPosition(bgStatPow.GetX() + DIST_COL, bgStatPow.GetY() + DIST_ROW_VALUE, -1f);

        fontCrit = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontCrit.transform.parent = this.gameObject.transform;
        fontCrit.SetPosition(bgStatCrit.GetX() + DIST_COL, bgStatCrit.GetY() + DIST_ROW_VALUE, -1f);

        fontRet = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontRet.transform.parent = this.gameObject.transform;
        fontRet.SetPosition(bgStatRet.GetX() + DIST_COL, bgStatRet.GetY() + DIST_ROW_VALUE, -1f);

        fontMov = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontMov.transform.parent = this.gameObject.transform;
        fontMov.SetPosition(bgStatMov.GetX() + DIST_COL, bgStatMov.GetY() + DIST_ROW_VALUE, -1f);

        fontDPhy = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontDPhy.transform.parent = this.gameObject.transform;
        fontDPhy.SetPosition(bgStatDPhy.GetX() + DIST_COL, bgStatDPhy.GetY() + DIST_ROW_VALUE, -1f);

        fontDMag = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontDMag.transform.parent = this.gameObject.transform;
        fontDMag.SetPosition(bgStatDMag.GetX() + DIST_COL, bgStatDMag.GetY() + DIST_ROW_VALUE, -1f);

        fontDBow = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontDBow.transform.parent = this.gameObject.transform;
        fontDBow.SetPosition(bgStatDBow.GetX() + DIST_COL, bgStatDBow.GetY() + DIST_ROW_VALUE, -1f);

        fontSkill[0] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontSkill[0].transform.parent = this.gameObject.transform;
        fontSkill[0].SetPosition(bgSkill1.GetX() + DIST_COL, bgSkill1.GetY() + DIST_ROW_VALUE, -1f);

        fontSkill[1] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontSkill[1].transform.parent = this.gameObject.transform;
        fontSkill[1].SetPosition(bgSkill2.GetX() + DIST_COL, bgSkill2.GetY() + DIST_ROW_VALUE, -1f);

        fontSkill[2] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontSkill[2].transform.parent = this.gameObject.transform;
        fontSkill[2].SetPosition(bgSkill3.GetX() + DIST_COL, bgSkill3.GetY() + DIST_ROW_VALUE, -1f);

        fontSkill[3] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        fontSkill[3].transform.parent = this.gameObject.transform;
        fontSkill[3].SetPosition(bgSkill4.GetX() + DIST_COL, bgSkill4.GetY() + DIST_ROW_VALUE, -1f);



        // Focus hint entries
        focusStatHP = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "stats_focus_filling.png");
        focusStatHP.transform.parent = this.gameObject.transform;
        // Fill sprites sit at the tile's y, offset along x by 0.2685 on the wide HP, MP and skill
        // tiles and by 0.1092 on the small stat tiles.
        focusStatHP.SetPosition(bgStatHP.GetX() + 0.2685f, bgStatHP.GetY(), FOCUS_FILL_Z);

        focusStatSP = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "stats_focus_filling.png");
        focusStatSP.transform.parent = this.gameObject.transform;
        focusStatSP.SetPosition(bgStatSP.GetX() + 0.2685f, bgStatSP.GetY(), FOCUS_FILL_Z);

        focusStatAtk = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "stats_focus_filling.png");
        focusStatAtk.transform.parent = this.gameObject.transform;
        focusStatAtk.SetPosition(bgStatAtk.GetX() + 0.1092f, bgStatAtk.GetY(), FOCUS_FILL_Z);

        focusStatPow = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "stats_focus_filling.png");
        focusStatPow.transform.parent = this.gameObject.transform;
        focusStatPow.SetPosition(bgStatPow.GetX() + 0.1092f, bgStatPow.GetY(), FOCUS_FILL_Z);

        focusStatCrit = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "stats_focus_filling.png");
        focusStatCrit.transform.parent = this.gameObject.transform;
        focusStatCrit.SetPosition(bgStatCrit.GetX() + 0.1092f, bgStatCrit.GetY(), FOCUS_FILL_Z);

        focusStatRet = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "stats_focus_filling.png");
        focusStatRet.transform.parent = this.gameObject.transform;
        focusStatRet.SetPosition(bgStatRet.GetX() + 0.1092f, bgStatRet.GetY(), FOCUS_FILL_Z);

        focusStatDPhy = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "stats_focus_filling.png");
        focusStatDPhy.transform.parent = this.gameObject.transform;
        focusStatDPhy.SetPosition(bgStatDPhy.GetX() + 0.1092f, bgStatDPhy.GetY(), FOCUS_FILL_Z);

        focusStatDMag = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "stats_focus_filling.png");
        focusStatDMag.transform.parent = this.gameObject.transform;
        focusStatDMag.SetPosition(bgStatDMag.GetX() + 0.1092f, bgStatDMag.GetY(), FOCUS_FILL_Z);

        focusStatDBow = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "stats_focus_filling.png");
        focusStatDBow.transform.parent = this.gameObject.transform;
        focusStatDBow.SetPosition(bgStatDBow.GetX() + 0.1092f, bgStatDBow.GetY(), FOCUS_FILL_Z);

        focusStatMov = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "stats_focus_filling.png");
        focusStatMov.transform.parent = this.gameObject.transform;
        focusStatMov.SetPosition(bgStatMov.GetX() + 0.1092f, bgStatMov.GetY(), FOCUS_FILL_Z);

        focusSkill[0] = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "stats_focus_filling.png");
        focusSkill[0].transform.parent = this.gameObject.transform;
        focusSkill[0].SetPosition(bgSkill1.GetX() + 0.2685f, bgSkill1.GetY(), FOCUS_FILL_Z);

        focusSkill[1] = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "stats_focus_filling.png");
        focusSkill[1].transform.parent = this.gameObject.transform;
        focusSkill[1].SetPosition(bgSkill2.GetX() + 0.2685f, bgSkill2.GetY(), FOCUS_FILL_Z);

        focusSkill[2] = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "stats_focus_filling.png");
        focusSkill[2].transform.parent = this.gameObject.transform;
        focusSkill[2].SetPosition(bgSkill3.GetX() + 0.2685f, bgSkill3.GetY(), FOCUS_FILL_Z);

        focusSkill[3] = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "stats_focus_filling.png");
        focusSkill[3].transform.parent = this.gameObject.transform;
        focusSkill[3].SetPosition(bgSkill4.GetX() + 0.2685f, bgSkill4.GetY(), FOCUS_FILL_Z);


        // First explanation line, in text colour, for the attribute name, skill description or
        // class ability name.
        focusExplanation = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
        focusExplanation.name = "_explanation";
        focusExplanation.transform.parent = this.gameObject.transform;
        focusExplanation.scale = SCALE_VALUES;
        focusExplanation.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        focusExplanation.SetPosition(EXPLANATION2_Y, EXPLANATION_Y, -1.2f);


        // Second explanation line for the extra skill description or the class ability text;
        // DisplayCursor switches it between green and white.
        focusExplanation2 = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
        focusExplanation2.name = "_explanation2";
        focusExplanation2.transform.parent = this.gameObject.transform;
        // Copies the first line's scale so both lines match.
        focusExplanation2.scale = focusExplanation.scale;
        focusExplanation2.SetColorMaterial(GameConfiguration.COLOR_GREEN);
        focusExplanation2.SetPosition(EXPLANATION2_Y, EXPLANATION2_Y, -1.2f);

    }


    // set the displayed content
    protected void InitEntriesDerived(Char chr) {
        // Refreshes the reset button's caption and mode from charPanelCalledFor, the character the
        // base panel holds, rather than from chr.
        CheckAndSwitchModeResetSkills();
		// Hides any warning left visible from a previous click.
		spriteSkillPointWarning.SetActive( false );

        // stats        
        fontHP.SetText(chr.GetHP() + "/" + chr.GetHPMax());
        // Numbers become text by concatenation: HP and MP show current/max, regen, power and move
        // range the bare number.
        fontHPRegen.SetText(chr.GetHPRegen() + "");

        fontSP.SetText(chr.GetMP() + "/" + chr.GetMPMax());
        fontSPRegen.SetText(chr.GetMPRegen() + "");

        // Attack shows its number and type text separated by a space; crit, retaliate and the
        // three defences end in a percent sign.
        fontAtk.SetText(chr.GetAtk() + " " + chr.GetAtkTypeText());

        fontPow.SetText(chr.GetPow() + "");
        fontCrit.SetText(chr.GetCritChance() + "%");
        fontRet.SetText(chr.GetRetaliate() + "%");

        fontDPhy.SetText(chr.GetDefPhy() + "%");
        fontDMag.SetText(chr.GetDefMag() + "%");
        fontDBow.SetText(chr.GetDefBow() + "%");

        fontMov.SetText(chr.GetMovRange() + "");

        // colorize the values that are being buffed
        fontAtk.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.ATK));
        // Like Atk above, the eight buffable values take their colour from GetColorBasedOnBuff on
        // every refresh; HP, MP and regen texts keep the colour they were created with.
        fontPow.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.POW));
        fontCrit.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.CRIT));
        fontRet.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.RETALIATE));

        fontDPhy.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.DPHY));
        fontDMag.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.DMAG));
        fontDBow.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.DBOW));

        fontMov.SetColorMaterial(GetColorBasedOnBuff(chr, Attributes.MOV_RG));



        // focus
        focusStatHP.SetFrameSequence(FRAME_SEQUENCE_FOCUS[chr.focus.GetLevel(Attributes.HP_MAX)]);
        // Like HP above, each fill sprite shows the frame for the character's focus level in that
        // attribute; the level indexes FRAME_SEQUENCE_FOCUS directly.
        focusStatSP.SetFrameSequence(FRAME_SEQUENCE_FOCUS[chr.focus.GetLevel(Attributes.MP_MAX)]);
        focusStatAtk.SetFrameSequence(FRAME_SEQUENCE_FOCUS[chr.focus.GetLevel(Attributes.ATK)]);
        focusStatPow.SetFrameSequence(FRAME_SEQUENCE_FOCUS[chr.focus.GetLevel(Attributes.POW)]);
        focusStatCrit.SetFrameSequence(FRAME_SEQUENCE_FOCUS[chr.focus.GetLevel(Attributes.CRIT)]);
        focusStatRet.SetFrameSequence(FRAME_SEQUENCE_FOCUS[chr.focus.GetLevel(Attributes.RETALIATE)]);
        focusStatDPhy.SetFrameSequence(FRAME_SEQUENCE_FOCUS[chr.focus.GetLevel(Attributes.DPHY)]);
        focusStatDMag.SetFrameSequence(FRAME_SEQUENCE_FOCUS[chr.focus.GetLevel(Attributes.DMAG)]);
        focusStatDBow.SetFrameSequence(FRAME_SEQUENCE_FOCUS[chr.focus.GetLevel(Attributes.DBOW)]);
        focusStatMov.SetFrameSequence(FRAME_SEQUENCE_FOCUS[chr.focus.GetLevel(Attributes.MOV_RG)]);
        focusSkill[0].SetFrameSequence(FRAME_SEQUENCE_FOCUS[chr.focus.GetLevel(Attributes.SKILL_1)]);
        focusSkill[1].SetFrameSequence(FRAME_SEQUENCE_FOCUS[chr.focus.GetLevel(Attributes.SKILL_2)]);
        focusSkill[2].SetFrameSequence(FRAME_SEQUENCE_FOCUS[chr.focus.GetLevel(Attributes.SKILL_3)]);
        focusSkill[3].SetFrameSequence(FRAME_SEQUENCE_FOCUS[chr.focus.GetLevel(Attributes.SKILL_4)]);

        // InitSkills runs before DisplayCursor so the skill texts are current; DisplayCursor then
        // redraws the explanation and cursor for the kept selection, or the class ability when
        // selectedItem is -1.
        InitSkills(chr);
        DisplayCursor(selectedItem);
    }


    /// <summary>
    /// Maps the buff total for one attribute to a font colour material. A positive total gives
    /// COLOR_BLUE, a negative total gives COLOR_RED, and zero gives COLOR_WHITE, the normal
    /// colour. Buffs are looked up by the character's first name.
    /// </summary>
    private int GetColorBasedOnBuff(Char chr, byte attrib) {
        int buffAmount = mReg.buffList.GetBuffAmount(chr.GetFirstName(), attrib);

        if (buffAmount > 0)
            return GameConfiguration.COLOR_BLUE;
        else if (buffAmount < 0)
            return GameConfiguration.COLOR_RED;

        return GameConfiguration.COLOR_WHITE;
    }


    /// <summary>
    /// Fills the skill slots from chr.spmId and chr.spmLvl, read in parallel by index; each index
    /// also selects a label, value font and fill sprite, of which there are four, so spmId may hold
    /// at most four entries.
    /// </summary>
    private void InitSkills(Char chr) {
        // Per-skill data looked up by id, giving the required level and MP cost.
        SPMMiniList spmmini = chr.GetSPMMiniList();

        noOfSkills = chr.spmId.Length;
        for (int i = 0; i < noOfSkills; i++) {
            // An id of 0 or below marks an empty slot: both texts are cleared and the fill sprite
            // hidden.
            if (chr.spmId[i] <= 0) {
                fontSkillLabel[i].SetText(string.Empty);
                fontSkill[i].SetText(string.Empty);
                focusSkill[i].SetActive(false);
            }
            else {
                // Both objects come from the same id: the mini entry gives the level requirement
                // and MP cost, the factory-built skill gives the name.
                SPMMini temp = spmmini.GetMiniSpm(chr.spmId[i]);
                SPM newSkill = SPMFactory.Create(mReg, chr.spmId[i]);

                // colorize it
                if (chr.GetLvl() >= temp.reqLvl) {
                    // Usable at the character's level: normal colours and the MP cost, shown for
                    // example as 12 MP.
                    fontSkillLabel[i].SetColorMaterial(GameConfiguration.COLOR_TEXT);
                    fontSkill[i].SetColorMaterial(GameConfiguration.COLOR_WHITE);
                    fontSkill[i].SetText(temp.GetMP(chr) + " MP");
                }
                else {
                    // Below the required level, label and value turn dark grey and the value names
                    // the level, for example Available at Lv.10 for a requirement of 10.
                    fontSkillLabel[i].SetColorMaterial(GameConfiguration.COLOR_GREY_DARK);
                    fontSkill[i].SetColorMaterial(GameConfiguration.COLOR_GREY_DARK);
                    fontSkill[i].SetText("Available at Lv." + temp.reqLvl);
                }

                // If the factory returns null the slot is shown as empty, overriding the texts set
                // just above.
                if (newSkill == null) {
                    fontSkillLabel[i].SetText(string.Empty);
                    fontSkill[i].SetText(string.Empty);
                    focusSkill[i].SetActive(false);
                }
                else {
                    string s = newSkill.GetName(chr);
                    // A positive slot level is appended, so level 2 of a skill shows its name
                    // followed by +2.
                    if (chr.spmLvl[i] > 0) s = s + " +" + chr.spmLvl[i];
                    fontSkillLabel[i].SetText(s);
                    focusSkill[i].SetActive(true);
                }
            }
        }
    }


    /// <summary>
    /// Asks the focus data whether any points are spent, sets modeResetSkills to match and captions
    /// Reset All with two lines, Reset or Distribute above Skill Points.
    /// </summary>
    protected void CheckAndSwitchModeResetSkills() {
        if (charPanelCalledFor.focus.AreFocusPointsUsed(charPanelCalledFor)) {
            modeResetSkills = true;
            btnResetAll.SetText("Reset", "Skill Points");
        }
        else {
            modeResetSkills = false;
            btnResetAll.SetText("Distribute", "Skill Points");
        }        
    }


    /// <summary>
    /// Handles one click. Button tests apply only to a character in the pool; tile tests always
    /// run, so selection and explanations work for any character. Each test is separate, so a point
    /// inside several hit areas triggers each of them in turn.
    /// </summary>
    protected override void OnClicked(Vector3 mousePosition) {
        // remove/restore skill points
        if (charPanelCalledFor.IsInPool()) {
            if (btnResetAll.HitTest(mousePosition)) {
                // Any exception from the sound manager is swallowed, so a failed sound never stops
                // the click from taking effect.
                try { mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK); } catch { }
    
                // The mode decides whether ResetAll or DistributeFocusPoints is applied to the
                // character's focus data.
                if (modeResetSkills)
                    charPanelCalledFor.focus.ResetAll(charPanelCalledFor);
                else
                    charPanelCalledFor.focus.DistributeFocusPoints(charPanelCalledFor);

                // After a focus change HP and MP are refilled to the new maxima, then this page
                // and the base panel's entries are redrawn.
                charPanelCalledFor.SetHP(charPanelCalledFor.GetHPMax());
                charPanelCalledFor.SetMP(charPanelCalledFor.GetMPMax());

                InitEntriesDerived(charPanelCalledFor);
                InitEntries(charPanelCalledFor);
                CheckAndSwitchModeResetSkills();
            }

            // Minus plays the click sound whether or not a level is removed.
            if (btnMinus.HitTest(mousePosition)) {
                try { mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK); } catch { }
                
                // The -1 check short-circuits, so DecLevel is never called without a selection;
                // nothing is redrawn when DecLevel returns false.
                if ( (selectedItem != -1) &&  (charPanelCalledFor.focus.DecLevel(charPanelCalledFor, selectedItem)) ) {
                    charPanelCalledFor.SetHP(charPanelCalledFor.GetHPMax());
                    charPanelCalledFor.SetMP(charPanelCalledFor.GetMPMax());

                    InitEntriesDerived(charPanelCalledFor);
                    InitEntries(charPanelCalledFor);
                    CheckAndSwitchModeResetSkills();
                }
            }

            if (btnPlus.HitTest(mousePosition)) {
                try { mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK); } catch { }

                // Without a selection plus only plays the sound.
                if (selectedItem != -1) {
                    // IncLevel returns true on success; on failure with the level still below
                    // LEVEL_3, the cost of the next level is computed and shown as a warning. At
                    // LEVEL_3 a failure gives no feedback.
                    if (charPanelCalledFor.focus.IncLevel(charPanelCalledFor, selectedItem)) {
                        charPanelCalledFor.SetHP(charPanelCalledFor.GetHPMax());
                        charPanelCalledFor.SetMP(charPanelCalledFor.GetMPMax());

                        InitEntriesDerived(charPanelCalledFor);
                        InitEntries(charPanelCalledFor);
                        CheckAndSwitchModeResetSkills();
                    }
                    else if (charPanelCalledFor.focus.GetLevel(selectedItem) < FocusManager.LEVEL_3) {
                        // CalcFP takes the current and the next level, so an entry at level 1 asks
                        // for the points needed to go from 1 to 2.
                        int requiredFP = charPanelCalledFor.focus.CalcFP(charPanelCalledFor.focus.GetLevel(selectedItem), charPanelCalledFor.focus.GetLevel(selectedItem) + 1);

                        // A warning is only started when none is visible, so repeated clicks do
                        // not start more coroutines on the same sprite while it shows.
                        if (spriteSkillPointWarning.gameObject.activeInHierarchy == false)
                            StartCoroutine(DisplaySkillWarning(requiredFP));                        
                    }
                }
            }
        }

        // Stats
        if (bgStatHP.HitTest(mousePosition)) {
            // Each tile selects its attribute code; DisplayCursor stores it in selectedItem and
            // moves the matching cursor.
            DisplayCursor(Attributes.HP_MAX);
        }

        if (bgStatSP.HitTest(mousePosition)) {
            DisplayCursor(Attributes.MP_MAX);
        }

        if (bgStatAtk.HitTest(mousePosition)) {
            DisplayCursor(Attributes.ATK);
        }

        if (bgStatPow.HitTest(mousePosition)) {
            DisplayCursor(Attributes.POW);
        }

        if (bgStatCrit.HitTest(mousePosition)) {
            DisplayCursor(Attributes.CRIT);
        }

        if (bgStatMov.HitTest(mousePosition)) {
            DisplayCursor(Attributes.MOV_RG);
        }
        
        if (bgStatDPhy.HitTest(mousePosition)) {
            DisplayCursor(Attributes.DPHY);
        }

        if (bgStatDMag.HitTest(mousePosition)) {
            DisplayCursor(Attributes.DMAG);
        }

        if (bgStatDBow.HitTest(mousePosition)) {
            DisplayCursor(Attributes.DBOW);
        }

        if (bgStatRet.HitTest(mousePosition)) {
            DisplayCursor(Attributes.RETALIATE);
        }

        // Skills
        if (bgSkill1.HitTest(mousePosition)) {
            // Skill tiles select SKILL_1 to SKILL_4; an empty slot is rejected inside
            // DisplayCursor and the old selection kept.
            DisplayCursor(Attributes.SKILL_1);
        }

        if (bgSkill2.HitTest(mousePosition)) {
            DisplayCursor(Attributes.SKILL_2);
        }

        if (bgSkill3.HitTest(mousePosition)) {
            DisplayCursor(Attributes.SKILL_3);
        }

        if (bgSkill4.HitTest(mousePosition)) {
            DisplayCursor(Attributes.SKILL_4);
        }
    }


    /// <summary>
    /// Coroutine started from OnClicked: shows the warning for the missing cost, waits 1.45 seconds
    /// of scaled game time, then hides it.
    /// </summary>
    private IEnumerator DisplaySkillWarning(int requiredFP) {
        // Row requiredFP - 1: a cost of 2 picks {0, 2}; only costs 1 to 3 have a row.
        spriteSkillPointWarning.SetFrameSequence(FRAME_SEQUENCE_SKILL_WARNING[requiredFP - 1]);
        spriteSkillPointWarning.SetActive(true);

        yield return new WaitForSeconds(1.45f);

        spriteSkillPointWarning.SetActive(false);
    }


    /// <summary>
    /// Shows what a selection means and highlights its tile. -1 shows the class ability with both
    /// cursors hidden and leaves selectedItem as it is; any other value becomes selectedItem unless
    /// it is an empty skill slot.
    /// </summary>
    private void DisplayCursor(int selection) {
        if (selection == -1) {
            focusExplanation.SetColorMaterial(GameConfiguration.COLOR_TEXT);
            focusExplanation2.SetColorMaterial(GameConfiguration.COLOR_WHITE);

            // Shows Class Ability: followed by the ability name, with its description below in
            // white.
            focusExplanation.SetText("Class Ability: " + charPanelCalledFor.GetClassAbilityName());
            focusExplanation2.SetText(charPanelCalledFor.GetClassAbilityDescription());

            // Each line is moved to the x its own GetCenterX returns, keeping its y; this comes
            // after SetText, so the new text is in place when the position is computed.
            focusExplanation.SetPosition(focusExplanation.GetCenterX(), focusExplanation.GetY(), -1.2f);
            focusExplanation2.SetPosition(focusExplanation2.GetCenterX(), focusExplanation2.GetY(), -1.2f);

            cursorStat.SetActive(false);
            cursorSkill.SetActive(false);
            return;
        }

        focusExplanation.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        focusExplanation2.SetColorMaterial(GameConfiguration.COLOR_GREEN);

        // Keeps the old selection so an empty skill slot can restore it.
        int tempSelected = selectedItem;
        selectedItem = selection;

        int spmId = 0;
        // The skill branch relies on SKILL_1 to SKILL_4 being at or above SKILL_1 and every stat
        // code being below it; the switch maps them to spmId slots 0 to 3.
        if (selectedItem >= Attributes.SKILL_1) {   // skills
            switch(selectedItem) {
                case Attributes.SKILL_1:
                    spmId = charPanelCalledFor.spmId[0];
                    break;
                case Attributes.SKILL_2:
                    spmId = charPanelCalledFor.spmId[1];
                    break;
                case Attributes.SKILL_3:
                    spmId = charPanelCalledFor.spmId[2];
                    break;
                case Attributes.SKILL_4:
                    spmId = charPanelCalledFor.spmId[3];
                    break;
            }

            // An empty skill slot (id 0), or an id the factory cannot create, cannot be selected:
            // the text is cleared and the old selection and cursor are left as they were.
            SPM spm = (spmId == 0) ? null : SPMFactory.Create(mReg, spmId);
            if (spm == null) {
                selectedItem = tempSelected;
                focusExplanation.SetText(string.Empty);
                focusExplanation2.SetText(string.Empty);
                return;
            }

            // A valid skill uses the skill cursor and both description lines, wrapped at
            // EXPLANATION_WIDTH.
            cursorStat.SetActive(false);
            cursorSkill.SetActive(true);
            focusExplanation.SetText(spm.GetDescription(charPanelCalledFor), EXPLANATION_WIDTH, 0);
            focusExplanation2.SetText(spm.GetDescription2(charPanelCalledFor), EXPLANATION_WIDTH, 0);
        }
        else if ((selectedItem == Attributes.HP_MAX) || (selectedItem == Attributes.MP_MAX)) { // hp/sp are treated as "skills"
            // HP and MP sit on the wide tiles, so they take the skill-sized cursor, and show only
            // the attribute name.
            cursorStat.SetActive(false);
            cursorSkill.SetActive(true);
            focusExplanation.SetText((Attributes.GetName(selectedItem)), EXPLANATION_WIDTH, 0);
            focusExplanation2.SetText(string.Empty);
        }
        else {
            // Other stats use the small cursor and show only the attribute name, with the second
            // line cleared.
            cursorStat.SetActive(true);
            cursorSkill.SetActive(false);
            focusExplanation.SetText((Attributes.GetName(selectedItem)), EXPLANATION_WIDTH, 0);
            focusExplanation2.SetText(string.Empty);
        }

        focusExplanation.SetPosition(focusExplanation.GetCenterX(), focusExplanation.GetY(), -1.2f);
        focusExplanation2.SetPosition(focusExplanation2.GetCenterX(), focusExplanation2.GetY(), -1.2f);

        // Moves the cursor activated above onto the selected tile at depth -0.8, between the tile
        // and text depths. A code with no case leaves both cursors where they were.
        switch (selectedItem) {
            case Attributes.HP_MAX:     cursorSkill.SetPosition(bgStatHP.GetX(), bgStatHP.GetY(), -0.8f); break;
            case Attributes.MP_MAX:     cursorSkill.SetPosition(bgStatSP.GetX(), bgStatSP.GetY(), -0.8f); break;

            case Attributes.ATK:    cursorStat.SetPosition(bgStatAtk.GetX(), bgStatAtk.GetY(), -0.8f); break;
            case Attributes.POW:    cursorStat.SetPosition(bgStatPow.GetX(), bgStatPow.GetY(), -0.8f); break;
            case Attributes.CRIT:   cursorStat.SetPosition(bgStatCrit.GetX(), bgStatCrit.GetY(), -0.8f); break;
            case Attributes.MOV_RG:    cursorStat.SetPosition(bgStatMov.GetX(), bgStatMov.GetY(), -0.8f); break;
            case Attributes.DPHY:   cursorStat.SetPosition(bgStatDPhy.GetX(), bgStatDPhy.GetY(), -0.8f); break;
            case Attributes.DMAG:   cursorStat.SetPosition(bgStatDMag.GetX(), bgStatDMag.GetY(), -0.8f); break;
            case Attributes.DBOW:   cursorStat.SetPosition(bgStatDBow.GetX(), bgStatDBow.GetY(), -0.8f); break;
            case Attributes.RETALIATE:    cursorStat.SetPosition(bgStatRet.GetX(), bgStatRet.GetY(), -0.8f); break;

            case Attributes.SKILL_1:    cursorSkill.SetPosition(bgSkill1.GetX(), bgSkill1.GetY(), -0.8f); break;
            case Attributes.SKILL_2:    cursorSkill.SetPosition(bgSkill2.GetX(), bgSkill2.GetY(), -0.8f); break;
            case Attributes.SKILL_3:    cursorSkill.SetPosition(bgSkill3.GetX(), bgSkill3.GetY(), -0.8f); break;
            case Attributes.SKILL_4:    cursorSkill.SetPosition(bgSkill4.GetX(), bgSkill4.GetY(), -0.8f); break;
        }
    }


    /// <summary>
    /// Opens a yes/no dialog asking whether to pay the training fee; the text shows the cost, the
    /// party's silver and the trainer's display name, and the answer goes to CallbackTraining.
    /// </summary>
    private void Train(Char chr, Char chrTrainer) {
        int cost = chr.CalcTrainingFee();
        mReg.game.dlgYesNo.Show(mReg, "", "Pay " + cost + " silver for level up?^^Party Silver: " + Char.GetSilver() + "^Trainer: " + chrTrainer.GetDisplayName(), new GUICallbackDelegate(CallbackTraining));
    }


    /// <summary>
    /// Handles the dialog answer; any answer but yes does nothing. The fee is recomputed from
    /// charPanelCalledFor rather than carried over from Train, and checked against the current
    /// silver before anything changes.
    /// </summary>
    public void CallbackTraining(int choice) {
        if (choice == DlgYesNo.RESPONSE_YES) {
            int cost = charPanelCalledFor.CalcTrainingFee();
            // Short of silver, a message box is shown and nothing is paid or changed.
            if (Char.GetSilver() < cost) {
                mReg.game.ShowMessageBox("Info", "Not enough silver for training.");
                return;
            }
            
            try { mReg.mgrSound.PlaySound(GameConfiguration.SOUND_CASH_REGISTER); } catch { }
            // Pays first, then sets experience to the value GetExpForNextLvl returns before
            // calling DoLvlUp(true) and Rest.
            Char.SetSilver(Char.GetSilver() - cost);
            charPanelCalledFor.SetExp(charPanelCalledFor.GetExpForNextLvl());
            charPanelCalledFor.DoLvlUp(true);
            charPanelCalledFor.Rest();
            // Here the base entries are redrawn before this page, the reverse of the order used
            // after focus changes.
            InitEntries(charPanelCalledFor);
            InitEntriesDerived(charPanelCalledFor);
        }
    }
}
