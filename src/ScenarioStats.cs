/*
 * Tracks counters for one running scenario, writes and reads them as a fixed binary record, and
 * turns them into a short random playstyle label. Reset zeroes every counter. Save and Load go
 * field by field in the same order, followed by padding slots. GetPlaystlye only reads the
 * counters plus the spawn level, ally pool average level and scenario id from the registry. It
 * builds three words by picking at random from the static word lists below, and falls back to a
 * fixed word for any part left empty.
 */
using System;
using System.IO;

/**
 * maintains data of a running scenario so far for stats, mission completion rate and temporarily for memorial <br/>
 * saved together with autosave for statistics repopulation <br/>
 * enables to build the player's playstyle tag for STATISTICS screen
 */
public class ScenarioStats
{
	public int statEmployedAllies; ///< used?
	
	public int statEmployedEnemies; ///< used?

	public int statNoOfKills; ///< total kills

	public int statNoOfDeaths; ///< total losses

	/// <summary>
	/// GetPlaystlye treats a value of 2 or less as a short scenario and uses the separate
	/// early-exit descriptor branch.
	/// </summary>
	public int statTurns = 0; ///< rounds survived, if abrupt quit changes counter +1 ;  turns in statistics meta screen
	
	/// <summary>
	/// A value of zero makes GetPlaystlye pick a motionless qualifier, unless a kill-rate qualifier
	/// was already chosen.
	/// </summary>
	public int statAlliesMoved; 

	public int statEnemiesMoved;

	public int statMaxDamage; ///< wields name string as well
    public string statMaxDamageDoneBy = string.Empty; ///< initialization to prevent null checks all over

	public int statMaxDamageReceived;
    /// <summary>
    /// Kept non-null like the damage-done name, because Save passes it to
    /// BinaryWriter.Write(string), which throws on null.
    /// </summary>
    public string statMaxDamageReceivedBy = string.Empty;

	/// <summary>
	/// The direct totals are compared in GetPlaystlye: HP loss over direct damage at or below 0.3
	/// gives an evading type, and retaliation damage over direct damage at or above 0.3 gives a
	/// retaliator type.
	/// </summary>
	public int statTotalDamageDirect;
	public int statTotalHPLoss;

	public int statTotalDamageRetaliate;
	public int statTotalHPLossRetaliate;

	/// <summary>
	/// The two lost counters below matter together: when both stay zero and allies moved, the
	/// qualifier comes from the thorough list.
	/// </summary>
	public int statOutpostsConquered; ///< settlements captured
	public int statPillarsConquered; ///< strategic points captured

	public int statOutpostsLost; ///< settlements lost
	public int statPillarsLost; ///< strategic points lost

	public int statGoldLooted;
	public int statItemsLooted;
	public int statChestsCollected;


	public int statNoOfTimesAttacked;
	
	public int statNoOfAttacks;


    /// <summary>
    /// GetPlaystlye divides healing by total HP loss to pick healer or ruthless wording; the enemy
    /// healing counter is saved but not read there.
    /// </summary>
    public int statHealingAlly; ///< total healing output by char, however meagre. counter to damage received etc. stats; 8/2013
    public int statHealingEnemy;
    public int statAlliesAffectedBySkills; ///< EXP farms vs. crowd control
    public int statEnemiesAffectedBySkills; ///< EXP farms vs. crowd control

	/**
	 * resets all variables
	 */
	public void Reset()
	{
		// The strings go back to string.Empty and not null so that a Save right after a Reset
		// still succeeds.
		statEmployedAllies = 0;
		statEmployedEnemies = 0;
		statNoOfKills = 0;
		statNoOfDeaths = 0;
		statTurns = 0;
		statAlliesMoved = 0;
		statEnemiesMoved = 0;
		statMaxDamage = 0;
		statMaxDamageDoneBy = string.Empty;
		statMaxDamageReceived = 0;
		statMaxDamageReceivedBy = string.Empty;

		statTotalDamageDirect = 0;
		statTotalHPLoss = 0;

		statTotalDamageRetaliate = 0;
		statTotalHPLossRetaliate = 0;

		statOutpostsConquered = 0;
		statPillarsConquered = 0;
        statOutpostsLost = 0;
        statPillarsLost = 0;
		statGoldLooted = 0;
		statItemsLooted = 0;
		statChestsCollected = 0;
		
		statNoOfTimesAttacked = 0;
		statNoOfAttacks = 0;
        statHealingAlly = 0;
        statHealingEnemy = 0;
		
		statAlliesAffectedBySkills = 0;
		statEnemiesAffectedBySkills = 0;
	}
	
