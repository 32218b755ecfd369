/*
 * Each class here is one special move: a subclass of SPM with a private constructor and a shared
 * instance that Create makes on first call. The constructor sets targeting, AI use, range and area
 * codes, name and description text. Overrides such as GetMP, GetRangeType, GetAoEType, GetName and
 * GetCursorText scale these by the caster's level from GetSkillLevel, and GetMP and GetAoEType
 * also write the mp or aoeType field. ExecuteSPM finds the unit on the target cell through
 * mReg.charList and works out percentages of Pow, Atk or HP. It then passes attacks to mReg.ce and
 * effects, status, hiding and HP changes to mReg.cmdQueue. Most ExecuteSPM bodies sit inside a
 * catch-all, so a failure part-way keeps whatever was already queued.
 */
#region PelviTo
using System;
using UnityEngine;

/// <summary>
/// Fire missile skill that deals a Pow-based magical hit to the unit on the target cell.
/// </summary>
public class SPMInferno : SPM {
  private SPMInferno (SystemRegistry reg, int id) : base (reg) {
    this.id = id;

    targetType = TARGET_TYPE_FOE;
    aiUsage = true;
    rangeType = 11;
    aoeType = 3;

    // GetMP overwrites this starting cost on every call; at level 0 it returns 70.
    mp = 45;

    name = "Inferno";
    description  = "Magical damage in a 3x3 square (40% Pow)";
    description2 = "+1: 45% Pow    +2: 55% Pow    +3: 70% Pow";
  }


  private static SPMInferno singleton = null;

  /// <summary>
  /// Later calls return the first instance and ignore their reg and id arguments, so every caller
  /// shares one object and its mp field.
  /// </summary>
  public static SPMInferno Create (SystemRegistry reg, int id) {
    if (singleton == null) {
      singleton = new SPMInferno(reg, id);
    }
    return singleton;
  }


  /// <summary>
  /// Cost by level is 70, 80, 90 or 110, and any level other than 1 to 3 gets the default. The
  /// result is also stored in mp.
  /// </summary>
  public override int GetMP(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 3:  mp = 110;       break;
      case 2:  mp = 90;        break;
      case 1:  mp = 80;        break;
      default: mp = 70;        break;
    }
    return mp;
  }


  protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
    try {
      Char targetChr = mReg.charList.Get(target);

      // Pow share is 40, 45, 55 or 70 percent, and integer division truncates. Pow 80 at level 2
      // gives 80 * 55 / 100 = 44.
      int powPercentage = 40;
      if (GetSkillLevel(chrActor) >= 3) {
        powPercentage = 70;
      } else if (GetSkillLevel(chrActor) >= 2) {
        powPercentage = 55;
      } else if (GetSkillLevel(chrActor) >= 1) {
        powPercentage = 45;
      }

      int atk = chrActor.GetPow() * powPercentage / 100;
      // The missile effect is queued at high priority before the Attack call.
      mReg.cmdQueue.AddEffectPrioHigh(chrActor, EffectFactory.ATK_FIRE_MISSILE, flagPlaySound, target.GetX(), target.GetY(), chrActor.GetXY(), "ef_fireball.png", GameConfiguration.SOUND_FIRE_MISSILE, true);
      // Only the unit found at target is passed to Attack, with magical attack type and the fire
      // effect.
      mReg.ce.Attack(chrActor, targetChr, atk, Item.ATK_TYPE_MAG, EffectFactory.ATK_FIRE, false, true, true);
    } catch {}
  }
}


/// <summary>
/// Tries to reveal a hidden unit on the target cell; the AI does not use it.
/// </summary>
public class SPMSpotHidden : SPM {
  private SPMSpotHidden (SystemRegistry reg, int id) : base (reg) {
    this.id = id;

    targetType = TARGET_TYPE_FRIEND;
    aiUsage = false;
    rangeType = 11;
    aoeType = 3;

    mp = 10;

    name = "Detect";
    description  = "Reveals hidden units with a 20% +Pow% success chance";
    description2 = "+1: 30% + Pow%    +2: 45% + Pow%    +3: 65% + Pow%";
  }


  private static SPMSpotHidden singleton = null;

  public static SPMSpotHidden Create (SystemRegistry reg, int id) {
    if (singleton == null) {
      singleton = new SPMSpotHidden(reg, id);
    }
    return singleton;
  }


