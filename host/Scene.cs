// The scenes, which the engine would load from its scene files: scene 0 holds MainSceneLoader,
// scene 1 the GameController with its panels, cameras and dialogs, the PrefabFactory with its
// prefabs, the ManagerSound and the Battlefield. Art is blank placeholders in Resources/textures.
using System;
using UnityEngine;

public static class Scene
{
	const int LAYER_ORTHO = 8, LAYER_MESSAGE = 9, LAYER_SCROLL = 10, LAYER_OBJECTS = 11, LAYER_ZOOM = 12;
	const int FONT_COLORS = 11;
	const float WORLD_FONT_SCALE = 0.01f;
	static readonly Rect BATTLEFIELD_VIEW = new Rect(0, 0.1f, 0.865f, 0.9f);

	public static void Load(int index)
	{
		if (index == 0)
			new GameObject("MainSceneLoader").AddComponent<MainSceneLoader>();
		else
			BuildGame();
	}

	static GameObject Obj(string name, GameObject parent, bool active)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	static Material Mat(string texture)
	{
		Material m = (Material)Resources.Load("textures/" + texture, typeof(Material));
		if (m == null)
			throw new Exception("missing placeholder art: textures/" + texture + ".png");
		return m;
	}

	static T Visual<T>(GameObject go, string texture) where T : Component, new()
	{
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().sharedMaterial = texture == null ? null : Mat(texture);
		return go.AddComponent<T>();
	}

	static ScreenSprite Sprite(string name, GameObject parent, string texture)
	{
		return Visual<ScreenSprite>(Obj(name, parent, true), texture);
	}

	static T Font<T>(string name, GameObject parent) where T : ScreenFontBaseClass, new()
	{
		string texture = typeof(T) == typeof(FontBasic) ? "font_basic" : "font_hp";
		T font = Visual<T>(Obj(name, parent, true), texture);
		font.colorMaterial = new Material[FONT_COLORS];
		for (int i = 0; i < FONT_COLORS; i++)
			font.colorMaterial[i] = Mat(texture);
		return font;
	}

	static Camera Cam(string name, bool ortho, int layer, Rect rect)
	{
		GameObject go = Obj(name, null, true);
		go.layer = layer;
		go.transform.position = new Vector3(0, 0, -10);
		Camera c = go.AddComponent<Camera>();
		c.isOrthoGraphic = ortho;
		c.orthographicSize = Screen.height / 2;
		c.rect = rect;
		return c;
	}

