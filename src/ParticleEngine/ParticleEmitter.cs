using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DeadEnd.ParticleEngine
{
    /// <summary>
    /// Throws short-lived particles from EmitterLocation, each a 128-px cell of a 4-per-row
    /// atlas. They leave at the emitter's speed, fall back under gravity and die after a short
    /// life, or once their scale has shrunk to nothing.
    /// </summary>
    public class ParticleEmitter
    {
        private class Particle
        {
            public Vector2 Position;
            public Vector2 Velocity;
            public Rectangle Source;
            public float Rotation;
            public float Scale;
            public float ScaleChange;
            public float Life;
        }

        private const int CellSize = 128;
        private const int CellsPerRow = 4;
        private const float LifeTime = 0.6f;

        private Texture2D texture;
        private float speed;
        private float gravity;
        private List<Particle> particles = new List<Particle>();
        private Random random = new Random();

        public Vector2 EmitterLocation { get; set; }
        public float DefaultScale { get; set; }

        public ParticleEmitter(Texture2D texture, Vector2 location, float defaultScale, float speed)
        {
            this.texture = texture;
            this.EmitterLocation = location;
            this.DefaultScale = defaultScale;
            this.speed = speed;
            // A particle thrown straight up tops out after a quarter of its life.
            this.gravity = speed * 4;
        }

        public void Emit(int count, int firstFrame, int lastFrame, float minAngle, float maxAngle)
        {
            Emit(count, firstFrame, lastFrame, minAngle, maxAngle, 0f);
        }

        /// <summary>
        /// Angles are in radians: π is straight up the screen and a larger angle turns the
        /// direction toward the right. scaleChange is added to the scale every second.
        /// </summary>
        public void Emit(int count, int firstFrame, int lastFrame, float minAngle, float maxAngle, float scaleChange)
        {
            for (int i = 0; i < count; i++)
            {
                int frame = random.Next(firstFrame, lastFrame + 1);
                float angle = minAngle + (float)random.NextDouble() * (maxAngle - minAngle);

                Particle particle = new Particle();
                particle.Position = EmitterLocation;
                particle.Velocity = new Vector2(-(float)Math.Sin(angle), (float)Math.Cos(angle)) * speed;
                particle.Source = new Rectangle(frame % CellsPerRow * CellSize, frame / CellsPerRow * CellSize, CellSize, CellSize);
                particle.Rotation = (float)random.NextDouble() * MathHelper.TwoPi;
                particle.Scale = DefaultScale;
                particle.ScaleChange = scaleChange;
                particle.Life = LifeTime;
                particles.Add(particle);
            }
        }

        public void Update(float elapsed)
        {
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                Particle particle = particles[i];
                particle.Velocity.Y += gravity * elapsed;
                particle.Position += particle.Velocity * elapsed;
                particle.Scale += particle.ScaleChange * elapsed;
                particle.Life -= elapsed;
                if (particle.Life <= 0 || particle.Scale <= 0)
                {
                    particles.RemoveAt(i);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            foreach (Particle particle in particles)
            {
                spriteBatch.Draw(texture, particle.Position, particle.Source, Color.White, particle.Rotation, new Vector2(CellSize / 2, CellSize / 2), particle.Scale, SpriteEffects.None, 0f);
            }
        }
    }
}
