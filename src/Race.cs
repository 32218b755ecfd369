/// <summary>
/// Race ids as CharClassSpecification.race holds them (cs&lt;classId&gt; resources). Races up to
/// TYPE_MAX carry silver; BEAST and BOSS are the two races that the hunter abilities and Beast
/// Shot treat together.
/// </summary>
public class Race
{
	public const int HUMAN = 1;
	public const int UNDEAD = 2;
	public const int BEAST = 3;
	public const int BOSS = 4;

	public const int TYPE_MAX = 2;
}