	/// <summary>A prefab: an object outside the scene, never updated, that Instantiate copies.</summary>
	static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		GameObject.all.Remove(go);
		return go;
	}

	static GameObject GridPrefab<T>(string name, string texture, int cols, int rows) where T : Component, new()
	{
		GameObject go = Prefab(name);
		T sprite = Visual<T>(go, texture);
		GridSprite gs = sprite as GridSprite;
		if (gs != null) {
			gs.frameColsCount = cols;
			gs.frameRowsCount = rows;
		}
		RotationSprite rs = sprite as RotationSprite;
		if (rs != null) {
			rs.frameColsCount = cols;
			rs.frameRowsCount = rows;
		}
		return go;
	}

	static GameObject FontPrefab<T>(string name) where T : ScreenFontBaseClass, new()
	{
		GameObject go = Font<T>(name, null).gameObject;
		GameObject.all.Remove(go);
		return go;
	}

	/// <summary>A font shown on the battlefield: sized in world units, a tile being one.</summary>
	static GameObject WorldFontPrefab<T>(string name) where T : ScreenFontBaseClass, new()
	{
		GameObject go = FontPrefab<T>(name);
		T font = go.GetComponent<T>();
		font.orthoViewFont = false;
		font.scale = WORLD_FONT_SCALE;
		return go;
	}

	static GameObject TilePrefab(string name, string texture)
	{
		GameObject go = Prefab(name);
		TileGrid grid = go.AddComponent<TileGrid>();
		grid.tilesetMaterial = Mat(texture);
		grid.tilesetColsCount = 8;
		grid.tilesetRowsCount = grid.tilesetMaterial.mainTexture.height / (grid.tilesetMaterial.mainTexture.width / 8);
		grid.tileSize = 1f;
		return go;
	}

	static void BuildGame()
	{
		// the GameController comes first, so that its Start runs before the camera's
		GameObject root = Obj("GameController", null, true);
		// cameras: the main camera looks at the battlefield, the orthographic ones draw the GUI
		// the battlefield leaves the HUD's right column and bottom bar free, as the code's input
		// bounds (0.865 of the width, 0.1 of the height) and PanelTalk.EndDialog show
		Camera main = Cam("Main Camera", false, 0, BATTLEFIELD_VIEW);
		main.gameObject.tag = "MainCamera";
		main.transform.position = new Vector3(0, 0, -8);
		// a held zoom button goes from one zoom limit to the other in about a second of fixed steps
		TileGridCamera gridCamera = main.gameObject.AddComponent<TileGridCamera>();
		gridCamera.zoomSpeedMin = 0.05f;
		gridCamera.zoomSpeedMax = 0.2f;
		gridCamera.zoomSpeedAcceleration = 0.01f;
		Camera objects = Cam("Objects Camera", false, LAYER_OBJECTS, BATTLEFIELD_VIEW);
		objects.transform.parent = main.transform;
		objects.transform.position = main.transform.position;
		Camera ortho = Cam("Ortho Camera", true, LAYER_ORTHO, new Rect(0, 0, 1, 1));
		Camera message = Cam("Message Camera", true, LAYER_MESSAGE, new Rect(0, 0, 1, 1));
		Camera zoom = Cam("Zoom Image Camera", true, LAYER_ZOOM, new Rect(0, 0, 1, 1));
		Camera scroll = Cam("Scroll List Camera", true, LAYER_SCROLL, new Rect(0, 0.22f, 1, 0.66f));
		ScrollListCamera scrollList = scroll.gameObject.AddComponent<ScrollListCamera>();
		// the bar and the slider stand in the ortho camera's space, where the list camera's
		// movement does not carry them; ScrollListCamera switches them on and off
		scrollList.scrollBar = Visual<ScreenSprite>(Obj("Scroll Bar", null, false), "scroll_bar");
		scrollList.scrollSlider = Visual<ScreenSprite>(Obj("Scroll Slider", null, false), "scroll_slider");
		scrollList.selectionCursor = Sprite("Selection Cursor", scroll.gameObject, "selection_cursor");
		scroll.gameObject.SetActive(false);

		BuildFactory();
		BuildSound();
		Obj("Battlefield", null, true);

		root.AddComponent<AndroidBackButton>();
		GameController gc = root.AddComponent<GameController>();
		gc._gameWidth = 1024;
		gc._gameHeight = 768;
		gc.orthoCamera = ortho;
		gc.messageCamera = message;
		gc.objectsCamera = objects;
		gc.zoomImageCamera = zoom;
		gc.scrollListCamera = scrollList;
		gc.boxitClient = Obj("Boxit", null, true).AddComponent<Boxit.BoxitClient>();
		gc.fader = Obj("Fader", null, true).AddComponent<CameraFade>();
		gc.gameLogo = Sprite("Game Logo", null, "l0");
		gc.textUsedSPM = Font<FontHP>("Text Used SPM", null);
		gc.gameVersion = Font<FontBasic>("Game Version", null);
		gc.starTwinkle = new ScreenSprite[3];
		for (int i = 0; i < gc.starTwinkle.Length; i++)
			gc.starTwinkle[i] = Sprite("Star Twinkle " + i, gc.gameLogo.gameObject, "star_twinkle");
		gc.messageDisplayer = Obj("Message Displayer", null, false).AddComponent<MessageDisplayer>();

		gc.panelHud = Panel<PanelHud>("Panel Hud");
		gc.panelHud.tabChar = Obj("Tab Char", gc.panelHud.gameObject, true);
		gc.panelHud.tabNonChar = Obj("Tab Non Char", gc.panelHud.gameObject, true);
		gc.panelHud.tabReplacable = Obj("Tab Replacable", gc.panelHud.gameObject, true);
		gc.panelHud.fontGridPosition = Font<FontBasic>("Grid Position", gc.panelHud.gameObject);
		gc.panelHud.spriteFlags = Sprite("Flags", gc.panelHud.gameObject, "flagstoprow");
		gc.panelHud.fontAllies = Font<FontBasic>("Allies", gc.panelHud.gameObject);
		gc.panelHud.fontEnemies = Font<FontBasic>("Enemies", gc.panelHud.gameObject);
		gc.panelHud.fontEnemiesSpawn = Font<FontBasic>("Enemies Spawn", gc.panelHud.gameObject);
		gc.panelHud.fontTurn = Font<FontBasic>("Turn", gc.panelHud.gameObject);
		gc.panelTalk = Panel<PanelTalk>("Panel Talk");
		gc.panelTalk.fontSpeakerText = Font<FontBasic>("Speaker Text", gc.panelTalk.gameObject);
		gc.panelTalk.fontSpeakerName = Font<FontBasic>("Speaker Name", gc.panelTalk.gameObject);
		gc.panelAllyCamp = Panel<PanelAllyCamp>("Panel Ally Camp");
		gc.mainMenu = Panel<PanelMainMenu>("Main Menu");
		gc.actionPanel = Panel<PanelAction>("Panel Action");
		gc.panelScenarioSelection = Panel<PanelScenarioSelection>("Panel Scenario Selection");
		gc.panelCharPool = Panel<PanelCharPool>("Panel Char Pool");
		gc.panelItemManager = Panel<PanelItemManager>("Panel Item Manager");
		gc.panelMissionDescription = Panel<PanelMissionDescription>("Panel Mission Description");
		gc.panelMissionResult = Panel<PanelMissionResult>("Panel Mission Result");
		gc.panelMissionStatistics = Panel<PanelMissionStatistics>("Panel Mission Statistics");
		gc.panelCampaign = Panel<PanelCampaign>("Panel Campaign");
		gc.panelOptions = Panel<PanelOptions>("Panel Options");
		gc.panelCharacterStats = Panel<PanelCharacterStats>("Panel Character Stats");
		gc.panelCharacterInv = Panel<PanelCharacterInv>("Panel Character Inv");
		gc.panelCharacterStatistics = Panel<PanelCharacterStatistics>("Panel Character Statistics");
		gc.panelCharacterStatistics.statsFolder = Obj("Stats Folder", gc.panelCharacterStatistics.gameObject, true);
		gc.panelItemEquipping = Panel<PanelItemEquipping>("Panel Item Equipping");
		gc.panelItemAssignment = Panel<PanelItemAssignment>("Panel Item Assignment");
		gc.panelMercenaryMarket = Panel<PanelMercenaryMarket>("Panel Mercenary Market");
		gc.panelOptimizeArmy = Panel<PanelOptimizeArmy>("Panel Optimize Army");
		gc.panelLoadSave = Panel<PanelLoadSave>("Panel Load Save");
		gc.dlgMessage = Panel<DlgMessage>("Dlg Message");
		gc.dlgMessage.bgTitleBar = Sprite("Title Bar", gc.dlgMessage.gameObject, "dlg_title_bar");
		gc.dlgMessage.bgBottomBar = Sprite("Bottom Bar", gc.dlgMessage.gameObject, "dlg_bottom_bar");
		gc.dlgMessage.font = Font<FontBasic>("Text", gc.dlgMessage.gameObject);
		gc.dlgMessage.fontHeader = Font<FontBasic>("Header", gc.dlgMessage.gameObject);
		gc.dlgYesNo = Panel<DlgYesNo>("Dlg Yes No");
		gc.dlgYesNo.bgTitleBar = Sprite("Title Bar", gc.dlgYesNo.gameObject, "dlg_title_bar");
		gc.dlgYesNo.bgBottomBar = Sprite("Bottom Bar", gc.dlgYesNo.gameObject, "dlg_bottom_bar");
		gc.dlgYesNo.font = Font<FontBasic>("Text", gc.dlgYesNo.gameObject);
		gc.dlgYesNo.fontHeader = Font<FontBasic>("Header", gc.dlgYesNo.gameObject);
	}

	static T Panel<T>(string name) where T : Component, new()
	{
		return Obj(name, null, false).AddComponent<T>();
	}

	static void BuildFactory()
	{
		PrefabFactory f = Obj("PrefabFactory", null, true).AddComponent<PrefabFactory>();
		f.gameCharacterMaterial = Mat("ch_warrior");
		f.gameCharacter = GridPrefab<GridSpriteChar>("Character", "ch_warrior", 4, 4);
		f.gameCharacter.GetComponent<GridSpriteChar>().frameColsCount = 4;
		f.gameCharacter.GetComponent<GridSpriteChar>().frameRowsCount = 4;
		f.flags = GridPrefab<GridSprite>("Flags", "flags", 10, 4);
		f.conditions = GridPrefab<GridSprite>("Conditions", "conditions", 8, 4);
		f.survivorMarker = GridPrefab<GridSprite>("Survivor Marker", "survivor_marker", 2, 1);
		f.hiddenSprite = GridPrefab<GridSprite>("Hidden", "hidden", 8, 4);
		f.flagsForOutposts = GridPrefab<GridSprite>("Outpost Flags", "flags", 10, 4);
		f.cursor = GridPrefab<Cursor>("Cursor", "cursors", 4, 6);
		WorldFontPrefab<FontHP>("CursorText").transform.parent = f.cursor.transform;
		f.screenSprite = Prefab("Screen Sprite");
		Visual<ScreenSprite>(f.screenSprite, null);
		f.tileGrass = TilePrefab("Tiles Grass", "tileset_grass");
		f.tileTown = TilePrefab("Tiles Town", "tileset_town");
		f.tileDungeon = TilePrefab("Tiles Dungeon", "tileset_dungeon");
		f.tileInterior = TilePrefab("Tiles Interior", "tileset_interior");
		f.tileNull = TilePrefab("Tiles Null", "tileset_null");
		f.objects = GridPrefab<GridSprite>("Objects", "objects", 8, 4);
		f.objMarkers = GridPrefab<GridSprite>("Object Markers", "object_markers", 8, 4);
		f.objHouses = GridPrefab<GridSprite>("Houses", "houses", 8, 4);
		f.objLoadGame = GridPrefab<GridSprite>("Load Game", "icon_load", 1, 1);
		f.objSaveGame = GridPrefab<GridSprite>("Save Game", "icon_save", 1, 1);
		f.objOptions = GridPrefab<GridSprite>("Options", "img_options", 2, 1);
		f.btnWithoutLabel = Prefab("Button");
		Visual<Button>(f.btnWithoutLabel, "btn_without_label");
		f.hpBar = GridPrefab<GridSprite>("HP Bar", "hp_bar", 1, 8);
		f.fontHP = WorldFontPrefab<FontHP>("Font HP");
		f.fontHPLoss = WorldFontPrefab<FontHP>("Font HP Loss");
		f.screenFontBasic = FontPrefab<FontBasic>("Screen Font");
		f.mapMarker = Prefab("Map Marker");
		Visual<ScreenSprite>(f.mapMarker, "map_marker");
		f.atAffectedAttackOrSpmRange = GridPrefab<GridSprite>("Affected Range", "ra_range", 10, 1);
		f.atAtkSpmRange = GridPrefab<GridSprite>("Attack Range", "ra_range", 10, 1);
		f.atWalkRange = GridPrefab<GridSprite>("Walk Range", "ra_range", 10, 1);
		f.atSelectedTile = GridPrefab<GridSprite>("Selected Tile", "ra_range", 10, 1);
		f.transparentTile = GridPrefab<GridSprite>("Transparent Tile", "transparent_tile", 1, 1);
		f.effectFrameSequence = GridPrefab<EffectFrameSequence>("Effect Frame Sequence", null, 1, 1);
		f.effectScrollingImage = GridPrefab<EffectScrollingImage>("Effect Scrolling Image", null, 1, 1);
		f.effectScrollingText = WorldFontPrefab<EffectScrollingText>("Effect Scrolling Text");
		// RotationSprite.Init puts the missile's texture into the prefab's own material
		f.effectMissile = GridPrefab<EffectMissile>("Effect Missile", "ef_staff_missile", 1, 1);
		f.effectHPLoss = WorldFontPrefab<EffectHPLoss>("Effect HP Loss");
		f.effectSpriteZoom = Prefab("Effect Sprite Zoom");
		Visual<EffectSpriteZoom>(f.effectSpriteZoom, null);
	}

	static void BuildSound()
	{
		ManagerSound sound = Obj("ManagerSound", null, true).AddComponent<ManagerSound>();
		sound.audioMusicDialog = sound.gameObject.AddComponent<AudioSource>();
		sound.audioMusicBattle = sound.gameObject.AddComponent<AudioSource>();
		sound.audioSound = sound.gameObject.AddComponent<AudioSource>();
		foreach (System.Reflection.FieldInfo field in typeof(ManagerSound).GetFields())
			if (field.FieldType == typeof(AudioClip)) {
				AudioClip clip = new AudioClip();
				clip.name = field.Name;
				field.SetValue(sound, clip);
			}
	}
}
