using UnityEngine;

/// <summary>
/// Modal message box. While it is shown, all other game input is
/// blocked; a tap closes it, restores the previous input states and
/// invokes the optional callback with 0.
/// </summary>
public class DlgMessage : MonoBehaviour {
	private const float TEXT_DISTANCE_TO_BORDER = 0.052f;
	private const float HEADER_BAR_HEIGHT = 0.085f;
	private GUICallbackDelegate callInputHandler;
	private SystemRegistry mReg;
	public ScreenSprite bgTitleBar;
	public ScreenSprite bgBottomBar;
	public FontBasic font;
	public FontBasic fontHeader;
	private bool isBattelfieldBackup;
	private bool isScrollListBackup;
	private bool isCharPanelBackup;
	private bool isHudBackup;
	protected MouseController mouseController = new MouseController();

	static bool currentlyCalled = false;

	/// <summary>
	/// Shows this message box
	/// </summary>
	/// <param name = "reg">SystemRegistry instance</param>
	/// <param name = "header">Header text</param>
	/// <param name = "message">Message text</param>
	/// <param name = "color">Color of the message text</param>
	public void Show(SystemRegistry reg, string header, string message, int color) {
		Show(reg, header, message, color, null);
	}
	public void Show(SystemRegistry reg, string header, string message) {
		Show(reg, header, message, GameConfiguration.COLOR_BLACK, null);
	}
	public void Show(SystemRegistry reg, string header, string message, int color, GUICallbackDelegate callbackFunction) {
		mReg = reg;

		// Only one box can be open at a time, because the static flag is shared by every instance.
		// A second call while a box is shown is dropped and its callback never runs. mReg is still
		// overwritten first.
		if (currentlyCalled) {
			// do no enforce another message box to appear
			return;
		}
		callInputHandler = callbackFunction;
		currentlyCalled = true;
		// The four input states are saved before they are cleared so that Update can restore them
		// on close. Ally camp input and the main update block are not saved; closing always resets
		// them to true and false.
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
		// The tap that opened the box must not count as the release that closes it.
		mouseController.Reset();

		InitElements(header, message, color);

		gameObject.SetActive(true);
	}

	private void InitElements(string header, string message, int color) {
		// The header argument is replaced with an empty string here, so the header font always
		// shows empty text.
		header = string.Empty;
		font.Init(mReg, mReg.game.orthoCamera);
		font.SetColorMaterial(color);
		font.SetText(message, 0.4f, -0.004f);
		font.SetPosition(font.GetCenterX(), font.GetCenterY() - mReg.camera.camera.rect.y/2.0f, ZInfo.MESSAGE_BOX);

		bgTitleBar.Init(mReg, mReg.game.orthoCamera);
		bgTitleBar.SetPosition(bgTitleBar.GetCenterX(), font.GetY() - TEXT_DISTANCE_TO_BORDER - HEADER_BAR_HEIGHT, ZInfo.MESSAGE_BOX - 0.5f);
		// The title bar is stretched to cover the text, a border above and below it, and the
		// header bar. For example, text 0.2 high on a bar 0.5 high gives (0.2 + 0.104 + 0.085) /
		// 0.5 = 0.778.
		float fillRate = (font.GetHeightInScreenSpace() + 2 * TEXT_DISTANCE_TO_BORDER + HEADER_BAR_HEIGHT) / bgTitleBar.GetHeightInScreenSpace();
		bgTitleBar.SetFillRateVertically(fillRate);

		bgBottomBar.Init(mReg, mReg.game.orthoCamera);
		// The bottom bar sits where the stretched title bar ends, so this must run after the fill
		// rate is set.
		bgBottomBar.SetPosition(bgBottomBar.GetCenterX(), bgTitleBar.GetY() + bgTitleBar.GetHeightInScreenSpace() * fillRate, ZInfo.MESSAGE_BOX - 0.5f);

		fontHeader.Init(mReg, mReg.game.orthoCamera);
		fontHeader.SetColorMaterial(GameConfiguration.COLOR_BLACK);
		fontHeader.SetText(header);
		fontHeader.SetPosition(fontHeader.GetCenterX(), bgTitleBar.GetY() + 0.014f, ZInfo.MESSAGE_BOX);
	}

	/// <summary>
	/// Overrides normal update cycle
	/// </summary>
	void Update() {
		// The callback runs only after the box is hidden and the flags are restored. This lets it
		// open a new message box, since currentlyCalled is already false.
		if (mouseController.IsButtonReleased()) {
			// close the menu
			gameObject.SetActive(false);
			mReg.game.isBattlefieldInputActive = isBattelfieldBackup;
			mReg.game.isScrollListInputActive = isScrollListBackup;
			mReg.game.isCharPanelInputActive = isCharPanelBackup;
			mReg.game.isHudInputActive = isHudBackup;
			mReg.game.isAllyCampInputActive = true;
			mReg.game.flagMainUpdateBlocked = false;
			currentlyCalled = false;
			if (callInputHandler != null) {
				callInputHandler(0);
			}
		}
	}
}
