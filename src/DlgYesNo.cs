using UnityEngine;

/// <summary>
/// Modal yes/no box. While it is shown, all other game input is blocked; a tap on Yes or No
/// closes it, restores the previous input states and invokes the callback with RESPONSE_YES or
/// RESPONSE_NO.
/// </summary>
public class DlgYesNo : MonoBehaviour {
	public const int RESPONSE_YES = 1;
	// Some callbacks act on any answer but -1, so No must be -1.
	private const int RESPONSE_NO = -1;
	private const float TEXT_DISTANCE_TO_BORDER = 0.052f;
	private const float HEADER_BAR_HEIGHT = 0.085f;
	private GUICallbackDelegate callInputHandler;
	private SystemRegistry mReg;
	public ScreenSprite bgTitleBar;
	public ScreenSprite bgBottomBar;
	public FontBasic font;
	public FontBasic fontHeader;
	private Button btnYes;
	private Button btnNo;
	private bool isBattelfieldBackup;
	private bool isScrollListBackup;
	private bool isCharPanelBackup;
	private bool isHudBackup;
	protected MouseController mouseController = new MouseController();

	/// <summary>
	/// Shows this yes/no box
	/// </summary>
	/// <param name = "reg">SystemRegistry instance</param>
	/// <param name = "header">Header text</param>
	/// <param name = "text">Question text</param>
	/// <param name = "callbackFunction">Called with RESPONSE_YES or RESPONSE_NO</param>
	public void Show(SystemRegistry reg, string header, string text, GUICallbackDelegate callbackFunction) {
		mReg = reg;
		callInputHandler = callbackFunction;
		isBattelfieldBackup = mReg.game.isBattlefieldInputActive;
		isScrollListBackup = mReg.game.isScrollListInputActive;
		isCharPanelBackup  = mReg.game.isCharPanelInputActive;
		isHudBackup        = mReg.game.isHudInputActive;
		mReg.game.isBattlefieldInputActive = false;
		mReg.game.isScrollListInputActive = false;
		mReg.game.isCharPanelInputActive = false;
		mReg.game.isHudInputActive = false;
		mReg.game.isAllyCampInputActive = false;
		mReg.game.flagMainUpdateBlocked = true;
		// The tap that opened the box must not count as an answer.
		mouseController.Reset();

		InitElements(header, text);

		gameObject.SetActive(true);
	}

	private void InitElements(string header, string text) {
		if (btnYes == null) {
			btnYes = mReg.factory.CreateButton(mReg, false);
			btnYes.transform.parent = gameObject.transform;
			btnYes.SetStateBlackAndWhite();
			btnYes.SetText("Yes");
			btnYes.name = "Button Yes";

			btnNo = mReg.factory.CreateButton(mReg, false);
			btnNo.transform.parent = gameObject.transform;
			btnNo.SetStateBlackAndWhite();
			btnNo.SetText("No");
			btnNo.name = "Button No";
		}
		// The button row sits under the text; text and row together are centred vertically.
		float buttonRowHeight = btnYes.GetHeightInScreenSpace() + TEXT_DISTANCE_TO_BORDER;

		font.Init(mReg, mReg.game.orthoCamera);
		font.SetColorMaterial(GameConfiguration.COLOR_BLACK);
		font.SetText(text, 0.4f, -0.004f);
		font.SetPosition(font.GetCenterX(), font.GetCenterY() - buttonRowHeight/2.0f - mReg.camera.camera.rect.y/2.0f, ZInfo.MESSAGE_BOX);

		bgTitleBar.Init(mReg, mReg.game.orthoCamera);
		bgTitleBar.SetPosition(bgTitleBar.GetCenterX(), font.GetY() - TEXT_DISTANCE_TO_BORDER - HEADER_BAR_HEIGHT, ZInfo.MESSAGE_BOX - 0.5f);
		// The title bar is stretched to cover the header bar, the text, the button row and a
		// border above and below.
		float fillRate = (font.GetHeightInScreenSpace() + buttonRowHeight + 2 * TEXT_DISTANCE_TO_BORDER + HEADER_BAR_HEIGHT) / bgTitleBar.GetHeightInScreenSpace();
		bgTitleBar.SetFillRateVertically(fillRate);

		bgBottomBar.Init(mReg, mReg.game.orthoCamera);
		bgBottomBar.SetPosition(bgBottomBar.GetCenterX(), bgTitleBar.GetY() + bgTitleBar.GetHeightInScreenSpace() * fillRate, ZInfo.MESSAGE_BOX - 0.5f);

		fontHeader.Init(mReg, mReg.game.orthoCamera);
		fontHeader.SetColorMaterial(GameConfiguration.COLOR_BLACK);
		fontHeader.SetText(header);
		fontHeader.SetPosition(fontHeader.GetCenterX(), bgTitleBar.GetY() + 0.014f, ZInfo.MESSAGE_BOX);

		float buttonY = font.GetY() + font.GetHeightInScreenSpace() + TEXT_DISTANCE_TO_BORDER;
		btnYes.SetPosition(btnYes.GetCenterX() - btnYes.GetWidthInScreenSpace() * 0.6f, buttonY, ZInfo.MESSAGE_BOX);
		btnNo.SetPosition(btnNo.GetCenterX() + btnNo.GetWidthInScreenSpace() * 0.6f, buttonY, ZInfo.MESSAGE_BOX);
	}

	/// <summary>
	/// Overrides normal update cycle
	/// </summary>
	void Update() {
		if (mouseController.IsButtonReleased()) {
			int response;
			if (btnYes.HitTest(Input.mousePosition)) {
				response = RESPONSE_YES;
			} else if (btnNo.HitTest(Input.mousePosition)) {
				response = RESPONSE_NO;
			} else {
				return;
			}
			// The callback runs only after the box is hidden and the flags are restored, so it can
			// open a new box.
			gameObject.SetActive(false);
			mReg.game.isBattlefieldInputActive = isBattelfieldBackup;
			mReg.game.isScrollListInputActive = isScrollListBackup;
			mReg.game.isCharPanelInputActive = isCharPanelBackup;
			mReg.game.isHudInputActive = isHudBackup;
			mReg.game.isAllyCampInputActive = true;
			mReg.game.flagMainUpdateBlocked = false;
			if (callInputHandler != null) {
				callInputHandler(response);
			}
		}
	}
}
