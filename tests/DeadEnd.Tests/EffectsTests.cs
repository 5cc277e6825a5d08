/*
 * Runs the gibs, blood splats, wipers, trial reminders and ending through a real Engine or the
 * fixture's own DeadEndGame, and checks them by reading private fields through GameFixture.Field.
 * WithEngine builds a throwaway engine on the game thread, sets DeadEndGame.IsFullGame for one
 * test, and puts the flag back and unloads the engine in a finally block. WithEndingFromRun
 * borrows the game's own engine and screen instead, and restores them the same way. Time moves
 * only through explicit Update or GameFrame calls with fixed GameTimes, so a loop's count stands
 * for seconds. Touches go straight into MonoGame's TouchPanel through its non-public AddEvent, and
 * the next frame reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DeadEnd.GameState;
using DeadEnd.RoadEngine;
using DeadEnd.RoadGenerator;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace DeadEnd.Tests
{
    /// <summary>
    /// Issue 5: gibs and blood splats, the wipers, the trial's full-game reminders and the ending,
    /// each through the Engine or DeadEndGame that uses it.
    /// </summary>
    [Collection("Game")]
    public class EffectsTests
    {
        /// <summary>
        /// Only the elapsed time is set. Sixty Frames make one second, 41 Tenths make 4.1 seconds,
        /// and 8 Quarters make two seconds.
        /// </summary>
        static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
        static readonly GameTime Tenth = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1));
        static readonly GameTime Quarter = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.25));

        /// <summary>
        /// Shared by every class in the "Game" collection. xUnit runs that collection's tests one
        /// at a time, which these tests need because they change static state such as
        /// DeadEndGame.IsFullGame and PlayerStats.WindshieldCount.
        /// </summary>
        readonly GameFixture fixture;

        public EffectsTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AZombieHitSpraysGibsThatFallAndDieAwayAndSplatsBlood()
        {
            WithEngine(engine =>
            {
                StartRun(engine);
                HitFatZombie(engine);

                IList gibs = Particles(engine, "gibParticleEmitter");
                Assert.Equal(17, gibs.Count);
                // π is straight up the screen: the spray leaves upward.
                Assert.All(gibs.Cast<object>(), gib => Assert.True(GameFixture.Field<Vector2>(gib, "Velocity").Y < 0));
                // A fat zombie splats three times (two extra, then the usual one).
                Assert.Equal(3, GameFixture.Field<IList>(GameFixture.Field<object>(engine, "bloodsplatEngine"), "splats").Count);

                // Set once any frame finds every live gib moving down (positive Y is down the
                // screen). An empty list does not count, so the spray must turn over before it
                // dies away.
                bool sawAllFalling = false;
                for (int i = 0; i < 60; i++)
                {
                    engine.Update(Frame);
                    gibs = Particles(engine, "gibParticleEmitter");
                    sawAllFalling |= gibs.Count > 0 && AllFalling(gibs);
                }
                Assert.True(sawAllFalling, "the gibs never fell back down");
                // gibs holds the list read on the last of the 60 frames, so every gib is gone one
                // second after the hit.
                Assert.Empty(gibs.Cast<object>());
                // A second on, the splats are still on the windshield; once their life has passed
                // they are gone, with no wipers.
                IList splats = GameFixture.Field<IList>(GameFixture.Field<object>(engine, "bloodsplatEngine"), "splats");
                Assert.Equal(3, splats.Count);
                // 4.1 seconds more, 5.1 seconds after the hit in all. isCleaning stays false, so
                // the splats went by their own life and not by a sweep.
                for (int i = 0; i < 41; i++)
                {
                    engine.Update(Tenth);
                }
                Assert.False(GameFixture.Field<bool>(engine, "isCleaning"));
                Assert.Empty(splats);
            });
        }

        [Fact]
        public void TheWipersSweepCleansTheSplatsAtItsEnd()
        {
            WithEngine(engine =>
            {
                StartRun(engine);
                HitFatZombie(engine);
                // The list is read once and checked later. These asserts hold only while the splat
                // engine empties this same list rather than swapping in a new one.
                IList splats = GameFixture.Field<IList>(GameFixture.Field<object>(engine, "bloodsplatEngine"), "splats");
                Assert.NotEmpty(splats);
                // One wiper in stock gives the swipe one to spend. The check after the swipe sees
                // it drop to zero.
                PlayerStats.WindshieldCount = 1;

                // A horizontal swipe across a third of the screen calls the wipers.
                int width = fixture.Game.GraphicsDevice.Viewport.Width;
                int height = fixture.Game.GraphicsDevice.Viewport.Height;
                // The touch moves from 0.3 to 0.6 of the width at mid-height: 0.3 of the width
                // sideways, with no vertical change.
                Touch(TouchLocationState.Pressed, new Vector2(width * 0.3f, height * 0.5f));
                Touch(TouchLocationState.Moved, new Vector2(width * 0.6f, height * 0.5f));
                // The frame runs after the press and move but before the release, so it reads the
                // swipe while the finger is still down.
                engine.Update(Frame);
                Touch(TouchLocationState.Released, new Vector2(width * 0.6f, height * 0.5f));

                Assert.Equal(0, PlayerStats.WindshieldCount);
                Assert.True(GameFixture.Field<bool>(engine, "isCleaning"));
                // Half a second in, the splats remain. After ten more tenths (1.5 seconds in all)
                // the sweep is over and the list is empty, so the sweep ends between those two
                // times.
                for (int i = 0; i < 5; i++)
                {
                    engine.Update(Tenth);
                }
                Assert.NotEmpty(splats); // mid-sweep
                for (int i = 0; i < 10; i++)
                {
                    engine.Update(Tenth);
                }
                Assert.False(GameFixture.Field<bool>(engine, "isCleaning"));
                Assert.Empty(splats);
            });
        }

        [Fact]
        public void ATrialRunPastTheLimitShowsTheRemindersAndANewRoadClearsThem()
        {
            WithEngine(false, engine =>
            {
                object ads = GameFixture.Field<object>(engine, "falseAdsManager");
                engine.Distance = GameSettings.TRIAL_MAX_DISTANCE;
                // Up to 20 seconds of game time for the reminders to appear once the distance is
                // at the trial limit.
                Assert.True(UpdateUntil(engine, () => GameFixture.Field<bool>(ads, "isShowing"), 200));
                Assert.True(engine.PauseTriggeredByLimit);

                // The badge moves across the screen.
                float x = GameFixture.Field<float>(ads, "posX");
                engine.Update(Tenth);
                // A smaller posX after one tenth means the badge travels toward the left edge.
                Assert.True(GameFixture.Field<float>(ads, "posX") < x);

                engine.Road = Generator.GetNewRoad();
                // This is checked with no update in between, so assigning Road itself hides the
                // reminders. The next ten seconds must not bring them back.
                Assert.False(GameFixture.Field<bool>(ads, "isShowing"));
                Assert.False(UpdateUntil(engine, () => GameFixture.Field<bool>(ads, "isShowing"), 100));
            });
        }

        [Fact]
        public void AFullGameRunPastTheTrialLimitShowsNoReminders()
        {
            WithEngine(true, engine =>
            {
                engine.Distance = GameSettings.TRIAL_MAX_DISTANCE;
                // Ten seconds at the limit in a full game, with no reminder and no pause.
                Assert.False(UpdateUntil(engine, () => GameFixture.Field<bool>(GameFixture.Field<object>(engine, "falseAdsManager"), "isShowing"), 100));
                Assert.False(engine.PauseTriggeredByLimit);
            });
        }

        [Fact]
        public void TheEndingGoesThroughItsStatesToTheMessageThenInputLeavesIt()
        {
            WithEndingFromRun(game =>
            {
                Ending ending = GameFixture.Field<Ending>(game, "ending");
                var states = new List<EndingState> { ending.State };
                // Only changes are appended, so a state held for many frames appears once. The
                // first entry is the state the ending already had when the run started it. The
                // loop stops at Message or after 25 seconds.
                for (int i = 0; i < 100 && ending.State != EndingState.Message; i++)
                {
                    GameFixture.GameFrame(game, Quarter);
                    if (states[states.Count - 1] != ending.State)
                    {
                        states.Add(ending.State);
                    }
                }
                Assert.Equal(new[] { EndingState.FadeOut, EndingState.Animating, EndingState.Waiting, EndingState.FadeToMessage, EndingState.Message }, states);

                // The message stays up, over the road, until input.
                for (int i = 0; i < 8; i++)
                {
                    GameFixture.GameFrame(game, Quarter);
                }
                Assert.Equal(EndingState.Message, ending.State);
                Assert.Equal(GameScreen.Ending, fixture.Screen);

                Tap(game);
                Assert.Equal(GameScreen.GameOver, fixture.Screen);
            });
        }

        [Fact]
        public void InputBeforeTheEndingsMessageSkipsToIt()
        {
            WithEndingFromRun(game =>
            {
                Ending ending = GameFixture.Field<Ending>(game, "ending");
                // A tenth of a second in, the ending is still fading out. The tap then jumps
                // straight to Message without leaving the Ending screen. Only a second tap reaches
                // GameOver.
                GameFixture.GameFrame(game, Tenth);
                Assert.Equal(EndingState.FadeOut, ending.State);

                Tap(game);
                Assert.Equal(EndingState.Message, ending.State);
                Assert.Equal(GameScreen.Ending, fixture.Screen);

                Tap(game);
                Assert.Equal(GameScreen.GameOver, fixture.Screen);
            });
        }

        // ---- helpers ----

        /// <summary>A fresh Engine built as DeadEndGame.LoadEngine builds it, on the game thread.</summary>
        void WithEngine(Action<Engine> test)
        {
            WithEngine(true, test);
        }

        /// <summary>
        /// The finally block runs even when an assert throws. Later tests in the collection
        /// therefore see IsFullGame as it was and no leftover engine content.
        /// </summary>
        void WithEngine(bool fullGame, Action<Engine> test)
        {
            Assert.True(fixture.RunPastSplash());
            fixture.Run(() =>
            {
                bool wasFullGame = DeadEndGame.IsFullGame;
                var engine = fixture.NewEngine();
                try
                {
                    DeadEndGame.IsFullGame = fullGame;
                    engine.Road = Generator.GetNewRoad();
                    test(engine);
                }
                finally
                {
                    DeadEndGame.IsFullGame = wasFullGame;
                    engine.UnloadContent();
                }
            });
        }

        /// <summary>
        /// Puts the game's own engine on a fresh road in a full-game run and lets it reach the last
        /// distance mission, so that DeadEndGame itself starts the ending.
        /// </summary>
        void WithEndingFromRun(Action<DeadEndGame> test)
        {
            Assert.True(fixture.RunPastSplash());
            fixture.Run(() =>
            {
                var game = fixture.Game;
                bool wasFullGame = DeadEndGame.IsFullGame;
                var engine = GameFixture.Field<Engine>(game, "engine");
                GameScreen screen = fixture.Screen;
                try
                {
                    DeadEndGame.IsFullGame = true;
                    // With Mile4 marked not accomplished and the distance set to MileMission3, one
                    // GameFrame on the Gameplay screen must switch to the Ending screen, as the
                    // assert after it checks.
                    MissionManager.MissionAccomplished[(int)MissionManager.MissionEnum.Mile4] = false;
                    engine.Road = Generator.GetNewRoad();
                    // The screen is set directly through reflection, skipping whatever screens
                    // would lead there.
                    GameFixture.SetField(game, "currentScreen", GameScreen.Gameplay);
                    engine.Distance = MissionManager.MileMission3;
                    GameFixture.GameFrame(game, Frame);
                    Assert.Equal(GameScreen.Ending, fixture.Screen);
                    test(game);
                }
                finally
                {
                    DeadEndGame.IsFullGame = wasFullGame;
                    // The engine is left on a new road rather than the finished one, and the
                    // screen it had before is put back.
                    engine.Road = Generator.GetNewRoad();
                    GameFixture.SetField(game, "currentScreen", screen);
                }
            });
        }

        void StartRun(Engine engine)
        {
            engine.Start();
            // Up to five seconds of game time for hasStarted to become true.
            Assert.True(UpdateUntil(engine, () => GameFixture.Field<bool>(engine, "hasStarted"), 50));
        }

        /// <summary>Puts a fat zombie (always run over, never riding) just ahead of the car, in its lane.</summary>
        internal static void HitFatZombie(Engine engine)
        {
            // lastDelta as a fraction of the internal width gives the lane value that ObjectOnRoad
            // takes.
            float lane = GameFixture.Field<float>(engine, "lastDelta") / engine.InternalResolution.Width;
            float position = engine.PlayerCar.Position + 2;
            // Each segment covers 5 units of position and the index wraps at the road's length.
            // For example, position 12 gives floor(2.4) = 2, and position 503 on a 100-part road
            // gives 100 % 100 = 0.
            int segment = (int)Math.Floor(position / 5) % engine.Road.Parts.Length;
            var zombie = new ObjectOnRoad(position, 0, lane, segment, ObjectOnRoadType.FatZombie1, CarTexSide.Back, false, false);
            GameFixture.Field<List<ObjectOnRoad>>(engine, "roadObjects").Add(zombie);
            engine.Update(Frame);
            // A single frame must remove the zombie from roadObjects.
            Assert.DoesNotContain(zombie, GameFixture.Field<List<ObjectOnRoad>>(engine, "roadObjects"));
        }

        static bool UpdateUntil(Engine engine, Func<bool> condition, int tenths)
        {
            // The condition is checked before each update, so one already true costs no update.
            // The final check also counts a condition that becomes true on the last allowed
            // update; for example, 50 tenths allow at most five seconds.
            for (int i = 0; i < tenths && !condition(); i++)
            {
                engine.Update(Tenth);
            }
            return condition();
        }

        static IList Particles(Engine engine, string emitter)
        {
            return GameFixture.Field<IList>(GameFixture.Field<object>(engine, emitter), "particles");
        }

        static bool AllFalling(IList particles)
        {
            foreach (object particle in particles)
            {
                // Zero counts as not falling. An empty list gives true, which is why the caller
                // also requires a count above zero.
                if (GameFixture.Field<Vector2>(particle, "Velocity").Y <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>A finger's tap in the middle of the screen, then the frame that reads it.</summary>
        static void Tap(DeadEndGame game)
        {
            // This uses integer division: a width of 801 gives 400.
            var middle = new Vector2(game.GraphicsDevice.Viewport.Width / 2, game.GraphicsDevice.Viewport.Height / 2);
            // Press and release are both queued before the one frame, so that frame sees a whole
            // tap.
            Touch(TouchLocationState.Pressed, middle);
            Touch(TouchLocationState.Released, middle);
            GameFixture.GameFrame(game, Frame);
        }

        /// <summary>Feeds a touch to MonoGame's touch panel, where the platform feeds the finger (or the mouse).</summary>
        static void Touch(TouchLocationState state, Vector2 position)
        {
            // The same id goes with every event, so the panel joins press, move and release into
            // one touch. This is the three-argument AddEvent overload.
            typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null)
                .Invoke(null, new object[] { 77, state, position });
        }
    }
}
