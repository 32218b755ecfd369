/// <summary>
/// Holds one unit's combat attributes, regeneration rates and running statistics as public int
/// fields, with accessors that clamp some values when they are written. The integer constants are
/// attribute ids: Buff.Apply switches on them to pick which stat to change, and GetName turns one
/// into display text. Because the fields are public, code that writes them directly skips the
/// clamping the setters do.
/// </summary>
public class Attributes
{
    /// <summary>
    /// NONE matches no case in GetName, so it yields an empty string.
    /// </summary>
    public const int NONE = -1;
    public const int HP_MAX=0;
    public const int MP_MAX=1;
    public const int ATK=2;
    public const int POW=3;
    public const int DPHY=4;
    public const int DBOW=5;
    public const int DMAG=6;
    public const int CRIT=7;
    public const int MOV_RG=8;
    public const int RETALIATE=9;
    public const int SKILL_1=10;
    public const int SKILL_2=11;
    public const int SKILL_3=12;
    public const int SKILL_4 = 13;
    /// <summary>
    /// Ids jump from 13 to 20 here. GetName has no case for the four SKILL_ ids or for AGGRO, so
    /// those ids also return an empty string.
    /// </summary>
    public const int HP_REGEN=20;
    public const int MP_REGEN = 21;
    public const int LUCK = 22;
    public const int XP_BONUS = 23;
    public const int AGGRO = 24;

    public int hp;
    public int hpMax;
    public int hpRegen;

    public int mp;
    public int mpMax;
    public int mpRegen;

    public int atk;
    public int pow;
    public int defPhy;
    public int defMag;
    public int defBow;
    public int aggro;

    public int critChance;
    public int movRange;
    public int retaliate;    
    public int luck;
    public int xpBonus;

    #region status related
    public int[] spmLvl = new int[4];
    public int[] spmId = new int[4];
	public int statEmployed;
	public int statNoOfKills;
	public int statNoOfDeaths;
	public int statTurnsSurvived;
	public int statMoved;
	public int statMaxDamage;
	public int statTotalDamageDirect;
	public int statTotalDamageRetaliation;
	public int statTotalHPLoss;
	public int statOutpostsConquered;
	public int statPillarsConquered;
	public int statGoldLooted;
	public int statItemsLooted;
	public int statChestsCollected;
	public int statNoOfTimesAttacked;
	public int statNoOfAttacks;
	public int statHealingDone;
	public int statHealingReceived;
	public int statUnitsAffectedBySkills;
	public int statDamageThisTurn;

    #endregion

    #region public interface
    /// <summary>
    /// Virtual and unclamped, unlike SetMP: any value is stored as given, including a negative one
    /// or one above hpMax.
    /// </summary>
    public virtual void SetHP(int h) 
    {
        hp = h; 
    }

    public int GetHP() 
    { 
        return hp; 
    }

    public int GetHPMax() 
    { 
        return hpMax; 
    }

    /// <summary>
    /// Integer percentage truncated toward zero, e.g. hp 37 of hpMax 120 gives 3700 / 120 = 30; an
    /// hpMax of 0 raises DivideByZeroException.
    /// </summary>
    public int GetHPPercent()
    {        
        return (GetHP() * 100) / GetHPMax();
    }

    public void SetHPMax(int amount)
    {
        hpMax = amount;
    }


    public int GetHPRegen()
    {
        return hpRegen;
    }

    public void SetHPRegen(int amount)
    {
        hpRegen = amount;
    }

    public void SetMP(int s)
    {
        mp = s;
        // Only the lower bound is enforced: -4 becomes 0, but nothing keeps mp at or below mpMax.
        if (mp < 0)
            mp = 0;
    }

    public int GetMP()
    {
        return mp;
    }

    public void SetMPMax(int s)
    { 
        mpMax = s;
    }

    public int GetMPMax()
    { 
        return mpMax; 
    }

    public int GetMPRegen()
    {
        return mpRegen;
    }

    public void SetMPRegen(int amount)
    {
        mpRegen = amount;
    }

    //get weapon damage
    public int GetAtk()
    {
        return atk;
    }