  /// <summary>
  /// Cost by level is 20, 24, 28 or 32, and any level other than 1 to 3 costs 20.
  /// </summary>
  public override int GetMP(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 3:  mp = 32;        break;
      case 2:  mp = 28;        break;
      case 1:  mp = 24;        break;
      default: mp = 20;        break;
    }
    return mp;
  }


  protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
    try {
      Char targetChr = mReg.charList.Get(target);

      // A visible target ends the cast here, before any roll or effect is queued.
      if (!targetChr.IsHidden()) return;

      int successNumber = Randomizer.getInt(1, 100);

      int successPercentage;
      switch (GetSkillLevel(chrActor)) {
        case 3:  successPercentage = 65;   break;
        case 2:  successPercentage = 45;   break;
        case 1:  successPercentage = 30;   break;
        default: successPercentage = 20;   break;
      }
      // Chance is the level base plus raw Pow. Level 1 with Pow 25 gives 55, so rolls of 55 or
      // less reveal the unit. Once the sum reaches 100, every roll succeeds.
      successPercentage += chrActor.GetPow();

      if (successNumber <= successPercentage) {
        // On success the stealth effect is queued first, then the queued change that clears the
        // hidden flag.
        mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_STEALTH, flagPlaySound, targetChr.GetX(), targetChr.GetY(), null, null, null, false);
        mReg.cmdQueue.SetHidden(targetChr, false);
      } else {
        // On failure only the failure effect is shown and the unit stays hidden.
        mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_FAILURE, flagPlaySound, targetChr.GetX(), targetChr.GetY(), null, null, null, false);
      }
    } catch {}
  }
}


/// <summary>
/// Melee drain that damages a foe and heals the caster by part of the damage dealt.
/// </summary>
public class SPMFeastBlood : SPM {
  private SPMFeastBlood (SystemRegistry reg, int id) : base (reg) {
    this.id = id;

    targetType = TARGET_TYPE_FOE;
    aiUsage = true;
    rangeType = 1;
    aoeType = 1;

    mp = 32;

    name = "Blood Bath";
    description  = "Irresistable damage absorbing many hitpoints (Pow, Atk)";
    description2 = "+1, +2, +3:: More damage and absorbed hitpoints";
  }


  private static SPMFeastBlood singleton = null;

  public static SPMFeastBlood Create (SystemRegistry reg, int id) {
    if (singleton == null) {
      singleton = new SPMFeastBlood(reg, id);
    }
    return singleton;
  }


  public override int GetMP(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 3:  mp = 72;        break;
      case 2:  mp = 64;        break;
      case 1:  mp = 56;        break;
      default: mp = 48;        break;
    }
    return mp;
  }


  protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
    try {
      Char targetChr = mReg.charList.Get(target);

      // Share of (Pow + Atk) is 50, 55, 60 or 70 percent by level.
      int percentage = 50;
      if (GetSkillLevel(chrActor) >= 3) {
        percentage = 70;
      } else if (GetSkillLevel(chrActor) == 2) {
        percentage = 60;
      } else if (GetSkillLevel(chrActor) == 1) {
        percentage = 55;
      }

      // Pow 40 and Atk 60 at level 2 give 100 * 60 / 100 = 60 raw. CalculateEffectiveDamage turns
      // this into the pierce-type amount and critical flag used for both the hit and the heal.
      Damage dmg = mReg.ce.CalculateEffectiveDamage(chrActor, targetChr, (chrActor.GetPow() + chrActor.GetAtk()) * percentage / 100, Item.ATK_TYPE_PIERCE, true);
      // Healing is two thirds of the dealt amount, but never more than the target's current HP.
      // For example, 60 dealt gives 40, or 25 if the target has 25 HP left.
      int healing = Mathf.Min(dmg.amount * 2 / 3, targetChr.GetHP());
      // Healing is then capped at three times HPMax minus current HP and floored at 0. With HPMax
      // 100 and HP 90 the cap is 210, so 40 stays 40.
      healing = Mathf.Max(0, Mathf.Min(healing, chrActor.GetHPMax() * 3 - chrActor.GetHP()));
        
      // Aggro rises by three fifths of the healing, so 40 healing adds 24.
      chrActor.IncAgg(healing * 3 / 5);
      chrActor.statHealingDone += healing;
      // Scenario ally stats count the heal when the caster is an ally, and enemy stats count it
      // when the caster's faction is at war with ALLY. The target's received counter changes only
      // for ally targets.
      if (chrActor.IsAlly()) {
        mReg.sm.GetCurrentScenarioStats().statHealingAlly += healing;
      }
      if (Faction.IsWarBetween(Faction.ALLY, chrActor.GetFaction())) {
        mReg.sm.GetCurrentScenarioStats().statHealingEnemy += healing;
      }
      if (targetChr.IsAlly()) {
        targetChr.statHealingReceived += healing;
      }

      // The attack animation starts before the precalculated damage is applied.
      chrActor.StartFrameSequenceAttack(targetChr.GetXY());
      mReg.ce.AttackWithPrecalculatedDmg(chrActor, targetChr, dmg.amount, dmg.flagCritical, EffectFactory.ATK_VAMPIRE, false, true);
      mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, chrActor.GetX(), chrActor.GetY(), "HP", healing, true, false);
      // The heal is queued at lowest priority, after the attribute-change popup queued just above.
      mReg.cmdQueue.DoHPChangeLowestPrio(chrActor, chrActor, healing, true);
    } catch {}
  }
}


/// <summary>
/// Ranged shot that deals part of Atk and moves silver between the target and the shared purse.
/// </summary>
public class SPMPurseShot : SPM {
  private SPMPurseShot (SystemRegistry reg, int id) : base (reg) {
    this.id = id;

    targetType = TARGET_TYPE_FOE;
    aiUsage = false;
    rangeType = 5;
    aoeType = 1;

    name = "Purse Shot";
    description  = "Nicks some silver (Pow) while attacking with 75% Atk damage";
    description2 = "+1: 85% Atk    +2: More silver    +3: 105% Atk";
  }


