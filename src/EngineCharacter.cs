/*
 * Applies the per-character battle rules on a tile grid. It answers where a character can stand or
 * walk, using a square scan or a breadth-first flood, and whether it may attack a tile. It works
 * out damage in a fixed pipeline: dice roll, level and class modifiers, critical hit, then defence
 * and the life-saver roll. It runs attacks and counters by updating statistics, experience and a
 * character's pendingHPLoss, then queuing animations and HP changes on the command queue. It also
 * handles knockout on death, kill rewards and the chances of special skills. Two private fields
 * carry state between calls: flagEvade and flagLifeSaverOrigDamage.
 */
using UnityEngine;
using System.Collections.Generic;

public class EngineCharacter : IEngineCharacter
{
	/// <summary>
	/// Central registry. The constructor caches the tile grid, command queue and character list
	/// from it, and other services (cursor, sound, scenario manager, game, item store, object list)
	/// are read from it on each use.
	/// </summary>
	protected SystemRegistry mReg;
	protected TileGrid tileGrid;
	protected CommandQueue commandQueue;
	protected CharList charList;
	/// <summary>
	/// Character currently taking its action. It is set by SetActionChar and is null until then.
	/// </summary>
	protected Char actionChar;
	/// <summary>
	/// Tile the action character stood on when it was selected. The constructor creates this object
	/// once, and SetActionChar re-sets it instead of replacing it.
	/// </summary>
	protected Coord actionCharPosOrig;
	protected bool noMoreSearchTries;
	protected CharVector ai_actors;
	protected CharVector ai_buddies;
	protected CharVector ai_opponents;
	protected CharVector ai_opponents_including_hidden;

	/// <summary>
	/// Only the registry is stored. The grid, queue and list are copied out of it here, so the
	/// registry must already hold them when this object is built.
	/// </summary>
	public EngineCharacter(SystemRegistry reg)
	{
		this.mReg = reg;
		this.tileGrid = this.mReg.tileGrid;
		this.commandQueue = this.mReg.cmdQueue;
		this.charList = this.mReg.charList;
		this.actionCharPosOrig = new Coord(0, 0);
		this.damage = new Damage();
	}

	/// <summary>
	/// A null character clears the action character but leaves the stored original coordinate at
	/// its previous value.
	/// </summary>
	public void SetActionChar(Char chr)
	{
		this.actionChar = chr;

		if (chr != null)
		{
			this.actionCharPosOrig.Set(chr.GetX(), chr.GetY());
		}
	}

	public Char GetActionChar()
	{
		return this.actionChar;
	}

	public Coord GetActionCharOrigCoord()
	{
		return this.actionCharPosOrig;
	}

	/// <summary>
	/// Looks up whichever character stands on the tile under the cursor, or null if the tile is
	/// empty.
	/// </summary>
	public Char GetCharacterCursored()
	{
		return this.GetCharacter(this.mReg.cursor.GetX(), this.mReg.cursor.GetY());
	}

	public Char GetCharacter(int x, int y)
	{
		return this.charList.Get(x, y);
	}


	public void SetPosition(Char chr, int x, int y)
	{
		chr.SetXY(x, y);
	}


