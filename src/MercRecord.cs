/// <summary>
/// A mercenary that can be hired in a campaign (CampaignRecord's hire list). wasBought marks one
/// that is in the ally pool now; a released one goes back on the list.
/// </summary>
public class MercRecord
{
	public byte classId;
	public string name;
	public string displayName;
	public int lvl;
	public int eliteLvl;
	public int exp;
	public bool wasBought;
}
