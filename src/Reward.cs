/// <summary>
/// Describes one reward by type code, subtype and level-or-amount, and builds its display text and
/// colour. GetText formats each type, looking up item names by subtype and level and class names by
/// subtype, and replaces a level of 0 with the ally pool's average. GetColor uses the item's own
/// colour for item rewards, turning black into white, and white for every other type.
/// </summary>
public class Reward  
{
	public int type;
	public int subType;
	/// <summary>
	/// Silver amount for TYPE_SILVER, item level for TYPE_ITEM, and character level for companion
	/// and mercenary types, where 0 means the ally pool's average.
	/// </summary>
	public int lvlAmount;
	
	public string info = string.Empty;

	public const int TYPE_NONE = 0;
	public const int TYPE_SILVER = 1;
	public const int TYPE_ITEM = 2;
	public const int TYPE_COMPANION = 3;
	public const int TYPE_MERCENARY_ALWAYS = 4; // has always to be in plural (mainly since field variable mercenaryS)
	public const int TYPE_MERCENARY_SURVIVOR = 5;
	public const int TYPE_INFO = 6;
	
	// ____________________________________________________________________
	public string GetText(SystemRegistry reg)
	{	
		string returnText = string.Empty;
		CharClassSpecification charClassSpec = null;

		switch (type)
		{
			case TYPE_NONE:
				returnText = "None"; 
				break; 
			case TYPE_SILVER:
				returnText = lvlAmount + " Silver"; 
				break; 
			case TYPE_ITEM:
				Item item = reg.items.GetItem((byte) subType, (byte) lvlAmount);
				returnText = item.name;
				break; 
			case TYPE_COMPANION:
				if (lvlAmount == 0)
				{
					// This writes back into the field, so the first GetText call fixes the level
					// and later calls keep it even if the average changes.
					lvlAmount = reg.allyPool.GetAverageLvl();
				}
				
				// Subtype 0 shows the free text in info instead of a class name and level.
				if (subType == 0)
				{
					returnText = "Ally ~ " + info;					
				}
				else
				{				
					charClassSpec = CharFactory.GetCharClassSpecification(reg, (byte) subType);
					returnText = "Ally ~ "+ charClassSpec.className + " Lvl " + lvlAmount; 					
				}
				break;
			case TYPE_MERCENARY_ALWAYS:	
				if (lvlAmount == 0)
				{
					lvlAmount = reg.allyPool.GetAverageLvl();
				}
				charClassSpec = CharFactory.GetCharClassSpecification(reg, (byte) subType);
				returnText = "Merc ~ "+ charClassSpec.className + " Lvl " + lvlAmount; 
				break;	
			case TYPE_MERCENARY_SURVIVOR:	
				if (lvlAmount == 0)
				{
					lvlAmount = reg.allyPool.GetAverageLvl();
				}
				charClassSpec = CharFactory.GetCharClassSpecification(reg, (byte) subType);
				returnText = "Merc ~ "+ charClassSpec.className + " Lvl " + lvlAmount + " (padlock)"; 
				break;	
			case TYPE_INFO:
				returnText = info;
				break;	
			default: 
				break;
		}
		return returnText;
	}

	// ____________________________________________________________________
	public int GetColor(SystemRegistry reg)
	{
		if (type == TYPE_ITEM)
		{
			Item item = reg.items.GetItem((byte) subType, (byte) lvlAmount);
			int color = item.GetColor();
			if (color == GameConfiguration.COLOR_BLACK)
			{
				color = GameConfiguration.COLOR_WHITE;
			}
			return color;
		}
		return GameConfiguration.COLOR_WHITE;
	}
}
