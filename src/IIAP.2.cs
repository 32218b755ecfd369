/// <summary>
/// Purchase interface for unlocking the full version.
/// </summary>
public interface IIAP
{
	bool IsFullVersion();

	void RestoreTransactions();

	void BuyFullVersion();
}