	/**
	 * Saves the current state of this ScenarioStatistics into a FileStream.<br/>
	 * <i>Last Update: 23/10/2011</i>
	 * @param bw
	 * BinaryWriter
	 */
	public void Save(BinaryWriter bw)
	{
		// Write order and types form the record layout, and Load must mirror them exactly. That
		// layout is 26 ints and two strings interleaved, then four int and two string padding
		// slots. Inserting or reordering a field here without the same change in Load shifts every
		// later read.
		bw.Write(statEmployedAllies);
		bw.Write(statEmployedEnemies);
		bw.Write(statNoOfKills);
		bw.Write(statNoOfDeaths);
		bw.Write(statTurns);
		bw.Write(statAlliesMoved);
		bw.Write(statEnemiesMoved);
		bw.Write(statMaxDamage);
		bw.Write(statMaxDamageDoneBy);
		bw.Write(statMaxDamageReceived);
		bw.Write(statMaxDamageReceivedBy);

		bw.Write(statTotalDamageDirect);
		bw.Write(statTotalHPLoss);
		bw.Write(statTotalDamageRetaliate);
		bw.Write(statTotalHPLossRetaliate);

		bw.Write(statOutpostsConquered);
		bw.Write(statPillarsConquered);
		bw.Write(statOutpostsLost);
		bw.Write(statPillarsLost);
		bw.Write(statGoldLooted);
		bw.Write(statItemsLooted);
		bw.Write(statChestsCollected);
		
		bw.Write(statNoOfTimesAttacked);
		bw.Write(statNoOfAttacks);
        bw.Write(statHealingAlly);
        bw.Write(statHealingEnemy);
		
		bw.Write(statAlliesAffectedBySkills);
		bw.Write(statEnemiesAffectedBySkills);
		
		// leave four dummies to save on save file upgrade problems
		bw.Write(0);
		// These zero ints and the empty strings below take up record space that Load reads and
		// discards, so both methods must keep the same count of padding slots.
		bw.Write(0);
		bw.Write(0);
		bw.Write(0);
		// and 2 string dummies
		bw.Write(string.Empty);
		bw.Write(string.Empty);
    }

	/**
	 * Loads the saved state of ScenarioStatistics from the FileStream.<br/>
	 * <i>Last Update: 23/10/2011</i>
	 * @param br
	 * BinaryReader
	 */
	public void Load(BinaryReader br)
	{
		// Reads must follow Save's order exactly. A record shorter than Save's layout makes
		// BinaryReader throw EndOfStreamException partway through, leaving the earlier fields
		// already overwritten.
		statEmployedAllies = br.ReadInt32();
		statEmployedEnemies = br.ReadInt32();
		statNoOfKills = br.ReadInt32();
		statNoOfDeaths = br.ReadInt32();
		statTurns = br.ReadInt32();
		statAlliesMoved = br.ReadInt32();
		statEnemiesMoved = br.ReadInt32();
		statMaxDamage = br.ReadInt32();
        statMaxDamageDoneBy = br.ReadString(); // string.Empty
		statMaxDamageReceived = br.ReadInt32();
		statMaxDamageReceivedBy = br.ReadString(); // string.Empty

        statTotalDamageDirect = br.ReadInt32();
		statTotalHPLoss = br.ReadInt32();
		statTotalDamageRetaliate = br.ReadInt32();
		statTotalHPLossRetaliate = br.ReadInt32();

        statOutpostsConquered = br.ReadInt32();
		statPillarsConquered = br.ReadInt32();
        statOutpostsLost = br.ReadInt32();
		statPillarsLost = br.ReadInt32();
        statGoldLooted = br.ReadInt32();
        statItemsLooted = br.ReadInt32();
		statChestsCollected = br.ReadInt32();
		
		statNoOfTimesAttacked = br.ReadInt32();
		statNoOfAttacks = br.ReadInt32();
        statHealingAlly = br.ReadInt32();
        statHealingEnemy = br.ReadInt32();
		
		statAlliesAffectedBySkills = br.ReadInt32();
		statEnemiesAffectedBySkills = br.ReadInt32();

        // for future features
		br.ReadInt32();
		// Reads and drops the padding slots so the stream ends up positioned after the full
		// record.
		br.ReadInt32();
		br.ReadInt32();
        br.ReadInt32();
		br.ReadString();
		br.ReadString();
	}

    // random playstyle building blocks goes below
    #region Random playstyle building blocks
    private static string[] STYLE_TURN_2_FINISHER_0_0 = { "scout", "explorer", "spotter", 
                                                            "pioneer", "patrol", 
                                                                "lookout", "picket" };
    /// <summary>
    /// Every list here is passed to GetRandom, so each must keep at least one entry, or the index
    /// range becomes invalid.
    /// </summary>
    private static string[] STYLE_TURN_2_FINISHER_0_1 = { "refugee",
                                                            "coward", "quitter", "deserter",
                                                            "dropout", "shirker", "wimp", "goof-off" };

