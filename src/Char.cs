/*
 * Defines a battlefield character that combines its combat attributes, level, experience and
 * equipment with optional Unity sprites for its body, faction flag, condition, hidden marker,
 * survivor marker and hit-point text. The constructor fills in the game state and can create the
 * sprites right away; Activate creates them later if needed. Every visual update checks first
 * whether the sprites exist. HP, condition and turn changes repaint the sprites straight away.
 * Level, experience, training fee and equipment checks read campaign limits and class templates
 * through the shared SystemRegistry. Silver is a single static balance that all characters share.
 */
using UnityEngine;

/// <summary>
/// This class represents a character that can be created from a CharFactory.
/// It contains the 'visual' representation of the character in the game, plus the state of the character and
/// various other information. This class is of high importance because almost any game object contains one or many characters.
/// </summary>
public class Char : Attributes
{
	/// <summary>
	/// Flag frame sets for each faction. An active set cycles through four frames and an inactive
	/// set holds a single still frame; SetFrameSequenceActive and SetFrameSequenceInactive choose
	/// between them.
	/// </summary>
	public static int[] frameFactionFlagAllyActive    = new int[] { 6, 7, 8, 9 };
	private static int[] frameFactionFlagAllyInactive  = new int[] { 5 };
	public static int[] frameFactionFlagEnemyActive   = new int[] { 16, 17, 18, 19 };
	private static int[] frameFactionFlagEnemyInactive = new int[] { 15 };
	public static int[] frameFactionFlagNeutralEnemyActive   = new int[] { 26, 27, 28, 29 };
	private static int[] frameFactionFlagNeutralEnemyInactive = new int[] { 25 };
	public static int[] frameFactionFlagNeutralAllyActive    = new int[] { 36, 37, 38, 39 };
	private static int[] frameFactionFlagNeutralAllyInactive = new int[] { 35 };

	/// <summary>
	/// Elite versions of the flag frame sets, used instead of the plain ones whenever eliteLvl is
	/// above zero.
	/// </summary>
	private static int[] frameFactionFlagAllyActiveElite    = new int[] {  1 , 2 , 3 , 4 };
	private static int[] frameFactionFlagAllyInactiveElite  = new int[] { 0 };
	private static int[] frameFactionFlagEnemyActiveElite   = new int[] { 11, 12, 13, 14 };
	private static int[] frameFactionFlagEnemyInactiveElite = new int[] { 10 };
	private static int[] frameFactionFlagNeutralEnemyActiveElite   = new int[] { 21, 22, 23, 24 };
	private static int[] frameFactionFlagNeutralEnemyInactiveElite = new int[] { 20 };
	private static int[] frameFactionFlagNeutralAllyActiveElite    = new int[] { 31, 32, 33, 34 };
	private static int[] frameFactionFlagNeutralAllyInactiveElite = new int[] { 30 };
	
	/// <summary>
	/// Percentage thresholds read by SetHP (HP text colour and the berserker condition) and by
	/// GetMovRange (the rabbit-run bonus). The checks use strict less-than, so exactly 70 per cent
	/// counts as healthy.
	/// </summary>
	public static int HP_WOUNDED_PER_CENT   = 70;
	public static int HP_LOW_ALERT_PER_CENT = 33;
	public static int HP_ALMOST_DEAD        = 15;
	public static int AI_ACTION_ATTACK      = 1;
	public static int AI_ACTION_SPM         = 2;

    public const int TOP_ELITE_LVL = 101; // showing an overlay indicating a character is ELITE and has a final level equal or higher than this value.

	// attribute label of EffectFactory.BAS_ATTRIBUTE_CHANGE (param1 is read as string), as the heal skills write it
	public const string PARAM_HP = "HP";

	// spawn modes EngineAI.AddCharToBattlefield hands to CharFactory.Create as the elite level
	public const byte CHARMODE_NORMAL    = 0;
	public const byte CHARMODE_BERSERK   = 1;
	public const byte CHARMODE_POSSESSED = 2;

	// sort algorithms of CharPool.ApplyCurrenSortAlgorithm (GameOptions.currentSortAlgorithm)
	public const int SORT_BY_CLASS            = 1;
	public const int SORT_BY_LEVEL            = 2;
	public const int SORT_BY_HP               = 3;
	public const int SORT_BY_DAMAGE           = 4;
	public const int SORT_BY_MOV              = 5;
	public const int SORT_BY_UNOPTIMIZED      = 6;	// unused skill points
	public const int SORT_BY_UNOPTIMIZEDSTATS = 7;

	// silver of a new campaign
	public const int STARTING_BALANCE = 0;

	protected SystemRegistry mReg;
	protected byte classId;
    public byte templateId;

	protected GridSpriteChar goCharacter;
    protected GridSprite     goFlag;
    protected GridSprite     goCondition;
    protected GridSprite     goJoinsIfSurvives;
    protected GridSprite     goHidden;  // 16x16 sprite to display assassin disguise, or thief invisibility, etc
	protected FontHP         fontHP;
	
	public bool  tempMarker;
	public string  className;
	private string  displayName = string.Empty;

	protected int  faction;
	protected int  gender;
	protected int  race;

	protected int atkType = Item.ATK_TYPE_PHY;
	protected int hireFee;

    public byte wpnCatalogId;
    public byte armorCatalogId;
	
	protected int rangeType;

	private string firstName;
	protected int eliteLvl;
	private int lvl;
	private int exp;
	public bool canLootChest = true;
	
	/// <summary>
	/// Static, so every character shares one silver balance; SetSilver and AddSilver keep it at
	/// zero or above.
	/// </summary>
	protected static int silver;
	/// <summary>
	/// Can be set without repainting by SetCharBlockedForThisTurn; SetFinishedTurn sets it and also
	/// changes the sprites.
	/// </summary>
	protected bool flagHasFinishedTurn;

	private bool flagHidden;


	protected bool flagPoolCharacter;
	protected bool flagActionInvokedFromPool;

	// SPM and Class Ability
	public SPMMiniList spmMiniList;
	protected SPM spmUsed;
	protected Char chrTrainer;
	protected byte classAbility;

	// Condition
	protected CharCondition condition;

	// AI
	private int ai_role = ChrAIRol.RANGEDUPMOVE;
	private int ai_actionType;
	private CoordList ai_walkingPath;
	private Coord ai_posTarget;
	private int ai_victimHpAfterSimulatedAttack;
	private Coord ai_courierTarget;
	private Coord ai_waypoint1;
	private Coord ai_waypoint2;
	
	// ------------------------

	private int turnsStillKnockedOut;
	private bool flagSummoned;
	private float frameSequenceSpeedActive;
	private int noOfTimesDefeated;
	private bool flagKeyChar;

	protected Vector3 fontHPPosition = new Vector3();
	
	public int defaultSkill = -1;
	public int[] focusPointPriority;
	public Focus focus;
	public MiniItem[] equipment;
	public int pendingHPLoss;
	public bool flagKillRewardGranted;
    
    private string filename; 

	// optimization caching
	private bool flagIsJoinsIfSurviveUnit;
	/// <summary>
	/// Holds the result of the last IsOptimized check: 0 when optimized, 1 when not. It is only
	/// valid while the cacheType and cacheLvl bytes below match the equipment.
	/// </summary>
	private int  flagIsOptimizedCache;
	/// <summary>
	/// The weapon cache type starts at 128, not 0, so the first IsOptimized call fails the cache
	/// match and runs the full check, unless the equipped weapon type really is 128.
	/// ResetIsOptimizedCache sets this value again.
	/// </summary>
	private byte cacheType0             = (byte) 128; private byte cacheLvl0;
	private byte cacheType1             = (byte)   0; private byte cacheLvl1;
	private byte cacheType2             = (byte)   0; private byte cacheLvl2;
	private byte cacheType3             = (byte)   0; private byte cacheLvl3;

