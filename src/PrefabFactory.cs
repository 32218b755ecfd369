/*
 * Builds scene objects by instantiating the prefab references assigned to this component,
 * initializing the new component with the shared SystemRegistry (tile grid, battlefield, cameras)
 * and returning it. Textures and materials are loaded once per name and kept in dictionaries, and
 * GetMaterial gets its texture through GetTexture. Range and selection overlays reuse one
 * GridSprite per kind, re-initialized with a fresh or cached mesh on each call, so a new call
 * replaces what the previous call of that kind showed. Grid-based methods read reg.tileGrid and
 * often reg.battlefield, so those must be set before they are called.
 */
using System;
using System.Collections.Generic;
using Boxit;
using UnityEngine;

/// <summary>
/// Factory component: every Create method clones one of the public prefabs and returns its script,
/// and most of them call that script's Init before returning.
/// </summary>
public class PrefabFactory : MonoBehaviour {
    // tiles drawn by grid sprites can be no larger than 6x6
    // if a gridsprite is to cover more tiles than 6x6, the gridsprite
    // must be divided into multiple, smaller gridsprites
    private const int TILES_PER_GAME_OBJECT = 6;

    /// <summary>
    /// Prefab references assigned in the inspector; each one is cloned by the matching Create
    /// method, and a null reference makes that method fail when it instantiates.
    /// </summary>
    public GameObject gameCharacter;
    /// <summary>
    /// Template material that GetMaterial copies once per texture name; it is never modified
    /// itself.
    /// </summary>
    public Material gameCharacterMaterial;
    public GameObject flags;
    public GameObject conditions;
    public GameObject survivorMarker;
    public GameObject hiddenSprite;
    public GameObject flagsForOutposts;
    public GameObject cursor;
    public GameObject screenSprite;
    public GameObject tileGrass;
    public GameObject tileTown;
    public GameObject tileDungeon;
    public GameObject tileInterior;
    public GameObject tileNull;
    public GameObject objects;
    public GameObject objMarkers;
    public GameObject objLoadGame;
    public GameObject objSaveGame;
    public GameObject objOptions;
    public GameObject objHouses;
    public GameObject btnWithoutLabel;
    public GameObject hpBar;
    public GameObject fontHP;
    public GameObject fontHPLoss;
    public GameObject screenFontBasic;
    public GameObject mapMarker;
    public GameObject atAffectedAttackOrSpmRange;
    public GameObject atAtkSpmRange;
    public GameObject atWalkRange;
    public GameObject atSelectedTile;
    public GameObject transparentTile;
    public GameObject effectFrameSequence;
    public GameObject effectScrollingImage;
    public GameObject effectScrollingText;
    public GameObject effectMissile;
    public GameObject effectHPLoss;
    public GameObject effectSpriteZoom;

    /// <summary>
    /// The two caches use different keys: textures are keyed by the name with ".png" removed, while
    /// materials are keyed by the name exactly as passed. For example, "hero.png" and "hero" give
    /// two separate materials that share one cached texture.
    /// </summary>
    private Dictionary<string, Material> cacheCharacterMaterials = new Dictionary<string, Material>();
    private Dictionary<string, Texture> cacheTexture = new Dictionary<string, Texture>();

    /// <summary>
    /// Frame indices handed to GridSprite.SetFrameSequence for the highlight overlays; the two
    /// affected-area sequences have two entries each, the rest have one.
    /// </summary>
    private static int[]
        FRAME_SEQ_WALK_RANGE = { 3 },
        FRAME_SEQ_WALK_RANGE_GREY = { 9 },
        FRAME_SEQ_WALK_RANGE_START = { 8 },
        FRAME_SEQ_ATK_RANGE = { 0 },
        FRAME_SEQ_ATK_RANGE_GREY = { 4 },
        FRAME_SEQ_SPM_RANGE = { 5 },
        FRAME_SEQ_AFFECTED_ATK = { 1, 2 },
        FRAME_SEQ_AFFECTED_SPM = { 6, 7 };

