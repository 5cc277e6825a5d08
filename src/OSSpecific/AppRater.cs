/*
 * Counts launches in Android shared preferences and shows a rating dialog once there have been at
 * least seven launches and at least three days since the first one. Each launch updates the count
 * through one editor, which the dialog's buttons reuse. The dontshowagain flag stops all of this.
 */
using Android.App;
using Android.Content;
using Java.Lang;

namespace DeadEnd.OSSpecific
{
    /// <summary>
    /// Asks the player to rate the game once it has been played often enough, for long enough.
    /// </summary>
    public static class AppRater
    {
        private const int DaysUntilPrompt = 3;
        private const int LaunchesUntilPrompt = 7;

        public static void AppLaunched(Context context)
        {
            var prefs = context.GetSharedPreferences("apprater", FileCreationMode.Private);
            if (prefs.GetBoolean("dontshowagain", false))
            {
                return;
            }

            var editor = prefs.Edit();
            long launchCount = prefs.GetLong("launch_count", 0) + 1;
            editor.PutLong("launch_count", launchCount);

            // A value of 0 means no first launch is recorded yet, so this launch's time starts the
            // three-day wait.
            long firstLaunch = prefs.GetLong("date_firstlaunch", 0);
            if (firstLaunch == 0)
            {
                firstLaunch = JavaSystem.CurrentTimeMillis();
                editor.PutLong("date_firstlaunch", firstLaunch);
            }

            // Three days is 259,200,000 ms, and 24L keeps the product in long arithmetic. Until a
            // button is pressed, the dialog returns on every launch that meets both limits.
            if (launchCount >= LaunchesUntilPrompt
                && JavaSystem.CurrentTimeMillis() >= firstLaunch + DaysUntilPrompt * 24L * 60 * 60 * 1000)
            {
                ShowRateDialog(context, editor);
            }
            // Show does not wait for the dialog, so this commits the new count first; a button
            // then commits again through the same editor.
            editor.Commit();
        }

        private static void ShowRateDialog(Context context, ISharedPreferencesEditor editor)
        {
            new AlertDialog.Builder(context)
                .SetTitle("Rate Dead End")
                .SetMessage("If you enjoy Dead End, please take a moment to rate it. Thanks for your support!")
                .SetPositiveButton("Rate", (sender, e) => {
                    context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + context.PackageName)));
                    editor.PutBoolean("dontshowagain", true).Commit();
                })
                .SetNeutralButton("Later", (sender, e) => {
                    // Later resets only the count, so the dialog returns after seven more
                    // launches; the first-launch date is kept, so the day limit is already met.
                    editor.PutLong("launch_count", 0).Commit();
                })
                .SetNegativeButton("No thanks", (sender, e) => {
                    editor.PutBoolean("dontshowagain", true).Commit();
                })
                .Show();
        }
    }
}
