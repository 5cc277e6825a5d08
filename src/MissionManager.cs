/*
 * Records which of the 20 missions are completed, hands out tapes as completions add up, and shows
 * a banner that slides up from the bottom of the screen for each new completion. ValidateMission
 * marks a mission once, adjusts the tape counters and pushes its id on a stack. Update, called
 * with the time elapsed since its last call, takes those ids one at a time and runs a slide-in,
 * hold and slide-out cycle. Draw reads the same timer state to place the banner and its two text
 * lines.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DeadEnd.SoundEngine;

namespace DeadEnd
{
    public static class MissionManager
    {
        /// <summary>
        /// Each time the completed count reaches a multiple of this, ValidateMission adds one tape.
        /// </summary>
        public static int MissionRequiredToGetATape = 5;
        public static int TapeAvailable = 0;
        public static bool GoldenTape = false;

        /// <summary>
        /// Index into MissionLabels of the banner on screen, or -1 when there is none; Draw skips
        /// drawing at -1.
        /// </summary>
        private static int missionToDisplay = -1;

        /// <summary>
        /// currentPopTime climbs from 0 to popTime on the way in, holds there for stayTime, then
        /// falls back to 0, so a banner lasts about 0.5 + 2 + 0.5 of elapsed time.
        /// </summary>
        private static float popTime = 0.5f;
        private static float stayTime = 2f;
        private static float currentPopTime = 0f;
        private static float currentStayTime = 0f;
        private static bool poping = false;
        /// <summary>
        /// A stack, so when several missions complete before the banner is free, the most recent
        /// one is shown first.
        /// </summary>
        private static System.Collections.Generic.Stack<int> toPop = new System.Collections.Generic.Stack<int>();

        public static void Update(float elapsed)
        {
            if (poping)
            {
                if (currentPopTime < popTime)
                {
                    currentPopTime += elapsed;
                    if (currentPopTime >= popTime)
                    {
                        currentPopTime = popTime;
                    }
                }
                else if (currentStayTime < stayTime)
                {
                    currentStayTime += elapsed;
                    if (currentStayTime >= stayTime)
                    {
                        // currentPopTime is left at popTime, so the next call starts the slide-out
                        // from fully shown.
                        currentStayTime = 0;
                        poping = false;
                    }
                }
            }
            else
            {
                // A new id is popped only after the slide-out has cleared missionToDisplay, so two
                // banners never overlap.
                if (missionToDisplay != -1 && currentPopTime > 0)
                {
                    currentPopTime -= elapsed;
                    if (currentPopTime <= 0)
                    {
                        currentPopTime = 0;
                        missionToDisplay = -1;
                    }
                }
                else if (toPop.Count > 0)
                {
                    Pop(toPop.Pop());
                }
            }
        }

        private static void Pop(int id)
        {
            missionToDisplay = id;
            poping = true;
            SoundManager.PlaySfx_Mission();
        }

        public static void Draw(SpriteBatch spriteBatch, GraphicsDevice graphics, Texture2D texture, SpriteFont font)
        {
            if (missionToDisplay != -1)
            {
                // This is 0 when hidden and 1 when fully up. Example at 1920 by 1080: the banner
                // is 960 by 240 at x 480, and it rises until its top reaches 840.
                var successCurrent = currentPopTime / popTime;

                var width = graphics.Viewport.Bounds.Width/2;
                var height = width / 4;

                var rec = new Rectangle(graphics.Viewport.Bounds.X + (graphics.Viewport.Bounds.Width / 2) - width / 2, graphics.Viewport.Bounds.Y + graphics.Viewport.Bounds.Height - (int)(height * successCurrent), width, height);

                spriteBatch.Draw(texture, rec, Color.White);

                // Text scales with the viewport height against 1080, so at that height the heading
                // uses scale 1 and the label 0.75.
                var scale1 = 1f*(graphics.Viewport.Bounds.Height/1080.0f);
                var scale2 = 0.75f*scale1;

                var string1 = "~ Mission accomplished! ~";
                var measure1 = font.MeasureString(string1)*scale1;

                var measure2 = font.MeasureString(MissionLabels[missionToDisplay])*scale2;

                // Each line is centered by half its scaled width. The heading sits 30% of the
                // banner height below its top and the label one heading height lower, and both
                // move with the banner.
                spriteBatch.DrawString(font, string1, new Vector2(graphics.Viewport.Bounds.X + (graphics.Viewport.Bounds.Width / 2) - measure1.X / 2, graphics.Viewport.Bounds.Y + graphics.Viewport.Bounds.Height + height * 0.3f - (height * successCurrent)), Color.White, 0f, Vector2.Zero, scale1, SpriteEffects.None, 0f);
                spriteBatch.DrawString(font, MissionLabels[missionToDisplay], new Vector2(graphics.Viewport.Bounds.X + (graphics.Viewport.Bounds.Width / 2) - measure2.X / 2, graphics.Viewport.Bounds.Y + graphics.Viewport.Bounds.Height + height * 0.3f + measure1.Y - (height * successCurrent)), Color.White, 0f, Vector2.Zero, scale2, SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// The distance missions, each equal to its mission id. Mile3 is the tilt-controls run to
        /// the end and Mile4 the plain one, both at MileMission3.
        /// </summary>
        public enum MissionEnum
        {
            Mile1 = 3,
            Mile2 = 4,
            Mile3 = 1,
            Mile4 = 5
        }

        /// <summary>
        /// MileMission1 to 3 pair with labels 3 to 5, TotalKill with labels 6 to 8, Pacifist with
        /// 11 to 13, and SpendMission1 and 2 with the amounts in labels 17 and 18.
        /// </summary>
        public static float MileMission1 = 3f;
        public static float MileMission2 = 7f;
        public static float MileMission3 = 10f;

        public static int TotalKillMission1 = 100;
        public static int TotalKillMission2 = 250;
        public static int TotalKillMission3 = 500;

        public static float PacifistMission1 = 2f;
        public static float PacifistMission2 = 4f;
        public static float PacifistMission3 = 6f;

        public static int SpendMission1 = 15000;
        public static int SpendMission2 = 48000;
        public static int SpendMission3 = 78000;

        /// <summary>
        /// Mission ids index both this array and MissionAccomplished, so label order is id order.
        /// </summary>
        public static string[] MissionLabels = new string[]
        {
            "~ Drift on a zombie",
            "~ Reach the end using tilt controls",
            "~ Do a max combo",
            
            "~ Reach mile 3",
            "~ Reach mile 7",
            "~ Reach the end",

            "~ Crush 100 zombies",
            "~ Crush 250 zombies",
            "~ Crush 500 zombies",
            
            "~ Get her cold",
            "~ Tweet your score",

            "~ 2 miles without crushing any zombie",
            "~ 4 miles without crushing any zombie",
            "~ 6 miles without crushing any zombie",

            "~ Crush with a zombie on your car",
            "~ Do a x5 combo without using wipers",
            "~ Do a max combo without using wipers",

            "~ Spend $15,000",
            "~ Spend $48,000",
            "~ Buy all upgrades"
        };
        /// <summary>
        /// One flag per label. Both arrays hold 20 entries, and ValidateMission compares the true
        /// count against MissionLabels.Length.
        /// </summary>
        public static bool[] MissionAccomplished = new bool[20];

        public static int GetAccomplishedCount()
        {
            var count = 0;
            for (int i = 0; i < MissionAccomplished.Length; i++)
            {
                if (MissionAccomplished[i])
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// A repeated id changes nothing, so tapes and banners are granted once per mission. An id
        /// outside 0 to 19 throws IndexOutOfRangeException.
        /// </summary>
        public static void ValidateMission(int id)
        {
            if (!MissionAccomplished[id])
            {
                MissionAccomplished[id] = true;

                //if we accomplished all our mission, give a tape
                if (GetAccomplishedCount() == MissionLabels.Length)
                {
                    // The last completion sets TapeAvailable to 1 rather than adding to it.
                    // Because of the else, the 20th completion does not also take the increment
                    // below, even though 20 is a multiple of 5.
                    GoldenTape = true;
                    TapeAvailable = 1;
                }
                else if (GetAccomplishedCount() % MissionRequiredToGetATape == 0)
                {
                    // For example, the 5th, 10th and 15th completions each add one tape.
                    TapeAvailable++;
                }

                toPop.Push(id);
            }
        }
    }
}
