/*
 * Shows the end-of-scenario statistics page. Show stores the scenario id, spawn level, title and
 * play style. It builds the sprites, buttons and 26 stat labels once, then refills every label
 * from the current scenario stats on each call. Update handles mouse releases each frame: a click
 * on the upper part of the result tab switches back to the mission result panel, Replay asks for
 * confirmation when the scenario state is 1 or more, and Continue adds the result rating and
 * releases the main game update. flagBlockUpdate stops input while the replay dialog is open or
 * after Continue, and CallbackConfirmReplay resolves the dialog.
 */
using System;
using UnityEngine;

public class PanelMissionStatistics : MonoBehaviour
{
	/// <summary>
	/// Scale shared by the play style label and all 26 stat labels.
	/// </summary>
	private const float SCALE_TEXT = .85f;

	private ScreenSprite background;
	private ScreenSprite backgroundHeader;
	private FontBasic fontScenarioId;
	private FontBasic fontSpawnLvl;
	private FontBasic fontTitle;
	private FontBasic fontPlaystyle;
	private FontBasic fontPlaystyleNote;
	private FontBasic fontPlayTime;
	private Button btnContinue;
	private Button btnReplay;
	/// <summary>
	/// Tab sprite held on frame 1; Update splits clicks on it at TAB_SWITCH_BORDER_Y.
	/// </summary>
	protected ScreenSprite tabResult;
	private FontBasic[] fontStats;
	private SystemRegistry mReg;
	/// <summary>
	/// Makes CreateEntries run only on the first Show of this instance; later Show calls only
	/// refresh the content.
	/// </summary>
	private bool flagInitialized = false;
	private int scenId;
	private int spawnLvl;
	private string scenTitle;
	/// <summary>
	/// True while the replay dialog is open or after Continue, so Update ignores input; Show and a
	/// declined replay clear it.
	/// </summary>
	private bool flagBlockUpdate;
	private string playstyle;
	/// <summary>
	/// Screen y threshold in unscaled pixels; Update multiplies it by mReg.scaleY before comparing
	/// it with the mouse y, and only clicks above it switch tabs.
	/// </summary>
	private float TAB_SWITCH_BORDER_Y = 563;
	protected MouseController mouseController = new MouseController();

	public PanelMissionStatistics()
	{
	}

	public void Show(SystemRegistry reg, int _scenId, int _spawnLvl, string _scenTitle, string _playstlye)
	{
		// mReg must be set before CreateEntries, which builds everything through mReg.factory.
		mReg = reg;
		flagBlockUpdate = false;
		// The HUD is hidden while this page is shown.
		mReg.game.panelHud.SetActive(false);
		scenId = _scenId;
		spawnLvl = _spawnLvl;
		scenTitle = _scenTitle;
		playstyle = _playstlye;

		if (!flagInitialized)
		{
			CreateEntries();
			flagInitialized = true;
		}
		// Runs on every Show, so a reused panel displays the current scenario's values.
		InitEntries();

		gameObject.SetActive(true);
		mouseController.Reset();
	}
	
	private void CreateEntries()
	{
		// Each created sprite, button and font is parented to this object, so SetActive on the
		// panel shows or hides them all together.
		background = mReg.factory.CreateScreenSpriteTiled(mReg, mReg.game.orthoCamera.camera, "bg_tile_non_fight.png", 7, 5);
		background.transform.parent = gameObject.transform;
		background.SetPosition(-0.005f,0,0);
		background.name = "Background";

		backgroundHeader = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "bg_tile_header_small.png");
		backgroundHeader.transform.parent = gameObject.transform;
		backgroundHeader.SetPosition(0,0,-0.1f);
		backgroundHeader.name = "Background Header";

