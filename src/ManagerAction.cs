/*
 * Runs the player's turn input for one unit on a grid battlefield. Each tap goes to Execute, which
 * branches on uiState: pick an ally, walk it, attack, or aim and confirm a special move (SPM).
 * Choices from the action panel arrive in CallbackActionPanel and switch between attack mode and
 * skill mode. Actions that wait for a yes/no dialog or the unit-pool panel finish in the matching
 * callback. Finished actions block the acting char, update the move stats and reset the visuals.
 * The selected char is held by the engine (ce), and the range overlays live in the tile manager
 * (mat).
 */
using System;
using UnityEngine;

public class ManagerAction
{
	/// <summary>
	/// Values for uiState, which Execute and Cancel switch on: no unit chosen, unit chosen for a
	/// move or attack, and skill being aimed.
	/// </summary>
	public const int UI_STATE_START = 0;
	public const int UI_STATE_SELECTED = 1;
	public const int UI_STATE_SKILL_USAGE = 2;
	/// <summary>
	/// The ST_ values are only stored and returned through SetState and GetState. No branch in this
	/// class reads charState.
	/// </summary>
	public const int ST_START = 0;
	public const int ST_SELECTED = 1;
	public const int ST_ATK_CHOSEN_NO_MOVE = 2;
	public const int ST_SPM_CHOSEN_NO_MOVE = 3;
	public const int ST_MOVE_CHOSEN = 4;
	public const int ST_MOVED = 5;
	public const int ST_ATK_CHOSEN_AFTER_MOVE = 6;
	public const int ST_SPM_CHOSEN_AFTER_MOVE = 7;
	public const int ST_MOVE_CHOSEN_AFTER_MOVE = 8;
	protected SystemRegistry mReg;
	protected IEngineCharacter ce;
	protected GameConfiguration res;
	/// <summary>
	/// Taken from the registry when the object is built. Several methods reach the same manager
	/// through mReg.mat instead.
	/// </summary>
	private ManagerActionTiles mat;
	public int uiState = UI_STATE_START;
	public int charState = ST_START;
	/// <summary>
	/// Set to null at the start of Replace and Ally Call handling. Low-level Replace fills it with
	/// the first name of the pool unit it picked at random.
	/// </summary>
	public string allyCallName = null;
	/// <summary>
	/// This class only ever sets this to true: for Change Positions, ally call, replace, and
	/// confirmed skill use.
	/// </summary>
	public bool bCriticalUserInput = false;
	public PanelAction actionPanel = null;

	public ManagerAction(SystemRegistry reg, PanelAction theActionPanel)
	{
		this.mReg = reg;
		this.ce = this.mReg.ce;
		this.res = this.mReg.cfg;
		this.mat = this.mReg.mat;
		this.uiState = UI_STATE_START;
		this.charState = ST_START;
		this.actionPanel = theActionPanel;
	}

	public int GetUIState()
	{
		return this.uiState;
	}
	public void SetState(int state)
	{
		this.charState = state;
	}
	public int GetState()
	{
		return this.charState;
	}

	/// <summary>
	/// Called once per tap. Every path ends in CheckCursorSwitchRequired, including the early
	/// returns inside the skill branch.
	/// </summary>
	public void Execute()
	{
		this.mReg.cursor.SetInvisible(false);
		// Null when the cursor is on an empty tile, so each use below checks for null first.
		Char cursorChar = this.mReg.charList.Get(this.mReg.cursor.GetXY());
		switch (this.uiState)
		{
			case UI_STATE_START:
				this.SelectCharacter();
				break;
			case UI_STATE_SELECTED:
				this.DetermineActionForSelectedChar();
				break;
			case UI_STATE_SKILL_USAGE:
				// This applies to non-friend skills and to friend skills with range type 0. With a
				// single-target AoE (type 1), tapping another ally switches the selection to that
				// ally instead of aiming at it.
				if (this.ce.GetActionChar().GetSPMUsed().GetTargetType() != SPM.TARGET_TYPE_FRIEND || this.mReg.ce.GetActionChar().GetSPMUsed().GetRangeType(this.ce.GetActionChar()) == 0)
				{
					if (this.ce.GetActionChar().GetSPMUsed().GetAoEType(this.ce.GetActionChar()) == 1 && cursorChar != null && !cursorChar.Equals(this.mReg.ce.GetActionChar()) && cursorChar.IsAlly())
					{
						// Allies that have finished their turn or are bewitched cannot be switched
						// to. The tap then does nothing but the cursor check.
						if (!cursorChar.HasFinishedTurn() && !cursorChar.IsBewitched())
						{
							this.CancelCharacterSelection();
							this.SelectCharacter();
						}
						this.mReg.game.CheckCursorSwitchRequired();
						return;
					}
				}
				// The affected-area preview is redrawn at the cursor on every tap, so the second
				// tap confirms exactly what was just shown.
				this.mat.RemoveAffectedAreaTiles();
				this.mat.SetAffectedAreaTiles(this.ce.GetActionChar().GetSPMUsed().GetTargetType(), this.mReg.cursor.GetXY(), this.ce.GetActionChar().GetSPMUsed().GetAoEType(this.ce.GetActionChar()));
				// ExecuteSPM runs only on a second tap of the same tile, because of short-circuit
				// evaluation. It returns true only when the skill ran at once. False means it was
				// refused or handed to a dialog or panel, so the state stays SKILL_USAGE.
				if (this.mReg.game.IsSameGridPosTappedAgain() && this.ExecuteSPM())
				{
					this.uiState = UI_STATE_START;
					this.mReg.cursor.SetCursorNormal();
				}
				else
				{
					// A second tap off the unit's own tile, outside both move and skill range,
					// counts as deselection, except for skills placed on empty fields.
					if (this.mReg.game.IsSameGridPosTappedAgain() && !this.ce.GetActionChar().GetXY().Equals(this.mReg.cursor.GetXY()) && !this.mReg.mat.IsRangeTileMov(this.mReg.cursor.GetXY()) && !this.mReg.mat.IsRangeTileSPMAttack(this.mReg.cursor.GetXY()) && this.ce.GetActionChar().GetSPMUsed().GetTargetType() != SPM.TARGET_TYPE_UNOCCUPIED_FIELD)
					{
						// Tapping an enemy in that case is ignored, and the selection is kept.
						if (cursorChar != null && !cursorChar.IsAlly())
						{
							this.mReg.game.CheckCursorSwitchRequired();
							return;
						}
						this.CancelCharacterSelection();
						this.uiState = UI_STATE_START;
						this.SelectCharacter();
					}
					else
					{
						// Otherwise an empty tile may be a walk target. For normal skills, the
						// unit walks unless the tile is in skill range and the previewed zone
						// holds a char (then the tap is aiming). For empty-field skills, any tile
						// in skill range is a placement spot, so there is no walk.
						Coord xY = this.mReg.cursor.GetXY();
						if (this.mReg.charList.Get(xY) == null && this.ce.GetActionChar().GetSPMUsed().GetTargetType() != SPM.TARGET_TYPE_UNOCCUPIED_FIELD)
						{
							if (!this.mReg.mat.IsCharInAffectedZone() || !this.mReg.mat.IsRangeTileSPMAttack(xY))
							{
								this.Move();
							}
						}
						else if (this.mReg.charList.Get(xY) == null && this.ce.GetActionChar().GetSPMUsed().GetTargetType() == SPM.TARGET_TYPE_UNOCCUPIED_FIELD)
						{
							if (!this.mReg.mat.IsRangeTileSPMAttack(xY))
							{
								this.Move();
							}
						}
					}
				}
				break;
		}
		this.mReg.game.CheckCursorSwitchRequired();
	}

