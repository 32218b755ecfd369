/// <summary>
/// Plain data holder describing one character class, with public fields read and written directly
/// and a few numeric defaults set inline.
/// </summary>
public class CharClassSpecification {

	public byte classId;
	public byte templateId;
	public string className;
	public byte race;
	public byte gender;
	public string classImageName;
	public int rangeType = 0;
	public int hireFee = 0;
	public byte portraitIndex = 0;
	public byte classAbility;

    public int frameSequenceSpeed = 550;
	
	public CharClassSpecification(){}
	
}