    // Cached to remember (a) the highly cachable meshes, (b) the highly cachable game objects
    private GridSprite cachedSpmAtkRange, cachedAffectedSpmAtkRange, cachedWalkRange, cachedStartPosition, cachedSelectedTile;
    /// <summary>
    /// Shared landscape object for every unknown landscape type; it is created on first need and
    /// then re-initialized on later calls instead of being cloned again.
    /// </summary>
    private GameObject nullLandscape;

    /// <summary>
    /// Pattern meshes keyed by pattern type (attack range) and by area type (affected area). The
    /// key is the type alone, so the tile grid used the first time a type is built is the one that
    /// mesh was made with.
    /// </summary>
    private Dictionary<int, Mesh> cacheMeshes = new Dictionary<int, Mesh>();
    private Dictionary<int, Mesh> cacheMeshesAffected = new Dictionary<int, Mesh>();

    /// <summary>
    /// Returns the texture for a file name from Resources/textures, loading it on first request. A
    /// name such as "hero.png" becomes "hero" and is loaded as "textures/hero"; note that Replace
    /// removes ".png" wherever it appears in the name.
    /// </summary>
    public Texture GetTexture(string textureFileName)
    {
        // Resource path needs no ending.
        string tryFile = textureFileName.Replace(".png", string.Empty);

        // Load the texture, if it doesn't exist yet in the cache dictionary.
        Texture texture = null;
        if (cacheTexture.TryGetValue(tryFile, out texture)) {
            // Found it in the cache.
        } else
        {
            // Didn't find the texture in the cache -> load it and save it in the cache dictionary.
            texture = (Texture)Resources.Load("textures/" + tryFile, typeof(Texture2D));
            // The result is stored even when it is null, so a missing texture is looked up in
            // Resources only once; the null check below still runs and logs on every later call.
            cacheTexture[tryFile] = texture;
        }

        if (texture == null) {
            Debug.Log("Texture not found: " + tryFile);
        }
        return texture;
    }
    /// <summary>
    /// Returns one Material per name, copied from gameCharacterMaterial with its main texture set
    /// from GetTexture. Every caller asking for the same name receives the same instance, so
    /// changing that material changes it for all of them. The texture may be null if the file was
    /// not found.
    /// </summary>
    public Material GetMaterial(string textureFileName)
    {
        string tryFile = textureFileName;

        // Create the material, if haven't exist yet in the cache dictionary.
        Material material;
        if (cacheCharacterMaterials.TryGetValue(tryFile, out material)) {
            // Found it in the cache.
        } else
        {
            // Didn't find the material in the cache -> create one and save it in the cache dictionary.
            material = new Material(gameCharacterMaterial);
            material.mainTexture = GetTexture(textureFileName);
            cacheCharacterMaterials[tryFile] = material;
        }
        return material;
    }
    
    /// <summary>
    /// Creates a label-less button drawn by the orthographic camera. The outside-trigger mode is
    /// set before Init, and the layer is copied from the camera's GameObject so that camera renders
    /// the button.
    /// </summary>
    public Button CreateButton(SystemRegistry reg, bool flagFrameSequenceChangedFromOutside)
    {
        Button newButton = ((GameObject)Instantiate(btnWithoutLabel)).GetComponent<Button>();
        newButton.SetModeTriggeredFromOutside(flagFrameSequenceChangedFromOutside);
        newButton.Init(reg, reg.game.orthoCamera, 1, TILES_PER_GAME_OBJECT);
        newButton.SetFrameSequence(new int[] { 1 });
        newButton.gameObject.layer = reg.game.orthoCamera.gameObject.layer;
        return newButton;
    }

