/*
 * Shows the optimize-army screen, which applies skill-point distribution or one of two item
 * optimizations to every unit in the ally pool at once. Show builds the sprites and buttons on its
 * first call and then runs InitEntries every time. InitEntries checks all units and disables each
 * button whose action has nothing left to do. Update handles releases: Close returns -1 through
 * the callback, the three action buttons loop over the pool and then re-check the buttons, and the
 * units sprite hands over to the character pool panel.
 */
using UnityEngine;

public class PanelOptimizeArmy : MonoBehaviour
{
	private ScreenSprite background;
	private ScreenSprite backgroundHeader;
	private FontBasic fontHeader;
	private FontBasic fontHeader2;
	private ScreenSprite spriteUnits;
	private ScreenSprite spriteTeamCheckStatusIcon;
	private Button btnClose;
	private Button btnDistributeSkillPoints;
	private FontBasic fontDistributeSkillPoints;
	private Button btnOptimizeBestStats;
	private FontBasic fontOptimizeBestStats;
	private Button btnOptimizeKeepType;
	private FontBasic fontOptimizeKeepType;
	
	protected MouseController mouseController = new MouseController();
	
	GUICallbackDelegate callInputHandler;
	private SystemRegistry mReg;
	private bool flagInitialized = false;
	/// <summary>
	/// Gates Update; Show sets it to true.
	/// </summary>
	private bool isInputActive;

	
	public PanelOptimizeArmy()
    {
    }
    
