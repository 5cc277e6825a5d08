/*
 * Draws stacked background layers into the top half of the screen, each scrolling sideways at its
 * own speed. The constructor loads one texture per layer and gives the moving layers speeds evenly
 * spaced from the start speed to the end speed. Update moves each layer by its speed times the
 * player's movement, plus its own auto-scroll, and wraps the offset by the texture width.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace DeadEnd.RoadEngine
{
    public class ParallaxRenderer
    {
        Texture2D[] _backgroundTextures;
        double[] _currentBackgroundX;
        int _screenWidth;
        double[] _scrollSpeed;
        double[] _autoScrollSpeed;
        Rectangle _bounds;


        public ParallaxRenderer(string folder, int backgroundCount, ContentManager content, Rectangle bounds, int fixedBackgroundCount, int startScrollSpeed, int endScrollSpeed)
        {
            _backgroundTextures = new Texture2D[backgroundCount];
            _currentBackgroundX = new double[backgroundCount];
            _scrollSpeed = new double[backgroundCount];
            _autoScrollSpeed = new double[backgroundCount];

            _bounds = bounds;

            for (int i = fixedBackgroundCount; i < backgroundCount; i++)
            {
                // The first fixedBackgroundCount layers keep speed 0. With 5 layers, 1 fixed,
                // start 10 and end 40, the step is 30 / 3 = 10, so layers 1 to 4 get 10, 20, 30
                // and 40. The Max stops a division by zero when there is only one moving layer.
                _scrollSpeed[i] = startScrollSpeed + ((float)(endScrollSpeed - startScrollSpeed) / (float)System.Math.Max(backgroundCount - fixedBackgroundCount - 1, 1)) * (i - fixedBackgroundCount);
            }


            for (int i = 0; i < backgroundCount; i++)
            {
                _backgroundTextures[i] = content.Load<Texture2D>("Backgrounds/" + folder + "/" + i);
            }
            // Source width in texels that keeps the screen's aspect when a texture's height fills
            // half the screen: an 800x480 screen with 240-texel layers reads 800 texels. Only the
            // height of layer 0 is used.
            _screenWidth = (int)(((float)bounds.Width / (float)bounds.Height) * (_backgroundTextures[0].Height * 2.0f));
        }

        public void Update(float moveAmount, double elapsedSeconds)
        {
            for (int i = 0; i < this._currentBackgroundX.Length; i++)
            {
                this._currentBackgroundX[i] += this._scrollSpeed[i] * moveAmount * elapsedSeconds + _autoScrollSpeed[i] * elapsedSeconds;
                // The C# remainder keeps the sign, so an offset that moves left stays negative
                // instead of wrapping to a positive value.
                this._currentBackgroundX[i] %= _backgroundTextures[i].Width;
            }
        }

        public void SetLayerAutoScrollSpeed(int layerIndex, double speed)
        {
            this._autoScrollSpeed[layerIndex] = speed;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < this._backgroundTextures.Length; i++)
            {
                // Layers are drawn in index order, so higher indices appear on top.
                spriteBatch.Draw(this._backgroundTextures[i], new Rectangle(_bounds.X, _bounds.Y, _bounds.Width, _bounds.Height / 2), new Rectangle((int)this._currentBackgroundX[i], 0, _screenWidth, _backgroundTextures[i].Height), Color.White);
            }
        }
    }
}
