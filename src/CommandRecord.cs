using System;
using UnityEngine;

/// <summary>
/// A battle command queued for execution. Its type code also encodes priority through its hundreds
/// group.
/// </summary>
public class CommandRecord {
		
	// do not change these !
	public const int CT_START_FRAME_SEQUENCE_ATTACK_HIGH 		=  100; // start sequence of a character (and he will alter its frame)
	public const int CT_ACTION_TALK 							=  101; // start a character talking action (and he will talk and alter its frame)
	public const int CT_ADD_EFFECT_PRIO_HIGH 					=  105; // add an effect 

	public const int CT_DELAY_NEXT_COMMAND 						=  200; // delay next fsm instruction (time out)
	public const int CT_HANDLE_SCENARIO_WON 					=  201; // does nothing - checks whether a battle win scenario exists
	public const int CT_SET_CURSOR_POSITION 					=  202; // position the cursor at specified char battlefield position
	public const int CT_MOVE_CURSOR_TO 							=  203; // move cursor to pos with animation
	public const int CT_SCROLL_CURSOR_TO 						=  204;

	public const int CT_MOVE_TO 								=  210; // move character along prev calculated path
	public const int CT_MOVE_TO_XY 								=  211; // move character to new battlefield position
	public const int CT_ATTACK 									=  212; // actual attack by the character
	public const int CT_HALF_STEP_TO 							=  213; // half step towards target - say if target is casting a spell
	public const int CT_SPM_EXECUTE 							=  214; // execute a spell user's choice or by battle script
	public const int CT_SET_ENUMERATOR_ALLY 					=  215; // reset the enumerator to zero
	public const int CT_HIDDEN_FLAG 							=  216; // set/reset hidden flag (autmatically also sets hidden flag of weapon)
	public const int CT_CHANGE_FACTION 							=  217;

	public const int CT_ADD_EFFECT 								=  250; // add an effect for hp change
	/// <summary>
	/// 700 sits in the same group as the 70x "lowest" commands, not beside the other cursor code,
	/// 202.
	/// </summary>
	public const int CT_SET_CURSOR_POSITION_LOW 				=  700; // position the cursor at specified char battlefield position

	public const int CT_SET_FSM_STATE 							=  280; // set fsm state to param
	public const int CT_CALL_ACTION_PANEL 						=  281; // display actionpanel
	public const int CT_VISUALIZE_SELECTED_MODE					=  282;
	public const int CT_VISUALIZE_MOVED_MODE     				=  283;	// reset User Missionselection
	public const int CT_VISUALIZE_NORMAL_MODE 					=  284;	// reset User Missionselection
	public const int CT_VISUALIZE_ATTACK_MODE		 			=  285;	// reset User Missionselection
	public const int CT_VISUALIZE_SPECIAL_MOVE_MODE			    =  286;	// reset User Missionselection
	public const int CT_ACTIVATE_ALLY							=  290; // activate, make visible and select next char
	public const int CT_ADD_CHAR_TO_BATTLE			 			=  291; // add a char - not activate it
	public const int CT_SUMMON_ALLY								=  292; // set summoning battle script event
	public const int CT_START_FRAME_SEQUENCE_ATTACK  			=  293; // start attack frame sequence of a character
	public const int CT_START_FRAME_SEQUENCE_ATTACK_FLURRY		=  294; // start attack frame sequence of a character
	public const int CT_DO_HP_CHANGE 							=  295; // do hp change
	public const int CT_CHANGE_POSITIONS  						=  296; // swap two players
	public const int CT_CB_MOVED 							    =  297; // change battle script to: xy moved

	public const int CT_ADD_EFFECT_LOW_PRIO						=  401; // add an effect for hp change
	public const int CT_HIDDEN_FLAG_LOW 						=  402; // set/reset hidden flag (autmatically also sets hidden flag of weapon)

	public const int CT_ADD_EFFECT_LOWER_PRIO					=  500; // add an effect for hp change
	public const int CT_DO_HP_CHANGE_LOW_PRIO					=  501;	// do hp change

	// 3xx currency free! Keep it that way!!! free 300 .. 399

	public const int CT_SET_FRAME_SEQUENCE_DEATH				=  600; // set fsm state and so reset frame sequence

	public const int CT_ADD_EFFECT_LOWEST_PRIO  				=  701; // add an effect for hp change
	public const int CT_DO_HP_CHANGE_LOWEST_PRIO				=  702;	// do hp change low priority
	public const int CT_DEACTIVATE_CHAR						    =  703;	// disable and make invisible char
 
	public const int CT_ATTACK_QUEUED					    	=  800;	// execute attack (target is dead)

	public const int CT_EXECUTE_ATTACK					    	=  805;	// execute an attack
	public const int CT_SET_CURSOR_POSITION_LOWEST				=  901; // position the cursor at specified char battlefield position
	public const int CT_ADD_EFFECT_LEVEL_UP  					= 1002; // add an effect for level up
	public const int CT_DECREASE_SP								= 1003; // decrease SP
	public const int CT_RESET_SPM_USED							= 1004; // reset spm flags
	public const int CT_LEVEL_UP								= 1005; // level up (spm levels)

	/// <summary>
	/// 902 shares group 9 with 901, even though it is declared after the 100x codes.
	/// </summary>
	public const int CT_REMOVE_CHAR_FROM_BATTLEFIELD			= 902; // remove Char from battlefield

	public const int CT_FINISHED_TURN_CHAR						=1102; // finish turn of a char (AI or Player)
	public const int CT_CALCULATE_AI_CHAR_ACTION				=1201; // enumerate through ai players and character specific actions
	public const int CT_EXECUTE_END_OF_USER_TURN				=1300; // everything at end of user round
	public const int CT_EXECUTE_AI_TURN							=1301; // add to battle schedule
	public const int CT_END_AI_TURNS_CLEANUP					=1302; // cleanup at en of ai turns
	public const int CT_GAME_EVENT								=1401; // add to battle schedule

	public const int CT_DISPLAY_MISSION_SUCCESS					=1500; // do battle cleanup and handover control on pass
	public const int CT_DISPLAY_MISSION_FAILURE					=1501; // do battle cleanup and handover control on fail
	
	public const int CT_SET_SCENARIO_FINISH_FLAG				=1600; // sets the scenario medo

	public const int CT_SUSPEND_SAVE						    =2000; // suspend the game
	
	// public members
	public  Char originator;
	public  bool flagParallel;
	public  int type;
	public SPM  spm;
	public  System.Object object1;
	public  System.Object object2;
	public  System.Object object3;
	public  bool flag;
	public  bool flag2;
	public  bool flag3;
	public  bool flagSound;
	public  int x;
	public  int y;
	public  int value;
	public GameEvent currEvent;
	public  long longValue;
	public  Coord coord;
	public  float floatValue;
	
	public CommandRecord() {
		// do nothing
	}
	
	// better use CommandList
	public bool HasHigherPriority(CommandRecord cmpCr) {
		return (type/CT_START_FRAME_SEQUENCE_ATTACK_HIGH) < (cmpCr.type/CT_START_FRAME_SEQUENCE_ATTACK_HIGH);
	}
		
	public bool HasSamePriority(CommandRecord cmpCr) {
		return (type/CT_START_FRAME_SEQUENCE_ATTACK_HIGH) == (cmpCr.type/CT_START_FRAME_SEQUENCE_ATTACK_HIGH);
	}
		
}
