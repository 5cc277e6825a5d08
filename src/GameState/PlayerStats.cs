/*
 * Keeps the game's progress in static fields and stores it in one binary file in the user profile.
 * SaveStats writes these fields, the two sound switches and the mission data in a fixed order, and
 * LoadStats reads them back in that same order, so the two must change together. ResetGame derives
 * a run's lives, power-up counts and turning speed from the upgrade levels. ResetStats zeroes the
 * progress and saves at once. The garage tables use the same item numbers as CurrentUpdrageLevel.
 */
using System;
using System.IO;
using DeadEnd.SoundEngine;

namespace DeadEnd.GameState
{
    /// <summary>
    /// The player's saved progress (stats, upgrades, settings, missions and tapes) and the values
    /// of the current run, which come from the upgrade levels.
    /// </summary>
    public static class PlayerStats
    {
        #region Saved

        /// <summary>
        /// Every field in this region is written by SaveStats and restored by LoadStats. A new
        /// field has to be added to both, at the same position.
        /// </summary>
        public static uint BestCombo = 0;
        public static uint BestKill = 0;
        public static uint CashFlow = 0;
        public static uint TotalKill = 0;
        public static uint TotalSpent = 0;
        public static float BestDistance = 0;
        public static float TotalDistance = 0;

        /// <summary>
        /// Levels bought, by item: 0 tires, 1 shield, 2 bullet time, 3 booster, 4 windshield
        /// wipers, 5 steering.
        /// </summary>
        public static int[] CurrentUpdrageLevel = new int[6];

        public static bool HasSeenTutorial = false;
        public static bool HasSeenLowFramerateIndicator = false;
        public static bool TiltToTurn = false;
        public static bool Vibration = true;

        public static bool HasSent24HoursNotification = false;
        public static bool HasSent3DaysNotification = false;
        public static bool HasSent1WeekNotification = false;
        /// <summary>
        /// Java time in milliseconds.
        /// </summary>
        public static long LastNotificationDate = 0;

        #endregion

        #region Run

        /// <summary>
        /// These run values are not saved; ResetGame sets them from the upgrade levels.
        /// </summary>
        public static float TireLife = 1f;
        public static float ShieldLife = 1f;
        public static float MaxTireLife = 1f;
        public static float MaxShieldLife = 1f;
        public static float TurningSpeed = 8f;
        public static int BoosterCount = 0;
        public static int BulletTimeCount = 0;
        public static int WindshieldCount = 0;

        #endregion

        #region Garage

        /// <summary>
        /// The highest level of each item matches the non-zero columns of UpgradeCost: 5+5+3+3+3+4
        /// gives 23 levels in all.
        /// </summary>
        public static int[] MaxUpdrageLevel = new int[] { 5, 5, 3, 3, 3, 4 };

        /// <summary>
        /// Price of the next level, by item and current level. All levels together cost $78,000,
        /// the "Buy all upgrades" mission.
        /// </summary>
        public static int[,] UpgradeCost = new int[,]
        {
            { 500, 1500, 3000, 5000, 8000 },
            { 500, 1500, 3000, 5000, 8000 },
            { 1000, 3000, 6000, 0, 0 },
            { 1000, 3000, 6000, 0, 0 },
            { 1000, 3000, 6000, 0, 0 },
            { 1000, 2500, 3500, 5000, 0 }
        };

        /// <summary>
        /// Labels and descriptions follow the item numbers of CurrentUpdrageLevel.
        /// </summary>
        public static string[] UpgradeLabel = new string[]
        {
            "Tires",
            "Shield",
            "Bullet time",
            "Booster",
            "Windshield wipers",
            "Steering"
        };

        public static string[] UpgradeDescription = new string[]
        {
            "         Brand new tires, baby,\n\n           they take more traps\n          and more grass before\n                    they burst.",
            "           Armor plates, honey,\n\n       your car takes more hits\n     from wrecks, cars, zombies\n                   and copters.",
            "          Bullet time, darling,\n\n       swipe down and the world\n        slows down for a while.\n             One more each run.",
            "              A booster, sugar,\n\n       swipe up and nothing can\n          stop you for a while.\n             One more each run.",
            "       Windshield wipers, baby,\n\n         swipe sideways to wipe\n      the blood off your glass.\n             One more each run.",
            "         Power steering, honey,\n\n         your car turns faster,\n               so you can dodge\n         just about everything."
        };

