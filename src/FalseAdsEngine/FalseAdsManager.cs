/*
 * Runs a repeating wait-and-cross cycle. While the badge is hidden, Update counts up to
 * TimeBetweenAds, then places the badge just past the right edge at a random height. It then
 * slides the badge left until it is fully past the left edge, which restarts the wait. Draw paints
 * only while isShowing, and Clean forces the hidden, waiting state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DeadEnd.FalseAdsEngine
{
    /// <summary>
    /// Reminds a trial player of the full game: every few seconds the "full game" badge crosses
    /// the screen from right to left at a random height. Clean hides it and restarts the wait.
    /// </summary>
    public class FalseAdsManager
    {
        private const float TimeBetweenAds = 3.0f;
        private const float CrossingTime = 4.0f;

        private Texture2D texture;
        private Rectangle source = new Rectangle(0, 0, 155, 105);
        private Rectangle viewportBounds;
        private int width;
        private int height;
        private Random random = new Random();

        private float timeSinceLastAd = 0f;
        private bool isShowing = false;
        private float posX;
        private int posY;

        public FalseAdsManager(Texture2D texture, float scale, Rectangle viewportBounds)
        {
            this.texture = texture;
            this.viewportBounds = viewportBounds;
            // The on-screen size is the 155×105 source cell times scale, so at scale 2 it is
            // 310×210.
            this.width = (int)(source.Width * scale);
            this.height = (int)(source.Height * scale);
        }

        public void Update(float elapsed)
        {
            if (isShowing)
            {
                // The speed makes the whole trip, viewport width plus badge width, take
                // CrossingTime: on a 1280-px view with a 310-px badge that is 1590 / 4 = 397.5 px
                // per second.
                posX -= (viewportBounds.Width + width) / CrossingTime * elapsed;
                if (posX <= viewportBounds.X - width)
                {
                    isShowing = false;
                    timeSinceLastAd = 0f;
                }
            }
            else
            {
                timeSinceLastAd += elapsed;
                if (timeSinceLastAd >= TimeBetweenAds)
                {
                    isShowing = true;
                    posX = viewportBounds.X + viewportBounds.Width;
                    // The top edge is picked so the badge fits vertically. Random.Next throws if
                    // the badge is taller than the viewport.
                    posY = viewportBounds.Y + random.Next(viewportBounds.Height - height);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (isShowing)
            {
                spriteBatch.Draw(texture, new Rectangle((int)posX, posY, width, height), source, Color.White);
            }
        }

        public void Clean()
        {
            isShowing = false;
            timeSinceLastAd = 0f;
        }
    }
}