    /// <summary>
    /// Clones the landscape prefab chosen by landscapeType and initializes its TileGrid with the
    /// tiles and the matching walkability table. Types 1, 3, 4 and 5 each clone their own prefab;
    /// any other value, such as 2, falls to the default branch. Every call ends by parenting the
    /// grid under reg.battlefield.
    /// </summary>
    public TileGrid CreateTileGrid(SystemRegistry reg, byte landscapeType, int[,] tiles)
    {
        GameObject newLandscape;
        bool[] walkable;
        
        switch(landscapeType)
        {
            case 1:
                newLandscape = (GameObject)Instantiate(tileGrass);
                walkable = Landscape.WALKABLE_GRASS;
                break;
            case 3:
                newLandscape = (GameObject)Instantiate(tileTown);
                walkable = Landscape.WALKABLE_TOWN;
                break;
            case 4:
                newLandscape = (GameObject)Instantiate(tileDungeon);
                walkable = Landscape.WALKABLE_DUNGEON;
                break;
            case 5:
                newLandscape = (GameObject)Instantiate(tileInterior);
                walkable = Landscape.WALKABLE_INTERIOR;
                break;
            default:
                // The default branch reuses one null landscape across calls and passes a one-entry
                // walkable array whose only value is false; each call re-runs Init on that same
                // object with the new tiles.
                if (nullLandscape==null) {
                    nullLandscape = (GameObject)Instantiate(tileNull);
                }
                newLandscape = nullLandscape;
                walkable = new bool[1];
                break;
        }

        TileGrid tileGridScript = newLandscape.GetComponent<TileGrid>();
        tileGridScript.Init(tiles, walkable, TILES_PER_GAME_OBJECT);
        tileGridScript.gameObject.transform.parent = reg.battlefield.transform;

        return tileGridScript;
    }

    /// <summary>
    /// Needs reg.tileGrid, which the cursor is initialized against. The cursor starts at tile (0,
    /// 0) with empty text and is parented under the battlefield.
    /// </summary>
    public Cursor CreateCursor(SystemRegistry reg)
    {
        Cursor newCursor = ((GameObject)Instantiate(cursor)).GetComponent<Cursor>();
        newCursor.Init(reg, reg.tileGrid);
        newCursor.transform.parent = reg.battlefield.transform;
        newCursor.SetXY(0, 0);
        newCursor.SetText(string.Empty);

        return newCursor;
    }

    /// <summary>
    /// Characters are given the cached material for their texture name, so all characters built
    /// from the same file share one Material instance.
    /// </summary>
    public GridSpriteChar CreateCharacter(SystemRegistry reg, string textureFilename)
    {
        GameObject newGameObject = (GameObject)Instantiate(gameCharacter);
        GridSpriteChar newGridSpriteScript = newGameObject.GetComponent<GridSpriteChar>();
        newGridSpriteScript.Init(reg.tileGrid, GetMaterial(textureFilename));
        newGridSpriteScript.gameObject.transform.parent = reg.battlefield.transform;

        return newGridSpriteScript;
    }

    /// <summary>
    /// Unlike CreateObject, this and the next few marker factories do not set a parent, so the new
    /// object stays at the scene root until the caller moves it.
    /// </summary>
    public GridSprite CreateFlag(SystemRegistry reg)
    {
        GridSprite gridSpriteScript = ((GameObject)Instantiate(flags)).GetComponent<GridSprite>();
        gridSpriteScript.Init(reg.tileGrid);
        
        return gridSpriteScript;
    }

    public GridSprite CreateCondition(SystemRegistry reg)
    {
        GridSprite gridSpriteScript = ((GameObject)Instantiate(conditions)).GetComponent<GridSprite>();
        gridSpriteScript.Init(reg.tileGrid);

        return gridSpriteScript;
    }

    public GridSprite CreateSurvivorMarker(SystemRegistry reg)
    {
        GridSprite gridSpriteScript = ((GameObject)Instantiate(survivorMarker)).GetComponent<GridSprite>();
        gridSpriteScript.Init(reg.tileGrid);

        return gridSpriteScript;
    }

    public GridSprite CreateHiddenSprite(SystemRegistry reg)
    {
        GridSprite gridSpriteScript = ((GameObject)Instantiate(hiddenSprite)).GetComponent<GridSprite>();
        gridSpriteScript.Init(reg.tileGrid);

        return gridSpriteScript;
    }

    public GridSprite CreateFlagForOutpostOrPillar(SystemRegistry reg)
    {
        GridSprite gridSpriteScript = ((GameObject)Instantiate(flagsForOutposts)).GetComponent<GridSprite>();
        gridSpriteScript.Init(reg.tileGrid);

        return gridSpriteScript;
    }