	/// <summary>
	/// Both the selected and the skill states fall back to the start state and undo the selection.
	/// In the start state there is nothing to cancel.
	/// </summary>
	public void Cancel()
	{
		switch (this.uiState)
		{
			case UI_STATE_START:
				break;
			case UI_STATE_SELECTED:
				this.uiState = UI_STATE_START;
				this.CancelCharacterSelection();
				break;
			case UI_STATE_SKILL_USAGE:
				this.uiState = UI_STATE_START;
				this.CancelCharacterSelection();
				break;
		}
	}

	/// <summary>
	/// Tries each case in order. An empty tile clears the overlays. Enemies and finished allies
	/// only get a greyed-out range preview. Bewitched allies get a message. Only an ally that can
	/// act becomes the action char.
	/// </summary>
	protected void SelectCharacter()
	{
		Char characterCursored = this.ce.GetCharacterCursored();
		if (characterCursored == null)
		{
			this.mReg.mat.RemoveRangeTilesMov();
			this.mReg.mat.RemoveRangeTilesSPMAttack();
			return;
		}
		if (!characterCursored.IsAlly())
		{
			this.VisualizeGreyedOutSelection(characterCursored);
			return;
		}
		if (characterCursored.HasFinishedTurn())
		{
			this.VisualizeGreyedOutSelection(characterCursored);
			return;
		}
		if (characterCursored.IsBewitched())
		{
			this.mReg.game.ShowMessageBox(string.Empty, "Bewitched units cannot be used.^^A fully skilled 'Heal' can remove this status effect.");
			return;
		}
		this.uiState = UI_STATE_SELECTED;
		// VisualizeSelectedMode sets the action char, so the GetActionChar calls below refer to
		// this char.
		this.VisualizeSelectedMode(characterCursored);
		if (this.mReg.game.IsUserTurn())
		{
			// The HUD button changes to Cancel only during the user's turn. The action panel opens
			// either way.
			this.mReg.game.panelHud.SetButtonMode(GameService.MODE_CANCEL);
		}
		this.mReg.game.panelHud.HideReplacables(true);
		this.actionPanel.Show(this.mReg, this.ce.GetActionChar(), new GUICallbackDelegateActionPanel(this.CallbackActionPanel));
		// A value of -1 means no default skill, so no panel entry is preselected.
		if (this.ce.GetActionChar().defaultSkill != -1)
		{
			this.actionPanel.PreselectAction(this.ce.GetActionChar().defaultSkill);
		}
	}

	/// <summary>
	/// Handles taps while a unit is selected with no skill chosen. First taps preview a single
	/// tile; a second tap on the same tile commits.
	/// </summary>
	protected void DetermineActionForSelectedChar()
	{
		Coord xY = this.mReg.cursor.GetXY();
		Char cursorChar = this.mReg.charList.Get(xY);
		if (cursorChar == null)
		{
			this.mReg.mat.RemoveAffectedAreaTiles();
			this.mReg.mat.SetAffectedAreaTiles(1, this.mReg.cursor.GetXY(), 1);
			// A second tap on an empty tile outside attack range ends the selection, unless the
			// unit is still walking. All other empty-tile taps go to Move, which ignores tiles
			// outside movement range.
			if (this.mReg.game.IsSameGridPosTappedAgain() && !this.mReg.mat.IsRangeTileSPMAttack(this.mReg.cursor.GetXY()) && !this.mReg.cursor.IsWalking())
			{
				this.CancelCharacterSelection();
				this.uiState = UI_STATE_START;
			}
			else
			{
				this.Move();
			}
		}
		else
		{
			// Tapping another ally moves the selection to it if that ally can still act. If not,
			// the tile is only highlighted.
			if (!cursorChar.Equals(this.mReg.ce.GetActionChar()) && cursorChar.IsAlly())
			{
				if (!cursorChar.HasFinishedTurn() && !cursorChar.IsBewitched())
				{
					this.CancelCharacterSelection();
					this.SelectCharacter();
				}
				else
				{
					this.mReg.mat.SetAffectedAreaTiles(1, this.mReg.cursor.GetXY(), 1);
				}
			}
			else if (this.mReg.game.IsSameGridPosTappedAgain())
			{
				this.Attack();
			}
			else
			{
				this.mReg.mat.RemoveAffectedAreaTiles();
				// A first tap on a foe marks the tile only when the position can be attacked,
				// which gives visible feedback before the confirming tap.
				if (this.mReg.mat.IsPositionAttackable(this.mReg.ce.GetActionChar(), this.mReg.cursor.GetXY()))
				{
					this.mReg.mat.SetAffectedAreaTiles(1, this.mReg.cursor.GetXY(), 1);
				}
			}
		}
	}