        #endregion

        private static string SavePath
        {
            // The file sits in the user profile folder, and File.Create in SaveStats overwrites it
            // whole on each save.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "playerstats.sav"); }
        }

        public static int GetUpgradeCount()
        {
            // The sum of all bought levels: 0 for a new player, and at most 23 with the maximums
            // in MaxUpdrageLevel.
            int count = 0;
            for (int i = 0; i < CurrentUpdrageLevel.Length; i++)
            {
                count += CurrentUpdrageLevel[i];
            }
            return count;
        }

        /// <summary>
        /// Starts a run: full tires and shield, one power-up of each kind per level, and the
        /// steering. Each level of tires or shield adds a quarter of a bar.
        /// </summary>
        public static void ResetGame()
        {
            // Each tire or shield level adds 0.25 to the bar, so level 2 tires give 1.5 and level
            // 5 gives 2.25. Both lives start full.
            MaxTireLife = 1f + 0.25f * CurrentUpdrageLevel[0];
            MaxShieldLife = 1f + 0.25f * CurrentUpdrageLevel[1];
            TireLife = MaxTireLife;
            ShieldLife = MaxShieldLife;
            // Each power-up count equals its level, so level 0 means none of that kind this run.
            BulletTimeCount = CurrentUpdrageLevel[2];
            BoosterCount = CurrentUpdrageLevel[3];
            WindshieldCount = CurrentUpdrageLevel[4];
            // Steering adds 2 per level to a base of 8, giving 16 at the top level of 4.
            TurningSpeed = 8f + 2f * CurrentUpdrageLevel[5];
        }

        /// <summary>
        /// Erases the progress: stats, upgrades, missions, tapes and tutorials. The settings
        /// (sound, tilt, vibration) and the notifications are kept.
        /// </summary>
        public static void ResetStats()
        {
            BestCombo = 0;
            BestKill = 0;
            CashFlow = 0;
            TotalKill = 0;
            TotalSpent = 0;
            BestDistance = 0;
            TotalDistance = 0;
            Array.Clear(CurrentUpdrageLevel, 0, CurrentUpdrageLevel.Length);
            HasSeenTutorial = false;
            HasSeenLowFramerateIndicator = false;
            // Missions and tapes live in MissionManager but belong to the same save file, so they
            // are cleared here too.
            Array.Clear(MissionManager.MissionAccomplished, 0, MissionManager.MissionAccomplished.Length);
            MissionManager.TapeAvailable = 0;
            MissionManager.GoldenTape = false;
            // Saved at once, so the erased progress replaces the file even if no later save
            // happens.
            SaveStats();
        }

        public static void SaveStats()
        {
            // Layout, in order: five uint, two float, six int levels, seven bools, a long, the
            // music and sound bools, one bool per mission, an int tape count and a bool. With N
            // missions that is 74 + N bytes.
            using (BinaryWriter writer = new BinaryWriter(File.Create(SavePath)))
            {
                writer.Write(BestCombo);
                writer.Write(BestKill);
                writer.Write(CashFlow);
                writer.Write(TotalKill);
                writer.Write(TotalSpent);
                writer.Write(BestDistance);
                writer.Write(TotalDistance);
                // The level count itself is not written. LoadStats reads as many ints as
                // CurrentUpdrageLevel holds, so the reads line up only when the lengths are the
                // same.
                for (int i = 0; i < CurrentUpdrageLevel.Length; i++)
                {
                    writer.Write(CurrentUpdrageLevel[i]);
                }
                writer.Write(HasSeenTutorial);
                writer.Write(HasSeenLowFramerateIndicator);
                writer.Write(TiltToTurn);
                writer.Write(Vibration);
                writer.Write(HasSent24HoursNotification);
                writer.Write(HasSent3DaysNotification);
                writer.Write(HasSent1WeekNotification);
                writer.Write(LastNotificationDate);
                // The sound switches belong to SoundManager but are saved here, after the
                // notification date.
                writer.Write(SoundManager.IsMusicEnabled);
                writer.Write(SoundManager.IsSfxEnabled);
                for (int i = 0; i < MissionManager.MissionAccomplished.Length; i++)
                {
                    writer.Write(MissionManager.MissionAccomplished[i]);
                }
                writer.Write(MissionManager.TapeAvailable);
                writer.Write(MissionManager.GoldenTape);
            }
        }