    /// <summary>
    /// Chooses the prefab by object type: 0 to 6 and 14 to 18 use objects, 7 and 8 use objMarkers,
    /// and every other value, for example 9 or 20, uses objHouses. The sprite is then initialized
    /// on the tile grid and parented under the battlefield.
    /// </summary>
    public GridSprite CreateObject(SystemRegistry reg, byte objType)
    {
        GameObject newGameObject = null;
        
        switch (objType)
        {
            case 0:
                newGameObject = (GameObject)Instantiate(objects);
                break;
            case 1:
            case 2:
            case 3:
                newGameObject = (GameObject)Instantiate(objects);
                break;
            case 4:
            case 5:
            case 6:
                newGameObject = (GameObject)Instantiate(objects);
                break;
            case 7:
            case 8:
                newGameObject = (GameObject)Instantiate(objMarkers);
                break;
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
                newGameObject = (GameObject)Instantiate(objects);
                break;
            default:
                newGameObject = (GameObject)Instantiate(objHouses);
                break;
        }
        GridSprite gridSpriteScript = newGameObject.GetComponent<GridSprite>();
        gridSpriteScript.Init(reg.tileGrid);
        gridSpriteScript.gameObject.transform.parent = reg.battlefield.transform;

        return gridSpriteScript;
    }

    /// <summary>
    /// The bar is parented to the character's transform, so it moves along with that character.
    /// </summary>
    public GridSprite CreateHPBar(SystemRegistry reg, GridSpriteChar parent)
    {
        GameObject newGameObject = (GameObject)Instantiate(hpBar);
        GridSprite gridSpriteScript = newGameObject.GetComponent<GridSprite>();
        gridSpriteScript.Init(reg.tileGrid);
        gridSpriteScript.gameObject.transform.parent = parent.transform;

        return gridSpriteScript;
    }

    public FontHP CreateFontHP(SystemRegistry reg)
    {
        FontHP fontHPscript = ((GameObject)Instantiate(fontHP)).GetComponent<FontHP>();
        fontHPscript.Init(reg);

        return fontHPscript;
    }

    public FontHP CreateFontHPLoss(SystemRegistry reg)
    {
        FontHP fontHPscript = ((GameObject)Instantiate(fontHPLoss)).GetComponent<FontHP>();
        fontHPscript.Init(reg);

        return fontHPscript;
    }

    public FontBasic CreateScreenFont(SystemRegistry reg, Camera usedCamera)
    {
        return CreateScreenFont(reg, usedCamera, 1f);
    }

    /// <summary>
    /// Layer and scale are assigned before Init, so Init already sees the camera's layer and the
    /// requested scale.
    /// </summary>
    public FontBasic CreateScreenFont(SystemRegistry reg, Camera usedCamera, float scale)
    {
        FontBasic fontBasicScript = ((GameObject)Instantiate(screenFontBasic)).GetComponent<FontBasic>();
        fontBasicScript.gameObject.layer = usedCamera.gameObject.layer;
        fontBasicScript.scale = scale;
        fontBasicScript.Init(reg, usedCamera);

        return fontBasicScript;
    }

    /// <summary>
    /// Shorthand for a 1x1 frame grid at scale 1.
    /// </summary>
    public ScreenSprite CreateScreenSprite(SystemRegistry reg, Camera usedCamera, string textureName)
    {
        return CreateScreenSprite(reg, usedCamera, 1, 1, textureName);
    }
    public ScreenSprite CreateScreenSprite(SystemRegistry reg, Camera usedCamera, int noOfCols, int noOfRows, string textureName)
    {
        return CreateScreenSprite(reg, usedCamera, noOfCols, noOfRows, textureName, 1f);
    }
    /// <summary>
    /// The material comes from GetMaterial, so screen sprites that use the same texture name share
    /// one Material instance.
    /// </summary>
    public ScreenSprite CreateScreenSprite(SystemRegistry reg, Camera usedCamera, int noOfCols, int noOfRows, string textureName, float scale)
    {
        ScreenSprite screenSpriteScript = ((GameObject)Instantiate(screenSprite)).GetComponent<ScreenSprite>();
        screenSpriteScript.gameObject.layer = usedCamera.gameObject.layer;
        screenSpriteScript.scale = scale;
        screenSpriteScript.Init(reg, usedCamera, noOfCols, noOfRows, GetMaterial(textureName));

        return screenSpriteScript;
    }