	/// <summary>
	/// Receives the action panel's choice. Any exception inside is swallowed, and the finally block
	/// always turns battlefield input back on.
	/// </summary>
	public void CallbackActionPanel(int chosenItem, bool flagLongPress)
	{
		try
		{
			Char cursorChar = this.mReg.charList.Get(this.mReg.cursor.GetXY());
			// Attack and Stay are tested first and both return, so their indices never reach the
			// generic skill branch below.
			if (chosenItem == PanelAction.ATTACK_BUTTON_INDEX)
			{
				// Clearing the used SPM makes later taps and CallbackMoved treat the unit as a
				// plain attacker.
				this.ce.GetActionChar().SetSPMUsed(null);
				this.VisualizeAttackMode(this.ce.GetActionChar());
				if (cursorChar != null && !cursorChar.Equals(this.mReg.ce.GetActionChar()) && cursorChar.IsAlly())
				{
					this.mReg.mat.RemoveAffectedAreaTiles();
				}
				this.uiState = UI_STATE_SELECTED;
				this.mReg.game.panelHud.SetSPMInfo();
				return;
			}
			if (chosenItem == PanelAction.STAY_BUTTON_INDEX)
			{
				this.Finish();
				return;
			}
			if (chosenItem > 0)
			{
				// GetSPMUsed is read right away, so the chosen skill must already be set on the
				// action char when this callback runs.
				this.VisualizeSpecialMoveMode(this.ce.GetActionChar());
				if (cursorChar != null && !cursorChar.Equals(this.mReg.ce.GetActionChar()) && cursorChar.IsAlly() && this.mReg.ce.GetActionChar().GetSPMUsed().GetTargetType() != SPM.TARGET_TYPE_FRIEND && this.mReg.ce.GetActionChar().GetSPMUsed().GetAoEType(this.ce.GetActionChar()) == 1)
				{
					this.mReg.mat.RemoveAffectedAreaTiles();
				}
				this.uiState = UI_STATE_SKILL_USAGE;
				this.mReg.game.panelHud.SetSPMInfo();
			}
		}
		catch
		{
		}
		finally
		{
			this.mReg.game.isBattlefieldInputActive = true;
		}
	}

	/// <summary>
	/// Walks the action char to the cursor tile. Tiles that are not valid walk targets only change
	/// the cursor or do nothing.
	/// </summary>
	public void Move()
	{
		// While an effect is active on the unit's tile, the move is refused with just a click
		// sound. Any failure of the sound call is ignored.
		if (this.mReg.effects.ExistsActiveEffectForTarget(this.ce.GetActionChar().GetXY()))
		{
			try
			{
				this.mReg.mgrSound.PlaySound(GameConfiguration.SOUND_BTN_CLICK);
			}
			catch
			{
			}
			return;
		}
		// A tile reachable only by attack or skill, not by walking, changes the cursor icon to
		// show the action that a second tap would do.
		if (!this.mat.IsRangeTileMov(this.mReg.cursor.GetXY()) && this.mat.IsRangeTileSPMAttack(this.mReg.cursor.GetXY()))
		{
			if (this.ce.GetActionChar().GetSPMUsed() != null)
			{
				this.mReg.cursor.SetCursorSPM();
			}
			else
			{
				this.mReg.cursor.SetCursorAttack();
			}
			return;
		}
		if (!this.mat.IsRangeTileMov(this.mReg.cursor.GetXY()))
		{
			return;
		}
		if (this.ce.GetActionChar().GetXY().Equals(this.mReg.cursor.GetXY()))
		{
			return;
		}
		this.mReg.cursor.SetCursorWalk();
		CoordList coordsMovRange = this.mat.GetCoordsMovRange();
		if (coordsMovRange != null)
		{
			// The attack range is removed before walking because it still describes the old
			// position. CallbackMoved rebuilds it from the new one.
			this.mat.RemoveRangeTilesSPMAttack();
			this.ce.GetActionChar().MoveTo(this.mReg.cursor.GetXY(), 0.16f, coordsMovRange);
		}
	}

	/// <summary>
	/// Rebuilds the overlays after the char arrives. If a skill is set, it shows the skill range,
	/// the affected-area preview and the cursor text. If not, it shows the plain attack range.
	/// </summary>
	public void CallbackMoved(Char chr)
	{
		if (chr.GetSPMUsed() != null)
		{
			this.mat.RemoveRangeTilesSPMAttack();
			if (chr.GetSPMUsed().GetTargetType() == SPM.TARGET_TYPE_FOE)
			{
				// Foe skills use the attack-range overlay; all other target types use the support
				// overlay.
				this.mat.SetAttackRangeTiles(chr.GetXY(), chr.GetSPMUsed().GetRangeType(chr));
			}
			else
			{
				this.mat.SetSupportRangeTiles(chr.GetXY(), chr.GetSPMUsed().GetRangeType(chr));
			}
			this.mat.RemoveAffectedAreaTiles();
			this.mat.SetAffectedAreaTiles(this.ce.GetActionChar().GetSPMUsed().GetTargetType(), this.mReg.cursor.GetXY(), this.ce.GetActionChar().GetSPMUsed().GetAoEType(this.ce.GetActionChar()));
			this.mReg.cursor.SetText(chr.GetSPMUsed().GetCursorText(chr));
		}
		else
		{
			this.mat.RemoveRangeTilesSPMAttack();
			this.mat.SetAttackRangeTiles(chr.GetXY(), chr.GetRangeType());
		}
		this.mReg.game.CheckCursorSwitchRequired();
	}

