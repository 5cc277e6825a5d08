/*
 * Central audio control for the game, keeping every sound in static fields. Background songs go
 * through MediaPlayer, one-shot effects through SoundEffect.Play, the drift loop through a
 * SoundEffectInstance, and the engine loop through an Android SoundPool whose playback rate
 * follows a pitch value. PreLoad must run before PlayMusic_MainMenu, and Load before any other
 * play, stop, Dispose, Desactivate or Activate call, because the fields stay null until then. Each
 * play method checks IsSoundAllowed together with the music or sfx flag, while the stop, pause and
 * resume paths do not check either one. Two flags record whether the drift and engine loops are
 * running, so Desactivate and Activate can pause and resume only those loops.
 */
#region Using Statements
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Media;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System.IO;
using Microsoft.Xna.Framework.Media;
using DeadEnd.GameState;
#endregion

namespace DeadEnd.SoundEngine
{
    public static class SoundManager
    {
        #region Declarations

        /// <summary>
        /// Shared generator, used only by PlaySfx_Splat to pick a splat variant.
        /// </summary>
        private static Random _random = new Random();

        /// <summary>
        /// Master gate, combined with IsMusicEnabled or IsSfxEnabled in every play method. Stop,
        /// pause and resume calls ignore it.
        /// </summary>
        public static bool IsSoundAllowed = true;
        /// <summary>
        /// Set these through the Enable and Disable methods. Writing a field directly skips the
        /// PlayerStats.SaveStats call, and turning music off that way does not stop the current
        /// song.
        /// </summary>
        public static bool IsMusicEnabled = true, IsSfxEnabled = true;
        /// <summary>
        /// The main menu song is loaded in PreLoad and the other two in Load, so only the menu song
        /// can play before Load has run.
        /// </summary>
        private static Song _mainMenuSong, _inGameSong, _8secTapeSong;

        private static SoundEffect
            _wilhelmSoundEffect,
            _cashoutSoundEffect,
            _gibSplashSound,
            _startDriftSoundEffect,
            _gunshotSoundEffect,
            _comboSoundEffect,
            _cashFlipSoundEffect,
            _copterSoundEffect,
            _carImpactSoundEffect,
            _zombieSmashSoundEffect,
            _clickSoundEffect,
            _errorSoundEffect,
            _zombieCarOnSoundEffect,
            _zombieCarOffSoundEffect,
            _death1SoundEffect,
            _death2SoundEffect,
            _trapImpactSoundEffect,
            _wipersSoundEffect,
            _missionSoundEffect,
            _tapeInsertSoundEffect,
            _boosterSoundEffect,
            _slowmoSoundEffect,
            _endingSoundEffect;

        /// <summary>
        /// Holds three interchangeable splat variants, filled by Load.
        /// </summary>
        private static SoundEffect[] _splatSoundEffect;

        // _carSoundInstance variables
        private static float _carPitch = 1f;
        /// <summary>
        /// Set when PlaySfx_Engine starts a stream and cleared by StopSfx_Engine. Desactivate and
        /// Activate touch the stream only while it is true.
        /// </summary>
        private static bool _isEnginePlaying = false;
        /// <summary>
        /// Created in Load with a limit of one simultaneous stream on the music audio stream.
        /// </summary>
        private static SoundPool _carSoundInstance;
        /// <summary>
        /// Sample id returned by SoundPool.Load, passed to Play and Unload.
        /// </summary>
        private static int _carSoundInstanceId;
        /// <summary>
        /// Stream id returned by SoundPool.Play and used by Pause, Resume, SetRate and Stop. It
        /// holds 0 until the engine has been started once.
        /// </summary>
        private static int _carSoundInstanceStreamId;

        // _driftSoundInstance variables
        private static bool _isDriftPlaying = false;
        /// <summary>
        /// Looping instance; _isDriftPlaying stops repeated PlaySfx_Drift calls from restarting it.
        /// </summary>
        private static SoundEffectInstance _driftSoundInstance;
        #endregion

        #region Functions

        /// <summary>
        /// Loads only the menu song, so menu music can start before the heavier Load pass.
        /// </summary>
        public static void PreLoad(ContentManager Content)
        {
            _mainMenuSong = Content.Load<Song>(@"Soundtrack/intro");
        }

