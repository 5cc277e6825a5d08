// Stand-in for Android, the host that the game runs in on a phone (Android.App, Android.Content,
// Android.Content.PM, Android.Content.Res, Android.OS, Android.Views, Android.Media, Android.Net).
// Only the members that the game's code calls. What a phone user would see or feel (vibration, a
// notification, an alarm, an opened link or share sheet, a dialog) is printed as one console line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Android.App
{
    public enum LaunchMode { SingleTop = 1 }

    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label, Icon, Theme;
        public bool MainLauncher, AlwaysRetainTaskState;
        public LaunchMode LaunchMode;
        public Content.PM.ScreenOrientation ScreenOrientation;
        public Content.PM.ConfigChanges ConfigurationChanges;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public string[] Actions;
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
    }

    public class Activity : Content.Context
    {
        public Views.Window Window { get; } = new Views.Window();
        public Content.Res.AssetManager Assets { get; } = new Content.Res.AssetManager();

        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Content.Intent data) { }

        // What Android does to an activity: the host launcher and the billing stand-in call these.
        public void PerformCreate(OS.Bundle savedInstanceState) { OnCreate(savedInstanceState); }
        public void PerformStart() { OnStart(); }
        public void PerformStop() { OnStop(); }
        public void PerformDestroy() { OnDestroy(); }
        public void DispatchActivityResult(int requestCode, Result resultCode, Content.Intent data) { OnActivityResult(requestCode, resultCode, data); }

        // The host shows the view and hands it the finger, for which the mouse stands in here.
        public void SetContentView(Views.View view)
        {
            Host.MouseFinger.Attach();
        }

        // The game's loop runs on the thread that Android calls the UI thread.
        public void RunOnUiThread(Action action) { action(); }
    }

    public enum PendingIntentFlags { UpdateCurrent = 134217728 }

    public class PendingIntent
    {
        public Content.Intent Intent { get; private set; }

        /// <summary>
        /// The request code and flags are ignored and each call gives a new object. On Android, a
        /// matching request code and intent give back the same pending intent, and UpdateCurrent
        /// replaces its extras.
        /// </summary>
        public static PendingIntent GetBroadcast(Content.Context context, int requestCode, Content.Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Intent = intent };
        }

        public static PendingIntent GetActivity(Content.Context context, int requestCode, Content.Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent { Intent = intent };
        }
    }

    public enum AlarmType { RtcWakeup = 0 }

    public class AlarmManager
    {
        /// <summary>
        /// Nothing is scheduled and nothing is delivered later. Android would broadcast the intent
        /// at that time.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            Console.WriteLine("[alarm] " + DateTimeOffset.FromUnixTimeMilliseconds(triggerAtMillis).ToString("u")
                + " deliver to " + operation.Intent.Component);
        }
    }

    [Flags]
    public enum NotificationFlags { AutoCancel = 16 }

    [Flags]
    public enum NotificationDefaults { Sound = 1, Vibrate = 2, Lights = 4, All = -1 }

    public class Notification
    {
        public NotificationFlags Flags;
        public NotificationDefaults Defaults;
        public string ContentTitle, ContentText;
        public PendingIntent ContentIntent;

        /// <summary>
        /// The icon, ticker text and time are dropped, whereas Android keeps them on the
        /// notification.
        /// </summary>
        public Notification(int icon, string tickerText, long when) { }

        public void SetLatestEventInfo(Content.Context context, Java.Lang.ICharSequence contentTitle, Java.Lang.ICharSequence contentText, PendingIntent contentIntent)
        {
            ContentTitle = contentTitle.ToString();
            ContentText = contentText.ToString();
            ContentIntent = contentIntent;
        }
    }

    public class NotificationManager
    {
        public void Notify(int id, Notification notification)
        {
            Console.WriteLine("[notification] " + id + " " + notification.ContentTitle + ": " + notification.ContentText
                + " (" + notification.Defaults + ", opens " + notification.ContentIntent.Intent.Component + ")");
        }
    }

    public class AlertDialog
    {
        public string Title, Message;
        public readonly Dictionary<string, EventHandler<Content.DialogClickEventArgs>> Buttons = new Dictionary<string, EventHandler<Content.DialogClickEventArgs>>();

        // The stand-in's way of pressing a button, as the player's finger would.
        public void Click(string text)
        {
            Buttons[text](this, new Content.DialogClickEventArgs());
        }

        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Content.Context context) { }

            public Builder SetTitle(string title) { dialog.Title = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            /// <summary>
            /// Buttons are keyed by their text, so two of the three kinds given the same text leave
            /// one button. Android keeps a separate positive, neutral and negative slot.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<Content.DialogClickEventArgs> handler) { dialog.Buttons[text] = handler; return this; }
            public Builder SetNeutralButton(string text, EventHandler<Content.DialogClickEventArgs> handler) { dialog.Buttons[text] = handler; return this; }
            public Builder SetNegativeButton(string text, EventHandler<Content.DialogClickEventArgs> handler) { dialog.Buttons[text] = handler; return this; }

            public AlertDialog Show()
            {
                LastShown = dialog;
                Console.WriteLine("[dialog] " + dialog.Title + ": " + dialog.Message + " [" + string.Join("] [", dialog.Buttons.Keys) + "]");
                return dialog;
            }
        }

        public static AlertDialog LastShown;
    }
}

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public class DialogClickEventArgs : EventArgs { }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute
    {
    }

    public class Context
    {
        public const string AlarmService = "alarm", NotificationService = "notification", AudioService = "audio", VibratorService = "vibrator";

        // One object per service, for the whole device.
        static readonly Dictionary<string, object> services = new Dictionary<string, object>
        {
            { AlarmService, new App.AlarmManager() },
            { NotificationService, new App.NotificationManager() },
            { AudioService, new Media.AudioManager() },
            { VibratorService, new OS.Vibrator() },
        };

        public string PackageName { get { return "deadend"; } }

        /// <summary>
        /// An unknown name throws KeyNotFoundException here. Android returns null.
        /// </summary>
        public object GetSystemService(string name) { return services[name]; }

        public void StartActivity(Intent intent)
        {
            Console.WriteLine("[intent] " + intent);
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            // The mode is ignored and every call reads the file anew into a separate object.
            // Android hands back one shared instance for each name.
            return new SharedPreferences(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), name + ".prefs"));
        }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        long GetLong(string key, long defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutLong(string key, long value);
        bool Commit();
    }

    // Shared preferences kept as key=value lines in a file of the home folder.
    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string path;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public SharedPreferences(string path)
        {
            this.path = path;
            if (File.Exists(path))
            {
                foreach (var line in File.ReadAllLines(path))
                {
                    var parts = line.Split('=', 2);
                    values[parts[0]] = parts[1];
                }
            }
        }

        public bool GetBoolean(string key, bool defValue) { return values.ContainsKey(key) ? bool.Parse(values[key]) : defValue; }
        public long GetLong(string key, long defValue) { return values.ContainsKey(key) ? long.Parse(values[key]) : defValue; }
        /// <summary>
        /// The editor is the preferences object itself, so a Put is seen by the getters before
        /// Commit. On Android, edits show only after commit or apply.
        /// </summary>
        public ISharedPreferencesEditor Edit() { return this; }
        public ISharedPreferencesEditor PutBoolean(string key, bool value) { values[key] = value.ToString(); return this; }
        public ISharedPreferencesEditor PutLong(string key, long value) { values[key] = value.ToString(); return this; }

        public bool Commit()
        {
            File.WriteAllLines(path, values.Select(v => v.Key + "=" + v.Value));
            return true;
        }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW", ActionSend = "android.intent.action.SEND",
            ActionChooser = "android.intent.action.CHOOSER", CategoryBrowsable = "android.intent.category.BROWSABLE",
            ExtraText = "android.intent.extra.TEXT", ExtraIntent = "android.intent.extra.INTENT", ExtraTitle = "android.intent.extra.TITLE";

        public string Action, Type, Component;
        public Net.Uri Data;
        public readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent(string action) { Action = action; }
        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Java.Lang.Class cls) { Component = cls.Name; }

        /// <summary>
        /// The category is dropped; Android adds it to the intent.
        /// </summary>
        public Intent AddCategory(string category) { return this; }
        public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
        public Intent SetType(string type) { Type = type; return this; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras[ExtraIntent] = target;
            chooser.Extras[ExtraTitle] = title;
            return chooser;
        }

        public override string ToString()
        {
            return string.Join(" ", new object[] { Action ?? Component, Data, Type }.Where(x => x != null))
                + string.Concat(Extras.Select(e => " {" + e.Key + ": " + e.Value + "}"));
        }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation { SensorLandscape = 6 }

    [Flags]
    public enum ConfigChanges { Keyboard = 16, KeyboardHidden = 32, Orientation = 128 }
}