	/// <summary>
	/// InitEntries runs on every Show, not only the first, so the button states match the pool
	/// after changes made elsewhere.
	/// </summary>
	public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction)
    {
        mReg = reg;
        
		isInputActive = true;

		if(!flagInitialized)
        {
            CreateEntries();
			flagInitialized = true;
        }
    	InitEntries();
        gameObject.SetActive(true);
        mouseController.Reset();
        callInputHandler = callbackFunction;
	}

	private void CreateEntries()
	{
        background = mReg.factory.CreateScreenSpriteTiled(mReg, mReg.game.orthoCamera.camera, "bg_tile_non_fight.png", 7, 5);
        background.transform.parent = gameObject.transform;
		background.SetPosition(-0.005f, 0f, 0);
		background.name = "Background";

		backgroundHeader = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, "bg_tile_header_small.png");
		backgroundHeader.transform.parent = gameObject.transform;
		backgroundHeader.SetPosition(0, 0, -0.1f);
		backgroundHeader.name = "Background Header";

		
		fontHeader = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.9f);
		fontHeader.transform.parent = gameObject.transform;
		fontHeader.SetColorMaterial(GameConfiguration.COLOR_TEXT);
		fontHeader.SetText("Optimize Army");
		fontHeader.SetPosition(fontHeader.GetCenterX(), 0.016f, -1);

		fontHeader2 = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.65f);
		fontHeader2.transform.parent = gameObject.transform;
		fontHeader2.SetText("Optimize manually with 'Your Units' or automatically with the 3 buttons.");
		fontHeader2.SetPosition(fontHeader2.GetCenterX(), 0.062f, -1);

		btnClose = mReg.factory.CreateButton(mReg, false);
		btnClose.transform.parent = gameObject.transform;
		btnClose.SetStateBlackAndWhite();
	    btnClose.SetText("Close");
		btnClose.SetPosition(0.8665f, 0.866f, -1);
		btnClose.name = "Button Close";

		spriteUnits = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 1, "panel_your_units.png", 1f);
		spriteUnits.transform.parent = gameObject.transform;
		spriteUnits.SetPosition(spriteUnits.GetCenterX(), 0.175f, -1);
		
		// Four-frame status icon; InitEntries picks frame 2, 1 or 0 from the state of the pool.
		spriteTeamCheckStatusIcon = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 4, 1, "question_mark.png", 1f);
		spriteTeamCheckStatusIcon.transform.parent = gameObject.transform;
		spriteTeamCheckStatusIcon.SetFrameSequence(new int[] {0});
		spriteTeamCheckStatusIcon.SetPosition(spriteUnits.GetX() + 0.125f, spriteUnits.GetY(), -1.5f);

		
		// The three buttons are stacked delta apart, at y = 0.47, 0.615 and 0.76. Each description
		// starts at xTextStart, gets wideForText as its width, and is centered vertically on its
		// button via y = buttonY + (buttonHeight - textHeight) / 2.
		float yButtons = 0.47f;
		float delta = 0.145f;
		float wideForText = 0.66f;
		
		float xButtonLeft = 0.06f;
		float xTextStart = 0.22f;
		
		btnDistributeSkillPoints = mReg.factory.CreateButton(mReg, false);
		btnDistributeSkillPoints.transform.parent = gameObject.transform;
		btnDistributeSkillPoints.SetStateBlackAndWhite();
		btnDistributeSkillPoints.SetText("Skill Points");
		btnDistributeSkillPoints.SetPosition(xButtonLeft, yButtons, -1);
		fontDistributeSkillPoints = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.75f);
		fontDistributeSkillPoints.transform.parent = gameObject.transform;
		fontDistributeSkillPoints.SetText("Distributes all remaining skill points. The same method is applied that is used for distributing skill points of enemy units.", 
			wideForText, 0f);
		fontDistributeSkillPoints.SetPosition(xTextStart, btnDistributeSkillPoints.GetY() 
			                                      + (btnDistributeSkillPoints.GetHeightInScreenSpace() 
			                                         - fontDistributeSkillPoints.GetHeightInScreenSpace())/2.0f, -1);

		btnOptimizeKeepType = mReg.factory.CreateButton(mReg, false);
		btnOptimizeKeepType.transform.parent = gameObject.transform;
		btnOptimizeKeepType.SetStateBlackAndWhite();
		btnOptimizeKeepType.SetText("Optimize", "(keep type)");
		btnOptimizeKeepType.SetPosition(xButtonLeft, yButtons + delta, -1);
		fontOptimizeKeepType = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.75f);
		fontOptimizeKeepType.transform.parent = gameObject.transform;
		fontOptimizeKeepType.SetText("A restricted optimization where no item attribute is allowed to get worse. E.g. an Atk+3, Pow+1 item is not replaced with an Atk+5 item.", 
			wideForText, 0f);
		fontOptimizeKeepType.SetPosition(xTextStart, btnOptimizeKeepType.GetY() 
			                                 + (btnOptimizeKeepType.GetHeightInScreenSpace() 
			                                    - fontOptimizeKeepType.GetHeightInScreenSpace())/2.0f, -1);
		
		btnOptimizeBestStats = mReg.factory.CreateButton(mReg, false);
		btnOptimizeBestStats.transform.parent = gameObject.transform;
		btnOptimizeBestStats.SetStateBlackAndWhite();
		btnOptimizeBestStats.SetText("Optimize");
		btnOptimizeBestStats.SetPosition(xButtonLeft, yButtons + 2*delta, -1);
		fontOptimizeBestStats = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera.camera, 0.75f);
		fontOptimizeBestStats.transform.parent = gameObject.transform;
		fontOptimizeBestStats.SetText("Standard item optimization. Item type changes are avoided whenever possible (e.g. replacing Atk with Pow boots). It might happen nevertheless, if better items would remain in your invenotry otherwise.", 
			wideForText, 0f);
		fontOptimizeBestStats.SetPosition(xTextStart, btnOptimizeBestStats.GetY() 
		                              + (btnOptimizeBestStats.GetHeightInScreenSpace() - fontOptimizeBestStats.GetHeightInScreenSpace())/2.0f, -1); 


	}
	
	/// <summary>
	/// Starts all three flags as true and clears them per unit, so an empty pool leaves every
	/// button disabled and the icon at frame 0.
	/// </summary>
	private void InitEntries()
	{
		//loop over your units, see if all can distribute skillpoints, if not so, enable buttondistributeskillpoints, otherwise disable.
    	//--> each hero can optimize best stats, otherwise enable buttonOptimizeEquipment - or vice versa
		//--> each hero can optimize keep type, otherwise enable buttonOptimizeKeepType.
		
		bool canAllDistribute = true;
		bool allOptimizedBestStats = true;
		bool allOptimizedKeepType = true;
		
		int size = mReg.allyPool.GetSize();
		for (int i = 0; i < size; i++) {
			
			Char ch = mReg.allyPool.GetChar(i);
			
			//first check the stronger items (is used in the 2nd step too).
			if (allOptimizedKeepType && !mReg.items.IsOptimizedKeepType(ch)) {
				allOptimizedKeepType = false;
				
				allOptimizedBestStats = false;		
			}

			if (allOptimizedBestStats && !mReg.items.IsOptimizedBestStats(ch)) {
				allOptimizedBestStats = false;
			}	
			
			// Any unit with unspent focus points enables the skill points button.
			if (ch.focus.GetPoints() > 0)
				canAllDistribute = false;
			
		}
		
		if (canAllDistribute) {
			btnDistributeSkillPoints.SetStateDisabledWithGrayColor();
    		fontDistributeSkillPoints.SetColorMaterial(GameConfiguration.COLOR_GREY);
		} else {
			btnDistributeSkillPoints.SetStateBlackAndWhite();
    		fontDistributeSkillPoints.SetColorMaterial(GameConfiguration.COLOR_WHITE);
		}

		if (allOptimizedBestStats) {
			btnOptimizeBestStats.SetStateDisabledWithGrayColor();
    		fontOptimizeBestStats.SetColorMaterial(GameConfiguration.COLOR_GREY);
		} else {
			btnOptimizeBestStats.SetStateBlackAndWhite();
			fontOptimizeBestStats.SetColorMaterial(GameConfiguration.COLOR_WHITE);
		}
		
		if (allOptimizedKeepType) {
			btnOptimizeKeepType.SetStateDisabledWithGrayColor();
			fontOptimizeKeepType.SetColorMaterial(GameConfiguration.COLOR_GREY);
		} else {
			btnOptimizeKeepType.SetStateBlackAndWhite();
			fontOptimizeKeepType.SetColorMaterial(GameConfiguration.COLOR_WHITE);
		}
				
		// Icon priority: unspent skill points (frame 2) come before not being optimized for best
		// stats (frame 1), and frame 0 appears only when neither holds. The keep-type state
		// affects the icon only through allOptimizedBestStats.
		if (!canAllDistribute) {
			spriteTeamCheckStatusIcon.SetFrameSequence(new int[] {2});	
		} else if (!allOptimizedBestStats) {	
			spriteTeamCheckStatusIcon.SetFrameSequence(new int[] {1});
		} else {
			spriteTeamCheckStatusIcon.SetFrameSequence(new int[] {0});			
		}

	}

    /// <summary>
    /// Reacts only to button releases. A disabled button fails its condition, so a release on it
    /// falls through to the next test.
    /// </summary>
    void Update ()
    {
		if(!isInputActive)
    		return;
		

		if (mouseController.IsButtonReleased())
		{
			if (btnClose.HitTest(Input.mousePosition))
			{
				ReturnResult(-1);
				return;
			}
			else if (!btnDistributeSkillPoints.IsDisabled() && btnDistributeSkillPoints.HitTest(Input.mousePosition))
			{
				try {mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK);} catch {}
				DistributeSkillPoints();
				// Re-checking after each action lets a button disable itself once nothing is left
				// to do.
				InitEntries();
			}
			else if (!btnOptimizeBestStats.IsDisabled() && btnOptimizeBestStats.HitTest(Input.mousePosition))
			{
				try {mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK);} catch {}
				OptimizeBestStats();
				InitEntries();
			}
			else if (!btnOptimizeKeepType.IsDisabled() && btnOptimizeKeepType.HitTest(Input.mousePosition))
			{
				try {mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK);} catch {}
				OptimizeKeepType();
				InitEntries();
			}
			else if (spriteUnits.HitTest(Input.mousePosition))
			{
				//show your units panel in skillpoint mode!
				try {
				// Hides this panel and opens the character pool panel with the ally-camp callback,
				// then switches that panel's order to units with unused skill points; an exception
				// in these calls is swallowed.
				gameObject.SetActive(false);
				mReg.game.panelCharPool.Show(mReg, new GUICallbackDelegate (mReg.game.CallbackShowCharPoolFromAllyCamp), 0, true);
				mReg.game.panelCharPool.ChangeTemporarilyToUnusedSkillPointsOrder();
				} catch {}
			
			}
		}
	}

	/// <summary>
	/// For each unit, distributes focus points first and then optimizes its items for best stats.
	/// </summary>
	private void JustDoIt() {
		int size = mReg.allyPool.GetSize();
		for (int i = 0; i < size; i++) {			
			Char ch = mReg.allyPool.GetChar(i);	
	        ch.focus.DistributeFocusPoints(ch);
	        mReg.items.OptimizeBestStats(ch);
	    }
	}
	
	/// <summary>
	/// Each unit's focus distributes that unit's remaining points, in pool order.
	/// </summary>
	private void DistributeSkillPoints()
	{
		int size = mReg.allyPool.GetSize();
		for (int i = 0; i < size; i++) {			
			Char ch = mReg.allyPool.GetChar(i);
	        ch.focus.DistributeFocusPoints(ch);
	    }
	}
	
	/// <summary>
	/// Calls ResetAll on the focus of every unit in the pool.
	/// </summary>
	private void ResetSkillPoints()
	{
		int size = mReg.allyPool.GetSize();
		for (int i = 0; i < size; i++) {			
			Char ch = mReg.allyPool.GetChar(i);
	        ch.focus.ResetAll(ch);
	    }
	}



	/// <summary>
	/// Runs the standard item optimization on every unit, in pool order.
	/// </summary>
	private void OptimizeBestStats()
	{
		int size = mReg.allyPool.GetSize();
		for (int i = 0; i < size; i++) {			
			Char ch = mReg.allyPool.GetChar(i);
	        mReg.items.OptimizeBestStats(ch);
	    }
	}
	
	/// <summary>
	/// Runs the keep-type item optimization on every unit, in pool order.
	/// </summary>
	private void OptimizeKeepType()
	{
		int size = mReg.allyPool.GetSize();
		for (int i = 0; i < size; i++) {			
			Char ch = mReg.allyPool.GetChar(i);
	        mReg.items.OptimizeKeepType(ch);
	    }
	}

	/// <summary>
	/// Hides the panel before calling the handler, so the handler can show another panel.
	/// </summary>
	void ReturnResult(int result)
	{
		gameObject.SetActive(false);
        callInputHandler(result);
    } 
}