    public void SetAtk(int amount)
    {
        // Floors at 0 with no upper limit; SetPow does the same.
        if (amount < 0)
            amount = 0;
        atk = amount;
    }

    //get skill damage
    public int GetPow()
    {
        return pow;
    }

    public void SetPow(int amount)
    {
        if (amount < 0)
            amount = 0;
        pow = amount;
    }


    /// <summary>
    /// Returns the weakest of the three defenses, e.g. defPhy 40, defBow 25 and defMag 60 give 25.
    /// </summary>
    public int GetDefMin()
    {
        int min1 = defPhy;
        if (defBow < min1)
            min1 = defBow;
        if (defMag < min1)
            min1 = defMag;

        return min1;
    }

    public int GetDefPhy()
    {
        return defPhy;
    }

    public void SetDefPhy(int amount)
    {
        // All three defense setters clamp to 0..100: -5 stores 0 and 130 stores 100.
        if (amount < 0)
            amount = 0;
        if (amount > 100)
            defPhy = 100;
        else
            defPhy = amount;
    }

    public void SetDefMag(int amount)
    {
        if (amount < 0)
            amount = 0;
        if (amount > 100)
            defMag = 100;
        else
            defMag = amount;
    }

    public int GetDefMag()
    {
        return defMag;
    }

    public void SetDefBow(int amount)
    {
        if (amount < 0)
            amount = 0;
        if (amount > 100)
            defBow = 100;
        else
            defBow = amount;
    }

    public int GetDefBow()
    {
        return defBow;
    }

    public void SetAgg(int amount)
    {
        aggro = amount;
    }

    /// <summary>
    /// Adds without any bound, so aggro can become negative.
    /// </summary>
    public void IncAgg(int amount)
    {
        aggro += amount;
    }

    public int GetAgg()
    {
        return aggro;
    }

    public int GetCritChance()
    {
        return critChance;
    }
    public void SetCritChance(int amount)
    {
        // Clamped to 0..100, like the defenses.
        if (amount < 0)
            amount = 0;
        if (amount > 100)
            critChance = 100;
        else
            critChance = amount;
    }

    /// <summary>
    /// Virtual, but Buff.Apply uses it only for its floor check and writes back from the movRange
    /// field, so an override changes the check and not the stored base value.
    /// </summary>
    public virtual int GetMovRange()
    {
        return movRange;
    }

    public void SetMovRange(int amount)
    {
        if (amount < 0)
            amount = 0;
        movRange = amount;
    }

    /// <summary>
    /// Unclamped, like luck and xpBonus; Buff.Apply does its own floor check before it calls these
    /// setters.
    /// </summary>
    public void SetRetaliate(int amount)
    {
        retaliate = amount;
    }

    public int GetRetaliate()
    {
        return retaliate;
    }

    public void SetLuck(int amount)
    {
        luck = amount;
    }

    public int GetLuck()
    {
        return luck;
    }

    public void SetXPBonus(int amount)
    {
        xpBonus = amount;
    }

    public int GetXPBonus()
    {
        return xpBonus;
    }
    #endregion

    //get attribute by index
    public static string GetName(int attribId)
    {
        // Fourteen ids have display text; any other id returns an empty string and does not throw.
        switch (attribId)
        {
            case Attributes.HP_MAX: return "Hit Points and their regeneration after each turn^(HP Regen is only affected by class type and gear)";
            case Attributes.HP_REGEN: return "HP Regeneration";
            case Attributes.MP_MAX: return "Magic Points and their regeneration after each turn";
            case Attributes.MP_REGEN: return "MP Regeneration";
            case Attributes.ATK: return "Weapon Attack";
            case Attributes.POW: return "Skill Power";
            case Attributes.DPHY: return "Physical Defense";
            case Attributes.DMAG: return "Magical Defense";
            case Attributes.DBOW: return "Bow Defense";
            case Attributes.CRIT: return "Critical Chance";
            case Attributes.MOV_RG: return "Movement Range (+3 needed to boost Mov by 1)";
            case Attributes.RETALIATE: return "Retaliation Damage";
            case Attributes.LUCK: return "Luck";
            case Attributes.XP_BONUS: return "Experience Bonus";
        }
        return string.Empty;
    }
}
