/*
 * Produces a random camera offset that lasts while a countdown stays above zero. Setting
 * ShakeValue starts a shake, Update counts it down by elapsed time, and GetShakeVector picks
 * random x and y offsets within plus or minus that value, multiplied by the force.
 */
using Microsoft.Xna.Framework;
using System;

namespace DeadEnd.RoadEngine
{
	public class ScreenShakeManager
	{
		private float shakeValue = 0;
		private Random random = new Random();

		private float shakeForce = 50f;
		public float scale = 1f;

		public ScreenShakeManager(float scale)
		{
			// The force is scaled once here, and the ShakeForce setter applies the same scale to
			// any later value.
			this.shakeForce *= scale;
			this.scale = scale;
		}

		public void Update(float elapsed)
		{
			if (this.shakeValue > 0)
			{
				this.shakeValue -= elapsed;
			}
			// The clamp stops the countdown at zero so the check in GetShakeVector ends the shake
			// cleanly.
			if (this.shakeValue < 0)
			{
				this.shakeValue = 0f;
			}
		}

		public float ShakeValue
		{
			get { return shakeValue; }

			set { shakeValue = value; }
		}

		public float ShakeForce
		{
			get { return shakeForce; }

			set { shakeForce = value * scale; }
		}

		public Vector2 GetShakeVector()
		{
			if (shakeValue <= 0)
			{
				return Vector2.Zero;
			}
			Vector2 max = new Vector2(shakeValue, shakeValue);
			Vector2 min = new Vector2(-shakeValue, -shakeValue);

			// Example: with shakeValue 0.5 and force 100 (scale 2), each axis falls between -50
			// and 50.
			return new Vector2((float)random.NextDouble() * (max.X - min.X) + min.X,
								(float)random.NextDouble() * (max.Y - min.Y) + min.Y) * shakeForce;
		}
	}
}