        /// <summary>
        /// The activity is needed only to open car.wav from the APK assets for the SoundPool. All
        /// other sounds come through the content manager.
        /// </summary>
        public static void Load(ContentManager Content, AndroidGameActivity Activity)
        {
            _inGameSong = Content.Load<Song>(@"Soundtrack/ingame");
            _8secTapeSong = Content.Load<Song>(@"Soundtrack/8secTape");

            _wilhelmSoundEffect = Content.Load<SoundEffect>(@"Sounds/wilhelm");
            _cashoutSoundEffect = Content.Load<SoundEffect>(@"Sounds/cashout");
            _startDriftSoundEffect = Content.Load<SoundEffect>(@"Sounds/startDrift");
            _gibSplashSound = Content.Load<SoundEffect>(@"Sounds/gibsplash");
            _gunshotSoundEffect = Content.Load<SoundEffect>(@"Sounds/gunshot");
            _comboSoundEffect = Content.Load<SoundEffect>(@"Sounds/combo");
            _cashFlipSoundEffect = Content.Load<SoundEffect>(@"Sounds/cashFlip");
            _copterSoundEffect = Content.Load<SoundEffect>(@"Sounds/copter");
            _carImpactSoundEffect = Content.Load<SoundEffect>(@"Sounds/carImpact");
            _zombieSmashSoundEffect = Content.Load<SoundEffect>(@"Sounds/zombieSmash");
            _clickSoundEffect = Content.Load<SoundEffect>(@"Sounds/click");
            _errorSoundEffect = Content.Load<SoundEffect>(@"Sounds/error");
            _zombieCarOnSoundEffect = Content.Load<SoundEffect>(@"Sounds/zombieCarOn");
            _zombieCarOffSoundEffect = Content.Load<SoundEffect>(@"Sounds/zombieCarOff");
            _death1SoundEffect = Content.Load<SoundEffect>(@"Sounds/death1");
            _death2SoundEffect = Content.Load<SoundEffect>(@"Sounds/death2");
            _trapImpactSoundEffect = Content.Load<SoundEffect>(@"Sounds/trapImpact");

            _wipersSoundEffect = Content.Load<SoundEffect>(@"Sounds/wipers");
            _missionSoundEffect = Content.Load<SoundEffect>(@"Sounds/mission");
            _tapeInsertSoundEffect = Content.Load<SoundEffect>(@"Sounds/tapeInsert");
            _boosterSoundEffect = Content.Load<SoundEffect>(@"Sounds/booster");
            _slowmoSoundEffect = Content.Load<SoundEffect>(@"Sounds/slowmo");
            _endingSoundEffect = Content.Load<SoundEffect>(@"Sounds/ending");


            // load drift sound effect
            _driftSoundInstance = Content.Load<SoundEffect>(@"Sounds/drift").CreateInstance();
            // The instance then repeats until StopSfx_Drift stops it or Desactivate pauses it.
            _driftSoundInstance.IsLooped = true;

            // load splat sound effects
            _splatSoundEffect = new SoundEffect[3];
            // PlaySfx_Splat indexes this array by its length, so adding a variant only needs a
            // bigger array and another load.
            _splatSoundEffect[0] = Content.Load<SoundEffect>(@"Sounds/splat1");
            _splatSoundEffect[1] = Content.Load<SoundEffect>(@"Sounds/splat2");
            _splatSoundEffect[2] = Content.Load<SoundEffect>(@"Sounds/splat3");

            // load engine sound effect
            _carSoundInstance = new SoundPool(1, Android.Media.Stream.Music, 0);
            // SoundPool loads from a raw asset file descriptor, not through the content pipeline,
            // so car.wav must exist under Content/Sounds in the APK assets. Loading is
            // asynchronous, so a Play right after Load may not be heard. The pool keeps its own
            // copy of the descriptor, so the opened one is closed once Load returns.
            Android.Content.Res.AssetFileDescriptor carSoundFile = Activity.Assets.OpenFd(@"Content/Sounds/car.wav");
            // The second argument is the sample priority, 1.
            _carSoundInstanceId = _carSoundInstance.Load(carSoundFile, 1);
            carSoundFile.Close();
            _carSoundInstance.SetLoop(_carSoundInstanceId, -1);
        }