	/// <summary>
	/// The constructor has to run in this order. Gender must be stored before SetFirstName, which
	/// locks the name under that gender. The first name must be set before SetDisplayName, which
	/// compares against it. Init calls SetExp, which reads mReg.game.Cmp(), so the registry's game
	/// must already be available. Sprites are only created when flagWithGameObjects is true;
	/// otherwise Activate creates them later.
	/// </summary>
	public Char(SystemRegistry reg, string filename, byte classId, string firstName, string displayName, byte gender, int faction, bool flagKeyChar, 
        int eliteLvl, bool flagSummoned, float frameSequenceSpeedActive, bool flagWithGameObjects) 
	{
		this.mReg								= reg;
		this.filename							= filename;
		this.classId							= classId;
		this.gender 							= gender;
		this.faction 							= faction;
		this.flagKeyChar						= flagKeyChar;
		this.eliteLvl							= eliteLvl;
		this.flagSummoned						= flagSummoned;
		this.frameSequenceSpeedActive			= frameSequenceSpeedActive;
		// The class ability comes from the class specification, not from the template.
		// HasClassAbility also checks equipment for it.
		classAbility							= CharFactory.GetCharClassSpecification(reg, classId).classAbility;
		focus 									= new Focus();
		condition 								= new CharCondition();
		// All four slots get an empty MiniItem, so code that indexes equipment by slot never finds
		// a null entry.
		equipment 								= new MiniItem[4];
		equipment[ItemInventory.SLOT_WEAPON]				= new MiniItem();
		equipment[ItemInventory.SLOT_ARMOR] 				= new MiniItem();
		equipment[ItemInventory.SLOT_AMULET] 			= new MiniItem();
		equipment[ItemInventory.SLOT_BOOTS]				= new MiniItem();
		
		// An empty first name gets a generated unique name for this gender; a given name is used
		// as it is. Both paths end in SetFirstName, which locks the name in NameDB.
		if (firstName.Equals(string.Empty))
			SetFirstName(NameDB.GetUniqueName(GetGender()));
		else
			SetFirstName(firstName);
		
		SetDisplayName(displayName);
        
		
		Init(); // initial plain levels
		if (flagWithGameObjects)
			CreateGameObjects(filename);
	}

    
    /// <summary>
    /// Create the applicable game objects for the character.
    /// </summary>
    ///  
    private void CreateGameObjects(string filename)
    {
		// The character sprite has to exist first, because the flag, HP text, hidden and survivor
		// sprites are all parented to its transform.
		goCharacter = mReg.factory.CreateCharacter(mReg, filename); // character sprite -------
		goCharacter.SetFrameSequenceSpeed(0.2f);
		goCharacter.SetRandomStartFrame();
        
		// SetFrameSequenceActive needs goFlag, which this call creates, so the two calls must stay
		// in this order.
		CreateFactionFlagAndEliteMark();
        
		SetFrameSequenceActive();
    } // func

    
    private void CreateConditionObject()
	{
		// Created lazily by the condition methods. It starts inactive, a third of the sprite's
		// height above its origin, and the caller decides whether to show it.
		goCondition = mReg.factory.CreateCondition(mReg); // condition sprite -------
		goCondition.SetActive(false);
		goCondition.transform.position = goCharacter.transform.position;
		goCondition.transform.parent   = goCharacter.transform;
		goCondition.SetFrameSequence(condition.GetFrameSequence());
		goCondition.SetToWorldSpaceXY(goCharacter.transform.position.x, 
					    goCharacter.transform.position.y + goCharacter.GetHeight() / 3f);
		goCondition.SetFrameSequenceSpeed(0.98f);
	} // func
	

	private void CreateJoinsIfSurvivesMarker()
	{
		// Placed almost exactly at the character's origin; the offset is 0.001 of the sprite
		// height.
		goJoinsIfSurvives = mReg.factory.CreateSurvivorMarker(mReg); // survivor marker  -------
		goJoinsIfSurvives.transform.position = goCharacter.transform.position;
		goJoinsIfSurvives.transform.parent   = goCharacter.transform;
		goJoinsIfSurvives.SetToWorldSpaceXY(goCharacter.transform.position.x, 
					     goCharacter.transform.position.y + goCharacter.GetHeight() * 0.001f);
	} // func
	
	public void SetGameObjectName()
	{
		if (goCharacter != null)
			goCharacter.name = "Char " + GetFirstName() + " - " + className;
	}
	
	public bool HasSelfPreservation()
	{
		// A neutral character with AI role value 4 always has self-preservation. Otherwise the
		// result is the survivor flag, which is only set when the flag sprites are created, so it
		// stays false for a character that never had game objects.
		if ((faction == Faction.NEUTRAL) && (ai_role == 4))
			return true;
		
		return flagIsJoinsIfSurviveUnit;
	}
	
	private void CreateFactionFlagAndEliteMark()
	{
		goFlag = mReg.factory.CreateFlag(mReg);
		goFlag.transform.position = goCharacter.transform.position;
		goFlag.transform.parent   = goCharacter.transform;
		goFlag.SetRandomStartFrame();
		goFlag.SetFrameSequenceSpeed(0.18f);
		
		// Only a neutral character named by the scenario as a joins-if-survives unit gets the
		// survivor marker and the flag that HasSelfPreservation reads.
		if ((faction == Faction.NEUTRAL) && (mReg.sm.IsJoinsIfSurviveUnit(firstName)))
		{
			CreateJoinsIfSurvivesMarker();
			flagIsJoinsIfSurviveUnit = true;
		}
		else
			flagIsJoinsIfSurviveUnit = false;

		fontHP = mReg.factory.CreateFontHP(mReg);
		fontHP.transform.parent = goCharacter.transform;
		
		// hidden 16x16 sprite for certain character classes below - assassin: disguised as normal
		// thief and ninja: invisible
		int frmId = -1;
		// Picks a frame for the hidden marker by class. Any class not listed here gets no hidden
		// sprite, and SetHidden then only toggles the character sprite. This is the same set of
		// classes that IsStealthClass returns true for.
		switch (classId)
		{
			case 1:   frmId = 0; break;
			case ClassId.CLASS_ASSASSIN:  frmId = 1; break;
			case 50:  frmId = 2; break;
			case ClassId.CLASS_SPIDER_BLACK: case ClassId.CLASS_SPIDER: frmId = 3; break;
		}
		if (frmId != -1)
		{
			goHidden = mReg.factory.CreateHiddenSprite(mReg);
			goHidden.transform.position = goCharacter.transform.position;
			goHidden.transform.parent   = goCharacter.transform;
			goHidden.SetFrameSequence(new int[] { frmId });
		} // if
	} // func
	

    public void AddCondition(byte ailment)
    {
		// A normal status is not stored as a condition, so it is ignored and no condition sprite
		// is created for it.
		if (CharCondition.STATUS_NORMAL == ailment)
			return;
		
		condition.AddCondition(ailment);
        
        // The condition sprite is created on the first real condition. After that it is reused and
        // only shown or hidden.
        if (null == goCondition)
        	CreateConditionObject();
        	
		goCondition.SetFrameSequence(condition.GetFrameSequence());
		if (condition.IsNormal())
			goCondition.SetActive(false);
		else
			goCondition.SetActive(true);
    }


