/*
 * Tracks a kill combo: each AddCombo call restarts a countdown and raises the multiplier, and when
 * Update lets the countdown run out, BreakCombo turns the weighted kills times the multiplier into
 * a queue of dollars. Update then releases those dollars one at a time and flies each to a corner,
 * adding its score when it lands. Draw shows the live combo badge, its timer bar and the running
 * amount, then the final result for a short time after the break. CashAll banks every queued or
 * flying dollar at once, while Reset drops them without scoring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using DeadEnd.GameState;

namespace DeadEnd.RoadEngine
{
    public class ComboManager
    {
        /// <summary>
        /// Seconds a combo survives without a new kill; AddCombo refills the countdown to this
        /// value.
        /// </summary>
        private float _timeBeforeComboBreak = GameSettings.COMBO_TIME_BEFORE_COMBO_BREAKS;
        private Texture2D _texture;
        private Rectangle _dest;

        private float _remainingBeforeComboBreak;
        private int _currentCombo;
        private int _currentKill;
        private bool _inCombo;
        /// <summary>
        /// Cap on the multiplier only; _currentKill keeps counting past it.
        /// </summary>
        private int _maxCombo = 10;

        private float _timeComboDraw = GameSettings.COMBO_TIME_COMBO_STAYS_ON_SCREEN;
        /// <summary>
        /// Each fat kill adds 2 on top of its normal count, so it is worth 3 in the payout and in
        /// the displayed amount.
        /// </summary>
        private int _currentFatCount;
        private float _currentComboDraw;
        private bool _comboDraw;
        private int _comboDrawId;
        private int _killDraw;
        private Rectangle _timerBackgroundDest;
        private Rectangle _timerForegroundDest;

        private System.Random _random = new Random();
        private int _backSplashId;

        private ScoreManager _scoreManager;

        private SpriteFont _font;
        private float _fontScale = 0.6f;
        private Vector2 _fontPosition;
        private string _money;
        private System.Globalization.CultureInfo _culture = new System.Globalization.CultureInfo("en-US");
        /// <summary>
        /// Dollars in flight, each with progress from 0 at the start point to 1 at the end point.
        /// </summary>
        private List<Dollar> _dollarsToSend;
        private bool _usedWiper;
        /// <summary>
        /// Dollars owed by broken combos but not yet released; Update takes them off at most one
        /// per call.
        /// </summary>
        private int _remainingDollarsToSend;
        private float _timeBetweenDollarSending = 0.1f;
        private float _timeSinceLastDollarSending;
        private Vector2 _startDollarPosition;
        private Vector2 _endDollarPosition;
        private float _timeToTravelDollar = 0.25f;
        private float _dollarScale = 1.0f;

        private uint _bestCombo;
        private uint _totalKill;
        /// <summary>
        /// Set if any kill in the current combo happened while Engine.IsTapeActive, which keeps the
        /// whole combo out of the best-combo, total-kill and mission updates.
        /// </summary>
        private bool _initiatedDuringTape;
        public ComboManager(Texture2D texture, Rectangle bounds, float scale, ScoreManager scoreManager, SpriteFont font)
        {
            _texture = texture;
            // The badge is 256x128 atlas cells scaled, centred at 80% of the width and half the
            // height, half as tall as it is wide.
            float size = 256.0f * scale;
            _dest = new Rectangle((int)((float)bounds.Width * 0.8f - size / 2.0f), (int)((float)bounds.Height * 0.5f - size / 4.0f), (int)size, (int)(size / 2.0f));

            // The timer bar is a quarter of the badge width and 5% of its size tall, with a gap of
            // one bar height below the badge.
            _timerBackgroundDest = new Rectangle((int)((float)bounds.Width * 0.8f - size * 0.25f / 2.0f), (int)(size * 0.05f) + _dest.Y + _dest.Height, (int)(size * 0.25f), (int)(size * 0.05f));
            // The foreground is inset by 10% of the bar height on each side; Update rescales only
            // its width.
            _timerForegroundDest = new Rectangle((int)(_timerBackgroundDest.X + _timerBackgroundDest.Height * 0.1f), (int)(_timerBackgroundDest.Y + _timerBackgroundDest.Height * 0.1f), (int)(_timerBackgroundDest.Width - _timerBackgroundDest.Height * 0.2f), (int)(_timerBackgroundDest.Height - _timerBackgroundDest.Height * 0.2f));
            _fontPosition = new Vector2((float)bounds.Width * 0.8f, (float)bounds.Height * 0.4f);

            _startDollarPosition = new Vector2((float)bounds.Width * 0.8f, (float)bounds.Height * 0.4f);
            _endDollarPosition = new Vector2((float)bounds.Width * 0.95f, (float)bounds.Height * 0.15f);
            _dollarScale *= scale;

            _scoreManager = scoreManager;
            _dollarsToSend = new List<Dollar>();

            _font = font;
            _fontScale *= scale;
        }

        /// <summary>
        /// Banks everything at once: with 3 dollars flying and 5 queued, 8 times
        /// SCORE_PER_SINGLE_ZOMBIE is added in one call, and no cash sound plays.
        /// </summary>
        public void CashAll()
        {
            _scoreManager.AddSore(GameSettings.SCORE_PER_SINGLE_ZOMBIE * (uint)_dollarsToSend.Count + GameSettings.SCORE_PER_SINGLE_ZOMBIE * (uint)_remainingDollarsToSend);
            _remainingDollarsToSend = 0;
            _dollarsToSend.Clear();
        }

        /// <summary>
        /// Clears the statistics and drops pending dollars without scoring them; the combo in
        /// progress is kept.
        /// </summary>
        public void Reset()
        {
            _bestCombo = 0;
            _remainingDollarsToSend = 0;
            _dollarsToSend.Clear();
            _totalKill = 0;
        }

        public uint GetBestCombo()
        {
            return _bestCombo;
        }

        public uint GetTotalKill()
        {
            return _totalKill;
        }

        public void Update(float elapsed)
        {
            for (int i = 0; i < _dollarsToSend.Count; i++)
            {
                // Progress per call is elapsed / 0.25, so each dollar reaches the corner in a
                // quarter of a second.
                float move = elapsed / _timeToTravelDollar;
                _dollarsToSend[i].RelativePosition += move;

                if (_dollarsToSend[i].RelativePosition >= 1.0f)
                {
                    _dollarsToSend.RemoveAt(i);
                    // Steps the index back after RemoveAt so the element that moved into slot i is
                    // not skipped.
                    i--;
                    _scoreManager.AddSore(GameSettings.SCORE_PER_SINGLE_ZOMBIE);
                    SoundEngine.SoundManager.PlaySfx_CashFlip();
                }
            }

            if (_remainingDollarsToSend > 0)
            {
                _timeSinceLastDollarSending += elapsed;

                if (_timeSinceLastDollarSending >= _timeBetweenDollarSending)
                {
                    // Subtracting the interval instead of zeroing keeps a steady 0.1 s rhythm when
                    // frames are uneven.
                    _timeSinceLastDollarSending -= _timeBetweenDollarSending;
                    _dollarsToSend.Add(new Dollar());
                    _remainingDollarsToSend--;
                }
            }
            else
            {
                // With nothing queued the clock stays at zero, so a new payout releases its first
                // dollar one interval after it starts.
                _timeSinceLastDollarSending = 0.0f;
            }

            if (_inCombo)
            {
                _remainingBeforeComboBreak -= elapsed;
                if (_remainingBeforeComboBreak <= 0)
                    BreakCombo();

                // The bar shrinks in step with the countdown; once BreakCombo zeroes the remaining
                // time, its width becomes 0.
                _timerForegroundDest.Width = (int)((_timerBackgroundDest.Width - _timerBackgroundDest.Height * 0.2f) * (_remainingBeforeComboBreak / _timeBeforeComboBreak));
            }
            else if(_comboDraw)
            {
                _currentComboDraw += elapsed;
                if (_currentComboDraw >= _timeComboDraw)
                    _comboDraw = false;
            }
        }

        /// <summary>
        /// Only counts once the multiplier is at least 2; the flag bars missions 15 and 16 for this
        /// combo and is cleared by BreakCombo.
        /// </summary>
        public void UsedWiper()
        {
            if (_currentCombo >= 2)
                _usedWiper = true;
        }

        /// <summary>
        /// Snapshots the combo for the final display before the counters are zeroed at the end, so
        /// the order of steps matters.
        /// </summary>
        public void BreakCombo()
        {
            _remainingBeforeComboBreak = 0;
            _comboDrawId = _currentCombo;
            _killDraw = _currentKill + _currentFatCount * 2;
            _comboDraw = true;
            // Random.Next excludes the upper bound, so the splash cell is 24, 25 or 26.
            _backSplashId = _random.Next(24, 27);
            _currentComboDraw = 0;
            
            if (_currentCombo >= 2)
            {
                SoundEngine.SoundManager.PlaySfx_Combo();
            }
            // Example: 4 kills, one of them fat, with multiplier 4 gives (4 + 2) * 4 = 24 dollars
            // to release.
            _remainingDollarsToSend += (_currentKill + _currentFatCount * 2) * _currentCombo;

            if (!_initiatedDuringTape)
            {
		        // The best combo stored is the largest raw kill count, not the capped multiplier.
		        _bestCombo = (uint)Math.Max((long)_bestCombo, (long)_currentKill);
                _totalKill += (uint)_currentKill;

                if (!_usedWiper && _currentKill >= 5)
                    MissionManager.ValidateMission(15);

                if (!_usedWiper && _currentKill >= _maxCombo)
                    MissionManager.ValidateMission(16);

                if (_currentKill >= _maxCombo)
                    MissionManager.ValidateMission(2);
            }


	        _usedWiper = false;
            _currentCombo = 0;
            _currentKill = 0;
            _currentFatCount = 0;
            _inCombo = false;
            _initiatedDuringTape = false;
        }

        /// <summary>
        /// Every kill restarts the full countdown, so a combo lasts as long as kills keep coming
        /// within that window.
        /// </summary>
        public void AddCombo(bool isFat)
        {
            _remainingBeforeComboBreak = _timeBeforeComboBreak;
            _currentCombo = Math.Min(_currentCombo + 1, _maxCombo);
            _currentKill++;

            if (isFat)
                _currentFatCount++;

            _inCombo = true;
            // A new kill cancels the final-result display from the previous combo.
            _comboDraw = false;
	        if(Engine.IsTapeActive)
		        _initiatedDuringTape = true;
        }

        /// <summary>
        /// Final mode shows the whole payout (kills times the score times the saved multiplier);
        /// live mode shows the base amount, followed by "x" and the multiplier once it reaches 2.
        /// </summary>
        private void DrawMoney(SpriteBatch spriteBatch, int kills, bool final)
        {
            // "C0" with the en-US culture gives a dollar sign, no decimals and thousands
            // separators, for example 1500 as "$1,500".
            if (final)
                _money = (kills * GameSettings.SCORE_PER_SINGLE_ZOMBIE * _comboDrawId).ToString("C0", _culture);
            else if (_currentCombo >= 2)
                _money = (kills * GameSettings.SCORE_PER_SINGLE_ZOMBIE).ToString("C0", _culture) + "x" + _currentCombo;
            else
                _money = (kills * GameSettings.SCORE_PER_SINGLE_ZOMBIE).ToString("C0", _culture);

            // Half the scaled text size is subtracted so the text is centred on _fontPosition.
            Vector2 position = _font.MeasureString(_money) * _fontScale / 2.0f;
            spriteBatch.DrawString(_font, _money, _fontPosition - position, Color.White, 0.0f, Vector2.Zero, _fontScale, SpriteEffects.None, 0.0f);                
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < _dollarsToSend.Count; i++)
            {
                // Each dollar moves in a straight line from start to end and shrinks as it goes
                // (scale 1 - progress), so it vanishes on arrival.
                Vector2 toDisplayPosition = _endDollarPosition - _startDollarPosition;
                toDisplayPosition *= _dollarsToSend[i].RelativePosition;
                // The origin (64, 32) is the centre of the 128x64 source cell, so the dollar is
                // placed and scaled around its centre.
                spriteBatch.Draw(_texture, _startDollarPosition + toDisplayPosition, new Rectangle(0, 896, 128, 64), Color.White, 0.0f, new Vector2(64.0f, 32.0f), (1.0f - _dollarsToSend[i].RelativePosition) * _dollarScale, SpriteEffects.None, 0.0f);
            }

            if (_currentCombo < 2 && _currentCombo >= 1)
            {
                DrawMoney(spriteBatch, _currentKill + _currentFatCount * 2, false);
            }
            else if(_currentCombo >= 2)
            {
                // The atlas is read as 4 columns of 256x128 cells; multiplier 3 gives cell 11,
                // which is column 3, row 2, so the source is at (768, 256).
                int comboId = _currentCombo - 2 + 10;
                spriteBatch.Draw(_texture, _dest, new Rectangle(comboId % 4 * 256, comboId / 4 * 128, 256, 128), Color.White);
                // The bar background and foreground come from two one-texel cells stretched to
                // fill their rectangles.
                spriteBatch.Draw(_texture, _timerBackgroundDest, new Rectangle(0, 1023, 1, 1), Color.White);
                spriteBatch.Draw(_texture, _timerForegroundDest, new Rectangle(1, 1023, 1, 1), Color.White);
                DrawMoney(spriteBatch, _currentKill + _currentFatCount * 2, false);
            }
            else if (_comboDraw && _comboDrawId >= 2)
            {
                // After the break the badge comes from cells 0 to 8, drawn on top of the randomly
                // chosen splash cell.
                int comboId = _comboDrawId - 2;
                spriteBatch.Draw(_texture, _dest, new Rectangle(_backSplashId % 4 * 256, _backSplashId / 4 * 128, 256, 128), Color.White);
                spriteBatch.Draw(_texture, _dest, new Rectangle(comboId % 4 * 256, comboId / 4 * 128, 256, 128), Color.White);
                DrawMoney(spriteBatch, _killDraw, true);
            }
        }

        private class Dollar
        {
            public float RelativePosition;
        }
    }
}