  private static SPMPurseShot singleton = null;

  public static SPMPurseShot Create (SystemRegistry reg, int id) {
    if (singleton == null) {
      singleton = new SPMPurseShot(reg, id);
    }
    return singleton;
  }


  public override int GetMP(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 3:  mp = 16;        break;
      case 2:  mp = 14;        break;
      case 1:  mp = 12;        break;
      default: mp = 10;        break;
    }
    return mp;
  }


  protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
    try {
      Char targetChr = mReg.charList.Get(target);

      int atkPercentage;
      // Silver cap is Pow / 4, and from level 2 it rises to Pow / 3. The Atk share is 75, 85, 85
      // or 105 percent.
      int silverMaxAmount = chrActor.GetPow() / 4;
      switch (GetSkillLevel(chrActor)) {
        case 3:  atkPercentage = 105;   silverMaxAmount = chrActor.GetPow() / 3;   break;
        case 2:  atkPercentage = 85;    silverMaxAmount = chrActor.GetPow() / 3;   break;
        case 1:  atkPercentage = 85;                                               break;
        default: atkPercentage = 75;                                               break;
      }

      // The attack is issued before any silver is rolled, using the caster's own attack type and
      // weapon effect.
      mReg.ce.Attack(chrActor, targetChr, chrActor.GetAtk() * atkPercentage / 100, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);

      int silver = 0;
      String s = String.Empty;
      // Only races up to Race.TYPE_MAX yield silver, and all others leave it at 0. With Pow 30 at
      // level 0 the cap is 7, so the roll runs from 2 + 3 = 5 up to 9.
      if (targetChr.GetRace() <= Race.TYPE_MAX) {
        silver = Randomizer.getInt(2 + silverMaxAmount / 2, silverMaxAmount + 2);
      }
      // If the factions are not at war, the amount is zeroed. If they are and the target is an
      // ally, the amount is capped by the purse and negated, so the purse loses it.
      if (Faction.IsWarBetween(chrActor.GetFaction(), targetChr.GetFaction())) {
        if (targetChr.IsAlly()) {
          silver = Mathf.Min(silver, Char.GetSilver());
          silver = -silver;
        }
      } else {
        silver = 0;
      }
      // Silver is static on Char, so this single purse changes. The signed amount is shown as text
      // such as "-7 Silver".
      Char.SetSilver(Char.GetSilver() + silver);
      s = silver + " Silver";
      mReg.cmdQueue.AddEffectLowerPrio(chrActor, 5, flagPlaySound, targetChr.GetX(), targetChr.GetY(), s, 3, false, false);
    } catch {}
  }
}


/// <summary>
/// Ranged shot at full Atk followed by a fear roll that can bewitch the target.
/// </summary>
public class SPMFearShot : SPM {
  private SPMFearShot (SystemRegistry reg, int id) : base (reg) {
    this.id = id;

    targetType = TARGET_TYPE_FOE;
    aiUsage = true;
    rangeType = 5;
    aoeType = 1;

    name = "Fear Shot";
    description  = "A shot (Atk) with a small chance to end the opponent's turn (Pow)";
    description2 = "+1, +2, +3: Increased chance for stunning";
  }


  private static SPMFearShot singleton = null;

  public static SPMFearShot Create (SystemRegistry reg, int id) {
    if (singleton == null) {
      singleton = new SPMFearShot(reg, id);
    }
    return singleton;
  }


  public override int GetMP(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 3:  mp = 32;        break;
      case 2:  mp = 28;        break;
      case 1:  mp = 24;        break;
      default: mp = 20;        break;
    }
    return mp;
  }


  public override String GetCursorText(Char chr) {
    // The chance uses this skill's own level (ID_FEAR_SHOT), so the shown value
    // matches what ExecuteSPM rolls.
    return mReg.ce.GetFearChance(chr, SPMFactory.Create(mReg, SPMType.ID_FEAR_SHOT).GetSkillLevel(chr)) + "%";
  }


  protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
    try {
      Char targetChr = mReg.charList.Get(target);

      // The attack is issued first, and the fear roll follows whatever the hit did.
      mReg.ce.Attack(chrActor, targetChr, chrActor.GetAtk(), chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);

      int successNumber = Randomizer.getInt(1, 100);
      // On success a weaken effect and the STATUS_BEWITCHED status are both queued at low
      // priority.
      if (successNumber <= mReg.ce.GetFearChance(chrActor, SPMFactory.Create(mReg, SPMType.ID_FEAR_SHOT).GetSkillLevel(chrActor))) {
        mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.SPM_WEAKEN, flagPlaySound, targetChr.GetX(), targetChr.GetY(), null, null, null, false);
        mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ADD_STATUS_EFFECT, flagPlaySound, targetChr.GetX(), targetChr.GetY(), CharCondition.STATUS_BEWITCHED, null, true, false);
      }
    } catch {}
  }
}


