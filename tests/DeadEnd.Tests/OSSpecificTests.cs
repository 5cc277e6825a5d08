using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Vending.Billing;
using DeadEnd.GameState;
using DeadEnd.OSSpecific;
using Microsoft.Xna.Framework;
using Xunit;

namespace DeadEnd.Tests
{
    /// <summary>
    /// The "Game" collection makes xUnit run these tests one at a time with the other classes in
    /// it, which they need because they all change the same static game state.
    /// </summary>
    [Collection("Game")]
    public class OSSpecificTests
    {
        /// <summary>
        /// Milliseconds, to match Unix-millisecond timestamps: Hour is 3,600,000 and Day is
        /// 86,400,000.
        /// </summary>
        const long Hour = 3600000L;
        const long Day = 24 * Hour;

        readonly GameFixture fixture;

        public OSSpecificTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// GetRawConstantValue works only on const fields, so the name must be a private static
        /// const; a missing name leaves GetField returning null and the call throws.
        /// </summary>
        static T Const<T>(Type type, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
        }

        [Fact]
        public void APurchaseRequestLeavesTheGameATrialWithItsDistanceLimit()
        {
            Assert.True(fixture.RunPastSplash());
            fixture.Run(() =>
            {
                var engine = GameFixture.Field<RoadEngine.Engine>(fixture.Game, "engine");
                // Forced to trial so the distance limit applies to the engine below.
                DeadEndGame.IsFullGame = false;

                // As the main menu's in-app button does; the store's flow answers Canceled.
                string printed = GameFixture.Printed(PurchaseManager.RequestPurchase);
                // The request only logs the product; the flag must stay false until an activity
                // result says otherwise.
                Assert.Contains("[billing] purchase request deadend.fullgame", printed);
                Assert.False(DeadEndGame.IsFullGame);

                try
                {
                    engine.Road = engine.Road;
                    // Starting at exactly the trial distance, one 1/60 s update must trip the
                    // limit and pause the engine.
                    engine.Distance = GameSettings.TRIAL_MAX_DISTANCE;
                    engine.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
                    Assert.True(engine.PauseTriggeredByLimit);
                    Assert.True(engine.HasCalledPause);
                }
                finally
                {
                    engine.Road = engine.Road;
                    // Cleared so no pause from this test reaches the next one that reads the
                    // engine.
                    engine.HasCalledPause = false;
                }
            });
        }

        [Fact]
        public void OnlyAnOkPurchaseResultForAProductTheStoreSaysIsOwnedMakesTheFullGame()
        {
            Assert.True(fixture.RunPastSplash());
            // Read by reflection so the test uses the very values PurchaseManager compares
            // against.
            string product = Const<string>(typeof(PurchaseManager), "FullGameProductId");
            int requestCode = Const<int>(typeof(PurchaseManager), "PurchaseRequestCode");
            try
            {
                fixture.Run(() =>
                {
                    DeadEndGame.IsFullGame = false;
                    // An Ok result before the store reports the product as owned must not unlock
                    // anything.
                    fixture.Activity.DispatchActivityResult(requestCode, Result.Ok, null);
                    Assert.False(DeadEndGame.IsFullGame);

                    // From here the store reports ownership; each result below differs from the
                    // winning one in just one thing, first the request code and then the result.
                    BillingService.MarkOwned(product);

                    fixture.Activity.DispatchActivityResult(requestCode + 1, Result.Ok, null);
                    Assert.False(DeadEndGame.IsFullGame);
                    fixture.Activity.DispatchActivityResult(requestCode, Result.Canceled, null);
                    Assert.False(DeadEndGame.IsFullGame);

                    fixture.Activity.DispatchActivityResult(requestCode, Result.Ok, null);
                    Assert.True(DeadEndGame.IsFullGame);
                });
            }
            finally
            {
                // Removed from the static owned set so later tests start with the product not
                // owned.
                GameFixture.Field<HashSet<string>>(typeof(BillingService), "owned").Remove(product);
                DeadEndGame.IsFullGame = false;
            }
        }

