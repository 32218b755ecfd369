/*
 * Shows a column of six action buttons for the acting character: finish-turn at index 0, attack at
 * index 1, and up to four skill buttons filled from the character's skill list. Show creates the
 * buttons once, then AdjustGUI relabels and enables them for the given character on every call.
 * Update turns a release on a button into a callback through ReturnResult. If the character is
 * still animating, the choice is held and replayed once it is idle. A very long press instead
 * asks, through a yes/no dialog, whether to make the pressed skill the character's default.
 */
using UnityEngine;

public class PanelAction : MonoBehaviour {
	#region Constants
	public const int STAY_BUTTON_INDEX = 0;
	public const int ATTACK_BUTTON_INDEX = 1;
	#endregion
	
	/// <summary>
	/// Set by Show and used by every later method, so Show must run before Update or
	/// PreselectAction.
	/// </summary>
	private SystemRegistry mReg;
	
	private Button[] button;
	private GUICallbackDelegateActionPanel callInputHandler;
	/// <summary>
	/// Button index picked while the character was busy; -1 means nothing is pending. Update
	/// replays it once the character is idle.
	/// </summary>
	private int userInputWhileBusy = -1;
	
	protected MouseController mouseController = new MouseController();
	
	#region Transient data
	private bool flagMenuInitialized = false;
	/// <summary>
	/// Skills shown on buttons 2 and up, in button order, so button i maps to entry i - 2. Rebuilt
	/// on every AdjustGUI call.
	/// </summary>
	private FlexList spmAvailableList;
	private bool flagLongPress = false;
	/// <summary>
	/// Starts true, so the first release after Show is checked for a drag even without a press seen
	/// by this panel.
	/// </summary>
	private bool flagPressed = true;
	/// <summary>
	/// Button index waiting for the yes/no answer in CallbackConfirmPreselection.
	/// </summary>
	private int newDefaultSkill;
	#endregion
	
	public PanelAction() {
	}
	
	public void Show(SystemRegistry reg, Char chr, GUICallbackDelegateActionPanel callbackFunction) { 
		mReg = reg;
		
		if (!flagMenuInitialized) {
			InitOneTime();
			flagMenuInitialized = true;
		}
		
		AdjustGUI(chr);
		
		gameObject.SetActive(true);
		mouseController.Reset();
		callInputHandler = callbackFunction;
	}
	
	/// <summary>
	/// Every button is parented to this panel, so activating or hiding the panel carries them
	/// along. Button y positions step by menu_distance: index 0 sits at 0.03, index 1 at 0.1675,
	/// and so on up to 0.7175 for index 5.
	/// </summary>
	private void InitOneTime() {
		float menu_x = 0.865f;
		float menu_y = 0.03f;
		float menu_distance = 0.1375f;
		
		int MAX_NO_OF_BUTTONS = 6;

		button = new Button[MAX_NO_OF_BUTTONS];
		
		for (int i = 0; i < MAX_NO_OF_BUTTONS; i++) {
			if (i == STAY_BUTTON_INDEX) {
				button[i] = mReg.factory.CreateButton(mReg, false);
			} else {
				button[i] = mReg.factory.CreateButton(mReg, true);
			}
		
			button[i].transform.parent = this.gameObject.transform;
			
			if (i == ATTACK_BUTTON_INDEX) {
				button[i].SetText("Attack");
			} else if (i == STAY_BUTTON_INDEX) {
				button[i].SetGreenButton();
				button[i].SetText("Finish", "Unit Turn");
			} else {
				button[i].SetText(string.Empty);
			}
			
			if (i == STAY_BUTTON_INDEX) {
				button[i].SetPosition(menu_x, menu_y + i * menu_distance, -1);
			} else {
				button[i].SetPosition(menu_x, menu_y + i * menu_distance, -1);
			}
		}
	}
	
