using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Player settings kept in static fields and stored in one binary file under the persistent data
/// path.
/// </summary>
public class GameOptions
{
    public static bool flagSound = true;
    public static int musicVol = 60;
    public static int difficulty;
    public static int flagSpawnProbabilityMin; //ist int wg Abwärtskompatibilität.
    public static bool flagFirstGameStart = true;
    public static int flagAutoSelect;
    public static bool flagAutoEndTurn = true;
    public static int flagFriendlyFire;
    public static int flagPortraits;
    public static float zoomSensitivity = 3f;
    public static int currentSortAlgorithm = 1;
    
    public static int cloud;
    public static int cloudAfterRestart;
    
    /// <summary>
    /// Difficulty levels run from -2 to 2, with 0 as the middle setting; GetDifficulty turns each
    /// one into a label.
    /// </summary>
    public const int DIFFICULTY_1 = -2;
    public const int DIFFICULTY_2 = -1;
    public const int DIFFICULTY_3 = 0;
    public const int DIFFICULTY_4 = 1;
    public const int DIFFICULTY_5 = 2;

    public const int CLOUD_DROPBOX = 0;
    public const int CLOUD_ICLOUD = 1;

    // flagFriendlyFire values (PanelOptions): 0 no friendly fire, 2 friendly fire and support on opponents
    public const int TSST_0_DISABLE_FF = 0;
    public const int TSST_2_ENABLE_FF_AND_SUPPORT = 2;

    private static string gameId = "TaM";
    private const string RMS_OPTIONS = "Options";

    /// <summary>
    /// The write order here is the file format: Load reads the fields back in exactly this order,
    /// so a new field can only go at the end.
    /// </summary>
    public static void Save(SystemRegistry reg)
    {
        try
        {
            using (FileStream fs = new FileStream(Application.persistentDataPath + "/" + RMS_OPTIONS, FileMode.OpenOrCreate, FileAccess.Write))
            {
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    bw.Write(flagSound);
                    bw.Write((Int32)musicVol);
                    bw.Write((Int32)difficulty);
                    bw.Write((Int32)flagSpawnProbabilityMin);
                    bw.Write(flagFirstGameStart);
                    bw.Write((Int32)flagAutoSelect);
                    bw.Write(flagAutoEndTurn);
                    bw.Write((Int32)flagFriendlyFire);
                    bw.Write((Int32)cloud);
                    bw.Write((Int32)cloudAfterRestart);
                    bw.Write((String)gameId);
                    bw.Write((Int32)flagPortraits);
                    // The float is written as an Int32 and loses its fraction, so 3.7 is stored as
                    // 3.
                    bw.Write((Int32)zoomSensitivity);
                    // Two zero Int32 values fill reserved slots; Load reads and discards them.
                    bw.Write((Int32)0);
                    bw.Write((Int32)0);
                    bw.Close();
                }
            }
        }
        catch { }
    }

    /// <summary>
    /// If the file is missing or unreadable, the fields keep their current values; a failure
    /// partway through leaves the earlier fields already overwritten.
    /// </summary>
    public static void Load(SystemRegistry reg)
    {
        try
        {
            using (FileStream fs = new FileStream(Application.persistentDataPath + "/" + RMS_OPTIONS, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    br.BaseStream.Seek(0, SeekOrigin.Begin);
                    flagSound = br.ReadBoolean();
                    musicVol = br.ReadInt32();
                    difficulty = br.ReadInt32();
                    flagSpawnProbabilityMin = br.ReadInt32();
                    flagFirstGameStart = br.ReadBoolean();
                    // The stored value is read only to move past it; the in-memory field is left
                    // unchanged.
                    br.ReadInt32();
                    flagAutoEndTurn = br.ReadBoolean();
                    
                    flagFriendlyFire = br.ReadInt32();

                    cloud = br.ReadInt32();
                    cloudAfterRestart = br.ReadInt32();
                    
                    // Files that end before these fields throw here, and gameId and flagPortraits
                    // keep their previous values.
                    try
                    {
                        gameId = br.ReadString();
                        flagPortraits = br.ReadInt32();
                    }
                    catch { }

                    // This is the same fallback for files written without the zoom value and the
                    // two reserved slots.
                    try
                    {
                        zoomSensitivity = br.ReadInt32();
                        br.ReadInt32();
                        br.ReadInt32();
                    }
                    catch { }

                    br.Close();
                }
            }
        }
        catch { }
    }

    public static String GetDifficulty(int difficulty)
    {
        switch (difficulty)
        {
            case DIFFICULTY_1: return "1 Pawn";
            case DIFFICULTY_2: return "2 Knight";
            case DIFFICULTY_3: return "3 Bishop";
            case DIFFICULTY_4: return "4 Rook";
            case DIFFICULTY_5: return "5 Queen"; 
        }

        return "unknown";
    }
}
