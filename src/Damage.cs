/// <summary>
/// Result of EngineCharacter.CalculateEffectiveDamage: the hit points a blow takes, and whether
/// it was a critical hit.
/// </summary>
public class Damage
{
	public int amount;
	public bool flagCritical;
}
