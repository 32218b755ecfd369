/*
 * Shows a mission briefing panel and reports whether the player proceeds or cancels. Show stores
 * the scenario data, replaces @-prefixed names in the description with display names, and fills in
 * a default spawn level. It builds the sprites, buttons and texts through CreateEntries on the
 * first call only, then lays them out again through InitEntries on every call. Update then polls
 * for a mouse release each frame, keeps the play time text current, and hands the outcome to the
 * callback given to Show: -1 for cancel, or the scenario id for proceed.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

using Boxitsoft.INIXmlParser;

public class PanelMissionDescription : MonoBehaviour
{
    protected MouseController mouseController = new MouseController();

	/// <summary>
	/// Fixed number of reward text slots, all created once in CreateEntries; InitEntries shows at
	/// most this many rewards and gives the unused slots empty text.
	/// </summary>
	const int MAX_REWARDS = 6;
	
	ScreenSprite backgroundHeader;
	ScreenSprite background;
	
	Button btnCancel;
	Button btnProceed;
	
	FontBasic fontScenarioId;
	FontBasic fontSpawnLvl;
	FontBasic fontTitle;
	FontBasic fontDescription;
	FontBasic fontPlayTime;
	
	FontBasic fontVictoryHeader;
	FontBasic fontVictory;
	
	public ScreenSprite spriteFlags;
	public FontBasic fontAllies;
	public FontBasic fontEnemies;

	FontBasic fontDefeatHeader;
	FontBasic fontDefeat;

	FontBasic fontRewardHeader;
	FontBasic[] fontRewards;

    GUICallbackDelegate callInputHandler;
    SystemRegistry mReg;

    /// <summary>
    /// Guards CreateEntries so that repeated Show calls reuse the same child objects instead of
    /// building a second set.
    /// </summary>
    bool flagInitialized = false;
    
	int scenId;
	int spawnLvl;
    string scenTitle;
    string scenDescription;
    FlexList victoryDescriptions;
    FlexList defeatDescriptions;
    RewardList rewards;
    bool cancelEnabled;
    bool showTimer;
    /// <summary>
    /// Last whole-second play time written to fontPlayTime, so UpdatePlayTimer rebuilds the string
    /// only when that second changes.
    /// </summary>
    long oldTime = -1;

    /// <summary>
    /// mReg is assigned before anything else because the name replacement, CreateEntries and
    /// InitEntries all read from it.
    /// </summary>
    public void Show(
		SystemRegistry reg,
    	GUICallbackDelegate callbackFunction,
		string _campaignId,
		int _scenId,
		int _spawnLvl,
        string _scenTitle,
        string _scenDescription,
		FlexList _victoryDescriptions,
		FlexList _defeatDescriptions,
		RewardList _rewards,
		bool _cancelEnabled,
        bool _showTimer)
    {
        // Register arguments
        mReg = reg;
        scenId = _scenId;
        spawnLvl = _spawnLvl;
		scenTitle = _scenTitle;
		scenDescription = _scenDescription;
		victoryDescriptions = _victoryDescriptions;
		defeatDescriptions = _defeatDescriptions;
		rewards = _rewards;
        cancelEnabled = _cancelEnabled;
        showTimer = _showTimer;

        // Check if scenDescription contains any '@' characters
        if (scenDescription.Contains("@")){
            // Regular expression to find words starting with '@' up to whitespace or punctuation
            scenDescription = Regex.Replace(scenDescription, @"@[^\s,\.\!\?']*", match => 
            {
                // The pattern takes '@' plus the characters that follow, up to whitespace, a
                // comma, period, '!', '?' or apostrophe, so "@Ann's" matches "@Ann". The lookup
                // tries charList first and then allyPool.
                string charName = match.ToString().Substring(1); // Skip '@'
                Char character = mReg.charList.GetCharByName(charName);
                if (character == null){
                    character = mReg.allyPool.GetCharByName(charName);
                }
                if (character != null){
                    return character.GetDisplayName();
                }
                // If neither list knows the name, the '@' is dropped and the bare name is kept, so
                // "@Nobody" becomes "Nobody".
                return charName;
            });
        }

        // _spawnLvl == 0 => set to recommended spawnLvl (= avg lvl of allies)
        if (spawnLvl == 0){
            // A spawn level of 0 is replaced by the allies' average level before InitEntries
            // builds the "Level" text.
            spawnLvl = reg.allyPool.GetAverageLvl();
        }

        // Create objects for the first time
        if (!flagInitialized)
        {
            // Object creation happens once, but InitEntries runs on every Show because texts,
            // sizes and therefore positions change per scenario.
            CreateEntries();
            flagInitialized = true;
        }
        InitEntries();

        // Reset State
		gameObject.SetActive(true);
        // Clears the mouse controller's state so Update's release check starts fresh for this
        // showing.
        mouseController.Reset();

        // Register input delegate
        callInputHandler = callbackFunction;
    }
    
    /// <summary>
    /// Every object is parented to this GameObject, so activating or deactivating the panel also
    /// toggles all of them. Only the backgrounds, buttons and flag items get fixed positions here;
    /// positions that depend on the text are set in InitEntries.
    /// </summary>
    void CreateEntries()
    {
		background = mReg.factory.CreateScreenSpriteTiled(
            mReg,
            mReg.game.orthoCamera.camera,
			"bg_tile_non_fight.png",
			7,
			5);
		background.transform.parent = gameObject.transform;
		background.SetPosition(-0.005f, 0.0f, 0.0f);
		background.name = "Background";

		backgroundHeader = mReg.factory.CreateScreenSprite(
            mReg,
            mReg.game.orthoCamera.camera,
			"bg_tile_header_small.png");
		backgroundHeader.transform.parent = gameObject.transform;
		backgroundHeader.SetPosition(0.0f, 0.0f, -0.1f);
		backgroundHeader.name = "Background Header";

		btnCancel = mReg.factory.CreateButton(mReg, false);
		btnCancel.transform.parent = gameObject.transform;
		btnCancel.SetStateBlackAndWhite();
		btnCancel.SetText("Cancel");
		btnCancel.SetPosition(0.8665f, 0.866f, -1.0f);
		btnCancel.name = "Button Cancel";

		btnProceed = mReg.factory.CreateButton(mReg, false);
		btnProceed.transform.parent = gameObject.transform;
		btnProceed.SetStateBlackAndWhite();
		btnProceed.SetText("Proceed");
		btnProceed.SetPosition(btnProceed.GetCenterX(), 0.866f, -1.0f);
		btnProceed.name = "Proceed";

        fontScenarioId = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.8f);
        fontScenarioId.transform.parent = gameObject.transform;

        fontSpawnLvl = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.8f);
        fontSpawnLvl.transform.parent = gameObject.transform;

		fontTitle = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
		fontTitle.scale = 1.0f;
		fontTitle.transform.parent = gameObject.transform;
        fontTitle.SetColorMaterial(GameConfiguration.COLOR_TEXT);

        fontDescription = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
        fontDescription.transform.parent = gameObject.transform;
        fontDescription.SetColorMaterial(GameConfiguration.COLOR_WHITE);

        // The flags sprite and the ally and enemy counts share this offset, so they move together.
        // The ally count sits 0.013 below it and the enemy count 0.070 below it.
        float yOffset = 0.007f;
		spriteFlags = mReg.factory.CreateScreenSprite(
            mReg,
            mReg.game.orthoCamera.camera,
			1,
			1,
			"flagspanel.png",
			0.8f);
		spriteFlags.transform.parent = gameObject.transform;
		spriteFlags.SetPosition(0.90f, yOffset, -1.5f);
		spriteFlags.name = "Flags";

		fontAllies = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.85f);
		fontAllies.SetPosition(0.938f, yOffset + 0.0130f, -1.0f);
		fontAllies.transform.parent = gameObject.transform;
        fontAllies.SetColorMaterial(GameConfiguration.COLOR_BLUE);

		fontEnemies = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.85f);
		fontEnemies.SetPosition(0.938f, yOffset + 0.0700f, -1.0f);
		fontEnemies.transform.parent = gameObject.transform;
        fontEnemies.SetColorMaterial(GameConfiguration.COLOR_RED);

        fontPlayTime = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);
        fontPlayTime.scale = 0.83f;
        fontPlayTime.transform.parent = gameObject.transform;
        fontPlayTime.SetColorMaterial(GameConfiguration.COLOR_GREY);

        fontVictoryHeader = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);    	
		fontVictoryHeader.transform.parent = gameObject.transform;
        fontVictoryHeader.scale = 1.0f;
        fontVictoryHeader.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontVictoryHeader.SetText("Victory:");

        fontVictory = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
        fontVictory.transform.parent = gameObject.transform;
        fontVictory.SetColorMaterial(GameConfiguration.COLOR_WHITE);

        fontDefeatHeader = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);    	
		fontDefeatHeader.transform.parent = gameObject.transform;
        fontDefeatHeader.scale = 1.0f;
        fontDefeatHeader.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontDefeatHeader.SetText("Defeat:");

        fontDefeat = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
        fontDefeat.transform.parent = gameObject.transform;
        fontDefeat.SetColorMaterial(GameConfiguration.COLOR_WHITE);

        fontRewardHeader = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera);    	
		fontRewardHeader.transform.parent = gameObject.transform;
        fontRewardHeader.scale = 1.0f;
        fontRewardHeader.SetColorMaterial(GameConfiguration.COLOR_TEXT);
        fontRewardHeader.SetText("Rewards:");

        // All slots exist up front, so InitEntries only fills or blanks them and never creates
        // objects.
        fontRewards = new FontBasic[MAX_REWARDS];
        for(int i=0; i<MAX_REWARDS; ++i){
            fontRewards[i] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
            fontRewards[i].transform.parent = gameObject.transform;
            fontRewards[i].SetColorMaterial(GameConfiguration.COLOR_WHITE);
        }

    }

    /// <summary>
    /// Lays the sections out from top to bottom. Each section's Y is the previous item's Y plus its
    /// height plus a gap: 0.04 between sections and 0.01 from a header to its body. A longer
    /// description therefore pushes victory, defeat and rewards further down. Requires
    /// CreateEntries to have run first.
    /// </summary>
    void InitEntries()
    {
        // Time
        long actTime = (mReg.gameTimeSecondsScenario
            + (long)Mathf.Floor((float)DateTime.Now.Subtract(mReg.timestampAtScenarioStart).TotalSeconds));
        // Play time is the stored scenario seconds plus the whole seconds since
        // timestampAtScenarioStart. For example, 125 gives "Play Time 02:05". Minutes are not
        // wrapped at 60, so 3725 gives "62:05".
        string pt = string.Format("Play Time {0:00}:{1:00}", actTime / 60, actTime % 60);
        fontPlayTime.SetText(pt);
        // Centered here, while UpdatePlayTimer later places the text at a fixed x of 0.42.
        fontPlayTime.SetPosition(fontPlayTime.GetCenterX(), 0.067f, -1.0f);

        // Hide cancel or play time.
        // In best case this should never be activated from the same source!
        if (cancelEnabled)
        {
            // UpdatePlayTimer returns early when cancel is enabled, so if both flags are set the
            // shown time stays at the value written here.
            btnCancel.SetActive(true);
        }
        else
        {
            btnCancel.SetActive(false);
        }

        if (showTimer)
        {
            fontPlayTime.SetActive(true);
        }
        else
        {
            fontPlayTime.SetActive(false);
        }

        // Set Title
        fontTitle.SetText(scenTitle);
		fontTitle.SetPosition(fontTitle.GetCenterX(), 0.015f, -1.0f);

        // Set scenario Id
        fontScenarioId.SetText("Scene " + scenId);
        // Set spawnLvl
        fontSpawnLvl.SetText("Level " + spawnLvl);

        // set positions of scene and spawn level texts
        fontScenarioId.SetPosition(0.22f, 0.067f, -1.0f);
        // Right-aligns the level text so it ends at 0.77 (0.78 minus 0.01). For a text width of
        // 0.1, x comes out as 0.67.
        fontSpawnLvl.SetPosition(0.78f - fontSpawnLvl.GetWidthInScreenSpace() - 0.01f, 0.067f, -1.0f);

        // Set Description
        fontDescription.SetText(scenDescription, 0.73f, 0.0f);
		// The text is set before the layout below reads this font's Y and height to place the
		// victory header.
		fontDescription.SetPosition(0.14f, 0.18f, -1.0f);

        // Set Flags
		fontAllies.SetText("?/" + mReg.allyPool.GetMaxActiveFactionMembers());
		// Both texts show '?' in front of each pool's maximum number of active faction members.
		fontEnemies.SetText("?/" + mReg.enemyPool.GetMaxActiveFactionMembers());

        // Set Victory
		fontVictoryHeader.SetPosition(
			0.14f,
			fontDescription.GetY() + fontDescription.GetHeightInScreenSpace() + 0.04f,
			-1.0f);

        // Joins the entries with '^' between them and none at the end: ["A", "B"] gives "A^B", and
        // an empty list gives an empty string.
        string victoryText = String.Empty;
        for(int i=0; i<victoryDescriptions.Count; ++i){
            victoryText += (string)victoryDescriptions[i];
            if(i+1 != victoryDescriptions.Count){
                victoryText += "^";
            }
        }
        fontVictory.SetText(victoryText, 0.7f, 0.01f);
		fontVictory.SetPosition(
			0.14f,
			fontVictoryHeader.GetY() + fontVictoryHeader.GetHeightInScreenSpace() + 0.01f,
			-1.0f);

        // Set Defeat
		fontDefeatHeader.SetPosition(
			0.14f,
			fontVictory.GetY() + fontVictory.GetHeightInScreenSpace() + 0.04f,
			-1.0f);

        // Same joining as for victory: one '^' between entries and none after the last.
        string defeatText = String.Empty;
        for(int i=0; i<defeatDescriptions.Count; ++i){
            defeatText += (string)defeatDescriptions[i];
            if(i+1 != defeatDescriptions.Count){
                defeatText += "^";
            }
        }
        fontDefeat.SetText(defeatText, 0.7f, 0.01f);
		fontDefeat.SetPosition(
			0.14f,
			fontDefeatHeader.GetY() + fontDefeatHeader.GetHeightInScreenSpace() + 0.01f,
			-1.0f);

        // Set rewards
		fontRewardHeader.SetPosition(
			0.14f,
			fontDefeat.GetY() + fontDefeat.GetHeightInScreenSpace() + 0.04f,
			-1.0f);
		// The first reward sits 0.01 below its header, and each later slot adds only the height of
		// the slot above it, with no extra gap.
		float nextRewardY = fontRewardHeader.GetY() + fontRewardHeader.GetHeightInScreenSpace() + 0.01f;

        if(rewards.Count == 0){
            // With no rewards, a TYPE_NONE entry is added so the first slot shows that entry's
            // text and color.
            rewards.Add(Reward.TYPE_NONE, 0, 0);
        }

        // Walks every slot, not just the rewards: slots past rewards.Count are blanked but still
        // positioned, and rewards beyond MAX_REWARDS are not shown.
        for(int i=0; i<MAX_REWARDS; ++i){
            if(i < rewards.Count){
                fontRewards[i].SetColorMaterial(rewards[i].GetColor(mReg));
                fontRewards[i].SetText(rewards[i].GetText(mReg));
            }else{
                fontRewards[i].SetText(string.Empty);
            }
		    fontRewards[i].SetPosition(
			    0.14f,
			    nextRewardY,
			    -1.0f);
		    nextRewardY += fontRewards[i].GetHeightInScreenSpace();
        }
    }

    /// <summary>
    /// Called every frame from Update. It recomputes the time each call but rewrites the text only
    /// when the whole second differs from oldTime.
    /// </summary>
    void UpdatePlayTimer()
    {
        if (cancelEnabled)
        {
            return;
        }

        // Time
        long actTime = (mReg.gameTimeSecondsScenario
            + (long)Mathf.Floor((float)DateTime.Now.Subtract(mReg.timestampAtScenarioStart).TotalSeconds));

        // String only changed every second.
        // oldTime holds the timestamp of the last update of Timestring.
        if (oldTime != actTime)
        {
            oldTime = actTime;
            string pt = string.Format("Play Time {0:00}:{1:00}", actTime / 60, actTime % 60);
            fontPlayTime.SetText(pt);
            fontPlayTime.SetPosition(0.42f, 0.067f, -1.0f);
        }
    }
    
    /// <summary>
    /// On a mouse release, the cancel button is tested first and only when it is enabled. Otherwise
    /// a hit on proceed returns the scenario id. A release over neither button does nothing.
    /// </summary>
    void Update ()
    {
        UpdatePlayTimer();

        if(mouseController.IsButtonReleased()){
            if ((cancelEnabled) && (btnCancel.HitTest(Input.mousePosition))){ // -1
                ReturnResult(-1);
            }
            else
                if (btnProceed.HitTest(Input.mousePosition)){
                    ReturnResult(scenId);
                    // The callback runs before the fade starts, because FadeIn is called after
                    // ReturnResult.
                    mReg.fader.FadeIn();
                }
        }
    }

    /// <summary>
    /// Forwards the result to the delegate that Show stored in callInputHandler.
    /// </summary>
    void ReturnResult(int result){
        callInputHandler(result);
    }    

    /// <summary>
    /// Toggles the whole panel, including every child parented in CreateEntries.
    /// </summary>
    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
    }
}
