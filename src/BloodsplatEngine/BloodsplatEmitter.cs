using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DeadEnd.BloodsplatEngine
{
    /// <summary>
    /// Blood splats on the windshield: each one is a random 256-px cell of a 2-per-row atlas,
    /// put at a random place within bounds with a random rotation. A new splat grows to its full
    /// size in a tenth of a second, and all stay until Clean.
    /// </summary>
    public class BloodsplatEmitter
    {
        private class BloodSplat
        {
            public Vector2 Position;
            public Rectangle Source;
            public float Rotation;
            public float Growth;
        }

        private const int cellSize = 256;
        private const int cellsPerRow = 2;
        private const int cellCount = 4;
        private const float growTime = 0.1f;

        private Texture2D texture;
        private float scale;
        private Rectangle bounds;
        private List<BloodSplat> splats = new List<BloodSplat>();
        private Random random = new Random();

        public BloodsplatEmitter(Texture2D texture, float scale, Rectangle bounds)
        {
            this.texture = texture;
            this.scale = scale;
            this.bounds = bounds;
        }

        public void Splat()
        {
            int cell = random.Next(cellCount);

            BloodSplat splat = new BloodSplat();
            splat.Position = new Vector2(bounds.X + (float)random.NextDouble() * bounds.Width, bounds.Y + (float)random.NextDouble() * bounds.Height);
            splat.Source = new Rectangle(cell % cellsPerRow * cellSize, cell / cellsPerRow * cellSize, cellSize, cellSize);
            splat.Rotation = (float)random.NextDouble() * MathHelper.TwoPi;
            splat.Growth = 0f;
            splats.Add(splat);
        }

        public void Update(float elapsed)
        {
            foreach (BloodSplat splat in splats)
            {
                splat.Growth = Math.Min(1f, splat.Growth + elapsed / growTime);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (BloodSplat splat in splats)
            {
                spriteBatch.Draw(texture, splat.Position, splat.Source, Color.White, splat.Rotation, new Vector2(cellSize / 2, cellSize / 2), scale * splat.Growth, SpriteEffects.None, 0f);
            }
        }

        public void Clean()
        {
            splats.Clear();
        }
    }
}