    public byte GetConditions()
    { return condition.GetConditions(); }


	public bool IsPoisoned()   
    { return condition.HasCondition(CharCondition.STATUS_POISONED); }


	public bool IsBewitched()  
    { return condition.HasCondition(CharCondition.STATUS_BEWITCHED); }


	public bool IsConfused()   
    { return condition.HasCondition(CharCondition.STATUS_CONFUSED); }


	public bool IsSilenced()   
    { return condition.HasCondition(CharCondition.STATUS_SILENCED); }


	public bool IsProtected()  
    { return condition.HasCondition(CharCondition.STATUS_PROTECTED); }


	public bool IsBerserked() 
    { return condition.HasCondition(CharCondition.STATUS_BERSERKER); }


    public void RemoveCondition(byte ailment)
    {
		// If there is nothing to remove, return early. This keeps a condition-free character from
		// getting a condition sprite.
		if (condition.IsNormal())
			return;
		
		condition.RemoveCondition(ailment);
		
        if (null == goCondition)	// creating a condition object if not created yet
        	CreateConditionObject();

		goCondition.SetFrameSequence(condition.GetFrameSequence());
		if (condition.IsNormal())
			goCondition.SetActive(false);
		else
			goCondition.SetActive(true);
    }


    public void RemoveAllConditions()
    {
		// Unlike RemoveCondition, this never creates the condition sprite; when none exists,
		// clearing the state is enough.
		if (condition.IsNormal())
			return;
		
		condition.RemoveAllConditions();
        if (null == goCondition)
        	return;

		goCondition.SetActive(false);
    } // func
    
    
    public void RemoveAllNegativeConditions()
    {
		if (condition.IsNormal())
			return;
			
		// Removes poison, confusion, bewitchment and silence but keeps protection and berserker.
		// The sprite frames are only updated when some condition remains visible.
		condition.RemoveCondition(CharCondition.STATUS_POISONED);
		condition.RemoveCondition(CharCondition.STATUS_CONFUSED);
		condition.RemoveCondition(CharCondition.STATUS_BEWITCHED);
		condition.RemoveCondition(CharCondition.STATUS_SILENCED);
        
        if (null == goCondition)
        	CreateConditionObject();

        if (condition.IsNormal())
			goCondition.SetActive(false);
        else
		{
			goCondition.SetFrameSequence(condition.GetFrameSequence());
			goCondition.SetActive(true);
		}
    }
    
    public void RemoveAllConditionsButPoisonAndProtection()
    {
		if (condition.IsNormal())
			return;
			
		// Like RemoveAllNegativeConditions, but it keeps poison as well as protection and
		// berserker.
		condition.RemoveCondition(CharCondition.STATUS_CONFUSED);
		condition.RemoveCondition(CharCondition.STATUS_BEWITCHED);
		condition.RemoveCondition(CharCondition.STATUS_SILENCED);
        
        if (null == goCondition)
        	CreateConditionObject();

        if (condition.IsNormal())
			goCondition.SetActive(false);
        else
		{
			goCondition.SetFrameSequence(condition.GetFrameSequence());
			goCondition.SetActive(true);
		}
    }


	public int GetPortraitIndex()
	{
		return CharFactory.GetCharClassSpecification(mReg, classId).portraitIndex;
	}

    
    /// <summary>
    /// Resets level to 1, experience to 0 and attributes to 1.
    /// </summary>
	protected void Init()
	{
		// Clears the used SPM and replaces the SPM list. SetLvl(1) must run before SetExp, because
		// SetExp compares the current level with the campaign's maximum level.
		spmMiniList							= new SPMMiniList();
		spmUsed								= null;
	    SetLvl(1);
		SetExp(0);
	    hp									= 1;
	    SetHPMax(1);
	    aggro								= 1;
		
	    // AI
	    ai_courierTarget					= new Coord(0,0);
	    ai_waypoint1						= new Coord(0,0);
	    ai_waypoint2						= new Coord(0,0);
	} // func

    
    /// <summary>
    /// Sets the frame sequence for the flag, encircling player or enemy char #gameobject animations representations.
    /// Which frames to set is based on whether the turn is over (char is inactive) or char is active.
    /// </summary>
	public void SetFrameSequenceActive()
	{
		if (null == goCharacter)
			return;

		// Restores the active speed from the constructor, because SetFrameSequenceDeath and the
		// sprite setup change the speed.
		goCharacter.SetFrameSequenceSpeed(frameSequenceSpeedActive);
		goCharacter.SetFlipVertically(false);
		goCharacter.SetFrameSequence(GridSpriteChar.STAND);
		// Chooses the flag frames by faction and by elite level above zero. For any faction other
		// than ally or enemy, the neutral-enemy set is used when Faction.IsWarNeutralAlly() is
		// true and the neutral-ally set otherwise. goFlag is created together with goCharacter, so
		// the null check above covers it.
		switch (faction)
		{
			case Faction.ALLY: 
				if (eliteLvl > 0)
					goFlag.SetFrameSequence(frameFactionFlagAllyActiveElite);
				else
					goFlag.SetFrameSequence(frameFactionFlagAllyActive);
				break;
			case Faction.ENEMY:
				if (eliteLvl > 0)
					goFlag.SetFrameSequence(frameFactionFlagEnemyActiveElite);
				else
					goFlag.SetFrameSequence(frameFactionFlagEnemyActive);
				break;
			default:
				if (Faction.IsWarNeutralAlly())
				{
					if (eliteLvl > 0)
						goFlag.SetFrameSequence(frameFactionFlagNeutralEnemyActiveElite);
					else
						goFlag.SetFrameSequence(frameFactionFlagNeutralEnemyActive);
				}	
				else
				{	
					if (eliteLvl > 0)
						goFlag.SetFrameSequence(frameFactionFlagNeutralAllyActiveElite);
					else
						goFlag.SetFrameSequence(frameFactionFlagNeutralAllyActive);
				} // else			
				break;
		} // switch
	} // func

	
	public void SetFrameSequenceInactive()
	{
		if (null == goCharacter)
			return;

		goCharacter.SetFlipVertically(false);
		// The speed is left unchanged here. The frozen pose and the single-frame inactive flag
		// mark the character as done for the turn.
		goCharacter.SetFrameSequence(GridSpriteChar.FROZEN);
		switch (faction)
		{
			case Faction.ALLY: 
				if (eliteLvl > 0)
					goFlag.SetFrameSequence(frameFactionFlagAllyInactiveElite);
				else
					goFlag.SetFrameSequence(frameFactionFlagAllyInactive);
				break;
			case Faction.ENEMY:
				if (eliteLvl > 0)
					goFlag.SetFrameSequence(frameFactionFlagEnemyInactiveElite);
				else
					goFlag.SetFrameSequence(frameFactionFlagEnemyInactive);
				break;
			default:
				if (Faction.IsWarNeutralAlly())
				{
					if (eliteLvl > 0)
						goFlag.SetFrameSequence(frameFactionFlagNeutralEnemyInactiveElite);
					else
						  goFlag.SetFrameSequence(frameFactionFlagNeutralEnemyInactive);
				}	
				else
				{	
					if (eliteLvl > 0)
						goFlag.SetFrameSequence(frameFactionFlagNeutralAllyInactiveElite);
					else
						goFlag.SetFrameSequence(frameFactionFlagNeutralAllyInactive);
				} // else	
				break;
		} // switch
	} // func


