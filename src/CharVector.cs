using System;

/// <summary>
/// dynamically sized collection of Char objects that allows to sort the chars
/// based on defined criterias
/// </summary>
public class CharVector : FlexList
{
    /// <summary>
    /// Every element must be a Char. The getters, loops and comparators cast without a check and
    /// throw InvalidCastException for anything else.
    /// </summary>
    public CharVector() { }

    // empty Coordinate 
    private static Coord CoordNull = new Coord(0,0);

    /// <summary>
    /// reorders the list of allies by their aggression in a decreasing fashion as wished
    /// for roster management UI
    /// </summary>
    public void SortAggDesc()
    {
        this.Sort(new DelegateLeq(LeqAggDesc));            
    }

    public void SortHPMaxDesc()
    {
        this.Sort(new DelegateLeq(LeqHPMaxDesc));
    }

    public void SortHPPerCentAsc()
    {
        this.Sort(new DelegateLeq(LeqHPPerCentAsc));
    }

    public void SortStrengthDesc()
    {
        this.Sort(new DelegateLeq(LeqStrengthDesc));
    }

    public void SortDamageDesc()
    {
        this.Sort(new DelegateLeq(LeqDamageDesc));
    }

    public void SortMovDesc()
    {
        this.Sort(new DelegateLeq(LeqMovDesc));
    }

    public void SortUnusedSkillsDesc()
    {
        this.Sort(new DelegateLeq(LeqUnusedSkillsDesc));
    }

    public void SortUnoptimizedDesc()
    {
        for (int i = Count, j = 0; j < i; ++j)
        {
            Char c = (Char)this[j];
            // reset cache before sorting
            c.ResetIsOptimizedCache();
        }
        // The sort starts only after every element's cache was reset, so no comparison mixes
        // values from before and after the reset.
        this.Sort(new DelegateLeq(LeqUnoptimizedDesc));
    }

    public void SortClassName()
    {
        this.Sort(new DelegateLeq(LeqClassId));
    }

    public void SortLvlDesc()
    {
        this.Sort(new DelegateLeq(LeqLevelDesc));
    }

    public void SortDistTo0Asc()
    {
        this.Sort(new DelegateLeq(LeqDistTo0Asc));
    }

    public void SortCoordinates()
    {
        this.Sort(new DelegateLeq(LeqCoordinates));
    }