	/// <summary>
	/// Skills are read in sorted order, and only those whose required level the character has
	/// reached get a button. For example, at level 5 with requirements 1, 3 and 7, two buttons are
	/// labelled (2 and 3), and buttons 4 and 5 are blanked and disabled. The description joins
	/// skill level and MP cost, so level 2 costing 12 reads "+2   12 MP". If the character lacks
	/// the MP or is silenced, the button is disabled and grayed, so Update ignores it.
	/// </summary>
	private void AdjustGUI(Char chr) {
		string skillName;
		string skillDescription;
		
		spmAvailableList = new FlexList();
		chr.GetSPMMiniList().SortLvAsc(chr);
		SPMMiniList spmMiniList = chr.GetSPMMiniList();
		int spmMiniListCount = spmMiniList.Count;
		int buttonCounter = ATTACK_BUTTON_INDEX + 1;
		
		for (int i = 0; i < spmMiniListCount; i++) {
			SPMMini spmMini = (SPMMini) spmMiniList.Get(i);
			SPM spm = spmMini.GetSPM();
				
			if (chr.GetLvl() >= spmMini.reqLvl) {
				skillName = spm.GetName(chr);

				skillDescription = spm.GetMP(chr) + " MP";
				if (spm.GetSkillLevel(chr) > 0) {
					skillDescription = "+" + spm.GetSkillLevel(chr) + "   " + skillDescription;
				}
				
				button[buttonCounter].SetText(skillName, skillDescription);
				if (chr.GetMP() < spm.GetMP(chr) || chr.IsSilenced()) {
					button[buttonCounter].SetStateDisabledWithGrayColor();
					button[buttonCounter].SetColorMaterialFont2(GameConfiguration.COLOR_RED);
				} else {
					button[buttonCounter].SetStateInactive();
					button[buttonCounter].SetColorMaterialFont1(GameConfiguration.COLOR_TEXT);
					button[buttonCounter].SetColorMaterialFont2(GameConfiguration.COLOR_WHITE);
				}
				
				buttonCounter++;
				spmAvailableList.Add(spm);
				
				// Stops at the last button, so any further qualifying skills get no button.
				if (buttonCounter == button.Length) {
					break;
				}
			}
		}

		for (int i = buttonCounter; i < button.Length; i++) {
			button[i].SetStateDisabled();
			button[i].SetText(string.Empty);
		}

		button[STAY_BUTTON_INDEX].SetGreenButton();
		button[ATTACK_BUTTON_INDEX].SetStateActive();
	}
	
	private void Update() {
		// Nothing runs while HUD input is off, including a deferred choice.
		if (!mReg.game.isHudInputActive) return;
        
		// Sends the choice held while the character was animating, with the long-press state
		// captured at that time.
		if (!mReg.game.isCharBusy && userInputWhileBusy != -1) {
			ReturnResult(userInputWhileBusy, flagLongPress);
			userInputWhileBusy = -1;
			flagLongPress = false;
			return;
		}
		
		// Fires once per press, because flagLongPress stays set until the next press or release.
		if (mouseController.IsVeryLongPress() && !flagLongPress) {
			flagLongPress = true;
			SetNewDefaultButton();
		}
		
		if (Input.GetMouseButtonDown(0)) {
			flagPressed = true;
			flagLongPress = false;
		}
		// A release that ends a drag only restores the look of the button under the drag's start
		// point. It then returns, so it is not treated as a click.
		if (flagPressed && !Input.GetMouseButton(0)) {
			flagPressed = false;
			if (mouseController.IsDragActive()) {
				for (int i = 0; i < button.Length; i++) { 
					if (!button[i].IsDisabled() && button[i].HitTest(mouseController.GetStartClickPosition(), 0f, 0.05f)) {
						button[i].SetPreviousFrameSequence();
					}
				}
				return;
			}
		}
		
	    // A click counts only when both the press and the release positions fall inside the same
	    // enabled button, with a 0.05 vertical margin.
	    if (mouseController.IsButtonReleased()) { 
	        for (int i = 0; i < button.Length; i++) {
	            if (!button[i].IsDisabled() && button[i].HitTest(Input.mousePosition, 0f, 0.05f) && button[i].HitTest(mouseController.GetStartClickPosition(), 0f, 0.05f)) { 
					if (i == STAY_BUTTON_INDEX) {
						// Finish-turn presses are ignored while the game is busy. Otherwise the
						// other enabled buttons are cleared and this one is highlighted, and the
						// result is returned only when the character is not busy.
						if (mReg.game.isBusy) {
							return;
						} else {
			                for (int j = 1; j < button.Length; j++) {
								if (!button[j].IsDisabled()) {
									button[j].SetStateInactive();
								}
			                }
							
			                if (!button[STAY_BUTTON_INDEX].IsDisabled()) {
								button[i].SetStateActive();
							}
				            if (mReg.game.isCharBusy) {
								// If char is simulating we cannot return the result
								// until the animation has finished.
								if (mReg.game.IsUserTurn() && i != STAY_BUTTON_INDEX) {
									userInputWhileBusy = i;
								}
								return;
							} else {
								ReturnResult(i, flagLongPress);
								flagLongPress = false;
								return;
							}
				        }
			        } else {
		                // Any other button clears the highlight of the other enabled action
		                // buttons, leaving finish-turn alone, and highlights itself. While the
		                // character is busy on the user's turn, the index is stored for Update to
		                // replay.
		                for (int j = 0; j < button.Length; j++) {
							if (!button[j].IsDisabled() && j != STAY_BUTTON_INDEX) {
								button[j].SetStateInactive();
							}
		                }
			            button[i].SetStateActive();
				        if (mReg.game.isCharBusy) {
							// If char is simulating we cannot return the result
							// until the animation has finished.
							if (mReg.game.IsUserTurn() && i != STAY_BUTTON_INDEX) {
								userInputWhileBusy = i;
							}
							return;
						} else {
							ReturnResult(i, flagLongPress);
							flagLongPress = false;
							return;
						}
			        }
		        }
	        }
			// A release that hits no button drops any long-press state so it cannot carry into the
			// next click.
			flagLongPress = false;
		}
	}
	
