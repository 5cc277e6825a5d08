// Stand-in for the host launcher: it does Android's part in starting the game and no more. It
// starts the activity marked MainLauncher (the game runs inside OnCreate until it exits), then
// takes it through OnStart, OnStop and OnDestroy.
// Host actions, as adb shell would give them:
//   --ringer normal|vibrate|silent  sets the ringer mode and tells the receiver registered for it
//   --broadcast NAME                delivers one broadcast to that receiver (deadend.NotificationReceiver) and exits
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Host
{
    public static class Launcher
    {
        public static void Main(string[] args)
        {
            var context = new Context();
            int ringer = Array.IndexOf(args, "--ringer");
            if (ringer >= 0)
            {
                var audioManager = (AudioManager)context.GetSystemService(Context.AudioService);
                audioManager.RingerMode = Enum.Parse<RingerMode>(args[ringer + 1], true);
                Deliver(context, ReceiverFor(AudioManager.RingerModeChangedAction), new Intent(AudioManager.RingerModeChangedAction));
            }
            int broadcast = Array.IndexOf(args, "--broadcast");
            if (broadcast >= 0)
            {
                var receiver = Java.Lang.Class.ForName(args[broadcast + 1]).Type;
                if (receiver.GetCustomAttribute<BroadcastReceiverAttribute>() == null)
                {
                    throw new ArgumentException(args[broadcast + 1] + " is not a registered receiver");
                }
                Deliver(context, receiver, new Intent(context, Java.Lang.Class.ForName(args[broadcast + 1])));
                return;
            }

            var activityType = typeof(Launcher).Assembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformStop();
            activity.PerformDestroy();
        }

        static Type ReceiverFor(string action)
        {
            return typeof(Launcher).Assembly.GetTypes().Single(t => t.GetCustomAttribute<BroadcastReceiverAttribute>() != null
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));
        }

        static void Deliver(Context context, Type receiver, Intent intent)
        {
            ((BroadcastReceiver)Activator.CreateInstance(receiver)).OnReceive(context, intent);
        }
    }

    /// <summary>
    /// The finger on the game's view: the mouse stands in for it. MonoGame DesktopGL has the
    /// switches for a mouse finger but feeds no mouse to the touch panel, so this does, each frame.
    /// </summary>
    public class MouseFinger : GameComponent
    {
        static readonly MethodInfo addEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) });
        bool down;

        MouseFinger(Game game) : base(game) { }

        public static void Attach()
        {
            var game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            game.Components.Add(new MouseFinger(game));
            TouchPanel.EnableMouseTouchPoint = true;
            TouchPanel.EnableMouseGestures = true;
        }

        public override void Update(GameTime gameTime)
        {
            var mouse = Mouse.GetState();
            bool pressed = mouse.LeftButton == ButtonState.Pressed;
            if (pressed || down)
            {
                var state = !pressed ? TouchLocationState.Released : down ? TouchLocationState.Moved : TouchLocationState.Pressed;
                addEvent.Invoke(null, new object[] { 0, state, new Vector2(mouse.X, mouse.Y), true });
            }
            down = pressed;
        }
    }
}
