/// <summary>
/// Combat and movement queries for characters on the battlefield. It covers dealing attacks and
/// applying HP changes, experience awards, and attack and movement checks. It also covers path and
/// reachable-tile searches, line of sight, and access to the acting or cursored character.
/// </summary>
public interface IEngineCharacter
{
	void DoHPChangeAndRemovalOnDeath(Char chr, int hpDelta, bool flagOverhealPossible);

	int GetExpForAction(Char actor);

	int GetExpForCounter(Char actor);

	int GetExpForKillingBlow(Char actor);

	void Attack(Char chrAttacker, Char chrDefender, int baseDamage, int attackType, int effectId, bool flagCounterPossible, bool flagCriticalPossible, bool flagSPMAttack);

	/// <summary>
	/// Unlike Attack, this takes damage and a critical outcome that are already settled, and it
	/// takes no base damage, attack type or critical-possible flag.
	/// </summary>
	void AttackWithPrecalculatedDmg(Char chrAttacker, Char chrDefender, int effectiveDmg, bool flagCriticalHit, int effectId, bool flagCounterPossible, bool flagSPMAttack);

	Damage CalculateEffectiveDamage(Char chrAttacker, Char chrDefender, int baseDamage, int attackType, bool flagCriticalPossible);

	bool CanAttack(Char chrAttacker, Char chrDefender);

	/// <summary>
	/// The three CanAttack overloads check against a defender, against a target coordinate, or
	/// against a target from an explicit start coordinate.
	/// </summary>
	bool CanAttack(Char chr, Coord toXY);

	bool CanAttack(Char chr, Coord fromXY, Coord toXY);

	bool CanAttackCursor(Char chr);

	bool IsWalkable(int x, int y);

	CoordList GetWalkableActionPositions(Coord startPos, int rangeType);

	bool CanMoveTo(Char chr, Coord toXY);

	bool CanMoveToCursor(Char chr);

	CoordList GetCanMoveToPositions(Coord startPos, int walkingRange);

	CoordList GetCanMoveToPositionsIgnoreNewCharPos(Char chrIgnored, Coord startPos, int walkingRange);

	CoordList DetermineWalkingPath(Char chr, Coord toXY, bool flagSimulateWalkableDestination);

	Char GetActionChar();

	Coord GetActionCharOrigCoord();

	Char GetCharacter(int x, int y);

	Char GetCharacterCursored();

	void SetActionChar(Char chr);

	void SetPosition(Char chr, int x, int y);

	int GetNoOfAdjacentOpponents0IfBuddies(Char chr, Coord pos, int aoeType);

	Char GetAdjacentCharacter(Coord pos, int aoeType);

	bool IsFreeLineOfSight(Coord pos1, Coord pos2);

	int GetLvlDiffAndClassAbilityAdaptedDamage(Char chrAttacker, Char chrDefender, int baseDamage);
}
