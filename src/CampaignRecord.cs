/*
 * Holds one campaign's data: its scenario list, the mercenaries available for hire, level targets
 * and progress flags. Campaigns fills the scenarios through AddScenario right after construction,
 * in file order. Scenarios are then marked accomplished as play goes on. GetScenariosAvailable
 * works out the playable set from those flags and from each scenario's prerequisite id. The hire
 * list is kept separately and is checked for duplicate merc names, except when entries are
 * restored after loading.
 */
using System;

public class CampaignRecord	{
	
	/// <summary>
	/// Scenario type codes compared against ScenarioRecord.type. SetScenarioAccomplished never
	/// marks special scenarios, and GetScenariosAvailable counts them separately. The first switch
	/// scenario found there is held back and offered only when nothing but special scenarios is
	/// available.
	/// </summary>
	private const int SCENARIO_TYPE_SPECIAL = 2;
	private const int SCENARIO_TYPE_SWITCH = 3;

	// id of the tutorial campaign, as the other callers compare it ("Tut")
	public const string TUTORIAL_ID = "Tut";
	// victories at which the item forge unlocks; GameService.CheckOccupiedTreasures gives bonus
	// loot in the scenario before
	public const int ITEMFORGE_UNLOCK = 8;
	
	public string name;
	public string id;
	public string finalMessage;
	public string mapName;
	/// <summary>
	/// GetMaxRating reads this counter. Nothing in this class changes it after the constructor sets
	/// it to 0.
	/// </summary>
	public int accomplishedScenarios;
	/// <summary>
	/// Holds ScenarioRecord objects in the order AddScenario received them, and every lookup below
	/// scans it from the start.
	/// </summary>
	private FlexList scenarioRecords;		// list with scenario records
	
	/// <summary>
	/// Holds MercRecord entries. AddHirableMerc puts new hires at the front and restored ones at
	/// the end.
	/// </summary>
	protected FlexList hirableCharClasses;		// list with mercs which are available for hire
	
	public int maxLvlUnits;		// target lvl for all team members
	public int maxLvlScenarios; // target lvl for all scenarios
	
	/// <summary>
	/// GetScenariosAvailable reads this through its cr argument: when set, an empty or special-only
	/// selection is kept instead of cleared.
	/// </summary>
	public bool flagFinishedCampaign;
	
	#region Constructors
	
	public CampaignRecord (string name, string id, string mapName,
												int maxLvlUnits, int maxLvlScenarios,
												string finalMessage) 
	{
		this.name = name;
		this.id = id;
		this.mapName = mapName;
		this.maxLvlUnits = maxLvlUnits;
		this.maxLvlScenarios = maxLvlScenarios;
		scenarioRecords = new FlexList();
		// Both lists start empty, so a campaign with no scenarios or hires gives empty results
		// rather than failing.
		hirableCharClasses = new FlexList();
		accomplishedScenarios = 0;
		this.finalMessage = finalMessage;
		this.flagFinishedCampaign = false;
	}
	#endregion Constructors
	
	public string GetId()
	{
		return id;
	}
	
	public string GetName()
	{
		return name;
	}
	
	/**
	 * Adds a scenario to the campaign.
	 */
	public void AddScenario(int id, int availableAfterId, string title, 
													int level, int type,
													int x, int y)
	{
		ScenarioRecord theRecord = new ScenarioRecord(id, availableAfterId, title,
																									level, type, x, y);
		scenarioRecords.Add(theRecord);
	}
	
	/// <summary>
	/// Marks every scenario with the given id as accomplished, skipping special scenarios. The loop
	/// does not stop at the first match, so all scenarios sharing the id are marked; an unknown id
	/// changes nothing.
	/// </summary>
	public void SetScenarioAccomplished(int id)
	{
		int size = scenarioRecords.Count;
		ScenarioRecord curRecord;
		
		for (int i = 0; i < size; ++i)
		{
			curRecord = (ScenarioRecord)scenarioRecords[i];
			if (curRecord.id == id && curRecord.type != SCENARIO_TYPE_SPECIAL)
			{
				curRecord.flagAccomplished = true;
			}
		}
	}
	
	// Function for debugging. Enforce the given scenario to be true!
	//
	public void EnforceScenarioAccomplished(int id)
	{
		int size = scenarioRecords.Count;
		ScenarioRecord curRecord;
		
		for (int i = 0; i < size; ++i)
		{
			curRecord = (ScenarioRecord)scenarioRecords[i];
			// Unlike SetScenarioAccomplished, this also marks special scenarios.
			if (curRecord.id == id)
			{
				curRecord.flagAccomplished = true;
			}
		}
	}
	
	/// <summary>
	/// Clears the accomplished flag of all scenarios but leaves accomplishedScenarios and
	/// flagFinishedCampaign as they are.
	/// </summary>
	public void ResetScenarioAccomplished()
	{
		int size = scenarioRecords.Count;
		ScenarioRecord curRecord;
		
		for (int i = 0; i < size; ++i)
		{
			curRecord = (ScenarioRecord)scenarioRecords[i];
			curRecord.flagAccomplished = false;
		}
	}
	