    public void SetFrameSequenceDeath()
    {
		if (null == goCharacter)
			return;

    	goCharacter.SetFrameSequenceSpeed(0.15f);
    	goCharacter.SetFrameSequence(GridSpriteChar.DEATH);
    }


    /// <summary>
    /// Plays the attack animation facing the given destination.
    /// </summary>
    public void StartFrameSequenceAttack(Coord dest)
    {
		if (null == goCharacter)
			return;

		int[] sequence = null;
		bool flip = false;
		// A horizontal difference wins over a vertical one. An east target uses the flipped
		// sequence. A target in the same column faces north when it has a smaller y, and south
		// otherwise, including the character's own tile.
		if (GetX() < dest.GetX())
		{
			flip = true;
			sequence = GridSpriteChar.ATTACK_EAST;
		}
		else
		if (GetX() > dest.GetX())
			sequence = GridSpriteChar.ATTACK_WEST;
		else
		if (GetY() > dest.GetY())
			sequence = GridSpriteChar.ATTACK_NORTH;
		else
			sequence = GridSpriteChar.ATTACK_SOUTH;

		// Staff wielders animate about three times slower (0.16 against 0.05 seconds per frame).
		float speed = 0.05f;
		if (GetWpnCatalogId() == Item.CATALOG_ID_STAFFS)
			speed = 0.16f;

		goCharacter.SetFrameSequenceTemporary(sequence, speed, flip);
    } // func


    /// <summary>
    /// Plays the flurry attack animation facing the given destination.
    /// </summary>
    public void StartFrameSequenceAttackFlurry(Coord dest)
    {
		if (null == goCharacter)
			return;

		int[] sequence = null;
		bool flip = false;
		if (GetX() < dest.GetX())
		{
			flip = true;
			sequence = GridSpriteChar.ATTACK_EAST_FLURRY;
		}
		else
		if (GetX() > dest.GetX())
			sequence = GridSpriteChar.ATTACK_WEST_FLURRY;
		else
		if (GetY() > dest.GetY())
			sequence = GridSpriteChar.ATTACK_NORTH_FLURRY;
		else
			sequence = GridSpriteChar.ATTACK_SOUTH_FLURRY;

		float speed = 0.065f;
		if (GetWpnCatalogId() == Item.CATALOG_ID_STAFFS)
			speed = 0.16f;

		goCharacter.SetFrameSequenceTemporary(sequence, speed, flip);
    } // func


	public void AddHP(int amount)
	{
		// Routes through SetHP so the HP text and the berserker condition update too. amount can
		// be negative.
		SetHP(GetHP() + amount);
	}


    /// <summary>
    /// Overrides the base method to both animate the character and the hit point font visually.
    /// </summary>
	public override void SetHP(int amount)
	{
		// The base attribute update runs first. Characters without an HP text sprite stop there.
		// Any exception from the sprite updates is caught and discarded, so HP changes never throw
		// to the caller.
		try
		{
			base.SetHP(amount);
			if (null == fontHP)
				return;

			// Picks the HP text material by band: below 33 per cent uses 2, below 70 per cent uses
			// 3, anything else uses 0. A berserker gets the berserker condition only in the lowest
			// band. For example, with an HP max of 100, an HP of 30 turns berserk on and an HP of
			// 50 turns it off.
			if (GetHPPercent() < HP_LOW_ALERT_PER_CENT)
			{
				fontHP.SetColorMaterial(2);
				fontHP.SetText(GetHP() + string.Empty);
				if (HasClassAbility(ClassAbility.BERSERKER))
					AddCondition(CharCondition.STATUS_BERSERKER);
			}
			else
			if (GetHPPercent() < HP_WOUNDED_PER_CENT)
			{
				fontHP.SetColorMaterial(3);
				fontHP.SetText(GetHP() + string.Empty);
				if (HasClassAbility(ClassAbility.BERSERKER))
					RemoveCondition(CharCondition.STATUS_BERSERKER);
			}
			else
			{
				fontHP.SetColorMaterial(0);
				fontHP.SetText(GetHP() + string.Empty);
				if (HasClassAbility(ClassAbility.BERSERKER))
					RemoveCondition(CharCondition.STATUS_BERSERKER);
			}
			
			// The text width changes with the number of digits, so the text is centred again after
			// each update.
			SetHPPosition();
		}
		catch {}
	}
	
	private void SetHPPosition()
	{
		// Centres the text horizontally over the sprite, using (width - text width) / 2.1, and
		// puts it 5 per cent of the sprite height below the sprite's origin.
		fontHPPosition.Set(
			goCharacter.transform.position.x + (goCharacter.GetWidth() - fontHP.GetTextWidthInWorldSpace()) / 2.1f,
			goCharacter.transform.position.y - (goCharacter.GetHeight() * 0.05f),
			0f
		);

		fontHP.transform.position = fontHPPosition;
	}
	

	public int GetTurnsStillKnockedOut()
	{
		return turnsStillKnockedOut;
	}
	
	public void SetTurnsStillKnockedOut(int turns)
	{
		turnsStillKnockedOut = turns;
	}


	public int GetAtkType()
	{
		return atkType;
	}
	
	
	public string GetAtkTypeText()
	{
		switch (GetAtkType())
		{
			case Item.ATK_TYPE_PHY:   return "Phy";
			case Item.ATK_TYPE_MAG:   return "Mag";
			case Item.ATK_TYPE_BOW:   return "Bow";
			case Item.ATK_TYPE_PIERCE: return "Pierce";		
		}
		
		return "??";
	}
		
	
	public void SetAtkType(int atkType)
	{
		this.atkType = atkType;
	}
	
	
	public void SetRangeType(int type)
	{
		rangeType = type;
	}


	public int GetRangeType()
	{
		return rangeType;
	}


	public bool IsHidden()
	{
		return flagHidden;
	}
	
	public bool IsHiddenOrProtected()
	{
		return flagHidden || IsProtected();
	}
	
	public void SetHidden(bool b)
	{
		flagHidden = b;
		if (null != goCharacter)
		{
			goCharacter.SetInvisible(b);
			if (null != goHidden)
				goHidden.SetInvisible(!b);
		}
	}


	/// <summary>
	/// Returns the value of the attribute to be used in a damage calculation. 
	/// This could be a different attribute then Atk or Pow if the character is cast by a character class or item that does.
	/// </summary>
	public int GetDamageAttrib()
	{
		// Priest classes always scale from ATK, even with a staff. Any other staff wielder uses
		// POW. A character with no weapon catalog uses the higher of POW and ATK, and ATK wins
		// ties.
		if (ClassId.CLASS_PRIEST == classId || ClassId.CLASS_SHADOW_PRIEST == classId)
			return Attributes.ATK;

		if (GetWpnCatalogId() == Item.CATALOG_ID_STAFFS)
			return Attributes.POW;

		if ((GetWpnCatalogId() == Item.CATALOG_ID_NONE) && (GetPow() > GetAtk()))
			return Attributes.POW;
		
		return Attributes.ATK; 
	}
	

	public int CalcTrainingFee()
	{
		// The fee is 110 per cent of the experience still missing, plus a tenth of that per level
		// above 1; the result is at least 1. For example, level 5 with 40 exp gives (60*11)/10 =
		// 66, then 66 + 6*4 = 90. With 100 or more exp the base is zero or negative, and the fee
		// is 1.
		int fee = ((GetExpForNextLvl() - GetExp())  * 11) / 10;
		fee += (fee / 10) * (GetLvl() - 1);
		return Mathf.Max(1, fee);
	}
	