        [Fact]
        public void LeavingTheGameStepsTheReminderFrom24HoursTo3DaysToAWeekThenStopsAndSavesItsFlags()
        {
            fixture.Run(() =>
            {
                PlayerStats.HasSent24HoursNotification = false;
                PlayerStats.HasSent3DaysNotification = false;
                PlayerStats.HasSent1WeekNotification = false;
                PlayerStats.LastNotificationDate = 0;
                // Saved with no reminder sent, so the first stop starts the schedule from its
                // first step.
                PlayerStats.SaveStats();

                // The offset of each successive reminder: 86,400,000, then 259,200,000, then
                // 604,800,000 ms from the moment of the stop.
                var steps = new[] { 24 * Hour, 3 * Day, 7 * Day };
                for (int i = 0; i < steps.Length; i++)
                {
                    // The clock reads bracket PerformStop because the date is taken from "now"
                    // somewhere inside it, so it must fall in [before + step, after + step].
                    long before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                    string printed = GameFixture.Printed(fixture.Activity.PerformStop);
                    long after = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

                    // Each stop must schedule exactly one alarm, aimed at the notification
                    // receiver.
                    var alarms = printed.Split('\n').Where(l => l.StartsWith("[alarm]")).ToList();
                    Assert.Single(alarms);
                    Assert.EndsWith("deliver to deadend.NotificationReceiver", alarms[0].TrimEnd());
                    long date = PlayerStats.LastNotificationDate;
                    Assert.InRange(date, before + steps[i], after + steps[i]);

                    // What was saved is what a later start loads.
                    PlayerStats.HasSent24HoursNotification = PlayerStats.HasSent3DaysNotification = PlayerStats.HasSent1WeekNotification = false;
                    PlayerStats.LastNotificationDate = 0;
                    PlayerStats.LoadStats();
                    // After stop i the first i+1 flags are set; for i = 1 that is {true, true,
                    // false}.
                    Assert.Equal(new[] { true, i >= 1, i >= 2 },
                        new[] { PlayerStats.HasSent24HoursNotification, PlayerStats.HasSent3DaysNotification, PlayerStats.HasSent1WeekNotification });
                    Assert.Equal(date, PlayerStats.LastNotificationDate);
                }

                long last = PlayerStats.LastNotificationDate;
                // A fourth stop, after the week step, schedules nothing and leaves the saved date
                // alone.
                Assert.DoesNotContain("[alarm]", GameFixture.Printed(fixture.Activity.PerformStop));
                Assert.Equal(last, PlayerStats.LastNotificationDate);
            });
        }

        [Fact]
        public void EachRingerModeSetsSoundAndVibrationAsTheProfileSays()
        {
            var audioManager = (AudioManager)fixture.Activity.GetSystemService(Context.AudioService);
            var expected = new[]
            {
                (Mode: RingerMode.Silent, Sound: false, Vibration: false),
                (Mode: RingerMode.Vibrate, Sound: false, Vibration: true),
                (Mode: RingerMode.Normal, Sound: true, Vibration: true),
            };
            try
            {
                fixture.Run(() =>
                {
                    foreach (var profile in expected)
                    {
                        // Each flag starts opposite to the expected value, so the assertion proves
                        // the receiver set it.
                        SoundEngine.SoundManager.IsSoundAllowed = !profile.Sound;
                        RoadEngine.Engine.IsVibrationAllowed = !profile.Vibration;
                        audioManager.RingerMode = profile.Mode;
                        // The receiver is called directly with the ringer-changed intent; it reads
                        // the mode just set on the AudioManager.
                        new RingerChangeReciever().OnReceive(fixture.Activity, new Intent(AudioManager.RingerModeChangedAction));

                        Assert.Equal((profile.Sound, profile.Vibration),
                            (SoundEngine.SoundManager.IsSoundAllowed, RoadEngine.Engine.IsVibrationAllowed));
                    }
                });
            }
            finally
            {
                // Put back to normal ringing with sound and vibration allowed, whatever the loop
                // reached.
                audioManager.RingerMode = RingerMode.Normal;
                SoundEngine.SoundManager.IsSoundAllowed = true;
                RoadEngine.Engine.IsVibrationAllowed = true;
            }
        }

