/*
 * Drives a real Engine frame by frame on the fixture's game thread, always Update then Draw, and
 * checks driving, steering, combos, traps, zombies on the car, the booster, deaths, the tape, mile
 * missions, road generation and hummer motion. InRun builds the engine, gives it an emptied road,
 * optionally starts it, runs the test body and then ends the run. Tests place their own objects on
 * the road, hold keys through Keyboard's private key list, and pin chance by swapping the engine's
 * "random" field for Random subclasses. Engine, PlayerStats and MissionManager keep static state,
 * so tests that change it save it and restore it in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DeadEnd.GameState;
using DeadEnd.RoadEngine;
using DeadEnd.RoadGenerator;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace DeadEnd.Tests
{
    /// <summary>
    /// A run through the Engine as DeadEndGame builds it (LoadEngine) and starts it (StartGame),
    /// driven frame by frame as the Gameplay screen drives it: Update, then Draw.
    /// </summary>
    [Collection("Game")]
    public class EngineTests
    {
        /// <summary>
        /// Position units per road part: CarSegment divides the car's Position by it and Place puts
        /// an object at segment * 5, so a car at Position 412 is on segment 82.
        /// </summary>
        const int SegmentSize = 5;
        /// <summary>
        /// Every Update gets a fixed 1/60 s elapsed time, so 60 frames are one second of game time
        /// whatever the real clock does.
        /// </summary>
        static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));

        /// <summary>
        /// Shared by every test in the "Game" collection; it owns the game thread that InRun hands
        /// its work to.
        /// </summary>
        readonly GameFixture fixture;

        public EngineTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void StartBeginsTheRunAndTheCarDrivesForwardAddingDistance()
        {
            // Run unstarted so the first 30 frames can show that no distance builds up before
            // Start.
            InRun(engine =>
            {
                Frames(engine, 30);
                Assert.Equal(0f, engine.Distance);

                engine.Start();
                // Start alone is not enough: the run only counts as begun once the engine's
                // hasStarted flag turns on, within 200 frames.
                Assert.True(RunUntilStarted(engine));
                Frames(engine, 120);

                Assert.True(engine.PlayerCar.Speed > 3f);
                Assert.True(engine.Distance > 0.05f);
                Assert.True(engine.PlayerCar.Position > 10f + 400f);
            }, start: false);
        }

        [Fact]
        public void TheArrowKeySteersTheCarAcrossTheRoadOntoTheGrassWhichWearsTheTires()
        {
            InRun(engine =>
            {
                float startX = engine.PlayerCar.PosX;
                // Keyboard reports every key in this private list as down, so Left stays held
                // every frame until the finally block removes it, even when an assertion fails.
                var keys = GameFixture.Field<List<Keys>>(typeof(Keyboard), "_keys");
                keys.Add(Keys.Left);
                try
                {
                    Frames(engine, 30);
                    // Half a second of Left must move the car more than 100 units to the left.
                    Assert.True(engine.PlayerCar.PosX < startX - 100, "the Left key does not steer the car");
                    Assert.Equal(PlayerStats.MaxTireLife, PlayerStats.TireLife);

                    // The tires must still be full at the very frame the car leaves the road, so
                    // wear only starts off the road.
                    Assert.True(Frames(engine, 400, () => OffRoad(engine)), "the car never leaves the road");
                    Assert.Equal(PlayerStats.MaxTireLife, PlayerStats.TireLife);
                    Frames(engine, 60);
                }
                finally
                {
                    keys.Remove(Keys.Left);
                }

                Assert.True(OffRoad(engine));
                // One more second on the grass costs between 0.09 and 0.11 of tire life, about 0.1
                // per second.
                Assert.InRange(PlayerStats.TireLife, PlayerStats.MaxTireLife - 0.11f, PlayerStats.MaxTireLife - 0.09f);
                Assert.True(engine.PlayerCar.Speed < engine.PlayerCar.MaxSpeed);
                Assert.False(engine.GameOver);
            });
        }

        [Fact]
        public void ZombiesHitInARowMakeACombo_WhoseMultipliedPayoutReachesTheScoreOnceItBreaks()
        {
            InRun(engine =>
            {
                // Always run the zombie over: none jumps on the car (a 10% draw otherwise).
                GameFixture.SetField(engine, "random", new NoZombieOnCar());
                // Both zombies go on consecutive parts, 8 and 9 ahead of the car, in its lane, so
                // the second kill extends the same streak.
                int segment = CarSegment(engine);
                Place(engine, segment + 8, ObjectOnRoadType.Zombie1, CarTexSide.Back);
                Place(engine, segment + 9, ObjectOnRoadType.Zombie1, CarTexSide.TurningLeft);
                var score = GameFixture.Field<ScoreManager>(engine, "scoreManager");
                var combo = GameFixture.Field<ComboManager>(engine, "comboManager");

                // Once the car is past segment + 12 it has passed both zombies; their parts must
                // be empty and the score still 0, because the payout only comes when the combo
                // breaks.
                Assert.True(Frames(engine, 60, () => engine.PlayerCar.Position > (segment + 12) * SegmentSize));
                Assert.Null(engine.Road.Parts[segment + 8].ObjectOnRoad);
                Assert.Null(engine.Road.Parts[segment + 9].ObjectOnRoad);
                Assert.Equal(0u, score.GetScore());

                // The combo breaks 2 s after the last kill; its dollars then fly to the score.
                Assert.True(Frames(engine, 240, () => score.GetScore() > 0));
                // A further second lets the payout finish reaching the score before it is read.
                Frames(engine, 60);
                Assert.Equal(2u, combo.GetTotalKill());
                Assert.Equal(2u, combo.GetBestCombo());
                // Two kills at a multiplier of 2 give 2 * 2 = 4 times the single zombie score.
                Assert.Equal(2 * 2 * GameSettings.SCORE_PER_SINGLE_ZOMBIE, score.GetScore());
            });
        }

        [Fact]
        public void AStreakShowsTheArtworkOfItsMultiplier_TenCellsPastItsEndOfComboArtwork()
        {
            InRun(engine =>
            {
                var combo = GameFixture.Field<ComboManager>(engine, "comboManager");
                var device = fixture.Game.GraphicsDevice;
                // An atlas whose 256x128 cells, four a row, are each red by 8 times their index.
                var atlas = new Texture2D(device, 1024, 1024);
                // Pixel p lies at column p % 1024 and row p / 1024, so its cell is column / 256 +
                // (row / 128) * 4; pixel (300, 200) is in cell 1 + 4 = 5, red 40, and the highest
                // cell, 31, gives red 248.
                atlas.SetData(Enumerable.Range(0, 1024 * 1024).Select(p => new Color((p % 1024 / 256 + p / 1024 / 128 * 4) * 8, 0, 0)).ToArray());
                GameFixture.SetField(combo, "_texture", atlas);
                for (int kill = 0; kill < 3; kill++)
                {
                    // Three kills build a streak of 3 without a run being started.
                    combo.AddCombo(false);
                }

                // Draws into an offscreen target the size of the viewport so the drawn pixels can
                // be read back.
                var target = new RenderTarget2D(device, device.Viewport.Width, device.Viewport.Height);
                device.SetRenderTarget(target);
                var batch = new SpriteBatch(device);
                // Opaque blending and point sampling keep each cell's red exact, with no mixing of
                // neighbouring cells at the edges.
                batch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.PointClamp, null, null);
                combo.Draw(batch);
                batch.End();
                device.SetRenderTarget(null);

                var dest = GameFixture.Field<Rectangle>(combo, "_dest");
                var pixel = new Color[1];
                // Samples one pixel an eighth inside the bottom-left corner of where the combo was
                // drawn; its red divided by 8 is the atlas cell shown.
                target.GetData(0, new Rectangle(dest.X + dest.Width / 8, dest.Bottom - dest.Height / 8, 1, 1), pixel, 0, 1);
                // A streak of 3 must show cell 3 - 2 + 10 = 11.
                Assert.Equal(3 - 2 + 10, pixel[0].R / 8);
                // Ends the streak built above before InRun tears down the engine.
                combo.BreakCombo();
            }, start: false);
        }

        [Fact]
        public void ATrapHurtsTheTiresOrTheShieldAsItsSideSays_OncePerTrap()
        {
            InRun(engine =>
            {
                int segment = CarSegment(engine);
                Place(engine, segment + 8, ObjectOnRoadType.Traps1, CarTexSide.Back);          // harrows: tires
                Place(engine, segment + 12, ObjectOnRoadType.Traps1, CarTexSide.TurningLeft);  // hole: tires
                Place(engine, segment + 16, ObjectOnRoadType.Traps1, CarTexSide.TurningRight); // wreck: shield

                // Up to 90 frames to get past segment + 20, beyond all three traps, so any
                // repeated hit would show in the totals.
                Assert.True(Frames(engine, 90, () => engine.PlayerCar.Position > (segment + 20) * SegmentSize));

                // Each tire trap is counted once: full life less the harrows and the hole, to
                // three decimals.
                Assert.Equal(PlayerStats.MaxTireLife - GameSettings.DAMAGE_TRAP_HARROWS - GameSettings.DAMAGE_TRAP_HOLE, PlayerStats.TireLife, 3);
                Assert.Equal(PlayerStats.MaxShieldLife - GameSettings.DAMAGE_TRAP_WRECK, PlayerStats.ShieldLife, 3);
            });
        }

        [Fact]
        public void AZombieRidingTheCarForASecondTakesLessThanAThirdOfANewShield()
        {
            InRun(engine =>
            {
                // The zombie hit draws a jump onto the car (a 10% draw).
                GameFixture.SetField(engine, "random", new ZombieOnCar());
                int segment = CarSegment(engine);
                Place(engine, segment + 8, ObjectOnRoadType.Zombie1, CarTexSide.Back);
                // With the draw pinned to 0.0, the zombie hit must set hasZombieOnCar within a
                // second.
                Assert.True(Frames(engine, 60, () => GameFixture.Field<bool>(engine, "hasZombieOnCar")));

                Frames(engine, 60);
                Assert.True(GameFixture.Field<bool>(engine, "hasZombieOnCar"));
                // A second of riding costs at least one DAMAGE_ZOMBIE_ON_CAR and at most a third
                // of a full shield.
                Assert.InRange(PlayerStats.ShieldLife, PlayerStats.MaxShieldLife * 2 / 3, PlayerStats.MaxShieldLife - GameSettings.DAMAGE_ZOMBIE_ON_CAR);
                Assert.False(engine.GameOver);
            });
        }

        [Fact]
        public void NoZombieJumpsOnABoostedCar_OnceTheBoosterIsSpentOneCanAgain()
        {
            InRun(engine =>
            {
                GameFixture.SetField(engine, "random", new ZombieOnCar());
                // One booster, fired by holding C for a single frame, must set currentBoosterTime
                // above 0.
                PlayerStats.BoosterCount = 1;
                Press(engine, Keys.C);
                Assert.True(GameFixture.Field<float>(engine, "currentBoosterTime") > 0);

                int segment = CarSegment(engine);
                Place(engine, segment + 8, ObjectOnRoadType.Zombie1, CarTexSide.Back);
                // The random field still forces a jump, so only the booster can keep the zombie
                // off the car here.
                Assert.True(Frames(engine, 60, () => engine.PlayerCar.Position > (segment + 10) * SegmentSize));
                Assert.False(GameFixture.Field<bool>(engine, "hasZombieOnCar"), "a zombie jumped on the boosted car");

                // Waits up to three seconds for the booster to run out, then places a new zombie
                // ahead of wherever the car is now.
                Assert.True(Frames(engine, 180, () => GameFixture.Field<float>(engine, "currentBoosterTime") <= 0));
                segment = CarSegment(engine);
                Place(engine, segment + 8, ObjectOnRoadType.Zombie1, CarTexSide.Back);
                Assert.True(Frames(engine, 60, () => GameFixture.Field<bool>(engine, "hasZombieOnCar")), "no zombie jumps on once the booster is spent");
            });
        }

        [Fact]
        public void FlatTiresEndTheRunWithDeathStyle1_ABrokenShieldWithDeathStyle2()
        {
            InRun(engine =>
            {
                // One frame with no tire life ends the run with DeathStyle 1.
                PlayerStats.TireLife = 0;
                Frames(engine, 1);
                Assert.True(engine.GameOver);
                Assert.Equal(1, GameFixture.Field<int>(engine, "DeathStyle"));

                // A fresh empty road before the same engine starts a second run, in which a broken
                // shield must give DeathStyle 2.
                engine.Road = EmptyRoad();
                engine.Start();
                Assert.True(RunUntilStarted(engine));
                Assert.False(engine.GameOver);
                PlayerStats.ShieldLife = 0;
                Frames(engine, 1);
                Assert.True(engine.GameOver);
                Assert.Equal(2, GameFixture.Field<int>(engine, "DeathStyle"));
            });
        }

        [Fact]
        public void TheTapeFillsTheRoadAheadWithZombies()
        {
            // These statics are saved and restored because other tests share them; InRun only
            // resets IsTapeActive at its start.
            bool fullGame = DeadEndGame.IsFullGame;
            int tapes = MissionManager.TapeAvailable;
            bool golden = MissionManager.GoldenTape;
            try
            {
                // A full game with one plain tape, so Enter has a tape to use.
                DeadEndGame.IsFullGame = true;
                MissionManager.GoldenTape = false;
                MissionManager.TapeAvailable = 1;
                InRun(engine =>
                {
                    Press(engine, Keys.Enter);

                    // DepthOfField (30) segments ahead of the car, 600 parts: two in three hold a zombie.
                    int first = CarSegment(engine) + 30;
                    var parts = engine.Road.Parts;
                    // Exactly 400 of the 600 parts must hold a Zombie1 or a FatZombie1.
                    Assert.Equal(400, Enumerable.Range(first, 600).Count(i => parts[i].ObjectOnRoad != null
                        && (parts[i].ObjectOnRoad.Type == ObjectOnRoadType.Zombie1 || parts[i].ObjectOnRoad.Type == ObjectOnRoadType.FatZombie1)));
                    Assert.Null(parts[first + 2].ObjectOnRoad);
                    // Using the tape takes it from the count.
                    Assert.Equal(0, MissionManager.TapeAvailable);

                    Frames(engine, 1);
                    // The tape counts as active once a frame has run after the press.
                    Assert.True(Engine.IsTapeActive);

                    // Once the tape has played out, the next one goes in.
                    GameFixture.SetField(engine, "random", new NoZombieOnCar());
                    // The road ahead is now full of zombies, so jumps are pinned off; the tape
                    // gets up to 13 seconds to play out without ending the run.
                    Assert.True(Frames(engine, 13 * 60, () => !Engine.IsTapeActive));
                    Assert.False(engine.GameOver);
                    MissionManager.TapeAvailable = 1;
                    // A second tape must be taken now that the first is no longer active.
                    Press(engine, Keys.Enter);
                    Assert.Equal(0, MissionManager.TapeAvailable);
                });
            }
            finally
            {
                DeadEndGame.IsFullGame = fullGame;
                MissionManager.TapeAvailable = tapes;
                MissionManager.GoldenTape = golden;
                Engine.IsTapeActive = false;
            }
        }

        [Fact]
        public void TheMileMissionsAreValidatedAtTheirDistances_AndMile10EndsTheRunWithTheEnding()
        {
            // The mission flags are copied so the finally block can put them back after the test
            // clears them.
            var missions = (bool[])MissionManager.MissionAccomplished.Clone();
            int tapes = MissionManager.TapeAvailable;
            bool golden = MissionManager.GoldenTape;
            try
            {
                Array.Clear(MissionManager.MissionAccomplished);
                InRun(engine =>
                {
                    // Each mile threshold with the mission ids it must accomplish; MileMission3
                    // accomplishes both 1 and 5.
                    var steps = new[]
                    {
                        (MissionManager.MileMission1, new[] { 3 }),
                        (MissionManager.MileMission2, new[] { 4 }),
                        (MissionManager.MileMission3, new[] { 1, 5 }),
                    };
                    // Skips ahead of the drive: the run's distance and the HUD's, which the end of
                    // the run reports, stay equal, as driving keeps them.
                    var hud = GameFixture.Field<ScoreManager>(engine, "scoreManager");
                    foreach (var (miles, ids) in steps)
                    {
                        // Adds only the difference to the HUD so its distance and engine.Distance
                        // both land 0.01 mile short of the threshold.
                        hud.AddDistance(miles - 0.01f - engine.Distance);
                        engine.Distance = miles - 0.01f;
                        Frames(engine, 1);
                        // A frame just short of the threshold must leave its missions
                        // unaccomplished.
                        Assert.All(ids, id => Assert.False(MissionManager.MissionAccomplished[id], $"mission {id} before {miles} miles"));
                        Assert.False(engine.GameOver);
                        // The car then drives at most 30 frames to cross the threshold.
                        Assert.True(Frames(engine, 30, () => engine.Distance >= miles));
                        Assert.All(ids, id => Assert.True(MissionManager.MissionAccomplished[id], $"mission {id} at {miles} miles"));
                    }

                    Assert.True(engine.GameOver);
                    Assert.True(engine.DisplayEnding);
                    // The run ends at the last threshold, to two decimals, and shows the ending.
                    Assert.Equal(MissionManager.MileMission3, engine.Distance, 2);

                    // A later run goes on past mile 10, and mile 62 ends it once.
                    engine.Road = EmptyRoad();
                    engine.Start();
                    Assert.True(RunUntilStarted(engine));
                    // Counts every Next(min, max) call on the engine's random from here on;
                    // exactly one is expected across the game over and the 30 frames after it.
                    var deaths = new CountedDeaths();
                    GameFixture.SetField(engine, "random", deaths);
                    hud.AddDistance(61.99f - engine.Distance);
                    engine.Distance = 61.99f;
                    Assert.True(Frames(engine, 30, () => engine.GameOver));
                    Frames(engine, 30);
                    Assert.Equal(1, deaths.Count);
                }, tiltToTurn: true);
            }
            finally
            {
                Array.Copy(missions, MissionManager.MissionAccomplished, missions.Length);
                MissionManager.TapeAvailable = tapes;
                MissionManager.GoldenTape = golden;
            }
        }

        [Fact]
        public void ANewRoadHasItsLengthWidthsAndTwoOpeningZombies_AndNothingPastItsEnd()
        {
            // Ten roads, so one lucky generation cannot pass the checks.
            for (int n = 0; n < 10; n++)
            {
                var parts = Generator.GetNewRoad().Parts;

                // 500 * 250 = 125000 parts: width 3 up to part 3999, narrower from part 4000, and
                // 0.7 from part 40250 to the end.
                Assert.Equal(500 * 250, parts.Length);
                Assert.Equal(3f, parts[0].Size);
                Assert.Equal(3f, parts[3999].Size);
                Assert.True(parts[4000].Size < 3f);
                Assert.Equal(0.7f, parts[40250].Size, 2);
                Assert.Equal(0.7f, parts[parts.Length - 1].Size, 2);
                for (int i = 1; i < parts.Length; i++)
                {
                    // Width never grows from one part to the next.
                    Assert.True(parts[i].Size <= parts[i - 1].Size, $"part {i} is wider than the one before");
                    // Each object sits on the part that holds it, where Engine frees it from.
                    if (parts[i].ObjectOnRoad != null)
                    {
                        Assert.Equal(i, parts[i].ObjectOnRoad.PreviousSegment);
                        // Position is the part index times SegmentSize, as Place also builds it.
                        Assert.Equal(i * SegmentSize, parts[i].ObjectOnRoad.Position);
                    }
                }

                // Part 50 holds a standing zombie in the centre of the road; part 10 holds one at
                // the left edge with the Jump1 sprite on its left.
                var middle = parts[50].ObjectOnRoad;
                Assert.Contains(middle.Type, new[] { ObjectOnRoadType.Zombie1, ObjectOnRoadType.FatZombie1 });
                Assert.Equal(0f, middle.PosX);
                Assert.Equal(0f, middle.Speed);
                var left = parts[10].ObjectOnRoad;
                Assert.Contains(left.Type, new[] { ObjectOnRoadType.Zombie1, ObjectOnRoadType.FatZombie1 });
                Assert.Equal(-1f, left.PosX);
                Assert.Equal((int)SpriteFrame.Jump1, parts[10].LeftSprite.Value.Id);
            }
        }

        [Fact]
        public void AHummerWeavesToTheMirroredLaneAndBack_NeverFurtherOut()
        {
            // Starts 0.4 from the centre, the argument in which Place passes the lane.
            var hummer = new ObjectOnRoad(0, 0, 0.4f, 0, ObjectOnRoadType.Hummer1, CarTexSide.Back, true, true);
            float widest = 0;
            // 3600 steps of 1/60 s make one minute of animation; the widest offset must reach 0.4
            // and never go past it by more than 1e-5.
            for (int i = 0; i < 60 * 60; i++)
            {
                hummer.Animate(1 / 60f);
                widest = Math.Max(widest, Math.Abs(hummer.PosX));
            }
            Assert.InRange(widest, 0.4f, 0.4f + 1e-5f);
        }

        // ---- helpers ----

        /// <summary>
        /// Builds an Engine on the game thread as LoadEngine does, gives it a generated road with
        /// its objects and enemy markers removed (the tests place their own), starts it as
        /// StartGame does and runs the start sequence; then ends the run.
        /// </summary>
        void InRun(Action<Engine> test, bool start = true, bool tiltToTurn = false)
        {
            // Called before fixture.Run because it calls Run itself: a nested Run would wait on
            // the very thread that runs it.
            Assert.True(fixture.RunPastSplash());
            // Everything below runs on the game thread; a failed assertion there is caught by Run
            // and rethrown on the test thread as an AggregateException.
            fixture.Run(() =>
            {
                // Touch gestures and the tilt setting are saved here and put back in the finally
                // block.
                var gestures = TouchPanel.EnabledGestures;
                bool tilt = PlayerStats.TiltToTurn;
                PlayerStats.TiltToTurn = tiltToTurn;
                // Cleared in case an earlier test left the tape active.
                Engine.IsTapeActive = false;
                var engine = fixture.NewEngine();
                try
                {
                    engine.Road = EmptyRoad();
                    if (start)
                    {
                        engine.Start();
                        Assert.True(RunUntilStarted(engine));
                    }
                    test(engine);
                }
                finally
                {
                    // A run the test did not end is ended here, so UnloadContent never sees a live
                    // run.
                    if (!engine.GameOver)
                    {
                        engine.DoGameOver(true);
                    }
                    engine.UnloadContent();
                    TouchPanel.EnabledGestures = gestures;
                    PlayerStats.TiltToTurn = tilt;
                }
            });
        }

        static Road EmptyRoad()
        {
            var road = Generator.GetNewRoad();
            for (int i = 0; i < road.Parts.Length; i++)
            {
                road.Parts[i].ObjectOnRoad = null;
                road.Parts[i].SuperposedObject = null;
                // A value of -1 here, like the nulls above, clears the road; tests place every
                // object themselves.
                road.Parts[i].EnnemiesToPop = -1;
            }
            return road;
        }

        static bool RunUntilStarted(Engine engine)
        {
            // Up to 200 frames, about 3.3 s of game time, for the start sequence to finish.
            return Frames(engine, 200, () => GameFixture.Field<bool>(engine, "hasStarted"));
        }

        /// <summary>One frame as the Gameplay screen runs it: Update, then Draw.</summary>
        static int Frames(Engine engine, int count)
        {
            for (int i = 0; i < count; i++)
            {
                engine.Update(Frame);
                engine.Draw((float)Frame.ElapsedGameTime.TotalSeconds);
            }
            return count;
        }

        /// <summary>One frame with the key held down, as the keyboard gives a press.</summary>
        static void Press(Engine engine, Keys key)
        {
            // The key is held for exactly one frame and removed in finally, even if that frame
            // throws.
            var keys = GameFixture.Field<List<Keys>>(typeof(Keyboard), "_keys");
            keys.Add(key);
            try { Frames(engine, 1); }
            finally { keys.Remove(key); }
        }

        static bool Frames(Engine engine, int max, Func<bool> until)
        {
            // The condition is checked before each frame, so a condition that already holds runs
            // no frames; the final check gives the result once max frames are used up.
            for (int i = 0; i < max && !until(); i++)
            {
                Frames(engine, 1);
            }
            return until();
        }

        static int CarSegment(Engine engine)
        {
            // Floor keeps a car between parts on the part it has reached: Position 27 gives
            // segment 5.
            return (int)Math.Floor(engine.PlayerCar.Position / SegmentSize);
        }

        /// <summary>Whether the car is beyond the road's edge, as Update judges it.</summary>
        static bool OffRoad(Engine engine)
        {
            // The edge lies at half the width times lastSize: with a width of 800 and lastSize
            // 1.5, a lastDelta beyond ±600 is off the road.
            return Math.Abs(GameFixture.Field<float>(engine, "lastDelta")) > engine.InternalResolution.Width / 2 * GameFixture.Field<float>(engine, "lastSize");
        }

        /// <summary>Puts a standing object on a part, in the car's lane.</summary>
        static void Place(Engine engine, int segment, ObjectOnRoadType type, CarTexSide side)
        {
            // The car's offset as a fraction of the width, so lastDelta -200 on an 800-wide
            // resolution gives a lane of -0.25.
            float lane = GameFixture.Field<float>(engine, "lastDelta") / engine.InternalResolution.Width;
            // PreviousSegment is the part itself and Position is segment * SegmentSize, which the
            // road test requires of every object.
            engine.Road.Parts[segment].ObjectOnRoad = new ObjectOnRoad(segment * SegmentSize, 0f, lane, segment, type, side, false, false);
        }

        sealed class NoZombieOnCar : Random
        {
            /// <summary>
            /// 0.99 is never below the 10% jump draw, so a hit zombie is always run over.
            /// </summary>
            public override double NextDouble() => 0.99;
        }

        sealed class ZombieOnCar : Random
        {
            /// <summary>
            /// 0.0 always falls inside the 10% jump draw.
            /// </summary>
            public override double NextDouble() => 0.0;
        }

        /// <summary>Counts the death styles drawn: one for each game over that draws one.</summary>
        sealed class CountedDeaths : Random
        {
            public int Count;

            public override int Next(int minValue, int maxValue)
            {
                Count++;
                // Returns a real draw, so only the count is changed, not the death style drawn.
                return base.Next(minValue, maxValue);
            }
        }
    }
}