/// <summary>
/// Self-centred blast whose damage is a roll based on the caster's HPMax.
/// </summary>
public class SPMSayGoodbye : SPM {
  private SPMSayGoodbye (SystemRegistry reg, int id) : base (reg) {
    this.id = id;

    targetType = TARGET_TYPE_FOE;
    aiUsage = true;
    rangeType = 0;
    aoeType = 2;

    mp = 2;

    name = "Explode";
    description  = "The unit explodes and damages nearby units (HP Max)";
    description2 = "+1: More damage    +2: Larger AoE    +3: More damage";
  }


  private static SPMSayGoodbye singleton = null;

  public static SPMSayGoodbye Create (SystemRegistry reg, int id) {
    if (singleton == null) {
      singleton = new SPMSayGoodbye(reg, id);
    }
    return singleton;
  }


  public override int GetMP(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 3:  mp = 20;        break;
      case 2:  mp = 16;        break;
      case 1:  mp = 12;        break;
      default: mp = 8;         break;
    }
    return mp;
  }


  /// <summary>
  /// Levels 2 and 3 use area code 3 and all other levels use 2. The choice is written into aoeType
  /// as well as returned.
  /// </summary>
  public override int GetAoEType(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 2:
      case 3:
        aoeType = 3;
        break;
      default:
        aoeType = 2;
        break;
    }
    return aoeType;
  }


  /// <summary>
  /// This body has no try/catch, so exceptions leave this method.
  /// </summary>
  protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
    Char targetChr = mReg.charList.Get(target);
      
    // Minimum share of HPMax is 5 percent at level 0, 15 at levels 1 and 2, and 40 at level 3.
    int percentage = 5;
    if (GetSkillLevel(chrActor) >= 3) {
      percentage = 40;
    } else if (GetSkillLevel(chrActor) >= 1) {
      percentage = 15;
    }

    // Raw damage is a roll between HPMax * percent / 100 and HPMax. With HPMax 200 it is 10 to 200
    // at level 0 and 80 to 200 at level 3, then it is made effective as magic damage.
    Damage dmg = mReg.ce.CalculateEffectiveDamage(chrActor, targetChr, Randomizer.getInt(chrActor.GetHPMax() * percentage / 100, chrActor.GetHPMax()), Item.ATK_TYPE_MAG, false);
    // When the caster is its own target, the amount becomes its current HP, so the blast takes
    // exactly what it has left whatever the roll.
    if (ReferenceEquals(targetChr, chrActor)) {
      dmg.amount = chrActor.GetHP();
    }
    mReg.ce.AttackWithPrecalculatedDmg(chrActor, targetChr, dmg.amount, dmg.flagCritical, EffectFactory.ATK_EXPLODE, false, true);
  }
}


/// <summary>
/// Holy missile mixing Atk and Pow, with extra damage against undead targets.
/// </summary>
public class SPMHolyFire : SPM {
  private SPMHolyFire (SystemRegistry reg, int id) : base (reg) {
    this.id = id;

    targetType = TARGET_TYPE_FOE;
    aiUsage = true;
    rangeType = 3;
    aoeType = 1;

    name = "Holy Fire";
    description  = "80% Atk + 15% Pow damage especially effective vs undead (+20%)";
    description2 = "+1: 90% Atk    +2: 100% Atk   +3: 110% Atk, Pierce damage vs undead";
  }


  private static SPMHolyFire singleton = null;

  public static SPMHolyFire Create (SystemRegistry reg, int id) {
    if (singleton == null) {
      singleton = new SPMHolyFire(reg, id);
    }
    return singleton;
  }


  public override int GetMP(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 3:  mp = 58;        break;
      case 2:  mp = 36;        break;
      case 1:  mp = 26;        break;
      default: mp = 20;        break;
    }
    return mp;
  }


  protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
    try {
      Char targetChr = mReg.charList.Get(target);

      // Atk share is 80, 90, 100 or 110 percent, and a negative level keeps 0.
      int atkPercentage = 0;
      if (GetSkillLevel(chrActor) >= 3) {
        atkPercentage = 110;
      } else if (GetSkillLevel(chrActor) >= 2) {
        atkPercentage = 100;
      } else if (GetSkillLevel(chrActor) >= 1) {
        atkPercentage = 90;
      } else if (GetSkillLevel(chrActor) == 0) {
        atkPercentage = 80;
      }

      // Adds 20 percent of Pow. Atk 50 and Pow 50 at level 0 give 40 + 10 = 50.
      int dmg = chrActor.GetAtk() * atkPercentage / 100 + chrActor.GetPow() * 20 / 100;
      int dmgType = chrActor.GetAtkType();
      // Undead targets take 20% more damage, and at level 3 the damage type switches to 4.
      // Example: 100 base becomes 120.
      if (targetChr.GetRace() == Race.UNDEAD) {
        if (GetSkillLevel(chrActor) >= 3) {
          dmgType = Item.ATK_TYPE_PIERCE;
        }
        dmg = dmg * 120 / 100;
      }
      // The holy-fire missile effect is queued before the Attack call that applies dmg with
      // dmgType.
      mReg.cmdQueue.AddEffect(chrActor, EffectFactory.ATK_FIRE_MISSILE, flagPlaySound, target.GetX(), target.GetY(), chrActor.GetXY(), "ef_holy_fire.png", GameConfiguration.SOUND_FIRE_MISSILE, false);
      mReg.ce.Attack(chrActor, targetChr, dmg, dmgType, EffectFactory.ATK_FIRE_HOLY, true, true, true);
    } catch {}
  }
}


