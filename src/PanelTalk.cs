using UnityEngine;

/// <summary>
/// Conversation panel for battles: shows one monolog at a time with the speaker's portrait,
/// coloured name and typed-out text, centres the camera on the speaker and blocks battlefield input
/// until the last monolog ends or Skip is pressed.
/// </summary>
public class PanelTalk : MonoBehaviour
{
	// the x-coordinates for the conversation row are fixed, the y-coordinates for the alignment of the speaker's name and sprite changes rows deending on the next speaker, which can be in the top, bottom or mid row.
	private float DIALOG_TEXT_X_POS = 0.17f;
	private float SPEAKER_IMAGE_X_POS = 0.01f;
  private const float ROW_SPRITE = 0.758f;
  private const float ROW_TEXT = 0.773f;
  private const float ROW_NAME = 0.954f;

	private SystemRegistry mReg;

	// GUI
	public FontBasic fontSpeakerText;
	public FontBasic fontSpeakerName;
	private ScreenSprite spriteSpeaker;
	public ScreenSprite spriteEliteMark;
	public Button btnCancel;

  /// <summary>
  /// These three sprites are static and survive across panel instances, so they are built once and
  /// then only re-parented and re-positioned on each CreateEntries call.
  /// </summary>
  private static ScreenSprite backgroundHor = null;
  private static ScreenSprite delimiterLine = null;
  private static ScreenSprite tutorialImage = null;

	// flags and counters
	private bool isTalkActive = false;
	private bool flagSkipNextMonolog = false;

	// data (a;b): a is the talking character's name (speaker),  b is the text (monolog)
	private string[,] conversation;

	// flow control
	private int monologCounter;
	private bool flagInitialized = false;
	
	protected MouseController mouseController = new MouseController();
	
    /************************** Client Methods *******************************************/
    /*
     * Creates and registers the GUI and static objects.
     * Cannot be done on initialization as the managers are created after the GUI initialization occurs.
     * 
     */
	public void CreateEntries(SystemRegistry reg)
	{
		this.mReg = reg;
		
		// create static objects only once
    if (null == tutorialImage)
		{
      tutorialImage = this.mReg.factory.CreateScreenSprite(this.mReg, this.mReg.game.orthoCamera.camera, 2, 1, "tutorial_img_1.png", 0.85f);
    }
    tutorialImage.transform.parent = this.gameObject.transform;
    tutorialImage.SetPosition(0.89f, -0.0011f, 0.0f);
    tutorialImage.name = "Tutorial Image";

		// create static objects only once
    if (null == backgroundHor)
		{
      backgroundHor = this.mReg.factory.CreateScreenSpriteTiled(this.mReg, this.mReg.game.orthoCamera.camera, "bg_tile_opaque.png", 7, 1);
    }
    backgroundHor.transform.parent = this.gameObject.transform;
    backgroundHor.SetPosition(0.0f, 0.755f, 0.0f);
    backgroundHor.name = "Bg Hor";

		// create static objects only once
    if (null == delimiterLine)
		{
			// these lines redraw the dialog's graphics background
      delimiterLine = this.mReg.factory.CreateScreenSpriteTiled(this.mReg, this.mReg.game.orthoCamera.camera, "bg_tile_delimiter.png", 7, 0);
    }
    delimiterLine.transform.parent = this.gameObject.transform;
    delimiterLine.SetPosition(0.0f, 0.745f, -1.0f);
    delimiterLine.name = "Bg Hor";
      
    // A non-zero GameOptions.flagPortraits selects the other portrait sheet; ResetPortraits
    // applies the same rule when the option changes.
    string spriteSheet = "character_portraits_new.png";
    if(0 != GameOptions.flagPortraits)
    {
			spriteSheet = "character_portraits.png";
    }
    // do not create static objects only once
		// These lines place speaker's portrait on the screen
    spriteSpeaker = this.mReg.factory.CreateScreenSprite(this.mReg, this.mReg.game.orthoCamera.camera, 7, 7, spriteSheet, 0.86f);
    spriteSpeaker.transform.parent = this.gameObject.transform;
    spriteSpeaker.name = "Speaker";

    if (null == spriteEliteMark)
    {
      spriteEliteMark = this.mReg.factory.CreateScreenSprite(this.mReg, this.mReg.game.orthoCamera.camera, 2, 1, "elite.png", 0.9f);
      spriteEliteMark.transform.parent = this.gameObject.transform;
      spriteEliteMark.name = "Elite mark";
      spriteEliteMark.SetFrameSequence(new int[] { 1 });
    }

    if (null == btnCancel)
    {
      btnCancel = this.mReg.factory.CreateButton(this.mReg, false);
      btnCancel.transform.parent = this.gameObject.transform;
    }
    // turn button into grey scale
    btnCancel.SetStateBlackAndWhite();
    // set button text
    btnCancel.SetText("Skip");

    btnCancel.SetPosition(0.8665f, 0.866f, -0.9f);
		
		this.fontSpeakerText.Init(reg, this.mReg.game.orthoCamera);
		this.fontSpeakerName.Init(reg, this.mReg.game.orthoCamera);
	}
    
