/*
 * A screen-sprite button whose look is picked by single-frame sequences: disabled 0, inactive 1,
 * active 2, highlighted 3, black 4 and green 5. It carries one or two text labels, which are
 * created only when first needed and are parented to the button so they move with it. MyUpdate
 * runs a press cycle. A left click inside the button stores the current sequence and shows the
 * highlighted frame. On release the stored sequence comes back, unless
 * SetModeTriggeredFromOutside(true) has handed that choice to other code, which may call
 * SetPreviousFrameSequence. Label positions are worked out again whenever the text or the button
 * position changes.
 */
using UnityEngine;

 public class Button : ScreenSprite 
{
	private	const float	FONT_SIZE = 0.75f;
	
	private FontBasic font1;
	private FontBasic font2;	// in case of two line buttons OR in case of button with text and number
	private	bool	flagTwoLines;
	
	private	bool	flagFrameSequenceChangedFromOutside; // EXAMPLE in tactical battle no button changes to "previous frame" when user clicks button!!
	
	private int[] previousFrameSequence = new int[1];
	private	bool	flagBtnActive;
	
	/// <summary>
	/// MyUpdate tests for the disabled state by array reference, so every state change must go
	/// through these shared arrays.
	/// </summary>
	private static int[] STATE_ACTIVE 	= {2};
	private static int[] STATE_INACTIVE = {1};
	private static int[] STATE_DISABLED = {0};
	private static int[] STATE_BLACK = {4};
	private static int[] STATE_GREEN = {5};
	private static int[] STATE_HIGHLITED = {3};
	
	public Button()
	{
	}
	
	public void	SetModeTriggeredFromOutside(bool flag)
	{
		flagFrameSequenceChangedFromOutside = flag;
	}
	
	public  void SetText(string label)
	{
		// The first call creates the label, gives it the text colour and parents it to the button.
		if (font1 == null)
		{
			font1 = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, FONT_SIZE);
			font1.SetColorMaterial(GameConfiguration.COLOR_TEXT);
			font1.transform.parent = myTransform;
		}
		flagTwoLines = false;
		font1.SetText(label);
		if (font2 != null)
		{
			font2.SetActive(false);
		}
		SetFontPosition();
	}
	
	public  string GetText()
	{
		if (font1 == null)
		{
			return string.Empty;
		}
		return font1.text;
	}
	
	public  void SetText(string label1, string label2)
	{
		if (font1 == null)
		{
			font1 = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, FONT_SIZE);
			font1.transform.parent = myTransform;
		}
		if (font2 == null)
		{
			font2 = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, FONT_SIZE);
			font2.transform.parent = myTransform;
		}
		
		flagTwoLines = true;
		font1.SetText(label1);
		font2.SetText(label2);
		font2.SetActive(true);
		SetFontPosition();
	}
	
	public override void SetPosition(float x, float y, float z)
	{
		base.SetPosition(x,y,z);
		// Before any SetText there is no label to move.
		if (font1 != null)
		{
			SetFontPosition();
		}
	}
	
	public  void SetColorMaterialFont1(int color)
	{
		if (font1 != null)
		{
			font1.SetColorMaterial(color);
		}
	}

	public  void SetColorMaterialFont2(int color)
	{
		if (font2 != null)
		{
			font2.SetColorMaterial(color);
		}
	}

	private void SetFontPosition()
	{
		if (flagTwoLines == true)
		{
			font1.SetPosition(GetX() + (GetWidthInScreenSpace() - font1.GetWidthInScreenSpace())/2.0f, GetY() + font1.GetHeightInScreenSpace() * 0.76f, -2.0f);
			font2.SetPosition(GetX() + (GetWidthInScreenSpace() - font2.GetWidthInScreenSpace())/2.0f, GetY() + font2.GetHeightInScreenSpace() * 1.85f, -2.0f);
		}
		else
		{
			font1.SetPosition(GetX() + (GetWidthInScreenSpace() - font1.GetWidthInScreenSpace())/2.0f, GetY() + (GetHeightInScreenSpace() - font1.GetHeightInScreenSpace())/2.0f, -2.0f);
		}
	}

	public void 	SetStateInactive()
	{
		SetFrameSequence(STATE_INACTIVE);
	}
	
	public void	SetStateActive()
	{
		SetFrameSequence(STATE_ACTIVE);
	}
	
	public void	SetStateDisabled()
	{
		SetFrameSequence(STATE_DISABLED);
	}

	/// <summary>
	/// font1 is used here without a null check, so SetText must have been called before this.
	/// </summary>
	public void SetStateDisabledWithGrayColor()
	{
		SetFrameSequence(STATE_DISABLED);
		font1.SetColorMaterial(GameConfiguration.COLOR_GREY);
		if (font2 != null)
		{
			font2.SetColorMaterial(GameConfiguration.COLOR_GREY);
		}
	}

	public void SetStateBlackAndWhite()
	{
		SetFrameSequence(STATE_BLACK);
		
		if (font1 == null)
		{
			font1 = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, FONT_SIZE);
			font1.transform.parent = myTransform;
		}
		font1.SetColorMaterial(GameConfiguration.COLOR_BLACK);
		if (font2 != null)
		{
			font2.SetColorMaterial(GameConfiguration.COLOR_BLACK);
		}

	}

	public void SetGreenButton()
	{
		SetFrameSequence(STATE_GREEN);
		
		if (font1 == null)
		{
			font1 = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, FONT_SIZE);
			font1.transform.parent = myTransform;
		}
		font1.SetColorMaterial(GameConfiguration.COLOR_BLACK);
		if (font2 != null)
		{
			font2.SetColorMaterial(GameConfiguration.COLOR_BLACK);
		}
	}

	/// <summary>
	/// Frame 0 is the frame that STATE_DISABLED shows.
	/// </summary>
	public bool IsDisabled()
	{
		return GetFrame() == 0;
	}

	
	public override void MyUpdate()
	{
		// This is a reference comparison: a different array that also holds {0} would not block
		// input here, although IsDisabled would still return true.
		if (GetFrameSequence() == STATE_DISABLED) // DO NOT DELETE!
		{
			return;
		}
		
		// A press starts only if none is under way, the object is active in the hierarchy and the
		// mouse is inside the button.
		if (Input.GetMouseButtonDown(0) && flagBtnActive == false && gameObject.activeInHierarchy == true && HitTest(Input.mousePosition))
		{
			flagBtnActive = true;
			
			previousFrameSequence = GetFrameSequence();
			SetFrameSequence(STATE_HIGHLITED);
			
			return;
		}

		// Release is detected on the first frame the button is no longer held, wherever the
		// pointer is at that moment.
		if (flagBtnActive == true && Input.GetMouseButton(0) == false)
		{
			flagBtnActive = false;
			
			if (flagFrameSequenceChangedFromOutside == false)
			{
				SetFrameSequence(previousFrameSequence);
			}
		}
	}

	public void SetPreviousFrameSequence()
	{
		SetFrameSequence(previousFrameSequence);
	}

	/// <summary>
	/// Clearing the flag ends the press, so the next release neither restores nor changes the
	/// frame.
	/// </summary>
	public	void	ResetFlagActive()
	{
		flagBtnActive = false;
	}

	

	
}
