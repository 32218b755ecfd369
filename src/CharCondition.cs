/// <summary>
/// Holds a character's status ailments as bit flags in one byte and maps the set flags to a list of
/// frame numbers for display. Flags are added with bitwise OR and removed with AND-NOT.
/// GetFrameSequence reads them in a fixed order, so the same set always gives the same list.
/// </summary>
public class CharCondition
{
	public const byte STATUS_NORMAL = 0;
	public const byte STATUS_POISONED = 1 << 0;
	public const byte STATUS_SILENCED = 1 << 1;
	public const byte STATUS_BEWITCHED = 1 << 2;
	public const byte STATUS_CONFUSED = 1 << 3;
	public const byte STATUS_PROTECTED = 1 << 4;
	public const byte STATUS_BERSERKER = 1 << 5;
	
    /// <summary>
    /// Bit set of the STATUS_ constants, with zero meaning no ailment. Bits 6 and 7 have no
    /// constant, and GetFrameSequence ignores them.
    /// </summary>
    private byte condition;
    
    /// <summary>
    /// GetFrameSequence returns this same array every time no known ailment bit is set.
    /// </summary>
    private static int[] SEQ_NORMAL = { 0 };
    
    private static int FRAME_POISON = 1;
    private static int FRAME_SILENCED = 2;
    private static int FRAME_SLEEPING = 3;
    private static int FRAME_CONFUSED = 4;
    private static int FRAME_PROTECTED = 5;
    private static int FRAME_BERSERKER = 6;

    public CharCondition()
    {
        condition = STATUS_NORMAL;
    }

    public byte GetConditions()
    {
        return condition;
    }

    public bool IsNormal()
    {
        return condition == STATUS_NORMAL;
    }

    /// <summary>
    /// When ailment has several bits, the result is true only if all of them are set. For condition
    /// 0x09, HasCondition(0x01) is true but HasCondition(0x03) is false.
    /// </summary>
    public bool HasCondition(byte ailment)
    {
    	// STATUS_NORMAL asks whether nothing at all is set, because (x & 0) == 0 would be true for
    	// every value.
    	if (ailment == STATUS_NORMAL)
    		return condition == STATUS_NORMAL;

        return (condition & ailment) == ailment;
    }

    public void AddCondition(byte ailment)
    {
    	// Adding STATUS_NORMAL clears every flag instead of doing a no-op OR with zero.
    	if (ailment == STATUS_NORMAL)
    	{
    		condition = STATUS_NORMAL;
    		return;
    	}
    	
        condition |= ailment;
    }

    public void RemoveCondition(byte ailment)
    {
        // ~ailment promotes to int, so the result needs the byte cast to compile. Removing a flag
        // that is not set changes nothing.
        condition = (byte) (condition & ~ailment);	// make sure to cast explicitly
    }
    
    public void RemoveAllConditions()
    {
        condition = STATUS_NORMAL;
    }
    
    public int[] GetFrameSequence()
    {
    	if (IsNormal() == true)
    		return SEQ_NORMAL;
    		
    	// Works in two passes: the first counts the set flags to size the array, and the second
    	// fills it in the same order. Poisoned plus confused (0x09) gives {1, 4}.
    	int anzCondition = 0;
    	if (HasCondition(STATUS_POISONED))
    		anzCondition++;

    	if (HasCondition(STATUS_SILENCED))
    		anzCondition++;
    		
    	if (HasCondition(STATUS_BEWITCHED))
    		anzCondition++;
    		
    	if (HasCondition(STATUS_CONFUSED))
    		anzCondition++;
    		
    	if (HasCondition(STATUS_PROTECTED))
    		anzCondition++;
    		
    	if (HasCondition(STATUS_BERSERKER))
    		anzCondition++;

    	// Reached when only bits without a constant are set, for example 0x40.
    	if (anzCondition == 0)
    		return SEQ_NORMAL;
    		
    	int[] seq = new int[anzCondition];
    		
    	anzCondition = 0;
    	
    	if (HasCondition(STATUS_POISONED))
    		seq[anzCondition++] = FRAME_POISON;

    	if (HasCondition(STATUS_SILENCED))
    		seq[anzCondition++] = FRAME_SILENCED;
    		
    	if (HasCondition(STATUS_BEWITCHED))
    		seq[anzCondition++] = FRAME_SLEEPING;
    		
    	if (HasCondition(STATUS_CONFUSED))
    		seq[anzCondition++] = FRAME_CONFUSED;
    		
    	if (HasCondition(STATUS_PROTECTED))
    		seq[anzCondition++] = FRAME_PROTECTED;
    		
    	if (HasCondition(STATUS_BERSERKER))
    		seq[anzCondition++] = FRAME_BERSERKER;
    		
    	return seq;
    }
}