	/// <summary>
	/// Starts at index 1, so finish-turn can never become the default. It uses the same
	/// press-and-release hit rule as a click. Sound errors are swallowed so the dialog still opens.
	/// </summary>
	private void SetNewDefaultButton() {
        for (int i = 1; i < button.Length; i++) { 
            if (!button[i].IsDisabled() && button[i].HitTest(Input.mousePosition, 0f, 0.05f) && button[i].HitTest(mouseController.GetStartClickPosition(), 0f, 0.05f)) {
				try {
					mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK); 
				} catch {
				}
				
				newDefaultSkill = i;
				mReg.game.dlgYesNo.Show(mReg, string.Empty, "Do you want to set " + mReg.ce.GetActionChar().GetFirstName() + "'s default skill to " + button[i].GetText() + "?", CallbackConfirmPreselection);
				
				break;
	        }
        }
	}

	/// <summary>
	/// On yes, the chosen button is highlighted, its button index is stored as the character's
	/// default, and the choice is returned as a long press. On no, only the highlight is cleared.
	/// </summary>
	private void CallbackConfirmPreselection(int choice) {
		if (choice == DlgYesNo.RESPONSE_YES) {
			for (int i = 1; i < button.Length; i++) {
				if (!button[i].IsDisabled()) {
					button[i].SetStateInactive();
				}
			}
			button[newDefaultSkill].SetStateActive();
			mReg.ce.GetActionChar().defaultSkill = newDefaultSkill;
			ReturnResult(newDefaultSkill, true);
		} else {
			button[newDefaultSkill].SetStateInactive();
		}
	}
	
	/// <summary>
	/// Selects a button without mouse input and returns it as a normal, non-long press. A disabled
	/// index does nothing. Show must have run so that the buttons exist.
	/// </summary>
	public void PreselectAction(int chosenItem) {
		if (!button[chosenItem].IsDisabled()) {
            for (int i = 0; i < button.Length; i++) {
				if (!button[i].IsDisabled() && i != STAY_BUTTON_INDEX) {
					button[i].SetStateInactive();
				}
            }
            button[chosenItem].SetStateActive();
			ReturnResult(chosenItem, false);
		}
	}
	
	/// <summary>
	/// Finish-turn and attack go straight to the handler. A skill index is mapped to
	/// spmAvailableList[result - 2] and rejected with a click sound if the character's current MP
	/// is below its cost. Otherwise it is marked as used before the handler is called.
	/// </summary>
	private void ReturnResult(int result, bool flagLongPress) {
		if (result != STAY_BUTTON_INDEX && result != ATTACK_BUTTON_INDEX) {
			if (result - 1 > spmAvailableList.Count) {
				try {
					mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK);
				} catch {
				}
				
				return;
			}
			
			SPM spm = (SPM) spmAvailableList[result - 2];
			if (spm.GetMP(mReg.ce.GetActionChar()) > mReg.ce.GetActionChar().GetMP()) {
				try {
					mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK);
				} catch {
				}
				
				return;
			}

			mReg.ce.GetActionChar().SetSPMUsed(spm);
		}
		
		callInputHandler(result, flagLongPress);
	}
	
	/// <summary>
	/// Resets the mouse state so that a press begun while hidden is not read as a click after
	/// reactivation.
	/// </summary>
	public void SetActive(bool flag) {
		mouseController.Reset();
		gameObject.SetActive(flag);
	}
	
	public bool IsActive() {
		return gameObject.activeSelf;
	}
}
