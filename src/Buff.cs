/// <summary>
/// A timed change to one attribute of a Char, tagged with a source name and faction. Apply adds the
/// signed amount to the stat selected by the attribute id, going through the Char's getters and
/// setters; Remove negates the stored amount and applies it again to undo the change. Duration is
/// only stored here and nothing in this class counts it down. Apply rewrites amount when it has to
/// clamp, so Remove undoes what was actually applied and not the value first requested.
/// </summary>
public class Buff
{
    // AI-only pseudo attribute: EngineAI marks a pinned unit with it; Apply knows no such
    // attribute, so it changes no stat (kept clear of the Attributes ids 0..24)
    public const byte BUFFTYPE_AI_OFFSET = 100;

    public string name;
    public int factionSrc;
    public byte attrib;
    public int amount;
    public int duration;

    /// <summary>
    /// chr is used at once to read its first name, so it must not be null here, unlike in Apply.
    /// </summary>
    public Buff(Char chr, int factionSrc, byte attrib, int amount, int duration)
    {
        this.name = chr.GetFirstName();
        this.factionSrc = factionSrc;
        this.attrib = attrib;
        this.amount = amount;
        this.duration = duration;
    }

    public Buff(string name, int factionSrc, byte attrib, int amount, int duration)
    {
        this.name = name;
        this.factionSrc = factionSrc;
        this.attrib = attrib;
        this.amount = amount;
        this.duration = duration;
    }


    public void Apply(Char chr)
    {
        // A null target changes nothing and leaves amount as it was.
        if (chr == null)
            return;
        // Ids without a case, such as the SKILL_ ids, leave chr untouched.
        switch (attrib)
        {
            case Attributes.HP_MAX:  //Increase Max HP boost                  
                // Every floored case follows this pattern: if the result would drop below 0,
                // amount is replaced by minus the current value so the stat lands on 0. E.g. hpMax
                // 50 with amount -80 stores amount -50 and hpMax 0; Remove later adds 50 back.
                if (chr.GetHPMax() + amount < 0)
                    amount = -chr.GetHPMax();                
                chr.SetHPMax(chr.GetHPMax() + amount);
                break;
            case Attributes.HP_REGEN:  //Increase regen boost
                if (chr.GetHPRegen() + amount < 0)
                    amount = -chr.GetHPRegen();
                chr.SetHPRegen(chr.GetHPRegen() + amount);
                break;
            case Attributes.MP_MAX:  //Increase Magic boost
                if (chr.GetMPMax() + amount < 0)
                    amount = -chr.GetMPMax();                
                chr.SetMPMax(chr.GetMPMax() + amount);
                break;
            case Attributes.MP_REGEN:  //Increase regen boost
                if (chr.GetMPRegen() + amount < 0)
                    amount = -chr.GetMPRegen();
                chr.SetMPRegen(chr.GetMPRegen() + amount);
                break;
            case Attributes.ATK:  //Increase attack boost                
                if (chr.GetAtk() + amount < 0)
                    amount = -chr.GetAtk();
                chr.SetAtk(chr.GetAtk() + amount);
                break;
            case Attributes.POW:  //Increase power boost
                if (chr.GetPow() + amount < 0)
                    amount = -chr.GetPow();
                chr.SetPow(chr.GetPow() + amount);
                break;
            case Attributes.DPHY:  //Increase defense boost
                
                if (chr.GetDefPhy() + amount < 0)
                    amount = -chr.GetDefPhy();                
                chr.SetDefPhy(chr.GetDefPhy() + amount);
                break;
            case Attributes.DBOW:  //Increase defense boost
                if (chr.GetDefBow() + amount < 0)
                    amount = -chr.GetDefBow();
                chr.SetDefBow(chr.GetDefBow() + amount);
                break;
            case Attributes.DMAG:  //Increase defense boost
                if (chr.GetDefMag() + amount < 0)
                    amount = -chr.GetDefMag();
                chr.SetDefMag(chr.GetDefMag() + amount);
                break;
            case Attributes.CRIT:  //Increase critchance boost
                if (chr.GetCritChance() + amount < 0)
                    amount = -chr.GetCritChance();
                chr.SetCritChance(chr.GetCritChance() + amount);
                break;
            case Attributes.MOV_RG:  //Increase movement range boost
                if (chr.GetMovRange() + amount < 0)
                    amount = -chr.GetMovRange();
                // Writes from the movRange field, not from the virtual GetMovRange used in the
                // check above.
                chr.SetMovRange(chr.movRange + amount);
                break;
            case Attributes.AGGRO:
                // Aggro has no floor, so a negative amount can push it below 0.
                chr.SetAgg(chr.GetAgg() + amount);
                break;                
            case Attributes.RETALIATE:  //Increase retaliation boost
                if (chr.GetRetaliate() + amount < 0)
                    amount = -chr.GetRetaliate();
                chr.SetRetaliate(chr.GetRetaliate() + amount);
                break;
            case Attributes.LUCK:  //Increase luck boost                
                if (chr.GetLuck() + amount < 0)
                    amount = -chr.GetLuck();
                chr.SetLuck(chr.GetLuck() + amount);
                break;
            case Attributes.XP_BONUS:  //Increase Experience bonus boost
                if (chr.GetXPBonus() + amount < 0)
                    amount = -chr.GetXPBonus();
                chr.SetXPBonus(chr.GetXPBonus() + amount);
                break;
        }
    }

    public void Remove(Char chr)
    {
        // Flips the stored sign in place, so the Buff now holds the negated amount; calling Remove
        // a second time applies the original effect again.
        amount = -amount;
        Apply(chr);
    }
}