    private static string[] STYLE_TURN_2_FARMER = { "farmer", "raider", "plunderer",
                                                        "bandit", "looter", "brigand",
                                                        "marauder", "highwayman", "collector" };
    private static string[] STYLE_TURN_2_ADVENTURER = { "adventurer", "gambler", "daredevil",
                                                            "venturer"};
    /// <summary>
    /// Chosen both when no HP was lost but damage was dealt, and when there were kills without any
    /// deaths.
    /// </summary>
    private static string[] STYLE_x_0 = { "assassin", "liquidator", "executioner" };

    private static string[] STYLE_0_0 = { "spy", "investigator", "agent" };

    // kill rate rank styles
    private static string[] STYLE_KILLRATE_RANK_1 = { "mastermind", "field marshal"};
    private static string[] STYLE_KILLRATE_RANK_2 = { "tactician", "commander", "conqueror", "hero" };
    private static string[] STYLE_KILLRATE_RANK_3 = { "officer", "leader", "subduer", "vanquisher", "warrior"};
    private static string[] STYLE_KILLRATE_RANK_4 = { "soldier", "fighter", "mercenary", "hired sword" };
    private static string[] STYLE_KILLRATE_RANK_5 = { "butcher", "slaughterer", "hooligan",
                                                        "ruffian", "thug", "rowdy", "troublemaker"};

    private static string[] QUALIFIER_MOVEMENT_0 = { "motionless", "undecided",
                                                        "frozen", "immobile", "inert", "lifeless", "paralyzed", "stationary" };
    private static string[] QUALIFIER_RANK_1 = { "skillfull", "proficient", "accomplished",
                                                    "competent", "clever", "outstanding" };
    private static string[] QUALIFIER_RANK_5 = { "merciless", "brutal", "barbaric",
                                                    "cruel", "sadistic", "ruthless", "heartless" };
    private static string[] QUALIFIER_THOROUGH = { "organized", "methodical",
                                                    "disciplined", "systematic" };

    /// <summary>
    /// Used only when no direct damage was dealt and no HP was lost, and later type checks can
    /// still replace it.
    /// </summary>
    private static string[] VIOLENCE_0_0 = { "Careful", "Peaceful", "Placid", "Harmless", "Peace-loving", "Nonviolent",
                                                "Amicable", "Gentle", "Composed", "Sociable", "Untroubled", "Tranquil" };  // can't hurt anyone
    private static string[] VIOLENCE_x_0 = { "Unseen", "Invsible", "Ghostly", "Imperceptible", "Concealed" }; // no damage taken at all
    private static string[] VIOLENCE_X_x = { "Evading", "Dodging", "Eluding", "Outwitting"}; // taken damage < 30% of dealt damage
    private static string[] VIOLENCE_HEALER_TYPE = { "Fostering", "Nursing", "Caring", "Aiding" };
    private static string[] VIOLENCE_RETALIATOR = {"Avenging", "Defending", "Retorting", "Repaying"}; // > 30% +

    #endregion


    // random playstyle building blocks end 