        /// <summary>
        /// Everything is read before anything is set, so a missing, short or unreadable file
        /// leaves every value as it was.
        /// </summary>
        public static void LoadStats()
        {
            try
            {
                // Any exception, from a missing file to an EndOfStreamException on a short one,
                // jumps to the catch before any field is assigned.
                using (BinaryReader reader = new BinaryReader(File.OpenRead(SavePath)))
                {
                    uint bestCombo = reader.ReadUInt32();
                    uint bestKill = reader.ReadUInt32();
                    uint cashFlow = reader.ReadUInt32();
                    uint totalKill = reader.ReadUInt32();
                    uint totalSpent = reader.ReadUInt32();
                    float bestDistance = reader.ReadSingle();
                    float totalDistance = reader.ReadSingle();
                    // The arrays are sized from the current ones, so this layout matches only a
                    // file written with the same numbers of levels and missions.
                    int[] levels = new int[CurrentUpdrageLevel.Length];
                    for (int i = 0; i < levels.Length; i++)
                    {
                        levels[i] = reader.ReadInt32();
                    }
                    bool hasSeenTutorial = reader.ReadBoolean();
                    bool hasSeenLowFramerateIndicator = reader.ReadBoolean();
                    bool tiltToTurn = reader.ReadBoolean();
                    bool vibration = reader.ReadBoolean();
                    bool hasSent24HoursNotification = reader.ReadBoolean();
                    bool hasSent3DaysNotification = reader.ReadBoolean();
                    bool hasSent1WeekNotification = reader.ReadBoolean();
                    long lastNotificationDate = reader.ReadInt64();
                    bool isMusicEnabled = reader.ReadBoolean();
                    bool isSfxEnabled = reader.ReadBoolean();
                    bool[] missions = new bool[MissionManager.MissionAccomplished.Length];
                    for (int i = 0; i < missions.Length; i++)
                    {
                        missions[i] = reader.ReadBoolean();
                    }
                    int tapeAvailable = reader.ReadInt32();
                    bool goldenTape = reader.ReadBoolean();

                    // Reached only once every read has succeeded.
                    BestCombo = bestCombo;
                    BestKill = bestKill;
                    CashFlow = cashFlow;
                    TotalKill = totalKill;
                    TotalSpent = totalSpent;
                    BestDistance = bestDistance;
                    TotalDistance = totalDistance;
                    // Copies into the existing arrays instead of replacing them, so references
                    // held elsewhere see the loaded values.
                    Array.Copy(levels, CurrentUpdrageLevel, levels.Length);
                    HasSeenTutorial = hasSeenTutorial;
                    HasSeenLowFramerateIndicator = hasSeenLowFramerateIndicator;
                    TiltToTurn = tiltToTurn;
                    Vibration = vibration;
                    HasSent24HoursNotification = hasSent24HoursNotification;
                    HasSent3DaysNotification = hasSent3DaysNotification;
                    HasSent1WeekNotification = hasSent1WeekNotification;
                    LastNotificationDate = lastNotificationDate;
                    SoundManager.IsMusicEnabled = isMusicEnabled;
                    SoundManager.IsSfxEnabled = isSfxEnabled;
                    Array.Copy(missions, MissionManager.MissionAccomplished, missions.Length);
                    MissionManager.TapeAvailable = tapeAvailable;
                    MissionManager.GoldenTape = goldenTape;
                }
            }
            catch (Exception)
            {
                // No save yet, or one that cannot be read: the values stay as they are.
            }
        }
    }
}
