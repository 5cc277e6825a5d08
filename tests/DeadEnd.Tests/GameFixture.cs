using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Android.Views;
using Microsoft.Xna.Framework;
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

        /// <summary>Runs the game from wherever it is until its splash and loading are over.</summary>
        public bool RunPastSplash()
        {
            return RunFramesUntil(() => Field<GameScreen>(Game, "currentScreen") != GameScreen.SplashLoading, 2000);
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