namespace Android.Content.Res
{
    public class AssetFileDescriptor
    {
        public string Path;

        // Only a path is kept: nothing is open to close.
        public void Close() { }
    }

    // The APK's assets are the files beside the program.
    public class AssetManager
    {
        public AssetFileDescriptor OpenFd(string fileName)
        {
            return new AssetFileDescriptor { Path = System.IO.Path.Combine(AppContext.BaseDirectory, fileName) };
        }
    }
}

namespace Android.OS
{
    public class Bundle { }

    public class Vibrator
    {
        public void Vibrate(long milliseconds)
        {
            Console.WriteLine("[vibrator] " + milliseconds + " ms");
        }
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 128 }

    public class Window
    {
        /// <summary>
        /// The flags are ignored. On Android, KeepScreenOn stops the screen from dimming.
        /// </summary>
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
        }
    }

    // The game's window is the activity's view.
    public class View
    {
        public Content.Context Context { get; private set; }

        public static implicit operator View(Microsoft.Xna.Framework.GameWindow window)
        {
            return new View { Context = Game.Activity };
        }
    }
}

namespace Android.Media
{
    public enum RingerMode { Silent = 0, Vibrate = 1, Normal = 2 }

    public enum Stream { Music = 3 }

    public class AudioManager
    {
        public const string RingerModeChangedAction = "android.media.RINGER_MODE_CHANGED";

