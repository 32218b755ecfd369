/*
 * Collects game actions as CommandRecord objects and runs them later, a step at a time, in
 * priority order. Each public builder fills a record's type plus the generic payload slots
 * (originator, object1 to object3, x, y, value, flags, coord) and passes it to QueueCommand, which
 * keeps the list sorted through CommandRecord.HasHigherPriority. ProcessCommands, called
 * repeatedly by its owner, takes the head and hands it to ExecuteCommand, which reads the same
 * slots back by type and calls into the registry's subsystems. A delay record holds later records
 * back by a stopwatch that runs from construction, and records flagged parallel at equal rank run
 * together in one call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

/*
 * queues all game commands and executes them in an organized manner
 */
public class CommandQueue {
  /// <summary>
  /// Registry of shared subsystems that ExecuteCommand calls into; ProcessCommands also reads
  /// camera and blocking state from it.
  /// </summary>
  private SystemRegistry mReg;
  /// <summary>
  /// Copied once from mReg.game in the constructor, so the registry must already hold its game
  /// object; ExecuteCommand uses it for cursor, turn and save calls.
  /// </summary>
  private GameService game;
  /// <summary>
  /// Pending records, kept in rank order by QueueCommand so that index 0 is the next one to run.
  /// </summary>
  private FlexList queue;
  /// <summary>
  /// Stopwatch reading in milliseconds before which ProcessCommands holds the queue; only a
  /// CT_DELAY_NEXT_COMMAND record sets it, and it starts at 0, so nothing waits until a delay has
  /// run.
  /// </summary>
  private Int64 timerNextCommand;
  /// <summary>
  /// Started in the constructor and never reset, so ElapsedMilliseconds serves as the clock that
  /// timerNextCommand is compared with.
  /// </summary>
  private Stopwatch stopWatch;
  
  /*
   * constructor
   */
  public CommandQueue(SystemRegistry reg) {
    this.mReg = reg;
    this.game = mReg.game;
    this.queue = new FlexList();
    this.stopWatch = new Stopwatch();
    this.stopWatch.Start();
  }
  
  
  /*
   * COMMANDS
   */
  public void StartFrameSequenceAttack(Char chr, Coord dest) {
    // Each builder only records its arguments; nothing happens until ProcessCommands reaches the
    // record. Here the character goes in object1 and the target tile in object2.
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_START_FRAME_SEQUENCE_ATTACK;
    cr.object1 = chr;
    cr.object2 = dest;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// Same payload as StartFrameSequenceAttack; this type selects the flurry animation call when
  /// executed.
  /// </summary>
  public void StartFrameSequenceAttackFlurry(Char chr, Coord dest) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_START_FRAME_SEQUENCE_ATTACK_FLURRY;
    cr.object1 = chr;
    cr.object2 = dest;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// The dialog array is stored by reference in object1 and handed to the talk panel when executed;
  /// no originator is set.
  /// </summary>
  public void ActionTalk(string[,] dialog) {
    CommandRecord cr = new CommandRecord();
    cr.originator = null;
    cr.type = CommandRecord.CT_ACTION_TALK;
    cr.object1 = dialog;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// Differs from StartFrameSequenceAttack only by type; both reach the same animation call, so the
  /// type matters only where CommandRecord ranks it.
  /// </summary>
  public void StartFrameSequenceAttackHigh(Char chr, Coord dest) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_START_FRAME_SEQUENCE_ATTACK_HIGH;
    cr.object1 = chr;
    cr.object2 = dest;
    QueueCommand(cr);
  }
  
  public void SetFrameSequenceDeath(Char chr) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_SET_FRAME_SEQUENCE_DEATH;
    cr.object1 = chr;
    QueueCommand(cr);
  }
  
  public void RemoveFromBattlefield(Char chr) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_REMOVE_CHAR_FROM_BATTLEFIELD;
    cr.object1 = chr;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// Milliseconds go in longValue; the wait starts when this record executes, not when it is
  /// queued, and it is dropped entirely under hurryUp.
  /// </summary>
  public void DelayNextCommand(Int64 milliseconds) {
    CommandRecord cr = new CommandRecord();
    cr.type = CommandRecord.CT_DELAY_NEXT_COMMAND;
    cr.longValue = milliseconds;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// value carries the faction and flag the first-call marker; both are forwarded unchanged when
  /// executed.
  /// </summary>
  public void CalculateAICharAction(int faction, bool flagFirstCallAfterAITurn) {
    CommandRecord cr = new CommandRecord();
    cr.originator = null;
    cr.type = CommandRecord.CT_CALCULATE_AI_CHAR_ACTION;
    cr.value = faction;
    cr.flag = flagFirstCallAfterAITurn;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// The three cursor-position builders fill the same slots and share one executor case; they
  /// differ only in type and hence in queue rank.
  /// </summary>
  public void SetCursorPosition(Char chr, int x, int y) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_SET_CURSOR_POSITION;
    cr.x = x;
    cr.y = y;
    QueueCommand(cr);
  }
  
  public void CallbackMoved(Char chr) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_CB_MOVED;
    cr.object1 = chr;
    QueueCommand(cr);
  }
  