		tabResult = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 2,1, "tabs_mission_result.png");
		tabResult.transform.parent = gameObject.transform;
		tabResult.SetPosition(0.872f, 0.008f,-1f);
		tabResult.name = "Tabs Result";
		tabResult.SetFrameSequence(new int[] {1});

		btnContinue = mReg.factory.CreateButton(mReg, false);
		btnContinue.transform.parent = gameObject.transform;
		btnContinue.SetStateBlackAndWhite();
		btnContinue.SetText("Continue");
		btnContinue.SetPosition(0.8665f, 0.866f, -1f);
		btnContinue.name = "Continue button";

		btnReplay = mReg.factory.CreateButton(mReg, false);
		btnReplay.transform.parent = gameObject.transform;
		btnReplay.SetStateBlackAndWhite();
		btnReplay.SetText("Replay");
		btnReplay.SetPosition(0.001f, 0.866f, -1f);
		btnReplay.name = "Replay button";

		fontScenarioId = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, .8f);
		fontScenarioId.transform.parent = gameObject.transform;
		fontSpawnLvl = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, .8f);
		fontSpawnLvl.transform.parent = gameObject.transform;
		fontTitle = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontTitle.scale = 1f;
		fontTitle.transform.parent = gameObject.transform;
		fontTitle.SetColorMaterial(GameConfiguration.COLOR_TEXT);

		fontPlaystyle = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontPlaystyle.scale = SCALE_TEXT;
		fontPlaystyle.transform.parent = gameObject.transform;
		fontPlaystyle.SetColorMaterial(GameConfiguration.COLOR_HUD);
		
		fontPlaystyleNote = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontPlaystyleNote.scale = .65f;
		fontPlaystyleNote.transform.parent = gameObject.transform;
		fontPlaystyleNote.SetColorMaterial(GameConfiguration.COLOR_GREY_DARK);
		fontPlaystyleNote.SetText("(The play style analysis is still in its infancy. For now it's mainly meant to humor you.)");
		// The note text never changes, so it is placed once here; InitEntries only toggles its
		// visibility.
		fontPlaystyleNote.SetPosition(fontPlaystyleNote.GetCenterX(), 0.954f, -1f);

		fontPlayTime = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontPlayTime.scale = .83f;
		fontPlayTime.transform.parent = gameObject.transform;
		fontPlayTime.SetColorMaterial(GameConfiguration.COLOR_GREY);

		// 26 labels, matching indices 0 to 25 filled in InitEntries.
		fontStats = new FontBasic[26];
		for (int i = 0; i < 26; i++)
		{
			fontStats[i] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, SCALE_TEXT);
			fontStats[i].transform.parent = gameObject.transform;
			// Labels come in pairs: even indices go in the left column at x 0.17 and odd ones in
			// the right column at x 0.57, and each pair sits 0.045 lower than the one before.
			// Extra 0.04 gaps open after indices 3, 9 and 19. For example, i=2 gives 0.195, i=4
			// gives 0.19+0.045*2=0.28, and i=25 gives 0.27+0.045*12=0.81.
			float x = 0.17f;
			float y = 0.150f; 
			float plus = y + 0.04f;

			if (i % 2 == 1) x = 0.57f;
			if (i > 3) y = plus;
			if (i > 9) y = plus + 0.04f;
			if (i > 19) y = plus + 0.04f + 0.04f;
			fontStats[i].SetPosition(x, y + (0.045f * (i/2)), -1f);
		}
	}
	
	public void SetActive(bool flag)
	{
		gameObject.SetActive(flag);
	}

	private void InitEntries()
	{
		// Play time is read from the mission result panel at the moment Show runs.
		fontPlayTime.SetText(mReg.game.panelMissionResult.playTime);
		fontPlayTime.SetPosition(fontPlayTime.GetCenterX(), 0.067f, -1f);

		// A scenario state of 1 or more turns Replay into the two-line "Reload &" / "Replay"
		// label, matching the confirmation path in Update.
		if(mReg.sm.GetScenarioState() >= 1)
		{
			btnReplay.SetText("Reload &", "Replay");
		}
		else
		{
			btnReplay.SetText("Replay");
		}

		fontTitle.SetText(scenTitle);
		fontTitle.SetPosition(fontTitle.GetCenterX(), 0.015f, -1f);

		// Play style and its note are hidden for the "Tut" campaign and for story-only scenarios,
		// and shown otherwise.
		if (mReg.sm.GetCampaignId().Equals("Tut") || mReg.game.panelMissionResult.flagStoryOnlyScenario)
		{
			fontPlaystyle.SetActive(false);
			fontPlaystyleNote.SetActive(false);
		}
		else
		{
			fontPlaystyle.SetActive(true);
			fontPlaystyleNote.SetActive(true);
			fontPlaystyle.SetText(playstyle);
			fontPlaystyle.SetPosition(fontPlaystyle.GetCenterX(), 0.908f, -1f);
		}

		fontScenarioId.SetText("Scene " + scenId);
		fontScenarioId.SetPosition(0.22f, 0.067f, -1f);
		fontSpawnLvl.SetText("Level " + spawnLvl);
		// Right-aligns the level label so its right edge sits at 0.77; a label 0.1 wide starts at
		// 0.67.
		fontSpawnLvl.SetPosition(0.78f - fontSpawnLvl.GetWidthInScreenSpace() - 0.01f, 0.067f, -1f);

		// Indices 0 to 3 use the text color. From index 4 on, even indices in the left column use
		// blue and odd ones in the right column use red, pairing each stat with its counterpart.
		fontStats[0].SetText("Turns played: " + mReg.sm.GetCurrentScenarioStats().statTurns);
		fontStats[0].SetColorMaterial(GameConfiguration.COLOR_TEXT);

		// The denominator adds the collected count to the count from charList.GetNoOfChests; for
		// example, 2 collected and 3 counted shows "2/5".
		fontStats[1].SetText("Chests collected: " + mReg.sm.GetCurrentScenarioStats().statChestsCollected + "/" + (mReg.charList.GetNoOfChests() + mReg.sm.GetCurrentScenarioStats().statChestsCollected));
		fontStats[1].SetColorMaterial(GameConfiguration.COLOR_TEXT);

		fontStats[2].SetText("Silver looted: " + mReg.sm.GetCurrentScenarioStats().statGoldLooted);
		fontStats[2].SetColorMaterial(GameConfiguration.COLOR_TEXT);

		fontStats[3].SetText("Items looted: " + mReg.sm.GetCurrentScenarioStats().statItemsLooted);
		fontStats[3].SetColorMaterial(GameConfiguration.COLOR_TEXT);

		fontStats[4].SetText("Employed allies: " + mReg.sm.GetCurrentScenarioStats().statEmployedAllies);
		fontStats[4].SetColorMaterial(GameConfiguration.COLOR_BLUE);

		fontStats[5].SetText("Employed opponents: " + mReg.sm.GetCurrentScenarioStats().statEmployedEnemies);
		fontStats[5].SetColorMaterial(GameConfiguration.COLOR_RED);

		fontStats[6].SetText("Defeated opponents: " + mReg.sm.GetCurrentScenarioStats().statNoOfKills);
		fontStats[6].SetColorMaterial(GameConfiguration.COLOR_BLUE);

		fontStats[7].SetText("Defeated allies: " + mReg.sm.GetCurrentScenarioStats().statNoOfDeaths);
		fontStats[7].SetColorMaterial(GameConfiguration.COLOR_RED);

		fontStats[8].SetText("Attacked opponents (direct): " + mReg.sm.GetCurrentScenarioStats().statNoOfAttacks);
		fontStats[8].SetColorMaterial(GameConfiguration.COLOR_BLUE);

		fontStats[9].SetText("Attacked allies (direct): " + mReg.sm.GetCurrentScenarioStats().statNoOfTimesAttacked);
		fontStats[9].SetColorMaterial(GameConfiguration.COLOR_RED);

		fontStats[10].SetText("Total direct dmg done: " + mReg.sm.GetCurrentScenarioStats().statTotalDamageDirect);
		fontStats[10].SetColorMaterial(GameConfiguration.COLOR_BLUE);

		fontStats[11].SetText("Total direct dmg taken: " + mReg.sm.GetCurrentScenarioStats().statTotalHPLoss);
		fontStats[11].SetColorMaterial(GameConfiguration.COLOR_RED);

		fontStats[12].SetText("Total retaliation dmg done: " + mReg.sm.GetCurrentScenarioStats().statTotalDamageRetaliate);
		fontStats[12].SetColorMaterial(GameConfiguration.COLOR_BLUE);

		fontStats[13].SetText("Total retaliation dmg taken: " + mReg.sm.GetCurrentScenarioStats().statTotalHPLossRetaliate);
		fontStats[13].SetColorMaterial(GameConfiguration.COLOR_RED);

		fontStats[14].SetText("Max damage done: " + mReg.sm.GetCurrentScenarioStats().statMaxDamage + " (" + mReg.sm.GetCurrentScenarioStats().statMaxDamageDoneBy + ")");
		fontStats[14].SetColorMaterial(GameConfiguration.COLOR_BLUE);

		fontStats[15].SetText("Max damage done: " + mReg.sm.GetCurrentScenarioStats().statMaxDamageReceived + " (" + mReg.sm.GetCurrentScenarioStats().statMaxDamageReceivedBy + ")");
		fontStats[15].SetColorMaterial(GameConfiguration.COLOR_RED);

		fontStats[16].SetText("HP healing (allies): " + mReg.sm.GetCurrentScenarioStats().statHealingAlly);
		fontStats[16].SetColorMaterial(GameConfiguration.COLOR_BLUE);

		fontStats[17].SetText("HP healing (opponents): " + mReg.sm.GetCurrentScenarioStats().statHealingEnemy);
		fontStats[17].SetColorMaterial(GameConfiguration.COLOR_RED);		

		fontStats[18].SetText("Units affected by skills: " + mReg.sm.GetCurrentScenarioStats().statAlliesAffectedBySkills);
		fontStats[18].SetColorMaterial(GameConfiguration.COLOR_BLUE);

		fontStats[19].SetText("Units affected by skills: " + mReg.sm.GetCurrentScenarioStats().statEnemiesAffectedBySkills);
		fontStats[19].SetColorMaterial(GameConfiguration.COLOR_RED);

		fontStats[20].SetText("Moved distance (allies): " + mReg.sm.GetCurrentScenarioStats().statAlliesMoved);
		fontStats[20].SetColorMaterial(GameConfiguration.COLOR_BLUE);

		fontStats[21].SetText("Moved distance (opponents): " + mReg.sm.GetCurrentScenarioStats().statEnemiesMoved);
		fontStats[21].SetColorMaterial(GameConfiguration.COLOR_RED);

		fontStats[22].SetText("Outposts conquered: " + mReg.sm.GetCurrentScenarioStats().statOutpostsConquered);
		fontStats[22].SetColorMaterial(GameConfiguration.COLOR_BLUE);

		fontStats[23].SetText("Outposts lost: " + mReg.sm.GetCurrentScenarioStats().statOutpostsLost);
		fontStats[23].SetColorMaterial(GameConfiguration.COLOR_RED);

		fontStats[24].SetText("Pillars conquered: " + mReg.sm.GetCurrentScenarioStats().statPillarsConquered);
		fontStats[24].SetColorMaterial(GameConfiguration.COLOR_BLUE);

		fontStats[25].SetText("Pillars lost: " + mReg.sm.GetCurrentScenarioStats().statPillarsLost);
		fontStats[25].SetColorMaterial(GameConfiguration.COLOR_RED);
	}

	private void Update()
	{
		// While blocked, clicks are ignored until CallbackConfirmReplay or the next Show clears
		// the flag.
		if (flagBlockUpdate)
			return;

		// Only a button release is handled, and the return at the end stops handling for that
		// frame.
		if(mouseController.IsButtonReleased())
		{
			// The tab is checked first and returns even when the click is below the border, so a
			// click on the tab never reaches the buttons.
			if (tabResult.HitTest(Input.mousePosition))
			{
				// Unity's mouse y counts up from the bottom of the screen, so a larger y is higher
				// on screen.
				if (Input.mousePosition.y > TAB_SWITCH_BORDER_Y * mReg.scaleY)
				{
					SetActive(false);
					mReg.game.panelMissionResult.SetActive(true);
				}
				return;
			}

			if (btnReplay.HitTest(Input.mousePosition))
			{
				// A scenario state of 1 or more asks for confirmation first; otherwise the replay
				// is accepted at once by passing RESPONSE_YES to the callback.
				if (mReg.sm.GetScenarioState() >= 1)
				{
					// Input stays blocked while the dialog is open; the callback unblocks it on
					// any answer other than Yes.
					flagBlockUpdate = true;
					string msg = "If you replay a won scenario, you will lose all the progress you have made in this scenario (XP, items, silver, chests). ^^" +
						"Do you really want to replay?";
					if(mReg.game.Cmp().GetId().Equals("Tut"))
					{
						msg = "Do you want to repeat the last tutorial lesson?";
					}
					mReg.game.dlgYesNo.Show(mReg, string.Empty, msg, new GUICallbackDelegate(CallbackConfirmReplay));
				}
				else
				{
					CallbackConfirmReplay(DlgYesNo.RESPONSE_YES);
				}
			}

			if (btnContinue.HitTest(Input.mousePosition))
			{
				// Continue adds this result's rating to the registry total, sets nextScenId to 0
				// and lets the main update run again. It then blocks this panel, so later releases
				// cannot add the rating again.
				mReg.rating += mReg.game.panelMissionResult.currRating;
				
				mReg.game.nextScenId = 0;
				mReg.game.flagMainUpdateBlocked = false;
				flagBlockUpdate = true;
			}
			return;
		}
	}

	/// <summary>
	/// yesNo == DlgYesNo.RESPONSE_YES marks a replay and releases the main update. Any other value unblocks this
	/// panel's input and blocks the main update again.
	/// </summary>
	public void CallbackConfirmReplay(int yesNo)
	{
		// On Yes, flagBlockUpdate is left unchanged, so a replay confirmed through the dialog
		// keeps this panel from taking further input.
		if (yesNo == DlgYesNo.RESPONSE_YES)
		{
			mReg.game.panelMissionResult.flagReplayChosen = true;
			mReg.game.flagMainUpdateBlocked = false;
		}
		else 
		{
			mReg.game.flagMainUpdateBlocked = true;
			flagBlockUpdate = false;
		}
	}
}
