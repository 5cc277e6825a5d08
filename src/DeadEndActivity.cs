/*
 * Runs the game on Android. On creation it loads the player stats and saves them again, registers
 * itself as the game's activity, and starts the game with the screen kept on. Purchase results and
 * teardown go to PurchaseManager. Each time the activity stops it may schedule one reminder alarm,
 * stepping through delays of one day, three days and one week, with progress kept in flags in
 * PlayerStats. The alarm fires NotificationReceiver, which posts a notification that follows the
 * phone's ringer mode, and RingerChangeReciever turns game sound and vibration on or off when the
 * ringer mode changes.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;
using System;
using DeadEnd.OSSpecific;
using Android.Content;
using Google.Analytics.Tracking;
using Android.Media;
using Java.Util;
using Java.Lang;

namespace DeadEnd
{
	/// <summary>
	/// Because of SingleTop, the notification's intent reuses the activity when it is already at
	/// the top instead of stacking a new one, and the listed configuration changes don't restart
	/// the activity or the game inside it.
	/// </summary>
	[Activity(Label = "Dead End"
		, MainLauncher = true
		, Icon = "@drawable/icon"
		, Theme = "@style/Theme.Splash"
		, AlwaysRetainTaskState = true
		, LaunchMode = LaunchMode.SingleTop
		, ScreenOrientation = ScreenOrientation.SensorLandscape
		, ConfigurationChanges = (ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation))]
	public class DeadEndActivity : AndroidGameActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Stats must be loaded here because SendNotification later reads and updates their
			// reminder flags and date.
			GameState.PlayerStats.LoadStats();
			GameState.PlayerStats.SaveStats();

			// Set before DeadEndGame is constructed so the game can reach its host activity.
			Game.Activity = this;
			var game = new DeadEndGame();
			this.Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
			this.SetContentView(game.Window);
			game.Run();
		}

		protected override void OnStart()
		{
			base.OnStart();
			EasyTracker.GetInstance(this).ActivityStart(this);
		}

		protected override void OnStop()
		{
			base.OnStop();
			EasyTracker.GetInstance(this).ActivityStop(this);
			// Runs on every stop, so each time the game leaves the screen the next reminder step
			// may be armed.
			SendNotification();
		}

		/// <summary>
		/// The steps go in order: 24 hours, then 3 days, then 1 week. Once the week flag is set,
		/// nothing more is scheduled. If a step's time window has already passed, the method
		/// returns without arming an alarm.
		/// </summary>
		private void SendNotification()
		{
			if (GameState.PlayerStats.HasSent1WeekNotification)
			{
				return;
			}
			var time = Java.Util.Calendar.Instance;
			time.TimeInMillis = Java.Lang.JavaSystem.CurrentTimeMillis();
			// LastNotificationDate holds the scheduled fire time, so "now minus it" stays negative
			// until that time passes. 259200000 and 86400000 are three days and one day in
			// milliseconds. Example: a first stop at time T arms an alarm for T+24h. A stop at
			// T+10h gives -14h, which is under one day, so the three-day alarm is armed for
			// T+10h+72h.
			if (GameState.PlayerStats.HasSent3DaysNotification && 259200000L > time.TimeInMillis - GameState.PlayerStats.LastNotificationDate)
			{
				time.Add(CalendarField.Hour, 7 * 24);
				GameState.PlayerStats.HasSent1WeekNotification = true;
				GameState.PlayerStats.LastNotificationDate = time.TimeInMillis;
			}
			else if (GameState.PlayerStats.HasSent24HoursNotification && 86400000L > time.TimeInMillis - GameState.PlayerStats.LastNotificationDate)
			{
				time.Add(CalendarField.Hour, 3 * 24);
				GameState.PlayerStats.HasSent3DaysNotification = true;
				GameState.PlayerStats.LastNotificationDate = time.TimeInMillis;
			}
			else if (!GameState.PlayerStats.HasSent24HoursNotification)
			{
				time.Add(CalendarField.Hour, 1 * 24);
				GameState.PlayerStats.HasSent24HoursNotification = true;
				GameState.PlayerStats.LastNotificationDate = time.TimeInMillis;
			}
			else
			{
				return;
			}
			Intent intentAlarm = new Intent(this, Class.ForName("deadend.NotificationReceiver"));

			// The fixed request code with UpdateCurrent yields the same PendingIntent each time,
			// so AlarmManager.Set replaces any earlier reminder rather than adding a second one.
			PendingIntent pendingIntent = PendingIntent.GetBroadcast(this, 203980298, intentAlarm, PendingIntentFlags.UpdateCurrent);
			var alarmManager = (AlarmManager)this.GetSystemService(Context.AlarmService);
			// RtcWakeup fires at wall-clock time and wakes the device if it is asleep.
			alarmManager.Set(AlarmType.RtcWakeup, time.TimeInMillis, pendingIntent);
			// Saving the flags keeps a step from being scheduled again after a restart.
			GameState.PlayerStats.SaveStats();
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			PurchaseManager.PurchaseResult(requestCode, resultCode, data);
		}

		protected override void OnDestroy()
		{
			PurchaseManager.CloseConnection();
			base.OnDestroy();
		}
	}

	[BroadcastReceiver]
	public class NotificationReceiver : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			PostNotification(context);
		}

		public static void PostNotification(Context context)
		{
			NotificationManager mNM = (NotificationManager)context.GetSystemService(Context.NotificationService);

			Notification notification = new Notification(2130837505, "Zombies are coming!",
					JavaSystem.CurrentTimeMillis());
			// AutoCancel dismisses the notification when it is tapped. The All defaults are
			// narrowed below when the ringer isn't in normal mode.
			notification.Flags = NotificationFlags.AutoCancel;
			notification.Defaults = NotificationDefaults.All;

			AudioManager audioManager = (AudioManager)context.GetSystemService(Context.AudioService);
			// Vibrate mode keeps lights and vibration, and silent mode keeps only lights.
			if (audioManager.RingerMode == RingerMode.Vibrate)
			{
				notification.Defaults = NotificationDefaults.Lights | NotificationDefaults.Vibrate;
			}
			else if (audioManager.RingerMode == RingerMode.Silent)
			{
				notification.Defaults = NotificationDefaults.Lights;
			}

			ICharSequence contentTitle = new Java.Lang.String("Dead End");
			ICharSequence contentText = new Java.Lang.String("Zombies are coming! Bring it on!");
			Intent notificationIntent = new Intent(context, Class.ForName("deadend.DeadEndActivity"));
			PendingIntent contentIntent = PendingIntent.GetActivity(context, 0, notificationIntent, 0);

			notification.SetLatestEventInfo(context, contentTitle, contentText, contentIntent);
			// The fixed id 1000 makes each new reminder replace the previous one in the tray.
			mNM.Notify(1000, notification);
		}
	}

	/// <summary>
	/// Registered for ringer-mode changes so the game's sound settings follow the phone's mode.
	/// </summary>
	[BroadcastReceiver]
	[IntentFilter(new[] { AudioManager.RingerModeChangedAction })]
	public class RingerChangeReciever : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			ApplySoundProfile(context);
		}

		// Normal mode allows sound and vibration, vibrate mode allows only vibration, and any
		// other mode turns both off.
		public static void ApplySoundProfile(Context context)
		{
			var audioManager = (AudioManager)context.GetSystemService(Context.AudioService);

			if (audioManager.RingerMode == RingerMode.Normal)
			{
				SoundEngine.SoundManager.IsSoundAllowed = true;
				RoadEngine.Engine.IsVibrationAllowed = true;
			}
			else if (audioManager.RingerMode == RingerMode.Vibrate)
			{
				SoundEngine.SoundManager.IsSoundAllowed = false;
				RoadEngine.Engine.IsVibrationAllowed = true;
			}
			else
			{
				SoundEngine.SoundManager.IsSoundAllowed = false;
				RoadEngine.Engine.IsVibrationAllowed = false;
			}
		}
	}
}