	public void Activate(TileGrid tileGrid, Coord pos)
	{
		try
		{
			// Creates the sprites on first activation. An exception anywhere in placement is
			// caught and discarded.
			if (null == goCharacter)
				CreateGameObjects(filename);

			SetXY(pos.GetX(), pos.GetY());
			goCharacter.SetTileGrid(tileGrid);
			SetActive(true);
	    }
		catch {}
	} // func
	
	public void SetXY(int x, int y)
	{
		if (null != goCharacter)
			goCharacter.SetXY(x, y);
	}
	

	public void MoveTo(int x, int y, float speed)
	{		
		// A non-ally move clears the SPM attack range tiles shown on the grid.
		if (!IsAlly())
			mReg.mat.RemoveRangeTilesSPMAttack();

		// In hurry-up mode the character jumps straight to the tile instead of walking there.
		if (mReg.game.IsHurryUp())
			goCharacter.SetXY(x, y);
		else
			goCharacter.MoveToXY(x, y, speed);
	} // func
	

	public void MoveTo(Coord moveToPos, float speed, CoordList walkableTiles)
	{
		// Returns early when the character already stands on the target tile. No callback fires in
		// that case.
		if (GetXY().Equals(moveToPos)) // already at the moveto location, due to knights leadership. do nothing
			return;

		// The hurry-up jump skips the walkability and path checks and does not call CallbackMoved.
		// Only the animated path below reports back through mReg.action.
		if (mReg.game.IsHurryUp())
		{
			goCharacter.SetXY(moveToPos.GetX(), moveToPos.GetY());
		}
		else
		{
			// An unwalkable target or a missing path aborts silently, and CallbackMoved is never
			// called.
			if (!mReg.tileGrid.IsWalkable(moveToPos.GetX(), moveToPos.GetY()))
				return;
				
			CoordList path = walkableTiles.GetWalkingPath(GetXY(), moveToPos, CoordList.NO_STEP_LIMIT);
			if (null == path)
				return;
	
			goCharacter.MoveAlongPath(path, speed, new GUICallbackDelegate(CallbackMoved));
		} // else
	} // func
	

	public void CallbackMoved(int dummy)
	{
		// called at the end of walk movement sequence
		mReg.action.CallbackMoved(this);
	} // func


	public void HalfStepTo(int x, int y)
	{
		goCharacter.HalfStepTo(x, y);
	}


	public int GetX()
	{
		// The position is read from the character sprite, so position queries need the game
		// objects to exist.
		return goCharacter.GetX();
	}


	public int GetY()
	{
		 return goCharacter.GetY();
	}
	
	public Coord GetXY()
	{
		return goCharacter.GetXY();
	}
	
	
	public Transform GetTransform()
	{
		return goCharacter.transform;
	}
	
	
	public bool IsInMovRange(Coord position)
	{
		if (GetDistance(position) > GetMovRange())
			return false;

		return true;	
	} // func
	
	public int GetMovRange()
	{
		// A rabbit-run character gains 2 movement below 33 per cent HP and 1 below 70 per cent.
		// For example, a base range of 4 becomes 6 at 20 per cent HP.
		if (HasClassAbility(ClassAbility.RABBIT_RUN))
		{
			if (GetHPPercent() < HP_LOW_ALERT_PER_CENT) 
				return (movRange + 2);
			else
			if (GetHPPercent() < HP_WOUNDED_PER_CENT)
				return (movRange + 1);
			else
				return movRange;
		}
		else
			return movRange;
	} // func
	
	
	public int GetDistance(Coord position)
	{
		return goCharacter.GetXY().GetDistance(position);
	} // func
	
	public int GetDistance(int x, int y)
	{
		return goCharacter.GetXY().GetDistance(x, y);
	} // func
	

	public int GetDistance(Char chr)
	{
		return GetDistance(chr.GetXY());
	} // func
	

	public bool IsInAttackRange(Coord position)
	{
		return ActRng.IsInRange(GetXY(), position, rangeType);
	} // func
	
	
	public bool IsInAttackRange(Char chr)
	{
		return ActRng.IsInRange(GetXY(), chr.GetXY(), rangeType);
	} // func
	
	
	public bool IsInThreatRange(Coord coord)
	{
		if (null == coord)
			return false;
			
		// Threat covers every tile the character could move to and then attack. For example,
		// movement 4 plus a maximum attack range of 2 threatens tiles up to distance 6.
		if (GetDistance(coord) <= (GetMovRange() + ActRng.GetMaxRange(GetRangeType())))
			return true;
		else
			return false;
	}
	
    
	public int GetNoOfTimesDefeated()
	{
	    return noOfTimesDefeated;
	}
	
    
	public void SetNoOfTimesDefeated(int amount)
	{
	    noOfTimesDefeated = amount;
	}


	// AI methods _____________________________________________________________________________________________
	
	public void ResetAI()
	{
		// Only the path and the target are cleared; the waypoints and the courier target are kept.
		ai_walkingPath = null;
		ai_posTarget = null;
	} // func

	
	public void SetAIRole(int value)
	{
	    ai_role = value;
	}


	public int GetAIRole()
	{
	    return ai_role;
	}

	
	public int GetAIActionType()
	{
		return ai_actionType;
	}
	

	public void SetAIActionType(int type)
	{
		ai_actionType = type;
	}


	public CoordList GetAIWalkingPath()
	{
		return ai_walkingPath;
	}
	
	
	public void SetAIWalkingPath(CoordList wp)
	{
		ai_walkingPath = wp;
	} // func
	
	
	public Coord GetAIPosTarget()
	{
	    return ai_posTarget;
	}
	
	
	public void SetAIPosTarget(Coord pos)
	{
	    ai_posTarget = pos;
	}
	

	public int GetAIVictimtHpAfterSimulatedAttack()
	{
		return ai_victimHpAfterSimulatedAttack;
	}
	
	
	public void SetAIVictimHpAfterSimulatedAttack(int value)
	{
		ai_victimHpAfterSimulatedAttack = value;
	}


	public Coord GetAICourierTarget()
	{
		return ai_courierTarget;
	}


	public void SetAICourierTarget(Coord ai_courierTarget)
	{
		this.ai_courierTarget = ai_courierTarget;
	}


	public Coord GetAIWaypoint1()
	{
		return ai_waypoint1;
	}
	
	
	public void SetAIWaypoint1(Coord waypoint)
	{
		ai_waypoint1 = waypoint;
	} // func

	
	public Coord GetAIWaypoint2()
	{
		return ai_waypoint2;
	}
	
	
	public void SetAIWaypoint2(Coord waypoint)
	{
		ai_waypoint2 = waypoint;
	} // func

	
	// END AI methods ___________________________________________________________________________________________

	
	// AI and movement methods _________________________________________________________________________________


	public void ExecutePendingMoveImmediately()
	{
		goCharacter.ExecuteActiveMovementImmediately();
	}
	
	
	public bool IsBusy()
	{
		return goCharacter.IsBusy();
	}


	/// <summary>
    /// Used to show the character on display (when players hover over the portrait) in character selection views.
    /// </summary>
	public void SetActive(bool flag)
	{
		try
		{
			// Any exception, including a missing sprite, is caught and discarded, so this is a
			// no-op for characters without game objects.
			goCharacter.gameObject.SetActive(flag);
		}
		catch {}
	}


