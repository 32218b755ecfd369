/*
 * Draws the inventory tab of the character panel. It has four equipment rows for amulet, armor,
 * weapon and boots, each with an icon, a name, a stats line, an optional ability description, an
 * unequip icon and an arrow shown when the inventory holds a better item, plus Optimize and
 * Unequip All buttons. Show builds the sprites and fonts once through CreateEntriesDerived and
 * then redraws them with InitEntriesDerived, which first calls DetermineEquippedItems to fill the
 * item fields and better-item flags that the drawing reads. OnClicked either opens the item
 * equipping panel, hiding this panel until CallbackPanelItemEquipping redraws and reactivates it,
 * or calls the item manager directly and redraws at once.
 */
using UnityEngine;

public class PanelCharacterInv : PanelCharacters {
    /// <summary>
    /// Layout values passed to SetPosition and to the font factory; SCALE_NAMES sizes the item name
    /// fonts and SCALE_VALUES the stats fonts.
    /// </summary>
    private const float SCALE_NAMES = 0.9f;
    private const float SCALE_VALUES = 0.82f;
    private const float offsetX = 0.03f;
    private const float COL_AVATAR_IMG = 0.1586f;
    private const float ROW_AVATAR_IMG = 0.26f;
    private const float INPUT_OFFSET_X = -0.01f;
    private const float COL_ITEM_DEFAULT = 0.222f;
    private const float COL_ITEM_WEAPON = 0.32f;
    private const float COL_ITEM_REMOVE = 0.125f;
    private const float COL_TEXT = 0.44f;
    /// <summary>
    /// Each slot row lies ROW_DIFF past the previous one: 0.2695 + 0.1435 = 0.413, then 0.5565,
    /// then 0.7, giving ROW_1 to ROW_4, which hold amulet, armor, weapon and boots in that order.
    /// </summary>
    private const float ROW_DIFF = 0.1435f;
    private const float ROW_1 = 0.2695f;
    private const float ROW_2 = 0.413f;
    private const float ROW_3 = 0.55649996f;
    private const float ROW_4 = 0.6999999f;
    /// <summary>
    /// Each ROW_n_UP_DOWN equals ROW_n plus ROW_UP_DOWN_DIFF, for example 0.2695 + 0.04 = 0.3095
    /// for ROW_1_UP_DOWN, and gives the y of that row's better-item arrow.
    /// </summary>
    private const float ROW_UP_DOWN_DIFF = 0.04f;
    private const float COL_UP_DOWN_DIFF = 0.015f;
    private const float ROW_1_UP_DOWN = 0.30949998f;
    private const float ROW_2_UP_DOWN = 0.45299998f;
    private const float ROW_3_UP_DOWN = 0.5965f;
    private const float ROW_4_UP_DOWN = 0.73999995f;
    /// <summary>
    /// Text y values are offsets from the row: names sit at row + 0.025, stats at row + 0.067, or
    /// at row + 0.0455 when the stats line is replaced by the single "available in inventory"
    /// message.
    /// </summary>
    private const float NAME_Y_OFFSET = 0.025f;
    private const float ATTRIB_Y_OFFSET_MIDDLE = 0.0455f;
    private const float ATTRIB_Y_OFFSET = 0.067f;
    private const float UNEQUIP_X_OFFSET = 0.12f;
    private const float UNEQUIP_Y_OFFSET = 0.078f;
    private const bool DEBUG_INPUT = false;

    private ScreenSprite backgroundHeader;
    private Button btnOptimize;
    private Button btnRemoveAll;
    private ScreenSprite equipSlots;
    private ScreenSprite bgWeapon;
    private ScreenSprite bgArmor;
    private ScreenSprite bgAmulet;
    private ScreenSprite bgBoots;
    private ScreenSprite iconWeapon;
    private ScreenSprite iconArmor;
    private ScreenSprite iconAmulet;
    private ScreenSprite iconBoots;
    private ScreenSprite iconRemoveWeapon;
    private ScreenSprite iconRemoveArmor;
    private ScreenSprite iconRemoveAmulet;
    private ScreenSprite iconRemoveBoots;
    private ScreenSprite spriteUpDownWeapon;
    private ScreenSprite spriteUpDownArmor;
    private ScreenSprite spriteUpDownAmulet;
    private ScreenSprite spriteUpDownBoots;
    private FontBasic fontWeaponName;
    private FontBasic fontArmorName;
    private FontBasic fontAmuletName;
    private FontBasic fontBootsName;
    private FontBasic fontWeaponAttributes;
    private FontBasic fontArmorAttributes;
    private FontBasic fontAmuletAttributes;
    private FontBasic fontBootsAttributes;
    private FontBasic fontWeaponAbilityDescription;
    private FontBasic fontArmorAbilityDescription;
    private FontBasic fontAmuletAbilityDescription;
    private FontBasic fontBootsAbilityDescription;
    /// <summary>
    /// Items found in the unit's four equipment slots by the last DetermineEquippedItems call; null
    /// marks an empty slot everywhere in the drawing code.
    /// </summary>
    private Item itemWeapon;
    private Item itemArmor;
    private Item itemAmulet;
    private Item itemBoots;
    /// <summary>
    /// Set by DetermineEquippedItems; true only when the inventory's best pick for the slot exists
    /// and differs from the equipped item, and always false for units that are not allies.
    /// </summary>
    private bool flagBetterWeaponInInventory;
    private bool flagBetterArmorInInventory;
    private bool flagBetterAmuletInInventory;
    private bool flagBetterBootsInInventory;
    /// <summary>
    /// Guards the one-time creation in Show; until it is set, every sprite, font and button field
    /// is null, so InitEntriesDerived must not run before CreateEntriesDerived.
    /// </summary>
    private bool flagSubInitialized;