/// <summary>
/// Ranged shot that may hide the caster afterwards, based on the Stealth skill.
/// </summary>
public class SPMStealthShot : SPM {
  private SPMStealthShot (SystemRegistry reg, int id) : base (reg) {
    this.id = id;

    targetType = TARGET_TYPE_FOE;
    aiUsage = true;
    rangeType = 5;
    aoeType = 1;

    mp = 15;

    name = "Stalk Prey";
    description  = "70% Atk damage with decreased chance to vanish based on Prowl skill";
    description2 = "+1: 75% damage    +2: 85% damage    +3: 100% damage";
  }


  private static SPMStealthShot singleton = null;

  public static SPMStealthShot Create (SystemRegistry reg, int id) {
    if (singleton == null) {
      singleton = new SPMStealthShot(reg, id);
    }
    return singleton;
  }


  public override int GetMP(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 3:  mp = 36;        break;
      case 2:  mp = 32;        break;
      case 1:  mp = 28;        break;
      default: mp = 24;        break;
    }
    return mp;
  }


  /// <summary>
  /// Shows the chance that ExecuteSPM rolls: 90 minus the hide failure chance at the caster's own
  /// cell, floored at 0. It uses the ID_STEALTH level, not this skill's level.
  /// </summary>
  public override String GetCursorText(Char chr) {
    return Mathf.Max(0, 90 - mReg.ce.GetHideFailureChance(chr, chr.GetXY(), SPMFactory.Create(mReg, SPMType.ID_STEALTH).GetSkillLevel(chr))) + "%";
  }


  protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
    Char targetChr = mReg.charList.Get(target);

    int atkPercentage;
    switch (GetSkillLevel(chrActor)) {
      case 3:  atkPercentage = 100;        break;
      case 2:  atkPercentage = 85;         break;
      case 1:  atkPercentage = 75;         break;
      default: atkPercentage = 70;         break;
    }

    int successNumber = Randomizer.getInt(1, 100);
    // A failure chance of 30 gives a 60 percent success chance, and a failure chance of 90 or more
    // gives 0, so no roll succeeds.
    int sucessPercentage = Mathf.Max(0, 90 - mReg.ce.GetHideFailureChance(chrActor, chrActor.GetXY(), SPMFactory.Create(mReg, SPMType.ID_STEALTH).GetSkillLevel(chrActor)));
    bool successful = successNumber <= sucessPercentage;

    // Attack runs outside the try, so its exceptions propagate. It passes !successful where the
    // other shots here pass true.
    mReg.ce.Attack(chrActor, targetChr, chrActor.GetAtk() * atkPercentage / 100, chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), !successful, true, true);

    try {
      if (successful) {
        mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.SPM_STEALTH, flagPlaySound, chrActor.GetX(), chrActor.GetY(), null, null, null, false);
        // On success the caster is hidden at low priority, after the stealth effect.
        mReg.cmdQueue.SetHiddenLow(chrActor, true);
      } else {
        // On failure the popup shows "Failed"; BAS_FAILURE does not read the chance text.
        mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_FAILURE, flagPlaySound, chrActor.GetX(), chrActor.GetY(), " (" + sucessPercentage + "% success)", null, null, false);
      }
    } catch {}
  }
}


/// <summary>
/// Fires two or three magic missiles at one foe, each dealing the same damage.
/// </summary>
public class SPMMagicMissile : SPM {
  private SPMMagicMissile (SystemRegistry reg, int id) : base (reg) {
    this.id = id;

    targetType = TARGET_TYPE_FOE;
    aiUsage = true;
    rangeType = 3;
    aoeType = 1;

    name = "Missiles";
    description  = "Magic Missiles with 25% Pow + 20% Atk damage";
    description2 = "+1: 30% Pow    +2: 3 missiles    +3: +1 range, 35% Atk";
  }


  private static SPMMagicMissile singleton = null;

  public static SPMMagicMissile Create (SystemRegistry reg, int id) {
    if (singleton == null) {
      singleton = new SPMMagicMissile(reg, id);
    }
    return singleton;
  }


