using UnityEngine;

/// <summary>
/// Abstract class implementing the behaviour of a menu. The aim was to
/// create a structured way to create simple, graphical menus where
/// the user can chose between n entries and we can easily return the
/// choosen entry.
/// 
/// To create an own mneu, inherit from this class, add menu items in
/// AddMenuItem() by calling method AddMenuItem(String text), which
/// will (automatically) set up a choosen number of button with the
/// corresponding text. Call Show(SystemRegistry reg, GUICallbackDelegate
/// callbackFunction) which will display the menu. callbackFunction will be
/// invoked when the user presses on ne of the buttons or the cancel area
/// (number >= 0 = menu item was choosen, -1 = cancel area pressed).
/// 
/// </summary>
public abstract class Menu : MonoBehaviour {
	protected const string IMG_MENU_BUTTON = "btn_menu.png";
	protected ScreenSprite[] button;
	protected FontBasic[] text;
	protected Button btnCancel;
	protected int[] FRAME_SEQUENCE_TOUCHED = new int[] { 1 };
	protected int[] FRAME_SEQUENCE_NOT_TOUCHED = new int[] { 0 };
	protected bool mouseClickStarted;
	protected Vector3 startTapPosition;
	protected FlexList textList = new FlexList();
	protected GUICallbackDelegate callInputHandler;
	protected MouseController mouseController = new MouseController();
	protected SystemRegistry mReg;
	protected bool flagInitialized;

	protected float startPosY;
	protected float buttonDistanceY;
	protected bool flagBtnActive;

	/// <summary>
	/// Adds the menu items to be created by calling AddMenuItem(string text)
	/// once per entry.
	/// </summary>
	protected abstract void AddMenuItems();

	protected void AddMenuItem(string text) {
		textList.Add(text);
	}

	/// <summary>
	/// Shows this menu
	/// </summary>
	/// <param name = "reg">SystemRegistry instance</param>
	/// <param name = "callbackFunction">
	/// Invoked with the index of the chosen entry, or -1 for cancel
	/// </param>
	public virtual void Show(SystemRegistry reg, GUICallbackDelegate callbackFunction) {
		mReg = reg;

		// Buttons are built once, on the first Show. Entries added later have no effect until
		// ResetMenuItems runs.
		if (!flagInitialized) {
			CreateMenuItems();
			flagInitialized = true;
		}

		gameObject.SetActive(true);
		mouseController.Reset();
		// The callback is taken on every Show, so each caller gets its own result even though the
		// buttons are reused.
		callInputHandler = callbackFunction;
	}

	/// <summary>
	/// Helper method to create menu items (e.g. buttons, texts)
	/// according to menu items specified via AddMenuItem() in
	/// inherited mneu class.
	/// </summary>
	protected void CreateMenuItems() {
		AddMenuItems();
		btnCancel = mReg.factory.CreateButton(mReg, false);
		btnCancel.transform.parent = gameObject.transform;
		btnCancel.SetStateBlackAndWhite();
		btnCancel.SetText("Cancel");
		btnCancel.SetPosition(0.8665f, 0.866f, -1);
		btnCancel.name = "Button Cancel";

		int numItems = textList.Count;
		button = new ScreenSprite[numItems];
		text = new FontBasic[numItems];

		for (int i = 0; i < numItems; i++) {
			button[i] = mReg.factory.CreateScreenSprite(mReg, mReg.game.orthoCamera.camera, 1, 2, IMG_MENU_BUTTON);
			text[i] = mReg.factory.CreateScreenFont(mReg, mReg.game.orthoCamera, 1.0f);
			button[i].name = "Button " + i;
			text[i].name = "Text " + i;

			text[i].Init(mReg, mReg.game.orthoCamera);
			text[i].SetText((string)textList[i]);

			button[i].transform.parent = gameObject.transform;
			text[i].transform.parent = gameObject.transform;

			float posX = 0.07f;
			// Buttons stack from startPosY in steps of buttonDistanceY. For example, a start of
			// 0.2 and a step of 0.15 place entry 2 at 0.5.
			float posY = startPosY + buttonDistanceY * i;

			button[i].SetPosition(posX, posY, 0.0f);
			// The label is centred within its button.
			text[i].SetPosition(
				posX + (button[i].GetWidthInScreenSpace()-text[i].GetWidthInScreenSpace())/2,
				posY + (button[i].GetHeightInScreenSpace()-text[i].GetHeightInScreenSpace())/2,
				-0.5f
			);
		}
	}

	/// <summary>
	/// This destroys the built items and clears the list so the next Show rebuilds them. It must
	/// only be called after CreateMenuItems has run, because it indexes the button and text arrays.
	/// </summary>
	public void ResetMenuItems() {
		flagInitialized = false;
		int numItems = textList.Count;
		for (int i = 0; i < numItems; i++) {
			button[i].Destroy();
			text[i].Destroy();
		}
		textList.Clear();
		if (btnCancel != null) {
			btnCancel.Destroy();
		}
	}
	
	/// <summary>
	/// Overrides normal update cycle
	/// </summary>
	void Update() {
		MyUpdate();
	}
	
	protected virtual void MyUpdate() {
		// flagBtnActive is set even when no button is hit. This stops the press from being tested
		// again on every frame while the finger stays down.
		if (mouseController.IsMouseClickActive() && !flagBtnActive) {
			flagBtnActive = true;
			for (int i = 0; i < button.Length; ++i) {
				if (button[i].gameObject.activeInHierarchy) {
					if (button[i].HitTest(Input.mousePosition)) {
						button[i].SetFrameSequence(FRAME_SEQUENCE_TOUCHED);
						return;
					}
				}
			}
		}
		if (flagBtnActive && !mouseController.IsMouseClickActive()) {
			flagBtnActive = false;
			for (int i = 0; i < button.Length; ++i) {
				button[i].SetFrameSequence(FRAME_SEQUENCE_NOT_TOUCHED);
			}
		}
		// A release that hits neither a button nor the cancel area is ignored and the menu stays
		// open. Hidden buttons cannot be chosen.
		if (mouseController.IsButtonReleased()) {
			// determine wether a button of the menu was
			// touched or if the "cancel-area" got touched
			for (int i = 0; i < button.Length; ++i) {
				if (button[i].gameObject.activeInHierarchy && button[i].HitTest(Input.mousePosition)) {
					ReturnResult(i);
					return;
				}
			}
			if (btnCancel.HitTest(Input.mousePosition)) {
				ReturnResult(-1);
			}
		}
	}

	protected void ReturnResult(int result) {
		gameObject.SetActive(false);
		// The menu is hidden before the callback runs, so the callback may call Show again.
		callInputHandler(result);
	}

	/// <summary>
	/// Returns whether this panel is active or not
	/// </summary>
	/// <returns>Returns whether this panel is active or not</returns>
	public bool IsActive() {
		return gameObject.activeInHierarchy;
	}

}
