/*
 * Shows the options screen: seven labeled buttons, a settings sprite that closes the screen, and a
 * tip area that describes the last changed option. Show builds the sprites and labels once, then
 * InitMenuItems rewrites every label from GameOptions and lays out the buttons. In Update, a press
 * switches the touched button to its pressed frame and the end of the press restores all frames. A
 * released click on a button cycles that option through ChangeOption, which redraws the labels and
 * the description. A released click on the settings sprite resets portraits if they changed, hides
 * the panel and passes 0 to the callback given to Show.
 */
using UnityEngine;

public class PanelOptions : MonoBehaviour
{
	protected const string IMG_MENU_BUTTON = "btn_menu.png";

	protected ScreenSprite[] button;
	protected FontBasic[] text;
	protected ScreenSprite spriteTipOfTheDay;
	protected FontBasic fontTipOfTheDay;
	protected ScreenSprite spriteSettings;
	protected GUICallbackDelegate callInputHandler;
	protected SystemRegistry mReg;
	protected bool flagInitialized = false;
	protected float startPosY;
	protected float buttonDistanceY;
	/// <summary>
	/// Set at the start of a press and cleared when it ends, so the press highlight is checked once
	/// per press, even when nothing was hit.
	/// </summary>
	private bool flagBtnActive;
	/// <summary>
	/// Frame 1 shows a pressed control and frame 0 a released one.
	/// </summary>
	protected int[] FRAME_SEQUENCE_TOUCHED = new int[] {1};
	protected int[] FRAME_SEQUENCE_NOT_TOUCHED = new int[] {0};

	/// <summary>
	/// Filled by AddMenuItems; its count sets the number of buttons. InitMenuItems writes text
	/// indices 0 to 6, so at least seven entries are needed.
	/// </summary>
	protected FlexList textList = new FlexList();
	protected MouseController mouseController = new MouseController();
	/// <summary>
	/// Set when portraits are toggled; ReturnResult resets the portrait panels on close and clears
	/// it.
	/// </summary>
	private bool flagPortraitChanged;

	public PanelOptions()
	{
	}

	protected void AddMenuItems()
	{
		// Layout values used by InitMenuItems; the item texts added below are overwritten by
		// InitMenuItems before the panel is shown.
		startPosY = -0.01f;
		buttonDistanceY = 0.140f;

		AddMenuItem("option 1");
		AddMenuItem("option 2");
		AddMenuItem("option 3");
		AddMenuItem("option 4");
		AddMenuItem("option 5");
		AddMenuItem("option 6");
		AddMenuItem("option 7");
	}

	protected void AddMenuItem(string text)
	{
		textList.Add(text);
	}

