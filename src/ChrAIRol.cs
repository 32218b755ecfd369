/// <summary>
/// AI roles (Char.GetAIRole / SetAIRole, read from the scenario files). A unit created by the
/// engine starts as RANGEDUPMOVE (Char.ai_role = 2); Scenario gives role 1 its start position as
/// the courier target.
/// </summary>
public class ChrAIRol
{
	public const int COURIER = 1;
	public const int RANGEDUPMOVE = 2;
	public const int PATROL = 3;
	public const int SUPPORT = 4;
	public const int MELEEPOOL = 5;
	public const int GUARDIAN = 6;
}
