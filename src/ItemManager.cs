/// <summary>
/// Frame bases of the catalogs in items.png (6 x 11 frames): each catalog takes 7 frames, the
/// catalog icon at the base and its items at base + 1 to base + 6; frame 63, right after the nine
/// catalogs, is the one ItemSpec.GetFrameForCatalogId gives an unknown catalog.
/// </summary>
public class ItemManager
{
	public const int SWORD_STRIDE   = 0;
	public const int SPEAR_STRIDE   = 7;
	public const int BOW_STRIDE     = 14;
	public const int STAFF_STRIDE   = 21;
	public const int ROBE_STRIDE    = 28;
	public const int LEATHER_STRIDE = 35;
	public const int METAL_STRIDE   = 42;
	public const int AMULET_STRIDE  = 49;
	public const int BOOT_STRIDE    = 56;
}