    /// <summary>
    /// generates a playstyle from currest stats items, no trigger to repopulate
    /// not debatable, no logic influence what&hoever
    /// </summary>
    /// <returns></returns>
    public string GetPlaystlye(SystemRegistry reg)
    {
        // The result reads as the type, a comma, then the qualifier and descriptor, for example
        // "Dodging, organized soldier." Later checks may overwrite an earlier pick, so the order
        // of the blocks below decides which wording wins.
        string randomDescriptor = string.Empty; // quantifies skills
        string randomType = string.Empty; // quantifies personality
        string randomQualifier = string.Empty; // more colourful sillines

        // Short scenarios skip the loss and kill-ratio logic entirely; their descriptor depends on
        // spawn level, kills, attacks and damage.
        if (statTurns <= 2)
        {
            // Example: spawn level 7 against an ally average of 5 gives 7 >= 5 + 2, so the farmer,
            // XP farmer or adventurer choice applies.
            if (reg.sm.GetSpawnLvl() >= reg.allyPool.GetAverageLvl() + 2)
            {
                if (statNoOfKills >= 2)
                {
                    randomDescriptor = GetRandom(STYLE_TURN_2_FARMER);
                }
                else if (statNoOfAttacks >= 5)
                {
                    randomDescriptor = "XP farmer";
                }
                else
                {
                    randomDescriptor = GetRandom(STYLE_TURN_2_ADVENTURER);
                }
            }
            else if (statTotalDamageDirect == 0)
            {
                randomDescriptor = GetRandom(STYLE_TURN_2_FINISHER_0_0);
            }
            else if (statNoOfKills >= 2)
            {
                randomDescriptor = GetRandom(STYLE_TURN_2_FARMER);
            }
            else
            {
                randomDescriptor = GetRandom(STYLE_TURN_2_FINISHER_0_1);
            }
        }
        else if (statTotalHPLoss == 0)
        {
            // With no HP lost, dealing no damage gives the spy wording, while dealing damage gives
            // assassin wording plus an unseen type, which later blocks then leave alone.
            if (statTotalDamageDirect == 0)
            {
                randomDescriptor = GetRandom(STYLE_0_0);
            }
            else
            {
                randomDescriptor = GetRandom(STYLE_x_0);
                randomType = GetRandom(VIOLENCE_x_0);
            }
        }
        else if (statNoOfKills > 0)
        {
            if (statNoOfDeaths == 0)
            {
                randomDescriptor = GetRandom(STYLE_x_0);
            }
            else
            {
                // Example: 7 kills and 2 deaths give 3.5, which reaches rank 1 and also sets a
                // rank-1 qualifier. In scenario 1 the same stats halve to 1.75, which falls into
                // rank 4.
                float styleSwitch = (float)statNoOfKills / (float)statNoOfDeaths;
                if (reg.sm.GetScenId() == 1)
                {
                    styleSwitch /= 2;
                }
                if (styleSwitch >= 3.5f)
                {
                    randomQualifier = GetRandom(QUALIFIER_RANK_1);
                    randomDescriptor = GetRandom(STYLE_KILLRATE_RANK_1);
                }
                else if (styleSwitch >= 2.6f)
                {
                    randomDescriptor = GetRandom(STYLE_KILLRATE_RANK_2);
                }
                else if (styleSwitch >= 1.8f)
                {
                    randomDescriptor = GetRandom(STYLE_KILLRATE_RANK_3);
                }
                else if (styleSwitch >= 1.0f)
                {
                    randomDescriptor = GetRandom(STYLE_KILLRATE_RANK_4);
                }
                else
                {
                    randomDescriptor = GetRandom(STYLE_KILLRATE_RANK_5);
                }
            }
        }

        // Only the rank-1 branch sets a qualifier before this point, so every other path gets its
        // qualifier from movement and losses here or from the fallback.
        if (string.IsNullOrEmpty(randomQualifier))
        {
            if (statAlliesMoved == 0)
            {
                randomQualifier = GetRandom(QUALIFIER_MOVEMENT_0);
            }
            else if (statOutpostsLost == 0 && statPillarsLost == 0)
            {
                //modify randomQualifier cautious, organized
                randomQualifier = GetRandom(QUALIFIER_THOROUGH);
            }
        }

        if (string.IsNullOrEmpty(randomType))
        {
            if (statTotalDamageDirect == 0 && statTotalHPLoss == 0)
            {
                randomType = GetRandom(VIOLENCE_0_0);
            }
            // The ratio is healing times 100 over HP loss, compared with 0.3. Example: 1 healing
            // against 300 loss gives 0.333, which picks a healer type.
            if (statTotalHPLoss > 0 && statHealingAlly * 100f / statTotalHPLoss >= 0.3f)
            {
                randomType = GetRandom(VIOLENCE_HEALER_TYPE);
            }
            // This replaces any qualifier chosen earlier, including the rank-1 one, whenever
            // healing is this low compared with loss.
            if (statTotalHPLoss > 0 && statHealingAlly * 100f / statTotalHPLoss <= 0.08f)
            {
                randomQualifier = GetRandom(QUALIFIER_RANK_5);
            }
            // Runs last in this block, so a retaliator pick overrides a peaceful or healer type
            // chosen just above.
            if (statTotalDamageDirect > 0 && (float)statTotalDamageRetaliate / (float)statTotalDamageDirect >= 0.3f)
            {
                randomType = GetRandom(VIOLENCE_RETALIATOR);
            }
        }

        // Reached only when no type was set so far; example: 30 HP lost against 100 direct damage
        // gives 0.3 and an evading type.
        if (string.IsNullOrEmpty(randomType)
                && statTotalDamageDirect > 0
                && (float)statTotalHPLoss / (float)statTotalDamageDirect <= 0.3f)
        {
            randomType = GetRandom(VIOLENCE_X_x);
        }
 
        if (string.IsNullOrEmpty(randomType))
        {
            randomType = "Adapted";
        }
        if (string.IsNullOrEmpty(randomQualifier))
        {
            randomQualifier = "elusive";
        }
        if (string.IsNullOrEmpty(randomDescriptor))
        {
            randomDescriptor = "generalist";
        }

        // The fallbacks above guarantee all three parts are non-empty, so the result always has a
        // type, a qualifier and a descriptor.
        return randomType + ", " + randomQualifier + " " + randomDescriptor + ".";
    }

    /// <summary>
    /// wrapper to simplify code
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    private string GetRandom(string[] list)
    {
        // Picks one entry with equal chance per index, given the inclusive maximum.
        return list[Randomizer.getInt(0, list.Length - 1)];
        // max is inclusive
    }
}
