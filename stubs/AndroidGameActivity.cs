// Stand-in for MonoGame's Android flavour: the activity that a game runs in, and Game.Activity,
// which the Android build of MonoGame has and DesktopGL lacks.
namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Android.App.Activity
    {
    }

    public static class AndroidGameExtensions
    {
        static AndroidGameActivity activity;

        extension(Game)
        {
            public static AndroidGameActivity Activity { get => activity; set => activity = value; }
        }
    }
}
