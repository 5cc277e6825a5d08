/*
 * Plays the closing sequence as a timed state machine. Init starts it at FadeOut. Update advances
 * currentTime and steps through the EndingState values in order, resetting the clock at each step.
 * Draw reads the same state and clock to choose what to paint and how faded it is. ReceivedInput
 * lets the caller jump straight to Message, and it reports true only once the message is already
 * up.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using DeadEnd.SoundEngine;

namespace DeadEnd
{
	public enum EndingState
	{
		FadeOut,
		Animating,
		Waiting,
		FadeToMessage,
		Message,
	}
	
	/// <summary>
	/// The ending: the screen fades to black, the ending's frames play, the last one holds, then
	/// it fades to the closing message, which stays over the road until input.
	/// </summary>
	public class Ending
	{
		/// <summary>
		/// With these times the message starts fading in 5 s after Init (a 1 s fade, 4 × 0.5 s of
		/// frames, a 2 s hold) and is fully shown at 6 s.
		/// </summary>
		private const int FrameCount = 4;
		private const float FadeOutTime = 1.0f;
		private const float FrameTime = 0.5f;
		private const float WaitingTime = 2.0f;
		private const float FadeToMessageTime = 1.0f;
		private const float MessageFadeTime = 1.0f;
		// How dark the road stays behind the message.
		private const float MessageBackground = 0.5f;
		
		private string[] message = new string[] { "You reached the end of the road.", "Thanks for playing!" };
		
		private Texture2D[] frames;
		private Texture2D brushTexture;
		private float currentTime;
		private int currentFrame;
		
		public EndingState State { get; private set; }
		
		public Ending(ContentManager content, GraphicsDevice graphicsDevice)
		{
			frames = new Texture2D[FrameCount];
			for(int i = 0; i < FrameCount; i++)
			{
				frames[i] = content.Load<Texture2D>("Ending/frame" + i);
			}
			// A 1×1 white texture, stretched over a rectangle and tinted, lets Draw paint solid
			// colour layers without another asset.
			brushTexture = new Texture2D(graphicsDevice, 1, 1);
			brushTexture.SetData(new Color[] { Color.White });
		}
		
		public void Init()
		{
			State = EndingState.FadeOut;
			currentTime = 0f;
			currentFrame = 0;
			SoundManager.PlaySfx_Ending();
		}
		
		public void Update(float elapsed, GraphicsDevice graphicsDevice)
		{
			// Each transition below sets currentTime to 0, so any time past the threshold in the
			// crossing frame is dropped and the clock restarts within the new stage.
			currentTime += elapsed;
			if(State == EndingState.FadeOut && currentTime >= FadeOutTime)
			{
				State = EndingState.Animating;
				currentTime = 0f;
			}
			else if(State == EndingState.Animating)
			{
				// The frame index is the elapsed time in half-seconds, capped at the last frame:
				// at 1.3 s it is 2, and at 1.9 s it is 3.
				currentFrame = Math.Min((int)(currentTime / FrameTime), FrameCount - 1);
				if(currentTime >= FrameTime * FrameCount)
				{
					State = EndingState.Waiting;
					currentTime = 0f;
				}
			}
			else if(State == EndingState.Waiting && currentTime >= WaitingTime)
			{
				State = EndingState.FadeToMessage;
				currentTime = 0f;
			}
			else if(State == EndingState.FadeToMessage && currentTime >= FadeToMessageTime)
			{
				State = EndingState.Message;
				currentTime = 0f;
			}
		}
		
		/// <summary>
		/// True only while the message is up. Earlier input skips to the message.
		/// </summary>
		public bool ReceivedInput()
		{
			if(State == EndingState.Message)
			{
				return true;
			}
			// Earlier input lands in Message with the clock at 0, so Draw starts the black layer
			// opaque and eases it from there. The last frame is selected as if the animation had
			// finished.
			State = EndingState.Message;
			currentTime = 0f;
			currentFrame = FrameCount - 1;
			return false;
		}
		
		public void Draw(float elapsed, SpriteBatch spriteBatch, GraphicsDevice graphicsDevice, SpriteFont font)
		{
			Rectangle bounds = graphicsDevice.Viewport.Bounds;
			
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
			
			if(State == EndingState.FadeOut)
			{
				spriteBatch.Draw(brushTexture, bounds, Color.Black * Math.Min(1f, currentTime / FadeOutTime));
			}
			else if(State == EndingState.Animating || State == EndingState.Waiting)
			{
				spriteBatch.Draw(brushTexture, bounds, Color.Black);
				spriteBatch.Draw(frames[currentFrame], bounds, Color.White);
			}
			else if(State == EndingState.FadeToMessage)
			{
				float amount = Math.Min(1f, currentTime / FadeToMessageTime);
				spriteBatch.Draw(brushTexture, bounds, Color.Black);
				// The frame fades out by the same amount the message fades in: at 0.25 s the frame
				// is drawn at 75% and the text at 25%.
				spriteBatch.Draw(frames[currentFrame], bounds, Color.White * (1f - amount));
				DrawMessage(spriteBatch, bounds, font, amount);
			}
			else
			{
				// The road is drawn behind again: the black lifts to half over a second.
				float amount = Math.Min(1f, currentTime / MessageFadeTime);
				// Alpha is 1 − amount × 0.5: opaque at first, 0.75 after half a second, and 0.5
				// from one second on.
				spriteBatch.Draw(brushTexture, bounds, Color.Black * (1f - amount * (1f - MessageBackground)));
				DrawMessage(spriteBatch, bounds, font, 1f);
			}
			
			spriteBatch.End();
		}
		
		private void DrawMessage(SpriteBatch spriteBatch, Rectangle bounds, SpriteFont font, float amount)
		{
			// Text is scaled to the viewport height: 1.2 at 1080 px, so 0.8 at 720 px. The block
			// of lines is centred vertically and each line horizontally.
			float scale = 1.2f * bounds.Height / 1080f;
			float lineHeight = font.LineSpacing * scale;
			float y = bounds.Y + (bounds.Height - lineHeight * message.Length) / 2;
			
			foreach(string line in message)
			{
				Vector2 size = font.MeasureString(line) * scale;
				spriteBatch.DrawString(font, line, new Vector2(bounds.X + (bounds.Width - size.X) / 2, y), Color.White * amount, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
				y += lineHeight;
			}
		}
	}
}