	public void DeactivateHitpoints(bool flag)
	{
		try
		{
			if (null != fontHP)
				fontHP.SetActive(!flag);
		}
		catch {}
	}
	
	
	public void Discard()
	{
		// Each destroy has its own try, so one failing sprite does not stop the others from being
		// destroyed. The references are not cleared afterwards.
		if (null != goCharacter)
		{
			try { goCharacter.Destroy(); } catch {}
		}
		if (null != goFlag)
		{
			try { goFlag.Destroy(); } catch {}
		}
		if (null != goCondition)
		{
			try { goCondition.Destroy(); } catch {}
		}
		if (null != goJoinsIfSurvives)
		{
			try { goJoinsIfSurvives.Destroy(); } catch {}
		}
		if (null != fontHP)
		{
			try { fontHP.Destroy(); } catch {}
		}
		if (null != goHidden)
		{
			try { goHidden.Destroy(); } catch {}
		}
	}

	public bool IsStealthClass()
	{
		// Returns true for exactly the classes that get a hidden marker sprite.
		if (classId == ClassId.CLASS_ASSASSIN ||
			classId == 1 ||
			classId == 50 ||
			classId == ClassId.CLASS_SPIDER ||
			classId == ClassId.CLASS_SPIDER_BLACK)
				return true;

		return false;
	}


    public static int GetSilver()       
    { return silver; }
    

    public static void SetSilver(int amount)
    {
    	silver = amount;
    	// Negative results are clamped to zero. For example, AddSilver(-50) with a balance of 30
    	// leaves 0.
    	if (silver < 0)
    		silver = 0;
    }
    

    public static void AddSilver(int amount)
    {
    	silver += amount;
    	if (silver < 0)
    		silver = 0;
    }


	public int GetGender()
    { return gender; }


    public void SetRace(int theRace)
    { race = theRace; }
    

    public int GetRace()
    { return race; }
    
    
    public void SetKeyChar(bool flag)
    { flagKeyChar = flag; }
    
    
    public bool IsKeyChar()
    { return flagKeyChar; }
    
    
    public bool IsSummoned()
    { return flagSummoned; }


    public void SetHireFee(int amount)
    { hireFee = amount; }


    public int GetHireFee()
    { return hireFee; }


    /// <summary>
    /// Heals the character for full hp and sp.
    /// Removes all temporary buffs and ailments that have been applied.
    /// </summary>
    public void Rest()
    { 
    	// Buffs and conditions are cleared before HP and MP are refilled. As a result, SetHP runs
    	// with the berserker state already cleared and sets it from full HP.
    	mReg.buffList.RemoveBuffs(this);
    	RemoveAllConditions();
    	SetHP(GetHPMax()); 
    	SetMP(GetMPMax());
    	SetTurnsStillKnockedOut(0);
    	SetAgg(0);
    	SetHidden(false);
		canLootChest = true;
    	// SetFinishedTurn does nothing when there is no character sprite, so the turn flag is not
    	// reset for characters without game objects.
    	SetFinishedTurn(false);
    	pendingHPLoss = 0;
    	statDamageThisTurn = 0;
    }


    public void SetFaction(int faction)
    { 
    	this.faction = faction;
    	// Repaints the flag for the new faction, using the active or inactive set that matches the
    	// current turn state.
    	if (HasFinishedTurn())
    		SetFrameSequenceInactive();
    	else
    		SetFrameSequenceActive();
    }


    public int GetFaction()
    {
    	return faction;
    }
    

    public bool IsEnemy()
    {
    	return (faction == Faction.ENEMY) ? true : false;
    }
    

    public bool IsAlly()
    {
    	return (faction == Faction.ALLY) ? true : false;
    }
    

    public bool IsNeutral()
    {
    	return (faction == Faction.NEUTRAL) ? true : false;
    }
    

    public bool IsActionInvokedFromPool()
    { return flagActionInvokedFromPool; }


    public void SetActionInvokedFromPool(bool flag)
    { flagActionInvokedFromPool = flag; }
    

    public bool IsPoolCharacter()
    { return flagPoolCharacter; }
   
   
   	public bool IsInPool() 
   	{
   		Char chr = null;
   		// Neutral characters are never looked up, so they always return false. The lookup is by
   		// first name in the pool that matches the faction.
   		if (IsAlly())
   			chr = mReg.allyPool.GetCharByName(GetFirstName());
   		if (IsEnemy())
   			chr = mReg.enemyPool.GetCharByName(GetFirstName());
   			
   		if (null == chr)
   			return false;
   		else
   			return true;
   	} // func

    
    public void SetPoolCharacter(bool flagPoolCharacter)
    { this.flagPoolCharacter = flagPoolCharacter; }


    public bool HasFinishedTurn()
    {
    	return flagHasFinishedTurn;
    }
    
    /// <summary>
    /// Sets the frame sequence and play back speed for the object's 2D animations, 
    /// to visually indicate whether the character has completed or is active within a turn.
    /// </summary>
    public void SetFinishedTurn(bool b)
    {
        // Without a character sprite this returns before storing the flag, so the turn state only
        // changes for characters that have game objects.
        if (null == goCharacter)
        	return;
    
    	flagHasFinishedTurn = b;
    	if(b == true)
		{
    		SetFrameSequenceInactive();
			// Finishing the turn also clears the damage counted for this turn.
			statDamageThisTurn = 0;
		}
    	else
    		SetFrameSequenceActive();
    }


	public void SetCharBlockedForThisTurn()
	{
		// Marks the turn as finished without changing the sprites or clearing this turn's damage.
		flagHasFinishedTurn = true;
	}
	
	
    public string GetFirstName()
    {
    	return firstName;
    }
    

	public void SetFirstName(string name)
    {
    	firstName = name;
    	// Locks the name in NameDB under the current gender, so gender must be set before this is
    	// called.
    	NameDB.LockUniqueName(GetGender(), name);
    }    
	
	
	public void SetDisplayName(string name)
	{
		// A display name equal to the first name is stored as empty, so GetDisplayName falls back
		// to the first name. firstName must already be set.
		if (firstName.Equals(name))
			displayName = string.Empty;
		else	
			displayName = name;
	}


	public string GetDisplayName()
	{
		if (displayName.Equals(string.Empty))
			return firstName;
		else
			return displayName;
	}


    public string GetClassName()
    {
    	return className;
    }


	/// <summary>
    /// Returns the type of weapon this character has equipped.
    /// </summary>
    public byte GetWpnTypeEquipped()
    {
    	return equipment[ItemInventory.SLOT_WEAPON].type;
    }


	/// <summary>
    /// Returns the type of armor this character has equipped.
    /// </summary>
    public byte GetArmorTypeEquipped()
    {
    	return equipment[ItemInventory.SLOT_ARMOR].type;
    }
	

    /// <summary>
    /// Returns the catalog id of the weapon this character can equip.
    /// </summary>
	public byte GetWpnCatalogId()
	{
		return wpnCatalogId;
	}
	

	public byte[] GetWpnCatalog()
	{
		return Item.CATALOG[(int) wpnCatalogId];
	}
	

	public byte GetArmorCatalogId()
	{
		return armorCatalogId;
	}
	
	
	public byte[] GetArmorCatalog()
	{
		return Item.CATALOG[(int) armorCatalogId];
	}


    private void SetLvl(int l)
    {
    	lvl = l;
    }
    