    /// <summary>
    /// Distance of each ability description from the y its stats font reports after positioning.
    /// </summary>
    private float ABILTIY_DESCRIPTION_Y_OFFEST = 0.04f;
    /// <summary>
    /// Name text shown for a usable slot that holds no item.
    /// </summary>
    private static string ITEM_NONE = string.Empty;

    /// <summary>
    /// Runs the base panel's Show first so its state, including charPanelCalledFor and
    /// tabCharacter, is ready, then selects the inventory tab frame. Children are created only on
    /// the first call; every call redraws the slots for chr.
    /// </summary>
    public void Show(SystemRegistry reg, Char chr, FlexList _ringVector, GUICallbackDelegate callbackFunction) {
        base.Show(reg, chr, _ringVector, callbackFunction);
        this.tabCharacter.SetFrameSequence(PanelCharacters.TAB_INV);
        if (!this.flagSubInitialized) {
            CreateEntriesDerived();
            this.flagSubInitialized = true;
        }
        InitEntriesDerived(chr);
    }

    /// <summary>
    /// Redraws the four slots for chr when the base class asks for a refresh; this needs
    /// CreateEntriesDerived to have run, since the redraw uses the created sprites and fonts.
    /// </summary>
    protected override void InitCallbackFromParent(Char chr) {
        InitEntriesDerived(chr);
    }

