using System;

/// <summary>
/// Per-class starting data. The equipped item types start as the none markers until a spawn item is
/// chosen.
/// </summary>
public class ClassTemplate
{
	public byte templateId;
	// base stats
	public Attributes startAttributes;
	// stats gained per level up
	public Attributes lvlUpAttributes;
	// catalog id for spawn items
	public byte wpnCatalogId;
	public byte armorCatalogId;
	public byte atkType;				// Char.ATK_TYPE_ code
	// learned skills
	public SPMMiniList spmMiniList;
	
	public byte equippedItemTypeWpn;
	public byte equippedItemTypeArmor;
	
	/// <summary>
	/// Its length is not set here and it may stay null.
	/// </summary>
	public int[] focusPointPriority;			//	focus points allocation priority
	
	public ClassTemplate()
	{
		startAttributes = new Attributes();
		lvlUpAttributes = new Attributes();
		spmMiniList = new SPMMiniList();
		equippedItemTypeWpn = Item.TYPE_WPN_NONE;
		equippedItemTypeArmor = Item.TYPE_ARMOR_NONE;
	}
}
