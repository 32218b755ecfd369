/*
 * A List of objects with a cursor index that steps through elements and wraps at both ends, plus a
 * quicksort driven by a caller's less-or-equal delegate. FirstElement, LastElement, NextElement
 * and PrevElement each move the cursor and return the element there; on an empty list they set it
 * to -1 and return null.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlexList : List<object>
{
  public delegate bool DelegateLeq(object a, object b);
  protected int currIndex;

  public FlexList()
  {}

  public object Get(int index)
  {
    return this[index];
  }

  /// <summary>
  /// Null moves the cursor to the first element. An object not in the list gives index -1, and the
  /// indexer then throws.
  /// </summary>
  public object SetElementAnchor(object o)
  {
    if (o == null)
    {
      return this.FirstElement();
    }

    currIndex = IndexOf(o);
    return this[currIndex];
  }

  public object FirstElement()
  {
    if (this.Count == 0)
    {
      currIndex = -1;
      return null;
    }
    else
    {
      currIndex = 0;
      return this[0];
    }
  }

  /// <summary>
  /// Reads at the cursor as it stands; before any positioning call the cursor is 0.
  /// </summary>
  public object CurrentElement()
  {
    return this[currIndex];
  }

  public object LastElement()
  {
    if (Count == 0)
    {
      currIndex = -1;
      return null;
    }
    else
    {
      currIndex = Count - 1;
      return this[Count - 1];
    }
  }

  /// <summary>
  /// Wraps around: with three elements and the cursor at 2, the next element is the one at index 0.
  /// </summary>
  public object NextElement()
  {
    if (Count == 0)
    {
      currIndex = -1;
      return null;
    }

    if (currIndex < Count - 1)
    {
      //there are more events ahead
      currIndex++;
      return this[currIndex];
    }

    // If no more elements are ahead, start from the beginning!!
    return FirstElement();
  }

  public object PrevElement()
  {
    if (Count == 0)
    {
      currIndex = -1;
      return null;
    }

    if (currIndex > 0)
    {
      currIndex--;
      return this[currIndex];
    }

    // If no more elements are behind, start from the end!!
    return LastElement();
  }

  public int GetCurrentIndex()
  {
    return currIndex;
  }

  /// <summary>
  /// Hoare-style quicksort using the middle element as pivot. Leq(a, b) must return true when a
  /// sorts before or equal to b. The order is not stable, and an empty list does nothing because
  /// head 0 is not below tail -1.
  /// </summary>
  public void Sort(FlexList.DelegateLeq Leq)
  {
    Sort_aux(0, Count - 1, Leq);
  }

  private void Sort_aux(int head, int tail, FlexList.DelegateLeq Leq)
  {
    int pivot_pos;

    if (head < tail)
    {
      pivot_pos = (head + tail) / 2;
      object pivot = this[pivot_pos];

      int i = head - 1;
      int j = tail + 1;
      do
      {
        // i stops at the first element not before the pivot, and j stops at the first element from
        // the right not after it; out-of-place pairs are swapped until the indices meet or cross.
        do
        {
          ++i;
        } while (!Leq(pivot, this[i]));

        do
        {
          --j;
        } while (!Leq(this[j], pivot));

        if (i < j)
        {
          Swap(i,j);
        }
      } while (i < j);

      // When the indices meet on one element, that element is already in its final place and is
      // left out of both halves.
      if (i == j)
      {
        Sort_aux(head, j - 1, Leq);
        Sort_aux(i + 1, tail, Leq);
      }
      else
      {
        Sort_aux(head, j, Leq);
        Sort_aux(i, tail, Leq);
      }
    }
  }

  private void Swap(int i, int j)
  {
    object tmp = this[i];
    this[i] = this[j];
    this[j] = tmp;
  }
}
