/// <summary>
/// Header of one save slot, as GameSavesList keeps it and the load/save panel shows it.
/// </summary>
public class GameSavesEntry
{
	public int fileId;
	public int runningNo;
	public string timestamp;
	public string campaignName;
	public int accomplishedScenarios;
	public int silver;
	public int rating;
	public int ratingMax;
	public int minDifficultyUsed;
	public long playtime;
	public string content;
	public string campaignInfo;
}
