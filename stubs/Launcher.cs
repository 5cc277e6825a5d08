// Stand-in for the host launcher: it does Android's part in starting the game and no more. The
// mouse stands in for the finger. It starts the activity marked MainLauncher (the game runs inside
// OnCreate until it exits), then takes it through OnStart, OnStop and OnDestroy.
// Host actions, as adb shell would give them:
//   --ringer normal|vibrate|silent  sets the ringer mode and tells the receiver registered for it
//   --broadcast NAME                delivers one broadcast to that receiver (deadend.NotificationReceiver) and exits
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Media;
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

            TouchPanel.EnableMouseTouchPoint = true;
            TouchPanel.EnableMouseGestures = true;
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
}
