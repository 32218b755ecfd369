/*
 * Defines the class ability codes, stored as bytes from 0 for none up to 27, with the numbers that
 * tune them. It also turns a code into a display name and a one-line description. The descriptions
 * build their text from the tuning constants and from Char's HP thresholds, so most numbers shown
 * follow those values. Both methods are static and need no instance.
 */
using System;

public class ClassAbility
{
	/// <summary>
	/// 0 means no ability. GetName shows it as "None" and GetDescription returns an empty
	/// description for it.
	/// </summary>
	public const byte NONE =                      0;
	
	public const byte UNDEAD_HUNTER        =			1;
	public const byte MAN_HUNTER           =			2;
	public const byte BEAST_HUNTER         =			3;
	
	public const byte EVADE                =			4;
	public const byte BERSERKER						 =			5;
	public const byte LOYALTY							 = 					6;
	
	public const byte HP_REGENERATION      =			7;	
	public const byte GOLD_DIGGER          =			8;
	
	public const byte RABBIT_RUN           =      9;
	public const byte STEALTH_HUNTER       =			10;
	public const byte ARCHER_BANE          =			11;
	public const byte IMMUNITY_CRITICAL    =			12;
	public const byte QUICK_LEARNER        =			13;
	
	public const byte UNSTOPPABLE          =			14;
	public const byte SWIFT                =			15;
	public const byte STEALTH_MASTER       =			16;
	public const byte PIERCE_DAMAGE_RESISTANCE  =	17;	
	public const byte LIFE_SAVER           =			18;
	
	public const byte POISON_IMMUNITY      =			19;
	public const byte SILENCE_IMMUNITY     =			20;
	public const byte POISONER             =			21;
	public const byte SILENCER	           =			22;
	public const byte RANGED_COUNTER	     =			23;

	public const byte WOUNDED_PRIDE	       =		 24;
	public const byte MASSIVE_CRITICALS	   =		 	25;
	public const byte TEAM_SPIRIT		   			=			26;
	public const byte FAST_RECOVERY	       =		 27;

	/// <summary>
	/// Tuning values that the descriptions show as percentages. EVADE_PROBABILITY of 80 reads as
	/// "80% chance to get no damage from a counter attack".
	/// </summary>
	public const int EVADE_PROBABILITY = 80;
	public const int UNDEAD_HUNTER_BONUS_DAMAGE = 20;
	public const int MAN_HUNTER_BONUS_DAMAGE = 25;
	public const int BEAST_HUNTER_BONUS_DAMAGE = 20;
	/// <summary>
	/// The three hunter descriptions write "-10%" as literal text, so changing this value does not
	/// change what they show.
	/// </summary>
	public const int HUNTER_MALUS_DAMAGE = 10;
	
	public const int BERSERKER_BONUS_DAMAGE = 60;
	public const int ARCHER_BANE_BONUS_DAMAGE = 20;
	public const int LIFE_SAVER_PROBABILITY = 30;
	
	public const int POISONER_PROBABILITY = 10;
	public const int POISON_DAMAGE = 33;
	
	public const int SILENCER_PROBABILITY = 10;
	
	/// <summary>
	/// Two wounded pride steps: +10 crit below Char.HP_WOUNDED_PER_CENT and +35 below
	/// Char.HP_LOW_ALERT_PER_CENT.
	/// </summary>
	public const int WOUNDED_PRIDE_CRIT_CHANCE_WOUNDED = 10;
	public const int WOUNDED_PRIDE_CRIT_CHANCE_LOW_HP = 35;
	
	public const int MASSIVE_CRITICAL_DAMAGE_PER_CENT = 180;
	
	public const int SWIFT_DAMAGE_PENALTY = 5;
	public const int STEALTH_MASTER_BONUS = 3;
	
	public const int TEAM_SPIRIT_BONUS = 8;
		
	/// <summary>
	/// The constructor has no work to do, since every member here is static or constant.
	/// </summary>
	public ClassAbility ()
	{
	}

	/// <summary>
	/// Maps a code to its display name. Any code without a case, including NONE and anything above
	/// 27, yields "None".
	/// </summary>
	public static String GetName(byte ability)
	{
		String abilityName = String.Empty;
		switch(ability)
		{
		case UNDEAD_HUNTER:
			abilityName += "Undead Hunter";
		break;
		case MAN_HUNTER:
			// MAN_HUNTER is shown as "Human Hunter", so the display name and the constant name
			// differ.
			abilityName += "Human Hunter";
		break;
		case BEAST_HUNTER:
			abilityName += "Beast Hunter";
		break;
		case EVADE:
			abilityName += "Evade Counter";
		break;
		case BERSERKER:
			abilityName += "Berserker";
		break;
		case LOYALTY:
			// LOYALTY is shown as "Charm Immunity", and its description speaks of the Bewitch
			// skill.
			abilityName += "Charm Immunity";
		break;
		case HP_REGENERATION:
			abilityName += "HP Regeneration";
		break;
		case GOLD_DIGGER:
			abilityName += "Gold Digger";
		break;
		case RABBIT_RUN:
			abilityName += "Rabbit Run";
		break;
		case STEALTH_HUNTER:
			// STEALTH_HUNTER is shown as "Stealth Tracker".
			abilityName += "Stealth Tracker";
		break;
		case ARCHER_BANE:
			abilityName += "Bane of Archers";
		break;
		case IMMUNITY_CRITICAL:
			abilityName += "Crit Hit Immunity";
		break;
		case QUICK_LEARNER:
			abilityName += "Quick Learner";
		break;
		case UNSTOPPABLE:
			abilityName += "Unstoppable";
		break;
		case SWIFT:
			abilityName += "Swift";
		break;
		case STEALTH_MASTER:
			abilityName += "Stealth Master";
		break;
		case PIERCE_DAMAGE_RESISTANCE:
			abilityName += "Pierce Resistance";
		break;
		case LIFE_SAVER:
			abilityName += "Life Saver";
		break;
		case POISON_IMMUNITY:
			abilityName += "Poison Immunity";
		break;
		case SILENCE_IMMUNITY:
			abilityName += "Silence Immunity";
		break;
		case POISONER:
			abilityName += "Poisonous";
		break;
		case SILENCER:
			abilityName += "Silencer";
		break;
		case RANGED_COUNTER	:
			abilityName += "Ranged Counter";
		break;
		case WOUNDED_PRIDE:
			abilityName += "Wounded Pride";
		break;
		case MASSIVE_CRITICALS:
			abilityName += "Massive Criticals";
		break;
		case TEAM_SPIRIT:
			abilityName += "Team Spirit";
		break;
		case FAST_RECOVERY:
			abilityName += "Fast Recovery";
		break;
		default:
			abilityName += "None";
		break;
		}
		return abilityName;
	}
	