        public RingerMode RingerMode { get; set; } = RingerMode.Normal;
    }

    // Hands its work on to MonoGame's SoundEffect: one instance a stream.
    public class SoundPool
    {
        readonly List<SoundEffect> sounds = new List<SoundEffect>();
        readonly List<SoundEffectInstance> streams = new List<SoundEffectInstance>();

        public SoundPool(int maxStreams, Stream streamType, int srcQuality) { }

        public int Load(Content.Res.AssetFileDescriptor afd, int priority)
        {
            sounds.Add(SoundEffect.FromFile(afd.Path));
            return sounds.Count;
        }

        /// <summary>
        /// Only -1 loops; any other loop value plays once, where Android repeats a positive count
        /// that many extra times. Priority and maxStreams are ignored, the two volumes are averaged
        /// instead of panned, and stream ids keep growing.
        /// </summary>
        public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
        {
            var instance = sounds[soundID - 1].CreateInstance();
            instance.IsLooped = loop == -1;
            instance.Volume = (leftVolume + rightVolume) / 2;
            instance.Pitch = Pitch(rate);
            instance.Play();
            streams.Add(instance);
            return streams.Count;
        }

        // Android plays at rate r; MonoGame's pitch is in octaves, from -1 to 1.
        static float Pitch(float rate)
        {
            return Math.Clamp((float)Math.Log2(rate), -1f, 1f);
        }

        SoundEffectInstance Stream(int streamID)
        {
            return streamID >= 1 && streamID <= streams.Count ? streams[streamID - 1] : null;
        }

        public void SetLoop(int streamID, int loop)
        {
            var instance = Stream(streamID);
            if (instance != null && instance.State == SoundState.Stopped)
            {
                instance.IsLooped = loop == -1;
            }
        }

        public void Pause(int streamID) { Stream(streamID)?.Pause(); }
        public void Resume(int streamID) { Stream(streamID)?.Resume(); }
        public void Stop(int streamID) { Stream(streamID)?.Stop(); }
        public void SetRate(int streamID, float rate)
        {
            var instance = Stream(streamID);
            if (instance != null)
            {
                instance.Pitch = Pitch(rate);
            }
        }

        public bool Unload(int soundID)
        {
            sounds[soundID - 1].Dispose();
            return true;
        }

        public void Release()
        {
            foreach (var instance in streams)
            {
                instance.Dispose();
            }
            streams.Clear();
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) { return new Uri(uriString); }

        public override string ToString() { return text; }
    }
}