    /// <summary>
    /// Tiling is set before Init. Scale is not assigned here, so the value set on the prefab is
    /// kept.
    /// </summary>
    public ScreenSprite CreateScreenSpriteTiled(SystemRegistry reg, Camera usedCamera, string textureName, int repeatX, int repeatY)
    {
        ScreenSprite screenSpriteScript = ((GameObject)Instantiate(screenSprite)).GetComponent<ScreenSprite>();
        screenSpriteScript.gameObject.layer = usedCamera.gameObject.layer;
        screenSpriteScript.SetTiling(repeatX, repeatY);
        screenSpriteScript.Init(reg, usedCamera, 1, 1, GetMaterial(textureName));

        return screenSpriteScript;
    }

    /// <summary>
    /// Initialized with a 3x3 frame grid and no material argument, so the prefab supplies its own
    /// look.
    /// </summary>
    public ScreenSprite CreateMapMarker(SystemRegistry reg, Camera usedCamera)
    {
        ScreenSprite markerScreenSpriteScript = ((GameObject)Instantiate(mapMarker)).GetComponent<ScreenSprite>();
        markerScreenSpriteScript.gameObject.layer = usedCamera.gameObject.layer;
        markerScreenSpriteScript.Init(reg, usedCamera, 3, 3);

        return markerScreenSpriteScript;
    }

    /// <summary>
    /// Reuses one walk-range object across calls, creating it the first time. A new mesh is built
    /// from walkableList on every call and is not cached, because the list changes from call to
    /// call. SetActive(true) shows the object again if it was hidden after an earlier use.
    /// </summary>
    public GridSprite CreateWalkRangeTiles(SystemRegistry reg, CoordList walkableList, bool flagGrey)
    {
        if (cachedWalkRange == null) {
            cachedWalkRange = ((GameObject)Instantiate(atWalkRange)).GetComponent<GridSprite>();
        }

        Mesh mesh = GridMeshMaker.CreatePatternMesh(reg.tileGrid, walkableList);
        cachedWalkRange.Init(reg.tileGrid, mesh);

        if (flagGrey) {
            cachedWalkRange.SetFrameSequence(FRAME_SEQ_WALK_RANGE_GREY);
        } else {
            cachedWalkRange.SetFrameSequence(FRAME_SEQ_WALK_RANGE);
        }

        cachedWalkRange.gameObject.SetActive(true);
        
        return cachedWalkRange;
    }
    /// <summary>
    /// Instantiates a new selection sprite on every call and stores the latest one in
    /// cachedSelectedTile.
    /// </summary>
    public GridSprite CreateSelectedTile(SystemRegistry reg)
    {
        cachedSelectedTile = ((GameObject)Instantiate(atSelectedTile)).GetComponent<GridSprite>();
        cachedSelectedTile.Init(reg.tileGrid);
        cachedSelectedTile.gameObject.SetActive(true);

        return cachedSelectedTile;
    }

    /// <summary>
    /// Clones the walk-range prefab but keeps its own object, separate from cachedWalkRange, so a
    /// start marker and a walk range can be shown at the same time. It is initialized without a
    /// pattern mesh, and greyed-out uses the same grey frame as the walk range.
    /// </summary>
    public GridSprite CreateStartPosition(SystemRegistry reg, bool flagGreyedOut)
    {
        if (cachedStartPosition == null) {
            cachedStartPosition = ((GameObject)Instantiate(atWalkRange)).GetComponent<GridSprite>();
        }
        cachedStartPosition.Init(reg.tileGrid);

        if (flagGreyedOut) {
            cachedStartPosition.SetFrameSequence(FRAME_SEQ_WALK_RANGE_GREY);
        } else {
            cachedStartPosition.SetFrameSequence(FRAME_SEQ_WALK_RANGE_START);
        }
        cachedStartPosition.gameObject.SetActive(true);

        return cachedStartPosition;
    }

