/*
 * Spawns helicopter attacks around the player's road X, keeps them in a list, updates them and
 * drops each one once it flags itself as out of screen. Draw passes the shared screen shake
 * manager and boost state to every helicopter, which applies damage itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DeadEnd.RoadEngine
{
    public class HelicopterManager
    {
        private List<Helicopter> helicopters;
        private Texture2D helicopterTexture, targetTexture;

        private System.Random random;

        private Rectangle bounds;

        private float scale;

        public HelicopterManager(Texture2D texture, Texture2D targetTex, Rectangle bounds, float scale)
        {
            this.random = new Random();

            this.helicopters = new List<Helicopter>();

            this.helicopterTexture = texture;
            this.targetTexture = targetTex;
            this.bounds = bounds;
            this.scale = scale;
        }

        /// <summary>
        /// A count of 1 aims at the player, 2 aims 0.15 to each side, and any other value, 0
        /// included, sends three helicopters at +0.3, 0 and -0.3.
        /// </summary>
        public void LaunchCopter(int count, float playerX)
        {
            if (count == 1)
            {
                LaunchCopter(playerX, playerX);
            }
            else if (count == 2)
            {
                LaunchCopter(playerX - 0.15f, playerX);
                LaunchCopter(playerX + 0.15f, playerX);
            }
            else
            {
                LaunchCopter(playerX + 0.3f, playerX);
                LaunchCopter(playerX, playerX);
                LaunchCopter(playerX - 0.3f, playerX);
            }

        }

        private void LaunchCopter(float posX, float playerX)
        {
            // Both path ends are random within the middle half of the width and the band from 5%
            // to 20% of the height.
            Vector2 from = new Vector2((float)(this.bounds.Width * (0.25f + this.random.NextDouble() * 0.5f)), (float)(this.bounds.Height * (0.05f + this.random.NextDouble() * 0.15f)));
            Vector2 to = new Vector2((float)(this.bounds.Width * (0.25f + this.random.NextDouble() * 0.5f)), (float)(this.bounds.Height * (0.05f + this.random.NextDouble() * 0.15f)));

            // Random.Next(0, 2) gives 0 or 1, so half of the helicopters are mirrored.
            this.helicopters.Add(new Helicopter(posX, from, to, this.helicopterTexture, targetTexture, bounds, scale, this.random.Next(0, 2) == 1, playerX));
            SoundEngine.SoundManager.PlaySfx_Copter();
        }

        public void Update(float elapsed, float playerX)
        {
            for (int i = 0; i < this.helicopters.Count; i++)
            {
                this.helicopters[i].Update(elapsed, playerX);
                if (this.helicopters[i].OutOfScreen)
                {
                    this.helicopters.RemoveAt(i);
                    // The index steps back after RemoveAt so the helicopter that moved into slot i
                    // still gets its update this frame.
                    i--;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, ScreenShakeManager screenShakeManager, bool playerBoosting)
        {
            for (int i = 0; i < this.helicopters.Count; i++)
            {
                this.helicopters[i].Draw(spriteBatch, screenShakeManager, playerBoosting);
            }
        }
    }
}