	/// <summary>
	/// The Stay action ends the turn without acting. Move statistics are added before the char is
	/// marked finished, while the original coordinate still holds the position from before the
	/// move.
	/// </summary>
	protected void Finish()
	{
		this.ce.GetActionChar().SetCharBlockedForThisTurn();
		this.uiState = UI_STATE_START;
		this.mReg.game.SetTextUsedSPM(string.Empty);
		this.ce.GetActionChar().SetSPMUsed(null);
		this.VisualizeStartMode();
		this.ApplyMovementStatistics();
		this.mReg.cmdQueue.SetFinishedTurnChar(this.ce.GetActionChar(), true);
		if (this.ce.GetActionChar().IsActionInvokedFromPool())
		{
			this.ce.GetActionChar().SetActionInvokedFromPool(false);
		}
	}

	protected void Attack()
	{
		this.mReg.cursor.SetCursorAttack();
		// Compared by reference, so only the very same object counts as the unit itself.
		if ((object)this.ce.GetCharacterCursored() == (object)this.ce.GetActionChar())
		{
			return;
		}
		// A target whose HP plus pending loss is already at or below zero is skipped. For example,
		// with HP 6 and pendingHPLoss -6 the sum is 0, and the tap does nothing.
		if (this.ce.GetCharacterCursored().GetHP() + this.ce.GetCharacterCursored().pendingHPLoss <= 0)
		{
			return;
		}
		if (!this.ce.CanAttack(this.ce.GetActionChar(), this.ce.GetCharacterCursored()))
		{
			return;
		}
		// Attacking a faction that is not at war needs friendly fire to be enabled, and then a
		// yes/no confirmation. With friendly fire disabled the tap is ignored.
		if (!Faction.IsWarBetween(this.ce.GetCharacterCursored().GetFaction(), this.ce.GetActionChar().GetFaction()))
		{
			if (GameOptions.flagFriendlyFire != GameOptions.TSST_0_DISABLE_FF)
			{
				this.mReg.game.dlgYesNo.Show(this.mReg, "Query", "Do you really want to attack an ally?", new GUICallbackDelegate(this.CallbackConfirmAttack));
			}
			return;
		}
		// The callback only checks for -1, so passing 2 goes straight to the confirmed path.
		this.CallbackConfirmAttack(2);
	}

	/// <summary>
	/// A choice of -1 means declined. Any other value makes the attack happen and ends the unit's
	/// turn. Input is turned back on in both cases.
	/// </summary>
	protected void CallbackConfirmAttack(int choice)
	{
		if (choice != -1)
		{
			this.ce.GetActionChar().SetCharBlockedForThisTurn();
			this.uiState = UI_STATE_START;
			this.mReg.cmdQueue.VisualizeNormalMode(this.ce.GetActionChar());
			this.ce.Attack(this.ce.GetActionChar(), this.ce.GetCharacterCursored(), this.ce.GetActionChar().GetAtk(), this.ce.GetActionChar().GetAtkType(), EffectFactory.GetWpnRelatedEffectId(this.ce.GetActionChar()), true, true, false);
			this.ApplyMovementStatistics();
			this.mReg.cmdQueue.SetFinishedTurnChar(this.ce.GetActionChar(), true);
			if (this.ce.GetActionChar().IsActionInvokedFromPool())
			{
				this.ce.GetActionChar().SetActionInvokedFromPool(false);
			}
		}
		this.mReg.game.isBattlefieldInputActive = true;
	}

