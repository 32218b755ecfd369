/*
 * Keeps three faction ids with display names and colour codes, and decides whether two factions
 * are at war: ally and enemy always fight, while neutral's war with each side follows two static
 * flags set at run time.
 */
using UnityEngine;

public class Faction
{
    public const int ALLY = 0;
    public const int ENEMY = 1;
    public const int NEUTRAL = 2;

    private static bool flagWarNeutralAlly;
    private static bool flagWarNeutralEnemy = false;  // Default = false

    public static void DeclareWarNeutralEnemy(bool flag)
    {
        flagWarNeutralEnemy = flag;
    }

    public static bool IsWarNeutralEnemy()
    {
        return flagWarNeutralEnemy;
    }

    public static void DeclareWarNeutralAlly(bool flag)
    {
        flagWarNeutralAlly = flag;
    }

    public static bool IsWarNeutralAlly()
    {
        return flagWarNeutralAlly;
    }

    public static string GetName(int factionId)
    {
        switch (factionId)
        {
            case ALLY:
                return "Ally units (blue flag)";
            case ENEMY:
                return "Enemy units (red flag)";
            default:
                return "Neutral units (yellow flag)";
        }
    }

    public static int GetColor(int factionId)
    {
        switch (factionId)
        {
            case ALLY:
                return 1;
            case ENEMY:
                return 2;
            default:
                return 3;
        }
    }

    public static bool IsWarBetween(int faction1, int faction2)
    {
        // Rebuilt on each call so it reads the current flags; it is symmetric, and its diagonal is
        // false, so a faction is never at war with itself.
        bool[][] matrix = new bool[][] {
            new bool[] { false, true, IsWarNeutralAlly() },
            new bool[] { true, false, IsWarNeutralEnemy() },
            new bool[] { IsWarNeutralAlly(), IsWarNeutralEnemy(), false }
        };
        // Ids outside 0 to 2 throw IndexOutOfRangeException here, whereas GetName and GetColor
        // treat them as neutral.
        return matrix[faction1][faction2];
    }
}