  public override int GetMP(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 3:  mp = 32;        break;
      case 2:  mp = 28;        break;
      case 1:  mp = 20;        break;
      default: mp = 16;        break;
    }
    return mp;
  }


  /// <summary>
  /// Range code is 4 from level 3, otherwise 3.
  /// </summary>
  public override int GetRangeType(Char actor) {
    if (GetSkillLevel(actor) >= 3) {
      return 4;
    }
    return 3;
  }


  protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
    try {
      Char targetChr = mReg.charList.Get(target);

      // Levels 0 and 1 fire two missiles and levels 2 and 3 fire three. Any other level leaves 0,
      // and the loop below then queues nothing.
      int missileCount = 0;
      switch (GetSkillLevel(chrActor)) {
        case 0:
        case 1:
          missileCount = 2;
          break;
        case 2:
        case 3:
          missileCount = 3;
          break;
      }
    
      int powPercentage = 25;
      if (GetSkillLevel(chrActor) >= 1) {
        powPercentage = 30;
      }

      int atkPercentage = 20;
      if (GetSkillLevel(chrActor) >= 3) {
        atkPercentage = 35;
      }

      // Per-missile damage with Pow 60 and Atk 40 at level 2 is 60 * 30 / 100 + 40 * 20 / 100 = 18
      // + 8 = 26.
      int atk = chrActor.GetPow() * powPercentage / 100 + chrActor.GetAtk() * atkPercentage / 100;

      // Attack and attacked counters drop by missileCount - 1, which is 2 with three missiles.
      // This applies to the caster and the target, and to the scenario totals for allies.
      chrActor.statNoOfAttacks -= missileCount - 1;
      targetChr.statNoOfTimesAttacked -= missileCount - 1;
      if (chrActor.IsAlly()) {
        mReg.sm.GetCurrentScenarioStats().statNoOfAttacks -= missileCount - 1;
      }
      if (targetChr.IsAlly()) {
        mReg.sm.GetCurrentScenarioStats().statNoOfTimesAttacked -= missileCount - 1;
      }

      for (int i = 0; i < missileCount; i++) {
        mReg.cmdQueue.AddEffect(chrActor, EffectFactory.ATK_MAGIC_MISSILE, flagPlaySound, target.GetX(), target.GetY(), chrActor.GetXY(), "ef_magic_missile.png", GameConfiguration.SOUND_MAGIC_MISSILE, false);
        // Each missile queues its effect and then a queued attack, and only the last missile
        // passes true as the sixth argument.
        mReg.cmdQueue.AttackQueued(chrActor, targetChr, atk, chrActor.GetAtkType(), -1, i == missileCount - 1 ? true : false, true, true);
      }
    } catch {}
  }
}


/// <summary>
/// Melee strike at full Atk with a fear roll that can end the target's turn.
/// </summary>
public class SPMFearStrike : SPM {
  private SPMFearStrike (SystemRegistry reg, int id) : base (reg) {
    this.id = id;

    targetType = TARGET_TYPE_FOE;
    aiUsage = true;
    rangeType = 1;
    aoeType = 1;

    name = "Fear Strike";
    description  = "A strike (Atk) with a small chance to end the opponent's turn (Pow)";
    description2 = "+1, +2, +3: Increased chance";
  }


  private static SPMFearStrike singleton = null;

  public static SPMFearStrike Create (SystemRegistry reg, int id) {
    if (singleton == null) {
      singleton = new SPMFearStrike(reg, id);
    }
    return singleton;
  }


  public override int GetMP(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 3:  mp = 32;        break;
      case 2:  mp = 28;        break;
      case 1:  mp = 24;        break;
      default: mp = 20;        break;
    }
    return mp;
  }


  public override String GetCursorText(Char chr) {
    return mReg.ce.GetFearChance(chr, SPMFactory.Create(mReg, SPMType.ID_FEAR_STRIKE).GetSkillLevel(chr)) + "%";
  }


  protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
    try {
      Char targetChr = mReg.charList.Get(target);

      // The attack is issued before the fear roll, with the caster's weapon type and weapon
      // effect.
      mReg.ce.Attack(chrActor, targetChr, chrActor.GetAtk(), chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);

      int successNumber = Randomizer.getInt(1, 100);
      // Like Fear Shot, the chance comes from this skill's own level (ID_FEAR_STRIKE), while here
      // the turn is ended directly.
      if (successNumber <= mReg.ce.GetFearChance(chrActor, SPMFactory.Create(mReg, SPMType.ID_FEAR_STRIKE).GetSkillLevel(chrActor))) {
        mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_WEAKEN, flagPlaySound, targetChr.GetX(), targetChr.GetY(), null, null, null, false);
        mReg.cmdQueue.SetFinishedTurnChar(targetChr, true);
      }
    } catch {}
  }
}


/// <summary>
/// Sends a non-hostile unit off the field, either by removing its HP or by taking it out of its
/// pool.
/// </summary>
public class SPMSendHome : SPM {
  private SPMSendHome (SystemRegistry reg, int id) : base (reg) {
    this.id = id;

    targetType = TARGET_TYPE_FRIEND;
    aiUsage = false;
    rangeType = 1;
    aoeType = 1;

    name = "Send Home";
    description  = "Sends an ally unit that hasn't moved yet home to the outpost";
    description2 = "+1, +2: Increased range    +3: Lift not-moved restriction";
  }


  private static SPMSendHome singleton = null;

  public static SPMSendHome Create (SystemRegistry reg, int id) {
    if (singleton == null) {
      singleton = new SPMSendHome(reg, id);
    }
    return singleton;
  }


