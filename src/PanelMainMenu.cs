/*
 * Builds the main menu on the Menu base class: five buttons, a tip-of-the-day box and a settings
 * icon. AddMenuItems sets the labels and spacing. Show hides items that do not apply and lays out
 * the rest from startPosY, so the visible buttons close up without a gap. MyUpdate highlights a
 * touched button while it is pressed and clears the highlights on release. The release then
 * returns the button's index, cycles the tip, or opens the options screen.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class PanelMainMenu : Menu {
	public const int ITEM_CONTINUE = 0;
	public const int ITEM_NEW_CAMPAIGN = 1;
	public const int ITEM_LOAD = 2;
	public const int ITEM_BUY_FULL_VERSION = 3;
	public const int ITEM_RESTORE_PURCHASE = 4;
	
	#region Transient menu data. 
	/// <summary>
	/// Set by AddMenuItems as the starting startPosY. Show uses its own local copy instead.
	/// </summary>
	private float posY;
	#endregion
	
	// Since only one instance is present at any given time, 
	// make the following members static in order to reduce memory usage.
	protected static ScreenSprite spriteSettings;
	protected static ScreenSprite spriteTipOfTheDay = null;
	protected static FontBasic fontTipOfTheDay;
	
	/// <summary>
	/// Buttons are spaced 0.14 apart. Each label has every digit removed by the regex before it is
	/// added. The ITEM_ constants index button and text in the order of these calls.
	/// </summary>
	protected override void AddMenuItems() {
		posY = -0.01f;
		
		buttonDistanceY = 0.14f;
		
		Regex regex = new Regex("[0-9]");
		
		startPosY = posY;
		
		AddMenuItem(regex.Replace("15523C3464o2334n354t364i363n62u3264e634", String.Empty));
		AddMenuItem(regex.Replace("215N47e8w58 568c586a584m548p3543a699i473457g34n", String.Empty));
		AddMenuItem(regex.Replace("234552L67o677a3453d546", String.Empty));
		AddMenuItem(regex.Replace("624166B2263u686y5865 356f1u7415l47l568 35v2424e63456r557s8536i25253o4633n475547", String.Empty));
		AddMenuItem(regex.Replace("2342R1154e34654s73547t56856o24234r634e343 234p4574u6979679r7577c2352h232532a34632s25e12124", String.Empty));
	}
	
	/// <summary>
	/// The static sprites and font are created only while null, so they persist across instances.
	/// They are parented to the menu object current at creation time.
	/// </summary>
	private void CreateMenuItems() {
		base.CreateMenuItems();
		
		if (spriteTipOfTheDay == null) {
			spriteTipOfTheDay = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 2, "bg_tip_of_the_day.png");
			spriteTipOfTheDay.SetFrameSequence(new int [] { 0 }); 
			spriteTipOfTheDay.transform.parent = this.gameObject.transform;
		}
		
		if (fontTipOfTheDay == null) {
			fontTipOfTheDay = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 0.8f);
			fontTipOfTheDay.transform.parent = this.gameObject.transform;
			fontTipOfTheDay.SetText(TipOfTheDay.GetNext(), 0.69f, 0);
		}
		
		if (spriteSettings == null) {
			spriteSettings = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 2, 1, "img_options.png", 0.8f);
			spriteSettings.transform.parent = this.gameObject.transform;
			spriteSettings.SetPosition(0.875f, 0.69f, -1);
		}
	}
	
	/// <summary>
	/// The null check covers calls made before the first Show has created the static sprite.
	/// </summary>
	public void ResetSettingsButton () {
		if (spriteSettings != null) {
			spriteSettings.SetFrameSequence(FRAME_SEQUENCE_NOT_TOUCHED);
		}
	}
	
	protected override void MyUpdate() {
		// flagBtnActive limits highlighting to once per press. Only buttons active in the
		// hierarchy can be hit, so hidden items never react.
		if (mouseController.IsMouseClickActive() && !flagBtnActive) {
			flagBtnActive = true;
			
			for (int i = 0; i < button.Length; i++) {
				if (button[i].gameObject.activeInHierarchy == true && button[i].HitTest(Input.mousePosition)) {
					button[i].SetFrameSequence(FRAME_SEQUENCE_TOUCHED);
					return;
				}
			}
			
			// Settings button.
			if (spriteSettings.HitTest(Input.mousePosition)) {
				spriteSettings.SetFrameSequence(FRAME_SEQUENCE_TOUCHED);
				return;
			}
		}
		
		// On release, every button and the settings icon go back to their untouched frames.
		if (flagBtnActive && !mouseController.IsMouseClickActive()) {
			flagBtnActive = false;
			
			for (int i = 0; i < button.Length; i++) {
				button[i].SetFrameSequence(FRAME_SEQUENCE_NOT_TOUCHED);
			}
			
			spriteSettings.SetFrameSequence(FRAME_SEQUENCE_NOT_TOUCHED);
		}
		
		// A button hit returns its index and stops there. A tip hit only shows the next tip, so
		// the settings icon is still tested afterwards.
		if (mouseController.IsButtonReleased()) { 
			for (int i = 0; i < button.Length; i++) {
				if (button[i].gameObject.activeInHierarchy == true && button[i].HitTest(Input.mousePosition)) {
					ReturnResult(i);
					return;
				}
			}
			
			if (spriteTipOfTheDay.HitTest(Input.mousePosition)) {
				fontTipOfTheDay.SetText(TipOfTheDay.GetNext(), 0.69f, 0);
			}
			
			if (spriteSettings.HitTest(Input.mousePosition)) { // Settings button.
				gameObject.SetActive(false);
				
				mReg.game.MenuActionOptions();
			}
			
		}
	}
	
	/// <summary>
	/// Creation runs on the first call only. The visibility and layout steps run on every call.
	/// </summary>
	public void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction) {
		mReg = reg; 
		
		float posY = -0.01f;
		
		if (!flagInitialized) {
			CreateMenuItems();
			flagInitialized = true;
		}
		
		btnCancel.SetActive(false);
		
		ResetSettingsButton();
		
		fontTipOfTheDay.SetPosition(0.17f, 0.905f, -2);
		
		spriteTipOfTheDay.SetPosition(spriteTipOfTheDay.GetCenterX(), 0.856f, -1);
		
		// Without a suspension file, Continue is hidden and startPosY moves up one step. This puts
		// New campaign at -0.15 + 0.14 * 2 = 0.13, the slot Continue would use.
		if (mReg.gameSavesList.ExistsSuspensionFile()) {
			button[ITEM_CONTINUE].SetActive(true);
			text[ITEM_CONTINUE].SetActive(true);
			startPosY = posY;
		} else {
			button[ITEM_CONTINUE].SetActive(false);
			text[ITEM_CONTINUE].SetActive(false);
			startPosY = posY - buttonDistanceY;
		}
		
		// Both purchase items show only when both highscore checks and the full-version check are
		// false. Because they are the last two items, hiding them leaves no gap.
		if (!mReg.game.IsHighscore() && 
			!mReg.game.IsHighscore2() && 
			!mReg.iap.IsFullVersion()) {
			button[ITEM_BUY_FULL_VERSION].SetActive(true);
			text[ITEM_BUY_FULL_VERSION].SetActive(true);
			button[ITEM_RESTORE_PURCHASE].SetActive(true);
			text[ITEM_RESTORE_PURCHASE].SetActive(true);
		} else {
			button[ITEM_BUY_FULL_VERSION].SetActive(false);
			text[ITEM_BUY_FULL_VERSION].SetActive(false);
			button[ITEM_RESTORE_PURCHASE].SetActive(false);
			text[ITEM_RESTORE_PURCHASE].SetActive(false);
		}
		
		// Each button sits at startPosY + 0.14 * (j + 1). Its label is centred inside it: x = 0.07
		// + (button width - text width) / 2, and the same for y with heights.
		for (int i = textList.Count, j = 0; j < i; j++) {
			const float button_x = 0.07f;
			float buttonY = startPosY + buttonDistanceY * (j + 1);
			
			button[j].SetPosition(button_x, buttonY, 0);
			text[j].SetPosition(button_x + (button[j].GetWidthInScreenSpace() - text[j].GetWidthInScreenSpace()) / 2, buttonY + (button[j].GetHeightInScreenSpace() - text[j].GetHeightInScreenSpace()) / 2, -0.5f);
		}
		
		gameObject.SetActive(true);
		// Clears the tap state so a touch from the previous screen is not read as a menu press.
		startTapPosition = default(Vector3);
		callInputHandler = callbackFunction; 
		mouseClickStarted = false;
	}
}
