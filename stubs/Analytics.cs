// Stand-in for the analytics service (Google.Analytics.Tracking): prints each activity start and
// stop that it would report.
using System;

namespace Google.Analytics.Tracking
{
    public class EasyTracker
    {
        static readonly EasyTracker instance = new EasyTracker();

        public static EasyTracker GetInstance(Android.Content.Context context) { return instance; }

        public void ActivityStart(Android.App.Activity activity)
        {
            Console.WriteLine("[analytics] activity start " + activity.GetType().Name);
        }

        public void ActivityStop(Android.App.Activity activity)
        {
            Console.WriteLine("[analytics] activity stop " + activity.GetType().Name);
        }
    }
}
