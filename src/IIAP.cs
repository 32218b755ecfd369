using UnityEngine;

/// <summary>
/// Purchase interface for unlocking the full version.
/// </summary>
public interface IIAP
{
    bool IsFullVersion();

    void RestoreTransactions();
    void BuyFullVersion();
}

/// <summary>
/// In-memory purchase service: buying sets a flag and performs no transaction.
/// </summary>
public class IAPDummy : IIAP
{
    private static IAPDummy instance = null;
    private static SystemRegistry mReg;
	private bool flagFullVersion;

    /// <summary>
    /// Only the first call creates the instance and stores the registry, so later calls with a
    /// different registry still use the first one.
    /// </summary>
    public static IAPDummy GetInstance(SystemRegistry reg)
    {
        if (instance == null)
        {
            instance = new IAPDummy();
            mReg = reg;
            
            IAPDummy.Initialize();
        }

        return instance;
    }

    /// <summary>
    /// Runs once per process. On a first game start it makes the first tip shown be index 0 and
    /// saves the cleared flag.
    /// </summary>
    private static void Initialize()
    {
        if (GameOptions.flagFirstGameStart)
        {
            TipOfTheDay.firstCall = true;
            GameOptions.flagFirstGameStart = false;
            GameOptions.Save(mReg);
        }
    }

    public bool IsFullVersion()
    {
	return flagFullVersion; 
    }

    public void RestoreTransactions()
    {
    }

    /// <summary>
    /// The flag is set before the try block, so the version counts as full even if the message or
    /// tag update throws.
    /// </summary>
    public void BuyFullVersion()
    {
        flagFullVersion = true;

        try
        {
            // Every digit is removed from the literal below before the text is displayed.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"[0-9]");
            mReg.game.DisplayMessage(regex.Replace(@"224I5454A3454P35345D6u234m55m24y234:34 3F74574u56l489l364 2345v24636924664e34534r75745747s35334i234o25n23 362c4366o364n364634f277ir5354m89235e2348d235.74", string.Empty), 2.5f);
            mReg.game.SetFullVersionTag(true);
        }
        catch
        {
        }
    }
}
