/*
 * Tracks the left mouse button across frames and classifies each press as short, long, very long
 * or drag. Only IsButtonReleased changes that state, so the other queries see new values only
 * after it runs each frame; it returns true once, on the frame a non-drag press ends. A static
 * lock set through SetExclusiveUsage makes every query of other instances return false, apart from
 * GetStartClickPosition and Reset.
 */
using UnityEngine;

public class MouseController  
{
	// Stuff needed for drag/swipe handling
	private bool flagMouseClickActive;
	private bool flagIsDrag;
	
	private bool flagIsLongClick;
	private bool flagLongClickUsed;
	private bool flagIsVeryLongClick;
	private float timestampClickStarted;

	private Vector3 initialClickPosition = new Vector3();
	
	/// <summary>
	/// Shared by all instances; changed only by SetExclusiveUsage.
	/// </summary>
	private static bool flagUsageLocked = false;
	private bool flagUsageReservedForThisInstance;
	
	// ____________________________________________________________________
	public bool IsLongPress()
	{
		if (flagUsageLocked && !flagUsageReservedForThisInstance)
		{
			return false;
		}
		return flagIsLongClick;
	}
	
	// ____________________________________________________________________
	public bool IsVeryLongPress()
	{
		if (flagUsageLocked && !flagUsageReservedForThisInstance)
		{
			return false;
		}
		return flagIsVeryLongClick;
	}
	
	// ____________________________________________________________________
	public bool IsLongPressOnce()
	{
		if (flagUsageLocked && !flagUsageReservedForThisInstance)
		{
			return false;
		}
		if (flagIsDrag) 
		{
			return false;
		}
			
		// True only on the first call after the long threshold passes within one press;
		// flagLongClickUsed is cleared when IsButtonReleased sees the next press start.
		if (flagIsLongClick && !flagLongClickUsed)
		{
			flagLongClickUsed = true;	// So that it can be used only once per click
			return true;
		}
		else
		{
			return false;		
		}
	}
	
	// ____________________________________________________________________
	public bool IsPressOnce()
	{
		if (flagUsageLocked && !flagUsageReservedForThisInstance)
		{
			return false;
		}
		return Input.GetMouseButtonDown(0);
	}
	
	// ____________________________________________________________________
	public bool IsButtonReleased()
	{
		if (flagUsageLocked && !flagUsageReservedForThisInstance)
		{
			return false;
		}
		if (Input.GetMouseButtonDown (0))
		{
			// start of long/short (and drag) click
			flagMouseClickActive = true;
			flagIsDrag = false;
			flagLongClickUsed = false;
			
			initialClickPosition = Input.mousePosition;

			timestampClickStarted = Time.time;
			return false;
		}
		else
		{
			if (flagMouseClickActive)
			{
				if (Input.GetMouseButton(0))
				{
					// is the click a short, long or very long click?
					if ((Time.time - timestampClickStarted) > GameConfiguration.LONG_TAP_TIMER)
					{
						flagIsLongClick = true;
					}
					if ((Time.time - timestampClickStarted) > GameConfiguration.LONG_TAP_TIMER + 0.38f)
					{
						flagIsVeryLongClick = true;
					}

					// is the click a drag?
					if (!flagIsDrag)
					{
						Vector3 currPosition = Input.mousePosition;
						
						// Either axis moving beyond DRAG_THRESHOLD_PIXEL from the press point
						// marks a drag, which then stays set for the rest of the press.
						if (Mathf.Abs(currPosition.x - initialClickPosition.x) > SystemRegistry.DRAG_THRESHOLD_PIXEL || Mathf.Abs(currPosition.y - initialClickPosition.y) > SystemRegistry.DRAG_THRESHOLD_PIXEL)
						{
							flagIsDrag = true;
						}						
					}					
				}				
				
				// Release clears the long flags but keeps flagIsDrag until the next press, so
				// IsDragActive still reports the finished drag.
				if (!Input.GetMouseButton(0))
				{
					// mouse click has ended
					flagMouseClickActive = false;
					
					flagIsLongClick = false;
					flagIsVeryLongClick = false;
					
					if (!flagIsDrag)
					{
						return true;
					}
				}
			}
			return false;
		}		
	}

	// ____________________________________________________________________
	public Vector3 GetStartClickPosition()
	{
		return initialClickPosition;
	}

	public bool IsDragActive()
	{
		if (flagUsageLocked && !flagUsageReservedForThisInstance)
		{
			return false;
		}
		return flagIsDrag;
	}
	
	// ____________________________________________________________________
	public bool IsMouseClickActive()
	{
		if (flagUsageLocked && !flagUsageReservedForThisInstance)
		{
			return false;
		}
		return flagMouseClickActive;
	}
	
	// ____________________________________________________________________
	public void Reset()
	{
		flagMouseClickActive = false;
		flagIsDrag = false;
		flagIsLongClick = false;
		flagLongClickUsed = false;
		
		flagIsVeryLongClick = false;
		
		initialClickPosition.Set(0f, 0f, 0f);
	}
	
	// ____________________________________________________________________
	public void SetExclusiveUsage(bool flag)
	{
		// Passing false clears the static lock for every instance, whichever one set it.
		flagUsageReservedForThisInstance = flag;
		
		flagUsageLocked = flag;
	}
}