  public void SetCursorPositionLowPrio(Char chr, int x, int y) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_SET_CURSOR_POSITION_LOW;
    cr.x = x;
    cr.y = y;
    QueueCommand(cr);
  }
  
  public void SetCursorPositionLowestPrio(Char chr, int x, int y) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_SET_CURSOR_POSITION_LOWEST;
    cr.x = x;
    cr.y = y;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// The tile goes in coord here, not in object2.
  /// </summary>
  public void MoveCursorTo(Char chr, Coord dest) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_MOVE_CURSOR_TO;
    cr.coord = dest;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// Queues one CT_MOVE_CURSOR_TO per coordinate in list order; an empty list queues nothing.
  /// </summary>
  public void MoveCursorTo(Char chr, CoordList coords) {
    IEnumerator enumerator = coords.GetEnumerator();
    while (enumerator.MoveNext()) {
      MoveCursorTo(chr, (Coord)enumerator.Current);
    }
  }
  
  public void ScrollCursorTo(Char chr, Coord dest) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_SCROLL_CURSOR_TO;
    cr.coord = dest;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// Position goes in x and y and speed in floatValue; MoveTo(Char, CoordList) queues one of these
  /// per tile at speed 0.16.
  /// </summary>
  public void MoveTo(Char chr, int x, int y, float speed) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_MOVE_TO;
    cr.object1 = chr;
    cr.x = x;
    cr.y = y;
    cr.floatValue = speed;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// walkableTiles travels in object3 and is passed with the destination and speed to Char.MoveTo
  /// when executed.
  /// </summary>
  public void MoveToXY(Char chr, Coord dest, float speed, CoordList walkableTiles) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_MOVE_TO_XY;
    cr.object1 = chr;
    cr.object2 = dest;
    cr.floatValue = speed;
    cr.object3 = walkableTiles;
    QueueCommand(cr);
  }
  
  public void HalfStep(Char chr, int x, int y) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_HALF_STEP_TO;
    cr.object1 = chr;
    cr.x = x;
    cr.y = y;
    QueueCommand(cr);
  }
  
  public void MoveTo(Char chr, CoordList coords) {
    // Skips a path whose last tile is the character's current tile. A null list is skipped as
    // well.
    if (coords == null || coords.GetLast().Equals(chr.GetXY())) {
      return;
    }
    // Only characters at war with the ally faction add to statEnemiesMoved, and they add the
    // distance from the current tile to the path's last tile, not the length of the path.
    if (Faction.IsWarBetween(Faction.ALLY, chr.GetFaction())) {
      mReg.sm.GetCurrentScenarioStats().statEnemiesMoved += chr.GetXY().GetDistance(coords.GetLast());
    }
    // One CT_MOVE_TO per tile at the fixed speed 0.16; a path of (2,3), (3,3), (3,4) queues three
    // records in that order.
    IEnumerator enumerator = coords.GetEnumerator();
    while (enumerator.MoveNext()) {
      Coord p = (Coord)enumerator.Current;
      MoveTo(chr, p.GetX(), p.GetY(), 0.16f);
    }
  }
  
  /// <summary>
  /// The eight arguments are packed into generic slots: baseDamage in value, atkType in x, effectId
  /// in y and the three flags in flag, flag2 and flag3; ExecuteCommand reads them back from the
  /// same slots.
  /// </summary>
  public void Attack(Char chrAttacker, Char chrDefender, int baseDamage, int atkType, int effectId, bool flagCounterPossible, bool flagCriticalPossible, bool flagSPMAttack) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chrAttacker;
    cr.type = CommandRecord.CT_ATTACK;
    cr.object1 = chrAttacker;
    cr.object2 = chrDefender;
    cr.value = baseDamage;
    cr.x = atkType;
    cr.y = effectId;
    cr.flag = flagCounterPossible;
    cr.flag2 = flagCriticalPossible;
    cr.flag3 = flagSPMAttack;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// Same payload as Attack and the same executor call, so only the queue rank differs.
  /// </summary>
  public void AttackQueued(Char chrAttacker, Char chrDefender, int baseDamage, int atkType, int effectId, bool flagCounterPossible, bool flagCriticalPossible, bool flagSPMAttack) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chrAttacker;
    cr.type = CommandRecord.CT_ATTACK_QUEUED;
    cr.object1 = chrAttacker;
    cr.object2 = chrDefender;
    cr.value = baseDamage;
    cr.x = atkType;
    cr.y = effectId;
    cr.flag = flagCounterPossible;
    cr.flag2 = flagCriticalPossible;
    cr.flag3 = flagSPMAttack;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// hpLoss goes in value and effectId in x, a different slot from the one Attack uses for the
  /// effect id.
  /// </summary>
  public void ExecuteRangedCounterAttack(Char chrAttacker, Char chrDefender, int hpLoss, int effectId) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chrAttacker;
    cr.type = CommandRecord.CT_EXECUTE_ATTACK;
    cr.object1 = chrAttacker;
    cr.object2 = chrDefender;
    cr.value = hpLoss;
    cr.x = effectId;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// Stores the SPM object itself; its own Execute runs with the actor and target tile when the
  /// record is reached.
  /// </summary>
  public void ExecuteSPM(SPM spm, Char actor, Coord posTarget) {
    CommandRecord cr = new CommandRecord();
    cr.originator = actor;
    cr.type = CommandRecord.CT_SPM_EXECUTE;
    cr.spm = spm;
    cr.object1 = actor;
    cr.coord = posTarget;
    QueueCommand(cr);
  }
  
  public void SetEnumeratorAlly(Char chr) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_SET_ENUMERATOR_ALLY;
    cr.object1 = chr;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// The five AddEffect builders fill identical slots and share one executor case; only the type,
  /// and so the rank in the queue, differs. flagParallel lets neighbouring parallel records of
  /// equal rank run in the same ProcessCommands call.
  /// </summary>
  public void AddEffectPrioHigh(Char chr, int effectId, bool flagPlaySound, int x, int y, object param1, object param2, object param3, bool flagParallel) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.flagParallel = flagParallel;
    cr.type = CommandRecord.CT_ADD_EFFECT_PRIO_HIGH;
    cr.value = effectId;
    cr.flagSound = flagPlaySound;
    cr.x = x;
    cr.y = y;
    cr.object1 = param1;
    cr.object2 = param2;
    cr.object3 = param3;
    QueueCommand(cr);
  }
  
  public void AddEffect(
      Char chrOriginator, int effectId, bool flagPlaySound, int x, int y, object param1, object param2, object param3, 
      bool flagParallel) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chrOriginator;
    cr.flagParallel = flagParallel;
    cr.type = CommandRecord.CT_ADD_EFFECT;
    cr.value = effectId;
    cr.flagSound = flagPlaySound;
    cr.x = x;
    cr.y = y;
    cr.object1 = param1;
    cr.object2 = param2;
    cr.object3 = param3;
    QueueCommand(cr);
  }
  
  public void AddEffectLowPrio(Char chrOriginator, int effectId, bool flagPlaySound, int x, int y, object param1, object param2, object param3, bool flagParallel) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chrOriginator;
    cr.flagParallel = flagParallel;
    cr.type = CommandRecord.CT_ADD_EFFECT_LOW_PRIO;
    cr.value = effectId;
    cr.flagSound = flagPlaySound;
    cr.x = x;
    cr.y = y;
    cr.object1 = param1;
    cr.object2 = param2;
    cr.object3 = param3;
    QueueCommand(cr);
  }
  
  public void AddEffectLowerPrio(Char chrOriginator, int effectId, bool flagPlaySound, int x, int y, object param1, object param2, object param3, bool flagParallel) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chrOriginator;
    cr.flagParallel = flagParallel;
    cr.type = CommandRecord.CT_ADD_EFFECT_LOWER_PRIO;
    cr.value = effectId;
    cr.flagSound = flagPlaySound;
    cr.x = x;
    cr.y = y;
    cr.object1 = param1;
    cr.object2 = param2;
    cr.object3 = param3;
    QueueCommand(cr);
  }
  
  public void AddEffectLowestPrio(Char chrOriginator, int effectId, bool flagPlaySound, int x, int y, object param1, object param2, object param3, bool flagParallel) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chrOriginator;
    cr.flagParallel = flagParallel;
    cr.type = CommandRecord.CT_ADD_EFFECT_LOWEST_PRIO;
    cr.value = effectId;
    cr.flagSound = flagPlaySound;
    cr.x = x;
    cr.y = y;
    cr.object1 = param1;
    cr.object2 = param2;
    cr.object3 = param3;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// Leaves flag unset, while the low-rank variants pass flagOverhealPossible in flag; all three
  /// reach the same HP-change call.
  /// </summary>
  public void DoHPChange(Char chr, int amount) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_DO_HP_CHANGE;
    cr.object1 = chr;
    cr.value = amount;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// Unlike DoHPChange, the originator and the affected character can differ here.
  /// </summary>
  public void DoHPChangeLowPrio(Char originator, Char chr, int amount, bool flagOverhealPossible) {
    CommandRecord cr = new CommandRecord();
    cr.originator = originator;
    cr.type = CommandRecord.CT_DO_HP_CHANGE_LOW_PRIO;
    cr.object1 = chr;
    cr.value = amount;
    cr.flag = flagOverhealPossible;
    QueueCommand(cr);
  }
  
  public void DoHPChangeLowestPrio(Char originator, Char chr, int amount, bool flagOverhealPossible) {
    CommandRecord cr = new CommandRecord();
    cr.originator = originator;
    cr.type = CommandRecord.CT_DO_HP_CHANGE_LOWEST_PRIO;
    cr.object1 = chr;
    cr.value = amount;
    cr.flag = flagOverhealPossible;
    QueueCommand(cr);
  }
  
  public void DeactivateCharacter(Char chr) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_DEACTIVATE_CHAR;
    cr.object1 = chr;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// The effect id is fixed to BAS_LEVEL_UP; x and y are stored, but when executed the effect is
  /// placed at the character's position at that moment.
  /// </summary>
  public void AddEffectLvlUp(Char chr, int x, int y) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_ADD_EFFECT_LEVEL_UP;
    cr.value = EffectFactory.BAS_LEVEL_UP;
    cr.flagSound = true;
    cr.x = x;
    cr.y = y;
    cr.object1 = chr;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// The ally is given by name; the ally pool resolves it and places it at x, y only when the
  /// record executes.
  /// </summary>
  public void ActivateAlly(string name, int x, int y) {
    CommandRecord cr = new CommandRecord();
    cr.type = CommandRecord.CT_ACTIVATE_ALLY;
    cr.object1 = name;
    cr.x = x;
    cr.y = y;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// flagFinishTurn decides at run time between ending the ally's turn and adding a buff against
  /// its movement range.
  /// </summary>
  public void SummonAlly(Char chr, Coord coord, bool flagFinishTurn) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_SUMMON_ALLY;
    cr.object1 = chr;
    cr.flag = flagFinishTurn;
    cr.coord = coord;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// Level and faction are boxed into object1 and object2 and unboxed as int when executed; classId
  /// is narrowed to byte at that point.
  /// </summary>
  public void AddCharToBattlefield(int classId, int level, int faction, int x, int y, bool flagKeyChar, bool flagSummoned) {
    CommandRecord cr = new CommandRecord();
    cr.type = CommandRecord.CT_ADD_CHAR_TO_BATTLE;
    cr.value = classId;
    cr.object1 = level;
    cr.object2 = faction;
    cr.x = x;
    cr.y = y;
    cr.flag = flagKeyChar;
    cr.flag2 = flagSummoned;
    QueueCommand(cr);
  }
  
  public void ChangeFaction(Char chrRecipient, int faction) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chrRecipient;
    cr.type = CommandRecord.CT_CHANGE_FACTION;
    cr.object1 = chrRecipient;
    cr.value = faction;
    QueueCommand(cr);
  }
  
  public void VisualizeSelectedMode(Char chr) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_VISUALIZE_SELECTED_MODE;
    cr.object1 = chr;
    QueueCommand(cr);
  }
  
  public void VisualizeMovedMode(Char chr) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_VISUALIZE_MOVED_MODE;
    cr.object1 = chr;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// No object1 is set; the executor for this type calls a method that takes no character.
  /// </summary>
  public void VisualizeNormalMode(Char chr) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_VISUALIZE_NORMAL_MODE;
    QueueCommand(cr);
  }
     
  public void VisualizeAttackMode(Char chr) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_VISUALIZE_ATTACK_MODE;
    cr.object1 = chr;
    QueueCommand(cr);
  }
  
  public void VisualizeSpecialMoveMode(Char chr) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_VISUALIZE_SPECIAL_MOVE_MODE;
    cr.object1 = chr;
    QueueCommand(cr);
  }
     
  /// <summary>
  /// deltaSP is subtracted from the character's MP when executed, so a positive value lowers it.
  /// </summary>
  public void DecSP(Char chr, int deltaSP) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_DECREASE_SP;
    cr.object1 = chr;
    cr.value = deltaSP;
    QueueCommand(cr);
  }
  
  public void ResetSPMUsed(Char chr) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_RESET_SPM_USED;
    cr.object1 = chr;
    QueueCommand(cr);
  }
  
  public void LvlUp(Char chr) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_LEVEL_UP;
    cr.object1 = chr;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// Both positions are read when the record executes, not when it is queued, so earlier moves are
  /// taken into account.
  /// </summary>
  public void ChangePositions(Char chr1, Char chr2) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr1;
    cr.type = CommandRecord.CT_CHANGE_POSITIONS;
    cr.object1 = chr1;
    cr.object2 = chr2;
    QueueCommand(cr);
  }

  /// <summary>
  /// Executing this record can queue a SuspendSave and may end the whole turn; see the
  /// CT_FINISHED_TURN_CHAR case.
  /// </summary>
  public void SetFinishedTurnChar(Char chr, bool flag) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_FINISHED_TURN_CHAR;
    cr.object1 = chr;
    cr.flag = flag;
    QueueCommand(cr);
  }

  public void SetHidden(Char chr, bool flag) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_HIDDEN_FLAG;
    cr.object1 = chr;
    cr.flag = flag;
    QueueCommand(cr);
  }
  
  public void SetHiddenLow(Char chr, bool flag) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_HIDDEN_FLAG_LOW;
    cr.object1 = chr;
    cr.flag = flag;
    QueueCommand(cr);
  }
  
  /// <summary>
  /// The state number travels in x; no character is stored in object1.
  /// </summary>
  public void SetFSMState(Char chr, int state) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_SET_FSM_STATE;
    cr.x = state;
    QueueCommand(cr);
  }

  public void CallActionPanel(Char chr) {
    CommandRecord cr = new CommandRecord();
    cr.originator = chr;
    cr.type = CommandRecord.CT_CALL_ACTION_PANEL;
    QueueCommand(cr);
  }
  
  public void EndAITurnsCleanup() {
    CommandRecord cr = new CommandRecord();
    cr.type = CommandRecord.CT_END_AI_TURNS_CLEANUP;
    QueueCommand(cr);
  }

  public void CheckEvent(GameEvent currEvent) {
    CommandRecord cr = new CommandRecord();
    cr.type = CommandRecord.CT_GAME_EVENT;
    cr.currEvent = currEvent;
    QueueCommand(cr);
  }
  
  public void ExecuteEndOfUserTurn() {
    CommandRecord cr = new CommandRecord();
    cr.type = CommandRecord.CT_EXECUTE_END_OF_USER_TURN;
    QueueCommand(cr);
  }
  
  public void ExecuteAITurn(int factionId) {
    CommandRecord cr = new CommandRecord();
    cr.type = CommandRecord.CT_EXECUTE_AI_TURN;
    cr.value = factionId;
    QueueCommand(cr);
  }

  public void HandleEventScenarioWon(GameEvent theEvent) {
    CommandRecord cr = new CommandRecord();
    cr.type = CommandRecord.CT_HANDLE_SCENARIO_WON;
    cr.currEvent = theEvent;
    QueueCommand(cr);
  }
  
  public void DisplayMissionFailureScreen(string missionResultText) {
    CommandRecord cr = new CommandRecord();
    cr.type = CommandRecord.CT_DISPLAY_MISSION_FAILURE;
    cr.object1 = missionResultText;
    QueueCommand(cr);
  }
  
  public void SetCanBeFinished(bool flag) {
    CommandRecord cr = new CommandRecord();
    cr.type = CommandRecord.CT_SET_SCENARIO_FINISH_FLAG;
    cr.flag = flag;
    QueueCommand(cr);
  }
  
  public void DisplayMissionSuccessScreen(string missionResultText) {
    CommandRecord cr = new CommandRecord();
    cr.type = CommandRecord.CT_DISPLAY_MISSION_SUCCESS;
    cr.object1 = missionResultText;
    QueueCommand(cr);
  }
  
  public void SuspendSave() {
    CommandRecord cr = new CommandRecord();
    cr.type = CommandRecord.CT_SUSPEND_SAVE;
    QueueCommand(cr);
  }

  /*
   * insert new command into queue sorted by priority
   */
  private void QueueCommand(CommandRecord newCr) {
    // An empty queue takes the record directly, since the loop below needs an entry to compare
    // with.
    if (queue.Count == 0) {
      queue.Add(newCr);
    } else {
      // search queue backwards for correct position
      for (int i = queue.Count-1 ; i >= 0 ; i--) {
        CommandRecord cr = (CommandRecord)queue[i];

        // new command has higher priority: put new command before compared command/continue searching
        if (newCr.HasHigherPriority(cr)) {
          // Only at the head is there nothing left to compare, so the record goes to the front;
          // elsewhere the loop keeps walking toward index 0.
          if (i == 0) {
            queue.Insert(i, newCr);
            break;
          } 
        // new command has lower priority: insert behind compared command
        } else {
          // Both branches place the record at index i+1; at the tail that index equals Count,
          // which Add covers.
          if (i == queue.Count - 1) { // append
            queue.Add(newCr);
            break;
          } else {
            queue.Insert(i+1, newCr);
            break;
          }
        }
      }
    }
  }
  
  /// <summary>
  /// Linear scan of all pending records; a record that is executing at the moment was already
  /// removed, so it is not found.
  /// </summary>
  public bool ExistsPendingCommand(int type) {
    int sz = queue.Count;
    for (int i = 0 ; i < sz ; i++) {
      CommandRecord cr = (CommandRecord)queue.Get(i);
      if (cr.type == type) {
        return true;
      }
    }
    return false;
  }
  
  
  /*
   * process queued commands
   * returns: flagMoreCommandsPending
   */
  public bool ProcessCommands(bool osm, bool hurryUp) {
    // true means call again: it is returned while blocked or waiting, even with an empty queue,
    // and false only when no block applies and nothing is queued. osm holds the queue unless
    // hurryUp overrides it.
    if (osm && !hurryUp) {
      return true;
    } 
    
    // Camera panning and the game's main-update block hold the queue even under hurryUp.
    if (mReg.camera.IsPanningActive()) {
      return true;
    }
    
    if (mReg.game.flagMainUpdateBlocked) {
      return true;
    }
    
    if (queue.Count == 0) {
      return false;
    }

    // hurryUp skips a pending delay. Example: a 300 ms delay executed at 5000 ms sets
    // timerNextCommand to 5300, so calls before then return true without running anything.
    if (!hurryUp &&  stopWatch.ElapsedMilliseconds < timerNextCommand) {
      return true;
    }

    CommandRecord cr = (CommandRecord)queue.Get(0);
    CommandRecord crOld = null;
    
    // The head is removed before it runs, so records it queues are ranked against what remains,
    // and a command that throws is dropped, not retried, since the catch discards the exception.
    while (cr != null) {
      crOld = cr;
      queue.Remove(crOld);
      try {
        ExecuteCommand(crOld, hurryUp);
      } catch {}
      
      if (queue.Count > 0) {
        cr = (CommandRecord)queue.Get(0);
      } else {
        cr = null;
      }
      
      if (cr != null) {
        // Keeps going only while the record just run and the new head both have flagParallel and
        // the same rank; the first record always runs, and any non-parallel neighbour ends the
        // batch.
        if (crOld.flagParallel && crOld.HasSamePriority(cr) && cr.flagParallel) {
          continue;
        } else {
          break;
        }
      } else {
        break;
      }
    }
    // Returns true even when the batch emptied the queue; the next call then returns false.
    return true;
  }
    
  /*
  * execute command
  */
  private void ExecuteCommand(CommandRecord cr, bool hurryUp) {
    // Reads back the slots each builder filled; several types share a case and differ only in
    // queue rank.
    switch (cr.type) {
      /****************
      * CMD_TIMER
      ****************/
    case CommandRecord.CT_DELAY_NEXT_COMMAND:
      // Under hurryUp the delay is ignored, so queued delays cost no time while hurrying.
      if (!hurryUp) {
        timerNextCommand = stopWatch.ElapsedMilliseconds + cr.longValue;
      }
      break;
      /*********************
      * AI
      *********************/
    case CommandRecord.CT_CALCULATE_AI_CHAR_ACTION:
      mReg.ee.CalculateAICharAction(cr.value, cr.flag);
      break;
      
      /****************
      * CMD_OTHER
      ****************/
    case CommandRecord.CT_ACTION_TALK:
      game.panelTalk.StartDialog(mReg, (string[,])cr.object1);
      break;
      
      /*********************
      * CURSOR AND CHAR
      *********************/
    case CommandRecord.CT_SET_CURSOR_POSITION:
    case CommandRecord.CT_SET_CURSOR_POSITION_LOW:
    case CommandRecord.CT_SET_CURSOR_POSITION_LOWEST:
      this.game.SetCursorPosition(cr.x, cr.y);
      break;
      
    case CommandRecord.CT_CB_MOVED:
      mReg.action.CallbackMoved((Char)cr.object1);
      break;

    case CommandRecord.CT_MOVE_CURSOR_TO:
      this.game.MoveCursorTo(cr.coord);
      break;

    case CommandRecord.CT_SCROLL_CURSOR_TO:
      this.game.ScrollCursorTo(cr.coord);
      break;

    case CommandRecord.CT_MOVE_TO_XY:
      Char c = (Char)cr.object1;
      c.MoveTo((Coord)cr.object2, cr.floatValue, (CoordList)cr.object3);
      break;

    case CommandRecord.CT_MOVE_TO:
      c = (Char)cr.object1;
      c.MoveTo(cr.x, cr.y, cr.floatValue);
      break;

    case CommandRecord.CT_HALF_STEP_TO:
      c = (Char)cr.object1;
      c.HalfStepTo(cr.x, cr.y);
      break;
      
    case CommandRecord.CT_ATTACK:
    case CommandRecord.CT_ATTACK_QUEUED:
      this.mReg.ce.Attack( (Char) cr.object1, (Char) cr.object2, cr.value,  cr.x, cr.y,  cr.flag, cr.flag2, cr.flag3);
      break;
      
    case CommandRecord.CT_EXECUTE_ATTACK:
      this.mReg.ce.ExecuteAttack( (Char) cr.object1, (Char) cr.object2, cr.value, cr.x, false, false, false, true);
      break;
      
    case CommandRecord.CT_SPM_EXECUTE:
      cr.spm.Execute((Char)cr.object1, cr.coord);
      break;
    
    case CommandRecord.CT_SET_ENUMERATOR_ALLY:
      mReg.game.SetNextAllyListResetRequired();
      break;
      
      /************
      * EFFECTS
      ************/
    case CommandRecord.CT_ADD_EFFECT_PRIO_HIGH:
    case CommandRecord.CT_ADD_EFFECT_LOWEST_PRIO:
    case CommandRecord.CT_ADD_EFFECT_LOWER_PRIO:
    case CommandRecord.CT_ADD_EFFECT_LOW_PRIO:
    case CommandRecord.CT_ADD_EFFECT:
      // The return leaves the whole method; nothing is created for NONE.
      if (cr.value == EffectFactory.NONE) {
        return; // no fx to add
      }
      Effect fx = EffectFactory.Create(mReg, cr.originator, cr.value, cr.flagSound, cr.x, cr.y, cr.object1, cr.object2, cr.object3);
      mReg.effects.Add(fx);
      // For an HP-loss effect object1 holds the signed change and x, y the victim's tile; HP
      // itself is not changed here. Example: HP 7 with object1 -9 gives -2, so the death animation
      // starts now.
      if (cr.value == EffectFactory.BAS_HP_LOSS) {
        // deathblow
        c = mReg.charList.Get(cr.x, cr.y);
        if (c.GetHP() + (int)cr.object1 <= 0) { // adding that negative number
          c.SetFrameSequenceDeath();
          try {
            // A failing sound call is ignored; the death animation is already set.
            mReg.mgrSound.PlaySound(GameConfiguration.SOUND_DEATH);
          } catch {}
        }
      }
      break;
      
    case CommandRecord.CT_DO_HP_CHANGE:
    case CommandRecord.CT_DO_HP_CHANGE_LOW_PRIO:
    case CommandRecord.CT_DO_HP_CHANGE_LOWEST_PRIO:
      // All three HP-change ranks reach this call; flag is the overheal permission, which
      // DoHPChange leaves unset.
      mReg.ce.DoHPChangeAndRemovalOnDeath( (Char) cr.object1, cr.value,  cr.flag);
      break;

    case CommandRecord.CT_DEACTIVATE_CHAR:
      c = (Char)cr.object1;
      // The character is deactivated in the pool of its own side.
      if (c.IsAlly()) {
        mReg.allyPool.Deactivate(c);
      } else {
        mReg.enemyPool.Deactivate(c);
      }
      break;
      
    case CommandRecord.CT_REMOVE_CHAR_FROM_BATTLEFIELD:
      c = (Char)cr.object1;
      // Clears hitpoints display, buffs, conditions, per-turn damage and the hidden state before
      // any return to a pool, so a later activation starts without them.
      c.DeactivateHitpoints(false);
      mReg.buffList.RemoveBuffs(c);
      c.RemoveAllConditions();
      c.statDamageThisTurn = 0;
      c.SetHidden(false);
      // Pool and key characters go back to their side's pool and are marked inactive; every other
      // character is discarded.
      if (c.IsPoolCharacter() || c.IsKeyChar()) { // return to pool
        if (c.IsAlly()) {
          mReg.allyPool.Add(c);
        } else {
          mReg.enemyPool.Add(c);
        }
      }
      if (c.IsPoolCharacter() || c.IsKeyChar()) {
        c.SetActive(false);
      } else {
        c.Discard();
      }
      mReg.charList.Remove(c);

      // HP is refilled after removal from charList, so a pooled character comes back at full HP.
      c.SetHP(c.GetHPMax());
      this.game.RecalculateWalkingPathForSelectedChar(c);
      
      // The character keeps its last coordinates, so this compares its former tile with the cursor
      // and switches the HUD to the non-character tab if they match.
      if (mReg.cursor.GetXY().Equals(c.GetXY())) {
        mReg.game.panelHud.tabChar.SetActive(false);
        mReg.game.panelHud.tabNonChar.SetActive(true);
      }
      break;
      

    case CommandRecord.CT_ADD_EFFECT_LEVEL_UP:
      c = (Char)cr.object1;
      // The effect is created only when CheckLvlUp succeeds, at the character's current tile
      // rather than the stored x, y.
      if (c != null && c.CheckLvlUp()) {
        fx = EffectFactory.Create(mReg, cr.originator, cr.value, cr.flagSound, c.GetX(), c.GetY(), cr.object1, null, null);
        mReg.effects.Add(fx);
      }
      break;

    /*************
    * CMD_VISUALIZE
    *************/
    case CommandRecord.CT_VISUALIZE_SELECTED_MODE:
      mReg.action.VisualizeSelectedMode((Char)cr.object1);
      break;

    case CommandRecord.CT_VISUALIZE_MOVED_MODE:
      mReg.action.VisualizeMovedMode((Char)cr.object1);
      break;

    case CommandRecord.CT_VISUALIZE_NORMAL_MODE:
      mReg.action.VisualizeStartMode();
      break;

    case CommandRecord.CT_VISUALIZE_ATTACK_MODE:
      mReg.action.VisualizeAttackMode((Char)cr.object1);
      break;

    case CommandRecord.CT_VISUALIZE_SPECIAL_MOVE_MODE:
      mReg.action.VisualizeSpecialMoveMode((Char)cr.object1);
      break;

    // Subtracts value from GetMP and writes the result back through SetMP.
    case CommandRecord.CT_DECREASE_SP:
      ((Char)cr.object1).SetMP(((Char)cr.object1).GetMP() - cr.value);
      break;

    case CommandRecord.CT_RESET_SPM_USED:
      c = (Char)cr.object1;
      if (c != null) {
        c.SetSPMUsed(null);
      }
      break;

    /*************
    * CMD_ALLY
    *************/
    case CommandRecord.CT_ACTIVATE_ALLY:
      // The stored name and tile are resolved by the ally pool only at this point.
      mReg.allyPool.Activate((string)cr.object1, mReg.tileGrid, new Coord(cr.x, cr.y));
      break;

    case CommandRecord.CT_SUMMON_ALLY:
      // Either ends the ally's turn or adds a MOV_RG buff of minus its movement range, offsetting
      // its whole range, without marking the turn finished.
      mReg.allyPool.ForceActivate((Char)cr.object1, cr.coord);
      if (cr.flag) { // finish turn
        ((Char)cr.object1).SetFinishedTurn(true);
      } else {
        Char ch = (Char)cr.object1;
        mReg.buffList.AddBuff(new Buff(ch, ch.GetFaction(), Attributes.MOV_RG, -ch.GetMovRange(), 1));
      }
      break;
      
    /*************
    * CMD_OTHER_CHAR
    *************/
    case CommandRecord.CT_ADD_CHAR_TO_BATTLE:
      // classId is narrowed to byte; level and faction are unboxed from object1 and object2.
      mReg.ee.AddCharToBattlefield((byte)cr.value, (int)cr.object1, (int)cr.object2, cr.x, cr.y, cr.flag, cr.flag2);
      break;
      
    case CommandRecord.CT_START_FRAME_SEQUENCE_ATTACK:
    case CommandRecord.CT_START_FRAME_SEQUENCE_ATTACK_HIGH:
      c = (Char)cr.object1;
      c.StartFrameSequenceAttack((Coord)cr.object2);
      break;
      
    case CommandRecord.CT_START_FRAME_SEQUENCE_ATTACK_FLURRY:
      c = (Char)cr.object1;
      c.StartFrameSequenceAttackFlurry((Coord)cr.object2);
      break;
      
    case CommandRecord.CT_SET_FRAME_SEQUENCE_DEATH:
      c = (Char)cr.object1;
      c.SetFrameSequenceDeath();
      break;

    case CommandRecord.CT_LEVEL_UP:
      ((Char)cr.object1).DoLvlUp(true);
      break;
      
    case CommandRecord.CT_CHANGE_POSITIONS:
      c = (Char)cr.object1;
      Char chr2 = (Char)cr.object2;

      // Swap through temporaries; only the two characters' coordinates change.
      int tmpX = c.GetX();
      int tmpY = c.GetY();
      c.SetXY(chr2.GetX(), chr2.GetY());
      chr2.SetXY(tmpX, tmpY);
      break;

    case CommandRecord.CT_FINISHED_TURN_CHAR:
      // Refreshes the HUD and shows the cursor before the flag is set.
      mReg.game.panelHud.EnforceUpdate();
      mReg.cursor.SetInvisible(false);
      ((Char)cr.object1).SetFinishedTurn(cr.flag);
      if (((Char)cr.object1).IsAlly()) {
        // SuspendSave is queued here, not run, so it executes on a later step in queue order.
        this.SuspendSave();
        Char c2 = mReg.charList.Get(mReg.cursor.GetXY());
        mReg.game.panelHud.UpdateChar(c2);
        // Auto end of turn needs the option on, no active ally on the field, none available in the
        // pool and no other finished-turn record queued; this record was removed before running,
        // so it does not block itself.
        if (GameOptions.flagAutoEndTurn &&
            !mReg.charList.ExistsActiveAlly() &&
            !mReg.allyPool.IsAnyCharActivailable() &&
            !mReg.cmdQueue.ExistsPendingCommand(CommandRecord.CT_FINISHED_TURN_CHAR)) {
          mReg.game.MenuActionEndTurn();
        }
      }
      break;

    case CommandRecord.CT_HIDDEN_FLAG:
    case CommandRecord.CT_HIDDEN_FLAG_LOW:
      ((Char)cr.object1).SetHidden(cr.flag);
      break;

    case CommandRecord.CT_CHANGE_FACTION:
      ((Char)cr.object1).SetFaction(cr.value);
      break;

    case CommandRecord.CT_SET_FSM_STATE:
      mReg.action.SetState(cr.x);
      break;

    /*************
    * CMD_ENGINE
    *************/
    case CommandRecord.CT_END_AI_TURNS_CLEANUP:
      game.EndAITurnsCleanup();
      break;

    case CommandRecord.CT_GAME_EVENT:
      mReg.sm.CheckEvent( cr.currEvent);
      break;

    case CommandRecord.CT_EXECUTE_END_OF_USER_TURN:
      game.ExecuteEndOfUserTurn();
      break;

    case CommandRecord.CT_EXECUTE_AI_TURN:
      game.ExecuteAITurn(cr.value);
      break;

    case CommandRecord.CT_HANDLE_SCENARIO_WON:
      mReg.sm.HandleEventScenarioWon( cr.currEvent);
      break;

    case CommandRecord.CT_DISPLAY_MISSION_SUCCESS:
      // The fader runs before the result screen is shown; the failure case does the same.
      mReg.fader.FadeIn();
      mReg.sm.DisplayMissionSuccessScreen( (String)cr.object1);
      break;

    case CommandRecord.CT_DISPLAY_MISSION_FAILURE:
      mReg.fader.FadeIn();
      mReg.sm.DisplayMissionFailureScreen( (String)cr.object1);
      break;

    case CommandRecord.CT_SET_SCENARIO_FINISH_FLAG:
      mReg.sm.SetCanBeFinished( cr.flag);
      break;
      
    case CommandRecord.CT_SUSPEND_SAVE:
      game.SuspendSave();
      break;      
    }
  }
}
