/*
 * A grid cursor sprite that loops one of several frame sequences and can show a short text label
 * over itself. Init must run before SetText or any SetCursor method, since it finds and sets up
 * the CursorText child those methods use. Each SetCursor method switches the loop only when a
 * different sequence is requested, and hides the label. SetCursorSPM is the exception: it shows
 * the label.
 */
using System;
using Boxit;
using UnityEngine;

public class Cursor : GridSprite
{
	// ANIMATION EFFECTS
	// normal:
	// + 0: cursor semi
	// + 1: cursor open 1
	// + 2: cursor open 2
	// + 3: cursor wide
	
	// walk:
	// + 4: up (shake up)
	// + 5: normal (no shake)
	// + 6: down (shake down)

	// attack:
	// + 8: circle 1
	// + 9: circle 2
	// + 10: circle 3
	// + 11: wide
	
	//spm:
	// + 12: circle left
	// + 13: circle up
	// + 14: circle down
	// + 15: circle right
	
	// waiting:
	// + 16: 1
	// + 17: 2
	// + 18: 3
	// + 19: 4
	
	// = 24 frames
	private int[] FRAME_SEQ_NORMAL = {0, 1, 2, 3, 2, 1};
	private int[] FRAME_SEQ_WALK = {4, 5, 6, 5};
	private int[] FRAME_SEQ_ATTACK = {8, 9, 10, 11, 10, 9};
	private int[] FRAME_SEQ_SPM= {12, 13, 14, 15, 15, 13};
	private int[] FRAME_SEQ_HOURGLASS = {16, 17, 18, 19};
	/// <summary>
	/// Each talk frame is listed four times, so both stay up four times as long as a single entry
	/// in the other loops.
	/// </summary>
	private int[] FRAME_SEQ_TALK = {20, 20, 20, 20, 21, 21, 21, 21}; 
	private float FRAME_SPEED = 0.1f;
		
	/// <summary>
	/// Points to one of the arrays above, and the setters compare references to tell which loop is
	/// active. It is null until the first setter runs.
	/// </summary>
	private int[] mCurrentFrameSequence;
	
	private FontHP fontCursorText;
	
	private Vector3 fontCursorPosition = new Vector3();
	
	public Cursor()
	{
		this.SetFrameSequenceSpeed(FRAME_SPEED);
	}
	
	// #########################
	public void Init(SystemRegistry reg, TileGrid theTileGrid)
	{		
		this.Init(theTileGrid);
		// Needs a child object named CursorText with a FontHP component, or this line fails.
		this.fontCursorText = this.transform.Find("CursorText").GetComponent<FontHP>();
		this.fontCursorText.kerning = -0.03f;
		this.fontCursorText.Init(reg);
	}
	
	
	public Boolean IsCursorTextEmpty()
	{
		// The label counts as empty only when its text is exactly a single space.
		return this.fontCursorText.text.Equals(" ");
	}
	
	// --------------------------------------
	public void SetText(string text)
	{		
		fontCursorText.SetText(text);
		// Centers the label over the cursor horizontally and raises it by 16% of the cursor
		// height. Dividing by 2.1 instead of 2 moves it slightly left. Example: cursor width 1.0
		// and text width 0.58 give an offset of 0.42 / 2.1 = 0.2.
		fontCursorPosition.Set(transform.position.x + (this.GetWidth() - fontCursorText.GetTextWidthInWorldSpace()) / 2.1f,
													 transform.position.y + this.GetHeight() * 0.16f, 
													 0);		
		fontCursorText.transform.position = this.fontCursorPosition;
	}
	
	// ------ SPRITE MODIFIERS ------
	public void SetCursorNormal()
	{
		// Skipping when the loop is already active keeps repeated calls from restarting the
		// animation.
		if (mCurrentFrameSequence != FRAME_SEQ_NORMAL)
		{
			mCurrentFrameSequence = FRAME_SEQ_NORMAL;
			SetFrameSequence(mCurrentFrameSequence);	
			fontCursorText.SetInvisible(true);
		}
	}
	
	public void SetCursorWalk()
	{
		if (mCurrentFrameSequence != FRAME_SEQ_WALK)
		{
			mCurrentFrameSequence = FRAME_SEQ_WALK;
			SetFrameSequence(mCurrentFrameSequence);		
			fontCursorText.SetInvisible(true);
		}
	}
	
	public Boolean IsWalking()
	{
		return mCurrentFrameSequence == FRAME_SEQ_WALK;	
	}
	
	public void SetCursorAttack()
	{
		if (mCurrentFrameSequence != FRAME_SEQ_ATTACK)
		{
			mCurrentFrameSequence = FRAME_SEQ_ATTACK;
			SetFrameSequence(mCurrentFrameSequence);		
			fontCursorText.SetInvisible(true);	
		}
	}
	
	public void SetCursorTalk()
	{
		if (mCurrentFrameSequence != FRAME_SEQ_TALK)
		{
			mCurrentFrameSequence = FRAME_SEQ_TALK;
			SetFrameSequence(mCurrentFrameSequence);		
			fontCursorText.SetInvisible(true);	
		}
	}
	
	public void SetCursorHourglass()
	{
		if (mCurrentFrameSequence != FRAME_SEQ_HOURGLASS)
		{
			mCurrentFrameSequence = FRAME_SEQ_HOURGLASS;
			SetFrameSequence(mCurrentFrameSequence);		
			fontCursorText.SetInvisible(true);	
		}
	}
	
	public void SetCursorSPM()
	{
		if (mCurrentFrameSequence != FRAME_SEQ_SPM)
		{
			mCurrentFrameSequence = FRAME_SEQ_SPM;
			SetFrameSequence(mCurrentFrameSequence);		
			// Text set by SetText becomes visible only in this state.
			fontCursorText.SetInvisible(false);	
		}
	}
 
}
