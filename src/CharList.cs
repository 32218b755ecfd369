/*
 * Holds the characters on the board and finds them by cell, first name, index or faction. Ally and
 * enemy counts are cached behind flags that Add, Remove and Clear set. ApplyStartOfTurnActivities
 * runs the turn-start sequence for one faction: buff expiry, then ally-only pool regeneration and
 * the turn counter, then outpost and pillar capture and healing, then per-character resets, MP and
 * HP regeneration and poison. Healing goes through RegenerateHP, which caps HP at its maximum and
 * queues an HP-change effect. The class also builds filtered CharVector snapshots and keeps a
 * sorted ally enumerator for cycling.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharList
{
  private SystemRegistry mReg;
  private FlexList charList;
  /// <summary>
  /// Walks a snapshot built by SetIteratorAlly. It rests on the character passed there, or before
  /// the first ally when none was passed or found.
  /// </summary>
  private IEnumerator enumerAlly;
  private int noOfAllies;
  private int noOfEnemies;
  /// <summary>
  /// Both flags start true so the first count is computed. Only Add, Remove and Clear set them back
  /// to true.
  /// </summary>
  private bool flagAllyRecalcRequired = true;
  private bool flagEnemyRecalcRequired = true;

  /// <summary>
  /// Selector values for GetFactionVector; any value other than SELECTOR_SKIP_FINISHED_TURN keeps
  /// every member of the faction.
  /// </summary>
  public const int SELECTOR_ALL_MEMBERS = 0;
  public const int SELECTOR_SKIP_FINISHED_TURN = 1;

  // outpost & pillar healing
  private const int HEAL_RATE_OUTPOST_PILLAR = 25;

  public CharList(SystemRegistry reg)
  {
    mReg = reg;
    charList = new FlexList();
  }

  /// <summary>
  /// A null character is ignored. Afterwards the cursor cell is looked up through the registry's
  /// character list. If the character found there is this same instance (compared by reference),
  /// the HUD shows it and switches to the Character tab.
  /// </summary>
  public void Add(Char chr)
  {
    if (chr == null)
    {
      return;
    }

    charList.Add(chr);
    flagAllyRecalcRequired = true;
    flagEnemyRecalcRequired = true;

    Char chr2 = mReg.charList.Get(mReg.cursor.GetXY());
    if ((object) chr2 == (object) chr)
    {
      mReg.game.panelHud.UpdateChar(chr);

      // activate Character tab
      mReg.game.panelHud.tabChar.SetActive(true);
      mReg.game.panelHud.tabNonChar.SetActive(false);
    }
  }

  /// <summary>
  /// Linear scan that returns the first character standing on the cell, or null.
  /// </summary>
  public Char Get(int x, int y)
  {
    for (int i = 0, size = charList.Count; i < size; i++)
    {
      Char chr = (Char) charList[i];

      if (chr.GetXY().Equals(x, y))
      {
        return chr;
      }
    }

    return null;
  }

  public Char Get(Coord coord)
  {
    return Get(coord.GetX(), coord.GetY());
  }

  /// <summary>
  /// Exact first-name match; the first character found wins and null means none.
  /// </summary>
  public Char GetCharByName(string firstName)
  {
    for (int i = 0, size = charList.Count; i < size; i++)
    {
      Char chr = (Char) charList[i];

      if (chr.GetFirstName().Equals(firstName))
      {
        return chr;
      }
    }

    return null;
  }

  /// <summary>
  /// Casts the element at that position; an index outside the list makes the List indexer throw.
  /// </summary>
  public Char GetCharByIndex(int index)
  {
    return (Char) charList[index];
  }

  public void Clear()
  {
    for (int i = 0, size = charList.Count; i < size; i++)
    {
      Char chr = (Char) charList[i];
      try
      {
        // Exceptions from Discard are swallowed so one failing character does not stop the others
        // from being discarded.
        chr.Discard();
      }
      catch
      {}
    }

    charList.Clear();
    // Runs after the list is emptied, so the ally enumerator is rebuilt over an empty snapshot.
    SetIteratorAlly(null);
    flagAllyRecalcRequired = true;
    flagEnemyRecalcRequired = true;
  }

  public void Remove(Char chr)
  {
    charList.Remove(chr);
    flagAllyRecalcRequired = true;
    flagEnemyRecalcRequired = true;
  }

  public int GetSize()
  {
    return charList.Count;
  }

  public IEnumerator GetEnumerator()
  {
    return charList.GetEnumerator();
  }

  /// <summary>
  /// The snapshot is a new vector of allies ordered by SortDistTo0Asc, so later list changes do not
  /// affect it.
  /// </summary>
  public void SetIteratorAlly(Char chr)
  {
    CharVector v = GetFactionVector(Faction.ALLY, SELECTOR_ALL_MEMBERS);
    v.SortDistTo0Asc();
    enumerAlly = v.GetEnumerator();

    // In case chr = null
    if (chr == null)
    {
      return;
    }

    // Advances until it reaches the given character and stops there, so the next MoveNext yields
    // the following ally.
    while (enumerAlly.MoveNext())
    {
      Char c = (Char) enumerAlly.Current;
      if (chr.Equals(c))
      {
        return;
      }
    }

    // chr not found in the vector: go for the 1st char in the vector
    v = GetFactionVector(Faction.ALLY, SELECTOR_ALL_MEMBERS);
    v.SortDistTo0Asc();
    enumerAlly = v.GetEnumerator();
  }

  /// <summary>
  /// True when any ally on the board has neither finished its turn nor is bewitched.
  /// </summary>
  public bool ExistsActiveAlly()
  {
    IEnumerator enumer = charList.GetEnumerator();
    while (enumer.MoveNext())
    {
      Char chr = (Char)enumer.Current;

      if (chr.IsAlly() && (!chr.HasFinishedTurn())
        && (!chr.IsBewitched()))
      {
        return true;
      }
    }

    return false;
  }

  public void ApplyStartOfTurnActivities(int faction)
  {
    // Buffs of this faction are counted down and expired before any capture, healing or poison
    // below runs.
    mReg.buffList.ApplyStartOfTurnChanges(faction);

    if (faction == Faction.ALLY)
    //process outposts and pillars belonging to 'ally faction'
    {
      mReg.allyPool.Regenerate();
      mReg.sm.GetCurrentScenarioStats().statTurns++;
    }
    CheckOccupiedOutposts(faction);
    CheckOccupiedPillars(faction);

    IEnumerator enumer = charList.GetEnumerator();
    while (enumer.MoveNext())
    {
      Char c = (Char)enumer.Current;
      // Cleared for every character on the board, whatever its faction.
      c.pendingHPLoss = 0;

      // apply changes for a particular faction
      if (c.GetFaction() == faction)
      {
        c.SetHidden(false);
        c.RemoveCondition(CharCondition.STATUS_PROTECTED);
        // Aggression decays to 80 percent with integer division: 50 becomes 40 and 4 becomes 3.
        c.SetAgg(c.GetAgg() * 80 / 100);
        c.statTurnsSurvived++;
        c.statDamageThisTurn = 0;

        // restore certain amount of MP
        int mp = Mathf.Min(c.GetMPRegen(), c.GetMPMax() - c.GetMP());
        c.SetMP(c.GetMP() + mp);

        // small HP gain if applicable
        if (c.GetHPRegen() != 0)
        {
          // Passes true, so no extra regen is added on top, and the gain is skipped for a
          // character on an outpost or pillar of its own side.
          RegenerateHP(c, c.GetHPRegen(), true);
        }

        // poison damage
        if (c.IsPoisoned())
        {
          // Poison takes 33 percent of max HP but always leaves at least 1 HP. With max 100 and HP
          // 20, 33 is cut to 19. At HP 1 the damage becomes 0, so nothing is applied or shown.
          int poisonDamage = (c.GetHPMax() * 33)/100;

          if (poisonDamage >= c.GetHP())
          {
            poisonDamage = c.GetHP() - 1;
          }

          if (poisonDamage > 0)
          {
            c.SetHP(c.GetHP() - poisonDamage);

            mReg.cmdQueue.AddEffectPrioHigh(
              c, //character
              EffectFactory.BAS_ATTRIBUTE_CHANGE, //sfx_index
              true, //visible to all
              c.GetX(), c.GetY(), //char pos
              Char.PARAM_HP, //attrib
              -poisonDamage, //value
              true, //display
              true); //pop up the damage
          }
        }
      }
    }
  }

  /// <summary>
  /// Clears every condition except poison and protection for the faction's characters on the board.
  /// For the ally faction it also clears them for characters in the ally pool.
  /// </summary>
  public void ResetStatusEffectsForFaction(int faction)
  {
    IEnumerator enumer = charList.GetEnumerator();
    while (enumer.MoveNext())
    {
      Char c = (Char)enumer.Current;

      // apply all changes
      if (c.GetFaction() == faction)
      {
        c.RemoveAllConditionsButPoisonAndProtection();
      }
    }

    if (faction == Faction.ALLY)
    //fix the player's characters in the pool
    {
      enumer = mReg.allyPool.GetEnumerator();
      while (enumer.MoveNext())
      {
        Char c = (Char) enumer.Current;

        if (c.GetFaction() == faction)
        {
          c.RemoveAllConditionsButPoisonAndProtection();
        }
      }
    }
  }

  /// <summary>
  /// A character captures an outpost only during its own faction's turn, and only an outpost that
  /// is enemy or neutral to it. Standing on an outpost of its own side heals it by
  /// HEAL_RATE_OUTPOST_PILLAR percent. Neutral characters never capture and are healed only on
  /// neutral outposts. Only an enemy taking an ally outpost counts as an outpost lost in the
  /// scenario stats.
  /// </summary>
  private void CheckOccupiedOutposts(int faction)
    // captures outposts and heals their owners
  {
    // Process all outposts
    IEnumerator enumerOutposts = mReg.objList.GetEnumerator();
    while (enumerOutposts.MoveNext())
    {
      Obj obj = (Obj)enumerOutposts.Current;

      if ((obj.GetType() != ObjType.OUTPOST_ENEMY) &&
        (obj.GetType() != ObjType.OUTPOST_ALLY) && (obj.GetType() != ObjType.OUTPOST_NEUTRAL))
      {
        continue;
      }

      Char chr = Get(obj.GetXY());

      if (chr != null)
      {
        switch(chr.GetFaction())
        {
          case Faction.ALLY:
            if ((obj.GetType() == ObjType.OUTPOST_ENEMY) ||
              (obj.GetType() == ObjType.OUTPOST_NEUTRAL))
            {
              if (faction == Faction.ALLY)
                //Ally gets to capture the object
              {
                chr.statOutpostsConquered++;
                mReg.sm.GetCurrentScenarioStats().statOutpostsConquered++;
                mReg.objList.SwitchFaction(obj.GetX(), obj.GetY(), Faction.ALLY);

                mReg.cmdQueue.CheckEvent(new GameEvent(
                  GameEvent.EVT_POOL_CONQUERED,
                  Faction.ALLY,
                  string.Empty,
                  GameEvent.IGNORE_NUMBER,
                  GameEvent.IGNORE_COORD, GameEvent.IGNORE_COORD, null));
              }
            }
            if ((obj.GetType() == ObjType.OUTPOST_ALLY) && (faction == Faction.ALLY))
            {//ally is healed by ally outposts
              RegenerateHP(chr, (chr.GetHPMax()
                * HEAL_RATE_OUTPOST_PILLAR)/100, false);
            }
            break;
          case Faction.ENEMY:
            if ((obj.GetType() == ObjType.OUTPOST_ALLY) ||
              (obj.GetType() == ObjType.OUTPOST_NEUTRAL))
            {
              if (faction == Faction.ENEMY)
                //Enemy gets to capture the object
              {
                chr.statOutpostsConquered++;
                if (obj.GetType() == ObjType.OUTPOST_ALLY)
                {
                  mReg.sm.GetCurrentScenarioStats().statOutpostsLost++;
                }
                mReg.objList.SwitchFaction(obj.GetX(), obj.GetY(), Faction.ENEMY);

                mReg.cmdQueue.CheckEvent(new GameEvent(
                  GameEvent.EVT_POOL_CONQUERED,
                  Faction.ALLY,
                  string.Empty,
                  GameEvent.IGNORE_NUMBER,
                  GameEvent.IGNORE_COORD, GameEvent.IGNORE_COORD, null));
              }
            }
            if ((obj.GetType() == ObjType.OUTPOST_ENEMY) && (faction == Faction.ENEMY))
            {  //Enemy is healed by enemy outposts
              RegenerateHP(chr, (chr.GetHPMax()
                * HEAL_RATE_OUTPOST_PILLAR)/100, false);
            }
            break;
          case Faction.NEUTRAL:
            //while others pass through neutral outposts, they can be healed
            if ((obj.GetType() == ObjType.OUTPOST_NEUTRAL) && (faction == Faction.NEUTRAL))
            {  //Neutral is healed by neutral outposts
              RegenerateHP(chr, (chr.GetHPMax()
                * HEAL_RATE_OUTPOST_PILLAR)/100, false);
            }
            break;
        }
      }
    }
  }

  /// <summary>
  /// Taking a pillar shifts the active-member limits. An ally taking an enemy pillar raises the
  /// ally pool's maximum by 1 and lowers the enemy pool's by 1; taking a neutral pillar only raises
  /// the ally's. An enemy capture mirrors this. Captures happen only on the occupant's own turn,
  /// and no event is raised. Own-side pillars heal like outposts.
  /// </summary>
  private void CheckOccupiedPillars(int faction)
    // increases number of the characters for pillars
  {
    // Process all pillars
    IEnumerator enumerPillars = mReg.objList.GetEnumerator();
    while (enumerPillars.MoveNext())
    {
      Obj obj = (Obj)enumerPillars.Current;

      if ((obj.GetType() != ObjType.PILLAR_ENEMY) &&
        (obj.GetType() != ObjType.PILLAR_ALLY) && (obj.GetType() != ObjType.PILLAR_NEUTRAL))
      {
        continue;
      }

      Char chr = Get(obj.GetXY());

      if (chr != null)
      {
        switch(chr.GetFaction())
        {
          case Faction.ALLY:
            if ((obj.GetType() != ObjType.PILLAR_ALLY) &&
              (faction == Faction.ALLY))
            {
              chr.statPillarsConquered++;
              mReg.sm.GetCurrentScenarioStats().statPillarsConquered++;
              mReg.allyPool.SetMaxActiveFactionMembers(
                mReg.allyPool.GetMaxActiveFactionMembers() + 1);

              // if an enemy pillar as well - reduce the corresponding value
              if (obj.GetType() == ObjType.PILLAR_ENEMY)
              {
                mReg.enemyPool.SetMaxActiveFactionMembers(
                  mReg.enemyPool.GetMaxActiveFactionMembers() - 1);
              }

              mReg.objList.SwitchFaction(obj.GetX(), obj.GetY(), Faction.ALLY);

              //Ally gets to capture the object
            }
            if ((obj.GetType() == ObjType.PILLAR_ALLY) && (faction == Faction.ALLY))
            {//ally is healed by ally pillars
              RegenerateHP(chr, (chr.GetHPMax()
                * HEAL_RATE_OUTPOST_PILLAR)/100, false);
            }
            break;
          case Faction.ENEMY:
            if ((obj.GetType() != ObjType.PILLAR_ENEMY) &&
              (faction == Faction.ENEMY))
            {
              chr.statPillarsConquered++;
              if (obj.GetType() == ObjType.PILLAR_ALLY)
                //subtract from ally's statistics
              {
                mReg.sm.GetCurrentScenarioStats().statPillarsLost++;
              }

              // Extra characters for enemy: add 1
              if (obj.GetType() == ObjType.PILLAR_ALLY)
              {
                mReg.allyPool.SetMaxActiveFactionMembers(
                  mReg.allyPool.GetMaxActiveFactionMembers() - 1);
              }
              mReg.enemyPool.SetMaxActiveFactionMembers(
                mReg.enemyPool.GetMaxActiveFactionMembers() + 1);

              mReg.objList.SwitchFaction(obj.GetX(), obj.GetY(), Faction.ENEMY);

              //Enemy gets to capture the object
            }
            if ((obj.GetType() == ObjType.PILLAR_ENEMY) && (faction == Faction.ENEMY))
            {  //Enemy is healed by enemy pillars
              RegenerateHP(chr, (chr.GetHPMax()
                * HEAL_RATE_OUTPOST_PILLAR)/100, false);
            }
            break;
          case Faction.NEUTRAL:
            //while others pass through neutral pillars, they can be healed
            if ((obj.GetType() == ObjType.PILLAR_NEUTRAL) && (faction == Faction.NEUTRAL))
            {  //Neutral is healed by neutral pillars
              RegenerateHP(chr, (chr.GetHPMax()
                * HEAL_RATE_OUTPOST_PILLAR)/100, false);
            }
            break;
        }
      }
    }
  }

  /// <summary>
  /// HP already above max is left unchanged. With the flag set (per-turn regen), an ally on an ally
  /// outpost or pillar, or an enemy on an enemy one, gets nothing here, because those cells heal it
  /// separately. With the flag clear (outpost or pillar heal), the character's HP regen is added on
  /// top. Example: max 80 gives 20, plus regen 3 is 23; at HP 70 the gain is capped to 10. An
  /// effect is queued only when the gain is positive.
  /// </summary>
  private void RegenerateHP(Char chr, int hpGain, bool flagClassRelatedRegeneration)
  {
    if (chr.GetHP() > chr.GetHPMax())
    {
      return;
    }

    // minimal HP gain proportional to the HP max
    if (flagClassRelatedRegeneration)
    {
      // no HP gain if on outpost/pillar of the appropriate class
      Obj obj = mReg.objList.Get(chr.GetX(), chr.GetY());
      if (obj != null)
      {
        if ((obj.GetType() == ObjType.OUTPOST_ALLY)
          || (obj.GetType() == ObjType.PILLAR_ALLY))
        {
          if (chr.IsAlly())
          {
            return;
          }
        }
        if ((obj.GetType() == ObjType.OUTPOST_ENEMY)
          || (obj.GetType() == ObjType.PILLAR_ENEMY))
        {
          if (chr.IsEnemy())
          {
            return;
          }
        }
      }
    }

    // regeneration: change "targetGain" only for regular HP restatement
    if (!flagClassRelatedRegeneration && chr.GetHPRegen() != 0)
    {
      hpGain += chr.GetHPRegen();
    }

    // HP cannot be higher than max
    hpGain = Mathf.Min(hpGain, chr.GetHPMax() - chr.GetHP());
    chr.SetHP(chr.GetHP() + hpGain);

    // if we actually healed the character add the effect
    if (hpGain > 0)
    {
      mReg.cmdQueue.AddEffect(
        chr, //character
        EffectFactory.BAS_ATTRIBUTE_CHANGE, //sfx_index
        true, //visible to all
        chr.GetX(), chr.GetY(), //char pos
        Char.PARAM_HP, //attrib
        hpGain, //value
        true, //display
        true); //pop up the damage
    }
  }

  /// <summary>
  /// Sets or clears the finished-turn flag on every board member of the faction.
  /// </summary>
  public void SetFinishedTurnFlag(int faction, bool flag)
  {
    IEnumerator enumer = charList.GetEnumerator();
    while (enumer.MoveNext())
    {
      Char chr = (Char)enumer.Current;

      if (chr.GetFaction() == faction)
      {
        chr.SetFinishedTurn(flag);
      }
    }
  }

  public int GetNoOfAllies()
  {
    if (flagAllyRecalcRequired)
    {
      noOfAllies = GetNoOfFactionMembers(Faction.ALLY);
      flagAllyRecalcRequired = false;
    }

    return noOfAllies;
  }

  public int GetNoOfEnemies()
  {
    if (flagEnemyRecalcRequired)
    {
      noOfEnemies = GetNoOfFactionMembers(Faction.ENEMY);
      flagEnemyRecalcRequired = false;
    }

    return noOfEnemies;
  }

  /// <summary>
  /// Recounts on each call, without the cache. Neutrals are included only while allies and neutrals
  /// are at war.
  /// </summary>
  public int GetNoOfAllyOpponents()
  {
    if (Faction.IsWarBetween(Faction.ALLY, Faction.NEUTRAL))
    {
      return GetNoOfFactionMembers(Faction.ENEMY) + GetNoOfFactionMembers(Faction.NEUTRAL);
    }

    return GetNoOfFactionMembers(Faction.ENEMY);
  }

  public int GetNoOfNeutrals()
  {
    return GetNoOfFactionMembers(Faction.NEUTRAL);
  }

  public int GetNoOfFactionMembers(int faction)
  {
    int noOfMembers = 0;

    for (int i = 0, size = charList.Count; i < size; i++)
    {
      Char chr1 = (Char) charList[i];

      if (chr1.GetFaction() == faction)
      {
        noOfMembers++;
      }
    }

    return noOfMembers;
  }

  /// <summary>
  /// Calls SetFaction with the unchanged value on each neutral, so anything SetFaction does on
  /// assignment is done again.
  /// </summary>
  public void RefreshNeutralFlags()
  {
    for (int i = 0, size = charList.Count; i < size; i++)
    {
      Char chr = (Char) charList[i];

      if (chr.GetFaction() == Faction.NEUTRAL)
      {
        chr.SetFaction(Faction.NEUTRAL);
      }
    }
  }

  /// <summary>
  /// Counts the treasure cells recorded in the object list.
  /// </summary>
  public int GetNoOfChests()
  {
    return mReg.objList.GetCoords(ObjType.TREASURE).GetSize();
  }

  /// <summary>
  /// Returns the first character in list order, or null when the list is empty.
  /// </summary>
  public Char getFirst()
  {
    IEnumerator i = charList.GetEnumerator();

    if (i.MoveNext())
    {
      return (Char) i.Current;
    }
    else
    {
      return null;
    }
  }

  /// <summary>
  /// Calls SetXY with each character's current cell, so anything SetXY does on assignment is done
  /// again.
  /// </summary>
  public void UpdatePosition()
  {
    IEnumerator enumer = charList.GetEnumerator();
    while (enumer.MoveNext())
    {
      Char chr = (Char)enumer.Current;
      chr.SetXY(chr.GetX(), chr.GetY());
    }
  }

  /// <summary>
  /// Returns a new vector of the same characters; adding to or removing from it does not change
  /// this list.
  /// </summary>
  public CharVector GetCharVector()
  {
    CharVector v = new CharVector();

    IEnumerator enumer = charList.GetEnumerator();
    while (enumer.MoveNext())
    {
      Char chr = (Char)enumer.Current;
      v.Add(chr);
    }

    return v;
  }

  /// <summary>
  /// With SELECTOR_SKIP_FINISHED_TURN, only members that have not finished their turn and are not
  /// bewitched are kept.
  /// </summary>
  public CharVector GetFactionVector(int faction, byte selector)
  {
    CharVector v = new CharVector();

    IEnumerator enumer = charList.GetEnumerator();
    while (enumer.MoveNext())
    {
      Char chr = (Char)enumer.Current;

      if (chr.GetFaction() == faction)
      {
        if (selector == SELECTOR_SKIP_FINISHED_TURN)
        {
          if ((!chr.HasFinishedTurn())
            && (!chr.IsBewitched()))
          {
            v.Add(chr);
          }
        }
        else
        {
          v.Add(chr);
        }
      }
    }

    return v;
  }

  /// <summary>
  /// Collects every character whose faction is not at war with the given one.
  /// </summary>
  public CharVector GetBuddyVector(int faction)
  {
    CharVector v = new CharVector();

    IEnumerator enumer = charList.GetEnumerator();
    while (enumer.MoveNext())
    {
      Char chr = (Char)enumer.Current;

      if (!Faction.IsWarBetween(faction, chr.GetFaction()))
      {
        v.Add(chr);
      }
    }

    return v;
  }

  /// <summary>
  /// Hidden or protected opponents are left out; GetOpponentVectorIncludingHidden keeps them.
  /// </summary>
  public CharVector GetOpponentVector(int faction)
  {
    CharVector v = new CharVector();

    IEnumerator enumer = charList.GetEnumerator();
    while (enumer.MoveNext())
    {
      Char chr = (Char)enumer.Current;

      if (Faction.IsWarBetween(faction, chr.GetFaction())
        && (!chr.IsHiddenOrProtected()))
      {
        v.Add(chr);
      }
    }

    return v;
  }

  public CharVector GetOpponentVectorIncludingHidden(int faction)
  {
    CharVector v = new CharVector();

    IEnumerator enumer = charList.GetEnumerator();
    while (enumer.MoveNext())
    {
      Char chr = (Char)enumer.Current;

      if (Faction.IsWarBetween(faction, chr.GetFaction()))
      {
        v.Add(chr);
      }
    }

    return v;
  }

  /// <summary>
  /// True as soon as any character reports being busy.
  /// </summary>
  public bool IsBusy()
  {
    for (int i = 0, size = charList.Count; i < size; i++)
    {
      Char chr = (Char) charList[i];
      if (chr.IsBusy())
      {
        return true;
      }
    }

    return false;
  }
}
