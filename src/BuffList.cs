/*
 * Keeps the active buffs in one list, each tied to a character by first name and an attribute
 * code. A buff is applied to its character when added and reversed when removed. AddBuff finds the
 * character on the board through the registry's character list. The start-of-turn pass counts down
 * durations for the faction whose turn begins, and also looks in the ally pool for characters that
 * are off the board. Each removal method gathers its matches into a second list and deletes them
 * afterwards, because a List cannot change while a foreach walks it.
 */
using UnityEngine;
using System;
using System.Collections;

public class BuffList
{
  private SystemRegistry mReg;
  private FlexList v;

  public BuffList(SystemRegistry reg)
  {
    mReg = reg;
    v = new FlexList();
  }

  /// <summary>
  /// Returns the amount of the first matching buff only, not a sum, and 0 when none match. For
  /// example, if +2 and then +3 were added for the same character and attribute, the result is 2.
  /// </summary>
  public int GetBuffAmount(string charName, int attrib)
  {
    int size = v.Count;

    for (int i = 0; i < size; i++)
    {
      Buff b = (Buff)v[i];

      if (b.name.Equals(charName) && b.attrib == attrib)
      {
        return b.amount;
      }
    }

    return 0;
  }

  /// <summary>
  /// If no character of that name is on the board, the buff is dropped: it is neither applied nor
  /// stored.
  /// </summary>
  public void AddBuff(Buff buff)
  {
    Char chr = mReg.charList.GetCharByName(buff.name);
    if (chr != null)
    {
      buff.Apply(chr);
      v.Add(buff);
    }
  }

  public void RemoveBuffs(Char chr)
  {
    FlexList toRemove = new FlexList();

    foreach (Buff buff in v)
    {
      if (buff.name.Equals(chr.GetFirstName()))
      {
        buff.Remove(chr);
        toRemove.Add(buff);
      }
    }

    foreach (object o in toRemove)
    {
      v.Remove(o);
    }
  }

  /// <summary>
  /// Only buffs with a negative amount on this attribute are reversed; positive buffs on the same
  /// attribute stay.
  /// </summary>
  public void RemoveNegativeBuffs(Char chr, byte attrib)
  {
    FlexList toRemove = new FlexList();

    foreach (Buff buff in v)
    {
      if (buff.name.Equals(chr.GetFirstName()) && buff.attrib == attrib
        && buff.amount < 0)
      {
        buff.Remove(chr);
        toRemove.Add(buff);
      }
    }

    foreach (object o in toRemove)
    {
      v.Remove(o);
    }
  }

  public void RemoveBuffs(Char chr, byte attrib)
  {
    FlexList toRemove = new FlexList();

    foreach (Buff buff in v)
    {
      if (buff.name.Equals(chr.GetFirstName()) && buff.attrib == attrib)
      {
        buff.Remove(chr);
        toRemove.Add(buff);
      }
    }

    foreach (object o in toRemove)
    {
      v.Remove(o);
    }
  }

  public void RemoveAllNegativeBuffs(Char chr)
  {
    FlexList toRemove = new FlexList();

    foreach (Buff buff in v)
    {
      if (buff.name.Equals(chr.GetFirstName())
        && buff.amount < 0)
      {
        buff.Remove(chr);
        toRemove.Add(buff);
      }
    }

    foreach (object o in toRemove)
    {
      v.Remove(o);
    }
  }

  /// <summary>
  /// Uses the same filter as the byte overload; a call whose attribute is an int binds here
  /// instead.
  /// </summary>
  public void RemoveBuffs(Char chr, int type)
  {
    FlexList toRemove = new FlexList();

    foreach (Buff buff in v)
    {
      if (buff.name.Equals(chr.GetFirstName()) && buff.attrib == type)
      {
        buff.Remove(chr);
        toRemove.Add(buff);
      }
    }

    foreach (object o in toRemove)
    {
      v.Remove(o);
    }
  }

  /// <summary>
  /// Only buffs whose source faction matches lose a turn. A buff added with duration 2 is reversed
  /// at the second such call for its faction. If its character is found neither on the board nor in
  /// the ally pool, the buff stays in the list and keeps counting down.
  /// </summary>
  public void ApplyStartOfTurnChanges(int faction)
  {
    FlexList toRemove = new FlexList();

    foreach (Buff buff in v)
    {
      if (buff.factionSrc == faction)
      {
        buff.duration--;

        if (buff.duration <= 0)
        {
          Char chr = mReg.charList.GetCharByName(buff.name);

          if (chr == null)
          {
            // player's char might not be on the board
            chr = mReg.allyPool.GetCharByName(buff.name);
            if (chr == null)
            {
              continue;
            }
          }

          buff.Remove(chr);
          toRemove.Add(buff);
        }
      }
    }

    foreach (object o in toRemove)
    {
      v.Remove(o);
    }

    toRemove.Clear();
  }

  /// <summary>
  /// Reverses every buff, looking in the ally pool when the character is not on the board, then
  /// empties the list.
  /// </summary>
  public void RemoveAllBuffs()
  {
    foreach (Buff buff in v)
    {
      Char chr = mReg.charList.GetCharByName(buff.name);
      if (chr == null)
      {
        // player's char might not be on the board
        chr = mReg.allyPool.GetCharByName(buff.name);
      }
      buff.Remove(chr);
    }
    v.Clear();
  }

  /// <summary>
  /// Drops all buffs without reversing their effect on the characters, unlike RemoveAllBuffs.
  /// </summary>
  public void Clear()
  {
    v.Clear();
  }

  public int GetSize()
  {
    return v.Count;
  }

  public IEnumerator GetEnumerator()
  {
    return v.GetEnumerator();
  }
}
