/*
 * Describes one scripted rule. It pairs an EVT_ trigger code with an ACTION_ code and the
 * parameters that action needs: a character name, a number, two coordinates and a string table.
 * Parameters an action does not use are filled with the IGNORE_ values. Every field is set once in
 * the constructor and only read afterwards, except the fired flag. That flag starts false and
 * changes only through SetFired.
 */
using UnityEngine;

public class GameEvent {

	public const int EVT_NEW_SCENARIO = 1;
	public const int EVT_KILLED = 2;
	public const int EVT_TURN_ENDED = 3;
	public const int EVT_SCENARIO_WON = 4;
	public const int EVT_SCENARIO_LOST = 5;
	public const int EVT_POOL_CONQUERED = 6;
	public const int EVT_TURN_STARTED = 7;

	public const int ACTION_NONE = 0;

	public const int ACTION_SCEN_WON = 1;
	public const int ACTION_SCEN_WON_AFTER_POSITION_REACHED = 2;

	public const int ACTION_SCEN_LOSS = 3;
	public const int ACTION_TALK = 4;
	public const int ACTION_TALK_AFTER_POSITION_REACHED = 5;
	public const int ACTION_SCEN_LOSS_AFTER_POSITION_REACHED = 6;
	public const int ACTION_SCEN_LOSS_ALL_DEFEATED = 7;

	public const int ACTION_SET_POOL_FLAG = 10;
	public const int ACTION_SET_POOL_FLAG_AFTER_POSITION_REACHED = 11;

	public const int ACTION_SET_ELITE_LVL_AFTER_POSITION_REACHED = 12;

	public const int ACTION_DISABLE_ALLY = 19;
	public const int ACTION_ACTIVATE_ALLY = 20;
	public const int ACTION_ACTIVATE_ENEMY_OR_NEUTRAL = 21;
	public const int ACTION_DEACTIVATE_CHAR = 22;
	public const int ACTION_SET_CURSOR = 23;

	public const int ACTION_SPAWN_RANDOM_ALLY = 25;
	public const int ACTION_SPAWN_RANDOM_ENEMY = 26;
	public const int ACTION_ACTIVATE_RANDOM_ALLY = 27;
	public const int ACTION_ADD_OUTPOST_ALLY = 28;
	public const int ACTION_ADD_OUTPOST_ENEMY = 29;
	public const int ACTION_MARK_AS_HUNTED = 30;
	public const int ACTION_SET_COURIER_POS = 31;

	public const int ACTION_SET_HP = 32;
	public const int ACTION_SET_WAYPOINTS = 33;
	public const int ACTION_SET_BUFF = 34;

	public const int ACTION_DECLARE_WAR = 40;
	public const int ACTION_DECLARE_PEACE = 41;

	public const int ACTION_ADD_ITEM_TO_INVENTORY = 50;
	public const int ACTION_EQUIP_ITEM = 51;
	public const int ACTION_ADD_SILVER = 52;
	public const int ACTION_FORCE_SET = 53;
	public const int ACTION_ADD_HIRABLE_MERC = 54;
	public const int ACTION_SET_KEY_FLAG = 55;

	public const int ACTION_HINTS = 90;
	public const int ACTION_FORCE_END_TURN = 91;
	public const int ACTION_START_NEXT_SCENARIO = 92;
	
	
	/// <summary>
	/// Sentinel values to pass for parameters that a given action does not use.
	/// </summary>
	public const int IGNORE_NUMBER = -1;
	public const string IGNORE_STRING = "";
	/// <summary>
	/// A const of an array type can only hold null, so null is the sole value this sentinel can
	/// take.
	/// </summary>
	public const string[,] IGNORE_DATA_ARRAY = null;

	public static Coord IGNORE_COORD = new Coord (0, 0);

	
	private int eventType;
	private int actionType;
	private string affectedChar;

	private int number;
	private Coord coord;
	private Coord coord2;

	/// <summary>
	/// Holds whatever table the constructor received as its conversation argument. GetDataArray
	/// returns that same array reference, so changes made through it are seen by this event.
	/// </summary>
	private string[,] dataArray;


	private bool flagFired;


	public GameEvent( int eventType, int actionType, string affectedChar, int number, Coord coord, Coord coord2, string[,] conversation )
	{
		this.eventType = eventType;
		this.actionType = actionType;
		this.affectedChar = affectedChar;
		this.number = number;
		this.coord = coord;
		this.coord2 = coord2;
		this.dataArray = conversation;

		flagFired = false;
	}



	public int GetEventType()
	{
		return eventType;
	}

	public int GetActionType()
	{
		return actionType;
	}

	public string GetCharName()
	{
		return affectedChar;
	}

	public int GetNumber()
	{
		return number;
	}

	public Coord GetCoord()
	{
		return coord;
	}

	public Coord GetCoord2()
	{
		return coord2;
	}

	public string[,] GetDataArray()
	{
		return dataArray;
	}


	/// <summary>
	/// Nothing in this class reads the flag. It exists only so callers can record and later query
	/// their own state through SetFired and IsFired.
	/// </summary>
	public void SetFired(bool flag)
	{
		flagFired = flag;
	}

	public bool IsFired()
	{
		return flagFired;
	}

}