    public bool ContainsCharName(string firstName)
    {
        for (int i = Count, j = 0; j < i; ++j)
        {
            Char c = (Char)this[j];
            // The first match wins. With duplicate first names the result depends on the current
            // order and can change after a sort.
            if (c.GetFirstName().Equals(firstName))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// returns the Char instance by its first name
    /// </summary>
    /// <param name="firstName"></param>
    /// <returns></returns>
    public Char GetCharByName(string firstName)
    {
        for (int i = Count, j = 0; j < i; ++j)
        {
            Char c = this.Get(j);
            if (c.GetFirstName().Equals(firstName))
            {
                return c;
            }
        }
        // Returns null when no char has that first name, so callers must check.
        return null;
    }

    /// <summary>
    /// Typecast wrapper
    /// </summary>
    /// <param name="index"></param>
    /// <returns>e.g. this.Get(4)</returns>
    public Char Get(int index)
    {
        return (Char)this[index];
    }

    /// <summary>
    /// wrapper so CharVector knows it too
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public int GetIndex(object a)
    {
        return IndexOf(a);
    }

    /// <summary>
    /// Higher aggression comes first, and equal aggression puts the lower HP first.
    /// </summary>
    protected bool LeqAggDesc(object a, object b)
    {
        if (((Char)b).GetAgg() == ((Char)a).GetAgg())
        {
            return ((Char)a).GetHP() <= ((Char)b).GetHP();
        }
        return ((Char)b).GetAgg() <= ((Char)a).GetAgg();
    }
    /// <summary>
    /// Fewer turns knocked out comes first, and equal turns fall back to higher max HP first.
    /// </summary>
    protected bool LeqHPMaxDesc(object a, object b)
    {
        // 1. knocked out (up to 5)
        if (((Char)a).GetTurnsStillKnockedOut() == ((Char)b).GetTurnsStillKnockedOut())
        {
            // 2. then by max HP
            return ((Char)b).GetHPMax() <= ((Char)a).GetHPMax();
        }
        return ((Char)a).GetTurnsStillKnockedOut() <= ((Char)b).GetTurnsStillKnockedOut();
    }

    /// <summary>
    /// Berserked chars come first. Otherwise the sum HP + DefPhy + DefBow decides, highest first.
    /// </summary>
    protected bool LeqStrengthDesc(object a, object b)
    {
        // 0. if berserked show char firstly
        if (((Char)a).IsBerserked())
        {
            return true;
        }
        if (((Char)b).IsBerserked())
        {
            return false;
        }
        // then by total strength
        return ((Char)a).GetHP() + ((Char)a).GetDefPhy() + ((Char)a).GetDefBow() >=
            ((Char)b).GetHP() + ((Char)b).GetDefPhy() + ((Char)b).GetDefBow();
    }

    /// <summary>
    /// sorting the roster list by highest damage + same damage type
    /// </summary>
    /// <param name="_a"></param>
    /// <param name="_b"></param>
    /// <returns></returns>
    protected bool LeqDamageDesc(object _a, object _b)
    {
        Char a = (Char)_a;
        Char b = (Char)_b;
        int atkA = 0;
        int atkB = 0;
        // The damage value is Pow for POW dealers and Atk for everyone else, so a char with POW 12
        // and Atk 5 ranks with 12.
        if (a.GetDamageAttrib() == Attributes.POW)
        {
            atkA = a.GetPow();
        }
        else
        {
            atkA = a.GetAtk();
        }
        if (b.GetDamageAttrib() == Attributes.POW)
        {
            atkB = b.GetPow();
        }
        else
        {
            atkB = b.GetAtk();
        }
        // Equal damage puts the lower class order first, which keeps chars of the same class next
        // to each other.
        if (atkB == atkA)
        {
            // if same class order indicates its same class -> return true
            return (a.GetClassOrder() <= b.GetClassOrder());
        }
        return atkB <= atkA;
    }

    /// <summary>
    /// Higher movement range first, then lower class order, then higher level.
    /// </summary>
    protected bool LeqMovDesc(object a, object b)
    {
        if (((Char)b).GetMovRange() == ((Char)a).GetMovRange())
        {
            // 2. then by class order
            if (((Char)b).GetClassOrder() == ((Char)a).GetClassOrder())
            {
                return ((Char)a).GetLvl() >= ((Char)b).GetLvl();
            }
            return ((Char)a).GetClassOrder() <= ((Char)b).GetClassOrder();
        }
        return ((Char)b).GetMovRange() <= ((Char)a).GetMovRange();
    }

    protected bool LeqHPPerCentAsc(object a, object b)
    {
        // calculate HP percentage
        int aPerCent = (((Char)a).GetHP() * 100 / ((Char)a).GetHPMax());
        // Integer percent, truncated: 33 of 45 HP gives 3300 / 45 = 73. GetHPMax must not return 0
        // for any element, because integer division by zero throws.
        int bPerCent = (((Char)b).GetHP() * 100 / ((Char)b).GetHPMax());
        // Equal truncated percents fall back to absolute HP, so between 10/20 and 20/40 the 10 HP
        // char comes first.
        if (aPerCent == bPerCent)
        {
            return ((Char)a).GetHP() <= ((Char)b).GetHP();
        }
        return aPerCent <= bPerCent;
    }

    /// <summary>
    /// Higher elite level first, then lower class order, then display name by String.Compare, which
    /// compares culture-sensitively.
    /// </summary>
    protected bool LeqClassId(object a, object b)
    {
        // 1. sort by elite category & hierarchy
        if (((Char)a).GetEliteLvl() == ((Char)b).GetEliteLvl())
        {
            // gets identical, when widget contains only i.e. recs
            if (((Char)a).GetClassOrder() == ((Char)b).GetClassOrder())
            {
                return (String.Compare(((Char)a).GetDisplayName(),
                    ((Char)b).GetDisplayName()) <= 0);
            }
            return ((Char)a).GetClassOrder() <= ((Char)b).GetClassOrder();
        }
        return ((Char)b).GetEliteLvl() <= ((Char)a).GetEliteLvl();
    }


    protected bool LeqUnusedSkillsDesc(object a, object b)
    {
        // most focus points
        int unUsedA = ((Char)a).CountMissingEquipment();
        int unUsedB = ((Char)b).CountMissingEquipment();
        // Ranking is more focus points, then more missing equipment, then the LeqClassId order.
        if (((Char)a).focus.GetPoints() == ((Char)b).focus.GetPoints())
        {
            if (unUsedA == unUsedB)
            {
                // if inseparable sort by name
                return LeqClassId(a, b);
            }
            return unUsedA > unUsedB;
        }
        return ((Char)a).focus.GetPoints() >= ((Char)b).focus.GetPoints();
    }


    protected bool LeqUnoptimizedDesc(object a, object b)
    {
        // most focus points
        int unoptA = ((Char)a).IsOptimized();
        int unoptB = ((Char)b).IsOptimized();
        // Same layering as LeqUnusedSkillsDesc, with the IsOptimized value (larger first) as the
        // second key.
        if (((Char)a).focus.GetPoints() == ((Char)b).focus.GetPoints())
        {
            if (unoptA == unoptB)
            {
                // if inseparable sort by name
                return LeqClassId(a, b);
            }
            return unoptA > unoptB;
        }
        return ((Char)a).focus.GetPoints() >= ((Char)b).focus.GetPoints();
    }

    /// <summary>
    /// sorts chars by level descending for memorial and stats
    /// </summary>
    protected bool LeqLevelDesc(object a, object b)
    {
        // Level, then experience, both highest first. Full ties fall back to the lower class
        // order.
        if (((Char)b).GetLvl() == ((Char)a).GetLvl())
        {
            if (((Char)b).GetExp() == ((Char)a).GetExp())
            {
                return ((Char)a).GetClassOrder() <= ((Char)b).GetClassOrder();
            }
            return ((Char)b).GetExp() <= ((Char)a).GetExp();
        }
        return ((Char)b).GetLvl() <= ((Char)a).GetLvl();
    }

    protected bool LeqDistTo0Asc(object a, object b)
    {
        // 1. get diagonal pythagorean distance difference
        if (((Char)a).GetDistance(CoordNull) == ((Char)b).GetDistance(CoordNull))
        {
            // 2. then by y axis, to neutralize left-right bias that would be present
            // within scenario initialization 
            return ((Char)a).GetY() <= ((Char)b).GetY();
        }
        return ((Char)a).GetDistance(CoordNull) <= ((Char)b).GetDistance(CoordNull);
    }

    protected bool LeqCoordinates(object a, object b)
    {
        // Row-major order, Y ascending and then X, so (3,1) comes before (0,2).
        if (((Char)a).GetY() == ((Char)b).GetY())
        {
            return ((Char)a).GetX() <= ((Char)b).GetX();
        }
        return ((Char)a).GetY() <= ((Char)b).GetY();
    }

    public void Discard()
    {
        for (int i = Count, j = 0; j < i; ++j)
        {
            Char c = (Char)this[j];
            // An exception from one char is swallowed so the remaining chars are still discarded.
            // The elements themselves stay in the list.
            try
            {
                c.Discard();
            }
            catch
            {
            }
        }
    }
}