	/**
	 * Selects the scenarios that match the prerequisites from the list.
	 */
	public FlexList GetScenariosAvailable(CampaignRecord cr, bool highscore)
	{
		// Holds the first switch scenario whose prerequisite is met. It joins the result only if
		// nothing but special scenarios was selected.
		ScenarioRecord theLastRecord = null;
		FlexList selectedRecords = new FlexList();
		int listSize = scenarioRecords.Count;
		// Counts selected special scenarios, so the checks after the loop can tell whether the
		// selection holds anything else.
		int specialQuestCount = 0;
		
		for (int i = 0; i < listSize; ++i)
		{
			ScenarioRecord curScen = (ScenarioRecord)scenarioRecords[i];
			// In highscore mode every scenario of a campaign other than the tutorial is skipped,
			// which leaves the selection empty. The id check ignores case.
			if (highscore && !this.GetId().ToLower().Equals("tut"))
			{
				continue;
			}
			// A scenario with prerequisite 0 is open from the start until it is accomplished.
			if (!curScen.flagAccomplished && curScen.availableAfterId == 0)
			{
				selectedRecords.Add(curScen);
			}		
			else if (!curScen.flagAccomplished)
			{
				// Otherwise the scenario qualifies when some accomplished scenario has the id it
				// waits for.
				for (int ii = 0; ii < listSize; ++ii)
				{
					
					ScenarioRecord progressRecord = (ScenarioRecord)scenarioRecords[ii];
					if (progressRecord.flagAccomplished && curScen.availableAfterId == progressRecord.id)
					{
						if (curScen.type == SCENARIO_TYPE_SWITCH && theLastRecord == null)
						{
							theLastRecord = curScen;
						}
						else
						{
							selectedRecords.Add(curScen);
							if (curScen.type == SCENARIO_TYPE_SPECIAL)
								++specialQuestCount;
							// Stop at the first met prerequisite so the scenario is added only
							// once.
							break;
						}
					}
				}
			}
		}
		if (theLastRecord != null)
		{
			// Example: a held switch scenario plus one selected special scenario (count 1,
			// specialQuestCount 1) gives both. If a normal scenario was also selected, the switch
			// stays out.
			if (selectedRecords.Count == specialQuestCount)
				selectedRecords.Add(theLastRecord);
		}
		// If no switch scenario is held and the selection has only special scenarios, or nothing
		// at all, the list is emptied unless the given campaign is finished. So special scenarios
		// alone are never offered in an unfinished campaign.
		if (theLastRecord == null && selectedRecords.Count == specialQuestCount
			&& !cr.flagFinishedCampaign)
			selectedRecords.Clear();
		return selectedRecords;
	}
	
	private int GetOssig(int issig)
	{
		if (this.GetId().ToLower().Equals("prl"))
		{
			issig = 5007;			// fire
		}
		return issig;
	}
	
	/**
	 * Returns the scenario which have been accomplished so far.
	 */
	public FlexList GetScenariosAccomplished()
	{
		// Builds a new list on each call, in scenario list order.
		FlexList theResultList = new FlexList();
		int listSize = scenarioRecords.Count;
		
		for (int i = 0; i < listSize; ++i)
		{
			ScenarioRecord curScen = (ScenarioRecord)scenarioRecords[i];
			if (curScen.flagAccomplished)
			{
				theResultList.Add(curScen);
			}
		}						
		return theResultList;
	}
	
	public FlexList GetBonusScenarios()
	{
		// Returns the live list of all scenarios, accomplished or not, so changes to it change
		// this campaign.
		return this.scenarioRecords;
	}
	
	#region Hirable Merc Management
	
	/// <summary>
	/// When flagAddAfterLoading is false, a merc whose name is already listed is ignored, and a new
	/// one goes to the front. When true, there is no duplicate check and the merc is appended, so
	/// restoring a saved list keeps its order.
	/// </summary>
	public void AddHirableMerc(byte classId, string name, string displayName,
									int charLvl, int eliteLvl, int exp,
									bool wasBought, bool flagAddAfterLoading) 
	{
		bool flagExistsAlready = false;
		
		if (!flagAddAfterLoading)
		{
			int listSize = hirableCharClasses.Count;
			MercRecord mr;
			for (int i = 0; i < listSize; ++i)
			{
				mr = (MercRecord)hirableCharClasses[i];
				if (mr.name.Equals(name))
				{
					flagExistsAlready = true;
					break;			// do not add twice
				}
			}
		}
		if (!flagExistsAlready)
		{
			MercRecord mr = new MercRecord();
			mr.classId = classId;
			mr.name = name;
			mr.displayName = displayName;
			mr.lvl = charLvl;
			mr.eliteLvl = eliteLvl;
			mr.exp = exp;
			mr.wasBought = wasBought;
			if (flagAddAfterLoading)
				hirableCharClasses.Add(mr);
			else
				hirableCharClasses.Insert(0, mr);
		}
	}
	
	public void RemoveHirableMerc(string name)
	{
		int listSize = hirableCharClasses.Count;
		MercRecord mr;
		for (int i = 0; i < listSize; ++i)
		{
			mr = (MercRecord)hirableCharClasses[i];
			if (mr.name.Equals(name))
			{
				// The break is needed: after RemoveAt the later entries shift down and listSize is
				// stale, so continuing could index past the end. Only the first merc with that
				// name is removed.
				hirableCharClasses.RemoveAt(i);
				break;
			}
		}
	}
	
	public FlexList GetHirableMercs()
	{
		// Returns the live list, not a copy.
		return hirableCharClasses;
	}
	
	public void ResetHirableMercs()
	{
		hirableCharClasses.Clear();
	}
	#endregion Hirable Merc Management
	
	public int GetMaxRating()
	{
		// Example: 4 accomplished scenarios give 4 times ScenarioResult.MAX_STARS.
		return accomplishedScenarios * ScenarioResult.MAX_STARS;
	}
}