    /// <summary>
    /// Reuses one affected-area object and one cached mesh per aoeType. For example, a second call
    /// with the same aoeType skips GridMeshMaker and reuses the mesh stored by the first.
    /// flagAttack picks between the two-frame attack and spell sequences.
    /// </summary>
    public GridSprite CreateAffectedAttackOrSPMRangeTiles(SystemRegistry reg, int aoeType, bool flagAttack)
    {
        if (cachedAffectedSpmAtkRange == null)
        {
            cachedAffectedSpmAtkRange = ((GameObject)Instantiate(atAffectedAttackOrSpmRange)).GetComponent<GridSprite>();
        }

        Mesh meshCached = null;

        if (!this.cacheMeshesAffected.TryGetValue(aoeType, out meshCached)) {
            meshCached = GridMeshMaker.CreatePatternMesh(reg.tileGrid, AoE.GetPattern(aoeType));
            this.cacheMeshesAffected.Add(aoeType, meshCached);
        }

        cachedAffectedSpmAtkRange.Init(reg.tileGrid, meshCached);

        cachedAffectedSpmAtkRange.gameObject.SetActive(true);

        if (flagAttack) {
            cachedAffectedSpmAtkRange.SetFrameSequence(FRAME_SEQ_AFFECTED_ATK);
        } else {
            cachedAffectedSpmAtkRange.SetFrameSequence(FRAME_SEQ_AFFECTED_SPM);
        }

        return cachedAffectedSpmAtkRange;
    }

    /// <summary>
    /// Reuses one range object and caches its mesh per patternType. flagGreyedOut is honored only
    /// when flagAttack is true; with flagAttack false the spell-range frame is used regardless.
    /// </summary>
    public GridSprite CreateAttackOrSPMRangeTiles(SystemRegistry reg, int patternType, bool flagAttack, bool flagGreyedOut)
    {
        if (cachedSpmAtkRange == null)
        {
            cachedSpmAtkRange = ((GameObject)Instantiate(atAtkSpmRange)).GetComponent<GridSprite>();
        }

        Mesh meshCached = null;

        if (!this.cacheMeshes.TryGetValue(patternType, out meshCached)) {
            meshCached = GridMeshMaker.CreatePatternMesh(reg.tileGrid, ActRng.GetRangePattern(patternType));
            this.cacheMeshes.Add(patternType, meshCached);
        }

        cachedSpmAtkRange.Init(reg.tileGrid, meshCached);

        cachedSpmAtkRange.gameObject.SetActive(true);

        if (flagAttack)
        {
            if (flagGreyedOut) {
                cachedSpmAtkRange.SetFrameSequence(FRAME_SEQ_ATK_RANGE_GREY);
            } else {
                cachedSpmAtkRange.SetFrameSequence(FRAME_SEQ_ATK_RANGE);
            }
        } else
        {
            cachedSpmAtkRange.SetFrameSequence(FRAME_SEQ_SPM_RANGE);
        }

        return cachedSpmAtkRange;
    }

    /// <summary>
    /// Shares cachedSpmAtkRange with CreateAttackOrSPMRangeTiles, so calling either one replaces
    /// the mesh and frames the other set. The ring mesh is rebuilt from coords on each call and is
    /// not cached, and it is always drawn with the grey attack frame.
    /// </summary>
    public GridSprite CreateAttackOuterRing(SystemRegistry reg, CoordList coords)
    {
        if (cachedSpmAtkRange == null)
        {
            cachedSpmAtkRange = ((GameObject)Instantiate(atAtkSpmRange)).GetComponent<GridSprite>();
        }

        Mesh mesh = GridMeshMaker.CreatePatternMesh(reg.tileGrid, coords);
        cachedSpmAtkRange.Init(reg.tileGrid, mesh);
        cachedSpmAtkRange.gameObject.SetActive(true);
        cachedSpmAtkRange.SetFrameSequence(FRAME_SEQ_ATK_RANGE_GREY);

        return cachedSpmAtkRange;
    }

