/*
 * Runs one helicopter attack: the helicopter flies from one point to another over
 * TimeToReachScreen, then climbs away over TimeToFlighOut while firing at a fixed road X for the
 * first part of that climb. Update advances the shared clock and animation frames and sets
 * OutOfScreen when both phases are over. Draw places and scales the sprite from that clock, marks
 * the target and deals damage once if the player is under the fire. Draw depends on the state
 * Update sets, so Update must run before Draw in each frame.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DeadEnd.GameState;

namespace DeadEnd.RoadEngine
{
    public class Helicopter
    {
        /// <summary>
        /// Road X the guns aim at, in the same units as the player X, where 1.0 spans a screen
        /// width.
        /// </summary>
        private float RelativeFireX;
        private float TimeToReachScreen = 1.0f, TimeToFlighOut = 1.0f, TargetScale = 1.0f, FireDuration = 0.5f, currentTime;
        private float frameTime = 0.05f, targetFrameTime = 0.05f, fireFrameTime = 0.05f;
        private int frameId, targetFrameId;
        private int ScreenWidth;
        private int fireFrameId;
        private bool skipFireFrame, fired, hasDamaged;

        private Texture2D texture, targetTexture;
        private Vector2 fromPosition, toPosition, outOfScreenModifier;
        private Vector2 targetPositionOnScreen;

        private SpriteEffects sideEffect;

        public bool OutOfScreen;

        float lastPlayerX;

        float deltaBoostingY;
        public Helicopter(float firePosition, Vector2 from, Vector2 to, Texture2D texture, Texture2D target, Rectangle bounds, float scale, bool flip, float playerX)
        {
            RelativeFireX = firePosition;
            lastPlayerX = playerX;
            ScreenWidth = bounds.Width;
            // Screen X is the centre plus the offset from the player in screen widths: on an
            // 800-pixel screen, a fire X 0.15 right of the player lands at 400 + 120 = 520.
            targetPositionOnScreen.X = ScreenWidth / 2 + ScreenWidth * (RelativeFireX - playerX);

            this.fromPosition = from;
            this.toPosition = to;
            this.texture = texture;
            this.targetTexture = target;
            this.TargetScale = scale;
            this.targetPositionOnScreen.Y = bounds.Height * 0.75f;
            // When the player is boosting, the target is drawn 15% of the screen height lower.
            deltaBoostingY = bounds.Height * 0.15f;

            // During the climb the helicopter moves up by up to 30% of the screen height per
            // second of TimeToFlighOut.
            outOfScreenModifier = new Vector2(0, -bounds.Height * 0.3f);

            if (flip)
                sideEffect = SpriteEffects.FlipHorizontally;
        }

        public void Update(float elapsed, float playerX)
        {
            lastPlayerX = playerX;
            this.currentTime += elapsed;
            // Recomputed every frame so the target follows the road point as the player moves
            // sideways.
            targetPositionOnScreen.X = ScreenWidth / 2 + ScreenWidth * (RelativeFireX - playerX);

            this.frameId = (int)(this.currentTime / this.frameTime) % 2;
            this.targetFrameId = (int)(this.currentTime / this.targetFrameTime) % 2;
            // The fire cycle has four steps of 0.05 s: step 0 shows muzzle frame 0, step 2 shows
            // frame 1, and steps 1 and 3 show nothing, so the flashes blink.
            this.fireFrameId = (int)(this.currentTime / this.fireFrameTime) % 4;

            this.skipFireFrame = false;
	        if(fireFrameId == 1 || fireFrameId == 3)
	        {
		        this.skipFireFrame = true;
	        }
	        else if(fireFrameId == 2)
	        {
		        fireFrameId = 1;
	        }

            // With both phases at 1 s, the helicopter is flagged for removal after 2 s.
            if (this.currentTime > this.TimeToReachScreen + this.TimeToFlighOut)
                this.OutOfScreen = true;
        }

        public void Draw(SpriteBatch spriteBatch, ScreenShakeManager screenShakeManager, bool playerBoosting)
        {
            // The approach progress stops at 1, while the climb progress starts at 0 and keeps
            // growing with no upper limit.
            float outP = this.currentTime / this.TimeToReachScreen;
            outP = Math.Min(outP, 1.0f);

            float backP = (this.currentTime - this.TimeToReachScreen) / this.TimeToFlighOut;
            backP = Math.Max(0.0f, backP);

            // The sprite grows in a straight line from 0 to TargetScale over the whole life, so it
            // looks as if it comes toward the camera.
            float scale = TargetScale * (this.currentTime / (TimeToFlighOut + TimeToReachScreen));

            Vector2 position = this.fromPosition + (this.toPosition - this.fromPosition) * outP + backP * outOfScreenModifier;
            spriteBatch.Draw(this.texture, position, new Rectangle(512 * frameId, 0, 512, 512), Color.White, 0.0f, new Vector2(256.0f, 256.0f), scale, this.sideEffect, 0.0f);
            
            // The gunshot sound plays once, on the first drawn frame after the approach ends.
            if(!this.fired && backP > 0)
            {
                this.fired = true;
                SoundEngine.SoundManager.PlaySfx_Gunshot();
            }

            // Fire is shown only for climb progress in (0, FireDuration], which is the first half
            // second of the climb with the current timings.
            if (!this.skipFireFrame && backP > 0.0f && backP <= FireDuration)
                spriteBatch.Draw(this.texture, position, new Rectangle(512 * fireFrameId, 512, 512, 512), Color.White, 0.0f, new Vector2(256.0f, 256.0f), scale, this.sideEffect, 0.0f);

            if (!this.skipFireFrame && backP > 0 && backP <= FireDuration)
            {
                // Damage lands at most once, only on a visible flash frame, never while boosting,
                // and only if the player is within 0.1 screen widths of the fire X.
                if (!hasDamaged && !playerBoosting && Math.Abs(lastPlayerX - RelativeFireX) < 0.1f)
                {
                    hasDamaged = true;
                    PlayerStats.ShieldLife -= GameSettings.DAMAGE_COPTER;
                    screenShakeManager.ShakeForce = GameSettings.SHAKE_COPTER_DAMAGE_FORCE;
                    screenShakeManager.ShakeValue = GameSettings.SHAKE_COPTER_DAMAGE_DURATION;
                    if (PlayerStats.Vibration)
                    {
                        if (Engine.IsVibrationAllowed)
                        {
                            Android.OS.Vibrator v = (Android.OS.Vibrator)Microsoft.Xna.Framework.Game.Activity.GetSystemService(Android.Content.Context.VibratorService);
                            v.Vibrate(200);
                        }
                    }
                }
                // The target uses the second 128-pixel row of its sheet while firing; between
                // flashes or after the fire window, no target is drawn.
                spriteBatch.Draw(this.targetTexture, new Vector2(targetPositionOnScreen.X, targetPositionOnScreen.Y + (playerBoosting ? deltaBoostingY : 0.0f)), new Rectangle(128 * this.targetFrameId, 128, 128, 128), Color.White, 0.0f, new Vector2(64.0f, 64.0f), TargetScale * 0.8f, SpriteEffects.None, 0.0f);
            }
            else if (backP == 0)
            {
                // During the approach the target shows the first row, so the player sees where the
                // shot will land before it fires.
                spriteBatch.Draw(this.targetTexture, new Vector2(targetPositionOnScreen.X, targetPositionOnScreen.Y + (playerBoosting ? deltaBoostingY : 0.0f)), new Rectangle(128 * this.targetFrameId, 0, 128, 128), Color.White, 0.0f, new Vector2(64.0f, 64.0f), TargetScale * 0.8f, SpriteEffects.None, 0.0f);

            }
        }
    }
}