        /// <summary>
        /// Stops the engine stream before unloading its sample and releasing the pool. After
        /// Release the pool cannot be reused, so Load must run again before any engine call.
        /// </summary>
        public static void Dispose()
        {
            _carSoundInstance.Stop(_carSoundInstanceStreamId);

            _carSoundInstance.Unload(_carSoundInstanceId);
            _carSoundInstance.Release();
            _driftSoundInstance.Dispose();
        }

        #region Set Music/Sfx enabled/disabled

        /// <summary>
        /// Starts the main menu song right away, whatever screen is showing, but only if
        /// IsSoundAllowed is set. The new setting is then saved.
        /// </summary>
        public static void EnableMusic()
        {
            IsMusicEnabled = true;
            PlayMusic_MainMenu();
            PlayerStats.SaveStats();
        }

        /// <summary>
        /// Stops MediaPlayer even when IsSoundAllowed is false, then saves the setting.
        /// </summary>
        public static void DisableMusic()
        {
            IsMusicEnabled = false;
            MediaPlayer.Stop();
            PlayerStats.SaveStats();
        }

        /// <summary>
        /// Only flips the flag and saves it. The drift and engine loops start again on their next
        /// play call.
        /// </summary>
        public static void EnableSfx()
        {
            IsSfxEnabled = true;
            PlayerStats.SaveStats();
        }

        /// <summary>
        /// Already running drift and engine loops keep sounding until StopSfx_Drift or
        /// StopSfx_Engine is called, because only the play methods check this flag.
        /// </summary>
        public static void DisableSfx()
        {
            IsSfxEnabled = false;
            PlayerStats.SaveStats();
        }

        #endregion
        #region Functions Music

        /// <summary>
        /// MediaPlayer.Play replaces whatever song is playing. The menu song is set to repeat.
        /// </summary>
        public static void PlayMusic_MainMenu()
        {
            if (IsSoundAllowed && IsMusicEnabled)
            {
                MediaPlayer.Play(_mainMenuSong);
                MediaPlayer.IsRepeating = true;
            }
        }

        /// <summary>
        /// Replaces the current song with the in-game track and loops it.
        /// </summary>
        public static void PlayMusic_InGame()
        {
            if (IsSoundAllowed && IsMusicEnabled)
            {
                MediaPlayer.Play(_inGameSong);
                MediaPlayer.IsRepeating = true;
            }
        }

        /// <summary>
        /// Plays once with repeat off. After it ends, nothing here restarts other music.
        /// </summary>
        public static void PlayMusic_8secTape()
        {
            if (IsSoundAllowed && IsMusicEnabled)
            {
                MediaPlayer.Play(_8secTapeSong);
                MediaPlayer.IsRepeating = false;
            }
        }

        #endregion
        #region Functions Sfx

