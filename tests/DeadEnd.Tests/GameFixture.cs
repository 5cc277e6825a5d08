using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeadEnd.Tests
{
    /// <summary>
    /// One DeadEndGame for the whole test run, created as DeadEndActivity creates it, on a thread of
    /// its own (MonoGame's GL context belongs to the thread that made it). Tests hand it work with Run.
    /// The saved game and preferences go to a fresh folder that stands for the user's home.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public static readonly string Home = Directory.CreateTempSubdirectory("deadend-home").FullName;

        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;

        public DeadEndActivity Activity { get; private set; }
        public DeadEndGame Game { get; private set; }

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("HOME", Home);
            thread = new Thread(() =>
            {
                foreach (var action in work.GetConsumingEnumerable())
                {
                    action();
                }
            });
            thread.Start();
            Run(() =>
            {
                Activity = new DeadEndActivity();
                GameState.PlayerStats.LoadStats();
                GameState.PlayerStats.SaveStats();
                Microsoft.Xna.Framework.Game.Activity = Activity;
                Game = new DeadEndGame();
                Activity.Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
                Activity.SetContentView(Game.Window);
            });
        }

        public void Run(Action action)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                throw new AggregateException(error);
            }
        }

        public T Run<T>(Func<T> func)
        {
            T result = default(T);
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>Reads a private field of the game's code, as a test sees the state it sets.</summary>
        public static T Field<T>(object owner, string name)
        {
            var type = owner as Type ?? owner.GetType();
            var flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static;
            return (T)type.GetField(name, flags).GetValue(owner is Type ? null : owner);
        }

        /// <summary>Sets a private field of the game's code, where the player's input or chance would set it.</summary>
        public static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(owner, value);
        }

        /// <summary>Runs the game frame by frame until the condition holds, at most the given number of frames.</summary>
        public bool RunFramesUntil(Func<bool> condition, int maxFrames)
        {
            return Run(() =>
            {
                for (int i = 0; i < maxFrames && !condition(); i++)
                {
                    Game.RunOneFrame();
                }
                return condition();
            });
        }

        /// <summary>A new Engine, built as DeadEndGame.LoadEngine builds it. Call it inside Run.</summary>
        public RoadEngine.Engine NewEngine()
        {
            return new RoadEngine.Engine(Field<Microsoft.Xna.Framework.Graphics.SpriteBatch>(Game, "spriteBatch"), Game.GraphicsDevice.Viewport, Game.Content, Game.GraphicsDevice, PlayerIndex.One);
        }

        public GameScreen Screen
        {
            get { return Field<GameScreen>(Game, "currentScreen"); }
        }

        /// <summary>Puts a gesture in MonoGame's queue, where TouchPanel.ReadGesture takes it from.</summary>
        public static void Gesture(GestureType type, Vector2 position, Vector2 delta)
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance;
            var window = (GameWindow)typeof(TouchPanel).GetField("PrimaryWindow", flags).GetValue(null);
            var state = typeof(GameWindow).GetField("TouchPanelState", flags).GetValue(window);
            var list = state.GetType().GetField("GestureList", flags).GetValue(state);
            ((Queue<GestureSample>)list).Enqueue(new GestureSample(type, TimeSpan.Zero, position, Vector2.Zero, delta, Vector2.Zero));
        }

        /// <summary>A finger's tap at a point of the screen, in pixels, then the frame that reads it.</summary>
        public void Tap(float x, float y)
        {
            Run(() =>
            {
                Gesture(GestureType.Tap, new Vector2(x, y), Vector2.Zero);
                Game.RunOneFrame();
            });
        }

        /// <summary>
        /// A key held down for one 1/60 s frame, then let go for the next, as the keyboard gives it.
        /// (RunOneFrame may update more than once to catch up, and so see the key down twice.)
        /// </summary>
        public void Press(Keys key)
        {
            var keys = Field<List<Keys>>(typeof(Keyboard), "_keys");
            var frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
            Run(() =>
            {
                keys.Add(key);
                try { GameFrame(Game, frame); }
                finally { keys.Remove(key); }
                GameFrame(Game, frame);
            });
        }

        /// <summary>One game update and draw with the given frame time, as the game loop runs them.</summary>
        public static void GameFrame(DeadEndGame game, GameTime time)
        {
            typeof(DeadEndGame).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, new object[] { time });
            typeof(DeadEndGame).GetMethod("Draw", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, new object[] { time });
        }

        /// <summary>Runs the game from wherever it is until its splash and loading are over.</summary>
        public bool RunPastSplash()
        {
            return RunFramesUntil(() => Screen != GameScreen.SplashLoading, 2000);
        }

        /// <summary>Puts the game on its main menu, past the splash, from whatever screen a test left.</summary>
        public void ToMainMenu()
        {
            Assert.True(RunPastSplash());
            if (Screen != GameScreen.MainMenu)
            {
                Run(() => SetField(Game, "currentScreen", GameScreen.MainMenu));
            }
        }

        /// <summary>Runs the action with the console captured, and returns what it printed.</summary>
        public static string Printed(Action action)
        {
            var previous = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { action(); }
            finally { Console.SetOut(previous); }
            return output.ToString();
        }

        public void Dispose()
        {
            Run(() => Game.Dispose());
            work.CompleteAdding();
            thread.Join();
            Directory.Delete(Home, true);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