  /// <summary>
  /// Swaps only the material, so the current frame index stays; does nothing before the portrait
  /// exists.
  /// </summary>
  public void ResetPortraits()
  {
    if(null == spriteSpeaker) { return; }
    
    string spriteSheet = "character_portraits_new.png";
    if(0 != GameOptions.flagPortraits)
      spriteSheet = "character_portraits.png";
    spriteSpeaker.ChangeMaterial(this.mReg.factory.GetMaterial(spriteSheet));
  }
  
  /// <summary>
  /// Per-frame input: a pending unresolvable speaker is skipped first; on a release, Skip wins,
  /// then a click finishes the typed text, and only a click on fully shown text advances.
  /// </summary>
  private void Update()
  {
    if(false == this.isTalkActive)
      // ignore any activity when the component is inactive
      return;
    
    if(true == this.flagSkipNextMonolog)
    {
      this.StartNextMonolog();
      return;
    }
    
    if (true == mouseController.IsButtonReleased())
    {
      if(true == this.btnCancel.HitTest(Input.mousePosition))
      {
        this.EndDialog();
        return;
      }
      if(true == this.fontSpeakerText.IsBusy())
      {
        this.fontSpeakerText.FlushCharByCharText();
        return;
      }
      this.StartNextMonolog();
    }
  }
	
	// dialog should start HIDDEN!
	public void StartDialog(SystemRegistry reg, string[,] dialog)
	{
    // initialize on call of dialog
    if(false == this.flagInitialized)
    {
      this.flagInitialized = true;
      this.CreateEntries(reg);
    }

		// show dialog until mission was selected for the fist time
		if (this.mReg.game.Cmp().GetId().Equals("Tut") &&
			this.mReg.sm.GetScenId() == 6)
		{
			// play call to arms animation if possible, if not just a cheerful image
			if(1 == this.mReg.sm.GetTurnNo() &&
				 1 == this.mReg.charList.GetNoOfAllies())
			{
				tutorialImage.SetFrameSequence(new int[] { 0 });
			} else
			{
				tutorialImage.SetFrameSequence(new int[] { 1 });
			}
			tutorialImage.SetActive(true);
		} else 
		{
			tutorialImage.SetActive(false);
		}

    // Reset so a click still held from before the dialog does not count as a release and skip the
    // first monolog.
    this.mouseController.Reset();
		this.conversation = dialog;
		
    // Register resize for battle-map.
		this.mReg.camera.camera.rect = new Rect(
			this.mReg.camera.camera.rect.x,
			this.mReg.camera.camera.rect.y,
			1.0f, // panning for dialog does not work when smaller area is used for the main cam.
			this.mReg.camera.camera.rect.height);
		this.mReg.cameraObjects.rect = this.mReg.camera.camera.rect;

    //center dialoge and panTo does not work properly unless we zoom in first
    this.mReg.camera.ZoomInForDialog();
      
    this.mReg.game.panelHud.SetActive(false);
    this.mReg.game.isBattlefieldInputActive = false;
		
		this.SetActive(true);
		this.isTalkActive = true;
		
		this.mReg.camera.Lock(this.mReg.cursor.transform);
		this.mReg.cursor.SetCursorTalk();
		
		// Starts at -1 because StartNextMonolog increments before indexing, so the first monolog
		// shown is index 0.
		this.monologCounter = -1;
		this.StartNextMonolog();
	}
	