  public override int GetMP(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 3:  mp = 58;        break;
      case 2:  mp = 30;        break;
      case 1:  mp = 22;        break;
      default: mp = 16;        break;
    }
    return mp;
  }


  /// <summary>
  /// Range code is 9 at level 0, 10 at level 1 and 11 from level 2.
  /// </summary>
  public override int GetRangeType(Char actor) {
    if (GetSkillLevel(actor) >= 2) {
      return 11;
    }
    if (GetSkillLevel(actor) >= 1) {
      return 10;
    }
    return 9;
  }


  protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
    try {
      Char chr = mReg.charList.Get(target);
      // A target whose faction is at war with the caster ends the cast before any aggro or effect.
      if (Faction.IsWarBetween(chrActor.GetFaction(), chr.GetFaction())) return;
      // Aggro grows by 70 percent of the target's HPMax, so HPMax 100 adds 70.
      chrActor.IncAgg(chr.GetHPMax() * 7 / 10);

      // The attack animation plays only when the caster's weapon is from the staff catalog.
      if (chrActor.GetWpnCatalogId() == Item.CATALOG_ID_STAFFS) {
        mReg.cmdQueue.StartFrameSequenceAttack(chrActor, target);
      }
      mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_TELEPORT, flagPlaySound, chr.GetX(), chr.GetY(), null, null, null, true);
      // The teleport effect is queued first, then the target's turn is marked finished.
      mReg.cmdQueue.SetFinishedTurnChar(chr, true);

      // Units outside the pools leave through a queued loss of all their current HP. Pool units
      // are instead deactivated in the ally or enemy pool, as IsAlly decides.
      if (!chr.IsPoolCharacter()) {
        mReg.cmdQueue.DoHPChangeLowestPrio(chrActor, chr, -chr.GetHP(), false);
      } else {
        if (chr.IsPoolCharacter() && chr != null) {
          if (chr.IsAlly()) {
            mReg.allyPool.Deactivate(chr);
          } else {
            mReg.enemyPool.Deactivate(chr);
          }
        }
      }
    } catch {}
  }
}


/// <summary>
/// Thrown knife dealing part of Atk to one foe, using the knife-throw effect.
/// </summary>
public class SPMThrowKnife : SPM {
  private SPMThrowKnife (SystemRegistry reg, int id) : base (reg) {
    this.id = id;

    targetType = TARGET_TYPE_FOE;
    aiUsage = true;
    rangeType = 2;
    aoeType = 1;

    mp = 8;

    name = "Throw Knife";
    description  = "80% Atk damage to one enemy. Too fast to be countered.";
    description2 = "+1: 90% Atk    +2: increased range    +3: 110% Atk";
  }


  private static SPMThrowKnife singleton = null;

  public static SPMThrowKnife Create (SystemRegistry reg, int id) {
    if (singleton == null) {
      singleton = new SPMThrowKnife(reg, id);
    }
    return singleton;
  }


  /// <summary>
  /// Range code is 3 from level 2, otherwise 2.
  /// </summary>
  public override int GetRangeType(Char actor) {
    if (GetSkillLevel(actor) >= 2) {
      return 3;
    }
    return 2;
  }


  /// <summary>
  /// Cost by level is 6, 8, 12 or 14, replacing the starting value 8 set in the constructor.
  /// </summary>
  public override int GetMP(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 3:  mp = 14;        break;
      case 2:  mp = 12;        break;
      case 1:  mp = 8;         break;
      default: mp = 6;         break;
    }
    return mp;
  }


  protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
    try {
      Char targetChr = mReg.charList.Get(target);

      int atkPercentage;
      // Levels 1 and 2 share 90 percent, and Atk 50 at level 3 gives 55.
      switch (GetSkillLevel(chrActor)) {
        case 3:  atkPercentage = 110;        break;
        case 2:  atkPercentage = 90;         break;
        case 1:  atkPercentage = 90;         break;
        default: atkPercentage = 80;         break;
      }

      mReg.ce.Attack(chrActor, targetChr, chrActor.GetAtk() * atkPercentage / 100, chrActor.GetAtkType(), EffectFactory.ATK_KNIFE_THROW, false, true, true);
    } catch {}
  }
}


/// <summary>
/// Buff that raises a friendly unit's Mov and, from level 1, its Atk as well.
/// </summary>
public class SPMPrepare : SPM {
  private SPMPrepare (SystemRegistry reg, int id) : base (reg) {
    this.id = id;

    targetType = TARGET_TYPE_FRIEND;
    aiUsage = true;
    rangeType = 0;
    aoeType = 1;

    name = "Prepare";
    description  = "Mov +1 for the next turn (Pow)";
    description2 = "+1: Atk buff    +2: Mov +1    +3: Mov +1";
  }


  private static SPMPrepare singleton = null;

  public static SPMPrepare Create (SystemRegistry reg, int id) {
    if (singleton == null) {
      singleton = new SPMPrepare(reg, id);
    }
    return singleton;
  }