    /// <summary>
    /// Creates and parents every sprite, font and button of the tab. Each child is parented to this
    /// panel's GameObject, so hiding the panel hides them all. Positions that never change are set
    /// here; stats and description positions are set on each redraw.
    /// </summary>
    private void CreateEntriesDerived() {
        this.backgroundHeader = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "bg_tile_header_inv.png");
        this.backgroundHeader.transform.parent = this.gameObject.transform;
        this.backgroundHeader.SetPosition(0.0f, 0.0f, -0.1f);
        this.backgroundHeader.name = "Background Header";
        // A two-frame sheet of the avatar doll; InitEntriesDerived picks frame 1 or 0 from the
        // unit's gender value.
        this.equipSlots = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 2, 1, "equip_slots.png");
        this.equipSlots.transform.parent = this.gameObject.transform;
        this.equipSlots.SetPosition(COL_AVATAR_IMG, ROW_AVATAR_IMG, -0.5f);
        this.equipSlots.name = "Avatar doll";

        // These backgrounds are made invisible, yet OnClicked hit-tests them, so they act as the
        // click areas that open the item picker for each row.
        this.bgAmulet = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "equip_bg.png");
        this.bgAmulet.transform.parent = this.gameObject.transform;
        this.bgAmulet.SetPosition(0.212f, ROW_1, -0.5f);
        this.bgAmulet.SetInvisible(true);
        this.bgArmor = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "equip_bg.png");
        this.bgArmor.transform.parent = this.gameObject.transform;
        this.bgArmor.SetPosition(0.212f, ROW_2, -0.5f);
        this.bgArmor.SetInvisible(true);
        this.bgWeapon = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "equip_bg.png");
        this.bgWeapon.transform.parent = this.gameObject.transform;
        this.bgWeapon.SetPosition(0.212f, ROW_3, -0.5f);
        this.bgWeapon.SetInvisible(true);
        this.bgBoots = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "equip_bg.png");
        this.bgBoots.transform.parent = this.gameObject.transform;
        this.bgBoots.SetPosition(0.212f, ROW_4, -0.5f);
        this.bgBoots.SetInvisible(true);

        // Item icons share one sprite sheet; InitEntriesDerived replaces the first frame on each
        // redraw. The weapon icon alone uses COL_ITEM_WEAPON, 0.32, instead of the 0.222 used by
        // the other three.
        this.iconAmulet = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 6, 11, "items.png", 1);
        this.iconAmulet.transform.parent = this.gameObject.transform;
        this.iconAmulet.SetPosition(COL_ITEM_DEFAULT, ROW_1, -1);
        this.iconArmor = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 6, 11, "items.png", 1);
        this.iconArmor.transform.parent = this.gameObject.transform;
        this.iconArmor.SetPosition(COL_ITEM_DEFAULT, ROW_2, -1);
        this.iconWeapon = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 6, 11, "items.png", 1);
        this.iconWeapon.transform.parent = this.gameObject.transform;
        this.iconWeapon.SetPosition(COL_ITEM_WEAPON, ROW_3, -1);
        this.iconBoots = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 6, 11, "items.png", 1);
        this.iconBoots.transform.parent = this.gameObject.transform;
        this.iconBoots.SetPosition(COL_ITEM_DEFAULT, ROW_4, -1);

        //individual remove item sprites
        this.iconRemoveAmulet = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "dlg_no.png", 0.5f);
        this.iconRemoveAmulet.transform.parent = this.gameObject.transform;
        // Remove icons sit 0.026 past their row's y at z -1.1, one tenth apart in depth from the
        // item icons at z -1 they overlap.
        this.iconRemoveAmulet.SetPosition(COL_ITEM_REMOVE, ROW_1 + 0.026f, -1.1f);
        this.iconRemoveArmor = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "dlg_no.png", 0.5f);
        this.iconRemoveArmor.transform.parent = this.gameObject.transform;
        this.iconRemoveArmor.SetPosition(COL_ITEM_REMOVE, ROW_2 + 0.026f, -1.1f);
        this.iconRemoveWeapon = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "dlg_no.png", 0.5f);
        this.iconRemoveWeapon.transform.parent = this.gameObject.transform;
        this.iconRemoveWeapon.SetPosition(COL_ITEM_REMOVE, ROW_3 + 0.026f, -1.1f);
        this.iconRemoveBoots = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "dlg_no.png", 0.5f);
        this.iconRemoveBoots.transform.parent = this.gameObject.transform;
        this.iconRemoveBoots.SetPosition(COL_ITEM_REMOVE, ROW_4 + 0.026f, -1.1f);

        // The arrow sheet has two frames and frame 1 is fixed for all four arrows;
        // InitEntriesDerived hides them and shows one only for a slot with a better item.
        this.spriteUpDownAmulet = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 2, 1, "up_down.png", 1);
        this.spriteUpDownAmulet.transform.parent = this.gameObject.transform;
        this.spriteUpDownAmulet.SetFrameSequence(new[] {
            1
        });
        this.spriteUpDownArmor = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 2, 1, "up_down.png", 1);
        this.spriteUpDownArmor.transform.parent = this.gameObject.transform;
        this.spriteUpDownArmor.SetFrameSequence(new[] {
            1
        });
        this.spriteUpDownWeapon = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 2, 1, "up_down.png", 1);
        this.spriteUpDownWeapon.transform.parent = this.gameObject.transform;
        this.spriteUpDownWeapon.SetFrameSequence(new[] {
            1
        });
        this.spriteUpDownBoots = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 2, 1, "up_down.png", 1);
        this.spriteUpDownBoots.transform.parent = this.gameObject.transform;
        this.spriteUpDownBoots.SetFrameSequence(new[] {
            1
        });

        // Name fonts are placed once, at COL_TEXT and row + NAME_Y_OFFSET, because their position
        // never depends on the slot's contents.
        this.fontAmuletName = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_NAMES);
        this.fontAmuletName.transform.parent = this.gameObject.transform;
        this.fontAmuletName.SetPosition(COL_TEXT, ROW_1 + NAME_Y_OFFSET, -1);
        this.fontArmorName = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_NAMES);
        this.fontArmorName.transform.parent = this.gameObject.transform;
        this.fontArmorName.SetPosition(COL_TEXT, ROW_2 + NAME_Y_OFFSET, -1);
        this.fontWeaponName = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_NAMES);
        this.fontWeaponName.transform.parent = this.gameObject.transform;
        this.fontWeaponName.SetPosition(COL_TEXT, ROW_3 + NAME_Y_OFFSET, -1);
        this.fontBootsName = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_NAMES);
        this.fontBootsName.transform.parent = this.gameObject.transform;
        this.fontBootsName.SetPosition(COL_TEXT, ROW_4 + NAME_Y_OFFSET, -1);

        // Stats fonts get no position here; InitEntriesDerived places them on every redraw, since
        // their y switches between the normal and the middle offset.
        this.fontAmuletAttributes = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        this.fontAmuletAttributes.transform.parent = this.gameObject.transform;
        this.fontArmorAttributes = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        this.fontArmorAttributes.transform.parent = this.gameObject.transform;
        this.fontWeaponAttributes = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        this.fontWeaponAttributes.transform.parent = this.gameObject.transform;
        this.fontBootsAttributes = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_VALUES);
        this.fontBootsAttributes.transform.parent = this.gameObject.transform;

        // Ability description fonts are tinted dark grey once; their text and y are set per redraw
        // below the stats line.
        this.fontAmuletAbilityDescription = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.59040004f);
        this.fontAmuletAbilityDescription.transform.parent = this.gameObject.transform;
        this.fontAmuletAbilityDescription.SetColorMaterial(GameConfiguration.COLOR_GREY_DARK);
        this.fontArmorAbilityDescription = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.59040004f);
        this.fontArmorAbilityDescription.transform.parent = this.gameObject.transform;
        this.fontArmorAbilityDescription.SetColorMaterial(GameConfiguration.COLOR_GREY_DARK);
        this.fontWeaponAbilityDescription = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.59040004f);
        this.fontWeaponAbilityDescription.transform.parent = this.gameObject.transform;
        this.fontWeaponAbilityDescription.SetColorMaterial(GameConfiguration.COLOR_GREY_DARK);
        this.fontBootsAbilityDescription = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.59040004f);
        this.fontBootsAbilityDescription.transform.parent = this.gameObject.transform;
        this.fontBootsAbilityDescription.SetColorMaterial(GameConfiguration.COLOR_GREY_DARK);

        // Both buttons start active; InitEntriesDerived shows them only for an ally in the pool.
        this.btnOptimize = mReg.factory.CreateButton(mReg, false);
        this.btnOptimize.transform.parent = this.gameObject.transform;
        this.btnOptimize.SetStateBlackAndWhite();
        this.btnOptimize.SetText("Optimize");
        this.btnOptimize.SetPosition(this.btnOptimize.GetCenterX() + 0.075f, 0.866f, -1f);

        this.btnRemoveAll = mReg.factory.CreateButton(mReg, false);
        this.btnRemoveAll.transform.parent = this.gameObject.transform;
        this.btnRemoveAll.SetStateBlackAndWhite();
        this.btnRemoveAll.SetText("Unequip All");
        // This reads btnOptimize's center after btnOptimize was already positioned, so moving
        // these blocks apart or reordering them can change where Unequip All lands.
        this.btnRemoveAll.SetPosition(this.btnOptimize.GetCenterX() - 0.075f, 0.866f, -1f);
    }

    /// <summary>
    /// Redraws all four slot rows for chr from scratch. It clears descriptions and hides arrows
    /// first, then fills the item fields and flags, then handles amulet, weapon, armor and boots in
    /// turn, and finally sets the buttons' visibility. Each row's text and arrows are drawn only
    /// when the unit can use the slot.
    /// </summary>
    protected void InitEntriesDerived(Char chr) {
        this.fontWeaponAbilityDescription.SetText(string.Empty);
        this.fontArmorAbilityDescription.SetText(string.Empty);
        this.fontAmuletAbilityDescription.SetText(string.Empty);
        this.fontBootsAbilityDescription.SetText(string.Empty);
        // Arrows are turned on only inside the better-item branches, so hiding them first keeps
        // one left over from a previous unit or redraw from staying visible.
        this.spriteUpDownAmulet.SetActive(false);
        this.spriteUpDownWeapon.SetActive(false);
        this.spriteUpDownArmor.SetActive(false);
        this.spriteUpDownBoots.SetActive(false);

        // Must run before the row blocks, which read itemWeapon, itemArmor, itemAmulet, itemBoots
        // and the four better-item flags that it sets.
        DetermineEquippedItems(chr);
       
        // Gender value 1 picks frame 1 of the doll sheet; any other value picks frame 0.
        if (chr.GetGender() == 1) {
            this.equipSlots.SetFrameSequence(new[] {
                1
            });
        } else {
            this.equipSlots.SetFrameSequence(new[] {
                0
            });
        }

        //Avatar pieces frames
        this.iconRemoveAmulet.SetActive(false);
        if (this.itemAmulet == null) {
            if (chr.CanWearAmulet()) {
                // An empty amulet slot shows the generic amulet icon (CATALOG_ID_AMULETS) when the
                // unit can wear one, or the CATALOG_ID_NONE frame when it cannot. Boots follow the
                // same rule with CATALOG_ID_BOOTS.
                this.iconAmulet.ReplaceFirstFrame(ItemSpec.GetFrameForCatalogId(Item.CATALOG_ID_AMULETS));
            } else {
                this.iconAmulet.ReplaceFirstFrame(ItemSpec.GetFrameForCatalogId(Item.CATALOG_ID_NONE));
            }
        } else {
            this.iconAmulet.ReplaceFirstFrame(ItemSpec.GetFrameForItemType(this.itemAmulet.type));
            // The remove icon is hidden above and shown again only when the slot holds an item and
            // charPanelCalledFor, not chr, is an ally in the pool.
            if (this.charPanelCalledFor.IsInPool() && this.charPanelCalledFor.IsAlly()) {
                this.iconRemoveAmulet.SetActive(true);
            }
        }

        // A slot the unit cannot wear has all three texts blanked, even if an item is stored in
        // it; the icon above still shows that item's frame.
        if (!chr.CanWearAmulet()) {
            this.fontAmuletName.SetText(string.Empty);
            this.fontAmuletAttributes.SetText(string.Empty);
            this.fontAmuletAbilityDescription.SetText(string.Empty);
        } else {

            // Called for empty slots as well, with a null item, and so is GetItemInfo on the next
            // lines.
            mReg.items.SetItemColor(this.itemAmulet, this.fontAmuletName);
            this.fontAmuletName.SetText((this.itemAmulet == null) ? ITEM_NONE : this.itemAmulet.name);
            this.fontAmuletAttributes.SetText(mReg.items.GetItemInfo(this.itemAmulet));
            this.fontAmuletAttributes.SetPosition(COL_TEXT, ROW_1 + ATTRIB_Y_OFFSET, -1);
            // A better item waiting in the inventory tints the attributes with COLOR_RED.
            // The up/down arrow is placed just right of the wider of the name and attributes
            // texts, plus COL_UP_DOWN_DIFF.
            if (this.flagBetterAmuletInInventory) {
                fontAmuletAttributes.SetColorMaterial(GameConfiguration.COLOR_RED);
                this.spriteUpDownAmulet.SetActive(true);
                this.spriteUpDownAmulet.SetPosition(COL_TEXT + Mathf.Max(this.fontAmuletName.GetWidthInScreenSpace(), this.fontAmuletAttributes.GetWidthInScreenSpace()) + COL_UP_DOWN_DIFF, ROW_1_UP_DOWN);
                // With an empty slot and a better item waiting, the stats line becomes a one-line
                // message at the middle offset and the arrow just enabled is hidden again, so the
                // red tint is the only cue.
                if (this.itemAmulet == null) {
                    this.fontAmuletAttributes.SetText("Amulet available in inventory");
                    this.fontAmuletAttributes.SetPosition(COL_TEXT, ROW_1 + ATTRIB_Y_OFFSET_MIDDLE, -1);
                    this.fontAmuletAbilityDescription.SetText(string.Empty);
                    this.spriteUpDownAmulet.SetActive(false);
                }
            } else {
                // The stats fonts are reused across redraws, so white must be restored here;
                // otherwise a slot that was once red would keep the tint after the better item is
                // gone.
                fontAmuletAttributes.SetColorMaterial(GameConfiguration.COLOR_WHITE);
            }
            // For an empty slot the description stays as cleared at the start of this method.
            if (this.itemAmulet != null) {
                if (this.itemAmulet.classAbility == ClassAbility.NONE) {
                    this.fontAmuletAbilityDescription.SetText(string.Empty);
                } else {
                    this.fontAmuletAbilityDescription.SetText(ClassAbility.GetDescription(this.itemAmulet.classAbility));
                    // The description follows the stats font's y; for the amulet row at 0.2695 +
                    // 0.067 = 0.3365 it would land at 0.3765.
                    this.fontAmuletAbilityDescription.SetPosition(COL_TEXT, this.fontAmuletAttributes.GetY() + ABILTIY_DESCRIPTION_Y_OFFEST);
                }
            }
        }

        // Same remove-icon rule as the amulet row: hidden first, shown only for a filled slot on
        // an ally in the pool.
        this.iconRemoveWeapon.SetActive(false);
        if (this.itemWeapon == null) {
            // An empty weapon slot shows the frame for the unit's own weapon catalog id, unlike
            // amulet and boots, which use fixed catalog ids.
            this.iconWeapon.ReplaceFirstFrame(ItemSpec.GetFrameForCatalogId(chr.GetWpnCatalogId()));
        } else {
            this.iconWeapon.ReplaceFirstFrame(ItemSpec.GetFrameForItemType(this.itemWeapon.type));
            if (this.charPanelCalledFor.IsInPool() && this.charPanelCalledFor.IsAlly()) {
                this.iconRemoveWeapon.SetActive(true);
            }
        }

        // A weapon catalog id of CATALOG_ID_NONE means the unit has no weapon category, so the
        // text is blanked. Armor is handled the same way with its catalog id.
        if (chr.GetWpnCatalogId() == Item.CATALOG_ID_NONE) {
            this.fontWeaponName.SetText(string.Empty);
            this.fontWeaponAttributes.SetText(string.Empty);
            this.fontWeaponAbilityDescription.SetText(string.Empty);
        } else {
            mReg.items.SetItemColor(this.itemWeapon, this.fontWeaponName);
            this.fontWeaponName.SetText((this.itemWeapon == null) ? ITEM_NONE : this.itemWeapon.name);
            this.fontWeaponAttributes.SetText(mReg.items.GetItemInfo(this.itemWeapon));
            // The weapon row is ROW_3, so its stats sit at 0.5565 + 0.067 = 0.6235, or at 0.6020
            // when replaced by the inventory message.
            this.fontWeaponAttributes.SetPosition(COL_TEXT, ROW_3 + ATTRIB_Y_OFFSET, -1);
            if (this.flagBetterWeaponInInventory) {
                fontWeaponAttributes.SetColorMaterial(GameConfiguration.COLOR_RED);
                this.spriteUpDownWeapon.SetActive(true);
                // The arrow x is COL_TEXT plus the wider of the name and stats widths plus 0.015;
                // with a name 0.2 wide it lands at 0.44 + 0.2 + 0.015 = 0.655.
                this.spriteUpDownWeapon.SetPosition(COL_TEXT + Mathf.Max(this.fontWeaponName.GetWidthInScreenSpace(), this.fontWeaponAttributes.GetWidthInScreenSpace()) + COL_UP_DOWN_DIFF, ROW_3_UP_DOWN);
                if (this.itemWeapon == null) {
                    this.fontWeaponAttributes.SetText("Weapon available in inventory");
                    this.fontWeaponAttributes.SetPosition(COL_TEXT, ROW_3 + ATTRIB_Y_OFFSET_MIDDLE, -1);
                    this.fontWeaponAbilityDescription.SetText(string.Empty);
                    this.spriteUpDownWeapon.SetActive(false);
                }
            } else {
                fontWeaponAttributes.SetColorMaterial(GameConfiguration.COLOR_WHITE);
            }
            if (this.itemWeapon != null) {
                if (this.itemWeapon.classAbility == ClassAbility.NONE) {
                    this.fontWeaponAbilityDescription.SetText(string.Empty);
                } else {
                    this.fontWeaponAbilityDescription.SetText(ClassAbility.GetDescription(this.itemWeapon.classAbility));
                    this.fontWeaponAbilityDescription.SetPosition(COL_TEXT, this.fontWeaponAttributes.GetY() + ABILTIY_DESCRIPTION_Y_OFFEST);
                }
            }
        }

        // Armor uses ROW_2 and the unit's own armor catalog id, following the weapon row's
        // pattern.
        this.iconRemoveArmor.SetActive(false);
        if (this.itemArmor == null) {
            this.iconArmor.ReplaceFirstFrame(ItemSpec.GetFrameForCatalogId(chr.GetArmorCatalogId()));
        } else {
            this.iconArmor.ReplaceFirstFrame(ItemSpec.GetFrameForItemType(this.itemArmor.type));
            if (this.charPanelCalledFor.IsInPool() && this.charPanelCalledFor.IsAlly()) {
                this.iconRemoveArmor.SetActive(true);
            }
        }

        // A unit whose armor catalog id is CATALOG_ID_NONE gets no armor name, stats or
        // description.
        if (chr.GetArmorCatalogId() == Item.CATALOG_ID_NONE) {
            this.fontArmorName.SetText(string.Empty);
            this.fontArmorAttributes.SetText(string.Empty);
            this.fontArmorAbilityDescription.SetText(string.Empty);
        } else {
            mReg.items.SetItemColor(this.itemArmor, this.fontArmorName);
            this.fontArmorName.SetText((this.itemArmor == null) ? ITEM_NONE : this.itemArmor.name);
            this.fontArmorAttributes.SetText(mReg.items.GetItemInfo(this.itemArmor));
            this.fontArmorAttributes.SetPosition(COL_TEXT, ROW_2 + ATTRIB_Y_OFFSET, -1);
            if (this.flagBetterArmorInInventory) {
                fontArmorAttributes.SetColorMaterial(GameConfiguration.COLOR_RED);
                this.spriteUpDownArmor.SetActive(true);
                this.spriteUpDownArmor.SetPosition(COL_TEXT + Mathf.Max(this.fontArmorName.GetWidthInScreenSpace(), this.fontArmorAttributes.GetWidthInScreenSpace()) + COL_UP_DOWN_DIFF, ROW_2_UP_DOWN);
                if (this.itemArmor == null) {
                    this.fontArmorAttributes.SetText("Armor available in inventory");
                    this.fontArmorAttributes.SetPosition(COL_TEXT, ROW_2 + ATTRIB_Y_OFFSET_MIDDLE, -1);
                    this.fontArmorAbilityDescription.SetText(string.Empty);
                    this.spriteUpDownArmor.SetActive(false);
                }
            } else {
                fontArmorAttributes.SetColorMaterial(GameConfiguration.COLOR_WHITE);
            }
            if (this.itemArmor != null) {
                if (this.itemArmor.classAbility == ClassAbility.NONE) {
                    this.fontArmorAbilityDescription.SetText(string.Empty);
                } else {
                    this.fontArmorAbilityDescription.SetText(ClassAbility.GetDescription(this.itemArmor.classAbility));
                    this.fontArmorAbilityDescription.SetPosition(COL_TEXT, this.fontArmorAttributes.GetY() + ABILTIY_DESCRIPTION_Y_OFFEST);
                }
            }
        }

        // Boots follow the amulet pattern: a fixed catalog id for the empty icon and CanWearBoots
        // for the text.
        this.iconRemoveBoots.SetActive(false);
        if (this.itemBoots == null) {
            if (chr.CanWearBoots()) {
                this.iconBoots.ReplaceFirstFrame(ItemSpec.GetFrameForCatalogId(Item.CATALOG_ID_BOOTS));
            } else {
                this.iconBoots.ReplaceFirstFrame(ItemSpec.GetFrameForCatalogId(Item.CATALOG_ID_NONE));
            }
        } else {
            this.iconBoots.ReplaceFirstFrame(ItemSpec.GetFrameForItemType(this.itemBoots.type));
            if (this.charPanelCalledFor.IsInPool() && this.charPanelCalledFor.IsAlly()) {
                this.iconRemoveBoots.SetActive(true);
            }
        }

        if (!chr.CanWearBoots()) {
            this.fontBootsName.SetText(string.Empty);
            this.fontBootsAttributes.SetText(string.Empty);
            this.fontBootsAbilityDescription.SetText(string.Empty);
        } else {
            mReg.items.SetItemColor(this.itemBoots, this.fontBootsName);
            this.fontBootsName.SetText((this.itemBoots == null) ? ITEM_NONE : this.itemBoots.name);
            this.fontBootsAttributes.SetText(mReg.items.GetItemInfo(this.itemBoots));
            this.fontBootsAttributes.SetPosition(COL_TEXT, ROW_4 + ATTRIB_Y_OFFSET, -1);
            // Same better-item logic as the other rows, on ROW_4 and ROW_4_UP_DOWN.
            if (this.flagBetterBootsInInventory) {
                fontBootsAttributes.SetColorMaterial(GameConfiguration.COLOR_RED);
                this.spriteUpDownBoots.SetActive(true);
                this.spriteUpDownBoots.SetPosition(COL_TEXT + Mathf.Max(this.fontBootsName.GetWidthInScreenSpace(), this.fontBootsAttributes.GetWidthInScreenSpace()) + COL_UP_DOWN_DIFF, ROW_4_UP_DOWN);
                if (this.itemBoots == null) {
                    this.fontBootsAttributes.SetText("Boots available in inventory");
                    this.fontBootsAttributes.SetPosition(COL_TEXT, ROW_4 + ATTRIB_Y_OFFSET_MIDDLE, -1);
                    this.spriteUpDownBoots.SetActive(false);
                    this.fontBootsAbilityDescription.SetText(string.Empty);
                }
            } else {
                fontBootsAttributes.SetColorMaterial(GameConfiguration.COLOR_WHITE);
            }
            if (this.itemBoots != null) {
                if (this.itemBoots.classAbility == ClassAbility.NONE) {
                    this.fontBootsAbilityDescription.SetText(string.Empty);
                } else {
                    this.fontBootsAbilityDescription.SetText(ClassAbility.GetDescription(this.itemBoots.classAbility));
                    this.fontBootsAbilityDescription.SetPosition(COL_TEXT, this.fontBootsAttributes.GetY() + ABILTIY_DESCRIPTION_Y_OFFEST);
                }
            }
        }
               
        // Optimize and Unequip All appear only for an ally that is in the pool; the same
        // conditions are checked again in CanChangeEquipment when they are clicked.
        if (chr.IsAlly() && chr.IsInPool()) {
            this.btnOptimize.SetActive(true);
            this.btnRemoveAll.SetActive(true);
        } else {
            this.btnOptimize.SetActive(false);
            this.btnRemoveAll.SetActive(false);
        }
    }

    /// <summary>
    /// Tests each clickable area in turn, without else, against the click position. Cursor values 1
    /// to 4 stand for weapon, armor, amulet and boots in CanChangeEquipment and
    /// GetSelectedItemCatalogId, and -1 means no slot.
    /// </summary>
    protected override void OnClicked(Vector3 mousePosition) {
        Item item;
        if (this.bgWeapon.HitTest(mousePosition) && CanChangeEquipment(this.charPanelCalledFor, 1)) {
            this.gameObject.SetActive(false);
            // GetSelectedItemCatalogId runs while the arguments are evaluated, so the custom
            // catalog is rebuilt before the picker opens; this panel stays hidden until the picker
            // calls CallbackPanelItemEquipping.
            mReg.game.panelItemEquipping.Show(mReg, GetSelectedItemCatalogId(this.charPanelCalledFor, 1), this.charPanelCalledFor, CallbackPanelItemEquipping, 1);
        }
        if (this.bgArmor.HitTest(mousePosition) && CanChangeEquipment(this.charPanelCalledFor, 2)) {
            this.gameObject.SetActive(false);
            mReg.game.panelItemEquipping.Show(mReg, GetSelectedItemCatalogId(this.charPanelCalledFor, 2), this.charPanelCalledFor, CallbackPanelItemEquipping, 2);
        }
        if (this.bgAmulet.HitTest(mousePosition) && CanChangeEquipment(this.charPanelCalledFor, 3)) {
            this.gameObject.SetActive(false);
            mReg.game.panelItemEquipping.Show(mReg, GetSelectedItemCatalogId(this.charPanelCalledFor, 3), this.charPanelCalledFor, CallbackPanelItemEquipping, 3);
        }
        if (this.bgBoots.HitTest(mousePosition) && CanChangeEquipment(this.charPanelCalledFor, 4)) {
            this.gameObject.SetActive(false);
            mReg.game.panelItemEquipping.Show(mReg, GetSelectedItemCatalogId(this.charPanelCalledFor, 4), this.charPanelCalledFor, CallbackPanelItemEquipping, 4);
        }

        // The IsInPool test runs before CanChangeEquipment, so outside the pool a click here shows
        // no message; -1 skips the slot checks and leaves only the ally and pool checks.
        if (this.btnOptimize.HitTest(mousePosition) && this.charPanelCalledFor.IsInPool()) {
            if (CanChangeEquipment(this.charPanelCalledFor, -1)) {
                // Exceptions from playing the click sound are swallowed, so a sound failure never
                // stops the optimize step.
                try {
                    mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK);
                } catch { }
                mReg.items.OptimizeBestStats(this.charPanelCalledFor);
                // Redraws at once, since OptimizeBestStats changes the unit's equipment without
                // leaving this panel.
                InitEntriesDerived(this.charPanelCalledFor);
            } else {
                // Returning here skips every later test on this click, including the remove icons.
                return;
            }
        }
        if (this.btnRemoveAll.HitTest(mousePosition) && this.charPanelCalledFor.IsInPool()) {
            if (CanChangeEquipment(this.charPanelCalledFor, -1)) {
                try {
                    mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK);
                } catch { }
                // Removes every equipped item through the item manager, then redraws the rows with
                // the new state.
                mReg.items.UnequipAll(this.charPanelCalledFor);
                InitEntriesDerived(this.charPanelCalledFor);
            } else {
                return;
            }
        }

        // Single-slot removal checks only IsInPool here; which remove icons are visible was
        // decided in InitEntriesDerived.
        if (this.iconRemoveWeapon.HitTest(mousePosition) && this.charPanelCalledFor.IsInPool()) {
            item = this.charPanelCalledFor.GetEquippedItem(this.charPanelCalledFor.GetWpnCatalogId());
            if (item != null) {
                // The inventory gains an entry with the item's type, level and class ability
                // before UnequipItem removes the item of that type and level from the unit.
                mReg.items.AddItemToInventory(item.type, item.lvl, item.classAbility);
                mReg.items.UnequipItem(this.charPanelCalledFor, item.type, item.lvl);
            }
            // Redraws even when no item was found, so the row reflects the unit's current
            // equipment either way.
            InitEntriesDerived(this.charPanelCalledFor);
        }
        if (this.iconRemoveArmor.HitTest(mousePosition) && this.charPanelCalledFor.IsInPool()) {
            item = this.charPanelCalledFor.GetEquippedItem(this.charPanelCalledFor.GetArmorCatalogId());
            if (item != null) {
                mReg.items.AddItemToInventory(item.type, item.lvl, item.classAbility);
                mReg.items.UnequipItem(this.charPanelCalledFor, item.type, item.lvl);
            }
            InitEntriesDerived(this.charPanelCalledFor);
        }
        if (this.iconRemoveAmulet.HitTest(mousePosition) && this.charPanelCalledFor.IsInPool()) {
            // Amulets are found by the fixed CATALOG_ID_AMULETS, the same id
            // DetermineEquippedItems and GetSelectedItemCatalogId use.
            item = this.charPanelCalledFor.GetEquippedItem(Item.CATALOG_ID_AMULETS);
            if (item != null) {
                mReg.items.AddItemToInventory(item.type, item.lvl, item.classAbility);
                mReg.items.UnequipItem(this.charPanelCalledFor, item.type, item.lvl);
            }
            InitEntriesDerived(this.charPanelCalledFor);
        }
        if (this.iconRemoveBoots.HitTest(mousePosition) && this.charPanelCalledFor.IsInPool()) {
            item = this.charPanelCalledFor.GetEquippedItem(Item.CATALOG_ID_BOOTS);
            if (item != null) {
                mReg.items.AddItemToInventory(item.type, item.lvl, item.classAbility);
                mReg.items.UnequipItem(this.charPanelCalledFor, item.type, item.lvl);
            }
            InitEntriesDerived(this.charPanelCalledFor);
        }
    }

    /// <summary>
    /// Return point from the item market panel; the int argument is ignored. It redraws the base
    /// entries, then the slot rows, then shows the panel again.
    /// </summary>
    public void CallbackPanelItemMarket(int dummy) {
        InitEntries(this.charPanelCalledFor);
        InitEntriesDerived(this.charPanelCalledFor);
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Return point from the item equipping panel opened in OnClicked; the int argument is ignored.
    /// The base entries and slot rows are redrawn before the panel is reactivated, so it reappears
    /// with the new equipment.
    /// </summary>
    public void CallbackPanelItemEquipping(int dummy) {
        InitEntries(this.charPanelCalledFor);
        InitEntriesDerived(this.charPanelCalledFor);
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Checks run in a fixed order. A slot the unit cannot use returns false with no message; then
    /// a unit that is not an ally, then one outside the pool, each return false after a message
    /// box. For example, a non-ally outside the pool clicking its weapon row sees only the ally
    /// message.
    /// </summary>
    public bool CanChangeEquipment(Char chr, int cursorPos) {
        if (cursorPos == 1 && chr.GetWpnCatalogId() == Item.CATALOG_ID_NONE) {
            return false;
        }
        if (cursorPos == 2 && chr.GetArmorCatalogId() == Item.CATALOG_ID_NONE) {
            return false;
        }
        if (cursorPos == 3 && !chr.CanWearAmulet()) {
            return false;
        }
        if (cursorPos == 4 && !chr.CanWearBoots()) {
            return false;
        }
        if (!chr.IsAlly()) {
            mReg.game.ShowMessageBox("Info", "Equipment can be changed for Ally units only.");
            return false;
        }
        if (!chr.IsInPool()) {
            mReg.game.ShowMessageBox("Info", "Equipment can be changed in an outpost only.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Fills the four item fields from the unit's equipment slots and recomputes the better-item
    /// flags. All flags are cleared before the ally test, so a non-ally leaves with every flag
    /// false and its rows show no red tint or arrow.
    /// </summary>
    private void DetermineEquippedItems(Char chr) {   
        // Each slot is resolved to an Item by its type and level through the item manager, using
        // the ItemInventory slot indices.
        this.itemWeapon = mReg.items.GetItem(chr.equipment[ItemInventory.SLOT_WEAPON].type, chr.equipment[ItemInventory.SLOT_WEAPON].lvl);
        this.itemArmor = mReg.items.GetItem(chr.equipment[ItemInventory.SLOT_ARMOR].type, chr.equipment[ItemInventory.SLOT_ARMOR].lvl);
        this.itemAmulet = mReg.items.GetItem(chr.equipment[ItemInventory.SLOT_AMULET].type, chr.equipment[ItemInventory.SLOT_AMULET].lvl);
        this.itemBoots = mReg.items.GetItem(chr.equipment[ItemInventory.SLOT_BOOTS].type, chr.equipment[ItemInventory.SLOT_BOOTS].lvl);

        this.flagBetterWeaponInInventory = false;
        this.flagBetterArmorInInventory = false;
        this.flagBetterAmuletInInventory = false;
        this.flagBetterBootsInInventory = false;
        if(!chr.IsAlly()) {
            return;
        }

        // The best inventory pick is asked for with the equipped item passed in; the flag is set
        // only when a pick exists and Equals says it differs from what is equipped. With an empty
        // slot, any pick at all sets the flag.
        Item item = mReg.items.GetBestInventoryItemHighestStat(chr, chr.GetWpnCatalogId(), this.itemWeapon);
        if (item == null || item.Equals(this.itemWeapon)) {
            this.flagBetterWeaponInInventory = false;
        } else {
            this.flagBetterWeaponInInventory = true;
        }

        item = mReg.items.GetBestInventoryItemHighestStat(chr, chr.GetArmorCatalogId(), this.itemArmor);
        if (item == null || item.Equals(this.itemArmor)) {
            this.flagBetterArmorInInventory = false;
        } else {
            this.flagBetterArmorInInventory = true;
        }

        // Amulet and boots are looked up with the fixed catalog ids CATALOG_ID_AMULETS and
        // CATALOG_ID_BOOTS, while weapon and armor use the unit's own catalog ids. The same ids
        // appear in the icon placeholders, the picker catalog and the single-unequip lookups.
        if (chr.CanWearAmulet()) {
            item = mReg.items.GetBestInventoryItemHighestStat(chr, Item.CATALOG_ID_AMULETS, this.itemAmulet);
            if (item == null || item.Equals(this.itemAmulet)) {
                this.flagBetterAmuletInInventory = false;
            } else {
                this.flagBetterAmuletInInventory = true;
            }
        }
        if (chr.CanWearBoots()) {
            item = mReg.items.GetBestInventoryItemHighestStat(chr, Item.CATALOG_ID_BOOTS, this.itemBoots);
            if (item == null || item.Equals(this.itemBoots)) {
                this.flagBetterBootsInInventory = false;
            } else {
                this.flagBetterBootsInInventory = true;
            }
        }
    }

    /// <summary>
    /// Prepares the equip picker for a slot. It rebuilds the custom item catalog with the clicked
    /// slot's catalog id first and the other three after it, then returns CATALOG_ID_CUSTOM as the
    /// catalog id the picker opens with. Any cursor outside 1..4 builds nothing and returns 0.
    /// </summary>
    private byte GetSelectedItemCatalogId(Char chr, int cursorPos) {
        byte catalogId3 = Item.CATALOG_ID_AMULETS;
        byte catalogId4 = Item.CATALOG_ID_BOOTS;
        // CATALOG_ID_NONE stands for a slot the unit cannot use. Passing it keeps the argument
        // count fixed while leaving that category out of the picker.
        if (!chr.CanWearAmulet()) {
            catalogId3 = Item.CATALOG_ID_NONE;
        }
        if (!chr.CanWearBoots()) {
            catalogId4 = Item.CATALOG_ID_NONE;
        }
        // For example, a cursor of 3 on a unit that cannot wear boots builds the catalog from
        // CATALOG_ID_AMULETS, the weapon id, the armor id and CATALOG_ID_NONE, in that order.
        switch (cursorPos) {
            case 1:
                mReg.items.BuildCustomItemCatalog(chr.GetWpnCatalogId(), chr.GetArmorCatalogId(), catalogId3, catalogId4);
                return Item.CATALOG_ID_CUSTOM;
            case 2:
                mReg.items.BuildCustomItemCatalog(chr.GetArmorCatalogId(), chr.GetWpnCatalogId(), catalogId3, catalogId4);
                return Item.CATALOG_ID_CUSTOM;
            case 3:
                mReg.items.BuildCustomItemCatalog(catalogId3, chr.GetWpnCatalogId(), chr.GetArmorCatalogId(), catalogId4);
                return Item.CATALOG_ID_CUSTOM;
            case 4:
                mReg.items.BuildCustomItemCatalog(catalogId4, chr.GetWpnCatalogId(), chr.GetArmorCatalogId(), catalogId3);
                return Item.CATALOG_ID_CUSTOM;
            default:
                return 0;
        }
    }
}
