/*
 * Builds and fills the end-of-scenario result screen, then turns clicks on it into continue,
 * replay or a switch to the stats panel. Show stores the scenario data in fields and creates all
 * sprites, fonts and buttons on the first call only. InitEntries then lays those widgets out from
 * top to bottom, carrying a running y value from one block to the next. InitEntries also works out
 * the play time and a star rating from the scenario stats. Update polls mouse releases each frame
 * until flagBlockUpdate is set. CallbackConfirmReplay, called directly or by the yes/no dialog,
 * either starts a replay or gives input back to the panel.
 */
using UnityEngine;
using System;

public class PanelMissionResult : MonoBehaviour 
{
	/// <summary>
	/// Rebuilt as minutes and seconds by each InitEntries call and shown at the top of the panel.
	/// </summary>
	public string			playTime;
	/// <summary>
	/// Size of the pre-created pool of reward lines; reward entries past the sixth are not drawn.
	/// </summary>
	private const int		MAX_REWARDS = 6;
	/// <summary>
	/// Size of the pre-created pool of chest lines; chest entries past the fifth are not drawn.
	/// </summary>
	private const int		MAX_CHESTS = 5;

	/// <summary>
	/// Update acts only on a button release reported here, and Show resets it each time the panel
	/// opens.
	/// </summary>
	protected MouseController	mouseController = new MouseController();

	//Left UI parts
	private ScreenSprite	background;
	private ScreenSprite	backgroundHeader;
	private FontBasic		fontScenarioId;
	private FontBasic		fontSpawnLvl;
	private FontBasic		fontTitle;
	private FontBasic		fontPlaystyle;
	private FontBasic		fontPlaystyleNote;
	private ScreenSprite	spriteVictoryDefeatHeader;
	private FontBasic		fontDescription;
	private FontBasic		fontDescriptionLoss;
	private FontBasic		fontHintsHeader;
	private FontBasic		fontHints;
	private FontBasic		fontRewardHeader;
	private FontBasic		fontChestsHeader;
	private FontBasic[]		fontRewards;
	private FontBasic[]		fontChests;
	private ScreenSprite	spriteRating;
	private FontBasic		fontRatingExplanation;
	private FontBasic		fontPlayTime;
	
	//Right UI parts
	private float			TAB_SWITCH_BORDER_Y = 563;
	private Button			btnContinue;
	private Button			btnReplay;
	protected ScreenSprite	tabResult;
	
	/// <summary>
	/// Set by Show; every other method reaches the game, scenario manager, factory and character
	/// list through it, so Show must run before InitEntries or Update.
	/// </summary>
	private SystemRegistry	mReg = null;
	/// <summary>
	/// Set after the first CreateEntries, so later Show calls reuse the same widgets instead of
	/// building a second set.
	/// </summary>
	private bool			flagInitialized = false;
	private int				scenId;
	private int				spawnLvl;
	private string			scenTitle;
	private string			descriptionText;
	/// <summary>
	/// Rows of two strings: column 0 is printed before ") " and column 1 after it, one row per hint
	/// line.
	/// </summary>
	private string[,]		hints;
	private RewardList		rewards;
	private RewardList		chests;
	/// <summary>
	/// Cleared by Show and set only by CallbackConfirmReplay on a yes answer.
	/// </summary>
	public bool				flagReplayChosen;
	/// <summary>
	/// While true, Update ignores all input; set by Continue or while a replay question is open,
	/// cleared by Show and by a no answer.
	/// </summary>
	private bool			flagBlockUpdate;
	private string			playstyle;
	/// <summary>
	/// Star count from InitEntries, added to mReg.rating when Continue is clicked; stays 0 when the
	/// rating is hidden.
	/// </summary>
	public int				currRating;
	/// <summary>
	/// True when the description contains "story only"; this hides the play style lines.
	/// </summary>
	public bool				flagStoryOnlyScenario;
	
	public void Show(SystemRegistry reg, int _scenId, int _spawnLvl, string _scenTitle, string _descriptionHeader, string _descriptionText, string[,] _hints, RewardList _rewards, RewardList _chests) {
		mReg = reg;
		flagReplayChosen = false;
		flagBlockUpdate = false;
		mReg.game.panelHud.SetActive(false);

		scenId = _scenId;
		spawnLvl = _spawnLvl;
		scenTitle = _scenTitle;
		playstyle = string.Empty;
		descriptionText = _descriptionText;
		hints = _hints;
		rewards = _rewards;
		chests = _chests;
		
		// CreateEntries must run before InitEntries, which writes into every font and sprite it
		// creates.
		if (!flagInitialized) {
			CreateEntries();
			flagInitialized = true;
		}
		
		InitEntries();
		
		mReg.battlefield.SetActive(false);
		gameObject.SetActive(true);
		// Clears the controller's button state before Update starts polling it for this showing.
		mouseController.Reset();
	}
	