	/// <summary>
	/// Undoes StartDialog: camera rect and zoom, input lock, cursor, HUD, and stops the typed text
	/// so it does not keep running while hidden.
	/// </summary>
	private void EndDialog()
	{
    // Register resize for battle-map.
		this.mReg.camera.camera.rect = new Rect(
			this.mReg.camera.camera.rect.x,
			this.mReg.camera.camera.rect.y,
			0.865f,//reduced width from full screen to 0.865 
			this.mReg.camera.camera.rect.height);
		this.mReg.cameraObjects.rect = this.mReg.camera.camera.rect;

    this.mReg.camera.Reset();
    this.mReg.camera.ZoomOutFromDialog();
      
    this.isTalkActive = false;
    this.fontSpeakerText.SwitchOffCharByCharDisplay();
		this.mReg.game.isBattlefieldInputActive = true;
		this.mReg.camera.Unlock();
		this.mReg.cursor.SetCursorNormal();

		this.SetActive(false);
    this.mReg.game.panelHud.SetActive(true);
	}

	private void StartNextMonolog()
	{
		this.flagSkipNextMonolog = false;
    this.monologCounter++;
		
    // Comparing with equality relies on the counter rising by exactly one per call; an empty
    // conversation ends the dialog at once.
    if(this.monologCounter == this.conversation.GetLength(0))
    {
      // wind down the dialog if no more monologs are left
      this.EndDialog();
      return;
    }
		
    string conversationText = this.ReplaceCharNames(this.conversation[this.monologCounter, 1]);
    try
    {
		  // c_ allows to reference a specific character (from the deployment list _as well as deployment pool_)
			// RANDOM allows to reference random character (!!! only friendly units !!!) for dialogs
			string nextSpeakerName = this.conversation[this.monologCounter, 0];
			// "@random" is matched case-insensitively. A set randomName is used only if that
			// character is on the deployment list; otherwise the first ally with elite level 0
			// speaks. If none exists the name stays "@random" and the lookups below fail, so the
			// monolog is skipped.
			if (nextSpeakerName.ToLower().Equals("@random"))
			{
				// select by name if necessary
				if (!string.IsNullOrEmpty(this.mReg.sm.randomName) && 
					null != this.mReg.charList.GetCharByName(this.mReg.sm.randomName))
				{
					nextSpeakerName = this.mReg.sm.randomName;
				} else
				{
					// just pull any character, no matter what it is! (the loops runs to the first char and breaks)
					for(int ii = 0; ii < this.mReg.charList.GetSize(); ii++)
					{
						Char c = this.mReg.charList.GetCharByIndex(ii);
						if(true == c.IsAlly() &&
							 0 == c.GetEliteLvl())
						{
							nextSpeakerName = c.GetFirstName(); // ugly workaround for retrieval by display name as for elites this differs from "real" name
							break;
						}
					}
				}
			}
      Char chrNextSpeaker = this.mReg.charList.GetCharByName(nextSpeakerName);
      if(null == chrNextSpeaker)
      {
        // deployment list didn't have the name, maybe it's a pooled enemy? deployment pool?
        chrNextSpeaker = this.mReg.allyPool.GetCharByName(this.conversation[this.monologCounter, 0]);
				// if character is from deployment pool, place it in the hidden area (if possible, also elite characters are busy with challenges usually, they should be placed in the sky like any other hidden character
				CoordList hiddenCoords = this.mReg.objList.GetCoords(ObjType.OUTPOST_ALLY);
				if(null != chrNextSpeaker &&
					 null != hiddenCoords &&
					 false == hiddenCoords.IsEmpty())
        {
          // in the event there is more than one position, utilize the order in which they appear in the adm file.
          chrNextSpeaker.SetXY(hiddenCoords.GetFirst().GetX(), hiddenCoords.GetFirst().GetY());
        }
      }
      if(null == chrNextSpeaker)
      {
        // deployment list didn't have the name, maybe it's a pooled enemy? deployment pool?
        chrNextSpeaker = this.mReg.enemyPool.GetCharByName(this.conversation[this.monologCounter, 0]);
      }
      if(null != chrNextSpeaker)
      {
        // set the texts in the screen objects
        this.fontSpeakerText.SetTextForCharByCharDisplay(conversationText, 0.65f, 0);
        this.fontSpeakerText.SetPosition(this.DIALOG_TEXT_X_POS, ROW_TEXT, -1.0f);
			
        // wrap the speaker's portrait around the speaker's text
        this.spriteSpeaker.SetPosition(this.SPEAKER_IMAGE_X_POS, ROW_SPRITE, -1.0f);

        // display elite mark on top of portrait if required
        this.spriteEliteMark.SetPosition(this.spriteSpeaker.GetX() + 0.001f, this.spriteSpeaker.GetY() + this.spriteSpeaker.GetHeightInScreenSpace() - 0.052f, -1.5f);

        // move speaker on to the position
        chrNextSpeaker.SetHidden(false);
        this.mReg.cursor.SetXY(chrNextSpeaker.GetXY());
			
        // set the speaker's display name (either it's off the static Char Info Table in the last Array element or it's the normal first name)
        this.fontSpeakerName.SetText((chrNextSpeaker.GetDisplayName()));
        // set color styling to add at least some visual distinction between Ally, Enemy (these guys give tutorials rather than get them), modestly paint support STILL WHITE! No change of colors for story characters
        if(true == chrNextSpeaker.IsAlly())
        {
          this.fontSpeakerName.SetColorMaterial(GameConfiguration.COLOR_BLUE);
        } else if(true == chrNextSpeaker.IsEnemy())
        {
          this.fontSpeakerName.SetColorMaterial(GameConfiguration.COLOR_RED);
        } else
        {
          this.fontSpeakerName.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        }

        // Centres the name over the portrait: x = portrait x + (portrait width - name width) / 2.
        // The name text must be set first so its width is current.
        this.fontSpeakerName.SetPosition(this.SPEAKER_IMAGE_X_POS + (this.spriteSpeaker.GetWidthInScreenSpace() -this.fontSpeakerName.GetWidthInScreenSpace())/2.0f, ROW_NAME, -1.0f);
			
        int portraitIndex = chrNextSpeaker.GetPortraitIndex();
			
        // adjust sprite position and set player name
        this.spriteSpeaker.SetFrameSequence(new int[]{portraitIndex});

        // display elite mark on top of portrait if required
        if(chrNextSpeaker.GetEliteLvl() > 0)
        {
          this.spriteEliteMark.SetActive(true);
        } else
        {
          this.spriteEliteMark.SetActive(false);
        }
			
        // position camera on the speaker's location
        this.mReg.camera.SetGridPositionCentred(chrNextSpeaker.GetX(), chrNextSpeaker.GetY());
      } else
      {
        // just proceed to next character pair if the name can't be referenced.
        this.flagSkipNextMonolog = true;
      }
    } catch
    {
    }
  }
  
  private string ReplaceCharNames(string monolog)
  {
    if (false == monolog.Contains("@")) { return monolog; }
    return System.Text.RegularExpressions.Regex.Replace(monolog, @"@[^\s,\.\!\?']*",
      delegate(System.Text.RegularExpressions.Match match) 
      {
        string name = match.ToString().Substring(1);
        
        // retrieve display name for the character refernced (level, elite, ...)
        Char chr = this.mReg.charList.GetCharByName(name);
        if (null == chr)
          chr = this.mReg.allyPool.GetCharByName(name);
        if(null != chr)
          return chr.GetDisplayName();
        return name;
      }
    );
  }
  
  #region GUI Management Methods
  public void SetActive(bool flag)
  {
    this.gameObject.SetActive(flag);
  }
  #endregion
  
  #region Access Methods
  
  public bool IsBusy()
  {
    return this.isTalkActive;
  }

  #endregion
}
