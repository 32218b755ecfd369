using UnityEngine;

/// <summary>
/// Shared bag of game services and session state that is handed around instead of using globals; it
/// only holds references.
/// </summary>
public class SystemRegistry
{
    public float screenWidthGame;
    public float screenHeightGame;
	/// <summary>
	/// Scale factors start at 1 so the sizes stay unchanged until something assigns them.
	/// </summary>
	public float scaleX = 1.0f;
	public float scaleY = 1.0f;
    public bool isHighscore;
    /// <summary>
    /// Static, so the value is shared by every registry instance.
    /// </summary>
    public static int DRAG_THRESHOLD_PIXEL = 0;
    public static int DRAG_THRESHOLD_PIXEL_SCROLL_LIST;

    // z depths of screen elements, as the panels write them: header background, buttons and
    // labels, and the message text (its background one behind)
    public const float Z_BACKGROUND_HEADER = -0.1f;
    public const float Z_GUI_MAIN = -1f;
    public const float Z_MESSAGE = -2f;

    public GameConfiguration cfg;
    public GameService game;
    public PrefabFactory factory;

    public GameObject battlefield;
    public TileGrid tileGrid;
    public TileGridCamera camera;
    public Camera cameraObjects;
    public Camera cameraZoomImage;
    public Camera cameraMessage;
    public Camera cameraScroll;
    public Cursor cursor;
    public ManagerSound mgrSound;
    public ManagerPersistency pm;
    public ManagerItems items;

    public CameraFade fader;

    public CharPool allyPool;
    public CharPool enemyPool;
    public Campaigns cmps;
    public ManagerScenario sm;
    public CharList charList;
    public ObjList objList;
    public BuffList buffList;
    public CommandQueue cmdQueue;
    public EffectList effects;
    public EngineCharacter ce;
    public EngineAI ee;
    public ManagerActionTiles mat;
    public ManagerAction action;
    public CoordList rangeTilesMov;
    public CoordList rangeTilesSPMAttack;
    public CoordList affectedAreaTiles;
    public GameSavesList gameSavesList;
    public IMyCloud myCloud;
    public IIAP iap;

    public int rating;
    public int noOfDefeats;
    public int noOfRetreats;
    public int minDifficultyUsed;
    public int lastUsedSeed;
    /// <summary>
    /// Elapsed play time for the campaign and for the current scenario, in seconds.
    /// </summary>
    public long gameTimeSecondsCampaign;
    public long gameTimeSecondsScenario;
    public System.DateTime timestampAtReload;
    public System.DateTime timestampAtScenarioStart;
	public long sum;
}