	/// <summary>
	/// Checks the aimed skill against the rules for its target type. Returns true only when the
	/// skill ran at once, through CallbackConfirmSPMAttack(2) or low-level Replace. False means it
	/// was refused or handed to a dialog or panel, whose callback finishes the job.
	/// </summary>
	protected bool ExecuteSPM()
	{
		SPM sPMUsed = this.ce.GetActionChar().GetSPMUsed();
		// The range check runs first, for every target type.
		if (!ActRng.IsInRange(this.ce.GetActionChar().GetXY(), this.mReg.cursor.GetXY(), sPMUsed.GetRangeType(this.ce.GetActionChar())))
		{
			return false;
		}
		int targetType = sPMUsed.GetTargetType();
		if (targetType == SPM.TARGET_TYPE_FOE)
		{
			if (!this.mat.IsCharInAffectedZone())
			{
				return false;
			}
			// With friendly fire disabled, a foe skill needs at least one opponent of the Ally
			// faction in the affected zone.
			if (GameOptions.flagFriendlyFire == GameOptions.TSST_0_DISABLE_FF && !this.mat.IsOpponentInAffectedZone(Faction.ALLY))
			{
				return false;
			}
			// Spin Attack needs a char next to the user, found with GetAdjacentCharacter and
			// argument 2.
			if (sPMUsed.GetId() == SPMType.ID_SPIN_ATTACK && this.ce.GetAdjacentCharacter(this.ce.GetActionChar().GetXY(), 2) == null)
			{
				return false;
			}
			// Range type 8 also needs a free line of sight between the user and the cursor tile.
			if (sPMUsed.GetRangeType(this.ce.GetActionChar()) == 8 && !this.ce.IsFreeLineOfSight(this.ce.GetActionChar().GetXY(), this.mReg.cursor.GetXY()))
			{
				this.mReg.game.ShowMessageBox("Info", "Free line of sight is required between unit and opponent.");
				return false;
			}
			// If the user stands on a treasure while using a stealth skill, a dialog asks first.
			// If the player confirms, CallbackConfirmStealth turns off chest looting before the
			// skill runs.
			if (sPMUsed.GetId() == SPMType.ID_STEALTH_SHOT || sPMUsed.GetId() == SPMType.ID_STEALTH_STRIKE || sPMUsed.GetId() == SPMType.ID_THROW_KNIFE_ROGUE || sPMUsed.GetId() == SPMType.ID_ASSASSINATE)
			{
				if (this.ce.GetActionChar() != null && this.mReg.objList.IsTreasure(this.ce.GetActionChar().GetX(), this.ce.GetActionChar().GetY()))
				{
					this.mReg.game.dlgYesNo.Show(this.mReg, "Query", "Stealthed units cannot loot treasure chests.^^Do you want to continue nevertheless?", new GUICallbackDelegate(this.CallbackConfirmStealth));
					return false;
				}
			}
			if (sPMUsed.GetId() == SPMType.ID_WEB_HAUL && this.mReg.objList.IsOutpost(this.mReg.cursor.GetX(), this.mReg.cursor.GetY()))
			{
				this.mReg.game.ShowMessageBox("Info", "'" + sPMUsed.GetName(this.ce.GetActionChar()) + "' cannot be used on outposts.");
				return false;
			}
			// If friendly fire is allowed but only allies are in the zone, the player must
			// confirm. Skills with range type 0 skip this prompt.
			if (this.mat.IsCharInAffectedZone() && sPMUsed.GetRangeType(this.ce.GetActionChar()) != 0 && GameOptions.flagFriendlyFire != GameOptions.TSST_0_DISABLE_FF && !this.mat.IsOpponentInAffectedZone(Faction.ALLY))
			{
				this.mReg.game.dlgYesNo.Show(this.mReg, "Query", "Only allies are in the affected zone. Do you really want to continue?", new GUICallbackDelegate(this.CallbackConfirmSPMAttack));
				return false;
			}
			// Single-target foe skills cannot target the user's own tile or a unit that is not
			// hostile. Only the drain skills show a message; the others are refused silently.
			if (sPMUsed.GetAoEType(this.mReg.ce.GetActionChar()) == 1)
			{
				if (this.ce.GetActionChar().GetXY().Equals(this.mReg.cursor.GetXY()))
				{
					return false;
				}
				Char characterCursored = this.ce.GetCharacterCursored();
				if (characterCursored != null && !Faction.IsWarBetween(characterCursored.GetFaction(), this.ce.GetActionChar().GetFaction()))
				{
					if (sPMUsed.GetId() == SPMType.ID_SUCK_BLOOD || sPMUsed.GetId() == SPMType.ID_DRAIN_LIFE)
					{
						this.mReg.game.ShowMessageBox("Info", "'" + sPMUsed.GetName(this.ce.GetActionChar()) + "' cannot be used on allies.");
						return false;
					}
					return false;
				}
			}
		}
		else if (targetType == SPM.TARGET_TYPE_FRIEND)
		{
			if (!this.mat.IsCharInAffectedZone())
			{
				return false;
			}
			// Unless the option is TSST_2_ENABLE_FF_AND_SUPPORT, a friend skill needs a buddy of
			// the Ally faction in the zone. Change Positions is exempt from this rule.
			if (GameOptions.flagFriendlyFire != GameOptions.TSST_2_ENABLE_FF_AND_SUPPORT && !this.mat.IsBuddyInAffectedZone(Faction.ALLY) && this.ce.GetActionChar().GetSPMUsed().GetId() != SPMType.ID_CHANGE_POSITIONS)
			{
				return false;
			}
			if (this.ce.GetActionChar().GetSPMUsed().GetId() == SPMType.ID_SEND_HOME && !this.mat.IsAllyInAffectedZone())
			{
				return false;
			}
			if (this.ce.GetActionChar().GetSPMUsed().GetId() == SPMType.ID_SEND_HOME && this.ce.GetCharacterCursored() != null)
			{
				if (this.ce.GetCharacterCursored().IsHiddenOrProtected())
				{
					return false;
				}
				// Allies who have finished their turn can only be sent home when the skill level
				// is 3 or higher.
				if (this.ce.GetCharacterCursored().HasFinishedTurn() && this.ce.GetActionChar().GetSPMUsed().GetSkillLevel(this.ce.GetActionChar()) < 3)
				{
					this.mReg.game.ShowMessageBox("Info", "Allies who have finished their turn cannot be sent home, unless the 'Send Home' skill is maxed out.");
					return false;
				}
			}
			if (this.ce.GetActionChar().GetSPMUsed().GetId() == SPMType.ID_CHANGE_POSITIONS && this.ce.GetActionChar().GetXY().Equals(this.mReg.cursor.GetXY()))
			{
				return false;
			}
			if (this.ce.GetActionChar().GetSPMUsed().GetId() == SPMType.ID_CHANGE_SPEAR || this.ce.GetActionChar().GetSPMUsed().GetId() == SPMType.ID_CHANGE_BLADE)
			{
				// When the current attack type is 4, the weapon-change skills are refused with the
				// message shown.
				if (this.ce.GetActionChar().GetAtkType() == 4)
				{
					this.mReg.game.ShowMessageBox("Info", "You decide to keep your superior Holy damage weapon.");
					return false;
				}
			}
			if (this.ce.GetActionChar().GetSPMUsed().GetId() == SPMType.ID_INTERVENTION)
			{
				Char characterCursored2 = this.ce.GetCharacterCursored();
				if (characterCursored2 != null && Faction.IsWarBetween(characterCursored2.GetFaction(), this.ce.GetActionChar().GetFaction()))
				{
					this.mReg.game.ShowMessageBox("Info", "Intervention cannot be used on opponents.");
					return false;
				}
			}
			if (sPMUsed.GetId() == SPMType.ID_CHANGE_POSITIONS || sPMUsed.GetId() == SPMType.ID_INTERVENTION)
			{
				if (this.mReg.objList.IsOutpost(this.mReg.cursor.GetX(), this.mReg.cursor.GetY()) || this.mReg.objList.IsPillar(this.mReg.cursor.GetX(), this.mReg.cursor.GetY()))
				{
					this.mReg.game.ShowMessageBox("Info", "'" + sPMUsed.GetName(this.ce.GetActionChar()) + "' cannot be used on outposts or pillars.");
					return false;
				}
			}
			if (sPMUsed.GetId() == SPMType.ID_STEALTH && this.ce.GetActionChar() != null && this.mReg.objList.IsTreasure(this.ce.GetActionChar().GetX(), this.ce.GetActionChar().GetY()))
			{
				this.mReg.game.dlgYesNo.Show(this.mReg, "Query", "Stealthed units cannot loot treasure chests.^^Do you want to continue nevertheless?", new GUICallbackDelegate(this.CallbackConfirmStealth));
				return false;
			}
			if (sPMUsed.GetId() == SPMType.ID_CHANGE_POSITIONS)
			{
				// The flag is set before the skill runs, while validation is still going on. Later
				// checks can still refuse the skill after this point.
				this.bCriticalUserInput = true;
			}
			if (sPMUsed.GetId() == SPMType.ID_REPLACE)
			{
				this.allyCallName = null;
				// Checks whether the ally faction has any outposts.
				if (this.mReg.objList.GetCoords(ObjType.OUTPOST_ALLY).GetSize() == 0)
				{
					this.mReg.game.ShowMessageBox("Info", "The Ally faction doesn't have any outposts here.");
					return false;
				}
				// Below level 2, a random pool unit that is not knocked out is picked and run at
				// once with choice 1, so the method returns true. At level 2 or higher, the player
				// chooses in the pool panel, and CallbackCharPoolSPMReplace finishes the action.
				if (SPMFactory.Create(this.mReg, SPMType.ID_REPLACE).GetSkillLevel(this.ce.GetActionChar()) < 2)
				{
					Char randomActiveUnitFromAllyPool = this.GetRandomActiveUnitFromAllyPool();
					if (randomActiveUnitFromAllyPool == null)
					{
						this.mReg.game.ShowMessageBox("Info", "No more unit available.");
						return false;
					}
					this.allyCallName = randomActiveUnitFromAllyPool.GetFirstName();
					this.CallbackCharPoolSPMReplace(1);
					return true;
				}
				else
				{
					this.mReg.game.SwitchOffBattlefield();
					this.actionPanel.SetActive(false);
					this.mReg.game.panelCharPool.Show(this.mReg, new GUICallbackDelegate(this.CallbackCharPoolSPMReplace), PanelCharPool.CALL_TYPE_REPLACE, false);
					return false;
				}
			}
		}
		else if (targetType == SPM.TARGET_TYPE_UNOCCUPIED_FIELD)
		{
			// Empty-field skills need a walkable tile under the cursor. The earlier branch in
			// Execute has already made sure no char stands there.
			if (!this.mReg.ce.IsWalkable(this.mReg.cursor.GetX(), this.mReg.cursor.GetY()))
			{
				return false;
			}
			if (sPMUsed.GetId() == SPMType.ID_SUMMON || sPMUsed.GetId() == SPMType.ID_ALLY_CALL)
			{
				// Summon and Ally Call stop when the number of active allies has reached the
				// pool's limit.
				if (this.mReg.charList.GetNoOfAllies() >= this.mReg.allyPool.GetMaxActiveFactionMembers())
				{
					this.mReg.game.ShowMessageBox("Info", string.Concat(new object[]
					{
						"Maximum of active allies reached (",
						this.mReg.charList.GetNoOfAllies(),
						"/",
						this.mReg.allyPool.GetMaxActiveFactionMembers(),
						")."
					}));
					return false;
				}
			}
			if (sPMUsed.GetId() == SPMType.ID_SUMMON || sPMUsed.GetId() == SPMType.ID_ALLY_CALL)
			{
				if (this.mReg.objList.IsOutpost(this.mReg.cursor.GetX(), this.mReg.cursor.GetY()) || this.mReg.objList.IsPillar(this.mReg.cursor.GetX(), this.mReg.cursor.GetY()))
				{
					this.mReg.game.ShowMessageBox("Info", "'" + sPMUsed.GetName(this.ce.GetActionChar()) + "' cannot be used on top of outposts or pillars.");
					return false;
				}
			}
			// Ally Call always hands control to the pool panel. It repeats the limit check, this
			// time counting Ally faction members, and then returns false.
			if (sPMUsed.GetId() == SPMType.ID_ALLY_CALL)
			{
				this.allyCallName = null;
				if (this.mReg.objList.GetCoords(ObjType.OUTPOST_ALLY).GetSize() == 0)
				{
					this.mReg.game.ShowMessageBox("Info", "The Ally faction doesn't have any outposts here.");
					return false;
				}
				if (this.mReg.charList.GetNoOfFactionMembers(Faction.ALLY) >= this.mReg.allyPool.GetMaxActiveFactionMembers())
				{
					this.mReg.game.ShowMessageBox("Info", string.Concat(new object[]
					{
						"Activation limit reached (",
						this.mReg.charList.GetNoOfFactionMembers(Faction.ALLY),
						"/",
						this.mReg.allyPool.GetMaxActiveFactionMembers(),
						")."
					}));
					return false;
				}
				this.mReg.game.SwitchOffBattlefield();
				this.actionPanel.SetActive(false);
				this.mReg.game.panelCharPool.Show(this.mReg, new GUICallbackDelegate(this.CallbackCharPoolSPMAlly), PanelCharPool.CALL_TYPE_ALLY_CALL, false);
				return false;
			}
		}
		// All checks passed, so the skill runs now. The value 2 only needs to differ from -1.
		this.CallbackConfirmSPMAttack(2);
		return true;
	}