  /// <summary>
  /// A null character gets the base name, and a unit of class id 78 sees "Raise Anger". Only the
  /// label differs.
  /// </summary>
  public override String GetName(Char chr) {
    if (chr == null) {
      return name;
    } else {
      if (chr.GetClassId() == 78) {
        return "Raise Anger";
      } else {
        return name;
      }
    }
  }


  public override int GetMP(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 3:  mp = 20;        break;
      case 2:  mp = 15;        break;
      case 1:  mp = 12;        break;
      default: mp = 10;        break;
    }
    return mp;
  }


  protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
    try {
      Char targetChr = mReg.charList.Get(target);

      mReg.cmdQueue.AddEffect(chrActor, EffectFactory.SPM_PRAY, flagPlaySound, targetChr.GetX(), targetChr.GetY(), null, null, null, false);

      // Mov bonus is 1 at levels 0 and 1, 2 at level 2, and 3 at level 3.
      int movBonus = 1;
      if (GetSkillLevel(chrActor) >= 3) {
        movBonus = 3;
      } else if (GetSkillLevel(chrActor) >= 2) {
        movBonus = 2;
      }
      // The buff is recorded with the caster's faction and a duration argument of 2, then shown as
      // a lowest-priority popup.
      mReg.buffList.AddBuff(new Buff(targetChr, chrActor.GetFaction(), Attributes.MOV_RG, movBonus, 2));
      mReg.cmdQueue.AddEffectLowestPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, targetChr.GetX(), targetChr.GetY(), "Mov", movBonus, true, false);

      // From level 1 an Atk buff of Pow / 5 is added with the same duration, so Pow 42 gives 8.
      if (GetSkillLevel(chrActor) >= 1) {
        int atkBonus = chrActor.GetPow() / 5;
        mReg.buffList.AddBuff(new Buff((targetChr), chrActor.GetFaction(), Attributes.ATK, atkBonus, 2));
        mReg.cmdQueue.AddEffectLowestPrio(chrActor, EffectFactory.BAS_ATTRIBUTE_CHANGE, flagPlaySound, targetChr.GetX(), targetChr.GetY(), "Atk", atkBonus, true, false);
      }
    } catch {}
  }
}


/// <summary>
/// Ranged shot at full Atk with a roll to poison the target.
/// </summary>
public class SPMPoisonShot : SPM {
  private SPMPoisonShot (SystemRegistry reg, int id) : base (reg) {
    this.id = id;

    targetType = TARGET_TYPE_FOE;
    aiUsage = true;
    rangeType = 5;
    aoeType = 1;

    name = "Poison Shot";
    description  = "A shot (Atk) with a chance to poison a unit (opponent D-Phy)";
    description2 = "+1, +2, +3: Additional chance for poisoning";
  }


  private static SPMPoisonShot singleton = null;

  public static SPMPoisonShot Create (SystemRegistry reg, int id) {
    if (singleton == null) {
      singleton = new SPMPoisonShot(reg, id);
    }
    return singleton;
  }


  public override int GetMP(Char chr) {
    switch (GetSkillLevel(chr)) {
      case 3:  mp = 15;        break;
      case 2:  mp = 12;        break;
      case 1:  mp = 10;        break;
      default: mp = 8;         break;
    }
    return mp;
  }


  /// <summary>
  /// Shows the poison chance from the ID_POISON_SHOT level, the same value ExecuteSPM compares
  /// against.
  /// </summary>
  public override String GetCursorText(Char chr) {
    return mReg.ce.GetPoisonChance(chr, SPMFactory.Create(mReg, SPMType.ID_POISON_SHOT).GetSkillLevel(chr)) + "%";
  }


  protected override void ExecuteSPM(Char chrActor, Coord target, bool flagPlaySound) {
    try {
      Char targetChr = mReg.charList.Get(target);

      // The attack happens first, and the poison roll is drawn afterwards whether or not the
      // target is immune.
      mReg.ce.Attack(chrActor, targetChr, chrActor.GetAtk(), chrActor.GetAtkType(), EffectFactory.GetWpnRelatedEffectId(chrActor), true, true, true);

      int successNumber = Randomizer.getInt(1, 100);
      // POISON_IMMUNITY blocks the poison roll and shows its own effect instead.
      if (targetChr.HasClassAbility(ClassAbility.POISON_IMMUNITY)) {
        mReg.cmdQueue.AddEffect(chrActor, EffectFactory.BAS_IMMUNE, flagPlaySound, targetChr.GetX(), targetChr.GetY(), null, null, null, false);
      } else if (successNumber <= mReg.ce.GetPoisonChance(chrActor, SPMFactory.Create(mReg, SPMType.ID_POISON_SHOT).GetSkillLevel(chrActor))) {
        // On success a poison effect and the STATUS_POISONED status are both queued at low
        // priority.
        mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.SPM_POISON, flagPlaySound, targetChr.GetX(), targetChr.GetY(), null, null, null, false);
        mReg.cmdQueue.AddEffectLowPrio(chrActor, EffectFactory.BAS_ADD_STATUS_EFFECT, flagPlaySound, targetChr.GetX(), targetChr.GetY(), CharCondition.STATUS_POISONED, null, true, false);
      }
    } catch {}
  }
}
#endregion
