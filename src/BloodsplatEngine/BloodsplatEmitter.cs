using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DeadEnd.BloodsplatEngine
{
    /// <summary>
    /// Blood splats on the windshield: each one is a random 256-px cell of a 2-per-row atlas,
    /// put at a random place within bounds with a random rotation. A new splat grows to its full
    /// size in a tenth of a second, fades out over the last second of its life and is then
    /// removed; Clean removes them all at once.
    /// </summary>
    public class BloodsplatEmitter
    {
        private class BloodSplat
        {
            public Vector2 Position;
            public Rectangle Source;
            public float Rotation;
            public float Growth;
            public float Life;
        }

        private const int CellSize = 256;
        private const int CellsPerRow = 2;
        private const int CellCount = 4;
        private const float GrowTime = 0.1f;
        private const float LifeTime = 5f;
        private const float FadeTime = 1f;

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
            int cell = random.Next(CellCount);

            BloodSplat splat = new BloodSplat();
            splat.Position = new Vector2(bounds.X + (float)random.NextDouble() * bounds.Width, bounds.Y + (float)random.NextDouble() * bounds.Height);
            splat.Source = new Rectangle(cell % CellsPerRow * CellSize, cell / CellsPerRow * CellSize, CellSize, CellSize);
            splat.Rotation = (float)random.NextDouble() * MathHelper.TwoPi;
            splat.Growth = 0f;
            splat.Life = LifeTime;
            splats.Add(splat);
        }

        public void Update(float elapsed)
        {
            for (int i = splats.Count - 1; i >= 0; i--)
            {
                BloodSplat splat = splats[i];
                splat.Growth = Math.Min(1f, splat.Growth + elapsed / GrowTime);
                splat.Life -= elapsed;
                if (splat.Life <= 0)
                {
                    splats.RemoveAt(i);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (BloodSplat splat in splats)
            {
                Color color = Color.White * Math.Min(1f, splat.Life / FadeTime);
                spriteBatch.Draw(texture, splat.Position, splat.Source, color, splat.Rotation, new Vector2(CellSize / 2, CellSize / 2), scale * splat.Growth, SpriteEffects.None, 0f);
            }
        }

        public void Clean()
        {
            splats.Clear();
        }
    }
}