	/// <summary>
	/// A tile counts as free only when the grid marks it walkable and no character of any faction
	/// stands on it. Allies therefore block each other here.
	/// </summary>
	public bool IsWalkable(int x, int y)
	{
		// tile have to be walkable

		if (!this.tileGrid.IsWalkable(x, y))
		{
			return false;
		}

		// no char
		if (this.GetCharacter(x, y) != null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Adds (x, y) to coords when it is not the start tile, lies within walkingRange by
	/// Coord.GetDistance, and is walkable and unoccupied. Obstacles between start and tile are not
	/// considered, only the tile itself.
	/// </summary>
	private void CheckAndAddWalkableCoord(CoordList coords, Coord startPos, int x, int y, int walkingRange)
	{
		if (startPos.Equals(x, y))
		{
			return;
		}

		// reachable in walking
		if (startPos.GetDistance(x, y) > walkingRange)
		{
			return;
		}

		if (this.IsWalkable(x, y))
		{
			coords.Add(new Coord(x, y));
		}
	}

	/// <summary>
	/// Same filter as CheckAndAddWalkableCoord, except that only the tile grid is asked. A tile
	/// holding a character is still added if its ground is walkable.
	/// </summary>
	private void CheckAndAddWalkableCoordIgnoreCharacters(CoordList coords, Coord startPos, int x, int y, int walkingRange)
	{
		if (startPos.Equals(x, y))
		{
			return;
		}

		// reachable in walking
		if (startPos.GetDistance(x, y) > walkingRange)
		{
			return;
		}

		if (this.tileGrid.IsWalkable(x, y))
		{
			coords.Add(new Coord(x, y));
		}
	}

	/// <summary>
	/// Same square scan as GetUnoccupiedPositionsInWalkingDistance, but each tile is passed to the
	/// grid-only test. Despite the name, occupied tiles with walkable ground are included.
	/// </summary>
	public CoordList GetUnoccupiedPositionsInWalkingDistanceIgnoringCharacters(Coord startPos, int walkingRange)
	{
		CoordList coords = new CoordList();
		int x = startPos.GetX();
		int y = startPos.GetY();

		for (int width = x - walkingRange; width < x; width++)
		{
			for (int height = y - walkingRange; height <= y; height++)
			{
				this.CheckAndAddWalkableCoordIgnoreCharacters(coords, startPos, width, height, walkingRange);
			}
		}

		for (int width = x + walkingRange; width >= x; width--)
		{
			for (int height = y - walkingRange; height <= y; height++)
			{
				this.CheckAndAddWalkableCoordIgnoreCharacters(coords, startPos, width, height, walkingRange);
			}
		}

		for (int width = x - walkingRange; width < x; width++)
		{
			for (int height = y + walkingRange; height > y; height--)
			{
				this.CheckAndAddWalkableCoordIgnoreCharacters(coords, startPos, width, height, walkingRange);
			}
		}

		for (int width = x + walkingRange; width >= x; width--)
		{
			for (int height = y + walkingRange; height > y; height--)
			{
				this.CheckAndAddWalkableCoordIgnoreCharacters(coords, startPos, width, height, walkingRange);
			}
		}

		return coords;
	}

	/// <summary>
	/// Collects candidate destinations by scanning the square of side 2*walkingRange+1 around
	/// startPos. It keeps tiles within the range distance that are walkable and empty. It does not
	/// check that a tile is connected to the start. DetermineWalkingPath builds its path search on
	/// this list.
	/// </summary>
	public CoordList GetUnoccupiedPositionsInWalkingDistance(Coord startPos, int walkingRange)
	{
		CoordList coords = new CoordList();
		int x = startPos.GetX();
		int y = startPos.GetY();

		// The four loops split the square into halves by column, the left columns x-r..x-1 and the
		// right columns x..x+r, and into halves by row, y-r..y and y+r..y+1. Every tile is visited
		// exactly once. With r=1 at (5,5), loop one gives (4,4),(4,5), loop two gives
		// (6,4),(6,5),(5,4) and skips (5,5), loop three gives (4,6), and loop four gives
		// (6,6),(5,6).
		for (int width = x - walkingRange; width < x; width++)
		{
			for (int height = y - walkingRange; height <= y; height++)
			{
				this.CheckAndAddWalkableCoord(coords, startPos, width, height, walkingRange);
			}
		}

		for (int width = x + walkingRange; width >= x; width--)
		{
			for (int height = y - walkingRange; height <= y; height++)
			{
				this.CheckAndAddWalkableCoord(coords, startPos, width, height, walkingRange);
			}
		}

		for (int width = x - walkingRange; width < x; width++)
		{
			for (int height = y + walkingRange; height > y; height--)
			{
				this.CheckAndAddWalkableCoord(coords, startPos, width, height, walkingRange);
			}
		}

		for (int width = x + walkingRange; width >= x; width--)
		{
			for (int height = y + walkingRange; height > y; height--)
			{
				this.CheckAndAddWalkableCoord(coords, startPos, width, height, walkingRange);
			}
		}

		return coords;
	}


	/// <summary>
	/// Applies the offset pattern for rangeType to startPos and keeps each resulting tile that is
	/// walkable and unoccupied. No distance check is made, so the pattern alone decides reach.
	/// </summary>
	public CoordList GetWalkableActionPositions(Coord startPos, int rangeType)
	{
		CoordList coords = new CoordList();

		int x = startPos.GetX();
		int y = startPos.GetY();

		int[,] rangeCoordPattern = ActRng.GetRangePattern(rangeType);

		// Each row of the pattern is one [dx, dy] pair. GetLength(0) is the number of offsets.
		for (int i = 0; i < rangeCoordPattern.GetLength(0); i++)
		{
			int width = x + rangeCoordPattern[i, 0];
			int height = y + rangeCoordPattern[i, 1];

			if (this.IsWalkable(width, height))
			{
				coords.Add(new Coord(width, height));
			}
		}

		return coords;
	}

	public bool CanMoveToCursor(Char chr)
	{
		return (this.CanMoveTo(chr, this.mReg.cursor.GetXY()));
	}

	/// <summary>
	/// Reachability is reduced to DetermineWalkingPath returning a list. With the simulate flag
	/// false, the destination must itself be an empty walkable tile. A move to the character's own
	/// tile yields null and so false.
	/// </summary>
	public bool CanMoveTo(Char chr, Coord toXY)
	{
		CoordList coords = this.DetermineWalkingPath(chr, toXY, false);

		if (coords == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Breadth-first flood over the four orthogonal neighbours, giving tiles that can actually be
	/// reached around occupied or unwalkable tiles within walkingRange steps. checkPositions is
	/// used as a FIFO queue (PopFirst, Add at the end) and stepsTo holds each tile's step count.
	/// </summary>
	public CoordList GetCanMoveToPositions(Coord startPos, int walkingRange)
	{
		CoordList coords = new CoordList();
		CoordList checkPositions = new CoordList();
		Dictionary<Coord, int> stepsTo = new Dictionary<Coord, int>();

		checkPositions.Add(startPos);
		stepsTo[startPos] = 0;
		// Because tiles leave the queue in order of step count, the first time a tile is added is
		// along a shortest route. The ContainsContent check stops a tile from being added or
		// expanded twice. With range 2 on an open grid, the four neighbours get step 1 and the
		// eight tiles two steps away get step 2. Tiles at step 2 produce step 3 and add nothing
		// more.
		while (!checkPositions.IsEmpty())
		{
			// calc neighbours
			Coord centralPos = checkPositions.PopFirst();
			int stepsToThisTile = stepsTo[centralPos] + 1;
			int xNeigh = centralPos.GetX();
			int yNeigh = centralPos.GetY() - 1;

			// The start tile is not put in the result at the beginning. It is added later only if
			// IsWalkable accepts it, which is not the case while a character stands there.
			if ((stepsToThisTile <= walkingRange) && this.IsWalkable(xNeigh, yNeigh) && !coords.ContainsContent(xNeigh, yNeigh))
			{
				Coord neighbourPos = new Coord(xNeigh, yNeigh);
				coords.Add(neighbourPos);
				stepsTo[neighbourPos] = stepsToThisTile;
				checkPositions.Add(neighbourPos);
			}

			xNeigh = centralPos.GetX();
			yNeigh = centralPos.GetY() + 1;
			if ((stepsToThisTile <= walkingRange) && this.IsWalkable(xNeigh, yNeigh) && !coords.ContainsContent(xNeigh, yNeigh))
			{
				Coord neighbourPos = new Coord(xNeigh, yNeigh);
				coords.Add(neighbourPos);
				stepsTo[neighbourPos] = stepsToThisTile;
				checkPositions.Add(neighbourPos);
			}

			xNeigh = centralPos.GetX() - 1;
			yNeigh = centralPos.GetY();
			if ((stepsToThisTile <= walkingRange) && this.IsWalkable(xNeigh, yNeigh) && !coords.ContainsContent(xNeigh, yNeigh))
			{
				Coord neighbourPos = new Coord(xNeigh, yNeigh);
				coords.Add(neighbourPos);
				stepsTo[neighbourPos] = stepsToThisTile;
				checkPositions.Add(neighbourPos);
			}

			xNeigh = centralPos.GetX() + 1;
			yNeigh = centralPos.GetY();
			if ((stepsToThisTile <= walkingRange) && this.IsWalkable(xNeigh, yNeigh) && !coords.ContainsContent(xNeigh, yNeigh))
			{
				Coord neighbourPos = new Coord(xNeigh, yNeigh);
				coords.Add(neighbourPos);
				stepsTo[neighbourPos] = stepsToThisTile;
				checkPositions.Add(neighbourPos);
			}
		}

		checkPositions.Clear();
		stepsTo.Clear();

		return coords;
	}





	/// <summary>
	/// Same breadth-first flood as GetCanMoveToPositions, except that the tile currently held by
	/// chrIgnored counts as passable and can appear in the result. chrIgnored is dereferenced for
	/// every neighbour, so it must not be null.
	/// </summary>
	public CoordList GetCanMoveToPositionsIgnoreNewCharPos(Char chrIgnored, Coord startPos, int walkingRange)
	{
		CoordList coords = new CoordList();
		CoordList checkPositions = new CoordList();
		Dictionary<Coord, int> stepsTo = new Dictionary<Coord, int>();

		checkPositions.Add(startPos);
		stepsTo[startPos] = 0;
		while (!checkPositions.IsEmpty())
		{
			// calc neighbours
			Coord centralPos = checkPositions.PopFirst();
			int stepsToThisTile = stepsTo[centralPos] + 1;

			// ---- neighbour 1 ----
			int xNeigh = centralPos.GetX();
			int yNeigh = centralPos.GetY() - 1;

			if (stepsToThisTile <= walkingRange)
			{
				// The exception compares against chrIgnored's current position on each check, so
				// the result depends on where that character stands when this runs.
				if (this.IsWalkable(xNeigh, yNeigh) || chrIgnored.GetXY().Equals(xNeigh, yNeigh))
				{
					if (!coords.ContainsContent(xNeigh, yNeigh))
					{
						Coord neighbourPos = new Coord(xNeigh, yNeigh);
						coords.Add(neighbourPos);
						stepsTo[neighbourPos] = stepsToThisTile;
						checkPositions.Add(neighbourPos);
					}
				}
			}
			// ---- neighbour 2 ----
			xNeigh = centralPos.GetX();
			yNeigh = centralPos.GetY() + 1;
			if (stepsToThisTile <= walkingRange)
			{
				if (this.IsWalkable(xNeigh, yNeigh) || chrIgnored.GetXY().Equals(xNeigh, yNeigh))
				{
					if (!coords.ContainsContent(xNeigh, yNeigh))
					{
						Coord neighbourPos = new Coord(xNeigh, yNeigh);
						coords.Add(neighbourPos);
						stepsTo[neighbourPos] = stepsToThisTile;
						checkPositions.Add(neighbourPos);
					}
				}
			}

			// ---- neighbour 3 ----
			xNeigh = centralPos.GetX() - 1;
			yNeigh = centralPos.GetY();
			if (stepsToThisTile <= walkingRange)
			{
				if (this.IsWalkable(xNeigh, yNeigh) || chrIgnored.GetXY().Equals(xNeigh, yNeigh))
				{
					if (!coords.ContainsContent(xNeigh, yNeigh))
					{
						Coord neighbourPos = new Coord(xNeigh, yNeigh);
						coords.Add(neighbourPos);
						stepsTo[neighbourPos] = stepsToThisTile;
						checkPositions.Add(neighbourPos);
					}
				}
			}

			// ---- neighbour 4 ----
			xNeigh = centralPos.GetX() + 1;
			yNeigh = centralPos.GetY();
			if (stepsToThisTile <= walkingRange)
			{
				if (this.IsWalkable(xNeigh, yNeigh) || chrIgnored.GetXY().Equals(xNeigh, yNeigh))
				{
					if (!coords.ContainsContent(xNeigh, yNeigh))
					{
						Coord neighbourPos = new Coord(xNeigh, yNeigh);
						coords.Add(neighbourPos);
						stepsTo[neighbourPos] = stepsToThisTile;
						checkPositions.Add(neighbourPos);
					}
				}
			}
		}

		checkPositions.Clear();
		stepsTo.Clear();

		return coords;
	}



	public bool CanAttackCursor(Char chr)
	{
		return (this.CanAttack(chr, this.mReg.cursor.GetXY()));
	}

	/// <summary>
	/// A missing attacker or defender means no attack. Otherwise the check is made against the
	/// defender's current tile.
	/// </summary>
	public bool CanAttack(Char chrAttacker, Char chrDefender)
	{
		if ((chrAttacker == null) || (chrDefender == null))
		{
			return false;
		}

		return (this.CanAttack(chrAttacker, chrAttacker.GetXY(), chrDefender.GetXY()));
	}

	public bool CanAttack(Char chr, Coord toXY)
	{
		if (chr == null)
		{
			return false;
		}

		return this.CanAttack(chr, chr.GetXY(), toXY);
	}

	/// <summary>
	/// The target tile must hold a character that is neither hidden nor protected, and that tile
	/// must be in chr's attack range. Faction is not consulted here.
	/// </summary>
	public bool CanAttack(Char chr, Coord fromXY, Coord toXY)
	{
		// no char
		if (this.GetCharacter(toXY.GetX(), toXY.GetY()) == null)
		{
			return false;
		}
		if (this.GetCharacter(toXY.GetX(), toXY.GetY()).IsHiddenOrProtected())
		{
			return false;
		}

		// Range is asked of chr itself for the target coordinate.
		if (!chr.IsInAttackRange(toXY))
		{
			return false;
		}

		return true;
	}



	/// <summary>
	/// Entry point for a normal attack. It skips defenders already doomed by queued damage,
	/// switches the presentation into battle mode, rolls damage and hands the result to
	/// AttackWithPrecalculatedDmg.
	/// </summary>
	public void Attack(Char chrAttacker, Char chrDefender, int baseDamage, int attackType, int effectId, bool flagCounterPossible, bool flagCriticalPossible, bool flagSPMAttack)
	{
		// GetHP plus pendingHPLoss is the projected HP once queued hits land. pendingHPLoss is
		// zero or negative, so a defender at 10 HP with -12 pending is already treated as dead.
		if (chrDefender.GetHP() + chrDefender.pendingHPLoss <= 0)
		{
			return;
		}

		// The cursor is hidden and battle music is started only once per fade, because
		// IsBattleMusicActive is checked first.
		this.mReg.cursor.SetInvisible(true);

		if (!this.mReg.mgrSound.IsBattleMusicActive())
		{
			this.mReg.mgrSound.FadeToBattleMusic();
		}

		// Damage.amount is already the HP loss after defence. flagCritical marks whether the crit
		// roll succeeded.
		Damage dmg = this.CalculateEffectiveDamage(chrAttacker, chrDefender, baseDamage, attackType, flagCriticalPossible);

		this.AttackWithPrecalculatedDmg(chrAttacker, chrDefender, dmg.amount, dmg.flagCritical, effectId, flagCounterPossible, flagSPMAttack);
	}

	/// <summary>
	/// Applies a damage value that is already computed, then decides on and queues a counter
	/// attack. The order matters. The first strike goes through ExecuteAttack and changes
	/// pendingHPLoss before the counter check reads the defender's projected HP, and the counter's
	/// CalculateHPLoss then overwrites the life-saver field for its own animation.
	/// </summary>
	public void AttackWithPrecalculatedDmg(Char chrAttacker, Char chrDefender, int effectiveDmg, bool flagCriticalHit, int effectId, bool flagCounterPossible, bool flagSPMAttack)
	{
		// Cleared for each exchange, because AddAttackAnimation reads it and only a successful
		// evade roll below sets it.
		this.flagEvade = false;

		// Losses are carried as negative numbers, matching how pendingHPLoss accumulates them.
		int hpLoss = -effectiveDmg;

		// Bewitched defenders and non-ally guardians never strike back. Clearing this flag also
		// sends the first strike's animation and HP change through the low-priority queue calls in
		// AddAttackAnimation.
		if (chrDefender.IsBewitched())
		{
			flagCounterPossible = false;
		}
		if ((chrDefender.GetAIRole() == ChrAIRol.GUARDIAN) && (!chrDefender.IsAlly()))
		{
			flagCounterPossible = false;
		}

		chrAttacker.statNoOfAttacks++;
		chrDefender.statNoOfTimesAttacked++;

		if (chrAttacker.IsAlly())
		{
			this.mReg.sm.GetCurrentScenarioStats ().statNoOfAttacks++;
		}
		if (chrDefender.IsAlly())
		{
			this.mReg.sm.GetCurrentScenarioStats ().statNoOfTimesAttacked++;
		}
		
		// SPM don't give exp for attack

		if (!flagSPMAttack && Faction.IsWarBetween(chrAttacker.GetFaction(), chrDefender.GetFaction()))
		{
			chrAttacker.SetExp(chrAttacker.GetExp() + this.GetExpForAction(chrAttacker));
		}

		// After this call the defender's pendingHPLoss already includes the strike. The aggression
		// increase that follows is half the damage, truncated toward zero: 15 damage gives hpLoss
		// -15, -15/2 is -7, so IncAgg receives 7.
		this.ExecuteAttack(chrAttacker, chrDefender, hpLoss, effectId, flagCriticalHit, flagCounterPossible, flagSPMAttack, false);

		// aggression increase by damage
		chrAttacker.IncAgg(-(hpLoss/2));

		// retaliate
		bool flagDoCounter = false;
		// A counter needs the flag, a defender that is not hidden or protected, and a defender
		// that survives the strike just queued.
		if (flagCounterPossible && (!chrDefender.IsHiddenOrProtected()) && (chrDefender.GetHP() + chrDefender.pendingHPLoss > 0))
		{
			// RULE: melee counters only when melee, ranged counter when ranged
			// (uses real distance, not attack range)
			if ((chrDefender.GetWpnCatalogId() != Item.CATALOG_ID_BOWS) && (chrDefender.GetDistance(chrAttacker) <= 1))
			{
				// Any non-bow weapon counters an adjacent attacker regardless of its attack
				// range. Bow wielders and distant attackers fall through to the range check.
				flagDoCounter = true;
			}
			else if (chrDefender.IsInAttackRange(chrAttacker))
			{
				flagDoCounter = true;
			}
		}

		if (flagDoCounter)
		{
			// critical hit chance is zero for counter attacks

			int retaliateDmg = this.GetDamageDiceRoll(chrDefender.GetAtk() * chrDefender.GetRetaliate() / 100);
			effectiveDmg = this.GetLvlDiffAndClassAbilityAdaptedDamage(chrDefender, chrAttacker, retaliateDmg);

			// The defender's attack type selects which of the attacker's defences applies. The
			// result is negated to follow the negative-loss convention.
			hpLoss = -this.CalculateHPLoss(chrAttacker, effectiveDmg, chrDefender.GetAtkType());

			// xp for counter

			if (Faction.IsWarBetween(chrAttacker.GetFaction(), chrDefender.GetFaction()))
			{
				// Counter experience is granted before the evade roll, so it is earned even when
				// the counter does no damage.
				chrDefender.SetExp(chrDefender.GetExp() + this.GetExpForCounter(chrDefender));
			}

			// RULE : Assasins have a chance to evade counters

			if (chrAttacker.HasClassAbility(ClassAbility.EVADE) && (Randomizer.getInt(1, 100) <= 80))
			{
				hpLoss = 0;
				this.flagEvade = true;
			}

			// The choice between the two paths uses the original attacker's maximum range. A
			// ranged attacker receives a ranged counter through the command queue. A melee
			// attacker receives it through ExecuteAttack.
			if (ActRng.GetMaxRange(chrAttacker.GetRangeType()) > 1)
			{
				this.mReg.cmdQueue.ExecuteRangedCounterAttack(chrDefender, chrAttacker, hpLoss, EffectFactory.GetWpnRelatedEffectId(chrDefender));
			}
			else
			{
				// Passed with no counter allowed and flagIsCounter true, so a counter never
				// triggers a further counter, and it is booked under the retaliation statistics.
				this.ExecuteAttack(chrDefender, chrAttacker, hpLoss, EffectFactory.GetWpnRelatedEffectId(chrDefender), false, false, false, true);
			}
		}
		
	}


	/// <summary>
	/// Pipeline: dice roll on baseDamage, level and class percentage, optional crit multiplier,
	/// then defence and the life-saver roll in CalculateHPLoss. Calling it also resets and may set
	/// flagLifeSaverOrigDamage, which the next AddAttackAnimation reads.
	/// </summary>
	public Damage CalculateEffectiveDamage(Char chrAttacker, Char chrDefender, int baseDamage, int attackType, bool flagCriticalPossible)
	{
		// IMMUNITY_CRITICAL overrides the caller's flag.
		if (chrDefender.HasClassAbility(ClassAbility.IMMUNITY_CRITICAL))
		{
			flagCriticalPossible = false;
		}

		int diceRollDmg = this.GetDamageDiceRoll(baseDamage);

		// RULE: critical hit is calculated from normal damage value
		int normalDamage = this.GetLvlDiffAndClassAbilityAdaptedDamage(chrAttacker, chrDefender, diceRollDmg);

		// This local shadows the damage field, and a new object is returned on each call.
		Damage damage = new Damage();
		damage.flagCritical = false;
		damage.amount = normalDamage;

		if (flagCriticalPossible)
		{
			// The crit succeeds when a 1..100 roll is at or below the crit chance. Only one
			// WOUNDED_PRIDE bonus applies, because the lower HP threshold is tested first.
			int hitRoll = Randomizer.getInt(1, 100);
			int critChance = chrAttacker.GetCritChance();

            if (chrAttacker.HasClassAbility(ClassAbility.WOUNDED_PRIDE))
            {
                if (chrAttacker.GetHPPercent() < Char.HP_LOW_ALERT_PER_CENT)
                {
					critChance += 35;
				}
                else if (chrAttacker.GetHPPercent() < Char.HP_WOUNDED_PER_CENT)
                {
					critChance += 10;
				}
			}
			// The multiplier acts on the level- and class-adjusted damage. For example, 30 becomes
			// 42 at 140 percent or 54 at 180 percent, before defence. A 25 percent physical
			// defence then turns 42 into 42 - 10 = 32.
			if (hitRoll <= critChance)
			{
				if (chrAttacker.HasClassAbility(ClassAbility.MASSIVE_CRITICALS))
				{
					damage.amount = damage.amount * 180 / 100;
				}
				else
				{
					damage.amount = damage.amount * EngineCharacter.CRITICAL_DAMAGE_PER_CENT / 100;
				}
				damage.flagCritical = true;
			}
		}

		// Defence is applied after the crit, so the crit scales the undefended amount.
		damage.amount = this.CalculateHPLoss(chrDefender, damage.amount, attackType);

		return damage;
	}


	/// <summary>
	/// Base experience depends on how far the actor's level is above or below the scenario spawn
	/// level. Easy difficulty, a level damping step, the actor's XP bonus percent and a floor of 1
	/// are then applied. Actors three or more levels above spawn get 0.
	/// </summary>
	public int GetExpForAction(Char actor)
	{
		/**
         * ExperienceGainGuidance
         * spawnlvl 5 -> minimal: Lvl1(27xp), avg, max: Lvl14 (27+5+14)xp
         * spawnlvl 10 -> minimal: Lvl5(27+5xp), avg, max: Lvl14 (27+5+14)xp
         * spawnlvl 15 -> minimal: Lvl10(27+10xp), avg, max: Lvl14 (27+5+14)xp)
         * spawnlvl 20 -> minimal: Lvl15(27+15xp), avg, max: Lvl19 (56+28+38)xp) (Lvl15(27+15xp),Lvl16(+19),Lvl17(+25),Lvl18(+30),Lvl19(+35))
         *                May be reached at the end of a long taken scenario with several repetitions.
         * spawnlvl 25 -> minimal: Lvl20 (56+38xp), avg, max: Lvl23 (56+38+53+75=222)
         */
		int actorLvlDiff = actor.GetLvl() - this.mReg.sm.GetSpawnLvl();
		// This early return skips the floor of 1 applied at the end, so 0 is only possible here.
		if (actorLvlDiff >= 3)
		{
			return 0;
		}

		int xp = 0;

		if (actorLvlDiff >= 2)
		{
			xp = 1;
		}
		else if (actorLvlDiff == 1)
		{
			xp = 3;
		}
		else if (actorLvlDiff == 0)
		{
			xp = 7;
		}
		else if (actorLvlDiff >= -2)
		{
			xp = 10;
		}
		else if (actorLvlDiff >= -3)
		{
			xp = 16;
		}
		else if (actorLvlDiff >= -5)
		{
			xp = 25;
		}
		else
		{
			xp = 28;
		}

		if (GameOptions.difficulty < 0)
		{
			// RULE: easy mode allows a bit faster lvl up
			xp += 1;
		}

		// Damping only hits awards of 6 or more. For example, level 13 at spawn 15 gives a
		// difference of -2, so 10, minus 2 for level 12 or higher, gives 8. A 25 percent bonus
		// then adds 8*25/100 = 2, for 10 in total.
		if (xp >= 6)
		{
			if (actor.GetLvl() >= 15)
			{
				xp = xp - 3;
			}
			else if (actor.GetLvl() >= 12)
			{
				xp = xp - 2;
			}
			else if (actor.GetLvl() >= 8)
			{
				xp = xp - 1;
			}
		}

		// Integer division truncates the bonus. A base of 3 with a 25 percent bonus adds 0.
		xp = xp + xp * actor.GetXPBonus() / 100;

		return Mathf.Max(1, xp);
	}

	/// <summary>
	/// Counter experience: 0 at two or more levels above spawn, 1 from -1 to +1, and 2 below that.
	/// The XP bonus is not applied.
	/// </summary>
	public int GetExpForCounter(Char actor)
	{
		int actorLvlDiff = actor.GetLvl() - this.mReg.sm.GetSpawnLvl();
		if (actorLvlDiff >= 2)
		{
			return 0;
		}

		if (actorLvlDiff >= -1)
		{
			return 1;
		}

		return 2;
	}

	/// <summary>
	/// Killing-blow experience is 1 at or above spawn level and 2 below, so it is never 0.
	/// </summary>
	public int GetExpForKillingBlow(Char actor)
	{
		int actorLvlDiff = actor.GetLvl() - this.mReg.sm.GetSpawnLvl();
		if (actorLvlDiff >= 0)
		{
			return 1;
		}

		return 2;
	}



	/// <summary>
	/// Books one hit. It lowers the defender's projected HP, updates character and scenario
	/// statistics, queues the animation and HP change, handles a kill when the projected HP reaches
	/// zero, and finally queues a level-up if the attacker's experience now allows it.
	/// </summary>
	public void ExecuteAttack(Char chrAttacker, Char chrDefender, int hpLoss, int effectID, bool flagCritical, bool flagCounterPossible, bool flagSPMAttack, bool flagIsCounter)
	{
		// pendingHPLoss becomes more negative at once, so any later check in the same action sees
		// the hit before the queued HP change is applied.
		chrDefender.pendingHPLoss += hpLoss;

		// Statistics
		chrDefender.statTotalHPLoss += -hpLoss;

		if (flagIsCounter)
		{
			chrAttacker.statTotalDamageRetaliation += -hpLoss;
		}
		else
		{
			chrAttacker.statTotalDamageDirect += -hpLoss;
		}

		// Only direct hits count toward the turn total. The maximum statistics compare against
		// that running turn total, not against this single hit.
		if (!flagIsCounter)
		{
			chrAttacker.statDamageThisTurn += -hpLoss;
		}

		if (chrAttacker.statMaxDamage < chrAttacker.statDamageThisTurn)
		{
			chrAttacker.statMaxDamage = chrAttacker.statDamageThisTurn;
		}

		if (chrAttacker.IsAlly())
		{
			if (flagIsCounter)
			{
				this.mReg.sm.GetCurrentScenarioStats ().statTotalDamageRetaliate += -hpLoss;
			}
			else
			{
				this.mReg.sm.GetCurrentScenarioStats ().statTotalDamageDirect += -hpLoss;
			}

			if (this.mReg.sm.GetCurrentScenarioStats ().statMaxDamage < chrAttacker.statDamageThisTurn)
			{
				this.mReg.sm.GetCurrentScenarioStats ().statMaxDamage = chrAttacker.statDamageThisTurn;
				this.mReg.sm.GetCurrentScenarioStats ().statMaxDamageDoneBy = chrAttacker.GetDisplayName();
			}
		}

		if (chrDefender.IsAlly())
		{
			if (flagIsCounter)
			{
				this.mReg.sm.GetCurrentScenarioStats ().statTotalHPLossRetaliate += -hpLoss;
			}
			else
			{
				this.mReg.sm.GetCurrentScenarioStats ().statTotalHPLoss += -hpLoss;
			}
			// The received-damage record also uses the attacker's turn total and name, so it names
			// the character who dealt it.
			if (this.mReg.sm.GetCurrentScenarioStats ().statMaxDamageReceived < chrAttacker.statDamageThisTurn)
			{
				this.mReg.sm.GetCurrentScenarioStats ().statMaxDamageReceived = chrAttacker.statDamageThisTurn;
				this.mReg.sm.GetCurrentScenarioStats ().statMaxDamageReceivedBy = chrAttacker.GetDisplayName();
			}
		}

		// Animation is queued before the kill check, so reward effects queued by AddKillReward
		// follow it.
		this.AddAttackAnimation(chrAttacker, chrDefender, hpLoss, effectID, flagCritical, flagCounterPossible, flagSPMAttack);

		// Scenario deaths count only allies, and scenario kills count only foes of the ally
		// faction.
		if (chrDefender.GetHP() + chrDefender.pendingHPLoss <= 0)
		{
			// Statistics
			chrAttacker.statNoOfKills++;
			chrDefender.statNoOfDeaths++;

			if (chrDefender.IsAlly())
			{
				this.mReg.sm.GetCurrentScenarioStats().statNoOfDeaths++;
			}
			else if (Faction.IsWarBetween(Faction.ALLY, chrDefender.GetFaction()))
			{
				// Scenario kills count only foes of the ally faction, and scenario deaths count only
				// allies.
				this.mReg.sm.GetCurrentScenarioStats().statNoOfKills++;
			}

			// AddKillReward guards itself with flagKillRewardGranted, so a defender that crosses
			// zero again is not rewarded twice.
			this.AddKillReward(chrAttacker, chrDefender);

			if (Faction.IsWarBetween(chrAttacker.GetFaction(), chrDefender.GetFaction()))
			{
				chrAttacker.SetExp(chrAttacker.GetExp() + this.GetExpForKillingBlow(chrAttacker));
			}
		}

		// The level-up check runs after all experience from this hit, including the kill bonus.
		// The visual effect is skipped for an attacker whose projected HP is zero or less, but the
		// level-up itself is still queued.
		if (chrAttacker.CheckLvlUp())
		{
			if (chrAttacker.GetHP() + chrAttacker.pendingHPLoss > 0)
			{
				this.mReg.cmdQueue.AddEffectLvlUp(chrAttacker, chrAttacker.GetX(), chrAttacker.GetY());
			}
			this.mReg.cmdQueue.LvlUp(chrAttacker);
		}
	}


	/// <summary>
	/// Applies one HP change to a character. A negative delta is taken out of pendingHPLoss, since
	/// it now leaves the pending sum, before HP is changed. A character reaching zero is removed
	/// from the field and knocked out for a number of turns.
	/// </summary>
	public void DoHPChangeAndRemovalOnDeath(Char chr, int hpDelta, bool flagOverhealPossible)
	{
		// pendingHPLoss holds a negative sum, so subtracting a negative delta moves it back toward
		// zero. For example, -12 pending with a delta of -12 becomes 0.
		if (hpDelta < 0)
		{
			chr.pendingHPLoss -= hpDelta;
		}

		// <= 0 could occur in situations with (level up and counter manka) or spm dmg
		if (chr.GetHP() <= 0)
		{
			return;
		}

		// Positive deltas may push HP above the maximum only when flagOverhealPossible is true.
		// Otherwise HP is clamped to GetHPMax.
		chr.AddHP(hpDelta);
		if (!flagOverhealPossible)
		{
			if (chr.GetHP() > chr.GetHPMax())
			{
				chr.SetHP(chr.GetHPMax());
			}
		}

		// Healing can change what the selected character is able to reach, so its walking path is
		// recalculated.
		if (hpDelta > 0)
		{
			this.mReg.game.RecalculateWalkingPathForSelectedChar(chr);
		}


		// Death handling runs once per transition to zero or below, because the guard above
		// returns early for a character already at 0.
		if (chr.GetHP() <= 0)
		{
			chr.SetHP(0);

			chr.SetNoOfTimesDefeated(chr.GetNoOfTimesDefeated() + 1);

			chr.DeactivateHitpoints(true);

			if (chr.IsEnemy())
			{
				this.mReg.enemyPool.AdjustSpawnRateAfterEnemyDeath();
			}

			// Enemy deaths adjust the spawn rate first. Removal is queued regardless of faction.
			this.mReg.cmdQueue.RemoveFromBattlefield(chr);

			// Only non-ally deaths during the computer's turn add to the remaining spawn count.
			if (!this.mReg.game.IsUserTurn() && !chr.IsAlly())
			{
				this.mReg.ee.IncreaseNoOfRemainingSpawns();
			}

			// how long a character is out of action:
			// RULE: repeated defeats => more rounds to bleed out, harder difficulty adds rounds
			int draggleTurns = Mathf.Max(5 + chr.GetNoOfTimesDefeated(), 5 + chr.GetNoOfTimesDefeated() + GameOptions.difficulty);

			// fewer rounds for fast recovery
			if (chr.HasClassAbility(ClassAbility.FAST_RECOVERY))
			{
				draggleTurns -= 2;
			}

			// Negative difficulty is dropped by the Max, so easy modes never shorten this. A
			// second defeat on difficulty 1 gives 8 turns, or 6 with FAST_RECOVERY.
			chr.SetTurnsStillKnockedOut(draggleTurns);

			this.commandQueue.CheckEvent (new GameEvent(GameEvent.EVT_KILLED, 0/*none*/, chr.GetFirstName(), chr.GetFaction(), GameEvent.IGNORE_COORD, GameEvent.IGNORE_COORD, null));

			if (chr.IsAlly())
			{
				this.commandQueue.SetEnumeratorAlly (null);
			}
		}
	}

	/// <summary>
	/// Returns a value spread by plus or minus 7 percent, with the spread truncated. For example,
	/// base 50 gives a spread of 3 and getInt(47, 53). Bases below 15 give no spread, and a
	/// negative result is raised to 0.
	/// </summary>
	private int GetDamageDiceRoll(int baseDamage)
	{
		int diceRange = baseDamage * 7 / 100;
		return Mathf.Max(0, Randomizer.getInt(baseDamage - diceRange, baseDamage + diceRange));
	}

	/// <summary>
	/// Builds a damage percentage starting from 100, adjusts it for level gap, difficulty and the
	/// attacker's abilities, then scales baseDamage by it with truncation and a floor of 0.
	/// </summary>
	public int GetLvlDiffAndClassAbilityAdaptedDamage(Char chrAttacker, Char chrDefender, int baseDamage)
	{
		int extraDamagePerCent = 100;

		// extra damage for "imba" enemys

		if (chrAttacker.IsEnemy() && (chrAttacker.GetLvl() > chrDefender.GetLvl()))
		{
			// Only enemy attackers of a higher level gain this bonus, at 4 percent per level of
			// gap.
			extraDamagePerCent = 100 + (chrAttacker.GetLvl() - chrDefender.GetLvl()) * 4;
		}

		// attack modifier according to difficulty lvl
		if (chrDefender.IsAlly() || (chrDefender.IsNeutral() && (!Faction.IsWarNeutralAlly())))
		{
			// Reductions apply when the defender is an ally, or a neutral while neutrals and
			// allies are not at war. Difficulty 1 takes 40 off and difficulty 2 takes 20. Any
			// other value, including ones not listed in the switch, leaves the percentage
			// unchanged.
			switch (GameOptions.difficulty)
			{
				case GameOptions.DIFFICULTY_1:
					// - 40%
					extraDamagePerCent -= 40;
					break;

				case GameOptions.DIFFICULTY_2:
					// - 20%
					extraDamagePerCent -= 20;
					break;

				case GameOptions.DIFFICULTY_4:
					// - 0%
					;
					break;
				case GameOptions.DIFFICULTY_5:
					// - 0%
					;
					break;
			}
		}

		// caracterclass special:

		if (chrAttacker.HasClassAbility(ClassAbility.TEAM_SPIRIT))
		{
			// Each orthogonally adjacent character not at war with the attacker, hidden or not,
			// adds 8 percent.
			extraDamagePerCent += 8 * GetNumberOfAdjacentBuddies(chrAttacker);
		}

		if (chrAttacker.HasClassAbility(ClassAbility.MAN_HUNTER))
		{
			if (chrDefender.GetRace() == Race.HUMAN)
			{
				extraDamagePerCent += 25;
			}
			if ((chrDefender.GetRace() == Race.BEAST) || (chrDefender.GetRace() == Race.BOSS))
			{
				extraDamagePerCent -= 10;
			}
		}
		if (chrAttacker.HasClassAbility(ClassAbility.BEAST_HUNTER))
		{
			if ((chrDefender.GetRace() == Race.BEAST) || (chrDefender.GetRace() == Race.BOSS))
			{
				extraDamagePerCent += 20;
			}
			if (chrDefender.GetRace() == Race.UNDEAD)
			{
				extraDamagePerCent -= 10;
			}
		}
		if (chrAttacker.HasClassAbility(ClassAbility.UNDEAD_HUNTER))
		{
			if (chrDefender.GetRace() == Race.UNDEAD)
			{
				extraDamagePerCent += 20;
			}
			if (chrDefender.GetRace() == Race.HUMAN)
			{
				extraDamagePerCent -= 10;
			}
		}

		// class specialist damage bonus
		if (chrAttacker.IsBerserked())
		{
			extraDamagePerCent += 60;
		}

		if (chrAttacker.HasClassAbility(ClassAbility.ARCHER_BANE) && (chrDefender.GetWpnCatalogId() == Item.CATALOG_ID_BOWS))
		{
			extraDamagePerCent += 20;
		}

		if (chrAttacker.HasClassAbility(ClassAbility.SWIFT))
		{
			extraDamagePerCent -= 5;
		}

		// effective endDMG
		int effectiveDamage = Mathf.Max(0, baseDamage * extraDamagePerCent / 100);

		// For example, a level 12 enemy hitting a level 10 ally on difficulty 2 gets 100 + 8 - 20
		// = 88 percent, so a base of 50 becomes 44.
		return effectiveDamage;
	}

	/// <summary>
	/// Converts damage into HP loss by removing the defender's defence percentage for the attack
	/// type. A mixed type uses the lowest defence, or the mean of all three with
	/// PIERCE_DAMAGE_RESISTANCE. The life-saver roll can then cut the loss so the defender keeps 1
	/// HP.
	/// </summary>
	private int CalculateHPLoss(Char chrDefender, int effectiveDmg, int atkType)
	{
		// Reset on every call, so the value seen by AddAttackAnimation belongs to the latest
		// damage calculation.
		this.flagLifeSaverOrigDamage = 0;

		int defensePerCent;
		if (atkType == Item.ATK_TYPE_PHY)
		{
			defensePerCent = Mathf.Min(100, chrDefender.GetDefPhy());
		}
		else if (atkType == Item.ATK_TYPE_MAG)
		{
			defensePerCent = Mathf.Min(100, chrDefender.GetDefMag());
		}
		else if (atkType == Item.ATK_TYPE_BOW)
		{
			defensePerCent = Mathf.Min(100, chrDefender.GetDefBow());
		}
		else
		{
			// mixed atk dice only get effective defence for the ability the defender is lower at
			defensePerCent = chrDefender.GetDefMin();
			// PIERCE_DAMAGE_RESISTANCE uses the arithmetic mean of the defences
			if (chrDefender.HasClassAbility(ClassAbility.PIERCE_DAMAGE_RESISTANCE))
			{
				defensePerCent = (chrDefender.GetDefPhy() + chrDefender.GetDefMag() + chrDefender.GetDefBow()) / 3;
			}
		}
		// The subtracted part is truncated. For example, 40 damage against 30 percent defence
		// removes 12, leaving 28. Defence at or above 100 yields 0.
		int hpLoss = Mathf.Max(0, effectiveDmg - (effectiveDmg * defensePerCent / 100));

		// RULE: lifesaver has only a chance to kick in
		if (chrDefender.HasClassAbility(ClassAbility.LIFE_SAVER))
		{
			// The save needs more than 1 current HP and a loss that would take HP below zero. A
			// loss landing exactly on zero is not saved. Current HP is used, not the projected HP.
			if ((chrDefender.GetHP() > 1) && (chrDefender.GetHP() - hpLoss < 0))
			{
				if (Randomizer.getInt(1, 100) <= 30)
				{
					this.flagLifeSaverOrigDamage = hpLoss;
					hpLoss = chrDefender.GetHP() - 1;
				}
			}
		}

		return hpLoss;
	}


	/// <summary>
	/// Queues the visuals and HP change of one hit in a fixed order. First come the life-saver
	/// effect and the status procs, then the attack motion and missile or impact effect, then the
	/// return half-step, and last the damage effect and HP change. Pending effects are read from
	/// flagLifeSaverOrigDamage and flagEvade, so these must be set for this hit before the call.
	/// </summary>
	private void AddAttackAnimation(Char chrAttacker, Char chrDefender, int hpLoss, int effectId, bool flagCritical, bool flagCounterPossible, bool flagSPMAttack)
	{
		// A non-zero value means the last CalculateHPLoss triggered the life saver.
		if (this.flagLifeSaverOrigDamage != 0)
		{
			this.mReg.cmdQueue.AddEffectLowPrio(chrAttacker, 213, true, chrDefender.GetX(), chrDefender.GetY(), null, null, null, true);
		}

		// Poison and silence strikes each roll 10% per hit, counters included. POISON_IMMUNITY
		// blocks the poison and SILENCE_IMMUNITY the silence.
		if (!chrDefender.HasClassAbility(ClassAbility.POISON_IMMUNITY) && chrAttacker.HasClassAbility(ClassAbility.POISONER) && (Randomizer.getInt(1, 100) <= 10))
		{
			this.mReg.cmdQueue.AddEffectLowPrio(chrAttacker, 214, true, chrDefender.GetX(), chrDefender.GetY(), null, null, null, false);
			this.mReg.cmdQueue.AddEffectLowPrio(chrAttacker, 7, true, chrDefender.GetX(), chrDefender.GetY(), (byte)1, null, true, false);
		}

		if (!chrDefender.HasClassAbility(ClassAbility.SILENCE_IMMUNITY) && chrAttacker.HasClassAbility(ClassAbility.SILENCER) && (Randomizer.getInt(1, 100) <= 10))
		{
			this.mReg.cmdQueue.AddEffectLowPrio(chrAttacker, 215, true, chrDefender.GetX(), chrDefender.GetY(), null, null, null, false);
			this.mReg.cmdQueue.AddEffectLowPrio(chrAttacker, 7, true, chrDefender.GetX(), chrDefender.GetY(), (byte)2, null, true, false);
		}

		// These effect ids get the attack frame sequence plus either a missile or a half-step
		// motion. Other ids fall through to the generic branches below.
		if ((effectId == 101)
			|| (effectId == 103)
			|| (effectId == 114)
			|| (effectId == 102)
			|| (effectId == 100)
			|| (effectId == 112)
			|| (effectId == 113)
			|| (effectId == 108)
			)
		{
			// RULE: bow missile is NEVER halfstepped

			this.mReg.cmdQueue.StartFrameSequenceAttack(chrAttacker, chrDefender.GetXY());
			// These three use the arrow image with a colour variation chosen per id and no
			// half-step.
			if ((effectId == 100) || (effectId == 112) || (effectId == 113))
			{
				byte colorVariation = 2;

				if (effectId == 112)
				{
					colorVariation = 22;
				}
				if (effectId == 113)
				{
					colorVariation = 27;
				}

				this.mReg.cmdQueue.AddEffect(chrAttacker, effectId, true, chrDefender.GetX(), chrDefender.GetY(), chrAttacker.GetXY(), "ef_arrow.png", colorVariation, false);
			}
			else
			{
				// The attacker half-steps toward the defender. On an evaded counter, the defender
				// half-steps to the mirrored tile away from the attacker. For example, attacker
				// (3,5) and defender (4,5) give a delta of -1, so the defender moves toward (5,5).
				this.commandQueue.HalfStep(chrAttacker, chrDefender.GetX(), chrDefender.GetY());
				// RULE: Assasin halfsteps when evading the counter
				if (this.flagEvade)
				{
					int deltaX = chrAttacker.GetX() - chrDefender.GetX();
					int deltaY = chrAttacker.GetY() - chrDefender.GetY();
					this.commandQueue.HalfStep(chrDefender, chrDefender.GetX() - deltaX, chrDefender.GetY() - deltaY);
				}

				this.mReg.cmdQueue.AddEffect(chrAttacker, effectId, true, chrDefender.GetX(), chrDefender.GetY(), chrAttacker.GetXY(), null, null, false);
			}
		}
		else if (!flagSPMAttack)
		{
			// Non-special attacks with other effect ids still get the frame sequence. Id 106 alone
			// uses the staff missile image.
			this.mReg.cmdQueue.StartFrameSequenceAttack(chrAttacker, chrDefender.GetXY());

			if (effectId == 106)
			{
				// celr with staff
				this.mReg.cmdQueue.AddEffect(chrAttacker, effectId, true, chrDefender.GetX(), chrDefender.GetY(), chrAttacker.GetXY(), "ef_staff_missile.png", (byte)10, false);
			}
			else
			{
				this.mReg.cmdQueue.AddEffect(chrAttacker, effectId, true, chrDefender.GetX(), chrDefender.GetY(), chrAttacker.GetXY(), null, null, false);
			}
		}
		else
		{
			// Special attacks only queue the effect, with the final flag set and no frame
			// sequence.
			this.mReg.cmdQueue.AddEffect(chrAttacker, effectId, true, chrDefender.GetX(), chrDefender.GetY(), chrAttacker.GetXY(), null, null, true);
		}

		// Same ids as the half-step group above, but without the missile ids. Both characters are
		// half-stepped back to their own tiles.
		if ((effectId == 101)
			|| (effectId == 103)
			|| (effectId == 114)
			|| (effectId == 102)
			|| (effectId == 108)
			)
		{
			this.commandQueue.HalfStep(chrAttacker, chrAttacker.GetX(), chrAttacker.GetY());
			// RULE: Assasin halfsteps when evading the counter
			if (this.flagEvade)
			{
				this.commandQueue.HalfStep(chrDefender, chrDefender.GetX(), chrDefender.GetY());
			}
		}

		// Hits that allow a counter use the normal-priority effect and HP change. Others, counters
		// included, use the low-priority variants. The damage effect shows the pre-save amount
		// when the life saver fired.
		if (flagCounterPossible)
		{
			this.mReg.cmdQueue.AddEffect(chrAttacker, 3, true, chrDefender.GetX(), chrDefender.GetY(),
                                         (this.flagLifeSaverOrigDamage == 0) ? hpLoss : this.flagLifeSaverOrigDamage, flagCritical, null, false);
			// battle sprite blinks
			this.mReg.cmdQueue.DoHPChange(chrDefender, hpLoss);
		}
		else
		{
			this.mReg.cmdQueue.AddEffectLowPrio(chrAttacker, 3, true, chrDefender.GetX(), chrDefender.GetY(), (this.flagLifeSaverOrigDamage == 0) ? hpLoss : this.flagLifeSaverOrigDamage, flagCritical, null, true);
			// battle sprite blinks
			this.mReg.cmdQueue.DoHPChangeLowPrio(chrAttacker, chrDefender, hpLoss, false);
		}
	}

	/// <summary>
	/// Grants one reward per defender, and only to ally attackers at war with it: either an item or
	/// silver. It then queues the reward message at the lowest priority.
	/// </summary>
	private void AddKillReward(Char chrAttacker, Char chrDefender)
	{
		int rewardRow = 3;

		bool flagItemLooted = false;

		// Only ally attackers at war with the victim are rewarded.
		if ((chrAttacker.GetFaction() == Faction.ALLY) && Faction.IsWarBetween(chrAttacker.GetFaction(), chrDefender.GetFaction()))
		{
			// only give reward for killing first time, if last fake damage goes below 0 point multiple reward happens otherwise
			if (chrDefender.flagKillRewardGranted)
			{
				return;
			}
			chrDefender.flagKillRewardGranted = true;

			string rewardMsg = string.Empty;

			// RULE: enemies looted with 7% chance, elite enemies with EliteLvl * 40%, plus luck
			int itemChance = 7;
			if (chrDefender.GetEliteLvl() > 0)
			{
				itemChance = chrDefender.GetEliteLvl() * 40;
			}

			// Luck adds straight to the percentage. For example, a level 2 elite with luck 5 needs
			// a roll of 85 or less.
			if (Randomizer.getInt(1, 100) <= itemChance + chrAttacker.GetLuck())
			{
				// The item level is drawn around the defender's level, from two below to one
				// above.
				Item item = this.mReg.items.GetRandomItem(chrDefender, chrDefender.GetLvl() - 2, chrDefender.GetLvl() + 1);
				this.mReg.items.AddItemToInventory(item.type, item.lvl, item.classAbility);

				rewardMsg = this.mReg.items.GetItemTypeLabel (item.type);

				// rewardRow is passed to the reward effect: 3 for ordinary items and silver, 1 for
				// rare items, 10 for legendary ones.
				if (item.type >= Item.LEGENDARY_ITEMS_MIN_ID)
				{
					// RULE big highlite importance for bfield cleaning items means progress items
					rewardRow = 10;
				}
				else if (item.type >= Item.RARE_ITEMS_MIN_ID)
				{
					rewardRow = 1;
				}
				chrAttacker.statItemsLooted++;
				this.mReg.sm.GetCurrentScenarioStats().statItemsLooted++;

				flagItemLooted = true;
			}
			else
			{
				// RULE: reward silver lvl dependenc
				// c.ex: 5/6->5, 10->6/7/8, 15->7/8/9/10, 20->10/11/12/13/14, 25/30->7..15
				int rewardSilver = Mathf.Min(chrDefender.GetLvl(), 14);
				// For example, a level 10 defender draws from getInt(5, 15). On difficulty -2 the
				// roll gains 2, it is then raised to at least 2, and a luck roll of getInt(1,
				// luck) is added.
				rewardSilver = Randomizer.getInt(rewardSilver / 2, rewardSilver + 5);
				// RULE: easy mode much silver
				if (GameOptions.difficulty < 0)
				{
					rewardSilver -= GameOptions.difficulty;
				}
				rewardSilver = Mathf.Max(2, rewardSilver) + Randomizer.getInt(1, chrAttacker.GetLuck());
				// Silver is kept in a static store on Char, not on the attacker.
				Char.SetSilver(Char.GetSilver() + rewardSilver);
				rewardMsg = rewardSilver.ToString() + " Silver";

				// SILVER STATS
				chrAttacker.statGoldLooted += rewardSilver;
				this.mReg.sm.GetCurrentScenarioStats().statGoldLooted += rewardSilver;
			}

			// reward is the lowest prio -> battle field event can set first
			this.mReg.cmdQueue.AddEffectLowestPrio(chrAttacker, 5, true, chrDefender.GetX(), chrDefender.GetY(), rewardMsg, rewardRow, flagItemLooted, true);
		}
	}

	/// <summary>
	/// Returns null when the target is the character's own tile or lies beyond its movement range
	/// by GetDistance. Otherwise it hands the candidate tiles from the square scan to
	/// CoordList.GetWalkingPath.
	/// </summary>
	public CoordList DetermineWalkingPath(Char chr, Coord toXY, bool flagSimulateWalkableDestination)
	{
		if (chr.GetXY ().Equals (toXY)) {

			return null;
		}

		int walkingRange = chr.GetMovRange ();

		if (chr.GetDistance (toXY) > walkingRange) {

			return null;
		}

		// Candidates come from the square scan, so they contain only empty walkable tiles. An
		// occupied destination is missing unless it is added below.
		CoordList tilesInWalkingDistance = this.GetUnoccupiedPositionsInWalkingDistance (chr.GetXY (), walkingRange);

		// The simulate flag lets the search target an occupied or blocked tile by adding it to the
		// candidates. The Contains check keeps it from appearing twice.
		if (flagSimulateWalkableDestination && !tilesInWalkingDistance.Contains (toXY)) {

			tilesInWalkingDistance.Add (toXY);
		}

		return tilesInWalkingDistance.GetWalkingPath (chr.GetXY (), toXY, walkingRange);
	}

	/// <summary>
	/// Counts visible characters at war with chr on the four orthogonal tiles, plus the diagonals
	/// for the asterisk area type. Any other non-hostile character on those tiles makes the result
	/// 0. Hidden or protected foes neither count nor cancel. For example, two foes and one ally
	/// around pos give 0.
	/// </summary>
	public int GetNoOfAdjacentOpponents0IfBuddies(Char chr, Coord pos, int aoeType)
	{
		int foesFound = 0;

		Char adjacentChr = null;

		adjacentChr = this.charList.Get(pos.GetX() + 1, pos.GetY());
		// chr itself is skipped, so pos can be its own tile.
		if ((adjacentChr != null) && (adjacentChr != chr))
		{
			if (Faction.IsWarBetween(chr.GetFaction(), adjacentChr.GetFaction()))
			{
				if (!adjacentChr.IsHiddenOrProtected())
				{
					foesFound++;
				}
			}
			else
			{
				return 0;
			}
		}
		adjacentChr = this.charList.Get(pos.GetX() - 1, pos.GetY());
		if ((adjacentChr != null) && (adjacentChr != chr))
		{
			if (Faction.IsWarBetween(chr.GetFaction(), adjacentChr.GetFaction()))
			{
				if (!adjacentChr.IsHiddenOrProtected())
				{
					foesFound++;
				}
			}
			else
			{
				return 0;
			}
		}
		adjacentChr = this.charList.Get(pos.GetX(), pos.GetY() - 1);
		if ((adjacentChr != null) && (adjacentChr != chr))
		{
			if (Faction.IsWarBetween(chr.GetFaction(), adjacentChr.GetFaction()))
			{
				if (!adjacentChr.IsHiddenOrProtected())
				{
					foesFound++;
				}
			}
			else
			{
				return 0;
			}
		}
		adjacentChr = this.charList.Get(pos.GetX(), pos.GetY() + 1);
		if ((adjacentChr != null) && (adjacentChr != chr))
		{
			if (Faction.IsWarBetween(chr.GetFaction(), adjacentChr.GetFaction()))
			{
				if (!adjacentChr.IsHiddenOrProtected())
				{
					foesFound++;
				}
			}
			else
			{
				return 0;
			}
		}

		// RULE diagonal aoe counts for lightning spell

		if (aoeType == SPM.AOE_TYPE_3_ASTERICKS)
		{
			adjacentChr = this.charList.Get(pos.GetX() - 1, pos.GetY() - 1);
			if ((adjacentChr != null) && (adjacentChr != chr))
			{
				if (Faction.IsWarBetween(chr.GetFaction(), adjacentChr.GetFaction()))
				{
					if (!adjacentChr.IsHiddenOrProtected())
					{
						foesFound++;
					}
				}
				else
				{
					return 0;
				}
			}
			adjacentChr = this.charList.Get(pos.GetX() + 1, pos.GetY() - 1);
			if ((adjacentChr != null) && (adjacentChr != chr))
			{
				if (Faction.IsWarBetween(chr.GetFaction(), adjacentChr.GetFaction()))
				{
					if (!adjacentChr.IsHiddenOrProtected())
					{
						foesFound++;
					}
				}
				else
				{
					return 0;
				}
			}
			adjacentChr = this.charList.Get(pos.GetX() - 1, pos.GetY() + 1);
			if ((adjacentChr != null) && (adjacentChr != chr))
			{
				if (Faction.IsWarBetween(chr.GetFaction(), adjacentChr.GetFaction()))
				{
					if (!adjacentChr.IsHiddenOrProtected())
					{
						foesFound++;
					}
				}
				else
				{
					return 0;
				}
			}
			adjacentChr = this.charList.Get(pos.GetX() + 1, pos.GetY() + 1);
			if ((adjacentChr != null) && (adjacentChr != chr))
			{
				if (Faction.IsWarBetween(chr.GetFaction(), adjacentChr.GetFaction()))
				{
					if (!adjacentChr.IsHiddenOrProtected())
					{
						foesFound++;
					}
				}
				else
				{
					return 0;
				}
			}
		}

		return foesFound;
	}

	/// <summary>
	/// Returns the first character found on a neighbouring tile, checking right, left, down-y and
	/// up-y, then the four diagonals for the asterisk area type. Faction and hidden state are
	/// ignored. Returns null when all checked tiles are empty.
	/// </summary>
	public Char GetAdjacentCharacter(Coord pos, int aoeType)
	{
		Char adjacentChr = null;

		adjacentChr = this.charList.Get(pos.GetX() + 1, pos.GetY());
		if (adjacentChr != null)
		{
			return adjacentChr;
		}

		adjacentChr = this.charList.Get(pos.GetX() - 1, pos.GetY());
		if (adjacentChr != null)
		{
			return adjacentChr;
		}

		adjacentChr = this.charList.Get(pos.GetX(), pos.GetY() + 1);
		if (adjacentChr != null)
		{
			return adjacentChr;
		}

		adjacentChr = this.charList.Get(pos.GetX(), pos.GetY() - 1);
		if (adjacentChr != null)
		{
			return adjacentChr;
		}

		// RULE diagonal aoe counts for lightning spell

		if (aoeType == SPM.AOE_TYPE_3_ASTERICKS)
		{
			adjacentChr = this.charList.Get(pos.GetX() - 1, pos.GetY() - 1);
			if (adjacentChr != null)
			{
				return adjacentChr;
			}
			adjacentChr = this.charList.Get(pos.GetX() + 1, pos.GetY() - 1);
			if (adjacentChr != null)
			{
				return adjacentChr;
			}
			adjacentChr = this.charList.Get(pos.GetX() - 1, pos.GetY() + 1);
			if (adjacentChr != null)
			{
				return adjacentChr;
			}
			adjacentChr = this.charList.Get(pos.GetX() + 1, pos.GetY() + 1);
			if (adjacentChr != null)
			{
				return adjacentChr;
			}
		}

		return null;
	}

	/// <summary>
	/// Counts orthogonal neighbours not at war with chr, which includes its own faction and hidden
	/// characters. TEAM_SPIRIT multiplies this count by 8 percent.
	/// </summary>
	public int GetNumberOfAdjacentBuddies(Char chr)
	{
		int buddies = 0;

		Char adjacentChr = this.mReg.charList.Get(chr.GetX() - 1, chr.GetY());
		if ((adjacentChr != null) && (!Faction.IsWarBetween(chr.GetFaction(), adjacentChr.GetFaction())))
		{
			buddies++;
		}
		adjacentChr = this.mReg.charList.Get(chr.GetX(), chr.GetY() - 1);
		if ((adjacentChr != null) && (!Faction.IsWarBetween(chr.GetFaction(), adjacentChr.GetFaction())))
		{
			buddies++;
		}
		adjacentChr = this.mReg.charList.Get(chr.GetX() + 1, chr.GetY());
		if ((adjacentChr != null) && (!Faction.IsWarBetween(chr.GetFaction(), adjacentChr.GetFaction())))
		{
			buddies++;
		}
		adjacentChr = this.mReg.charList.Get(chr.GetX(), chr.GetY() + 1);
		if ((adjacentChr != null) && (!Faction.IsWarBetween(chr.GetFaction(), adjacentChr.GetFaction())))
		{
			buddies++;
		}

		return buddies;
	}

	/// <summary>
	/// Walks from pos1 to pos2 one tile at a time, closing the x gap before the y gap. This is an
	/// L-shaped route, not a straight line. Every tile strictly between the ends must be walkable
	/// and free of characters. Equal or adjacent positions always succeed.
	/// </summary>
	public bool IsFreeLineOfSight(Coord pos1, Coord pos2)
	{
		Coord testSight = new Coord();
		testSight.Set(pos1.GetX(), pos1.GetY());
		while (!testSight.Equals(pos2))
		{
			if (testSight.GetX() < pos2.GetX())
			{
				testSight.AddX(1);
			}
			else if (testSight.GetX() > pos2.GetX())
			{
				testSight.AddX(-1);
			}
			else if (testSight.GetY() < pos2.GetY())
			{
				testSight.AddY(1);
			}
			else if (testSight.GetY() > pos2.GetY())
			{
				testSight.AddY(-1);
			}

			// The destination is not tested, so a character standing on pos2 does not block sight
			// to it.
			if (testSight.Equals(pos2))
			{
				break;
			}

			// For example, (0,0) to (2,1) tests (1,0) and (2,0), then stops on reaching (2,1).
			if ((this.mReg.charList.Get(testSight.GetX(), testSight.GetY()) != null)
				|| (!this.mReg.tileGrid.IsWalkable(testSight.GetX(), testSight.GetY()))
				)
			{
				// lineOfSight interrupted
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Sums failure weights from hostile characters and opposing outposts within distance 4 of
	/// centrePos, reduces the total by 3 for STEALTH_MASTER, then caps it at 100. Standing on a
	/// pillar or outpost fails outright.
	/// </summary>
	public int GetHideFailureChance(Char chrActor, Coord centrePos, int hideSkillLevel)
	{
		int gridRad = 4;
		int failureChance = 0;

		// This check runs before the scan, so the STEALTH_MASTER reduction does not apply to it.
		if (this.mReg.objList.IsPillar(centrePos.GetX(), centrePos.GetY()) || this.mReg.objList.IsOutpost(centrePos.GetX(), centrePos.GetY()))
		{
			return 100;
		}

		// Loops over the 9 by 9 square around the centre, with the distance test trimming it to
		// tiles within 4.
		for (int rowDelta = -gridRad; rowDelta <= gridRad; rowDelta++)
		{
			for (int colDelta = -gridRad; colDelta <= gridRad; colDelta++)
			{
				int checkX = centrePos.GetX() + rowDelta;
				int checkY = centrePos.GetY() + colDelta;
				// Tiles beyond 4 by GetDistance are skipped. A foe at 4 uses weight 1 over 4;
				// nearer foes use 4 - distance over 2. Hide skill 1 with a foe at distance 2 adds
				// 3*2*3/2 = 9, or 30 for a STEALTH_HUNTER. Skill 4 or more adds nothing or lowers the
				// chance.
				int distance = centrePos.GetDistance(checkX, checkY);
				if (distance > gridRad)
				{
					continue;
				}
				Char nearChr = this.mReg.charList.Get(checkX, checkY);
				if ((nearChr != null) && (Faction.IsWarBetween(nearChr.GetFaction(), chrActor.GetFaction())))
				{
					if (distance == 4)
					{
						// RULE : Detective enemies are stronger against hiders
                        if (nearChr.HasClassAbility(ClassAbility.STEALTH_HUNTER))
						{
							failureChance += (4 - hideSkillLevel) * (5 - distance) * 10 / 4;
						}
						else
						{
							failureChance += (4 - hideSkillLevel) * (5 - distance) * 3 / 4;
						}
					}
					else
					{
						// RULE : Detective enemies are stronger against hiders
                        if (nearChr.HasClassAbility(ClassAbility.STEALTH_HUNTER))
						{
							failureChance += (4 - hideSkillLevel) * (4 - distance) * 10 / 2;
						}
						else
						{
							failureChance += (4 - hideSkillLevel) * (4 - distance) * 3 / 2;
						}
					}
				}
				// cover influence
				Obj nearObj = this.mReg.objList.Get(checkX, checkY);
				// For example, an opposing outpost at distance 1 with hide skill 2 adds
				// 2*(2*3*3)/2 = 18.
				if (nearObj != null)
				{
					// Cover counts double a normal foe: an enemy outpost against allies, an ally outpost
					// against enemies, and a neutral outpost against anyone at war with the neutrals.
					if (((nearObj.GetType() == ObjType.OUTPOST_ENEMY) && chrActor.IsAlly())
						|| ((nearObj.GetType() == ObjType.OUTPOST_ALLY) && chrActor.IsEnemy())
						|| ((nearObj.GetType() == ObjType.OUTPOST_NEUTRAL) && Faction.IsWarBetween(chrActor.GetFaction(), Faction.NEUTRAL))
						)
					{
						if (distance == 4)
						{
							failureChance += 2 * ((4 - hideSkillLevel) * (5 - distance) * 3) / 4;
						}
						else
						{
							failureChance += 2 * ((4 - hideSkillLevel) * (4 - distance) * 3) / 2;
						}
					}
				}
			}
		}

		// WIND FLUTE
		if (chrActor.HasClassAbility(ClassAbility.STEALTH_MASTER))
		{
			failureChance -= 3;
		}

		// The chance is capped at 100 but not floored, so the STEALTH_MASTER reduction can make
		// it negative.
		failureChance = Mathf.Min(failureChance, 100);

		return failureChance;
	}

	/// <summary>
	/// Kill chance is a share of the actor's Pow: 60, 40 or 30 percent for skills 3, 2 and 1, and
	/// 20 percent otherwise, including skill 0. It is capped at 100 and is 0 when no character is
	/// under the cursor. For example, Pow 50 at skill 2 gives 20.
	/// </summary>
	public int GetKillChance(Char chrActor, int skillLevel)
	{
		Char cursoredChar = this.mReg.charList.Get(this.mReg.cursor.GetXY());

		int killChance = 5;
		switch (skillLevel)
		{
			case 3:
				killChance = chrActor.GetPow() * 60 / 100;
				break;
			case 2:
				killChance = chrActor.GetPow() * 40 / 100;
				break;
			case 1:
				killChance = chrActor.GetPow() * 30 / 100;
				break;

			default:
				killChance = chrActor.GetPow() * 20 / 100;
				break;
		}

		killChance = Mathf.Min(100, killChance);

		if (cursoredChar == null)
		{
			killChance = 0;
		}

		return killChance;
	}

	/// <summary>
	/// Rises as the actor's HP percent falls. It is 110 minus HP percent, plus 5 per skill level,
	/// capped at 100. For example, 70 percent HP at skill 2 gives 30 + 10 + 10 = 50.
	/// </summary>
	public int GetEscapeChance(Char chrActor, int skillLevel)
	{
		int escapeIndex = (100 - chrActor.GetHPPercent()) + 10;

		escapeIndex = Mathf.Min(100, escapeIndex + (skillLevel * 5));

		return escapeIndex;
	}

	/// <summary>
	/// The same scheme as GetKillChance with shares 45, 25, 15 and 10 percent of Pow. It is capped
	/// at 100 and is 0 with no character under the cursor.
	/// </summary>
	public int GetFearChance(Char chrActor, int skillLevel)
	{
		Char cursoredChar = this.mReg.charList.Get(this.mReg.cursor.GetXY());

		int fearChance;
		switch (skillLevel)
		{
			case 3:
				fearChance = chrActor.GetPow() * 45 / 100;
				break;
			case 2:
				fearChance = chrActor.GetPow() * 25 / 100;
				break;
			case 1:
				fearChance = chrActor.GetPow() * 15 / 100;
				break;

			default:
				fearChance = chrActor.GetPow() * 10 / 100;
				break;
		}

		fearChance = Mathf.Min(100, fearChance);

		if (cursoredChar == null)
		{
			fearChance = 0;
		}

		return fearChance;
	}

	/// <summary>
	/// Fixed base chances of 70, 55, 40 and 30 by skill, less the cursored target's capped physical
	/// defence, clamped to 0..100.
	/// </summary>
	public int GetPoisonChance(Char chrActor, int skillLevel)
	{
		Char cursoredChar = this.mReg.charList.Get(this.mReg.cursor.GetXY());

		int poisonChance;

		int poisonDefence = 0;
		if (cursoredChar != null)
		{
			// Physical defence removes at most 55 points. Skill 1 against 20 defence gives 20,
			// never below 0, and POISON_IMMUNITY makes it 0.
			poisonDefence = Mathf.Min(55, cursoredChar.GetDefPhy());
		}
		switch (skillLevel)
		{
			case 3:
				poisonChance = 70 - poisonDefence;
				break;
			case 2:
				poisonChance = 55 - poisonDefence;
				break;
			case 1:
				poisonChance = 40 - poisonDefence;
				break;

			default:
				poisonChance = 30 - poisonDefence;
				break;
		}

		poisonChance = Mathf.Min(100, poisonChance);

		if (cursoredChar == null)
		{
			poisonChance = 0;
		}
		else if (cursoredChar.HasClassAbility(ClassAbility.POISON_IMMUNITY))
		{
			poisonChance = 0;
		}
		if (poisonChance < 0)
		{
			poisonChance = 0;
		}

		return poisonChance;
	}

	/// <summary>
	/// A Pow share of 100 percent at skill 3 and 80 percent at skills 1 and 2, otherwise 70, kept
	/// between 5 and 60. It becomes 0 without a target or against SILENCE_IMMUNITY. For example,
	/// Pow 40 at skill 1 gives 32, while Pow 5 gives 4, raised to 5.
	/// </summary>
	public int GetSilenceChance(Char chrActor, int skillLevel)
	{
		Char cursoredChar = this.mReg.charList.Get(this.mReg.cursor.GetXY());

		int silenceChance;

		int skillBonus;

		switch (skillLevel)
		{
			case 3:
				skillBonus = 100;
				break;
			case 1:
			case 2:
				skillBonus = 80;
				break;

			default:
				skillBonus = 70;
				break;
		}
		silenceChance = Mathf.Max(5, (chrActor.GetPow() * skillBonus / 100));

		silenceChance = Mathf.Min(60, silenceChance);

		if (cursoredChar == null)
		{
			silenceChance = 0;
		}
		else if (cursoredChar.HasClassAbility(ClassAbility.SILENCE_IMMUNITY))
		{
			silenceChance = 0;
		}

		return silenceChance;
	}

	/// <summary>
	/// Skills 2 and 3 use the same formula. A target with LOYALTY cannot be bewitched, and bosses
	/// and beasts lose 20 points.
	/// </summary>
	public int GetBewitchChance(Char chrActor, int skillLevel)
	{
		Char cursoredChar = this.mReg.charList.Get(this.mReg.cursor.GetXY());

		int chance;

		switch (skillLevel)
		{
			case 2:
			case 3:
				chance = 50 + (chrActor.GetPow() * 50 / 100);
				break;
			case 1:
				chance = 45 + (chrActor.GetPow() * 45 / 100);
				break;

			default:
				chance = 40 + (chrActor.GetPow() * 40 / 100);
				break;
		}

		// The chance is capped at 100 before the race penalty and at 90 after. Skill 1 with Pow 60
		// gives 45 + 27 = 72, or 62 against undead.
		chance = Mathf.Min(100, chance);

		if (cursoredChar == null)
		{
			chance = 0;
		}
		else if (cursoredChar.HasClassAbility(ClassAbility.LOYALTY))
		{
			chance = 0;
		}
		else if (cursoredChar.GetRace() == Race.BOSS)
		{
			chance = Mathf.Max(0, chance - 20);
		}
		else if (cursoredChar.GetRace() == Race.BEAST)
		{
			chance = Mathf.Max(0, chance - 20);
		}
		else if (cursoredChar.GetRace() == Race.UNDEAD)
		{
			chance = Mathf.Max(0, chance - 10);
		}

		return Mathf.Min(90, chance);
	}

	public int GetHeadshotChance(Char chrActor, int skillLevel)
	{
		// This starts from crit chance. Only skill 3 adds full Pow; the rest add half.
		// WOUNDED_PRIDE adds the same low-HP bonuses as the crit roll.
		int killChance = chrActor.GetCritChance();

		switch (skillLevel)
		{
			case 3:
				killChance += chrActor.GetPow();
				break;
			case 1:
			case 2:
				killChance += chrActor.GetPow() / 2;
				break;
			default:
				killChance += chrActor.GetPow() / 2;
				break;
		}

        if (chrActor.HasClassAbility(ClassAbility.WOUNDED_PRIDE))
        {
            if (chrActor.GetHPPercent() < Char.HP_LOW_ALERT_PER_CENT)
            {
				killChance += 35;
			}
            else if (chrActor.GetHPPercent() < Char.HP_WOUNDED_PER_CENT)
            {
				killChance += 10;
			}
		}

		// For example, crit chance 10 and Pow 30 give 40 at skill 3 or 25 at lower skills, before
		// any WOUNDED_PRIDE bonus.
		killChance = Mathf.Min(100, killChance);

		return killChance;
	}


	/// <summary>
	/// Crit multiplier in percent for attackers without MASSIVE_CRITICALS, which use 180 instead.
	/// </summary>
	protected const int CRITICAL_DAMAGE_PER_CENT = 140;

	protected Damage damage;

	/// <summary>
	/// Set only by a successful evade roll against a counter and cleared at the start of each
	/// AttackWithPrecalculatedDmg. AddAttackAnimation reads it to add the evading half-steps.
	/// </summary>
	private bool flagEvade;

	// !=0 if life saver did save
	private int flagLifeSaverOrigDamage;
}
