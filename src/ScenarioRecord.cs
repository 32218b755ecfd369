/// <summary>
/// One scenario of a campaign as the campaign file lists it. The type codes agree with
/// CampaignRecord's: a special scenario is never marked accomplished and can be played again, and
/// a switch scenario comes on top once only special ones are left.
/// </summary>
public class ScenarioRecord
{
	public const int TYPE_REPEAT = 2;
	public const int TYPE_BONUS = 3;

	public int id;
	public int availableAfterId;
	public string title;
	public int level;
	public int type;
	public Coord mapCoord;
	public bool flagAccomplished;

	public ScenarioRecord(int id, int availableAfterId, string title, int level, int type, int x, int y)
	{
		this.id = id;
		this.availableAfterId = availableAfterId;
		this.title = title;
		this.level = level;
		this.type = type;
		this.mapCoord = new Coord(x, y);
		this.flagAccomplished = false;
	}
}
