/*
 * Drives DeadEndGame's screens end to end through the shared GameFixture: each test taps points
 * given as fractions of the viewport or presses keys, then runs frames until a screen changes or
 * an animation's current time equals its full time. Runs start from the main menu through
 * InRunFromMainMenu, which ends any run left open and returns to the menu, so the next test finds
 * the main menu. Player stats and sound settings are static and shared by every test, so tests
 * that change them set them back and save them in finally blocks. Saving is checked by clearing or
 * changing the static values, calling PlayerStats.LoadStats and comparing with what was expected.
 */
using System;
using System.Globalization;
using DeadEnd.GameState;
using DeadEnd.RoadEngine;
using DeadEnd.SoundEngine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DeadEnd.Tests
{
    /// <summary>
    /// DeadEndGame's own screens, driven by taps and keys as the player gives them, with frames
    /// run as the game loop runs them: a run's pause and game over, the share button, the booster
    /// and bullet time, the Control and Audio settings and the About screen.
    /// </summary>
    [Collection("Game")]
    public class ScreenTests
    {
        /// <summary>
        /// Shared by the whole Game collection; tests run one at a time, so screen and static stats
        /// carry over from one test to the next.
        /// </summary>
        readonly GameFixture fixture;

        public ScreenTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void EscapePausesARun_EnterOrATapBottomRightResumesIt_AndEscapeQuitsItOnTheGameOverWithItsStatsSaved_ALaterPauseSlidesInAnew()
        {
            InRunFromMainMenu(engine =>
            {
                // Known starting stats let the saved values be computed: with a score of 30 and 3
                // kills, cash becomes 130 and total kills 8, and the zeroed bests take the run's
                // own values.
                PlayerStats.CashFlow = 100; PlayerStats.TotalKill = 5;
                PlayerStats.BestKill = PlayerStats.BestCombo = 0; PlayerStats.BestDistance = 0f;
                // Gives the run a kill and a score above zero, which the game-over checks below
                // need.
                fixture.Run(() => EffectsTests.HitFatZombie(engine));

                Pause();
                float distance = engine.Distance;
                // The condition never holds, so exactly ten frames run, and the paused car must
                // not move.
                fixture.RunFramesUntil(() => false, 10); // ten frames of the pause: the car stays
                Assert.Equal(distance, engine.Distance);
                fixture.Press(Keys.Enter);
                Resumed(engine);

                Pause();
                // The bottom-right corner, at 90% of width and height, is the resume area.
                Tap(0.9f, 0.9f);
                Resumed(engine);

                Pause();
                // Escape on the pause ends the run within this one key press, so no frames are
                // waited for.
                fixture.Press(Keys.Escape);
                Assert.Equal(GameScreen.GameOver, fixture.Screen);
                Assert.True(engine.Score > 0 && engine.KillCount > 0);
                var expected = (Cash: 100 + engine.Score, TotalKill: 5 + engine.KillCount, engine.KillCount, engine.BestCombo, engine.Distance);
                Assert.Equal(expected, (PlayerStats.CashFlow, PlayerStats.TotalKill, PlayerStats.BestKill, PlayerStats.BestCombo, PlayerStats.BestDistance));

                // What was saved is what a later start loads.
                PlayerStats.CashFlow = PlayerStats.TotalKill = PlayerStats.BestKill = PlayerStats.BestCombo = 0; PlayerStats.BestDistance = 0f;
                // The fields were zeroed just above, so matching values can only come from the
                // save file.
                PlayerStats.LoadStats();
                Assert.Equal(expected, (PlayerStats.CashFlow, PlayerStats.TotalKill, PlayerStats.BestKill, PlayerStats.BestCombo, PlayerStats.BestDistance));

                // A later run's pause slides its border in anew: a second Escape at once, within
                // the border's quarter second, leaves it on the pause.
                WaitForGameOver();
                BackToMainMenu();
                StartRun(engine);
                // This Escape pauses, and Pause presses Escape again at once; the screen stays on
                // Pause only if the border restarted its slide-in for this run.
                fixture.Press(Keys.Escape);
                Pause();
            });
        }

        [Fact]
        public void AFirstRunAtALowFrameRatePausesWithItsMessageInWhiteOnADarkBackground()
        {
            // Passing false lets the low-framerate pause appear.
            InRunFromMainMenu(engine =>
            {
                var game = fixture.Game;
                var tenth = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1));
                // Ten frames a second, half the lowest rate the measurement accepts.
                Assert.True(fixture.Run(() =>
                {
                    // A hundred frames of 0.1 s make 10 s, twice the 5 s measurement time, so the
                    // measurement finishes inside the loop.
                    for (int i = 0; i < 100 && fixture.Screen == GameScreen.Gameplay; i++)
                    {
                        // GameFrame is used instead of RunOneFrame so the game sees exactly 0.1 s
                        // per frame.
                        GameFixture.GameFrame(game, tenth);
                    }
                    return fixture.Screen == GameScreen.Pause && engine.PauseTriggeredByLowFrameRate;
                }));
                Assert.True(PlayerStats.HasSeenLowFramerateIndicator);
                Assert.True(fixture.RunFramesUntil(() => GameFixture.Field<float>(game, "currentPauseBorderTime") == GameFixture.Field<float>(game, "pauseBorderTime"), 60));

                var screen = fixture.Run(() =>
                {
                    // One more frame, so the back buffer holds a drawn pause screen when it is
                    // read.
                    GameFixture.GameFrame(game, tenth);
                    var viewport = game.GraphicsDevice.Viewport;
                    var pixels = new Color[viewport.Width * viewport.Height];
                    game.GraphicsDevice.GetBackBufferData(pixels);
                    return (pixels, viewport.Width, viewport.Height);
                });
                // A pixel on the middle row, 2% in from the left edge, is taken as the message's
                // background.
                var background = screen.pixels[screen.Height / 2 * screen.Width + screen.Width / 50];
                // A sum under 192 means the channels average below 64 of 255.
                Assert.True(background.R + background.G + background.B < 3 * 64, "the message's background is " + background);
                // At least one near-white pixel, the message's text.
                Assert.Contains(screen.pixels, pixel => pixel.R > 200 && pixel.G > 200 && pixel.B > 200);
            }, lowFramerateSeen: false);
        }

        [Fact]
        public void TheGameOversShareButtonSharesTheRunsMilesAndKills_AndValidatesMission10()
        {
            InRunFromMainMenu(engine =>
            {
                // Cleared first, so only the share tap can set it.
                MissionManager.MissionAccomplished[10] = false;
                fixture.Run(() => EffectsTests.HitFatZombie(engine));
                Pause();
                // On this pause, the bottom-left tap quits the run.
                Tap(0.1f, 0.9f);
                Assert.True(fixture.RunFramesUntil(() => fixture.Screen == GameScreen.GameOver, 5));
                // The run's distance as the game over shows it: the car coasts on after the end.
                float miles = GameFixture.Field<float>(fixture.Game, "distanceToDisplay");
                // The shown distance is above zero and no more than the engine's.
                Assert.InRange(miles, 0.001f, engine.Distance);
                Assert.True(engine.KillCount > 0);
                // Built as the share text is: en-US, thousands grouped, always two decimals, so
                // 1234.5 gives "1,234.50".
                string run = miles.ToString("#,#0.#0", new CultureInfo("en-US")) + " miles and smashed " + engine.KillCount + " zombies";
                // The share tap waits until the game over's border and fade are complete.
                WaitForGameOver();

                // Printed captures the console, where the intent and its text appear.
                string printed = GameFixture.Printed(() => Tap(0.9f, 0.7f));
                Assert.Contains("[intent] android.intent.action.CHOOSER", printed);
                Assert.Contains("I drove for " + run, printed);
                Assert.True(MissionManager.MissionAccomplished[10]);
                // Cleared in memory, so reading true after LoadStats proves the mission was saved.
                MissionManager.MissionAccomplished[10] = false;
                PlayerStats.LoadStats();
                Assert.True(MissionManager.MissionAccomplished[10]);
            });
        }

        [Fact]
        public void CAndVInARunUseABoosterAndABulletTime_WithNoneLeftNothingStarts()
        {
            InRunFromMainMenu(engine =>
            {
                // With none left, both presses must change nothing.
                PlayerStats.BoosterCount = PlayerStats.BulletTimeCount = 0;
                fixture.Press(Keys.C);
                fixture.Press(Keys.V);
                Assert.Equal((0, 0), (PlayerStats.BoosterCount, PlayerStats.BulletTimeCount));
                // A booster time of zero or less means no booster is running.
                Assert.True(GameFixture.Field<float>(engine, "currentBoosterTime") <= 0);
                Assert.False(GameFixture.Field<bool>(engine, "bulletTime"));

                PlayerStats.BoosterCount = PlayerStats.BulletTimeCount = 1;
                // C spends one booster, 1 to 0, and leaves bullet time at 1.
                fixture.Press(Keys.C);
                Assert.Equal((0, 1), (PlayerStats.BoosterCount, PlayerStats.BulletTimeCount));
                Assert.True(GameFixture.Field<float>(engine, "currentBoosterTime") > 0);
                fixture.Press(Keys.V);
                Assert.Equal(0, PlayerStats.BulletTimeCount);
                Assert.True(GameFixture.Field<bool>(engine, "bulletTime"));
            });
        }

        [Fact]
        public void ControlTapsToggleTiltAndVibration_AudioTapsToggleMusicAndSound_AndLeavingSavesThem()
        {
            fixture.ToMainMenu();
            // Kept so the finally block can restore them.
            bool tilt = PlayerStats.TiltToTurn, vibration = PlayerStats.Vibration;
            bool music = SoundManager.IsMusicEnabled, sfx = SoundManager.IsSfxEnabled;
            try
            {
                // The main menu's top-left area at 20% of the width opens Control.
                Tap(0.2f, 0.1f);
                Assert.Equal(GameScreen.Control, fixture.Screen);
                // Taps are sent only after the shared fade has finished.
                WaitForSharedFade();
                // The upper tap toggles tilt alone; the lower one at 0.7 toggles vibration alone.
                Tap(0.5f, 0.3f);
                Assert.Equal((!tilt, vibration), (PlayerStats.TiltToTurn, PlayerStats.Vibration));
                Tap(0.5f, 0.7f);
                Assert.Equal((!tilt, !vibration), (PlayerStats.TiltToTurn, PlayerStats.Vibration));
                BackToMainMenu();
                // Restored in memory only, so LoadStats must bring back the toggled values that
                // leaving saved.
                PlayerStats.TiltToTurn = tilt; PlayerStats.Vibration = vibration;
                PlayerStats.LoadStats();
                Assert.Equal((!tilt, !vibration), (PlayerStats.TiltToTurn, PlayerStats.Vibration));

                Tap(0.05f, 0.1f);
                Assert.Equal(GameScreen.Audio, fixture.Screen);
                WaitForSharedFade();
                // The left tap toggles music, the right one at 0.7 toggles sound.
                Tap(0.23f, 0.5f);
                Assert.Equal((!music, sfx), (SoundManager.IsMusicEnabled, SoundManager.IsSfxEnabled));
                Tap(0.7f, 0.5f);
                Assert.Equal((!music, !sfx), (SoundManager.IsMusicEnabled, SoundManager.IsSfxEnabled));
                BackToMainMenu();
                SoundManager.IsMusicEnabled = music; SoundManager.IsSfxEnabled = sfx;
                PlayerStats.LoadStats();
                Assert.Equal((!music, !sfx), (SoundManager.IsMusicEnabled, SoundManager.IsSfxEnabled));
            }
            finally
            {
                PlayerStats.TiltToTurn = tilt; PlayerStats.Vibration = vibration;
                SoundManager.IsMusicEnabled = music; SoundManager.IsSfxEnabled = sfx;
                // The save file gets the original settings back for later tests.
                PlayerStats.SaveStats();
            }
        }

        [Fact]
        public void AboutsResetAsksFirst_NoKeepsTheProgress_YesClearsItAndKeepsTheSettings_AndTheEndingReplaysOnlyOnceMission5IsDone()
        {
            fixture.ToMainMenu();
            try
            {
                // Progress with non-default values, saved so the reset has something to clear.
                PlayerStatsTests.SetNonDefaults();
                PlayerStats.SaveStats();
                // The bottom-right tap opens About.
                Tap(0.8f, 0.9f);
                Assert.Equal(GameScreen.About, fixture.Screen);
                WaitForSharedFade();

                // The reset button asks first: aboutState goes from 0 to 1.
                Tap(0.25f, 0.05f);
                Assert.Equal(1, GameFixture.Field<int>(fixture.Game, "aboutState"));
                // The right-hand answer is No: back to 0, with the cash still at the 7 the test
                // expects.
                Tap(0.8f, 0.5f);
                Assert.Equal(0, GameFixture.Field<int>(fixture.Game, "aboutState"));
                Assert.Equal(7u, PlayerStats.CashFlow);

                // Mission 5 is done: the ending replays, and input leaves it for About.
                Tap(0.75f, 0.05f);
                Assert.Equal(GameScreen.Ending, fixture.Screen);
                // Two taps: the first is read in the ending, the second brings the screen back to
                // About.
                Tap(0.5f, 0.5f);
                Tap(0.5f, 0.5f);
                Assert.Equal(GameScreen.About, fixture.Screen);

                Tap(0.25f, 0.05f);
                // The left-hand answer is Yes.
                Tap(0.2f, 0.5f);
                PlayerStatsTests.AssertProgressCleared();
                // The settings survive the reset: the test expects tilt on and vibration, music
                // and sound off.
                Assert.True(PlayerStats.TiltToTurn && !PlayerStats.Vibration && !SoundManager.IsMusicEnabled && !SoundManager.IsSfxEnabled);
                // Values are changed again, so still finding them cleared after LoadStats proves
                // the reset was saved.
                PlayerStatsTests.SetNonDefaults();
                PlayerStats.LoadStats();
                PlayerStatsTests.AssertProgressCleared();

                // Mission 5 is no longer done: the same tap starts nothing.
                Tap(0.75f, 0.05f);
                Assert.Equal(GameScreen.About, fixture.Screen);
                BackToMainMenu();
            }
            finally
            {
                // The save file is left with default stats for later tests.
                PlayerStatsTests.SetDefaults();
                PlayerStats.SaveStats();
            }
        }

        // ---- helpers ----

        /// <summary>
        /// Starts a run with a tap on the main menu's start area, as a player who has seen the
        /// tutorial, and runs frames until the car is under way; then quits the run through the
        /// pause and leaves the game over for the main menu.
        /// </summary>
        void InRunFromMainMenu(Action<Engine> test, bool lowFramerateSeen = true)
        {
            fixture.ToMainMenu();
            var engine = GameFixture.Field<Engine>(fixture.Game, "engine");
            PlayerStats.HasSeenTutorial = true;
            // False lets the low-framerate pause appear during the run.
            PlayerStats.HasSeenLowFramerateIndicator = lowFramerateSeen;
            StartRun(engine);
            try
            {
                test(engine);
            }
            finally
            {
                // A test may leave the run playing, paused or already over, so each step runs only
                // on the screen that needs it.
                if (fixture.Screen == GameScreen.Gameplay)
                {
                    Pause();
                }
                if (fixture.Screen == GameScreen.Pause)
                {
                    // Escape on the pause ends the run and shows the game over.
                    fixture.Press(Keys.Escape);
                }
                WaitForGameOver();
                BackToMainMenu();
            }
        }

        /// <summary>A tap on the main menu's play button, then the frames until the run has started.</summary>
        void StartRun(Engine engine)
        {
            Tap(0.5f, 0.6f);
            // Allows up to 300 frames, 5 s at 60 frames a second, for the menu to leave and the
            // engine to start.
            Assert.True(fixture.RunFramesUntil(() => fixture.Screen == GameScreen.Gameplay && GameFixture.Field<bool>(engine, "hasStarted"), 300));
        }

        /// <summary>A tap at a point given as fractions of the screen, as the game reads it.</summary>
        void Tap(float x, float y)
        {
            // The viewport is read on the game's thread.
            Viewport viewport = fixture.Run(() => fixture.Game.GraphicsDevice.Viewport);
            // Fractions become pixels, so 0.5 on an 800-pixel-wide screen is 400.
            fixture.Tap(x * viewport.Width, y * viewport.Height);
        }

        /// <summary>Escape in a run, then the frames until the pause's border is in and it takes input.</summary>
        void Pause()
        {
            fixture.Press(Keys.Escape);
            Assert.Equal(GameScreen.Pause, fixture.Screen);
            // Equal times mean the border is fully in, and only then are taps read.
            Assert.True(fixture.RunFramesUntil(() => GameFixture.Field<float>(fixture.Game, "currentPauseBorderTime") == GameFixture.Field<float>(fixture.Game, "pauseBorderTime"), 60));
        }

        /// <summary>The frames until the pause's border is out and the run goes on.</summary>
        void Resumed(Engine engine)
        {
            // Gameplay returns once the border has slid out.
            Assert.True(fixture.RunFramesUntil(() => fixture.Screen == GameScreen.Gameplay, 60));
            float distance = engine.Distance;
            // The distance must grow within ten frames, or the car is still stopped.
            Assert.True(fixture.RunFramesUntil(() => engine.Distance > distance, 10), "the run did not go on");
        }

        void WaitForGameOver()
        {
            var game = fixture.Game;
            // The screen must be GameOver and both its border and its fade must have reached their
            // full times.
            Assert.True(fixture.RunFramesUntil(() => fixture.Screen == GameScreen.GameOver
                && GameFixture.Field<float>(game, "currentGameoverBorderTime") == GameFixture.Field<float>(game, "gameoverBorderTime")
                && GameFixture.Field<float>(game, "currentGameoverFadeTime") == GameFixture.Field<float>(game, "gameoverFadeTime"), 300));
        }

        void WaitForSharedFade()
        {
            // The shared fade is complete when its current time reaches its full time.
            Assert.True(fixture.RunFramesUntil(() => GameFixture.Field<float>(fixture.Game, "currentSharedFadeTime") == GameFixture.Field<float>(fixture.Game, "sharedFadeTime"), 60));
        }

        /// <summary>The back button, a tap in the bottom-left corner, then the frames of the way out.</summary>
        void BackToMainMenu()
        {
            // A tap at 10% of the width and 90% of the height is the back button.
            Tap(0.1f, 0.9f);
            Assert.True(fixture.RunFramesUntil(() => fixture.Screen == GameScreen.MainMenu, 120));
        }
    }
}
