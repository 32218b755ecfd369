using System;
using UnityEngine;

/// <summary>
/// Returns gameplay tips one at a time, moving in order through the list and wrapping from the last
/// tip back to the first.
/// </summary>
public static class TipOfTheDay
{
    /// <summary>
    /// The comments give the index of the next entry, four tips per group; there are 45 tips,
    /// indexes 0 to 44.
    /// </summary>
    private static String[] tips =
    {
        //0
        "Tap on the orange settings wheel to the right in order to adjust the game difficulty to your personal liking.",
        "Story scenarios have a red map marker (id < 100). Green map markers are for subplots (id >= 100). Repeatable scenarios are purple (id >= 200).",
        "You can rename any of your characters by tapping on the name on the Stats and Gear screen.",
        "Check the damage type of a unit (Phy, Bow, Mag) and find an opponent with a low defense value for this particular damage type.",
        //4
        "Knights are strong against Archers. Archers are strong against Mages. Mages are strong against Knights.",
        "Yellow flags with a BLUE symbol represent peaceful units, while yellow flags with a RED symbol represent aggressive units.",
        "You can change a unit's default skill by pressing the skill buttons available on the battlefield until a confirmation dialog pops up.",
        "You can force a unit to move instead of using a selected AoE skill. Just press on an empty spot until the unit starts moving (long tap).",
        //8
        "Every odd level a unit receives 2 skill points, every even level 1 point.",
        "During early levels you are usually better off if you spread your skill points instead of maxing one or two skills or attributes.",
        "Even during battle equipment and skill points can be changed. But only for those units that still reside in an outpost.",
        "Tap on a character portrait to see the unit's battle statistics.",
        //12
        "The class of a unit is the only factor that influences attribute gain during level up (not luck, not invested skill points).",
        "Use 'Place Swap' to move past the enemy line, bring enemies closer to your close-combat units, or rescue endangered own units.",
        "Unlike in our previous title Kingturn, 'Bulwark' can be used on top of outposts and pillars.",
        "Consider skilling Crit% for units with multiple attacks (e.g. Flurry, Magic Missile).",
        //16
        "Diversify your units via skill points and items: Damage dealers, high defense units, fast units.",
        "Conquer as many pillars as possible to turn the tides of the battle.",
        "Conquer all enemy outposts to keep your opponent from calling for reinforcements.",
        "If you can't break through enemy lines, consider using stealthy units or skills like 'Place Swap'.",
        //20
        "Hiding: Close by opponent outposts diminish a unit's chance to hide as well (3 times the amount of a normal unit).",
        "The success chance of hiding on top of an outpost or pillar is always 0%.",
        "Protection against Pierce damage is based on the lowest defense value of the defender (D-Phy, D-Bow, D-Mag).",
        "Protective skills like 'Shield Allies' become more important in later scenarios.",
        //24
        "The priest skill 'Shelter' only heals a target if maxed out. Use a non-maxed 'Shelter' to keep warriors in Berserker rage.",
        "Critical damage: 1.4 times standard damage. Massive critical damage (class ability): 1.8 times standard damage.",
        "Try out various difficulty settings to find the most enjoyable experience for you.",
        "Use the 'Retreat' skill of Wolf Riders after they have succesfully captured remote outposts or pillars.",
        //28
        "Neutral units (yellow flag) cannot conquer outposts or pillars.",
        "Neutral units marked with a padlock symbol will offer their mercenary services if they survive the battle.",
        "Unit rewards:  Ally: Joins you immediately.  Merc: Must be hired.  Padlock: A merc that can be hired if he survives the current battle.",
        "Usually it is impossible to save all neutral units with a padlock symbol. Focus on those units you can make good use of later on.",
        //32
        "Don't try too hard saving neutral units without a padlock symbol. Whether they join your team entirley depends on the story.",
        "Using 'Mug' and 'Purse Shot' frequently adds up for a nice extra income.",
        "'Mug' and 'Purse Shot' won't grant you any silver if used on animals.",
        "Use 'Bewitch' to tie down opponents standing on their own outposts.",
        //36
        "'Bewitch' is less effective against undead (-10%) and beasts (-20%).",
        "Gorgons are beasts, not undead.",
        "Units with high D-Phy are more resistent to poison effects.",
        "A fully skilled 'Heal' can remove the status effects 'Bewitched', 'Poisoned', and 'Silenced'.",
        //40
        "If the 'Heal' skill is maxed, the ability to remove status effects is carried over to 'Group Heal'",
        "A fully skilled 'First Aid' can remove all attribute related debuffs like Mov, Atk, Pow, and so on.",
        "If the 'First Aid' skill is maxed, the ability to remove attribute debuffs is carried over to the skill 'Remedy'.",
        "Class and item abilities (e.g. Berserker, Evade, Man Hunter) don't stack. So there is no benefit wearing more than 1 of these items.'",
        //44
        "Scenario rating 'Mastermind': Don't lose blue outposts. Don't lose blue pillars. Collect all chests. Lose 50% less units than the enemy."
    };

    /// <summary>
    /// -1 means no tip has been shown yet in this process.
    /// </summary>
    private static int currentIndex = -1;
    /// <summary>
    /// Set by the full-version service on a first game start so the player begins with tip 0.
    /// </summary>
    public static bool firstCall = false;

    public static String GetNext()
    {
        // Only the very first call can take this path; it shows tip 0 and clears the flag so later
        // calls advance normally.
        if (firstCall && currentIndex == -1)
        {
            currentIndex = 0;
            firstCall = false;
        }
        else
        {
            if (currentIndex == -1)
            {
                // When there is no first-start request, the sequence starts at a random position.
                // The index is advanced right after this, so the tip shown is the one after the
                // random pick.
                currentIndex = Randomizer.getInt(0, tips.Length - 1);
            }
            // Wraps around: after tip 44 comes tip 0, so the index stays inside the array.
            if (currentIndex == tips.Length - 1) currentIndex = 0;
            else currentIndex++;
        }
        return tips[currentIndex];
    }
}
