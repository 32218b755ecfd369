/*
 * List of SPMMini entries with a lookup by skill id and three orderings. Sort takes a comparison
 * delegate. GetMP needs a character, so SortSPDesc keeps it in globalChr for its delegate to read.
 */
using System;
using UnityEngine;

public class SPMMiniList : FlexList
{
    Char globalChr;

    public SPMMiniList()
    {
    }

    /// <summary>
    /// Linear search that returns the first entry with that id, or null.
    /// </summary>
    public SPMMini GetMiniSpm(int spmId)
    {
        for (int i = 0; i < Count; i++)
        {
            SPMMini spmMini = (SPMMini)this[i];

            if (spmMini.spmId == spmId)
                return spmMini;
        }

        return null;
    }

    public void SortSPDesc(Char chr)
    {
        globalChr = chr;
        Sort(new DelegateLeq(LeqSPDesc));
    }

    public void SortLvAsc(Char chr)
    {
        Sort(new DelegateLeq(LeqLvAsc));
    }

    public void SortLvDesc(Char chr)
    {
        Sort(new DelegateLeq(LeqLvDesc));
    }

    /// <summary>
    /// True when a's MP is at least b's, or, at equal MP, when a's reqLvl is at least b's.
    /// </summary>
    private bool LeqSPDesc(System.Object a, System.Object b)
    {
        if (((SPMMini)b).GetMP(globalChr) == ((SPMMini)a).GetMP(globalChr))
            return ((SPMMini)b).reqLvl <= ((SPMMini)a).reqLvl;
        else
            return ((SPMMini)b).GetMP(globalChr) <= ((SPMMini)a).GetMP(globalChr);
    }

    /// <summary>
    /// True when a has the lower reqLvl, or, at equal level, an spmId no greater than b's.
    /// </summary>
    private bool LeqLvAsc(System.Object a, System.Object b)
    {
        if (((SPMMini)a).reqLvl == ((SPMMini)b).reqLvl)
            return ((SPMMini)a).spmId <= ((SPMMini)b).spmId;
        else
            return ((SPMMini)a).reqLvl < ((SPMMini)b).reqLvl;
    }

    private bool LeqLvDesc(System.Object a, System.Object b)
    {
        if (((SPMMini)b).reqLvl == ((SPMMini)a).reqLvl)
            return ((SPMMini)b).spmId <= ((SPMMini)a).spmId;
        else
            return ((SPMMini)b).reqLvl < ((SPMMini)a).reqLvl;
    }
}