	/// <summary>
	/// Creates every widget once and parents each one to this GameObject, so they show and hide
	/// with the panel. It also sets fixed text and colours, and leaves everything that depends on
	/// the scenario to InitEntries.
	/// </summary>
	private void CreateEntries() {
		background = mReg.factory.CreateScreenSpriteTiled(mReg, mReg.game.orthoCamera.camera, "bg_tile_non_fight.png", 7, 5);
		background.transform.parent = gameObject.transform;
		background.SetPosition(-0.005f, 0, 0);
		background.name = "Background";
		
		backgroundHeader = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "bg_tile_header_small.png");
		backgroundHeader.transform.parent = gameObject.transform;
		backgroundHeader.SetPosition(0, 0, -0.1f);
		backgroundHeader.name = "Background Header";
		
		tabResult = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 2, 1, "tabs_mission_result.png");
		tabResult.transform.parent 		= gameObject.transform;
		tabResult.SetPosition(0.872f, 0.008f, -1);
		tabResult.name = "Tabs Result";
		
		btnContinue = mReg.factory.CreateButton(mReg, false);
		btnContinue.transform.parent = gameObject.transform;
		btnContinue.SetStateBlackAndWhite();
		btnContinue.SetText("Continue");
		btnContinue.SetPosition(0.8665f, 0.866f, -1);
		btnContinue.name = "Continue button";
		
		btnReplay = mReg.factory.CreateButton(mReg, false);
		btnReplay.transform.parent = gameObject.transform;
		btnReplay.SetStateBlackAndWhite();
		btnReplay.SetText("Replay");
		btnReplay.SetPosition(0.001f, 0.866f, -1);
		btnReplay.name = "Replay button";
		
		fontScenarioId = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.8f);
		fontScenarioId.transform.parent = gameObject.transform;
	
		fontSpawnLvl = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.8f);
		fontSpawnLvl.transform.parent = gameObject.transform;
		
		fontTitle = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontTitle.scale = 1.0f;
		fontTitle.transform.parent = gameObject.transform;
		fontTitle.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		
		fontPlaystyle = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontPlaystyle.scale = 0.85f;
		fontPlaystyle.transform.parent = gameObject.transform;
		fontPlaystyle.SetColorMaterial(GameConfiguration.COLOR_HUD);
		
		fontPlaystyleNote = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontPlaystyleNote.scale = 0.65f;
		fontPlaystyleNote.transform.parent = gameObject.transform;
		fontPlaystyleNote.SetColorMaterial(GameConfiguration.COLOR_GREY_DARK);
		fontPlaystyleNote.SetText("(The play style analysis is still in its infancy. For now it's mainly meant to humor you.)");
		// This note's text never changes, so it is placed once here; elsewhere GetCenterX is
		// always read after SetText.
		fontPlaystyleNote.SetPosition(fontPlaystyleNote.GetCenterX(), 0.954f); 
		
		// Frame chosen in InitEntries: 0 when rewards exist, 1 on a loss without rewards, 2
		// otherwise.
		spriteVictoryDefeatHeader = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 4, "msg_victory_defeat.png", 0.6f);
		spriteVictoryDefeatHeader.transform.parent 		= gameObject.transform;
		spriteVictoryDefeatHeader.name = "VictoryDefeat";
		
		fontDescription = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontDescription.transform.parent = gameObject.transform;
		fontDescription.SetColorMaterial(GameConfiguration.COLOR_WHITE);
		
		fontDescriptionLoss = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontDescriptionLoss.transform.parent = gameObject.transform;
		fontDescriptionLoss.SetColorMaterial(GameConfiguration.COLOR_WHITE);
		
		fontHintsHeader = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontHintsHeader.transform.parent = gameObject.transform;
		fontHintsHeader.scale = 1.1f;
		fontHintsHeader.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		fontHintsHeader.SetText("Hints");
	
		fontHints = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontHints.transform.parent = gameObject.transform;
		fontHints.SetColorMaterial(GameConfiguration.COLOR_WHITE);
		
		fontRewardHeader = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontRewardHeader.transform.parent = gameObject.transform;
		fontRewardHeader.scale = 1.0f;
		fontRewardHeader.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		fontRewardHeader.SetText("Rewards");

		fontChestsHeader = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontChestsHeader.transform.parent = gameObject.transform;
		fontChestsHeader.scale = 1.0f;
		fontChestsHeader.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		fontChestsHeader.SetText("Collected Chests");
		
		// Fixed pool; InitEntries fills one line per entry and blanks the rest.
		fontRewards = new FontBasic[MAX_REWARDS];
		for (int i = 0; i < MAX_REWARDS; i++) {
			fontRewards[i] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.85f);
			fontRewards[i].transform.parent = gameObject.transform;
			fontRewards[i].SetColorMaterial(GameConfiguration.COLOR_WHITE);
		}
	
		fontChests = new FontBasic[MAX_CHESTS];
		for (int i = 0; i < MAX_CHESTS; i++) {
			fontChests[i] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.85f);
			fontChests[i].transform.parent = gameObject.transform;
			fontChests[i].SetColorMaterial(GameConfiguration.COLOR_WHITE);
		}
		
		// The displayed frame index equals the star count from InitEntries.
		spriteRating = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 5, "rating.png");
		spriteRating.transform.parent 		= gameObject.transform;
		spriteRating.name = "Rating";
		
		fontRatingExplanation = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontRatingExplanation.scale = 0.83f;
		fontRatingExplanation.transform.parent = gameObject.transform;
		fontRatingExplanation.SetColorMaterial(GameConfiguration.COLOR_WHITE);
		
		fontPlayTime = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontPlayTime.scale = 0.83f;
		fontPlayTime.transform.parent = gameObject.transform;
		fontPlayTime.SetColorMaterial(GameConfiguration.COLOR_GREY);
	}
	
	public void SetActive(bool flag) {
		gameObject.SetActive(flag);
	}
	
	/// <summary>
	/// Fills every widget from the stored data and stacks the left-hand blocks downward: title row,
	/// description, loss note, rating, then the hints, rewards and chests section. currPosY carries
	/// the next free y between blocks.
	/// </summary>
	private void InitEntries() {
		long			lastScenTimeSeconds = mReg.gameTimeSecondsScenario;
		long			playTimeSeconds;
		DateTime		nowTimestamp = DateTime.Now;
		TimeSpan		passedTimeStamp = nowTimestamp.Subtract(mReg.timestampAtScenarioStart);
		float			currPosY;
		
		// Saved scenario seconds plus whole seconds of wall time since the scenario start. For
		// example, 100 saved plus 25.7 elapsed gives 125, shown as 02:05. Minutes never wrap into
		// hours, so 3725 seconds shows 62:05.
		playTimeSeconds = lastScenTimeSeconds + (long)Mathf.Floor((float)passedTimeStamp.TotalSeconds);
		playTime = "Play Time " + String.Format("{0:00}:{1:00}", playTimeSeconds/60, playTimeSeconds%60);
		
		fontPlayTime.SetText(playTime);
		fontPlayTime.SetPosition(fontPlayTime.GetCenterX(), 0.067f);
		
		currRating = 0;
		flagStoryOnlyScenario = false;

		//Right hand side
		if (mReg.sm.GetScenarioState() >= 1) {
			// States of 1 or more get the two-line label, matching Update, which asks for
			// confirmation only in those states.
			btnReplay.SetText("Reload &", "Replay");
		}
		else {
			btnReplay.SetText("Replay");
		}
		
		//Left hand side
		fontTitle.SetText(scenTitle);
		fontTitle.SetPosition(fontTitle.GetCenterX(), 0.015f);
		
		fontScenarioId.SetText("Scene " + scenId);
		fontScenarioId.SetPosition(0.22f, 0.067f);
		
		fontSpawnLvl.SetText("Level " + spawnLvl);
		// Right-aligns the level text so that its right edge sits 0.01 left of x 0.78.
		fontSpawnLvl.SetPosition(0.78f - fontSpawnLvl.GetWidthInScreenSpace() - 0.01f, 0.067f);
		
		fontDescription.SetText(descriptionText, 0.7f, 0.0f);
		fontDescription.SetPosition(fontDescription.GetCenterX(), 0.24f);
		// A plain substring test on the description; it also decides at the end whether play style
		// is shown.
		if (descriptionText.Contains("story only")) {
			flagStoryOnlyScenario = true;
		}
		
		if (mReg.sm.GetScenarioState() == ManagerScenario.STATE_LOST) {
			// The loss note is set only for a loss outside the "Tut" campaign; states other than a
			// loss clear it below.
			if (!mReg.sm.GetCampaignId().Equals("Tut")) {
				fontDescriptionLoss.SetText("^^You have lost all progress made in this scenario (XP, loot).");
			}
		}
		else {
			fontDescriptionLoss.SetText(string.Empty);
		}
		// Placed just under the description whether or not it has any text.
		fontDescriptionLoss.SetPosition(fontDescriptionLoss.GetCenterX(), fontDescription.GetY()+fontDescription.GetHeightInScreenSpace() + 0.01f);
		
		spriteVictoryDefeatHeader.SetPosition(spriteVictoryDefeatHeader.GetCenterX() , 0.145f);
		if (rewards == null) {
			if (mReg.sm.GetScenarioState() == ManagerScenario.STATE_LOST) {
				spriteVictoryDefeatHeader.SetFrameSequence(new int[]{1});
			}
			else {
				spriteVictoryDefeatHeader.SetFrameSequence(new int[]{2});
			}
		}
		else {
			spriteVictoryDefeatHeader.SetFrameSequence(new int[]{0});
		}
		 
		
		// By default the rating block starts under the description; on a loss it moves below the
		// loss note instead.
		currPosY = fontDescription.GetY() + fontDescription.GetHeightInScreenSpace() + 0.05f;
		
		if (mReg.sm.GetScenarioState() == ManagerScenario.STATE_LOST) {
			currPosY = fontDescriptionLoss.GetY() + fontDescriptionLoss.GetHeightInScreenSpace() + 0.05f;
		}
		
		//Handle rating
		//Show rating if won and a normal battle
		if (mReg.sm.GetScenarioState() < 1 || mReg.sm.GetCampaignId().Equals("Tut")) {
			// The rating is hidden for states below 1 and for the "Tut" campaign, and currRating
			// then stays 0.
			spriteRating.SetActive(false);
			fontRatingExplanation.SetActive(false);
		}
		else {
			string	explanation = string.Empty;
			
			if (mReg.sm.GetScenarioState() >= 1) {
				//Base reward on rating
				if (mReg.sm.GetCurrentScenarioStats().statOutpostsLost == 0) {
					// Each of the four checks either adds one star or appends a reason line ending
					// in '^' to the explanation.
					currRating++;
				}
				else {
					explanation = explanation + "One of your outposts was captured^";
				}
				if (mReg.sm.GetCurrentScenarioStats().statPillarsLost == 0) {
					currRating++;
				}
				else {
					explanation = explanation + "One of your pillars was captured^";
				}
				// GetNoOfChests is counted as chests still left: none left earns a star, and the
				// chests header adds it to the collected count to get the total.
				if (mReg.charList.GetNoOfChests() == 0) {
					currRating++;
				}
				else {
					explanation = explanation + "Try to collect all the treasure chests^";
				}
				// Zero deaths earns the star at once, which also keeps the division below from
				// dividing by zero.
				if (mReg.sm.GetCurrentScenarioStats().statNoOfDeaths == 0) {
					currRating++;
				}
				else if (mReg.sm.GetCurrentScenarioStats().statNoOfKills/mReg.sm.GetCurrentScenarioStats().statNoOfDeaths >= 2) {
					currRating++;
				}
				else {
					explanation = explanation + "Try to lose 50% less units than the enemy";
				}
			}
			// A full score replaces any collected reasons with "Perfect".
			if (currRating == ScenarioResult.MAX_STARS) {
				explanation = "Perfect";
			}

			spriteRating.SetActive(true);
			spriteRating.SetFrameSequence(new int[]{currRating});
			spriteRating.SetPosition(spriteRating.GetCenterX(), currPosY);

			fontRatingExplanation.SetActive(true);
			fontRatingExplanation.SetText(explanation, 0.8f, -0.002f);
			fontRatingExplanation.SetColorMaterial(GameConfiguration.COLOR_GREY);
			fontRatingExplanation.SetPosition(fontRatingExplanation.GetCenterX() - 0.01f, currPosY + 0.065f);

			// The next block starts at the bottom of the explanation text.
			currPosY = fontRatingExplanation.GetY() + fontRatingExplanation.GetHeightInScreenSpace();
		} 
		
		currPosY += 0.02f;
		// Shared top y for the rewards and chests headers, so the left and right columns start
		// level.
		float	sectionPosY = currPosY;
		
		
		//Handle hints
		if (hints == null) {
			fontHintsHeader.SetText(string.Empty);
			fontHints.SetText(string.Empty);
		}
		else {
			fontHintsHeader.SetText("Hints");
			fontHintsHeader.SetPosition(fontHintsHeader.GetCenterX(), currPosY + 0.01f);
			
			string	hintText = string.Empty;
			// Builds lines such as "1) text" joined by '^', with no separator after the last row;
			// an array with no rows gives empty text under a visible header.
			for (int i = 0;i < hints.GetLength(0);i++) {
				hintText = hintText + hints[i,0] + ") " + hints[i,1];
				if (i+1 != hints.GetLength(0)) {
					hintText += '^';
				}
			}
			
			fontHints.SetText(hintText, 0.75f, 0.01f);
			fontHints.SetPosition(0.14f, currPosY + fontHintsHeader.GetHeightInScreenSpace() + 0.02f);
		}
		
		//Handle header rewards
		fontRewardHeader.SetText(string.Empty);
		fontRewardHeader.SetPosition(fontRewardHeader.GetCenterX(), sectionPosY + 0.045f);
		currPosY = fontRewardHeader.GetY() + fontRewardHeader.GetHeightInScreenSpace() + 0.01f;
		
		//Handle list of rewards
		if (rewards == null) {
			for (int i = 0;i < MAX_REWARDS;i++) {
				fontRewards[i].SetText(string.Empty);
			}
		}
		else {
			fontRewardHeader.SetText("Rewards");
			fontRewardHeader.SetPosition(fontRewardHeader.GetLeftCenterX(), sectionPosY + 0.045f);
			currPosY = fontRewardHeader.GetY() + fontRewardHeader.GetHeightInScreenSpace() + 0.01f;
			
			// An empty list gets a TYPE_NONE entry added to the caller's list, so the loop draws
			// one line for it.
			if (rewards.Count == 0) {
				rewards.Add(Reward.TYPE_NONE, 0, 0);
			}
			
			for (int i = 0;i < MAX_REWARDS;i++) {
				if (i >= rewards.Count) {
					fontRewards[i].SetText(string.Empty);
					
				}
				else {
					// A survivor reward whose named character GetCharByName does not find is
					// skipped: its font is neither updated nor moved, and currPosY does not
					// advance.
					if (rewards[i].type == Reward.TYPE_MERCENARY_SURVIVOR) {
						if (mReg.charList.GetCharByName(rewards[i].info) == null) {
							continue;
						}
					}
					fontRewards[i].SetColorMaterial(rewards[i].GetColor(mReg));
					fontRewards[i].SetText(rewards[i].GetText(mReg));
					fontRewards[i].SetPosition(fontRewards[i].GetLeftCenterX(), currPosY);
					currPosY = currPosY + fontRewards[i].GetHeightInScreenSpace();
				}
			}
		}
		
		//Handle chests open
		if (chests == null) {
			for (int i = 0;i < MAX_CHESTS;i++) {
				fontChests[i].SetText(string.Empty);
			}
			fontChestsHeader.SetText(string.Empty);
		}
		else {
			string		tmpChestsHeader = "Chests ";
			// The total is collected plus remaining, so 2 collected and 1 left shows "Chests 2/3".
			tmpChestsHeader = tmpChestsHeader + chests.Count + "/" + (mReg.charList.GetNoOfChests() + chests.Count);
			fontChestsHeader.SetText(tmpChestsHeader);
			fontChestsHeader.SetPosition(fontChestsHeader.GetRightCenterX(), sectionPosY + 0.045f);
			currPosY = fontChestsHeader.GetY() + fontChestsHeader.GetHeightInScreenSpace() + 0.01f;
			
			// Chest lines run down the right column from the same section top as the rewards.
			for (int i = 0;i < MAX_CHESTS;i++) {
				if (i >= chests.Count) {
					fontChests[i].SetText(string.Empty);
				}
				else {
					fontChests[i].SetText(chests[i].GetText(mReg));
					fontChests[i].SetColorMaterial(chests[i].GetColor(mReg));
					fontChests[i].SetPosition(fontChests[i].GetRightCenterX(), currPosY);
					currPosY = currPosY + fontChests[i].GetHeightInScreenSpace();
				}
			}
			//NONE
			if (chests.Count == 0) {
				fontChests[0].SetText("None");
				fontChests[0].SetPosition(fontChests[0].GetRightCenterX(), currPosY);
				fontChests[0].SetColorMaterial(GameConfiguration.COLOR_WHITE);
			}
			
		}
		//Handle play style
		currPosY = currPosY + fontChestsHeader.GetHeightInScreenSpace() + 0.01f;
		// Play style is hidden for the "Tut" campaign and for story-only scenarios. Otherwise its
		// text is built from the scenario stats and kept in playstyle, which Update passes on to
		// the stats panel.
		if (mReg.sm.GetCampaignId().Equals("Tut") || flagStoryOnlyScenario) {
			fontPlaystyle.SetActive(false);
			fontPlaystyleNote.SetActive(false);
		}
		else {
			fontPlaystyle.SetActive(true);
			fontPlaystyleNote.SetActive(true);
			playstyle = "Play style: " + mReg.sm.GetCurrentScenarioStats().GetPlaystlye(mReg);
			fontPlaystyle.SetText(playstyle);
			fontPlaystyle.SetPosition(fontPlaystyle.GetCenterX(), 0.908f);
		}
	}
	
	
	/// <summary>
	/// Each frame, unless blocked, acts on a mouse release by checking the result tab, then Replay,
	/// then Continue. Every release ends with a return, so each release is handled once.
	/// </summary>
	private void Update() {
		if (flagBlockUpdate) {
			return;
		}
		
		if (mouseController.IsButtonReleased()) {
			if (tabResult.HitTest(Input.mousePosition)) {
				// Only the part of the tab at or below TAB_SWITCH_BORDER_Y, scaled by mReg.scaleY,
				// opens the stats panel; Unity's mousePosition y counts up from the bottom of the
				// screen. A hit anywhere on the tab still ends handling for this release.
				if (Input.mousePosition.y <= TAB_SWITCH_BORDER_Y*mReg.scaleY) {
					SetActive(false);
					mReg.game.panelScenarioStats.Show(mReg, scenId, spawnLvl, scenTitle, playstyle);
				}
				return;
			}
			
			
			if (btnReplay.HitTest(Input.mousePosition)) {
				// In states of 1 or more the panel blocks its own input and waits for the yes/no
				// dialog; otherwise the replay starts at once, as if confirmed.
				if (mReg.sm.GetScenarioState() >= 1) {
					flagBlockUpdate = true;
					string	messageText = "If you replay a won scenario, you will lose all the progress you have made in this scenario (XP, items, silver, chests). ^^Do you really want to replay?";
					// The "Tut" campaign gets a shorter question.
					if (mReg.game.Cmp().GetId().Equals("Tut")) {
						messageText = "Do you want to repeat the last tutorial lesson?";
					}
					mReg.game.dlgYesNo.Show(mReg, string.Empty, messageText, this.CallbackConfirmReplay);
				}
				else {
					CallbackConfirmReplay(DlgYesNo.RESPONSE_YES);
				}
			}
			
			if (btnContinue.HitTest(Input.mousePosition)) {
				// Adds this scenario's stars to the running total, releases the main update, and
				// blocks this panel so later clicks are ignored.
				mReg.rating += currRating;
				mReg.game.nextScenId = 0;
				mReg.game.flagMainUpdateBlocked = false;
				flagBlockUpdate = true;
			}
			return;
		}
	}
	
	/// <summary>
	/// Called with DlgYesNo.RESPONSE_YES directly from Update, or with the dialog's answer. Yes
	/// sets flagReplayChosen, releases the main update, starts the fader and reseeds Randomizer
	/// with mReg.lastUsedSeed. flagBlockUpdate stays set after a yes, so the panel takes no more
	/// input.
	/// </summary>
	public void CallbackConfirmReplay(int yesNo) {
		if (yesNo == DlgYesNo.RESPONSE_YES) {
			flagReplayChosen = true;
			mReg.game.flagMainUpdateBlocked = false;
			mReg.fader.FadeIn();
			Randomizer.SetPseudoSeed(mReg.lastUsedSeed);
		}
		else {
			// "No" re-enables this panel's input and blocks the main update again, which the
			// yes/no box released.
			mReg.game.flagMainUpdateBlocked = true;
			flagBlockUpdate = false;
		}
	}
}