	public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction)
	{
		// mReg must be set before CreateMenuItems, which builds everything through mReg.factory.
		mReg = reg;
		if (!flagInitialized)
		{
			CreateMenuItems();
			flagInitialized = true;
		}

		// Runs on each Show, so the labels reflect the current GameOptions values.
		InitMenuItems();

		gameObject.SetActive(true);
		mouseController.Reset();

		// Each Show replaces the callback that ReturnResult will call.
		callInputHandler = callbackFunction;
	}

	protected void CreateMenuItems()
	{
		// Items are added here, behind the flagInitialized check in Show, so they are added only
		// on the first Show.
		AddMenuItems();
		int j = textList.Count;

		spriteTipOfTheDay = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 2, "bg_tip_of_the_day.png");
		spriteTipOfTheDay.SetFrameSequence(new int[] {1});
		spriteTipOfTheDay.transform.parent = gameObject.transform;
		fontTipOfTheDay = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, .8f);
		fontTipOfTheDay.transform.parent = gameObject.transform;

		spriteSettings = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 2, 1, "img_options.png", .8f);
		spriteSettings.transform.parent = gameObject.transform;
		spriteSettings.SetPosition(0.875f, 0.69f, -1f);
		spriteSettings.SetFrameSequence(FRAME_SEQUENCE_NOT_TOUCHED);

		button = new ScreenSprite[j];
		text = new FontBasic[j];

		for (int i = 0; i < j; i++)
		{
			button[i] = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 2, IMG_MENU_BUTTON);
			text[i] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 1f);
			
			button[i].name = "Button " + i;
			text[i].name = "Text " + i;

			text[i].Init(mReg, mReg.game.orthoCamera);
			text[i].SetText((string)textList[i]);
			// Button and text are parented to this object, so hiding the panel hides them too.
			button[i].transform.parent = gameObject.transform;
			text[i].transform.parent = gameObject.transform;
		}
	}

	private void InitMenuItems()
	{
		// The tip area starts empty on every Show; only ChangeDescription fills it.
		fontTipOfTheDay.SetText(string.Empty);
		fontTipOfTheDay.SetPosition(0.170f, 0.903f, -2f);
		spriteTipOfTheDay.SetPosition(spriteTipOfTheDay.GetCenterX(), 0.856f, -1f);

		// A music volume of 0 reads "Off" and any other value shows as a percentage; for example,
		// 30 gives "Music - 30%".
		text[0].SetText("Music - " + ((GameOptions.musicVol == 0) ? "Off" : GameOptions.musicVol + "%"));
		text[1].SetText("Sound - " + ((GameOptions.flagSound) ? "On" : "Off"));
		text[2].SetText("Difficulty - " + GameOptions.GetDifficulty(GameOptions.difficulty));
		string ff = "Off";
		// Friendly fire 1 reads "Offense", TSST_2_ENABLE_FF_AND_SUPPORT reads "All skills", and
		// any other value reads "Off".
		if(GameOptions.flagFriendlyFire == 1)
		{
			ff = "Offense";
		}
		else if(GameOptions.flagFriendlyFire == GameOptions.TSST_2_ENABLE_FF_AND_SUPPORT)
		{
			ff = "All skills";
		}
		text[3].SetText("Friendly Fire - " + ff);
		// The cloud choice is offered only on the iPhone player; elsewhere button 4 and its label
		// are hidden, and Update skips hidden buttons.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			string cloud = "Dropbox";
			if(GameOptions.cloudAfterRestart == GameOptions.CLOUD_ICLOUD)
			{
				cloud = "iCloud";
			}
			text[4].SetText("Cloud - " + cloud);
			button[4].SetActive(true);
			text[4].SetActive(true);
		}
		else
		{
			button[4].SetActive(false);
			text[4].SetActive(false);
		}

		string portrait = "Off";
		if(GameOptions.flagPortraits != 0)
		{
			portrait = "On";
		}
		text[5].SetText("Portraits - " + portrait);

		string zoom = null;
		// Sensitivity is cast to int, so any value other than 1, 2, 4 or 5 is labeled "3 Default".
		switch((int)GameOptions.zoomSensitivity)
		{
			case 1:
			{
				zoom = "1 Slowest";
				break;
			}
			case 2:
			{
				zoom = "2 Slower";
				break;
			}
			case 4:
			{
				zoom = "4 Faster";
				break;
			}
			case 5:
			{
				zoom = "5 Fastest";
				break;
			}
			default:
			{
				zoom = "3 Default";
				break;
			}
		}
		text[6].SetText("Pinch Zoom - " + zoom);

		int j = textList.Count;
		// The first five items form a left column at x 0.07 and the rest a right column at x 0.44,
		// each column starting one step below startPosY. With startPosY -0.01 and step 0.14, item
		// 0 sits at y 0.13, item 4 at 0.69, item 5 at 0.13 and item 6 at 0.27.
		float xPos = 0.07f;
		for (int i = 0; i < j; i++)
		{
			float yPos;
			if(i >= 5)
			{
				xPos = 0.44f;
				yPos = startPosY + buttonDistanceY * (i - 5 + 1);
			}
			else
			{
				yPos = startPosY + buttonDistanceY * (i + 1);
			}
			button[i].SetPosition(xPos, yPos, 0f);
			// Centers each label inside its button by half the width and height differences.
			text[i].SetPosition(xPos + ((button[i].GetWidthInScreenSpace() - text[i].GetWidthInScreenSpace()) / 2f), yPos + ((button[i].GetHeightInScreenSpace() - text[i].GetHeightInScreenSpace()) / 2f), -0.5f);
		}
	}

	private void Update()
	{
		// On the first frame of a press, only the first active button hit, or failing that the
		// settings sprite, switches to the pressed frame.
		if(mouseController.IsMouseClickActive() && !flagBtnActive)
		{	
			flagBtnActive = true;
			for (int i = 0; i < button.Length; i++)
			{
				if (button[i].gameObject.activeInHierarchy && button[i].HitTest(Input.mousePosition))
				{
					button[i].SetFrameSequence(FRAME_SEQUENCE_TOUCHED);
					return;
				}
			}
			if(spriteSettings.HitTest(Input.mousePosition))
			{
				spriteSettings.SetFrameSequence(FRAME_SEQUENCE_TOUCHED);
				return;
			}
		}
		// Once the press ends, every button and the settings sprite return to the released frame.
		if(flagBtnActive && !mouseController.IsMouseClickActive())
		{	
			flagBtnActive = false;
			for (int i = 0; i < button.Length; i++)
			{
				button[i].SetFrameSequence(FRAME_SEQUENCE_NOT_TOUCHED);
			}
			spriteSettings.SetFrameSequence(FRAME_SEQUENCE_NOT_TOUCHED);
		}

		// A release triggers at most one action: the first active button hit changes its option;
		// otherwise a hit on the settings sprite closes the panel.
		if(mouseController.IsButtonReleased())
		{
			for (int i = 0; i < button.Length; i++)
			{
				if (button[i].gameObject.activeInHierarchy && button[i].HitTest(Input.mousePosition))
				{
					ChangeOption(i);
					return;
				}
			}

			if(spriteSettings.HitTest(Input.mousePosition))
			{
				ReturnResult(0);
				return;
			}
		}
	}

	protected void ChangeOption(int index)
	{
		switch(index)
		{
			case 0:
			{
				// Volume steps by 10 and wraps from 100 to 0. A tap at 100 gives 0 and stops the
				// music; the next tap gives 10, which sets the volume and starts playback again.
				GameOptions.musicVol += 10;
				if(GameOptions.musicVol > 100)
				{
					GameOptions.musicVol = 0;
				}
				if(GameOptions.musicVol == 0)
				{
					mReg.mgrSound.StopGameMusic();
				}
				else if(GameOptions.musicVol == 10)
				{
					mReg.mgrSound.SetVolumeMusic(GameOptions.musicVol);
					mReg.mgrSound.PlayGameMusic();
				}
				else
				{
					mReg.mgrSound.SetVolumeMusic(GameOptions.musicVol);
				}
				break;
			}
			case 1:
			{
				GameOptions.flagSound = !GameOptions.flagSound;
				break;
			}
			case 2:
			{
				// Difficulty cycles -2, -1, 0, 1, 2 and back to -2.
				if(GameOptions.difficulty >= 2)
				{
					GameOptions.difficulty = -2;
				}
				else
				{
					GameOptions.difficulty += 1;
				}
				break;
			}
			case 3:
			{
				// Friendly fire cycles 0, 1, 2 and back to 0.
				GameOptions.flagFriendlyFire += 1;
				if(GameOptions.flagFriendlyFire > 2)
				{
					GameOptions.flagFriendlyFire = 0;
				}
				break;
			}
			case 4:
			{
				if(GameOptions.cloudAfterRestart == GameOptions.CLOUD_DROPBOX)
				{
					GameOptions.cloudAfterRestart = GameOptions.CLOUD_ICLOUD;
				}
				else
				{
					GameOptions.cloudAfterRestart = GameOptions.CLOUD_DROPBOX;
				}
				break;
			}
			case 5:
			{
				if(GameOptions.flagPortraits == 0)
				{
					GameOptions.flagPortraits = 1;
				}
				else
				{
					GameOptions.flagPortraits = 0;
				}
				// Portrait panels are reset only when the screen closes, through ReturnResult.
				flagPortraitChanged = true;
				break;
			}
			case 6:
			{
				// Zoom sensitivity cycles 1 to 5 and back to 1.
				if(GameOptions.zoomSensitivity < 5)
				{
					GameOptions.zoomSensitivity ++;
				}
				else
				{
					GameOptions.zoomSensitivity = 1;
				}
				break;
			}
		}
		// Labels are rebuilt before the description, so both show the new value.
		InitMenuItems();
		ChangeDescription(index);
	}

	private void ChangeDescription(int index)
	{
		// Options 0 and 1 have no description, so tapping them clears the tip area.
		string desc = string.Empty;
		if(index == 3)
		{
			if(GameOptions.flagFriendlyFire == GameOptions.TSST_0_DISABLE_FF)
			{
				desc = "Default setting: AoE attacks never damage own units. Supportive skills like 'Heal' cannot be used on opponents.";
			}
			else if(GameOptions.flagFriendlyFire == 1)
			{
				desc = "AoE attacks can damage own units. Supportive skills like 'Heal' cannot be used on opponents.";
			}
			else if(GameOptions.flagFriendlyFire == GameOptions.TSST_2_ENABLE_FF_AND_SUPPORT)
			{
				desc = "AoE attacks can damage own units. Supportive skills like 'Heal' can be used on opponents.";
			}
		}
		if(index == 2)
		{
			if(GameOptions.difficulty == -2)
			{
				desc = "Max enemies decreased by 2. Allies and friendly neutral units receive 40% less damage. Player units limited to 48.";
			}
			else if(GameOptions.difficulty == -1)
			{
				desc = "Max enemies decreased by 1. Allies and friendly neutral units receive 20% less damage. Player units limited to 48.";
			}
			else if(GameOptions.difficulty == 0)
			{
				desc = "Default difficulty setting. Player units limited to 36.";
			}
			else if(GameOptions.difficulty == 1)
			{
				desc = "Max enemies increased by 1. Enemy forces are larger, so it requires more kills to increase Injured%. Player units limited to 24.";
			}
			else if(GameOptions.difficulty == 2)
			{
				desc = "Max enemies increased by 2. Enemy forces are larger, so it requires more kills to increase Injured%. Player units limited to 24.";
			}
		}
		if(index == 4)
		{
			desc = "Changing the cloud becomes effective after restarting the game.";
		}
		if(index == 5)
		{
			desc = "If switched off, battlefield sprites will be used as a portrait replacement.";
		}
		if(index == 6)
		{
			desc = "Adapt the sensitivity of pinch to zoom for the battlefield. If zooming is too fast on your device, try the setting 'Slower' or 'Slowest'.";
		}
		fontTipOfTheDay.SetText(desc, 0.690f, 0f);
	}

	private void ReturnResult(int result)
	{
		// Each reset has its own try, so an exception from one panel is swallowed, the other
		// panels still reset, and the panel still closes.
		if(flagPortraitChanged)
		{
			flagPortraitChanged = false;
			try {mReg.game.panelCharacterStatistics.ResetPortraits();} catch {}
			try {mReg.game.panelCharacterInv.ResetPortraits();} catch {}
			try {mReg.game.panelCharacterStats.ResetPortraits();} catch {}
			try {mReg.game.panelTalk.ResetPortraits();} catch {}
		}
		// Hides the panel before handing the result to the callback stored by Show.
		gameObject.SetActive(false);
		callInputHandler(result);
	}
}