	/// <summary>
	/// Returns a pool unit that is not knocked out. The search starts at a random index and wraps
	/// around, so with 4 units and a start of 2 it checks indices 2, 3, 0, 1. It returns null if
	/// the pool is empty or every unit is still knocked out.
	/// </summary>
	private Char GetRandomActiveUnitFromAllyPool()
	{
		int size = this.mReg.allyPool.GetSize();
		if (size <= 0)
		{
			return null;
		}
		Char result = null;
		int startIndex = Randomizer.getInt(0, size - 1);
		bool found = false;
		for (int i = 0; i < size; i++)
		{
			int index = (startIndex + i) % size;
			result = this.mReg.allyPool.GetChar(index);
			if (result.GetTurnsStillKnockedOut() <= 0)
			{
				found = true;
				break;
			}
		}
		if (found)
		{
			return result;
		}
		return null;
	}

	/// <summary>
	/// A choice of -1 means the pool panel was cancelled. The battlefield and action panel come
	/// back, and the unit stays in skill mode. Any other choice runs the skill at the cursor tile
	/// and ends the unit's turn.
	/// </summary>
	public void CallbackCharPoolSPMAlly(int choice)
	{
		if (choice != -1)
		{
			this.ce.GetActionChar().SetCharBlockedForThisTurn();
			this.ce.GetActionChar().GetSPMUsed().Execute(this.ce.GetActionChar(), this.mReg.cursor.GetXY());
			this.bCriticalUserInput = true;
			this.uiState = UI_STATE_START;
			this.mReg.game.CheckCursorSwitchRequired();
			this.VisualizeStartMode();
			this.ApplyMovementStatistics();
			this.mReg.cmdQueue.SetFinishedTurnChar(this.ce.GetActionChar(), true);
			if (this.ce.GetActionChar().IsActionInvokedFromPool())
			{
				this.ce.GetActionChar().SetActionInvokedFromPool(false);
			}
			this.mReg.game.SwitchOnBattlefield();
			this.mReg.game.panelHud.SetButtonMode(GameService.MODE_NEXT_ALLY);
		}
		else
		{
			this.mReg.game.SwitchOnBattlefield();
			this.actionPanel.SetActive(true);
			this.mReg.game.panelHud.SetButtonMode(GameService.MODE_CANCEL);
		}
	}

