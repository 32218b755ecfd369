/// <summary>
/// Equipment slots, the indices into Char.equipment: ItemSpec.GetItemSlotFor* return them, and
/// ManagerItems and the save game use the same numbers (2 amulet, 3 boots, above 1 accessories).
/// </summary>
public class ItemInventory
{
	public const byte SLOT_WEAPON = 0;
	public const byte SLOT_ARMOR  = 1;
	public const byte SLOT_AMULET = 2;
	public const byte SLOT_BOOTS  = 3;
}
