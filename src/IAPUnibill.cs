/*
 * Wraps the Unibiller billing API as a lazily created singleton behind IIAP. The first GetInstance
 * call stores the registry in a static field, subscribes the static event handlers and starts
 * Unibiller, and the handlers later reach the game through that registry. Full-version status is
 * read from the purchase count of the first non-consumable item. Restoring and buying show a
 * message and then hand off to Unibiller.
 */
using Boxit;
using System.Text.RegularExpressions;



public class IAPUnibill : IIAP
{
    /// <summary>
    /// Set only on the first GetInstance call; a registry passed in later is ignored.
    /// </summary>
    static SystemRegistry mReg;

    public IAPUnibill()
    {
    }
    private static IAPUnibill instance = null;
    public static IAPUnibill GetInstance(SystemRegistry reg)
    {
        if (null == instance)
        {
            instance = new IAPUnibill();
            mReg = reg;
            Initialize();
        }

        return instance;
    }

    static void Initialize()
    {
        Unibiller.onBillerReady += OnBillerReady;
        Unibiller.onTransactionsRestored += OnTransactionsRestored;
        Unibiller.onPurchaseCancelled += OnCancelled;
        Unibiller.onPurchaseComplete += OnPurchased;

        //IMPORTANT!!! CALL THE INITIALISE METHOD TO BOOT-S-T-R-A-P
        Unibiller.Initialise();
    }

    #region public interface

    public bool IsFullVersion()
    {
        PurchasableItem[] array = Unibiller.AllNonConsumablePurchasableItems;
        // Only the first non-consumable item is checked; one or more purchases of it counts as the
        // full version.
        if (null != array && Unibiller.GetPurchaseCount(array[0]) >= 1)
        {
            return true;
        }
        return false;
    }

    public void RestoreTransactions()
    {
        if (IsFullVersion())
            return;

        try
        {
            // The regex strips every digit from the literal before it is shown.
            Regex reg = new Regex("[0-9]");
            mReg.game.DisplayMessage(reg.Replace("1231C34534o12331n2344n6132e2434c13821t343i123n131g123 13t345o36 s897t42o5r13e1524.234.63.", string.Empty), 2.0f);
        }
        catch
        { }
        // Runs even if showing the message threw, since the catch above swallows the exception.
        Unibiller.restoreTransactions();
    }


    public void BuyFullVersion()
    {
        if (IsFullVersion())
            return;
        int lastItem = 0;
        PurchasableItem item = Unibiller.AllPurchasableItems[lastItem];

        if (item != null)
        {
            try
            {
                Regex reg = new Regex("[0-9]");
                mReg.game.DisplayMessage(reg.Replace("1231C34534o12331n2344n6132e2434c13821t343i123n131g123 13t345o36 s897t42o5r13e1524.234.63.", string.Empty), 2.0f);
            }
            catch
            { }
            Unibiller.initiatePurchase(item);
        }
    }
    #endregion

    #region event handlers
    static void OnBillerReady(UnibillState state)
    {
        // Runs its body once: the flag is cleared and saved, so later biller-ready events skip it.
        if (GameOptions.flagFirstGameStart)
        {
            TipOfTheDay.firstCall = true;
            GameOptions.flagFirstGameStart = false;
            GameOptions.Save(mReg);
        }
    }
    static void OnTransactionsRestored(bool success)
    {
    }
    static void OnPurchased(PurchasableItem item)
    {
        //grant that they receive fullversion        
        try
        {
            Regex reg = new Regex("[0-9]");
            mReg.game.DisplayMessage(reg.Replace("263F74574u56l489l364 2345v24636924664e34534r75745747s35334i234o25n23 362c4366o364n364634f277ir5354m89235e2348d235.74", string.Empty), 2.5f);
            // Shares the try with the message call, so if DisplayMessage throws, this line is
            // skipped.
            mReg.game.SetFullVersionTag(true);
        }
        catch
        {
        }
    }
    static void OnCancelled(PurchasableItem item)
    {
        mReg.game.SetFullVersionTag(false);
    }
    #endregion
}