	/// <summary>
	/// Runs the Replace skill with the choice made. Unlike the ally-call callback, it does not mark
	/// the char as finished in the command queue.
	/// </summary>
	public void CallbackCharPoolSPMReplace(int choice)
	{
		if (choice != -1)
		{
			this.ce.GetActionChar().SetCharBlockedForThisTurn();
			this.ce.GetActionChar().GetSPMUsed().Execute(this.ce.GetActionChar(), this.mReg.cursor.GetXY());
			this.bCriticalUserInput = true;
			this.uiState = UI_STATE_START;
			this.mReg.game.CheckCursorSwitchRequired();
			this.VisualizeStartMode();
			this.ApplyMovementStatistics();
			if (this.ce.GetActionChar().IsActionInvokedFromPool())
			{
				this.ce.GetActionChar().SetActionInvokedFromPool(false);
			}
			this.mReg.game.SwitchOnBattlefield();
			this.mReg.game.panelHud.SetButtonMode(GameService.MODE_NEXT_ALLY);
		}
		else
		{
			this.mReg.game.SwitchOnBattlefield();
			this.actionPanel.SetActive(true);
			this.mReg.game.panelHud.SetButtonMode(GameService.MODE_CANCEL);
		}
	}

	/// <summary>
	/// Looting is turned off only on a yes answer. The same choice is then passed on, so
	/// CallbackConfirmSPMAttack decides whether the skill runs.
	/// </summary>
	protected void CallbackConfirmStealth(int choice)
	{
		if (choice == DlgYesNo.RESPONSE_YES)
		{
			this.ce.GetActionChar().canLootChest = false;
		}
		this.CallbackConfirmSPMAttack(choice);
	}

	/// <summary>
	/// A yes answer also resets the UI state and the cursor. When ExecuteSPM calls this directly
	/// and returns true, Execute does that reset itself.
	/// </summary>
	protected void CallbackConfirmSPMAttack(int choice)
	{
		if (choice == DlgYesNo.RESPONSE_YES)
		{
			this.bCriticalUserInput = true;
			this.uiState = UI_STATE_START;
			this.mReg.cursor.SetCursorNormal();
		}
		if (choice != -1)
		{
			this.ce.GetActionChar().SetCharBlockedForThisTurn();
			this.ce.GetActionChar().GetSPMUsed().Execute(this.ce.GetActionChar(), this.mReg.cursor.GetXY());
			this.VisualizeStartMode();
			this.ApplyMovementStatistics();
			this.mReg.cmdQueue.SetFinishedTurnChar(this.ce.GetActionChar(), true);
			if (this.ce.GetActionChar().IsActionInvokedFromPool())
			{
				this.ce.GetActionChar().SetActionInvokedFromPool(false);
			}
		}
		this.mReg.game.isBattlefieldInputActive = true;
	}

