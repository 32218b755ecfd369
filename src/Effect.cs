/// <summary>
/// An effect that exposes its originating character, its target coordinate, whether it is busy, and
/// a way to discard it.
/// </summary>
public interface Effect
{
	Char GetOriginator();

	Coord GetTargetPos();

	bool IsBusy();

	void Discard();
}