        /// <summary>
        /// Like the other one-shot effects below, each call starts a new independent playback, so
        /// rapid calls overlap instead of restarting.
        /// </summary>
        public static void PlaySfx_Booster()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _boosterSoundEffect.Play();
            }
        }

        public static void PlaySfx_Ending()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _endingSoundEffect.Play();
            }
        }

        public static void PlaySfx_Slowmo()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _slowmoSoundEffect.Play();
            }
        }

        public static void PlaySfx_TapeInsert()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _tapeInsertSoundEffect.Play();
            }
        }

        public static void PlaySfx_Wipers()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _wipersSoundEffect.Play();
            }
        }

        public static void PlaySfx_Mission()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _missionSoundEffect.Play();
            }
        }

        public static void PlaySfx_TrapImpact()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _trapImpactSoundEffect.Play();
            }
        }

        public static void PlaySfx_Death1()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _death1SoundEffect.Play();
            }
        }

        public static void PlaySfx_Death2()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _death2SoundEffect.Play();
            }
        }

        public static void PlaySfx_ZombieCarOn()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _zombieCarOnSoundEffect.Play();
            }
        }

        public static void PlaySfx_ZombieCarOff()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _zombieCarOffSoundEffect.Play();
            }
        }

        public static void PlaySfx_Click()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _clickSoundEffect.Play();
            }
        }


        public static void PlaySfx_Error()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _errorSoundEffect.Play();
            }
        }

        public static void PlaySfx_Copter()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _copterSoundEffect.Play();
            }
        }

        public static void PlaySfx_ZombieSmash()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _zombieSmashSoundEffect.Play();
            }
        }

        public static void PlaySfx_CarImpact()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _carImpactSoundEffect.Play();
            }
        }

        public static void PlaySfx_Cashout()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _cashoutSoundEffect.Play();
            }
        }

        public static void PlaySfx_Wilhelm()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _wilhelmSoundEffect.Play();
            }
        }

        /// <summary>
        /// Random.Next excludes the upper bound, so with three entries the index is 0, 1 or 2.
        /// </summary>
        public static void PlaySfx_Splat()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _splatSoundEffect[_random.Next(0, _splatSoundEffect.Length)].Play();
            }
        }

        public static void PlaySfx_GibSplash()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _gibSplashSound.Play();
            }
        }

        public static void PlaySfx_Gunshot()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _gunshotSoundEffect.Play();
            }
        }

        public static void PlaySfx_StartDrift()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _startDriftSoundEffect.Play();
            }
        }

        public static void PlaySfx_Combo()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _comboSoundEffect.Play();
            }
        }

        public static void PlaySfx_CashFlip()
        {
            if (IsSoundAllowed && IsSfxEnabled)
            {
                _cashFlipSoundEffect.Play();
            }
        }

        // drift
        public static void PlaySfx_Drift()
        {
            // Safe to call every frame: the flag means only the first call after a stop actually
            // starts playback.
            if (IsSoundAllowed && IsSfxEnabled)
            {
                if (!_isDriftPlaying)
                {
                    _driftSoundInstance.Play();
                    _isDriftPlaying = true;
                }
            }
        }

        /// <summary>
        /// Runs even when sound is disabled. Clearing the flag lets the next PlaySfx_Drift start
        /// the loop again from the beginning.
        /// </summary>
        public static void StopSfx_Drift()
        {
            _driftSoundInstance.Stop();
            _isDriftPlaying = false;
        }

        // engine
        public static void PlaySfx_Engine()
        {
            // The first call starts a new stream. Later calls while the flag is set resume that
            // same stream, which brings it back after a Desactivate pause.
            if (IsSoundAllowed && IsSfxEnabled)
            {
                if (!_isEnginePlaying)
                {
                    // The arguments are left and right volume 1, priority 0, loop -1 (repeat
                    // forever) and rate _carPitch, so a new stream starts at the last pitch set.
                    _carSoundInstanceStreamId = _carSoundInstance.Play(_carSoundInstanceId, 1f, 1f, 0, -1, _carPitch);
                    _isEnginePlaying = true;
                }
                else
                {
                    _carSoundInstance.Resume(_carSoundInstanceStreamId);
                }
            }
        }

        /// <summary>
        /// Pauses rather than stops, but clears the flag, so the next PlaySfx_Engine calls Play and
        /// gets a new stream id instead of resuming this one.
        /// </summary>
        public static void StopSfx_Engine()
        {
            _carSoundInstance.Pause(_carSoundInstanceStreamId);
            _isEnginePlaying = false;
        }

        /// <summary>
        /// The value is treated as octaves: the rate is 2 to the power pitch. For example 0 gives
        /// 1.0, 1 gives 2.0 and -1 gives 0.5. The rate is stored so a later new stream starts at
        /// it, and it is applied to the current stream id straight away.
        /// </summary>
        public static void SetPitch_Engine(float pitch)
        {
            _carPitch = (float) Math.Pow(2, pitch);
            _carSoundInstance.SetRate(_carSoundInstanceStreamId, _carPitch);
        }

        #endregion

        /// <summary>
        /// Pauses whichever loops are flagged as running but leaves both flags set, so Activate
        /// knows which ones to resume.
        /// </summary>
        public static void Desactivate()
        {
            if (_isEnginePlaying)
                _carSoundInstance.Pause(_carSoundInstanceStreamId);

            if (_isDriftPlaying)
                _driftSoundInstance.Pause();
        }

        /// <summary>
        /// Resumes the flagged loops without checking IsSoundAllowed or IsSfxEnabled.
        /// </summary>
        public static void Activate()
        {
            if (_isEnginePlaying)
                _carSoundInstance.Resume(_carSoundInstanceStreamId);

            if (_isDriftPlaying)
                _driftSoundInstance.Resume();
        }

        #endregion
    }
}