	/// <summary>
	/// Undoes an action that was not committed. A unit taken from the pool is sent back, and its
	/// employment counters are reduced by one. Any other unit is put back on the coordinate it had
	/// before this selection. Does nothing when no char is selected.
	/// </summary>
	public void CancelCharacterSelection()
	{
		if (this.ce.GetActionChar() == null)
		{
			return;
		}
		this.uiState = UI_STATE_START;
		this.ce.GetActionChar().SetSPMUsed(null);
		this.mReg.game.panelHud.fontSPMText.SetActive(false);
		Char cursorChar = this.mReg.charList.Get(this.mReg.cursor.GetXY());
		// The HUD tab is chosen by whether a char stands on the cursor tile now.
		if (cursorChar == null)
		{
			this.mReg.game.panelHud.tabChar.SetActive(false);
			this.mReg.game.panelHud.tabNonChar.SetActive(true);
		}
		else
		{
			this.mReg.game.panelHud.tabChar.SetActive(true);
			this.mReg.game.panelHud.tabNonChar.SetActive(false);
		}
		if (this.ce.GetActionChar().IsActionInvokedFromPool())
		{
			this.mReg.allyPool.Deactivate(this.ce.GetActionChar());
			this.ce.GetActionChar().statEmployed--;
			this.mReg.sm.GetCurrentScenarioStats().statEmployedAllies--;
			this.ce.GetActionChar().SetActionInvokedFromPool(false);
		}
		else
		{
			Coord actionCharOrigCoord = this.ce.GetActionCharOrigCoord();
			this.ce.SetPosition(this.ce.GetActionChar(), actionCharOrigCoord.GetX(), actionCharOrigCoord.GetY());
		}
		this.mReg.ce.SetActionChar(null);
		this.VisualizeStartMode();
	}

	/// <summary>
	/// Removes every overlay and hides the action panel. The Next Ally button comes back only
	/// during the user's turn.
	/// </summary>
	public void VisualizeStartMode()
	{
		this.mat.RemoveRangeTilesMov();
		this.mat.RemoveRangeTilesSPMAttack();
		this.mat.RemoveSelectionTile();
		this.mReg.game.CheckCursorSwitchRequired();
		if (this.mReg.game.IsUserTurn())
		{
			this.mReg.game.panelHud.SetButtonMode(GameService.MODE_NEXT_ALLY);
		}
		this.mReg.game.panelHud.HideReplacables(false);
		this.actionPanel.SetActive(false);
		this.mReg.game.panelHud.EnforceUpdate();
	}

	public void VisualizeSelectedMode(Char chr)
	{
		// Setting the action char here is what makes a unit count as selected for the rest of this
		// class.
		this.ce.SetActionChar(chr);
		this.mat.SetMovementRangeTiles(chr, false);
		this.mat.SetAttackRangeTiles(chr.GetXY(), chr.GetRangeType());
		this.mat.SetSelectionTile(chr);
		this.mReg.game.CheckCursorSwitchRequired();
	}

	/// <summary>
	/// Skipped while the game is busy. The action char is cleared, so a greyed-out preview never
	/// leaves a unit selected.
	/// </summary>
	public void VisualizeGreyedOutSelection(Char chr)
	{
		if (this.mReg.game.isBusy)
		{
			return;
		}
		this.ce.SetActionChar(null);
		this.mat.SetMovementRangeTiles(chr, true);
		int maxRange = ActRng.GetMaxRange(chr.GetRangeType());
		if (chr.CanUseSPM(SPMType.ID_REACH_OUT))
		{
			// Reach Out adds one to the previewed attack reach. For example, a maximum range of 2
			// is shown as 3.
			maxRange++;
		}
		this.mat.SetAttackRangeTilesGreyedOut(chr.GetXY(), chr.GetMovRange(), maxRange);
	}

	public void VisualizeMovedMode(Char chr)
	{
		this.mReg.game.CheckCursorSwitchRequired();
	}

	public void VisualizeAttackMode(Char chr)
	{
		this.mat.SetAttackRangeTiles(chr.GetXY(), chr.GetRangeType());
		this.mat.SetAffectedAreaTiles(1, this.mReg.cursor.GetXY(), 1);
		this.mReg.game.CheckCursorSwitchRequired();
	}

	public void VisualizeSpecialMoveMode(Char chr)
	{
		if (chr.GetSPMUsed().GetTargetType() == SPM.TARGET_TYPE_FOE)
		{
			this.mat.SetAttackRangeTiles(chr.GetXY(), chr.GetSPMUsed().GetRangeType(chr));
		}
		else
		{
			this.mat.SetSupportRangeTiles(chr.GetXY(), chr.GetSPMUsed().GetRangeType(chr));
		}
		// Uses the AoE type for the given char, but reads the skill from the action char, so the
		// two are expected to be the same unit.
		this.mat.SetAffectedAreaTiles(this.ce.GetActionChar().GetSPMUsed().GetTargetType(), this.mReg.cursor.GetXY(), this.ce.GetActionChar().GetSPMUsed().GetAoEType(chr));
		this.mReg.game.CheckCursorSwitchRequired();
	}

	/// <summary>
	/// Adds the distance from the original coordinate to the current position to the char's counter
	/// and to the scenario's counter. Only committed actions call it; a cancelled move adds
	/// nothing.
	/// </summary>
	private void ApplyMovementStatistics()
	{
		int distance = this.ce.GetActionCharOrigCoord().GetDistance(this.ce.GetActionChar().GetXY());
		this.ce.GetActionChar().statMoved += distance;
		this.mReg.sm.GetCurrentScenarioStats().statAlliesMoved += distance;
	}
}
