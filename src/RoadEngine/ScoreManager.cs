/*
 * Keeps a running score and distance, formats them as text, and draws both in white on two stacked
 * lines near the top of the screen. Every change goes through UpdateScore, which rebuilds the
 * strings and their positions, so Draw only renders cached values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Globalization;

namespace DeadEnd.RoadEngine
{
	public class ScoreManager
	{
		private SpriteFont _font;
		private uint _score;
		private string _scoreString;
		private Vector2 _scorePosition;
		private float _distance;
		private string _distanceString;
		private Vector2 _distancePosition;
		private Rectangle _bounds;

		/// <summary>
		/// A fixed culture keeps separators and the currency symbol the same on every device; with
		/// C0, 1500 appears as "$1,500".
		/// </summary>
		private CultureInfo _culture = new CultureInfo("en-US");
		private float _scale = 0.8f;

		public ScoreManager(SpriteFont font, Rectangle bounds, float scale)
		{
			this._font = font;
			this._bounds = bounds;
			// The base factor of 0.8 is multiplied by the caller's scale, so a scale of 2 draws
			// text at 1.6.
			this._scale *= scale;

			_distancePosition.Y = bounds.Height * 0.1f;
			_scorePosition.Y = bounds.Height * 0.1f;

			UpdateScore();
		}

		public uint GetScore()
		{
			return this._score;
		}

		public float GetDistance()
		{
			return this._distance;
		}

		public void Reset()
		{
			this._score = 0;
			this._distance = 0;
			UpdateScore();
		}

		/// <summary>
		/// Both lines are right-aligned to one edge. That edge is 70% of the width plus the width
		/// of the largest possible score. For an 800-wide screen, each string starts at 560 +
		/// maxWidth - itsWidth.
		/// </summary>
		private void UpdateScore()
		{
			_distanceString = _distance.ToString("#,#0.#0", _culture) + " miles";
			// The widest score string sets a fixed right edge, so text doesn't shift as digits are
			// added.
			var maxCurSize = _font.MeasureString(uint.MaxValue.ToString("C0", _culture)) * _scale;
			var curSize = _font.MeasureString(_distanceString) * _scale;
			_distancePosition = new Vector2(_bounds.Width * 0.7f + maxCurSize.X - curSize.X, _distancePosition.Y);
			var height = curSize.Y;
			_scoreString = _score.ToString("C0", _culture);
			curSize = _font.MeasureString(_scoreString) * _scale;
			// The score sits directly below the distance line, offset by the distance text's
			// height.
			_scorePosition = new Vector2(_bounds.Width * 0.7f + maxCurSize.X - curSize.X, _distancePosition.Y + height);
		}

		public void AddDistance(float distance)
		{
			this._distance += distance;
			UpdateScore();
		}

		public void AddSore(uint score)
		{
			this._score = Math.Min(this._score + score, uint.MaxValue);
			UpdateScore();
		}

		public void Draw(SpriteBatch spriteBatch)
		{
			spriteBatch.DrawString(_font, _distanceString, _distancePosition, Color.White, 0, Vector2.Zero, _scale, SpriteEffects.None, 0);
			spriteBatch.DrawString(_font, _scoreString, _scorePosition, Color.White, 0, Vector2.Zero, _scale, SpriteEffects.None, 0);
		}
	}
}
