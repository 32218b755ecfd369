/*
 * Gathers game-wide values and identifiers in one place: layout numbers, tap timings, movement
 * speeds, colour and sound codes, and file names. Almost every member is a compile-time constant,
 * so code built against it embeds the value itself. The one static field is read at run time
 * instead.
 */
using UnityEngine;

public class GameConfiguration
{
	public const string GAME_ID = "TaM";
	public const int MAX_LOCAL_SAVES = 90;

	/// <summary>
	/// Static rather than const, so it can be reassigned while the game runs, and every reader sees
	/// the current value rather than one fixed when it was compiled.
	/// </summary>
	public static int DEF_MAX_CHAR_POOL_SIZE = 48;


	public const int SELL_PER_CENT = 20;

	public const string GAME_VERSION =  "1.9.4";


	/// <summary>
	/// The very long threshold is larger than the long one, so a press held past 0.9 has also
	/// passed 0.52. Code checking both must test the longer one first to tell them apart.
	/// </summary>
	public const float LONG_TAP_TIMER = 0.52f;
	public const float VERY_LONG_TAP_TIMER = 0.9f;
	
	public const float BATTLEFIELD_WIDTH = 0.865f;
	public const float BATTLEFIELD_Y = 0.1f;

	public const int NO_FREE_TO_PLAY = 8;

	public const float CHAR_SCALE = 1f;
	public const float GLOBAL_FONT_BASIC_SCALE = 1.1f;
	

	public const int NEXT_ALLY_DELAY = 450;
		
	/// <summary>
	/// Colour codes run from 0 to 10. COLOR_ITEM_PURPLE reuses 4, the value of COLOR_BLACK, so the
	/// two cannot be told apart once stored as an int.
	/// </summary>
	public const int COLOR_WHITE = 0;
	public const int COLOR_BLUE = 1;
	public const int COLOR_RED = 2;
	public const int COLOR_TEXT = 3;
	public const int COLOR_BLACK = 4;
	public const int COLOR_GREY = 5;
	public const int COLOR_GREEN = 6;
	public const int COLOR_PURPLE = 7;
	public const int COLOR_GREY_DARK = 8;
	public const int COLOR_HUD = 9;

	public const int COLOR_ITEM_PURPLE = 4;
	
	public const int COLOR_PURPLE_LIGHT = 10;



	public const float CHAR_MOVE_SPEED = 0.16f;
	public const float CHAR_HALF_STEP_SPEED = 0.3f;
	
	public const float CHAR_CHARGE_SPEED = 0.03f;

	public const float CURSOR_MOVE_SPEED = 0.105f;
	
	public const float CAMERA_SCROLL_SPEED_FAST = 0.014f;

	public const bool AGGRESSIVE_PLAYSTYLE = true;
	

	public const float BUTTON_RIGHT_X = 0.8665f;
	public const float BUTTON_RIGHT_Y = 0.866f;

	public const float BUTTON_LEFT_X = 0.001f;
	public const float BUTTON_LEFT_Y = 0.866f;
	
	

	//Save-game-States
	public const string DEF_SAVE_GAME_OLD_FORMAT = "TM_01";
	public const string DEF_SAVE_GAME_NEW_FORMAT = "TM_02";
	


	//Scenario IDs
	public const int DEF_SCENARIO_CAMP = 0;

	

	//Music
	public const string SOUND_GAME_MUSIC_DIALOG = "/game_music_dialog.mp3";
	/// <summary>
	/// The music paths start with a slash, as do IMG_ELITE and IMG_TRANSPARENT_TILE, while the
	/// other image names do not. Anything that joins these to a folder path has to handle both
	/// forms.
	/// </summary>
	public const string SOUND_GAME_MUSIC_BATTLE1 = "/game_music_battle1.mp3";
	public const string SOUND_GAME_MUSIC_BATTLE2 = "/game_music_battle2.mp3";

	//Sound
	public const byte SOUND_NONE = 0;
	/// <summary>
	/// Sound codes run without gaps from 0 to 40, with 0 reserved for SOUND_NONE, so all of them
	/// fit a 41-entry table indexed by code.
	/// </summary>
	public const byte SOUND_SLASH = 1;
	public const byte SOUND_ARROW = 2;
	public const byte SOUND_THUNDER = 3;
	public const byte SOUND_FIRE = 4;
	public const byte SOUND_HEAL = 5;
	public const byte SOUND_BOAR = 6;
	public const byte SOUND_SKULL = 7;
	public const byte SOUND_SPEAR = 8;
	public const byte SOUND_CASH_REGISTER = 9;
	public const byte SOUND_STAFF_MISSILE = 10;
	public const byte SOUND_BEWITCH = 11;
	public const byte SOUND_BTN_CLICK = 12;
	public const byte SOUND_EXPLODE = 13;
	public const byte SOUND_DEATH = 14;
	public const byte SOUND_ANIMAL_GROWL = 15;
	public const byte SOUND_TELEPORT = 16;
	public const byte SOUND_WAR_CRY = 17;
	public const byte SOUND_SLASH2 = 18;
	public const byte SOUND_MAGIC_MISSILE = 19;
	public const byte SOUND_SPEAR2 = 20;
	public const byte SOUND_SPEAR3 = 21;
	public const byte SOUND_ARROW2 = 22;
	public const byte SOUND_BODY_HIT = 23;
	public const byte SOUND_SHIELD = 24;
	public const byte SOUND_MEDITATE = 25;
	public const byte SOUND_WOLF = 26;
	public const byte SOUND_KNIFE_THROW = 27;
	public const byte SOUND_KNIFE_SLASH1 = 28;
	public const byte SOUND_KNIFE_SLASH2 = 29;
	public const byte SOUND_SPIDER = 30;
	public const byte SOUND_FIRE_MISSILE = 31;
	public const byte SOUND_VANISH = 32;
	public const byte SOUND_POISON = 33;
	public const byte SOUND_ITEM_DROP = 34;
	public const byte SOUND_LEVEL_UP = 35;
	public const byte SOUND_VAMPIRE = 36;
	public const byte SOUND_FAILURE = 37;
	public const byte SOUND_GIANT = 38;
	public const byte SOUND_STAR_BURST = 39;
	public const byte SOUND_SHIELD2 = 40;

	

	
	

	//Inportant textures
	public const string IMG_RANGE_ATK_SPM = "ra_range.png";
	public const string IMG_ELITE = "/elite.png";
	public const string IMG_TRANSPARENT_TILE = "/bg_tile_transparent.png";
	

	//Effects
	public const string IMG_EFFECT_BLOOD_SPLASH = "ef_blood_splash.png";
	public const string IMG_EFFECT_DISTRACT = "ef_bewitch.png";
	public const string IMG_EFFECT_HEAL = "ef_heal.png";
	public const string IMG_EFFECT_SKULL = "ef_drain_life.png";
	public const string IMG_EFFECT_STAFF = "ef_staff_missile.png";
	public const string IMG_EFFECT_WEAKEN = "ef_curse.png";
	public const string IMG_EFFECT_FIRE_HOLY = "ef_holy_fire.png";
	public const string IMG_EFFECT_STEALTH = "ef_stealth.png";

	
	
	/// <summary>
	/// The class holds only constants and one static field, so no instance is needed to use any of
	/// them.
	/// </summary>
	public GameConfiguration(){}
}