    public int GetLvl()
    {
    	return lvl;
    }
    
    
	public void SetExp(int e)
	{
		// At or above the campaign's maximum level, experience is always stored as 0. Negative
		// values are clamped to 0.
		if (lvl >= mReg.game.Cmp().maxLvlUnits)
		{
			exp = 0;
			return;
		}
			
		if (e < 0)
			exp = 0;
		else
			exp = e;
	}
	
	public bool CanWearAmulet()
	{
		// Beasts cannot wear amulets, except the spider, bear, wolf and boar classes listed here.
		// Boots are refused to every beast.
		if (GetRace() == Race.BEAST && 
			ClassId.CLASS_SPIDER != GetClassId() && 
			ClassId.CLASS_SPIDER_BLACK != GetClassId() && 
			ClassId.CLASS_BEAR != GetClassId() && 
			ClassId.CLASS_BEAR_BLACK != GetClassId() && 
			ClassId.CLASS_WOLF != GetClassId() && 
			ClassId.CLASS_BOAR != GetClassId())
			return false;
		return true;
	}
	
	public bool CanWearBoots()
	{
		if (GetRace() == Race.BEAST)
			return false;
		return true;
	}
	
	/// <summary>
	/// Returns whether this hero is mature enough to be trained by another in the same party.
	/// </summary>
	public string CanBeTrained()
	{
		// Returns an empty string when training is allowed and otherwise the first reason that
		// fails, checked in this order. As a side effect it stores the trainer that GetTrainer
		// returns.
		string txt = string.Empty;
		if (!IsAlly())
		{
			txt = "You can train Ally characters only.";
			return txt;
		}
		if (!mReg.cmps.IsCampScenario(mReg.sm.GetScenId()))
		{
			txt = "Training can be done in the Ally camp only.";
			return txt;
		}
		if (GetLvl() >= mReg.game.Cmp().maxLvlUnits)
		{
			txt = "Maximum level reached.";
			return txt;
		}
		int minMaxLvl = GetLvl();
		// The trainer is the highest-level ally with the same weapon and armor catalogs. Without
		// one, the limit is the character's own level, so the check below fails. For example,
		// level 5 with a level-8 trainer passes this check.
		chrTrainer = mReg.allyPool.GetMaxLvlChr(GetWpnCatalogId(), GetArmorCatalogId());
		if (null != chrTrainer)
			minMaxLvl = chrTrainer.GetLvl();
		if (GetLvl() >= minMaxLvl)
		{
			txt = "Training is limited to the level of your highest-level character " +
				  "with the same weapon and armor type (currently Lv." + minMaxLvl + ").";
			return txt;
		} // if
		if (GetSilver() < CalcTrainingFee())
		{
			txt = "Not enough silver.";
			return txt;
		}

		return string.Empty;
	} // func
	
	
	public Char GetTrainer()
	{
		return chrTrainer;
	}
	
	
	public int GetExp()
	{
		return exp;
	}
	
	
	public int GetExpTotal()
	{
		// Assumes 100 exp per level, matching GetExpForNextLvl. For example, level 3 with 40 exp
		// gives 240.
		return (exp + (100 * (lvl - 1)));
	}
	
	
	public int GetExpForNextLvl()
	{
		return 100;
	}
	
	
	public void ForceLvlUp(int newLvl)
	{
		// Focus points are credited before the level-delta check. Attribute gains are then applied
		// once for all levels gained.
		focus.IncPoints(Focus.GetPointsForLevelUp(GetLvl(), newLvl));
		int lvlDelta = (newLvl - GetLvl());
		if (lvlDelta <= 0)
			return;
		
		SetLvl(GetLvl() + lvlDelta);
		Attributes lvlUpAttributes = CharFactory.GetClassTemplate(mReg, templateId).lvlUpAttributes;
		ApplyAttributeChanges(lvlUpAttributes, lvlDelta);
	} // func
	
	
	public bool CheckLvlUp()
	{
		if (exp >= GetExpForNextLvl())
			return true;

		return false;
	}
	
	
	public void DoLvlUp(bool flagPaint)
	{
		if (!CheckLvlUp())
			return;
		
		focus.IncPoints(Focus.GetPointsForLevelUp(GetLvl(), GetLvl() + 1));
		// The level rises before the experience is reduced. If the new level reaches the campaign
		// maximum, SetExp stores 0 instead of the remainder. Otherwise, for example, 250 exp
		// becomes 50. Only one level is gained per call, so CheckLvlUp may still be true
		// afterwards.
		SetLvl(GetLvl() + 1);
		SetExp(GetExp() % GetExpForNextLvl());
		Attributes lvlUpAttributes = CharFactory.GetClassTemplate(mReg, templateId).lvlUpAttributes;
		ApplyAttributeChanges(lvlUpAttributes, 1);
	} // func
	
	
	public void ApplyAttributeChanges(Attributes attribDelta, int lvlDelta)
	{
		SetHPMax(GetHPMax()					+ attribDelta.GetHPMax() 		* lvlDelta);
		SetHPRegen(GetHPRegen()				+ attribDelta.GetHPRegen() 		* lvlDelta);
		SetMPMax(GetMPMax()					+ attribDelta.GetMPMax()		* lvlDelta);
		SetMPRegen(GetMPRegen()				+ attribDelta.GetMPRegen() 		* lvlDelta);
		SetAtk(GetAtk()						+ attribDelta.GetAtk()			* lvlDelta);
		SetPow(GetPow()						+ attribDelta.GetPow()			* lvlDelta);
		SetDefPhy(GetDefPhy()				+ attribDelta.GetDefPhy()		* lvlDelta);
		SetDefMag(GetDefMag()				+ attribDelta.GetDefMag()		* lvlDelta);
		SetDefBow(GetDefBow()				+ attribDelta.GetDefBow()		* lvlDelta);
		SetCritChance(GetCritChance()		+ attribDelta.GetCritChance()	* lvlDelta);
		// Reads the movRange field directly rather than GetMovRange, so the rabbit-run HP bonus is
		// not added into the stored range.
		SetMovRange(movRange 				+ attribDelta.GetMovRange()		* lvlDelta);
		SetRetaliate(GetRetaliate()			+ attribDelta.GetRetaliate()		* lvlDelta);
		SetLuck(GetLuck()					+ attribDelta.GetLuck()			* lvlDelta);
		SetXPBonus(GetXPBonus()				+ attribDelta.GetXPBonus()		* lvlDelta);
	} // func
	
	public byte GetClassId()
	{ return classId; }
	
	public int GetClassOrder()
	{ return (int) classId; }
	
	public byte GetTemplateId()
	{ return templateId; }
	
	public byte GetClassAbility()
	{ return classAbility; }


	public string GetClassAbilityName()
	{
		return ClassAbility.GetName(classAbility);
	}
	
	public string GetClassAbilityDescription()
	{
		return ClassAbility.GetDescription(classAbility);
	}