	/// <summary>
	/// Builds a one-line description. NONE and unknown codes fall to the default and keep the empty
	/// starting value.
	/// </summary>
	public static String GetDescription(byte ability)
	{
		String description = String.Empty;
		switch(ability)
		{
		case UNDEAD_HUNTER:
			// Example: "+20% damage vs undead. -10% damage vs human."
			description = "+" + UNDEAD_HUNTER_BONUS_DAMAGE + "% damage vs undead. -10% damage vs human.";
		break;
		case MAN_HUNTER:
			description = "+" + MAN_HUNTER_BONUS_DAMAGE +"% damage vs humans. -10% damage vs beasts";
		break;
		case BEAST_HUNTER:
			description = "+" + BEAST_HUNTER_BONUS_DAMAGE +"% damage vs beasts. -10% damage vs undead.";
		break;
		case EVADE:
			description = EVADE_PROBABILITY + "% chance to get no damage from a counter attack";
		break;
		case BERSERKER:
			// The threshold comes from Char.HP_LOW_ALERT_PER_CENT, so the text follows that Char
			// setting.
			description = BERSERKER_BONUS_DAMAGE + "% more damage if own hit points are below "
						+ Char.HP_LOW_ALERT_PER_CENT + "% (orange HP)";
		break;
		case LOYALTY:
			description = "Immune to Bewitch skill";
		break;
		case HP_REGENERATION:
			description = "Regenerates hit points after each turn";
		break;
		case GOLD_DIGGER:
			description = "Better rewards from defeating opponents (Lvl)";
		break;
		case RABBIT_RUN:
			// Two thresholds: +1 movement below Char.HP_WOUNDED_PER_CENT and +2 below
			// Char.HP_LOW_ALERT_PER_CENT.
			description = "+1 Mov if own HP lower " + Char.HP_WOUNDED_PER_CENT + "%.  +2 Mov if own HP lower "
						+ Char.HP_LOW_ALERT_PER_CENT + "%";
		break;
		case STEALTH_HUNTER:
			description = "Lowers an opponent's chance of successfully hiding close to the unit";
		break;
		case ARCHER_BANE:
			description = ARCHER_BANE_BONUS_DAMAGE + "% more damage against archers";
		break;
		case IMMUNITY_CRITICAL:
			description = "Negates additional damage done by critical hits";
		break;
		case QUICK_LEARNER:
			description = "Increased experience gain";
		break;
		case UNSTOPPABLE:
			description = "Immune to movement debuffs";
		break;
		case SWIFT:
			description = "+1 Mov but " + SWIFT_DAMAGE_PENALTY + "% less damage";
		break;
		case STEALTH_MASTER:
			// A space follows the plus sign and a space ends the text: with STEALTH_MASTER_BONUS 3
			// it reads "+ 3% success rate for Hide and Prowl ".
			description = "+ " + STEALTH_MASTER_BONUS + "% success rate for Hide and Prowl ";
		break;
		case PIERCE_DAMAGE_RESISTANCE:
			description = "Uses average of D-Phy, D-Bow and D-Mag as pierce protection";
		break;
		case LIFE_SAVER:
			description = LIFE_SAVER_PROBABILITY + "% chance to survive a lethal blow with 1 HP instead";
		break;
		case POISON_IMMUNITY:
			description = "Immune to poison";
		break;
		case SILENCE_IMMUNITY:
			description = "Immune to silence";
		break;
		case POISONER:
			description = POISONER_PROBABILITY + "% chance to inflict poison";
		break;
		case SILENCER:
			description = SILENCER_PROBABILITY + "% chance to silence an opponent";
		break;
		case RANGED_COUNTER	:
			description = "Can counter ranged attacks";
		break;
		case WOUNDED_PRIDE:
			// Four parts joined in turn: the wounded bonus and threshold, then the low-HP bonus
			// and threshold.
			description = "+" + WOUNDED_PRIDE_CRIT_CHANCE_WOUNDED + "% Crit if own HP lower "
				+ Char.HP_WOUNDED_PER_CENT + "%.  +"
				+ WOUNDED_PRIDE_CRIT_CHANCE_LOW_HP + "% Crit if own HP lower "
				+ Char.HP_LOW_ALERT_PER_CENT + "%";
		break;
		case MASSIVE_CRITICALS:
			description = "Increased damage for critical hits";
		break;
		case TEAM_SPIRIT:
			// With TEAM_SPIRIT_BONUS 8: "8% additional damage for each adjacent friendly unit".
			description = TEAM_SPIRIT_BONUS + "% additional damage for each adjacent friendly unit";
		break;
		case FAST_RECOVERY:
			description = "Recover faster from knocked out status (-2 turns)";
		break;
		default:
		break;
		}
		return description;
	}
	
}
