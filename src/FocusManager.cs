/// <summary>
/// LEVEL_3: the highest focus level; Focus.SetLevel refuses anything above 3.
/// </summary>
public class FocusManager
{
	public const int LEVEL_3 = 3;
}
