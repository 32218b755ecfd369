/// <summary>
/// Attack type that PanelHud shows in green. No class template or item sets it; the damage types
/// are Item.ATK_TYPE_PHY to ATK_TYPE_PIERCE (1 to 4).
/// </summary>
public class ConstantsInteraction
{
	public const int ATK_TYPE_HEAL = 5;
}