    /// <summary>
    /// Plain one-tile grid sprite; each call makes a new object without a parent.
    /// </summary>
    public GridSprite CreateTransparentTile(SystemRegistry reg)
    {
        GridSprite gridSpriteScript = ((GameObject)Instantiate(transparentTile)).GetComponent<GridSprite>();
        gridSpriteScript.Init(reg.tileGrid);

        return gridSpriteScript;
    }

    /// <summary>
    /// Passes the texture file name through, so the effect's Init is responsible for loading it.
    /// </summary>
    public EffectFrameSequence CreateEffectFrameSequence(SystemRegistry reg, Char originator, string textureFileName, int cols, int rows, byte sound)
    {
        EffectFrameSequence newEffect = ((GameObject)Instantiate(effectFrameSequence)).GetComponent<EffectFrameSequence>();
        newEffect.Init(reg, originator, textureFileName, cols, rows, sound);

        return newEffect;
    }

    /// <summary>
    /// Unlike the other effects, the missile gets its texture from the cache here, and
    /// frameColsCount is set before Init so that Init can use it.
    /// </summary>
    public EffectMissile CreateEffectMissile(SystemRegistry reg, Char originator, int frameCols, Coord fromPos, Coord toPos, float moveSpeed, string textureFileName, byte sound, bool flagArc)
    {
        Texture texture = GetTexture(textureFileName);
        EffectMissile newMissile = ((GameObject)Instantiate(effectMissile)).GetComponent<EffectMissile>();
        newMissile.frameColsCount = frameCols;
        newMissile.Init(reg, originator, fromPos, toPos, moveSpeed, texture, sound, flagArc);

        return newMissile;
    }

    /// <summary>
    /// Overload without a frame grid; the overload below forwards cols and rows to a different
    /// Init.
    /// </summary>
    public EffectScrollingImage CreateEffectScrollingImage(SystemRegistry reg, Char originator, string textureFileName,
        byte sound)
    {
        EffectScrollingImage newProjectile = ((GameObject)Instantiate(effectScrollingImage)).GetComponent<EffectScrollingImage>();
        newProjectile.Init(reg, originator, textureFileName, sound);

        return newProjectile;
    }

    public EffectScrollingImage CreateEffectScrollingImage(SystemRegistry reg, Char originator, string textureFileName,
        int cols, int rows, byte sound)
    {
        EffectScrollingImage newProjectile = ((GameObject)Instantiate(effectScrollingImage)).GetComponent<EffectScrollingImage>();
        newProjectile.Init(reg, originator, textureFileName, cols, rows, sound);

        return newProjectile;
    }

    /// <summary>
    /// Text and integer color are passed straight to the effect's Init.
    /// </summary>
    public EffectScrollingText CreateEffectScrollingText(SystemRegistry reg, Char originator, string text, int color,
        byte sound)
    {
        EffectScrollingText newEffect = ((GameObject)Instantiate(effectScrollingText)).GetComponent<EffectScrollingText>();
        newEffect.Init(reg, originator, text, color, sound);

        return newEffect;
    }

    /// <summary>
    /// Shows the HP loss amount; flagCritical is handed to the effect's Init unchanged.
    /// </summary>
    public EffectHPLoss CreateEffectHPLoss(SystemRegistry reg, Char originator, bool flagCritical, int hpLoss)
    {
        EffectHPLoss newEffect = ((GameObject)Instantiate(effectHPLoss)).GetComponent<EffectHPLoss>();
        newEffect.Init(reg, originator, flagCritical, hpLoss);

        return newEffect;
    }

    /// <summary>
    /// Note that Init here takes cols and rows before the texture name, which is a different order
    /// from this method's own parameters.
    /// </summary>
    public EffectSpriteZoom CreateEffectSpriteZoom(SystemRegistry reg, Char originator, string textureFileName,
        int cols, int rows, byte sound)
    {
        EffectSpriteZoom effect = ((GameObject)Instantiate(effectSpriteZoom)).GetComponent<EffectSpriteZoom>();
        effect.Init(reg, originator, cols, rows, textureFileName, sound);

        return effect;
    }

}
