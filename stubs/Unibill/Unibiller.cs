// Stand-in for the Unibill billing service. It is not rebuilt and always answers unpaid: it holds
// one non-consumable item that was never bought, a purchase is cancelled, and a restore fails.
using System;

public enum UnibillState { SUCCESS }

public class PurchasableItem
{
	public string Id;
	public PurchasableItem(string id) { Id = id; }
}

public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<bool> onTransactionsRestored;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseComplete;

	private static PurchasableItem fullVersion = new PurchasableItem("full_version");

	public static PurchasableItem[] AllPurchasableItems { get { return new PurchasableItem[] { fullVersion }; } }
	public static PurchasableItem[] AllNonConsumablePurchasableItems { get { return AllPurchasableItems; } }

	public static void Initialise()
	{
		if (onBillerReady != null)
			onBillerReady(UnibillState.SUCCESS);
	}

	public static int GetPurchaseCount(PurchasableItem item) { return 0; }

	public static void initiatePurchase(PurchasableItem item, string developerPayload = "")
	{
		if (onPurchaseCancelled != null)
			onPurchaseCancelled(item);
	}

	public static void restoreTransactions()
	{
		if (onTransactionsRestored != null)
			onTransactionsRestored(false);
	}
}