        [Fact]
        public void TheReminderPostsNotification1000WithItsDefaultsFollowingTheRingerMode()
        {
            var audioManager = (AudioManager)fixture.Activity.GetSystemService(Context.AudioService);
            var expected = new[] { (RingerMode.Normal, "All"), (RingerMode.Vibrate, "Vibrate, Lights"), (RingerMode.Silent, "Lights") };
            try
            {
                foreach (var (mode, defaults) in expected)
                {
                    audioManager.RingerMode = mode;
                    string printed = GameFixture.Printed(() => new NotificationReceiver().OnReceive(fixture.Activity, new Intent("deadend.NotificationReceiver")));
                    // Id 1000, the title and text, the defaults and the activity a tap opens all
                    // have to match.
                    Assert.Contains("[notification] 1000 Dead End: Zombies are coming! Bring it on! (" + defaults + ", opens deadend.DeadEndActivity)", printed);
                }
            }
            finally
            {
                audioManager.RingerMode = RingerMode.Normal;
            }
        }

        [Fact]
        public void TheRateDialogComesAtItsThresholdsLaterCountsAgainAndRateOrNoThanksStopsIt()
        {
            // The "apprater" preferences live in this file under the fixture's home, so deleting
            // it makes the next launch a first one.
            File.Delete(Path.Combine(GameFixture.Home, "apprater.prefs"));
            Context context = fixture.Activity;
            // LastShown is cleared first, so null means this particular launch showed no dialog.
            Func<AlertDialog> launch = () =>
            {
                AlertDialog.LastShown = null;
                AppRater.AppLaunched(context);
                return AlertDialog.LastShown;
            };
            // Moves the stored first-launch time back by the given milliseconds so the days
            // condition is met without waiting.
            Action<long> setFirstLaunch = ago => context.GetSharedPreferences("apprater", FileCreationMode.Private).Edit()
                .PutLong("date_firstlaunch", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - ago).Commit();

            // Seven launches on the first day: the count is there, the days are not.
            for (int i = 0; i < 7; i++)
            {
                Assert.Null(launch());
            }
            // With seven launches already counted, backdating the first launch by three days lets
            // the eighth show the dialog.
            setFirstLaunch(3 * Day);
            var dialog = launch();
            Assert.NotNull(dialog);
            Assert.Equal(new[] { "Rate", "Later", "No thanks" }, dialog.Buttons.Keys);

            // Later starts the count again: six launches are not enough, the seventh is.
            dialog.Click("Later");
            for (int i = 0; i < 6; i++)
            {
                Assert.Null(launch());
            }
            dialog = launch();
            Assert.NotNull(dialog);

            // Rate opens the store page; it and No thanks each stop the asking for good.
            Assert.Contains("[intent] android.intent.action.VIEW market://details?id=deadend", GameFixture.Printed(() => dialog.Click("Rate")));
            // After Rate, ten more launches show nothing.
            for (int i = 0; i < 10; i++)
            {
                Assert.Null(launch());
            }

            // A fresh start to check No thanks the same way.
            File.Delete(Path.Combine(GameFixture.Home, "apprater.prefs"));
            for (int i = 0; i < 6; i++)
            {
                launch();
            }
            setFirstLaunch(3 * Day);
            // The seventh launch, after backdating, must show the dialog, or Click would throw on
            // null.
            launch().Click("No thanks");
            for (int i = 0; i < 10; i++)
            {
                Assert.Null(launch());
            }
        }
    }
}