	public bool HasClassAbility(byte ability)
	{
		if (classAbility == ability)
			return true;
				
		// An ability also counts when any equipped item grants it.
		for (int i = 0; i < equipment.Length; i++)
			if (null != equipment[i])
				if (equipment[i].classAbility == ability)
					return true;
				
		return false;
	} // func
	
	
	/*
		Spells and Magical Abilities START
	*/
	public void SetSPMUsed(SPM spm)
	{ 
		spmUsed = spm;
		
		// Passing null clears both the used-SPM text and the cursor text. A non-null SPM sets the
		// cursor text only for allies.
		if (null == spm)
		{
			mReg.game.SetTextUsedSPM(string.Empty);
			mReg.cursor.SetText(string.Empty);
		}
		else
		{
			mReg.game.SetTextUsedSPM(spm.GetName(this));
			if (IsAlly())
				mReg.cursor.SetText(spm.GetCursorText(this));
		}
	} // func
	
	
	public SPM GetSPMUsed()
	{ return spmUsed; }
	
	
	public SPMMiniList GetSPMMiniList()
	{ return spmMiniList; }
	
	
	public int GetSPMAvailable()
	{
		// A silenced character has no SPMs available. Otherwise this counts the list entries whose
		// required level has been reached, whatever their MP cost.
		if (IsSilenced())
			return 0;
			
		int count = 0;
		FlexList spmMiniList = GetSPMMiniList();
		for (int i=0, n=spmMiniList.Count; i<n; i++)
		{
			SPMMini spmMini = (SPMMini) spmMiniList[i];
			if (GetLvl() >= spmMini.reqLvl)
				count ++;
		} // for i
		
		return count;
	} // func
	

	public bool CanUseSPM()
	{
		if (IsSilenced())
			return false;
			
		FlexList spmMiniList = GetSPMMiniList();
		for (int i=0, n=spmMiniList.Count; i<n; i++)
		{
			SPMMini spmMini = (SPMMini) spmMiniList[i];
			// True on the first entry that is unlocked by level and affordable with the current
			// MP.
			if ((GetLvl() >= spmMini.reqLvl) && (spmMini.GetMP(this) <= GetMP()))
				return true;
		} // for i
	
		return false;
	} // func
	

	public bool CanUseSPM(int spmId)
	{
		if (IsSilenced())
			return false;
		
		FlexList spmMiniList = GetSPMMiniList();
		for (int i=0, n=spmMiniList.Count; i<n; i++)
		{
			SPMMini spmMini = (SPMMini) spmMiniList[i];
			// Only the first entry with a matching id is checked; its level and MP decide the
			// result.
			if (spmMini.spmId == spmId)
				if ((GetLvl() >= spmMini.reqLvl) && (spmMini.GetMP(this) <= GetMP()))
					return true;
				else
					return false;
		} // for i
	
		return false;
	} // func
	
	
	public bool CanUseSPMForTargetType(int targetType)
	{
		if (IsSilenced())
			return false;
			
		FlexList spmMiniList = GetSPMMiniList();
		for (int i=0, n=spmMiniList.Count; i<n; i++)
		{
			SPMMini spmMini = (SPMMini) spmMiniList[i];
			SPM spm = spmMini.GetSPM();
			// Level and MP are checked the same way as in CanUseSPM, but the MP cost comes from
			// the SPM rather than from the list entry.
			if ((spm.GetTargetType() == targetType) && (GetLvl() >= spmMini.reqLvl) && (spm.GetMP(this) <= GetMP()))
				return true;
		} // for i
	
		return false;
	} // func
	
	
	public bool CanUseSPMForRange0()
	{
		if (IsSilenced())
			return false;
		
		FlexList spmMiniList = GetSPMMiniList();
		for (int i=0, n=spmMiniList.Count; i<n; i++)
		{
			SPMMini spmMini = (SPMMini) spmMiniList[i];
			SPM spm = spmMini.GetSPM();
			if ((spm.GetRangeType(this) == 0) && (GetLvl() >= spmMini.reqLvl) && (spm.GetMP(this) <= GetMP()))
				return true;
		} // for i
	
		return false;
	} // func
	/*
		Spells and Magical Abilities END
	*/	
	
	public int IsOptimized()
	{
		// If all four slots still hold the same type and level as at the last check, the cached
		// result is returned without asking mReg.items.
		if (cacheType0 == equipment[ItemInventory.SLOT_WEAPON].type && cacheLvl0 == equipment[ItemInventory.SLOT_WEAPON].lvl &&
			cacheType1 == equipment[ItemInventory.SLOT_ARMOR].type  && cacheLvl1 == equipment[ItemInventory.SLOT_ARMOR].lvl &&
			cacheType2 == equipment[ItemInventory.SLOT_AMULET].type && cacheLvl2 == equipment[ItemInventory.SLOT_AMULET].lvl &&
			cacheType3 == equipment[ItemInventory.SLOT_BOOTS].type && cacheLvl3 == equipment[ItemInventory.SLOT_BOOTS].lvl)
		{
			return flagIsOptimizedCache;
		}

		bool flagOptimized = mReg.items.IsOptimizedBestStats(this);

		// Stores 0 for optimized and 1 for not optimized, then records the current equipment so
		// the next call can use the cache.
		flagIsOptimizedCache = (flagOptimized ? 0 : 1);
		cacheType0 = equipment[ItemInventory.SLOT_WEAPON].type;  cacheLvl0 = equipment[ItemInventory.SLOT_WEAPON].lvl;
		cacheType1 = equipment[ItemInventory.SLOT_ARMOR].type; cacheLvl1 = equipment[ItemInventory.SLOT_ARMOR].lvl;
		cacheType2 = equipment[ItemInventory.SLOT_AMULET].type; cacheLvl2 = equipment[ItemInventory.SLOT_AMULET].lvl;
		cacheType3 = equipment[ItemInventory.SLOT_BOOTS].type; cacheLvl3 = equipment[ItemInventory.SLOT_BOOTS].lvl;
		
		return flagIsOptimizedCache;
	}
	
	public void ResetIsOptimizedCache()
	{
		// Setting the weapon cache type back to 128 is enough to make the next IsOptimized call
		// run the full check.
		cacheType0 = 128; cacheLvl0 = 0;
	}
	// Returns null if not equipped, does not return backpack unit
	public Item GetEquippedItem(byte itemCatalogId)
	{
		// A catalog id with no matching slot gives a negative slot and returns null. An empty slot
		// also returns null.
		int slot = mReg.items.GetItemSlotForCatalogId(itemCatalogId);
		if (slot < 0)
			return null;
		
		if (equipment[slot].type == Item.TYPE_NONE)
			return null;
		
		return mReg.items.GetItem(equipment[slot].type, equipment[slot].lvl);
	}
	
	public Item GetEquippedItemInSlot(int slotId)
	{
		if (slotId < 0)
			return null;
		if (equipment[slotId].type == Item.TYPE_NONE)
			return null;
		
		return mReg.items.GetItem(equipment[slotId].type, equipment[slotId].lvl);
	}

	public int CountMissingEquipment()
	{
		int missingEquip = 0;
		// Weapon and armor gaps count 2 each, while amulet and boots gaps count 1 and only where
		// this character may wear them. The total runs from 0 to 6.
		if (wpnCatalogId != Item.CATALOG_ID_NONE && equipment[ItemInventory.SLOT_WEAPON].type == Item.TYPE_NONE)
			missingEquip += 2;
		if (armorCatalogId != Item.CATALOG_ID_NONE && equipment[ItemInventory.SLOT_ARMOR].type == Item.TYPE_NONE)
			missingEquip += 2;
		if (CanWearAmulet() && equipment[ItemInventory.SLOT_AMULET].type == Item.TYPE_NONE)
			missingEquip += 1;
		if (CanWearBoots() && equipment[ItemInventory.SLOT_BOOTS].type == Item.TYPE_NONE)
			missingEquip += 1;

		return missingEquip;
	}


	public int GetEliteLvl()
	{ return eliteLvl; }


	public void SetEliteLvl(int newLvl)
	{ eliteLvl = newLvl; }
} // class
