/*
 * Checks the player's saved state and the garage. It runs a full SaveStats/LoadStats round trip,
 * checks that a damaged or missing save leaves the defaults, and checks the run values ResetGame
 * derives from upgrade levels. Purchases are made by tapping the garage as a player would.
 * SetDefaults, SetNonDefaults and AssertDefaults set and check the saved statics. EnterGarage,
 * WaitForGarage and Buy work out screen positions from the viewport and from private game fields
 * read by reflection, then tap. Dispose saves defaults after every test, because the classes share
 * one fixture and its save file.
 */
using System;
using System.IO;
using System.Linq;
using DeadEnd.GameState;
using DeadEnd.SoundEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace DeadEnd.Tests
{
    /// <summary>
    /// The saved game (PlayerStats.SaveStats / LoadStats), the run values that follow
    /// the upgrades (ResetGame), and the garage's purchase rule as DeadEndGame runs it on a tap.
    /// </summary>
    [Collection("Game")]
    public class PlayerStatsTests : IDisposable
    {
        readonly GameFixture fixture;

        public PlayerStatsTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// xUnit creates a new instance for each test and disposes it afterwards, so this runs
        /// after every test in the class.
        /// </summary>
        public void Dispose()
        {
            // Leave the defaults behind, for tests that don't set what they read.
            fixture.Run(() =>
            {
                SetDefaults();
                DeadEndGame.IsFullGame = false;
                // Saving overwrites the file too, so a later LoadStats in another test reads
                // defaults rather than this test's values.
                PlayerStats.SaveStats();
                PlayerStats.ResetGame();
            });
        }

        /// <summary>
        /// Searches the whole home tree and returns null if it is empty; it is only the save file
        /// if nothing else writes there between SaveStats and this read.
        /// </summary>
        static string SaveFile
        {
            // The newest file of the home folder, just after SaveStats.
            get { return new DirectoryInfo(GameFixture.Home).GetFiles("*", SearchOption.AllDirectories).OrderBy(f => f.LastWriteTimeUtc).LastOrDefault()?.FullName; }
        }

        [Fact]
        public void SavingThenLoadingKeepsEverySavedValue()
        {
            fixture.Run(() =>
            {
                // 4,000,000,000 is above int.MaxValue (2,147,483,647), so the round trip has to
                // keep the full unsigned value.
                PlayerStats.BestCombo = 11; PlayerStats.BestKill = 12; PlayerStats.CashFlow = 4000000000;
                PlayerStats.TotalKill = 14; PlayerStats.TotalSpent = 15;
                // 1.5 and 123.25 are exact in binary, so the exact float comparison after loading
                // is fair.
                PlayerStats.BestDistance = 1.5f; PlayerStats.TotalDistance = 123.25f;
                PlayerStats.CurrentUpdrageLevel = new[] { 1, 2, 3, 0, 2, 4 };
                PlayerStats.HasSeenTutorial = true; PlayerStats.HasSeenLowFramerateIndicator = true;
                PlayerStats.TiltToTurn = true; PlayerStats.Vibration = false;
                PlayerStats.HasSent24HoursNotification = true; PlayerStats.HasSent3DaysNotification = true;
                PlayerStats.HasSent1WeekNotification = true; PlayerStats.LastNotificationDate = 1700000000123L;
                SoundManager.IsMusicEnabled = false; SoundManager.IsSfxEnabled = false;
                var missions = new bool[MissionManager.MissionAccomplished.Length];
                missions[0] = missions[7] = missions[19] = true;
                // Copied into the existing array, which stays the instance MissionManager holds
                // and LoadStats fills.
                Array.Copy(missions, MissionManager.MissionAccomplished, missions.Length);
                MissionManager.TapeAvailable = 2; MissionManager.GoldenTape = true;
                // One second earlier, so a coarse file time stamp still counts as written by this
                // save.
                var before = DateTime.UtcNow.AddSeconds(-1);
                PlayerStats.SaveStats();
                Assert.True(SaveFile != null && File.GetLastWriteTimeUtc(SaveFile) >= before, "SaveStats wrote no file in the home folder");

                // Reset before loading, so every assertion below proves its value came from the
                // file.
                SetDefaults();
                PlayerStats.LoadStats();

                Assert.Equal(11u, PlayerStats.BestCombo); Assert.Equal(12u, PlayerStats.BestKill);
                Assert.Equal(4000000000u, PlayerStats.CashFlow); Assert.Equal(14u, PlayerStats.TotalKill);
                Assert.Equal(15u, PlayerStats.TotalSpent);
                Assert.Equal(1.5f, PlayerStats.BestDistance); Assert.Equal(123.25f, PlayerStats.TotalDistance);
                Assert.Equal(new[] { 1, 2, 3, 0, 2, 4 }, PlayerStats.CurrentUpdrageLevel);
                Assert.True(PlayerStats.HasSeenTutorial); Assert.True(PlayerStats.HasSeenLowFramerateIndicator);
                Assert.True(PlayerStats.TiltToTurn); Assert.False(PlayerStats.Vibration);
                Assert.True(PlayerStats.HasSent24HoursNotification); Assert.True(PlayerStats.HasSent3DaysNotification);
                Assert.True(PlayerStats.HasSent1WeekNotification);
                Assert.Equal(1700000000123L, PlayerStats.LastNotificationDate);
                Assert.False(SoundManager.IsMusicEnabled); Assert.False(SoundManager.IsSfxEnabled);
                Assert.Equal(missions, MissionManager.MissionAccomplished);
                Assert.Equal(2, MissionManager.TapeAvailable); Assert.True(MissionManager.GoldenTape);
            });
        }

        [Fact]
        public void NoSaveFileOrATruncatedOneLeavesTheDefaults()
        {
            fixture.Run(() =>
            {
                // A damaged save: every value written, then the last byte lost.
                SetNonDefaults();
                PlayerStats.SaveStats();
                var file = SaveFile;
                Assert.NotNull(file);
                var bytes = File.ReadAllBytes(file);
                // The file keeps all but its final byte.
                File.WriteAllBytes(file, bytes.Take(bytes.Length - 1).ToArray());
                SetDefaults();
                PlayerStats.LoadStats();
                // Nothing from the intact start of the file may be applied, so every non-default
                // value must stay out.
                AssertDefaults();

                File.Delete(file);
                // With no file at all, loading must leave the defaults too.
                PlayerStats.LoadStats();
                AssertDefaults();
            });
        }

        [Fact]
        public void ResetGameGivesTheRunValuesOfTheUpgradeLevels()
        {
            fixture.Run(() =>
            {
                // All levels at zero give the baseline values compared against below.
                PlayerStats.CurrentUpdrageLevel = new int[6];
                PlayerStats.ResetGame();
                float tires0 = PlayerStats.MaxTireLife, shield0 = PlayerStats.MaxShieldLife, turn0 = PlayerStats.TurningSpeed;

                PlayerStats.CurrentUpdrageLevel = new[] { 2, 3, 1, 2, 3, 4 };
                PlayerStats.TireLife = 0.1f; PlayerStats.ShieldLife = 0f;
                // Drained, so ResetGame has to refill them to be seen working.
                PlayerStats.BoosterCount = PlayerStats.BulletTimeCount = PlayerStats.WindshieldCount = 0;
                PlayerStats.ResetGame();

                Assert.True(PlayerStats.MaxTireLife > tires0);
                Assert.True(PlayerStats.MaxShieldLife > shield0);
                Assert.Equal(PlayerStats.MaxTireLife, PlayerStats.TireLife);
                Assert.Equal(PlayerStats.MaxShieldLife, PlayerStats.ShieldLife);
                // Counts follow levels: with {2, 3, 1, 2, 3, 4}, index 2 gives one bullet time,
                // index 3 two boosters and index 4 three windshields.
                Assert.Equal(1, PlayerStats.BulletTimeCount);
                Assert.Equal(2, PlayerStats.BoosterCount);
                Assert.Equal(3, PlayerStats.WindshieldCount);
                Assert.True(PlayerStats.TurningSpeed > turn0);
            });
        }

        [Fact]
        public void BuyingEveryUpgradeInTheGarageSpends78000AndValidatesBuyAllUpgrades()
        {
            fixture.Run(() =>
            {
                SetDefaults();
                DeadEndGame.IsFullGame = true;
                // 78,000 buys every level of every item with nothing left, as the zero balance
                // checked later shows.
                PlayerStats.CashFlow = 78000;
                PlayerStats.SaveStats();
            });
            EnterGarage();

            // One level per loop, always of the first item not yet maxed, for as many loops as all
            // the max levels added up.
            int total = PlayerStats.MaxUpdrageLevel.Sum();
            for (int bought = 0; bought < total; bought++)
            {
                // Checked before each purchase, so mission 19 may only complete with the last one.
                Assert.False(MissionManager.MissionAccomplished[19]);
                int item = Enumerable.Range(0, 6).First(i => PlayerStats.CurrentUpdrageLevel[i] < PlayerStats.MaxUpdrageLevel[i]);
                Assert.True(Buy(item), "purchase " + (bought + 1) + " of item " + item + " refused with $" + PlayerStats.CashFlow);
            }

            fixture.Run(() =>
            {
                Assert.Equal(PlayerStats.MaxUpdrageLevel, PlayerStats.CurrentUpdrageLevel);
                Assert.Equal(0u, PlayerStats.CashFlow);
                // The whole garage costs exactly the amount of that spending mission.
                Assert.Equal((uint)MissionManager.SpendMission3, PlayerStats.TotalSpent);
                Assert.True(MissionManager.MissionAccomplished[17] && MissionManager.MissionAccomplished[18] && MissionManager.MissionAccomplished[19]);
                // Each purchase is saved and sets up the next run.
                Assert.Equal(PlayerStats.MaxUpdrageLevel[3], PlayerStats.BoosterCount);
                // Reloading from the file shows the last purchase and its mission were saved.
                SetDefaults();
                PlayerStats.LoadStats();
                Assert.Equal(PlayerStats.MaxUpdrageLevel, PlayerStats.CurrentUpdrageLevel);
                Assert.True(MissionManager.MissionAccomplished[19]);
            });
        }

        [Fact]
        public void TheGarageRefusesWithoutEnoughCashOrAtTheMaxLevel()
        {
            fixture.Run(() =>
            {
                SetDefaults();
                DeadEndGame.IsFullGame = true;
                PlayerStats.CurrentUpdrageLevel = new[] { PlayerStats.MaxUpdrageLevel[0], 0, 0, 0, 0, 0 };
                // Item 0 is maxed and the cash is one short of item 1's first level, taking
                // UpgradeCost as [item, level].
                PlayerStats.CashFlow = (uint)PlayerStats.UpgradeCost[1, 0] - 1;
            });
            EnterGarage();

            Assert.False(Buy(1));
            Assert.Equal((uint)PlayerStats.UpgradeCost[1, 0] - 1, PlayerStats.CashFlow);

            // Now there is plenty of cash, but item 0 is already at its max.
            PlayerStats.CashFlow = 1000000;
            Assert.False(Buy(0));
            Assert.Equal(1000000u, PlayerStats.CashFlow);
            // Neither refusal counted as spending.
            Assert.Equal(0u, PlayerStats.TotalSpent);
        }

        [Fact]
        public void ATrialPlayerBuysOnlyWithinTheTrialLimits()
        {
            int lvl = GameSettings.TRIAL_MAX_UPGRAEDE_LVL, count = GameSettings.TRIAL_MAX_UPGRADE_COUNT;
            fixture.Run(() =>
            {
                SetDefaults();
                DeadEndGame.IsFullGame = false;
                PlayerStats.CashFlow = 1000000;
            });
            EnterGarage();

            // At the trial's level on the item: refused, and the full game is offered.
            PlayerStats.CurrentUpdrageLevel = new[] { 0, lvl, 0, 0, 0, 0 };
            Assert.False(Buy(1));
            Assert.Equal(1000000u, PlayerStats.CashFlow);
            // The refusal sets tutorialToShow to 3; the next Buy goes through WaitForGarage, which
            // taps it closed.
            Assert.Equal(3, GameFixture.Field<int>(fixture.Game, "tutorialToShow"));

            // Below both limits: bought.
            PlayerStats.CurrentUpdrageLevel = new int[6];
            // Spreads count − 1 levels over the six items in turn; with a count of 5 that gives
            // {1, 1, 1, 1, 0, 0}, and the buy on an item still at level 0 reaches the count.
            for (int i = 0; i < count - 1; i++)
                PlayerStats.CurrentUpdrageLevel[i % 6] += 1;
            Assert.True(Buy(Array.IndexOf(PlayerStats.CurrentUpdrageLevel, 0)));

            // At the trial's count, on an item below the trial's level: refused.
            Assert.Equal(count, PlayerStats.GetUpgradeCount());
            uint cash = PlayerStats.CashFlow;
            Assert.False(Buy(Array.IndexOf(PlayerStats.CurrentUpdrageLevel, 0)));
            // The refusal must leave the cash untouched.
            Assert.Equal(cash, PlayerStats.CashFlow);
            Assert.Equal(3, GameFixture.Field<int>(fixture.Game, "tutorialToShow"));
        }

        // ---- The saved state ----

        internal static void SetDefaults()
        {
            // A fresh game's values, as AssertDefaults expects them; the mission array is cleared
            // in place because other code holds that instance.
            PlayerStats.BestCombo = PlayerStats.BestKill = PlayerStats.CashFlow = PlayerStats.TotalKill = PlayerStats.TotalSpent = 0;
            PlayerStats.BestDistance = PlayerStats.TotalDistance = 0f;
            PlayerStats.CurrentUpdrageLevel = new int[6];
            PlayerStats.HasSeenTutorial = PlayerStats.HasSeenLowFramerateIndicator = false;
            Array.Clear(MissionManager.MissionAccomplished, 0, MissionManager.MissionAccomplished.Length);
            MissionManager.TapeAvailable = 0;
            MissionManager.GoldenTape = false;
            PlayerStats.TiltToTurn = false;
            PlayerStats.Vibration = true;
            PlayerStats.HasSent24HoursNotification = PlayerStats.HasSent3DaysNotification = PlayerStats.HasSent1WeekNotification = false;
            PlayerStats.LastNotificationDate = 0;
            SoundManager.IsMusicEnabled = SoundManager.IsSfxEnabled = true;
        }

        internal static void SetNonDefaults()
        {
            // Every value is set away from its default, so any value a load applied would show.
            PlayerStats.BestCombo = PlayerStats.BestKill = PlayerStats.CashFlow = PlayerStats.TotalKill = PlayerStats.TotalSpent = 7;
            PlayerStats.BestDistance = PlayerStats.TotalDistance = 7f;
            PlayerStats.CurrentUpdrageLevel = new[] { 1, 1, 1, 1, 1, 1 };
            PlayerStats.HasSeenTutorial = PlayerStats.HasSeenLowFramerateIndicator = PlayerStats.TiltToTurn = true;
            PlayerStats.Vibration = false;
            PlayerStats.HasSent24HoursNotification = PlayerStats.HasSent3DaysNotification = PlayerStats.HasSent1WeekNotification = true;
            PlayerStats.LastNotificationDate = 7;
            SoundManager.IsMusicEnabled = SoundManager.IsSfxEnabled = false;
            for (int i = 0; i < MissionManager.MissionAccomplished.Length; i++)
                MissionManager.MissionAccomplished[i] = true;
            MissionManager.TapeAvailable = 7;
            MissionManager.GoldenTape = true;
        }

        internal static void AssertProgressCleared()
        {
            // Only progress is checked here; AssertDefaults adds the settings and reminder state
            // on top.
            Assert.Equal(new uint[5], new[] { PlayerStats.BestCombo, PlayerStats.BestKill, PlayerStats.CashFlow, PlayerStats.TotalKill, PlayerStats.TotalSpent });
            Assert.Equal(0f, PlayerStats.BestDistance);
            Assert.Equal(0f, PlayerStats.TotalDistance);
            Assert.Equal(new int[6], PlayerStats.CurrentUpdrageLevel);
            Assert.False(PlayerStats.HasSeenTutorial);
            Assert.False(PlayerStats.HasSeenLowFramerateIndicator);
            Assert.DoesNotContain(true, MissionManager.MissionAccomplished);
            Assert.Equal(0, MissionManager.TapeAvailable);
            Assert.False(MissionManager.GoldenTape);
        }

        static void AssertDefaults()
        {
            AssertProgressCleared();
            Assert.False(PlayerStats.TiltToTurn);
            // Vibration and both sound settings are on by default, unlike the other flags.
            Assert.True(PlayerStats.Vibration);
            Assert.False(PlayerStats.HasSent24HoursNotification || PlayerStats.HasSent3DaysNotification || PlayerStats.HasSent1WeekNotification);
            Assert.Equal(0L, PlayerStats.LastNotificationDate);
            Assert.True(SoundManager.IsMusicEnabled && SoundManager.IsSfxEnabled);
        }

        // ---- The garage, driven by taps as the touch screen gives them ----

        /// <summary>Goes from the main menu to the garage with a tap on its button.</summary>
        void EnterGarage()
        {
            Assert.True(fixture.RunPastSplash());
            // The garage button sits at (width − height/2, 0.3·height); on an 800×480 viewport
            // that is (560, 144).
            if (fixture.Screen != GameScreen.Garage)
            {
                fixture.ToMainMenu();
                var v = fixture.Run(() => fixture.Game.GraphicsDevice.Viewport);
                fixture.Tap(v.Width - v.Height / 2f, v.Height * 0.3f);
                Assert.Equal(GameScreen.Garage, fixture.Screen);
            }
            WaitForGarage();
        }

        /// <summary>Runs frames until the garage has faded and dropped in and no tutorial is shown (a tap closes one).</summary>
        void WaitForGarage()
        {
            var game = fixture.Game;
            var v = fixture.Run(() => game.GraphicsDevice.Viewport);
            // Gives up after 300 frames.
            for (int frame = 0; frame < 300; frame++)
            {
                float tutoTime = GameFixture.Field<float>(game, "currentTutoAppearTime");
                // Once a tutorial has fully appeared and is still open, a tap near the bottom
                // centre closes it; continue goes back to the checks without running a frame here.
                if (GameFixture.Field<int>(game, "tutorialToShow") >= 0 && !GameFixture.Field<bool>(game, "tutoClosed")
                    && tutoTime == GameFixture.Field<float>(game, "tutoAppearTime"))
                {
                    fixture.Tap(v.Width / 2f, v.Height * 0.95f);
                    continue;
                }
                // Ready when no tutorial is pending and both the menu drop and the garage fade
                // timers have reached their full times.
                if (GameFixture.Field<int>(game, "tutorialToShow") == -1
                    && GameFixture.Field<float>(game, "currentMenuDropTime") == GameFixture.Field<float>(game, "menuDropTime")
                    && GameFixture.Field<float>(game, "currentGarageFadeTime") == GameFixture.Field<float>(game, "garageFadeTime"))
                {
                    Assert.Equal(GameScreen.Garage, fixture.Screen);
                    return;
                }
                fixture.Run(() => game.RunOneFrame());
            }
            Assert.Fail("the garage never became ready");
        }

        /// <summary>
        /// Taps the item in the garage's list (scrolling it with a drag if needed), then the buy button,
        /// and tells whether its level went up.
        /// </summary>
        bool Buy(int item)
        {
            var game = fixture.Game;
            WaitForGarage();
            var v = fixture.Run(() => game.GraphicsDevice.Viewport);
            float h = v.Height;
            // The list shows items in the order upgradeItemOrder gives, so the row can differ from
            // the item number.
            int row = Array.IndexOf(GameFixture.Field<int[]>(game, "upgradeItemOrder"), item);

            // The list's rows are 0.21 of the height apart, from 0.242 plus its scroll offset.
            float y = 0.242f + GameFixture.Field<float>(game, "menuOffset") / h + 0.21f * row + 0.105f;
            // Row centres outside 0.3 to 0.8 of the height are scrolled first; row 2 with no
            // offset sits at 0.242 + 0.42 + 0.105 = 0.767 and needs none.
            if (y < 0.3f || y > 0.8f)
            {
                // The offset that brings the row's centre to half height; for row 3 that is (0.5 −
                // 0.242 − 0.63 − 0.105)·h = −0.477h.
                float wanted = (0.5f - 0.242f - 0.21f * row - 0.105f) * h;
                fixture.Run(() =>
                {
                    // One drag near the right edge moves the list by the difference from its
                    // present offset, and one frame applies it.
                    GameFixture.Gesture(GestureType.FreeDrag, new Vector2(v.Width - 5, h / 2), new Vector2(0, wanted - GameFixture.Field<float>(game, "menuOffset")));
                    game.RunOneFrame();
                });
                y = 0.242f + GameFixture.Field<float>(game, "menuOffset") / h + 0.21f * row + 0.105f;
            }
            // The tap lands halfway between 0.85·height and the right edge, at the row's centre.
            fixture.Tap((0.85f * h + v.Width) / 2f, y * h);
            // The selection is stored as the row.
            Assert.Equal(row, GameFixture.Field<int>(game, "selectedUpgradeItem"));

            int before = PlayerStats.CurrentUpdrageLevel[item];
            // The buy button sits at (0.575·height, 0.72·height); a purchase counts only if the
            // level rose by exactly one.
            fixture.Tap(0.575f * h, 0.72f * h);
            return PlayerStats.CurrentUpdrageLevel[item] == before + 1;
        }
    }
}
