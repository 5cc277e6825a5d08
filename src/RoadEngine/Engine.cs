/*
 * Runs one pseudo-3D driving run over a looping array of road segments. Update advances timers,
 * input, speed, steering, power-ups, collisions, missions and game over on each frame. Draw
 * renders the road and sprites into render targets at an internal resolution, then scales the
 * result to the screen and adds the HUD. Render computes lastDelta, lastSize and carPosition, and
 * the next Update uses them, so the two halves share state one frame apart. Render adds objects to
 * roadObjects as they come into view, while Update moves, culls and removes them. Call order: the
 * constructor, then the Road setter to reset a run, then Start for the intro, then Update and Draw
 * on every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using DeadEnd.ParticleEngine;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using DeadEnd.SoundEngine;
using DeadEnd.BloodsplatEngine;
using Microsoft.Xna.Framework.Input;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework.Input.Touch;
using Android.OS;
using Android.App;
using Android.Content;
using DeadEnd.FalseAdsEngine;

namespace DeadEnd.RoadEngine
{
    /// <summary>
    /// Owns every per-run system (road, player car, particles, blood splats, helicopters, shake,
    /// combo, score) and the input flags that drive them. Most state here is reset by the Road
    /// setter, so a new field that must start fresh each run needs a line there too.
    /// </summary>
    public class Engine
    {
        /// <summary>
        /// Replaced with a new instance whenever Road is set, and always stored in roadObjects as
        /// well. Its PosX is a pixel offset at internal resolution, not a road-width fraction like
        /// other objects.
        /// </summary>
        public PlayerCar PlayerCar { get; set; }
        /// <summary>
        /// Set true by the Road setter and false by Start, so it reports whether a reset has
        /// happened since the last run began.
        /// </summary>
        public bool AlreadyReloaded = false;

        #region attributes

        /// <summary>
        /// Segment array that Update and Render walk modulo its length, so the track loops forever.
        /// </summary>
        private Road road;

        /// <summary>
        /// Ratio from viewport to internal render size. It stays 0.8 unless the viewport is wider
        /// than 1280, when it becomes 1280/width. A 1920-wide screen gives about 0.667, so the
        /// internal width is 1280.
        /// </summary>
        private readonly float downScalingRation = 0.8f;

        private const float BloomThreshold = 0.1f;
        private const float BloomIntensity = 0.5f;
        private const int BlurPasses = 1;

        /// <summary>
        /// Height in pixels of each scan-line strip drawn for the road surface; 1 draws every row
        /// separately.
        /// </summary>
        private int drawHeight = 1;
        /// <summary>
        /// World length of one segment. Position divided by 5 and floored gives the segment index,
        /// so Position 12.5 lies in segment 2.
        /// </summary>
        private int roadSegmentSize = 5;
        /// <summary>
        /// Consecutive segments that share one stripe phase. The color counter runs 0..15 and
        /// divides by 4 to get a phase of 0..3.
        /// </summary>
        private int numberOfSegmentPerColor = 4;
        /// <summary>
        /// Single-texel source rectangles in the road texture. The first index is the segment
        /// template and the second is the texel column. Render reads columns 0..3 for the
        /// background band, 4..7 for the road edges and 8..11 for the surface.
        /// </summary>
        private Rectangle[,] roadTextureRectangle = new Rectangle[16, 16];
        /// <summary>
        /// Cells of 340 by 340 pixels in each road-object sheet. The first index is the animation
        /// frame (sheet column) and the second is the side or turning pose (sheet row).
        /// </summary>
        private Rectangle[,] roadObjectTextureRectangle = new Rectangle[3, 3];
        /// <summary>
        /// Seconds between horizontal flips of the shake-alert icon while a zombie rides the car.
        /// </summary>
        private float shakeFlipFlapTime = 0.2f;
        /// <summary>
        /// Road width factor of the first rendered segment, saved by Render. Update multiplies half
        /// the internal width by it to decide whether the car is on the grass.
        /// </summary>
        private float lastSize = 1.0f;
        private SpriteBatch spriteBatch;
        private ContentManager content;

        private Texture2D roadTexture;
        private Texture2D[] roadObjectsTexture;
        private Texture2D spritesTexture;
        private Texture2D shakeIconTexture;
        private float currentShakeFlipFlapTime;
        private SpriteEffects shakeIconEffect;
        /// <summary>
        /// Render pushes sprites from the nearest segment to the farthest, so popping the stack
        /// draws far sprites first and near ones over them.
        /// </summary>
        private Stack<SpriteDraw> sprites = new Stack<SpriteDraw>();
        private Random random = new Random();
        /// <summary>
        /// Source rectangles in the roadside sprite sheet, indexed by SpriteFrame.
        /// </summary>
        private Rectangle[] spriteTextureRectangle;
        /// <summary>
        /// Divisor applied to each roadside sprite's scale; the jump sprite uses 3, so it is drawn
        /// at a third of the base scale.
        /// </summary>
        private float[] spriteSizeFactor;
        /// <summary>
        /// Objects that move and take part in collisions. It holds the player, plus road objects
        /// that Render has listed once they are in view. Update removes an object when it leaves
        /// range or is hit.
        /// </summary>
        private List<ObjectOnRoad> roadObjects = new List<ObjectOnRoad>();
        /// <summary>
        /// Player's lateral offset in internal pixels, taken relative to twice the interpolated
        /// curve. Render sets it, and Update reads it on the next frame divided by the width.
        /// </summary>
        private float lastDelta;
        /// <summary>
        /// Pose used to pick the player sprite row and to bias gib direction.
        /// </summary>
        private CarTexSide currentCarSide;
        private int lastSegmentId;
        /// <summary>
        /// Template waiting to replace currentTemplate; -1 means none is pending.
        /// </summary>
        private int requestTemplate = -1;
        private int currentTemplate;
        /// <summary>
        /// Timer for a pending template change. It rises by 2 per second and swaps the template
        /// once it passes 1, about half a second later.
        /// </summary>
        private float blendBackground = 0.0f;
        /// <summary>
        /// False until the intro animation ends. Only then does Update run steering, damage,
        /// power-ups and collisions.
        /// </summary>
        private bool hasStarted;
        public bool GameOver;
        public bool HasWin;

        /// <summary>
        /// Base scales for an 800-pixel-wide target. The constructor multiplies the sprite and car
        /// scales by internalWidth/800, and the HUD scale by viewportWidth/800.
        /// </summary>
        private float spriteScale = 2.5f;
        private float carScale = 0.7f;
        private float hudScale = 0.7f;
        /// <summary>
        /// Color the scene target is cleared to before the parallax layers and road are drawn.
        /// </summary>
        private Color clearColor = new Color(39, 17, 25);
        private PlayerIndex playerIndex;

        private ParallaxRenderer parallaxRenderer;

        /// <summary>
        /// Render draws the road scene into sceneRenderTarget at internal resolution.
        /// </summary>
        private RenderTarget2D sceneRenderTarget;
        /// <summary>
        /// Holds blood splats after Draw has multiplied them by the wiper masks.
        /// </summary>
        private RenderTarget2D overexposureRenderTarget;
        /// <summary>
        /// Used twice in each Draw: first as the mask for the first wiper pass, then as the surface
        /// that the final frame is assembled on.
        /// </summary>
        private RenderTarget2D cleanMapRenderTarget;

        private GraphicsDevice graphicsDevice;

        /// <summary>
        /// Bursts of gibs on kills and when a zombie is shaken off; Render sets its location to the
        /// car each frame.
        /// </summary>
        private ParticleEmitter gibParticleEmitter;
        /// <summary>
        /// Tyre smoke from the rear wheels during the intro and while drifting.
        /// </summary>
        private ParticleEmitter driftParticleEmitter;
        private Texture2D particleTexture;

        /// <summary>
        /// Center of the player sprite in internal pixels, from the last Render. Update uses it to
        /// place drift smoke.
        /// </summary>
        private Vector2 carPosition;

        /// <summary>
        /// Drift smoke is emitted at most once per 34 ms; leftover time carries over so the rate
        /// holds at any frame rate.
        /// </summary>
        private double pauseBetweenEmit = 34.0f / 1000.0f;
        private double sinceLastDriftPart;

        private bool isPlayerDrifting = false;
        private SpriteEffects carSideEffect;

        /// <summary>
        /// Seconds that a turn of magnitude 0.6 or more has been held after full turning began;
        /// reaching DRIFT_LATENCE starts a drift.
        /// </summary>
        private float currentDriftLatence = 0;
        /// <summary>
        /// Seconds that a turn of magnitude 0.2 or more has been held; reaching TURN_SIDE_LATENCE
        /// sets fullTurning.
        /// </summary>
        private float currentTurnSideLatence = 0;
        /// <summary>
        /// 0 or 1. Added to the player's sprite row so that a held turn shows a sharper turning
        /// pose.
        /// </summary>
        private int fullTurning = 0;

        private Texture2D speedline1Texture;
        /// <summary>
        /// Booster length in seconds; picking up a bonus or using a booster sets currentBoosterTime
        /// to it.
        /// </summary>
        private float maxBoosterTimer = 2.0f;
        private float currentBoosterTime;
        /// <summary>
        /// Speed lines flip horizontally every 50 ms while the booster runs.
        /// </summary>
        private float speedlineFrameTime = 0.050f;
        private float currentSpeedlineFrameTime;
        private SpriteEffects speedlineFrame;

        /// <summary>
        /// Intro phases: the car spins its wheels in place for startDriftTime seconds, then steers
        /// to the road center over startTurnDriftTime seconds.
        /// </summary>
        private float startDriftTime = 1.0f;
        private float startTurnDriftTime = 1.0f;
        private float currentStartGameTime = 0.0f;
        private bool startingGameAnimation = false;
        /// <summary>
        /// Player PosX at the start of the intro; the second phase moves PosX from here to 0.
        /// </summary>
        private float startingPosX = 0.0f;

        private BloodsplatEmitter bloodsplatEngine;
        private Texture2D bloodsplatTexture;
        private Texture2D cleanMapTexture;
        private Texture2D cleanMapMaskTexture;
        private Texture2D cleanMapMaskRTexture;

        /// <summary>
        /// Wiper sweep state. During cleaningTime seconds, the first half rotates pass1angle from 0
        /// to -π and the second half rotates pass2angle from -π back to 0. Draw rotates the blood
        /// masks by these angles.
        /// </summary>
        private bool isCleaning = false;
        private float currentCleaningTime = 0;
        private float cleaningTime = 1.25f;
        private float pass1angle = 0;
        private Texture2D wipersTexture;
        /// <summary>
        /// Rotation of the wiper blade sprite, kept a quarter turn ahead of whichever pass angle is
        /// moving.
        /// </summary>
        private float wipersAngle;
        private float pass2angle = -MathHelper.Pi;


        private HelicopterManager helicopterManager;
        private Texture2D helicopterTexture;
        private Texture2D targetTexture;

        /// <summary>
        /// Four independent shakes: the whole scene, the tire bar, the shield bar and the power-up
        /// icons. Each one decays in its own Update call.
        /// </summary>
        private ScreenShakeManager screenShakeManager;
        private ScreenShakeManager tireBarShakeManager;
        private ScreenShakeManager shieldBarShakeManager;
        private ScreenShakeManager iconShakeManager;

        /// <summary>
        /// Which power-up icon shakes when it is used with none left: 0 booster, 1 bullet time, 2
        /// windshield.
        /// </summary>
        private int iconToShake = 0;

        private bool displayHud = false;
        private Texture2D iconsTexture;
        /// <summary>
        /// Unscaled icon side in pixels; it is multiplied by hudScale.
        /// </summary>
        private int iconSize = 50;

        private Rectangle tireIconDest;
        private Rectangle shieldIconDest;
        private Rectangle boosterIconDest;
        private Rectangle bulletTimeIconDest;
        private Rectangle windshieldIconDest;

        private Rectangle shakedBoosterIconDest;
        private Rectangle shakedBulletTimeIconDest;
        private Rectangle shakedWindshieldIconDest;

        /// <summary>
        /// Bar length in unscaled pixels per unit of life; the bar widths scale with MaxTireLife
        /// and MaxShieldLife.
        /// </summary>
        private int barWidth = 100;

        /// <summary>
        /// HUD origin as a fraction of viewport width, used for both X and Y.
        /// </summary>
        private float hudPosX = 0.05f;
        private float hudPosY = 0.05f;

        /// <summary>
        /// Bar sprites are cut from the particle texture: the bright cell is the frame and the dark
        /// cell is the fill.
        /// </summary>
        private Rectangle brightBarSource = new Rectangle(256, 384, 128, 128);
        private Rectangle darkBarSource = new Rectangle(128, 384, 128, 128);

        private SpriteFont hudFont;

        /// <summary>
        /// Bullet time scales elapsed time. Over the first 0.5 s it ramps from 1 down to 0.3, holds
        /// 0.3, then ramps back to 1 over the last 0.5 s of the 3 s total.
        /// </summary>
        private bool bulletTime = false;
        private float currentBulletTimeTime = 0;
        private float currentTimeModifier = 1.0f;
        private float targetBulletTimeModifier = 0.3f;
        private float bulletTimeDuration = 3.0f;
        private float startEndBulletTime = 0.5f;

        /// <summary>
        /// Sprite for the zombie riding the car. It is never part of roadObjects; only its
        /// animation frame, side and type are used.
        /// </summary>
        private bool hasZombieOnCar = false;
        private ObjectOnRoad zombieOnCar = new ObjectOnRoad(0, 0, 0, 0, ObjectOnRoadType.ZombiesCar1, CarTexSide.Back, false, false);
        /// <summary>
        /// Animation frame seen on the previous update, so damage is applied once when frame 2 is
        /// first reached.
        /// </summary>
        private int previousZombieOnCarFrame = 0;

        private ComboManager comboManager;
        private ScoreManager scoreManager;

        private GamePadState gamePadState;
        private GamePadState previousGamePadState;
        private KeyboardState keyboardState;
        private KeyboardState previousKeyboardState;
        /// <summary>
        /// A riding zombie is thrown off after bumpNeeded changes of steering direction;
        /// lastBumpVaue holds the sign of the last counted input.
        /// </summary>
        private int currentBump = 0;
        private float lastBumpVaue = 0;
        private int bumpNeeded = 5;

        /// <summary>
        /// Frame period of the death animation, chosen from the per-style values in DoGameOver.
        /// </summary>
        private float death1AnimFrameTime = 0.066f;
        private float death2AnimFrameTime = 0.066f;
        private float deathAnimFrameTime = 0.066f;
        private float currentDeathAnimFrameTime;
        /// <summary>
        /// Death animation frame 0..8. Render splits it into a column (frame % 3) and a row (frame
        /// / 3).
        /// </summary>
        private int currentDeathAnimFrame = 0;
        /// <summary>
        /// 1 when tires ran out and 2 when the shield ran out; DoGameOver(true) picks one at
        /// random.
        /// </summary>
        private int DeathStyle;

        /// <summary>
        /// Run results copied from the combo and score managers at game over.
        /// </summary>
        public uint KillCount = 0;
        public uint BestCombo = 0;
        public float Distance = 0;
        /// <summary>
        /// Distance since the last zombie kill; the pacifist missions compare against it.
        /// </summary>
        public float DistanceSinceLastKill = 0;
        public uint Score = 0;
        /// <summary>
        /// Set here whenever a pause is wanted; this class never clears it.
        /// </summary>
        public bool HasCalledPause;

        #region TUTORIAL
        /// <summary>
        /// The tutorial hint advances one frame every 0.5 s until the player first steers.
        /// </summary>
        private float tutoTime = 0.5f;
        private float currentTutoTime = 0;
        private int tutoFrame = 0;
        private bool displayTuto = false;
        #endregion

        #region TAPE
        /// <summary>
        /// A tape blinks between two icon frames every 0.3 s while one is available, and lasts 12 s
        /// once inserted. Its music starts 3 s after insertion.
        /// </summary>
        private float tapeFlipFlapTime = 0.3f;
        private int tapeFlipFlapFrame = 0;
        private float tapeDuraction = 12.0f;
        private float currentTapeFlipFlapTime = 0;
        private float currentTapeTime = 0;
        private float timeBeforeTapeMusic = 3.0f;
        private bool hasPlayedTapeMusic = false;
        /// <summary>
        /// Static so other code can check whether tape mode is running; while it is true, zombies
        /// do not jump on the car and the kill missions are not validated.
        /// </summary>
        public static bool IsTapeActive = false;

        private Rectangle tapeDest;
        #endregion

        #region VIBRATOR
        /// <summary>
        /// Android vibrator service used for 200 ms pulses on impacts.
        /// </summary>
        private Vibrator vibrator;
        public static bool IsVibrationAllowed = true;
        #endregion

        /// <summary>
        /// Bars at or below the low-life warning blink every 0.2 s; the fill is drawn only while
        /// the flag is true.
        /// </summary>
        private float flickTime = 0.2f;
        private float currentLowTireFlickTime = 0;
        private bool lowTireFlick = true;
        private float currentLowShieldFlickTime = 0;
        private bool lowShieldFlick = true;

        /// <summary>
        /// Size of the render targets and of every road projection, which is the viewport size
        /// times downScalingRation.
        /// </summary>
        public Rectangle InternalResolution { get; set; }
        public Camera Camera { get; set; }

        public bool DisplayTime { get; set; }

        /// <summary>
        /// Stops the engine sound and music and hides the HUD; Update keeps running unless the
        /// caller stops calling it.
        /// </summary>
        public void Pause()
        {
            SoundManager.StopSfx_Engine();
            MediaPlayer.Pause();
            displayHud = false;
        }

        /// <summary>
        /// Restarts sound and music, shows the HUD and clears both pause reasons, so a later pause
        /// is reported fresh.
        /// </summary>
        public void Resume()
        {
            SoundManager.PlaySfx_Engine();
            MediaPlayer.Resume();
            displayHud = true;
            PauseTriggeredByLowFrameRate = false;
            PauseTriggeredByLimit = false;
        }

        /// <summary>
        /// Begins the intro animation only once per run. Further calls before Road is set again do
        /// nothing, because startingGameAnimation or hasStarted stays true.
        /// </summary>
        public void Start()
        {
            if (!hasStarted && !startingGameAnimation)
            {
                AlreadyReloaded = false;
                startingGameAnimation = true;
                displayHud = true;
                displayTuto = true;
                tutoFrame = 0;
                // Tilt players see tutorial frames 2 and 3; touch players see frames 0 and 1.
                if (GameState.PlayerStats.TiltToTurn)
                {
                    tutoFrame = 2;
                }
                SoundManager.PlaySfx_StartDrift();
                MediaPlayer.Stop();
                SoundManager.PlayMusic_InGame();
                // Enables the drag gestures that UpdateTouch reads as swipes for booster, bullet
                // time and wipers.
                TouchPanel.EnabledGestures = GestureType.Tap | GestureType.VerticalDrag | GestureType.HorizontalDrag;
            }
        }

        /// <summary>
        /// Setting a road starts a fresh run. It needs at least one part, and the constructor must
        /// already have created scoreManager, comboManager and falseAdsManager.
        /// </summary>
        public Road Road
        {
            get
            {
                return road;
            }
            set
            {
                road = value;
                // Start from the first part's template, with no pending background change.
                currentTemplate = road.Parts[0].Template;
                lastDelta = 0;
                lastSize = 1;
                lastSegmentId = 0;
                this.PlayerCar = new PlayerCar();
                // The car starts at the left edge of the road in pixel units; the intro moves it
                // to 0.
                this.PlayerCar.PosX = (-road.Parts[0].Size / 2) * InternalResolution.Width;
                startingPosX = (-road.Parts[0].Size / 2) * InternalResolution.Width;
                // Replaces the stack and list, so objects from the old road are dropped. The new
                // player is re-added so the list always contains it.
                sprites = new Stack<SpriteDraw>();
                roadObjects = new List<ObjectOnRoad>();
                roadObjects.Add(this.PlayerCar);
                blendBackground = 0;
                requestTemplate = -1;
                hasStarted = false;
                GameOver = false;
                HasWin = false;
                currentStartGameTime = 0;
                startingGameAnimation = false;
                hasZombieOnCar = false;
                GameState.PlayerStats.ResetGame();
                KillCount = 0;
                BestCombo = 0;
                Distance = 0;
                Score = 0;
                scoreManager.Reset();
                comboManager.Reset();
                currentDeathAnimFrameTime = 0f;
                currentDeathAnimFrame = 0;
                AlreadyReloaded = true;
                DisplayEnding = false;
                frameCount = 0;
                totalFrameRate = 0;
                frameRateSampleCount = 0;
                timeSinceLastFrameRateCalculation = 0;
                timeSinceCountingFrameRate = 0;
                PauseTriggeredByLowFrameRate = false;
                PauseTriggeredByLimit = false;
                hasShownLimit = false;
                falseAdsManager.Clean();
                // Forces a collection after the old road and object graph are released.
                GC.Collect();
            }
        }

        public bool DisplayEnding = false;
        public static bool DrawMainMenu;

        #region FPS
        /// <summary>
        /// Frame rate sampling: Draw increments frameCount, and Update moves it into totalFrameRate
        /// once per second during the measurement window.
        /// </summary>
        int frameCount = 0;
        int totalFrameRate = 0;
        int frameRateSampleCount = 0;
        float timeSinceLastFrameRateCalculation = 0;
        float timeSinceCountingFrameRate = 0;
        public bool PauseTriggeredByLowFrameRate = false;
        public bool PauseTriggeredByLimit = false;
        #endregion

        #region FALSE ADS
        FalseAdsManager falseAdsManager;
        bool hasShownLimit = false;
        #endregion

        /// <summary>
        /// Per-frame touch results. UpdateTouch clears them at the start of every Update, so each
        /// lasts one frame.
        /// </summary>
        bool touchSwipeLeftRight = false;
        bool touchSwipeUp = false;
        bool touchSwipeDown = false;
        bool touchShake = false;
        bool touchPause = false;
        bool touchTape = false;
        /// <summary>
        /// Steering in -1..1 from a touch's horizontal position, or ±1 from tilt; 0 means no touch
        /// steering.
        /// </summary>
        float touchTurning = 0;

        /// <summary>
        /// Stays false if the accelerometer fails to start, which disables tilt steering and shake
        /// detection.
        /// </summary>
        bool accelerometerAvailable = false;
        Accelerometer accelerometer;
        Vector3 accelerometerValue;

        /// <summary>
        /// Per-frame gamepad and keyboard results, cleared at the start of UpdateInputs.
        /// </summary>
        bool wiperButton = false;
        bool boosterButton = false;
        bool slowmoButton = false;
        bool pauseButton = false;
        bool tapeButton = false;
        float gamePadTurning = 0;
        /// <summary>
        /// Dead zone for the left thumbstick; steering triggers only past ±0.35.
        /// </summary>
        private float triggerDZ = 0.35f;


        /// <summary>
        /// Loads every asset, sizes the internal resolution and HUD layout, and starts the sensors.
        /// It must run before the Road setter, which uses the managers created here.
        /// </summary>
        public Engine(SpriteBatch spriteBatch, Viewport viewport, ContentManager content, GraphicsDevice graphicsDevice, PlayerIndex index)
        {
            this.spriteBatch = spriteBatch;
            this.content = content;
            this.graphicsDevice = graphicsDevice;
            // Caps the internal width at 1280 on large screens; smaller screens keep the 0.8
            // ratio.
            if (graphicsDevice.Viewport.Bounds.Width > 1280)
            {
                downScalingRation = 1280.0f / graphicsDevice.Viewport.Bounds.Width;
            }
            InternalResolution = new Rectangle(0, 0, (int)(graphicsDevice.Viewport.Bounds.Width * downScalingRation), (int)(graphicsDevice.Viewport.Bounds.Height * downScalingRation));
            playerIndex = index;
            DisplayTime = true;
            this.PlayerCar = new PlayerCar();
            roadObjects.Add(this.PlayerCar);
            // The camera's third argument is 160 on an 800-pixel-wide internal target and scales
            // with the width.
            this.Camera = new Camera(260, 30, (int)(160.0f * (InternalResolution.Width / 800.0f)));
            spriteScale *= InternalResolution.Width / 800.0f;
            carScale *= InternalResolution.Width / 800.0f;
            hudFont = this.content.Load<SpriteFont>("Fonts/hudFont");
            // The HUD is drawn straight to the back buffer, so it scales with the viewport width
            // rather than the internal width.
            hudScale *= graphicsDevice.Viewport.Bounds.Width / 800.0f;
            scoreManager = new ScoreManager(hudFont, graphicsDevice.Viewport.Bounds, hudScale);
            comboManager = new ComboManager(this.content.Load<Texture2D>("UI/combo"), graphicsDevice.Viewport.Bounds, hudScale, scoreManager, hudFont);

            falseAdsManager = new FalseAdsManager(this.content.Load<Texture2D>("UI/fullgame"), carScale, graphicsDevice.Viewport.Bounds);

            // Tire, shield and booster icons are stacked down the left side. Each sits one icon
            // height below the previous, and the booster row starts at the base offset plus two
            // icon heights.
            tireIconDest = new Rectangle((int)(graphicsDevice.Viewport.Bounds.Width * hudPosX + graphicsDevice.Viewport.Bounds.X), (int)(graphicsDevice.Viewport.Bounds.Width * hudPosY + graphicsDevice.Viewport.Bounds.Y), (int)(iconSize * hudScale), (int)(iconSize * hudScale));
            shieldIconDest = new Rectangle((int)(graphicsDevice.Viewport.Bounds.Width * hudPosX + graphicsDevice.Viewport.Bounds.X), (int)(graphicsDevice.Viewport.Bounds.Width * hudPosY + graphicsDevice.Viewport.Bounds.Y) + tireIconDest.Height, (int)(iconSize * hudScale), (int)(iconSize * hudScale));
            boosterIconDest = new Rectangle((int)(graphicsDevice.Viewport.Bounds.Width * hudPosX + graphicsDevice.Viewport.Bounds.X), (int)(graphicsDevice.Viewport.Bounds.Width * hudPosY + graphicsDevice.Viewport.Bounds.Y) + tireIconDest.Height + shieldIconDest.Height, (int)(iconSize * hudScale), (int)(iconSize * hudScale));
            // Bullet time and windshield icons sit on the booster row, 3 and 6 icon widths to the
            // right, leaving room for their counters.
            bulletTimeIconDest = new Rectangle(boosterIconDest.X + boosterIconDest.Width * 3, boosterIconDest.Y, boosterIconDest.Width, boosterIconDest.Height);
            windshieldIconDest = new Rectangle(boosterIconDest.X + boosterIconDest.Width * 6, boosterIconDest.Y, boosterIconDest.Width, boosterIconDest.Height);

            // The tape icon is a square 0.2 of the viewport height, at 10% of the width and 40% of
            // the height. UpdateTouch tests the same box for tape taps.
            tapeDest = new Rectangle((int)(graphicsDevice.Viewport.Bounds.X + (graphicsDevice.Viewport.Bounds.Width * hudPosX * 2)), (int)(graphicsDevice.Viewport.Bounds.Y + (graphicsDevice.Viewport.Bounds.Height * 0.4f)), (int)(graphicsDevice.Viewport.Bounds.Height * 0.2f), (int)(graphicsDevice.Viewport.Bounds.Height * 0.2f));

            roadTexture = this.content.Load<Texture2D>("Textures/road");
            // Indexed by ObjectOnRoadType; Render picks the sheet through SpriteDraw.TextureId.
            roadObjectsTexture = new Texture2D[9];
            roadObjectsTexture[(int)ObjectOnRoadType.Player] = this.content.Load<Texture2D>("Cars/player");
            roadObjectsTexture[(int)ObjectOnRoadType.Zombie1] = this.content.Load<Texture2D>("RoadObjects/zombies1");
            roadObjectsTexture[(int)ObjectOnRoadType.Traps1] = this.content.Load<Texture2D>("RoadObjects/traps1");
            roadObjectsTexture[(int)ObjectOnRoadType.FatZombie1] = this.content.Load<Texture2D>("RoadObjects/fatZombies1");
            roadObjectsTexture[(int)ObjectOnRoadType.ZombiesCar1] = this.content.Load<Texture2D>("RoadObjects/zombiesCar1");
            roadObjectsTexture[(int)ObjectOnRoadType.Death1] = this.content.Load<Texture2D>("RoadObjects/death1");
            roadObjectsTexture[(int)ObjectOnRoadType.Death2] = this.content.Load<Texture2D>("RoadObjects/death2");
            roadObjectsTexture[(int)ObjectOnRoadType.Hummer1] = this.content.Load<Texture2D>("RoadObjects/hummer1");
            spritesTexture = this.content.Load<Texture2D>("Textures/sprites");
            shakeIconTexture = this.content.Load<Texture2D>("UI/audiobuttons");
            particleTexture = this.content.Load<Texture2D>("Particles/gibs");
            // Gib particles are larger and faster (scale carScale/2, speed 1500·carScale) than
            // drift smoke (carScale/5, 3000·carScale).
            gibParticleEmitter = new ParticleEmitter(particleTexture, Vector2.Zero, carScale / 2, 1500 * carScale);
            driftParticleEmitter = new ParticleEmitter(particleTexture, Vector2.Zero, carScale / 5, 3000 * carScale);
            bloodsplatTexture = this.content.Load<Texture2D>("Particles/bloodsplat");
            bloodsplatEngine = new BloodsplatEmitter(bloodsplatTexture, carScale, InternalResolution);
            SoundManager.SetPitch_Engine(-0.5f);
            // Four parallax city layers; layer 1 also scrolls by itself.
            parallaxRenderer = new ParallaxRenderer("City", 4, content, InternalResolution, 1, 32, 128);
            parallaxRenderer.SetLayerAutoScrollSpeed(1, 8.0f);
            speedline1Texture = this.content.Load<Texture2D>("Gfx/speedline1");
            cleanMapTexture = this.content.Load<Texture2D>("Gfx/cleanMap");
            cleanMapMaskTexture = this.content.Load<Texture2D>("Gfx/cleanMapMask");
            cleanMapMaskRTexture = this.content.Load<Texture2D>("Gfx/cleanMapMaskR");
            wipersTexture = this.content.Load<Texture2D>("Gfx/wipers");

            helicopterTexture = this.content.Load<Texture2D>("Ennemies/helicopter");
            targetTexture = this.content.Load<Texture2D>("Ennemies/target");
            helicopterManager = new HelicopterManager(helicopterTexture, targetTexture, InternalResolution, carScale);

            iconsTexture = this.content.Load<Texture2D>("UI/icons");

            screenShakeManager = new ScreenShakeManager(carScale);
            tireBarShakeManager = new ScreenShakeManager(hudScale);
            shieldBarShakeManager = new ScreenShakeManager(hudScale);
            iconShakeManager = new ScreenShakeManager(hudScale);

            // Rows 0..7 of the table use texels (j, i) and rows 8..15 use texels (j+8, i). For
            // example, entry [9, 4] is texel (12, 1).
            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    roadTextureRectangle[i, j] = new Rectangle(j, i, 1, 1);
                    roadTextureRectangle[i + 8, j] = new Rectangle(j + 8, i, 1, 1);
                }
            }

            // Road-object sheets are split into a 3 by 3 grid of 340-pixel cells; entry [frame,
            // side] is at (frame·340, side·340).
            int size = 340;

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    roadObjectTextureRectangle[j, i] = new Rectangle(j * size, i * size, size, size);
                }
            }

            // Both must run after the textures load; InitPostProcessEffects also frees any
            // existing targets first.
            InitSpriteRectangle();
            InitPostProcessEffects();

            // Seeds the previous input states with the current ones, so a button already held at
            // startup does not count as a fresh press.
            gamePadState = GamePad.GetState(PlayerIndex.One);
            keyboardState = Keyboard.GetState();
            previousGamePadState = gamePadState;
            previousKeyboardState = keyboardState;

            // On failure an error message is written and tilt stays disabled; any other exception
            // type still propagates.
            try
            {
                accelerometer = new Accelerometer();
                accelerometer.Start();
                accelerometerAvailable = true;
            }
            catch (AccelerometerFailedException e)
            {
                System.Console.Out.Write("Failed to init accelerometer" + e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                System.Console.Out.Write("No accelerometer: " + e.Message);
            }

            // Retrieved through the Android activity; Update calls it only when vibration is
            // enabled in the player stats and allowed by IsVibrationAllowed.
            vibrator = (Vibrator)Game.Activity.GetSystemService(Context.VibratorService);
        }

        /// <summary>
        /// Fills the roadside sprite atlas by hand: each SpriteFrame maps to a pixel rectangle and
        /// a size divisor.
        /// </summary>
        private void InitSpriteRectangle()
        {
            spriteTextureRectangle = new Rectangle[6];
            spriteTextureRectangle[(int)SpriteFrame.Tree1] = new Rectangle(0, 0, 149, 292);
            spriteTextureRectangle[(int)SpriteFrame.Cone1] = new Rectangle(163, 22, 42, 42);
            spriteTextureRectangle[(int)SpriteFrame.Cone2] = new Rectangle(226, 22, 42, 42);
            spriteTextureRectangle[(int)SpriteFrame.Tree2] = new Rectangle(282, 0, 151, 293);
            spriteTextureRectangle[(int)SpriteFrame.Cone3] = new Rectangle(163, 73, 42, 42);
            spriteTextureRectangle[(int)SpriteFrame.Jump1] = new Rectangle(0, 304, 442, 208);

            spriteSizeFactor = new float[6];
            spriteSizeFactor[(int)SpriteFrame.Tree1] = 1;
            spriteSizeFactor[(int)SpriteFrame.Cone1] = 1;
            spriteSizeFactor[(int)SpriteFrame.Cone2] = 1;
            spriteSizeFactor[(int)SpriteFrame.Tree2] = 1;
            spriteSizeFactor[(int)SpriteFrame.Cone3] = 1;
            spriteSizeFactor[(int)SpriteFrame.Jump1] = 3;
        }

        /// <summary>
        /// Disposes and nulls all three render targets, for example when the app is suspended. Draw
        /// cannot run again until InitPostProcessEffects recreates them.
        /// </summary>
        public void CleanRenderTargetForSuspension()
        {
            CleanRenderTarget(sceneRenderTarget);
            CleanRenderTarget(overexposureRenderTarget);
            CleanRenderTarget(cleanMapRenderTarget);
            sceneRenderTarget = null;
            overexposureRenderTarget = null;
            cleanMapRenderTarget = null;
        }
        private void CleanRenderTarget(RenderTarget2D rt)
        {
            if (rt != null)
                rt.Dispose();
        }

        /// <summary>
        /// Recreates the three internal-resolution targets using the back buffer's surface format,
        /// depth format and sample count. With DiscardContents, a target's contents are not kept
        /// when another target is bound, which is why Draw clears each one before use.
        /// </summary>
        public void InitPostProcessEffects()
        {
            CleanRenderTargetForSuspension();
            // Look up the bounds and format of the current back buffer, so we can
            // match that when creating the intermediate render targets.
            PresentationParameters pp = graphicsDevice.PresentationParameters;

            int width = InternalResolution.Width;
            int height = InternalResolution.Height;

            SurfaceFormat format = pp.BackBufferFormat;

            sceneRenderTarget = new RenderTarget2D(graphicsDevice, width, height, false, format, pp.DepthStencilFormat, pp.MultiSampleCount, RenderTargetUsage.DiscardContents);
            overexposureRenderTarget = new RenderTarget2D(graphicsDevice, width, height, false, format, pp.DepthStencilFormat, pp.MultiSampleCount, RenderTargetUsage.DiscardContents);
            cleanMapRenderTarget = new RenderTarget2D(graphicsDevice, width, height, false, format, pp.DepthStencilFormat, pp.MultiSampleCount, RenderTargetUsage.DiscardContents);
        }

        public void UnloadContent()
        {
            CleanRenderTargetForSuspension();
        }

        /// <summary>
        /// Ends the run. It breaks and cashes the combo, copies the final stats, stops drift,
        /// booster, bullet time and tape, switches to menu music, and chooses the death animation.
        /// If forced, the death style is random; otherwise the caller must set DeathStyle first.
        /// </summary>
        public void DoGameOver(bool forced)
        {
            GameOver = true;
            comboManager.BreakCombo();
            comboManager.CashAll();
            displayHud = false;
            Score = scoreManager.GetScore();
            Distance = scoreManager.GetDistance();
            BestCombo = comboManager.GetBestCombo();
            KillCount = comboManager.GetTotalKill();
            currentTurnSideLatence = 0;
            currentDriftLatence = 0;
            fullTurning = 0;
            isPlayerDrifting = false;
            SoundManager.StopSfx_Drift();
            SoundManager.StopSfx_Engine();
            currentCarSide = CarTexSide.Back;
            currentBoosterTime = 0;
            bulletTime = false;
            currentBulletTimeTime = 0;
            currentTapeTime = 0;
            hasPlayedTapeMusic = false;
            IsTapeActive = false;
            MediaPlayer.Stop();
            SoundManager.PlayMusic_MainMenu();
            // A zombie still riding the car is shaken off with gibs so it does not stay on the
            // death animation.
            if (hasZombieOnCar)
            {
                gibParticleEmitter.Emit(17, 2, 6, 2.7f, 3.6f);
                hasZombieOnCar = false;
                SoundManager.PlaySfx_ZombieCarOff();
                SoundManager.PlaySfx_Splat();
                currentBump = 0;
                lastBumpVaue = 0;
                previousZombieOnCarFrame = 0;
            }

            if (forced)
            {
                // Random.Next with an exclusive upper bound of 3 gives 1 or 2.
                DeathStyle = random.Next(1, 3);
            }
            // When the ending screen is showing, the death sound is skipped.
            if (!DisplayEnding)
            {
                if (DeathStyle == 1)
                {
                    deathAnimFrameTime = death1AnimFrameTime;
                    SoundManager.PlaySfx_Death1();
                }
                else
                {
                    deathAnimFrameTime = death2AnimFrameTime;
                    SoundManager.PlaySfx_Death2();
                }
            }

            // Switches touch gestures to tap and free drag for the game over screen.
            TouchPanel.EnabledGestures = GestureType.Tap | GestureType.FreeDrag;
        }

        /// <summary>
        /// Runs one frame. Input is polled first, then the time scale is applied, then timers,
        /// movement, missions and culling run. Gameplay runs only after the intro and the intro
        /// animation runs only before it; the effects and managers update in every state.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            gamePadState = GamePad.GetState(PlayerIndex.One);
            keyboardState = Keyboard.GetState();
            UpdateTouch();
            UpdateInputs();

            // The flicker timers run on unscaled time, because bullet time is applied later in
            // this method.
            if (GameState.PlayerStats.TireLife <= GameState.GameSettings.WARNING_LOW_LIFE)
            {
                currentLowTireFlickTime += elapsedTime;
                if (currentLowTireFlickTime >= flickTime)
                {
                    currentLowTireFlickTime -= flickTime;
                    lowTireFlick = !lowTireFlick;
                }
            }
            else
            {
                lowTireFlick = true;
            }

            if (GameState.PlayerStats.ShieldLife <= GameState.GameSettings.WARNING_LOW_LIFE)
            {
                currentLowShieldFlickTime += elapsedTime;
                if (currentLowShieldFlickTime >= flickTime)
                {
                    currentLowShieldFlickTime -= flickTime;
                    lowShieldFlick = !lowShieldFlick;
                }
            }
            else
            {
                lowShieldFlick = true;
            }

            // Reshapes elapsedTime for everything below it. For example, at 0.25 s the modifier is
            // 1 − 0.7·(0.25/0.5) = 0.65. From 0.5 s to 2.5 s it holds 0.3, at 2.75 s it is back to
            // 0.65, and at 3 s bullet time ends.
            if (bulletTime)
            {
                currentBulletTimeTime += elapsedTime;
                currentTimeModifier = 1.0f;

                if (currentBulletTimeTime <= startEndBulletTime)
                {
                    currentTimeModifier -= (1.0f - targetBulletTimeModifier) * (currentBulletTimeTime / startEndBulletTime);
                }
                else if (currentBulletTimeTime < bulletTimeDuration && currentBulletTimeTime >= bulletTimeDuration - startEndBulletTime)
                {
                    currentTimeModifier -= (1.0f - targetBulletTimeModifier) * ((bulletTimeDuration - currentBulletTimeTime) / startEndBulletTime);
                }
                else if (currentBulletTimeTime >= bulletTimeDuration)
                {
                    currentTimeModifier = 1.0f;
                    currentBulletTimeTime = 0;
                    bulletTime = false;
                }
                else
                {
                    currentTimeModifier = targetBulletTimeModifier;
                }                
                elapsedTime *= currentTimeModifier;
            }

            // The death animation keeps stepping after game over and stops on frame 8, the last of
            // the 3 by 3 grid.
            if (GameOver)
            {
                currentDeathAnimFrameTime += elapsedTime;
                if (currentDeathAnimFrameTime >= deathAnimFrameTime)
                {
                    currentDeathAnimFrameTime -= deathAnimFrameTime;
                    currentDeathAnimFrame = currentDeathAnimFrame + 1;
                    if (currentDeathAnimFrame == 9) 
                    {
                        currentDeathAnimFrame = 8;
                    }
                }
            }

            //Tuto
            if(displayTuto)
            {
                currentTutoTime += elapsedTime;
                if(currentTutoTime >= tutoTime)
                {
                    currentTutoTime -= tutoTime;
                    tutoFrame++;
                    if (GameState.PlayerStats.TiltToTurn && tutoFrame == 4)
                    {
                        tutoFrame = 2;
                    }
                    else if(!GameState.PlayerStats.TiltToTurn && tutoFrame == 2)
                    {
                        tutoFrame = 0;
                    }
                }
            }

            //TAPES
            if (MissionManager.TapeAvailable > 0 && currentTapeTime == 0)
            {
                currentTapeFlipFlapTime += elapsedTime;

                if (currentTapeFlipFlapTime >= tapeFlipFlapTime)
                {
                    currentTapeFlipFlapTime -= tapeFlipFlapTime;
                    tapeFlipFlapFrame++;
                    tapeFlipFlapFrame = tapeFlipFlapFrame % 2;
                }
            }
            else if (currentTapeTime > 0)
            {
                currentTapeTime -= elapsedTime;
                IsTapeActive = true;
                if(!hasPlayedTapeMusic && currentTapeTime <= tapeDuraction - timeBeforeTapeMusic)
                {
                    SoundManager.PlayMusic_8secTape();
                    hasPlayedTapeMusic = true;
                }
                else if (currentTapeTime <= 0)
                {
                    currentTapeTime = 0;
                    IsTapeActive = false;
                    SoundManager.PlayMusic_InGame();
                }
            }


            // Converts seconds into frames at 60 per second, so speeds are in units per 1/60 s; a
            // 1/30 s frame gives a factor of 2.
            float elapsedTimeFactor = (elapsedTime * 60);
            // Uses the lastDelta from the previous Render, as a fraction of internal width, for
            // collision and helicopter tests.
            float normalizedDelta = lastDelta / InternalResolution.Width;

            // The booster raises the speed cap. Above the cap the car slows by Deceleration per
            // frame-unit, but never below the cap.
            this.PlayerCar.TrueMaxSpeed = this.PlayerCar.MaxSpeed + (currentBoosterTime > 0 ? this.PlayerCar.BoosterSpeedBonus : 0);
            if (this.PlayerCar.Speed > this.PlayerCar.TrueMaxSpeed)
            {
                this.PlayerCar.Speed -= elapsedTimeFactor * this.PlayerCar.Deceleration;
                if (this.PlayerCar.Speed < this.PlayerCar.TrueMaxSpeed)
                {
                    this.PlayerCar.Speed = this.PlayerCar.TrueMaxSpeed;
                }
            }
            this.PlayerCar.Position += this.PlayerCar.Speed * elapsedTimeFactor;
            // Each 5000 units of Position count as one unit of distance for the score, the
            // missions and the run stats.
            scoreManager.AddDistance(this.PlayerCar.Speed * elapsedTimeFactor / 5000);
            Distance += this.PlayerCar.Speed * elapsedTimeFactor / 5000;
            DistanceSinceLastKill += this.PlayerCar.Speed * elapsedTimeFactor / 5000;

            // Only the highest pacifist threshold reached is validated on each frame, checked from
            // the largest down.
            if (DistanceSinceLastKill >= MissionManager.PacifistMission3)
            {
                MissionManager.ValidateMission(13);
            }
            else if (DistanceSinceLastKill >= MissionManager.PacifistMission2)
            {
                MissionManager.ValidateMission(12);
            }
            else if (DistanceSinceLastKill >= MissionManager.PacifistMission1)
            {
                MissionManager.ValidateMission(11);
            }


            if (!MissionManager.MissionAccomplished[(int)MissionManager.MissionEnum.Mile1] && Distance >= MissionManager.MileMission1)
            {
                MissionManager.ValidateMission((int)MissionManager.MissionEnum.Mile1);
            }

            if (!MissionManager.MissionAccomplished[(int)MissionManager.MissionEnum.Mile2] && Distance >= MissionManager.MileMission2)
            {
                MissionManager.ValidateMission((int)MissionManager.MissionEnum.Mile2);
            }

            if (!MissionManager.MissionAccomplished[(int)MissionManager.MissionEnum.Mile3] && GameState.PlayerStats.TiltToTurn && Distance >= MissionManager.MileMission3)
            {
                MissionManager.ValidateMission((int)MissionManager.MissionEnum.Mile3);
            }

            // This mission uses the same threshold as Mile3 without needing tilt. Reaching it
            // saves stats, shows the ending and ends the run.
            if (!MissionManager.MissionAccomplished[(int)MissionManager.MissionEnum.Mile4] && Distance >= MissionManager.MileMission3)
            {
                MissionManager.ValidateMission((int)MissionManager.MissionEnum.Mile4);

                GameState.PlayerStats.SaveStats();
                DisplayEnding = true;
                DoGameOver(true);
            }

            // A run ends once 62 distance units are covered.
            if (Distance >= 62.0f && !GameOver)
            {
                DoGameOver(true);
            }

            // Outside the full game, reaching the trial distance requests one pause and starts the
            // ad overlay for the rest of the run.
            if (!DeadEndGame.IsFullGame && !hasShownLimit && Distance >= GameState.GameSettings.TRIAL_MAX_DISTANCE)
            {
                HasCalledPause = true;
                PauseTriggeredByLimit = true;
                hasShownLimit = true;
            }

            if (hasShownLimit)
            {
                falseAdsManager.Update(elapsedTime);
            }

            // Parallax scroll direction for this frame: -1 left, 1 right, 0 straight.
            float delta = 0;

            // Iterates backwards so RemoveAt does not skip the next object. The segment index
            // wraps modulo the road length.
            for (int i = roadObjects.Count - 1; i >= 0; i--)
            {
                roadObjects[i].Animate(elapsedTime);
                roadObjects[i].Position += (roadObjects[i].Speed * elapsedTimeFactor);
                int segmentForObject = (int)Math.Floor((roadObjects[i].Position / roadSegmentSize)) % (road.Parts.Length);
                if (roadObjects[i] == this.PlayerCar)
                {
                    // The player's top speed rises one step every MAX_SPEED_PARTS_PER_DIFF
                    // segments, until MAX_SPEED_MAX_DIFF steps; after that it stays at the last
                    // value set. If parts per step were 50, segment 120 would give step 2.
                    int speedDiff = segmentForObject / GameState.GameSettings.MAX_SPEED_PARTS_PER_DIFF;
                    if (speedDiff < GameState.GameSettings.MAX_SPEED_MAX_DIFF)
                    {
                        this.PlayerCar.MaxSpeed = GameState.GameSettings.MAX_SPEED_DEFAULT + (GameState.GameSettings.MAX_SPEED_STEP * speedDiff);
                        this.PlayerCar.BoosterSpeedBonus = this.PlayerCar.MaxSpeed * GameState.GameSettings.BOOSTER_SPEED_BONUS;
                    }
                }
                else
                {
                    // Objects more than DepthOfField segments ahead, or more than two segments (10
                    // units) behind the player, are dropped, and their segment slot is cleared.
                    if ((roadObjects[i].Position - this.PlayerCar.Position) > (this.Camera.DepthOfField * roadSegmentSize) || (this.PlayerCar.Position - roadObjects[i].Position) > (2 * roadSegmentSize))
                    {
                        road.Parts[roadObjects[i].PreviousSegment].ObjectOnRoad = null;
                        roadObjects.RemoveAt(i);
                    }
                    else if (roadObjects[i].PreviousSegment != segmentForObject)
                    {
                        if (road.Parts[segmentForObject].ObjectOnRoad != null)
                        {
                            if(road.Parts[segmentForObject].SuperposedObject != null)
                            {
                                road.Parts[segmentForObject].SuperposedObject = null;
                            }
                            road.Parts[segmentForObject].SuperposedObject = road.Parts[segmentForObject].ObjectOnRoad;
                        }
                        road.Parts[roadObjects[i].PreviousSegment].ObjectOnRoad = null;
                        if(road.Parts[roadObjects[i].PreviousSegment].SuperposedObject != null)
                        {
                            road.Parts[roadObjects[i].PreviousSegment].ObjectOnRoad = road.Parts[roadObjects[i].PreviousSegment].SuperposedObject;
                            road.Parts[roadObjects[i].PreviousSegment].SuperposedObject = null;
                        }
                        road.Parts[segmentForObject].ObjectOnRoad = roadObjects[i];
                        road.Parts[segmentForObject].ObjectOnRoad.PreviousSegment = segmentForObject;
                        // Keeps objects 0.1 road widths inside either edge after each segment
                        // change.
                        if (road.Parts[segmentForObject].ObjectOnRoad.PosX < ((-road.Parts[segmentForObject].Size / 2.0f) + 0.1f))
                        {
                            road.Parts[segmentForObject].ObjectOnRoad.PosX = (-road.Parts[segmentForObject].Size / 2.0f) + 0.1f;
                        }
                        else if (road.Parts[segmentForObject].ObjectOnRoad.PosX > (road.Parts[segmentForObject].Size / 2.0f - 0.1f))
                        {
                            road.Parts[segmentForObject].ObjectOnRoad.PosX = (road.Parts[segmentForObject].Size / 2.0f) - 0.1f;
                        }
                    }
                }
            }

            if (hasStarted)
            {
                // Measures frame rate once per run. During the measurement window, Draw's frame
                // count is averaged once per second; afterwards, a low average causes one pause
                // and marks the indicator as seen.
                timeSinceCountingFrameRate += elapsedTime;

                if (!GameState.PlayerStats.HasSeenLowFramerateIndicator && timeSinceCountingFrameRate < GameState.GameSettings.LOW_FRAMERATE_MEASUREMENT_TIME)
                {
                    timeSinceLastFrameRateCalculation += elapsedTime;
                    if (timeSinceLastFrameRateCalculation >= 1f)
                    {
                        totalFrameRate += frameCount;
                        frameRateSampleCount++;
                        frameCount = 0;
                        timeSinceLastFrameRateCalculation--;
                    }
                }
                else if(!GameState.PlayerStats.HasSeenLowFramerateIndicator && ((float)totalFrameRate / (float)frameRateSampleCount) <= GameState.GameSettings.LOW_FRAMERATE_LIMIT)
                {
                    GameState.PlayerStats.HasSeenLowFramerateIndicator = true;
                    HasCalledPause = true;
                    PauseTriggeredByLowFrameRate = true;
                }
                else
                {
                    // Pushes the timer past the window, so the measurement branch is not entered
                    // again this run.
                    timeSinceCountingFrameRate = GameState.GameSettings.LOW_FRAMERATE_MEASUREMENT_TIME + 1;
                }


                // The car is on grass when its pixel offset exceeds half the internal width times
                // the road size. At width 1024 and size 1, that is more than 512 pixels from
                // center.
                if (Math.Abs(lastDelta) > InternalResolution.Width / 2 * lastSize)
                {
                    // On grass the car slows by 0.2 per frame-unit while faster than 3, loses tire
                    // life per second, shakes the screen and tire bar, and vibrates on every such
                    // frame.
                    if (this.PlayerCar.Speed > 3 && !GameOver)
                    {
                        this.PlayerCar.Speed -= 0.2f * elapsedTimeFactor;
                    }
                    else if (GameOver)
                    {
                        this.PlayerCar.Speed -= this.PlayerCar.Deceleration * elapsedTimeFactor;
                        this.PlayerCar.Speed = Math.Max(this.PlayerCar.Speed, 0);
                    }
                    if (!GameOver)
                    {
                        GameState.PlayerStats.TireLife -= GameState.GameSettings.DAMAGE_GRASS_PER_SECOND * elapsedTime;
                        screenShakeManager.ShakeForce = GameState.GameSettings.SHAKE_DRIVING_ON_GRASS_FORCE;
                        screenShakeManager.ShakeValue = GameState.GameSettings.SHAKE_DRIVING_ON_GRASS_DURATION;
                        tireBarShakeManager.ShakeForce = GameState.GameSettings.SHAKE_DRIVING_ON_GRASS_FORCE;
                        tireBarShakeManager.ShakeValue = GameState.GameSettings.SHAKE_DRIVING_ON_GRASS_DURATION;
                        if(GameState.PlayerStats.Vibration && IsVibrationAllowed)
                        {
                            vibrator.Vibrate(200);
                        }
                    }
                }
                else
                {
                    if (!GameOver)
                    {
                        // There is no cap here; the next Update brings Speed back to TrueMaxSpeed
                        // at its start.
                        this.PlayerCar.Speed += this.PlayerCar.Acceleration * elapsedTimeFactor;
                    }
                    else
                    {
                        this.PlayerCar.Speed -= this.PlayerCar.Deceleration * elapsedTimeFactor;
                        this.PlayerCar.Speed = Math.Max(this.PlayerCar.Speed, 0);
                    }
                }

                if (touchPause || pauseButton)
                {
                    pauseButton = false;
                    touchPause = false;
                    HasCalledPause = true;
                }

                // A tape can start only when one is available and none is playing.
                if (MissionManager.TapeAvailable > 0 && currentTapeTime == 0)
                {
                    if (touchTape || tapeButton)
                    {
                        tapeButton = false;
                        touchTape = false;
                        // In the trial, this comparison of available tapes to accomplished
                        // missions can turn the tap into a limit pause instead of playing a tape.
                        if (!DeadEndGame.IsFullGame && MissionManager.TapeAvailable - MissionManager.GetAccomplishedCount() / 5 < 1-GameState.GameSettings.TRIAL_MAX_TAPE)
                        {
                            HasCalledPause = true;
                            PauseTriggeredByLimit = true;
                        }
                        else
                        {
                            currentTapeTime = tapeDuraction;
                            hasPlayedTapeMusic = false;
                            MediaPlayer.Stop();
                            SoundManager.PlaySfx_TapeInsert();
                            // A golden tape is never used up.
                            if (!MissionManager.GoldenTape)
                            {
                                MissionManager.TapeAvailable--;
                            }
                            // Tape zombies are placed DepthOfField segments ahead of the player's
                            // segment.
                            int tapeSegmentId = (int)Math.Floor((this.PlayerCar.Position / roadSegmentSize)) % (road.Parts.Length);
                            tapeSegmentId += this.Camera.DepthOfField;
                            RoadGenerator.Generator.TapeZombies(road, tapeSegmentId);
                        }
                    }
                }

                // The wiper is ignored while a sweep is in progress. With no charges left, the
                // windshield icon shakes and an error sound plays.
                if (wiperButton || touchSwipeLeftRight)
                {
                    if (!isCleaning)
                    {
                        wiperButton = false;
                        touchSwipeLeftRight = false;
                        if (GameState.PlayerStats.WindshieldCount > 0)
                        {
                            GameState.PlayerStats.WindshieldCount--;
                            SoundManager.PlaySfx_Wipers();
                            isCleaning = true;
                            comboManager.UsedWiper();
                        }
                        else
                        {
                            iconShakeManager.ShakeForce = GameState.GameSettings.SHAKE_ICON_FORCE;
                            iconShakeManager.ShakeValue = GameState.GameSettings.SHAKE_ICON_DURATION;
                            iconToShake = 2;
                            SoundManager.PlaySfx_Error();
                        }
                    }
                }

                // Bullet time cannot be restarted while it runs; with no charges left, the bullet
                // time icon shakes instead.
                if (slowmoButton || touchSwipeDown)
                {
                    if (!bulletTime)
                    {
                        slowmoButton = false;
                        touchSwipeDown = false;
                        if (GameState.PlayerStats.BulletTimeCount > 0)
                        {
                            GameState.PlayerStats.BulletTimeCount--;
                            bulletTime = true;
                            SoundManager.PlaySfx_Slowmo();
                        }
                        else
                        {
                            iconShakeManager.ShakeForce = GameState.GameSettings.SHAKE_ICON_FORCE;
                            iconShakeManager.ShakeValue = GameState.GameSettings.SHAKE_ICON_DURATION;
                            iconToShake = 1;
                            SoundManager.PlaySfx_Error();
                        }
                    }
                }

                // The booster cannot be reused until the current one runs out; with no charges
                // left, the booster icon shakes instead.
                if (boosterButton || touchSwipeUp)
                {
                    if (currentBoosterTime <= 0)
                    {
                        boosterButton = false;
                        touchSwipeUp = false;
                        if (GameState.PlayerStats.BoosterCount > 0)
                        {
                            GameState.PlayerStats.BoosterCount--;
                            currentBoosterTime = maxBoosterTimer;
                            SoundManager.PlaySfx_Booster();
                        }
                        else
                        {
                            iconShakeManager.ShakeForce = GameState.GameSettings.SHAKE_ICON_FORCE;
                            iconShakeManager.ShakeValue = GameState.GameSettings.SHAKE_ICON_DURATION;
                            iconToShake = 0;
                            SoundManager.PlaySfx_Error();
                        }
                    }
                }

                // Touch or tilt steering overrides the gamepad and keyboard when it is non-zero;
                // after game over, steering is ignored.
                float factor = touchTurning != 0 ? touchTurning : gamePadTurning;

                if (GameOver)
                {
                    factor = 0;
                }

                // While a zombie rides the car, steering only counts bumps and does not move the
                // car.
                if (hasZombieOnCar)
                {
                    currentShakeFlipFlapTime += elapsedTime;
                    if (currentShakeFlipFlapTime >= shakeFlipFlapTime)
                    {
                        currentShakeFlipFlapTime -= shakeFlipFlapTime;
                        if (shakeIconEffect == SpriteEffects.None)
                        {
                            shakeIconEffect = SpriteEffects.FlipHorizontally;
                        }
                        else if (shakeIconEffect == SpriteEffects.FlipHorizontally)
                        {
                            shakeIconEffect = SpriteEffects.None;
                        }
                    }

                    

                    // A bump is the first non-zero input or any change of sign. Left, right, left,
                    // right, left counts 5 and throws the zombie off; holding one direction counts
                    // only once.
                    if (lastBumpVaue == 0 && Math.Abs(factor) > 0)
                    {
                        currentBump++;
                        lastBumpVaue = factor;
                    }
                    else if (lastBumpVaue > 0 && factor < 0)
                    {
                        currentBump++;
                        lastBumpVaue = factor;
                    }
                    else if (lastBumpVaue < 0 && factor > 0)
                    {
                        currentBump++;
                        lastBumpVaue = factor;
                    }

                    // A phone shake detected by UpdateTouch throws the zombie off at once,
                    // whatever the bump count.
                    if (currentBump == bumpNeeded || touchShake)
                    {
                        touchShake = false;
                        gibParticleEmitter.Emit(17, 2, 6, 2.7f, 3.6f);
                        hasZombieOnCar = false;
                        SoundManager.PlaySfx_ZombieCarOff();
                        comboManager.AddCombo(false);
                        SoundManager.PlaySfx_Splat();
                        currentBump = 0;
                        lastBumpVaue = 0;
                    }
                }

                // The turn pose and drift start in two stages. Holding |factor| ≥ 0.2 for
                // TURN_SIDE_LATENCE sets fullTurning. Then holding ≥ 0.6 for DRIFT_LATENCE starts
                // the drift. Releasing the steering, or having a zombie on the car, resets both
                // stages.
                if (!hasZombieOnCar && Math.Abs(factor) > 0)
                {
                    if (currentTurnSideLatence < GameState.GameSettings.TURN_SIDE_LATENCE && Math.Abs(factor) >= 0.2f)
                    {
                        currentTurnSideLatence += elapsedTime;
                        if (currentTurnSideLatence >= GameState.GameSettings.TURN_SIDE_LATENCE)
                        {
                            currentTurnSideLatence = GameState.GameSettings.TURN_SIDE_LATENCE;
                            fullTurning = 1;
                        }
                    }
                    else if (fullTurning == 1 && currentDriftLatence < GameState.GameSettings.DRIFT_LATENCE && Math.Abs(factor) >= 0.6f)
                    {
                        currentDriftLatence += elapsedTime;
                        if (currentDriftLatence >= GameState.GameSettings.DRIFT_LATENCE)
                        {
                            currentDriftLatence = GameState.GameSettings.DRIFT_LATENCE;
                            isPlayerDrifting = true;
                            SoundManager.PlaySfx_Drift();
                        }
                    }
                }
                else
                {
                    currentTurnSideLatence = 0;
                    currentDriftLatence = 0;
                    fullTurning = 0;
                    isPlayerDrifting = false;
                    SoundManager.StopSfx_Drift();
                    currentCarSide = CarTexSide.Back;
                }

                // Steering needs some forward speed. It runs on real time: elapsedTimeFactor
                // already includes the bullet time modifier, so dividing by it undoes that. At 0.3
                // and 1/60 s, 0.3/0.3 gives 1.
                if (factor < 0 && this.PlayerCar.Speed > 0)
                {
                    if (!hasZombieOnCar)
                    {
                        this.PlayerCar.PosX += GameState.PlayerStats.TurningSpeed * (elapsedTimeFactor / currentTimeModifier) * factor;
                        currentCarSide = CarTexSide.TurningLeft;
                        delta = -1;
                    }
                    // Smoke comes from three points around the car. The middle point uses half
                    // scale, by halving DefaultScale and then restoring it.
                    if (isPlayerDrifting)
                    {
                        sinceLastDriftPart += elapsedTime;
                        if (sinceLastDriftPart >= pauseBetweenEmit)
                        {
                            sinceLastDriftPart -= pauseBetweenEmit;
                            driftParticleEmitter.EmitterLocation = new Vector2(carPosition.X - 18 * carScale, carPosition.Y + 160 * carScale);
                            driftParticleEmitter.Emit(1, 24, 26, 1.92f, 2.82f, -driftParticleEmitter.DefaultScale);
                            driftParticleEmitter.EmitterLocation = new Vector2(carPosition.X + 136 * carScale, carPosition.Y + 134 * carScale);
                            driftParticleEmitter.Emit(1, 24, 26, 1.92f, 2.82f, -driftParticleEmitter.DefaultScale);
                            driftParticleEmitter.DefaultScale *= 0.5f;
                            driftParticleEmitter.EmitterLocation = new Vector2(carPosition.X - 105 * carScale, carPosition.Y + 105 * carScale);
                            driftParticleEmitter.Emit(1, 24, 26, 1.92f, 2.82f, -driftParticleEmitter.DefaultScale);
                            driftParticleEmitter.DefaultScale /= 0.5f;
                        }
                    }
                }
                else if (factor > 0 && this.PlayerCar.Speed > 0)
                {
                    if (!hasZombieOnCar)
                    {
                        this.PlayerCar.PosX += GameState.PlayerStats.TurningSpeed * (elapsedTimeFactor / currentTimeModifier) * factor;
                        currentCarSide = CarTexSide.TurningRight;
                        delta = 1;
                    }
                    if (isPlayerDrifting)
                    {
                        sinceLastDriftPart += elapsedTime;
                        if (sinceLastDriftPart >= pauseBetweenEmit)
                        {
                            sinceLastDriftPart -= pauseBetweenEmit;
                            driftParticleEmitter.EmitterLocation = new Vector2(carPosition.X + 18 * carScale, carPosition.Y + 160 * carScale);
                            driftParticleEmitter.Emit(1, 24, 26, 3.48f, 4.38f, -driftParticleEmitter.DefaultScale);
                            driftParticleEmitter.EmitterLocation = new Vector2(carPosition.X - 136 * carScale, carPosition.Y + 134 * carScale);
                            driftParticleEmitter.Emit(1, 24, 26, 3.48f, 4.38f, -driftParticleEmitter.DefaultScale);
                            driftParticleEmitter.DefaultScale *= 0.5f;
                            driftParticleEmitter.EmitterLocation = new Vector2(carPosition.X + 105 * carScale, carPosition.Y + 105 * carScale);
                            driftParticleEmitter.Emit(1, 24, 26, 3.48f, 4.38f, -driftParticleEmitter.DefaultScale);
                            driftParticleEmitter.DefaultScale /= 0.5f;
                        }
                    }
                }
                else
                {
                    currentCarSide = CarTexSide.Back;
                }

                // Hit test against each listed object that is less than 3 units ahead, or anywhere
                // behind, and within 0.15 road widths of the player's normalized offset.
                for (int i = roadObjects.Count - 1; i >= 0; i--)
                {
                    if ((roadObjects[i].Position - this.PlayerCar.Position) < 3 && Math.Abs(roadObjects[i].PosX - normalizedDelta) < 0.15f)
                    {
                        // Hitting the vehicle damages the shield only above 30% of top speed, but
                        // always cuts speed to 1. The vehicle stays on the road.
                        if (roadObjects[i].Type == ObjectOnRoadType.Hummer1)
                        {
                            if (this.PlayerCar.Speed > this.PlayerCar.MaxSpeed * 0.3f)
                            {
                                GameState.PlayerStats.ShieldLife -= GameState.GameSettings.DAMAGE_CAR_BUMP;
                                screenShakeManager.ShakeForce = GameState.GameSettings.SHAKE_CAR_BUMP_FORCE;
                                screenShakeManager.ShakeValue = GameState.GameSettings.SHAKE_CAR_BUMP_VALUE;
                                shieldBarShakeManager.ShakeForce = GameState.GameSettings.SHAKE_CAR_BUMP_FORCE;
                                shieldBarShakeManager.ShakeValue = GameState.GameSettings.SHAKE_CAR_BUMP_VALUE;
                                SoundManager.PlaySfx_CarImpact();
                                if(GameState.PlayerStats.Vibration && IsVibrationAllowed)
                                {
                                    vibrator.Vibrate(200);
                                }
                            }
                            this.PlayerCar.Speed = 1;
                        }
                        else if (roadObjects[i].Type == ObjectOnRoadType.Zombie1 || roadObjects[i].Type == ObjectOnRoadType.FatZombie1)
                        {
                            // A plain zombie may jump onto the car by chance, unless one is
                            // already riding, a tape is playing or the booster is active.
                            // Otherwise the zombie is killed.
                            if (roadObjects[i].Type == ObjectOnRoadType.Zombie1 && !hasZombieOnCar && !IsTapeActive && currentBoosterTime <= 0 && random.NextDouble() <= GameState.GameSettings.ZOMBIE_CAR_CHANCE)
                            {
                                zombieOnCar.Side = roadObjects[i].Side;
                                hasZombieOnCar = true;
                                currentCarSide = CarTexSide.Back;
                                SoundManager.PlaySfx_ZombieCarOn();
                                screenShakeManager.ShakeForce = GameState.GameSettings.SHAKE_ZOMBIE_ON_CAR_FORCE;
                                screenShakeManager.ShakeValue = GameState.GameSettings.SHAKE_ZOMBIE_ON_CAR_VALUE;
                            }
                            else
                            {
                                // Gib speeds shift by 0.78 toward the side the car is turning, so
                                // gibs fly with the turn.
                                float maxGibSpeed = 2.7f;
                                float minGibSpeed = 3.6f;
                                if (currentCarSide == CarTexSide.TurningRight)
                                {
                                    maxGibSpeed += 0.78f;
                                    minGibSpeed += 0.78f;
                                }
                                else if (currentCarSide == CarTexSide.TurningLeft)
                                {
                                    maxGibSpeed -= 0.78f;
                                    minGibSpeed -= 0.78f;
                                }
                                gibParticleEmitter.Emit(17, 2, 6, maxGibSpeed, minGibSpeed);
                                // Fat zombies splat twice more and add a special combo. Every kill
                                // resets the pacifist distance.
                                if (roadObjects[i].Type == ObjectOnRoadType.FatZombie1)
                                {
                                    bloodsplatEngine.Splat();
                                    bloodsplatEngine.Splat();
                                    comboManager.AddCombo(true);
                                    DistanceSinceLastKill = 0;
                                    SoundManager.PlaySfx_GibSplash();
                                }
                                else
                                {
                                    comboManager.AddCombo(false);
                                    DistanceSinceLastKill = 0;
                                    SoundManager.PlaySfx_Splat();
                                }
                                bloodsplatEngine.Splat();
                                // Outside tape mode, a kill while drifting validates mission 0,
                                // and a kill with a zombie riding the car validates mission 14.
                                if (!IsTapeActive && isPlayerDrifting)
                                {
                                    MissionManager.ValidateMission(0);
                                }
                                if(!IsTapeActive && hasZombieOnCar)
                                {
                                    MissionManager.ValidateMission(14);
                                }
                            }
                            // The zombie leaves its segment slot and the list whether it was
                            // killed or jumped onto the car.
                            road.Parts[roadObjects[i].PreviousSegment].ObjectOnRoad = null;
                            roadObjects.RemoveAt(i);
                        }
                        else if (roadObjects[i].Type == ObjectOnRoadType.Bonus1 && roadObjects[i].Side == CarTexSide.Back)
                        {
                            currentBoosterTime = maxBoosterTimer;
                            road.Parts[roadObjects[i].PreviousSegment].ObjectOnRoad = null;
                            roadObjects.RemoveAt(i);
                        }
                        else if (roadObjects[i].Type == ObjectOnRoadType.Traps1 && !roadObjects[i].HasDamaged)
                        {
                            if (roadObjects[i].Side == CarTexSide.Back && currentBoosterTime <= 0)
                            {
                                roadObjects[i].HasDamaged = true;
                                GameState.PlayerStats.TireLife -= GameState.GameSettings.DAMAGE_TRAP_HARROWS;
                                screenShakeManager.ShakeForce = GameState.GameSettings.SHAKE_DRIVING_ON_TRAP_FORCE;
                                screenShakeManager.ShakeValue = GameState.GameSettings.SHAKE_DRIVING_ON_TRAP_DURATION;
                                tireBarShakeManager.ShakeForce = GameState.GameSettings.SHAKE_DRIVING_ON_TRAP_FORCE;
                                tireBarShakeManager.ShakeValue = GameState.GameSettings.SHAKE_DRIVING_ON_TRAP_DURATION;
                                SoundManager.PlaySfx_TrapImpact();
                                if(GameState.PlayerStats.Vibration && IsVibrationAllowed)
                                {
                                    vibrator.Vibrate(200);
                                }
                            }
                            else if (roadObjects[i].Side == CarTexSide.TurningLeft && currentBoosterTime <= 0)
                            {
                                roadObjects[i].HasDamaged = true;
                                GameState.PlayerStats.TireLife -= GameState.GameSettings.DAMAGE_TRAP_HOLE;
                                screenShakeManager.ShakeForce = GameState.GameSettings.SHAKE_DRIVING_ON_TRAP_FORCE;
                                screenShakeManager.ShakeValue = GameState.GameSettings.SHAKE_DRIVING_ON_TRAP_DURATION;
                                tireBarShakeManager.ShakeForce = GameState.GameSettings.SHAKE_DRIVING_ON_TRAP_FORCE;
                                tireBarShakeManager.ShakeValue = GameState.GameSettings.SHAKE_DRIVING_ON_TRAP_DURATION;
                                SoundManager.PlaySfx_TrapImpact();
                                if(GameState.PlayerStats.Vibration && IsVibrationAllowed)
                                {
                                    vibrator.Vibrate(200);
                                }
                            }
                            else if (roadObjects[i].Side == CarTexSide.TurningRight)
                            {
                                roadObjects[i].HasDamaged = true;
                                GameState.PlayerStats.ShieldLife -= GameState.GameSettings.DAMAGE_TRAP_WRECK;
                                screenShakeManager.ShakeForce = GameState.GameSettings.SHAKE_DRIVING_ON_TRAP_FORCE;
                                screenShakeManager.ShakeValue = GameState.GameSettings.SHAKE_DRIVING_ON_TRAP_DURATION;
                                shieldBarShakeManager.ShakeForce = GameState.GameSettings.SHAKE_DRIVING_ON_TRAP_FORCE;
                                shieldBarShakeManager.ShakeValue = GameState.GameSettings.SHAKE_DRIVING_ON_TRAP_DURATION;
                                SoundManager.PlaySfx_CarImpact();
                                if(GameState.PlayerStats.Vibration && IsVibrationAllowed)
                                {
                                    vibrator.Vibrate(200);
                                }
                            }
                        }
                    }
                }
                // Pitch goes from -0.5 when stopped to 1.0 at full boosted speed, scaled by the
                // time modifier. At half of that speed with no bullet time, the pitch is 0.25.
                SoundManager.SetPitch_Engine(-0.5f + this.PlayerCar.Speed / (this.PlayerCar.MaxSpeed + this.PlayerCar.BoosterSpeedBonus) * 1.5f * currentTimeModifier);
                // The booster counts down on scaled time, and its speed lines flip every 50 ms
                // while it lasts.
                if (currentBoosterTime > 0)
                {
                    currentBoosterTime -= elapsedTime;
                    currentSpeedlineFrameTime += elapsedTime;
                    if (currentSpeedlineFrameTime >= speedlineFrameTime)
                    {
                        currentSpeedlineFrameTime -= speedlineFrameTime;
                        if (speedlineFrame == SpriteEffects.None)
                        {
                            speedlineFrame = SpriteEffects.FlipHorizontally;
                        }
                        else if (speedlineFrame == SpriteEffects.FlipHorizontally)
                        {
                            speedlineFrame = SpriteEffects.None;
                        }
                    }
                }

                // Checked once per frame while the run is live. Tire failure takes priority for
                // the death style when both lives are gone.
                if (!GameOver && (GameState.PlayerStats.TireLife <= 0 || GameState.PlayerStats.ShieldLife <= 0))
                {
                    if (GameState.PlayerStats.TireLife <= 0)
                    {
                        DeathStyle = 1;
                    }
                    else
                    {
                        DeathStyle = 2;
                    }
                    DoGameOver(false);
                }
            }
            else
            {
                // Intro, before the run starts. First the engine revs with smoke at both rear
                // wheels. Then the car accelerates while PosX moves from the left edge to center
                // in the turning-right pose, and after that hasStarted is set.
                if (startingGameAnimation)
                {
                    currentStartGameTime += elapsedTime;
                    if (currentStartGameTime < startDriftTime)
                    {
                        SoundManager.SetPitch_Engine(1.0f);
                        SoundManager.PlaySfx_Engine();
                        sinceLastDriftPart += elapsedTime;
                        if (sinceLastDriftPart >= pauseBetweenEmit)
                        {
                            sinceLastDriftPart -= pauseBetweenEmit;
                            driftParticleEmitter.EmitterLocation = new Vector2(carPosition.X - 95 * carScale, carPosition.Y + 160 * carScale);
                            driftParticleEmitter.Emit(1, 24, 26, 2.7f, 3.6f, -driftParticleEmitter.DefaultScale);
                            driftParticleEmitter.EmitterLocation = new Vector2(carPosition.X + 95 * carScale, carPosition.Y + 160 * carScale);
                            driftParticleEmitter.Emit(1, 24, 26, 2.7f, 3.6f, -driftParticleEmitter.DefaultScale);
                        }
                        this.PlayerCar.ForceAnimate(elapsedTime);
                        if (currentStartGameTime >= startTurnDriftTime)
                        {
                            this.PlayerCar.Speed = 1;
                        }
                    }
                    else
                    {
                        if (currentStartGameTime < startTurnDriftTime + startDriftTime)
                        {
                            this.PlayerCar.Speed += this.PlayerCar.Acceleration * elapsedTimeFactor;
                            // Fraction of the second phase done. Halfway through, PosX is half of
                            // startingPosX.
                            float turningTimeFactor = (currentStartGameTime - startDriftTime) / (startTurnDriftTime);
                            float turningPosX = startingPosX - startingPosX * turningTimeFactor;
                            this.PlayerCar.PosX = turningPosX;
                            currentCarSide = CarTexSide.TurningRight;
                            this.PlayerCar.Animate(elapsedTime);
                            SoundManager.SetPitch_Engine(-0.5f + this.PlayerCar.Speed / (this.PlayerCar.MaxSpeed + this.PlayerCar.BoosterSpeedBonus) * 1.5f);
                        }
                        else
                        {
                            hasStarted = true;
                        }
                    }
                }
            }

            // Helicopters, parallax, particles, blood, shakes and combo update in every state, so
            // effects keep moving during the intro and after game over.
            helicopterManager.Update(elapsedTime, normalizedDelta);

            parallaxRenderer.Update(delta, elapsedTime);
            gibParticleEmitter.Update(elapsedTime);
            driftParticleEmitter.Update(elapsedTime);
            bloodsplatEngine.Update(elapsedTime);

            screenShakeManager.Update(elapsedTime);
            tireBarShakeManager.Update(elapsedTime);
            shieldBarShakeManager.Update(elapsedTime);
            iconShakeManager.Update(elapsedTime);
            comboManager.Update(elapsedTime);

            // A riding zombie costs shield once per animation cycle, when its frame first changes
            // to 2.
            if (hasZombieOnCar)
            {
                zombieOnCar.ForceAnimate(elapsedTime);
                if (zombieOnCar.CurrentAnimFrame != previousZombieOnCarFrame && zombieOnCar.CurrentAnimFrame == 2)
                {
                    GameState.PlayerStats.ShieldLife -= GameState.GameSettings.DAMAGE_ZOMBIE_ON_CAR;
                    screenShakeManager.ShakeForce = GameState.GameSettings.SHAKE_ZOMBIE_ON_CAR_FORCE;
                    screenShakeManager.ShakeValue = GameState.GameSettings.SHAKE_ZOMBIE_ON_CAR_VALUE;
                    shieldBarShakeManager.ShakeForce = GameState.GameSettings.SHAKE_ZOMBIE_ON_CAR_FORCE;
                    shieldBarShakeManager.ShakeValue = GameState.GameSettings.SHAKE_ZOMBIE_ON_CAR_VALUE;
                    SoundManager.PlaySfx_ZombieSmash();
                    if(GameState.PlayerStats.Vibration && IsVibrationAllowed)
                    {
                        vibrator.Vibrate(200);
                    }
                }
                previousZombieOnCarFrame = zombieOnCar.CurrentAnimFrame;
            }

            // The wiper sweep runs on real time. At 0.3125 s, a quarter of 1.25 s, pass1angle is
            // -π/2 and the blade angle is 0. When the sweep finishes, the blood splats are cleared
            // and both angles reset.
            if (isCleaning)
            {
                currentCleaningTime += (elapsedTime / currentTimeModifier);
                if (currentCleaningTime < (cleaningTime / 2))
                {
                    pass1angle = (-MathHelper.Pi) * (currentCleaningTime / (cleaningTime / 2));
                    wipersAngle = pass1angle + (MathHelper.Pi / 2);
                }
                else if (currentCleaningTime < (cleaningTime))
                {
                    pass1angle = (-MathHelper.Pi);
                    pass2angle = (-MathHelper.Pi) * (1 - (currentCleaningTime - cleaningTime / 2) / (cleaningTime / 2));
                    wipersAngle = pass2angle + (MathHelper.Pi / 2);
                }
                else
                {
                    isCleaning = false;
                    pass1angle = 0;
                    pass2angle = (-MathHelper.Pi);
                    currentCleaningTime = 0;
                    bloodsplatEngine.Clean();
                }                
            }

            // Saved after all input checks, so UpdateInputs sees edges only on the next frame.
            previousGamePadState = gamePadState;
            previousKeyboardState = keyboardState;


           
        }

        private static BlendState extractBrightColors = new BlendState()
        {
            ColorSourceBlend = Blend.One,
            AlphaSourceBlend = Blend.One,
            ColorDestinationBlend = Blend.One,
            AlphaDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Subtract,
            AlphaBlendFunction = BlendFunction.Subtract,
        };

        private static BlendState additiveBlur = new BlendState()
        {
            ColorSourceBlend = Blend.One,
            AlphaSourceBlend = Blend.One,

            ColorDestinationBlend = Blend.One,
            AlphaDestinationBlend = Blend.One,
        };

        private static BlendState combineFinalResult = new BlendState()
        {
            ColorSourceBlend = Blend.One,
            AlphaSourceBlend = Blend.One,

            ColorDestinationBlend = Blend.InverseSourceColor,
            AlphaDestinationBlend = Blend.InverseSourceColor,
        };

        /// <summary>
        /// Multiplies whatever is already in the target by the drawn texture's alpha, and adds
        /// nothing of the source color. Draw uses it to cut wiped areas out of the blood layer.
        /// </summary>
        private BlendState alphaMaskBlendState = new BlendState()
        {            
            ColorSourceBlend = Blend.Zero,
            ColorDestinationBlend = Blend.SourceAlpha,
            ColorBlendFunction = BlendFunction.Add,
            AlphaSourceBlend = Blend.Zero,
            AlphaDestinationBlend = Blend.SourceAlpha,
            AlphaBlendFunction = BlendFunction.Add
        };

        /// <summary>
        /// Projects the road into the bound render target. It walks DepthOfField segments, starting
        /// four behind the player, and draws the background bands and scan-line road strips. It
        /// queues roadside, object and player sprites, then draws them far to near with clipping at
        /// hills. It also updates state that Update reads: lastDelta, lastSize, carPosition, the
        /// emitter location, roadObjects and enemy spawns.
        /// </summary>
        public void Render(float gameTime)
        {      
            graphicsDevice.Clear(clearColor);
            
            // Once the player passes the end of the loop by 11 units, the player and every listed
            // object are shifted back by one loop length. With 100 parts, 511 becomes 11.
            if (this.PlayerCar.Position > roadSegmentSize * (road.Parts.Length) + 11)
            {
                this.PlayerCar.Position -= roadSegmentSize * road.Parts.Length;
                for (int i = 0; i < roadObjects.Count; i++)
                {
                    roadObjects[i].Position -= roadSegmentSize * road.Parts.Length;
                }
            }

            // Drawing starts four segments behind the player's segment, wrapped to be
            // non-negative. rendDelta is the distance from the player to that segment's start,
            // which is between -20 and -15.
            int baseSegment = (int)Math.Floor((this.PlayerCar.Position / roadSegmentSize));
            int rend = (baseSegment - 4) % road.Parts.Length;
            if (rend < 0)
            {
                rend = road.Parts.Length + rend;
            }
            float rendDelta = (baseSegment - 4) * roadSegmentSize - this.PlayerCar.Position;

            RoadPart rendPart = road.Parts[rend];
            int maxy = Int32.MaxValue;

            // Stripe phase for the player's segment, kept in 0..15 as the loop steps forward.
            int color = baseSegment % (4 * numberOfSegmentPerColor);

            float sizeOfTransition = road.Parts[baseSegment % road.Parts.Length].Height;
            float sizeOfNextTransition = road.Parts[(baseSegment + 1) % road.Parts.Length].Height;
            // Fraction of the way through the current segment. At Position 12.5 it is 0.5, so the
            // camera height is halfway between this segment's height and the next one's.
            float currentTransitionPercentage = (this.PlayerCar.Position % roadSegmentSize) / roadSegmentSize;
            float heightOfTransition = this.Camera.Height + sizeOfTransition + ((sizeOfNextTransition - sizeOfTransition) * currentTransitionPercentage);
            // The curve is taken from the first rendered segment and the one after it. Subtracting
            // it from every segment keeps the road under the player centered.
            float applyCurve = rendPart.Curve + ((road.Parts[(rend + 1) % road.Parts.Length].Curve - rendPart.Curve) * currentTransitionPercentage);
            lastDelta = this.PlayerCar.PosX - applyCurve * 2;

            lastSize = rendPart.Size;

            int n = this.Camera.DepthOfField;            

            // Point sampling with wrap stretches the single road texels into solid bands without
            // blurring.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointWrap, DepthStencilState.None, RasterizerState.CullCounterClockwise);

            parallaxRenderer.Draw(spriteBatch);
            
            // A template change requested by the farthest segment takes effect after about half a
            // second.
            if (requestTemplate >= 0)
            {
                blendBackground += gameTime * 2f;
                if (blendBackground > 1.0f)
                {
                    currentTemplate = requestTemplate;
                    requestTemplate = -1;
                    blendBackground = 0;
                }
            }

            int height = 0;

            // Each pass projects the near edge (rend) and far edge (next segment) of one segment.
            // Screen row offset = (camera height − segment height)·Distance/(Distance + depth),
            // and width scale = 30/(Distance + depth).
            while (n > 0)
            {
                int segmentToDraw = (rend + 1) % road.Parts.Length;
                RoadPart segmentPart = road.Parts[segmentToDraw];

                int currentRoadPixelId = (int)Math.Floor((heightOfTransition - rendPart.Height) * this.Camera.Distance / (this.Camera.Distance + rendDelta));
                float currentRoadSize = 30 / (this.Camera.Distance + rendDelta);
                int segmentRoadPixelId = (int)Math.Floor((heightOfTransition - segmentPart.Height) * this.Camera.Distance / (this.Camera.Distance + rendDelta + roadSegmentSize));
                float segmentRoadSize = 30 / (this.Camera.Distance + rendDelta + roadSegmentSize);
                // maxy is the highest screen row drawn so far. A segment whose far edge is not
                // above it is hidden behind a hill, so it is skipped, and sprites use it as a clip
                // line.
                int currentMaxy = Math.Min(maxy, currentRoadPixelId);

                float currentSize = currentRoadSize;
                // Horizontal offset of the road center in pixels. The player's lateral offset
                // shifts it the other way, less for farther segments.
                float currentCurve = rendPart.Curve - applyCurve - lastDelta * currentSize;
                float segmentCurve = segmentPart.Curve - applyCurve - lastDelta * segmentRoadSize;

                if (currentMaxy > segmentRoadPixelId)
                {
                    int renderId = color / numberOfSegmentPerColor;
                    int beginY = this.InternalResolution.Height / 2 + currentMaxy;
                    float beginSize = currentSize * rendPart.Size;
                    int endY = this.InternalResolution.Height / 2 + segmentRoadPixelId;
                    float endSize = segmentRoadSize * segmentPart.Size;
                    // If beginY equals endY, height is 0 and the scan-line loop below draws
                    // nothing. The divisions by height are never used in that case.
                    // The full-width band behind the road is one stretched texel chosen by
                    // template (row) and stripe phase (column 0..3).
                    spriteBatch.Draw(roadTexture, new Rectangle(0, endY, InternalResolution.Width, beginY - endY), roadTextureRectangle[rendPart.Template, renderId], Color.White);
                    // Rows between the far edge and the near edge. Width and curve are
                    // interpolated linearly across these rows.
                    height = (beginY - endY);
                    float widthDiff = (beginSize - endSize) / height;
                    float curveDiff = (currentCurve - segmentCurve) / height;

                    // Each edge strip is 2.5% of the road width, drawn one strip width inside each
                    // edge of the road.
                    const float stepWidthSide = 0.025f;

                    // Draws from the near (bottom) row upward, narrowing the road and shifting it
                    // by the curve on each row.
                    for (int i = 0; i < height; i += drawHeight)
                    {
                        float currentWidth = beginSize - widthDiff * i;
                        float currentCurveDiff =  currentCurve - curveDiff * i;
                        Rectangle toDraw = new Rectangle((int)(InternalResolution.Width / 2 - InternalResolution.Width * currentWidth / 2 + currentCurveDiff), beginY - i, (int)(InternalResolution.Width * currentWidth), drawHeight);
                        spriteBatch.Draw(roadTexture, toDraw, roadTextureRectangle[rendPart.Template, 8 + renderId], Color.White);
                        int width = toDraw.Width;
                        int oriX = toDraw.X;
                        int sideWidth = (int)(InternalResolution.Width * currentWidth * stepWidthSide);
                        toDraw.Width = sideWidth;
                        toDraw.X = toDraw.X + sideWidth;
                        spriteBatch.Draw(roadTexture, toDraw, roadTextureRectangle[rendPart.Template, 4 + renderId], Color.White);
                        toDraw.X = oriX + width - 2 * sideWidth;
                        spriteBatch.Draw(roadTexture, toDraw, roadTextureRectangle[rendPart.Template, 4 + renderId], Color.White);
                    }
                }
                // Roadside sprites sit on the near edge. Their X is the center minus position
                // times the projected width, plus the curve. They clip against maxy from before
                // this segment.
                if (rendPart.LeftSprite != null)
                {
                    SpriteDraw inputSprite = new SpriteDraw();
                    inputSprite.FrameId = rendPart.LeftSprite.Value.Id;
                    inputSprite.Y = this.InternalResolution.Height / 2 + currentRoadPixelId;
                    inputSprite.Scale = spriteScale * currentSize / spriteSizeFactor[inputSprite.FrameId];
                    inputSprite.MaxY = this.InternalResolution.Height / 2 + maxy;
                    inputSprite.X = (int)((this.InternalResolution.Width / 2) - rendPart.LeftSprite.Value.Position * this.InternalResolution.Width * currentSize + currentCurve);
                    inputSprite.ObjectOnRoad = false;
                    inputSprite.IsPlayer = false;
                    inputSprite.IsCar = false;
                    sprites.Push(inputSprite);
                }
                if (rendPart.RightSprite != null)
                {
                    SpriteDraw inputSprite = new SpriteDraw();
                    inputSprite.FrameId = rendPart.RightSprite.Value.Id;
                    inputSprite.Y = this.InternalResolution.Height / 2 + currentRoadPixelId;
                    inputSprite.Scale = spriteScale * currentSize / spriteSizeFactor[inputSprite.FrameId];
                    inputSprite.MaxY = this.InternalResolution.Height / 2 + maxy;
                    inputSprite.X = (int)((this.InternalResolution.Width / 2) - rendPart.RightSprite.Value.Position * this.InternalResolution.Width * currentSize + currentCurve);
                    inputSprite.ObjectOnRoad = false;
                    inputSprite.IsPlayer = false;
                    inputSprite.IsCar = false;
                    sprites.Push(inputSprite);
                }

                // A moving object is placed by its fraction through the segment, interpolating
                // size, curve and Y between the near and far edges. Its Position is wrapped in
                // case it is beyond the loop length.
                if (rendPart.ObjectOnRoad != null)
                {
                    float positionOfObject = rendPart.ObjectOnRoad.Position;
                    if (rendPart.ObjectOnRoad.Position > roadSegmentSize * (road.Parts.Length))
                    {
                        positionOfObject -= roadSegmentSize * road.Parts.Length;
                    }
                    float percentageForObject = (positionOfObject - rend * roadSegmentSize) / (roadSegmentSize);
                    float objectBonusSize = percentageForObject * (currentSize - segmentRoadSize);
                    float objectBonusCurve = percentageForObject * (currentCurve - segmentCurve);
                    SpriteDraw inputSprite = new SpriteDraw();
                    inputSprite.FrameId = rendPart.ObjectOnRoad.CurrentAnimFrame;
                    inputSprite.TextureId = (int)rendPart.ObjectOnRoad.Type;
                    inputSprite.Y = this.InternalResolution.Height / 2 + currentRoadPixelId - (int)(percentageForObject * height);
                    inputSprite.Scale = carScale * (currentSize - objectBonusSize);
                    inputSprite.MaxY = this.InternalResolution.Height / 2 + maxy;
                    inputSprite.X = (int)((this.InternalResolution.Width / 2) + rendPart.ObjectOnRoad.PosX * this.InternalResolution.Width * (currentSize - objectBonusSize) + currentCurve - objectBonusCurve);
                    inputSprite.Side = rendPart.ObjectOnRoad.Side;
                    // The vehicle turns to face the player: more than 0.25 road widths to the
                    // player's left shows TurningRight, and more than 0.25 to the right shows
                    // TurningLeft.
                    if (rendPart.ObjectOnRoad.Type == ObjectOnRoadType.Hummer1)
                    {
                        inputSprite.Side = CarTexSide.Back;
                        if (rendPart.ObjectOnRoad.PosX + 0.25f < (lastDelta / InternalResolution.Width))
                        {
                            inputSprite.Side = CarTexSide.TurningRight;
                        }
                        else if (rendPart.ObjectOnRoad.PosX - 0.25f > (lastDelta / InternalResolution.Width))
                        {
                            inputSprite.Side = CarTexSide.TurningLeft;
                        }
                    }
                    inputSprite.ObjectOnRoad = true;
                    inputSprite.IsPlayer = false;
                    inputSprite.IsCar = rendPart.ObjectOnRoad.IsCar;
                    sprites.Push(inputSprite);
                    // An object joins the movement and collision list the first time it is drawn;
                    // AlreadyListed stops it being added twice.
                    if (!rendPart.ObjectOnRoad.AlreadyListed)
                    {
                        rendPart.ObjectOnRoad.AlreadyListed = true;
                        roadObjects.Add(rendPart.ObjectOnRoad);
                    }
                }

                // Same projection for a second object sharing this segment.
                if (rendPart.SuperposedObject != null)
                {
                    float positionOfObject = rendPart.SuperposedObject.Position;
                    if (rendPart.SuperposedObject.Position > roadSegmentSize * (road.Parts.Length))
                    {
                        positionOfObject -= roadSegmentSize * road.Parts.Length;
                    }
                    float percentageForObject = (positionOfObject - rend * roadSegmentSize) / (roadSegmentSize);
                    float objectBonusSize = percentageForObject * (currentSize - segmentRoadSize);
                    float objectBonusCurve = percentageForObject * (currentCurve - segmentCurve);
                    SpriteDraw inputSprite = new SpriteDraw();
                    inputSprite.FrameId = rendPart.SuperposedObject.CurrentAnimFrame;
                    inputSprite.TextureId = (int)rendPart.SuperposedObject.Type;
                    inputSprite.Y = this.InternalResolution.Height / 2 + currentRoadPixelId - (int)(percentageForObject * height);
                    inputSprite.Scale = carScale * (currentSize - objectBonusSize);
                    inputSprite.MaxY = this.InternalResolution.Height / 2 + maxy;
                    inputSprite.X = (int)((this.InternalResolution.Width / 2) + rendPart.SuperposedObject.PosX * this.InternalResolution.Width * (currentSize - objectBonusSize) + currentCurve - objectBonusCurve);
                    inputSprite.Side = rendPart.SuperposedObject.Side;
                    if (rendPart.SuperposedObject.Type == ObjectOnRoadType.Hummer1)
                    {
                        inputSprite.Side = CarTexSide.Back;
                        if (rendPart.SuperposedObject.PosX + 0.25f < (lastDelta / InternalResolution.Width))
                        {
                            inputSprite.Side = CarTexSide.TurningRight;
                        }
                        else if (rendPart.SuperposedObject.PosX - 0.25f > (lastDelta / InternalResolution.Width))
                        {
                            inputSprite.Side = CarTexSide.TurningLeft;
                        }
                    }
                    inputSprite.ObjectOnRoad = true;
                    inputSprite.IsPlayer = false;
                    inputSprite.IsCar = rendPart.SuperposedObject.IsCar;
                    sprites.Push(inputSprite);
                    if (!rendPart.SuperposedObject.AlreadyListed)
                    {
                        rendPart.SuperposedObject.AlreadyListed = true;
                        roadObjects.Add(rendPart.SuperposedObject);
                    }
                }

                // The player is queued in the segment that contains the car, at its fraction
                // through the segment but at a fixed scale.
                if (baseSegment % road.Parts.Length == rend)
                {
                    float positionOfObject = this.PlayerCar.Position;
                    if (this.PlayerCar.Position > roadSegmentSize * (road.Parts.Length))
                    {
                        positionOfObject -= roadSegmentSize * road.Parts.Length;
                    }
                    float percentageForObject = (positionOfObject - rend * roadSegmentSize) / (roadSegmentSize);

                    SpriteDraw inputSprite = new SpriteDraw();
                    inputSprite.FrameId = this.PlayerCar.CurrentAnimFrame;
                    inputSprite.TextureId = (int)ObjectOnRoadType.Player;
                    inputSprite.Y = this.InternalResolution.Height / 2 + currentRoadPixelId - (int)(percentageForObject * height);
                    inputSprite.Scale = carScale;
                    inputSprite.MaxY = this.InternalResolution.Height / 2 + maxy;
                    inputSprite.X = (int)((this.InternalResolution.Width / 2) + lastDelta * currentSize + currentCurve);
                    inputSprite.Side = currentCarSide;
                    inputSprite.ObjectOnRoad = true;
                    inputSprite.IsPlayer = true;
                    inputSprite.IsCar = true;
                    // carPosition is the sprite's vertical center; it places gibs now and drift
                    // smoke in the next Update.
                    carPosition = new Vector2(inputSprite.X, inputSprite.Y - roadObjectTextureRectangle[inputSprite.FrameId, (int)inputSprite.Side].Height * inputSprite.Scale / 2);
                    gibParticleEmitter.EmitterLocation = carPosition;
                    // After game over, the death sheet replaces the car: frame 0..8 is split into
                    // column frame % 3 and row frame / 3, and IsCar is cleared so no car pose is
                    // applied.
                    if (GameOver && !DisplayEnding)
                    {
                        inputSprite.FrameId = currentDeathAnimFrame % 3;
                        inputSprite.Side = (CarTexSide)(currentDeathAnimFrame / 3);                        
                        inputSprite.IsCar = false;
                        inputSprite.TextureId = DeathStyle == 1 ? (int)ObjectOnRoadType.Death1 : (int)ObjectOnRoadType.Death2;
                        sprites.Push(inputSprite);
                    }
                    else if (hasZombieOnCar)
                    {
                        // The car is pushed before the zombie, so the zombie is popped, and drawn,
                        // just before the car.
                        sprites.Push(inputSprite);
                        inputSprite.TextureId = (int)zombieOnCar.Type;
                        inputSprite.FrameId = zombieOnCar.CurrentAnimFrame;
                        inputSprite.Side = zombieOnCar.Side;
                        inputSprite.IsCar = false;
                        sprites.Push(inputSprite);
                    }
                    else {
                        sprites.Push(inputSprite);
                    }
                }
                maxy = currentMaxy;
                // Only the farthest segment can request a new background template.
                if(n == 1 && segmentPart.Template != currentTemplate)
                {
                    requestTemplate = segmentPart.Template;
                }

                rend = segmentToDraw;
                rendPart = segmentPart;

                rendDelta += roadSegmentSize;

                color = (color + 1) % (4 * numberOfSegmentPerColor);
                n--;
                
                // Spawn marker that fires once, when its segment is drawn: 0 places a vehicle at
                // 90% of the player's top speed and a random lateral position within the road
                // width, and other values launch helicopters. It is then reset to -1.
                if(road.Parts[segmentToDraw].EnnemiesToPop != -1)
                {
                    if(road.Parts[segmentToDraw].EnnemiesToPop == 0)
                    {
                        ObjectOnRoad o = new ObjectOnRoad(segmentToDraw * roadSegmentSize, PlayerCar.MaxSpeed * 0.9f, (float)random.NextDouble() * segmentPart.Size - (segmentPart.Size / 2.0f), segmentToDraw, ObjectOnRoadType.Hummer1, CarTexSide.Back, true, true);
                        road.Parts[segmentToDraw].ObjectOnRoad = o;
                        road.Parts[segmentToDraw].ObjectOnRoad.AlreadyListed = true;
                        roadObjects.Add(o);
                    }
                    else
                    {
                        helicopterManager.LaunchCopter(road.Parts[segmentToDraw].EnnemiesToPop, lastDelta / InternalResolution.Width);
                    }
                    road.Parts[segmentToDraw].EnnemiesToPop = -1;
                }
                
                lastSegmentId = segmentToDraw;
            }

            // Draws sprites from the farthest to the nearest. A sprite whose bottom is below its
            // clip line keeps only the source rows above that line. For a 340-pixel frame at scale
            // 0.5, with Y 400 and MaxY 350, the top is at 230 and 240 source rows remain.
            while (sprites.Count != 0)
            {
                SpriteDraw spriteToDraw = sprites.Pop();
                Rectangle textureArea;
                Texture2D textureForObject;
                if (spriteToDraw.ObjectOnRoad)
                {
                    textureArea = roadObjectTextureRectangle[spriteToDraw.FrameId, (int)spriteToDraw.Side];
                    textureForObject = roadObjectsTexture[spriteToDraw.TextureId];
                }
                else
                {
                    textureArea = spriteTextureRectangle[spriteToDraw.FrameId];
                    textureForObject = this.spritesTexture;
                }
                // Objects behind the camera can get a negative scale; clamping to 0 makes them
                // draw with no size.
                spriteToDraw.Scale = Math.Max(0, spriteToDraw.Scale);
                float newY = spriteToDraw.Y - textureArea.Height * spriteToDraw.Scale;

                int newHeightToDrawn = 0;
                if (spriteToDraw.MaxY < spriteToDraw.Y)
                {
                    newHeightToDrawn = Math.Min((int)((textureArea.Height) * (spriteToDraw.MaxY - newY) / (textureArea.Height * spriteToDraw.Scale)), textureArea.Height);
                }
                else
                {
                    newHeightToDrawn = textureArea.Height;
                }

                int sideId = 0;

                // Particles are drawn just before the player sprite, so they appear over farther
                // sprites and under the car.
                if (spriteToDraw.IsPlayer)
                {
                    gibParticleEmitter.Draw(spriteBatch);
                    driftParticleEmitter.Draw(spriteBatch);
                }

                // Cars facing left reuse the right-turn frames mirrored. The player adds
                // fullTurning, giving row 0 for straight, 1 for turning and 2 for full turning.
                if (spriteToDraw.IsCar)
                {
                    if (spriteToDraw.Side == CarTexSide.TurningLeft)
                    {
                        carSideEffect = SpriteEffects.FlipHorizontally;
                        sideId = 1;
                    }
                    else if (spriteToDraw.Side == CarTexSide.TurningRight)
                    {
                        sideId = 1;
                        carSideEffect = SpriteEffects.None;
                    }
                    else
                    {
                        carSideEffect = SpriteEffects.None;
                    }

                    textureArea = roadObjectTextureRectangle[spriteToDraw.FrameId, spriteToDraw.IsPlayer ? sideId + fullTurning : sideId];
                }
                else
                {
                    carSideEffect = SpriteEffects.None;
                }

                if (newHeightToDrawn > 0)
                {
                    spriteBatch.Draw(textureForObject, new Rectangle(spriteToDraw.X - (int)(textureArea.Width * spriteToDraw.Scale) / 2, (int)newY, (int)(textureArea.Width * spriteToDraw.Scale), (int)(newHeightToDrawn * spriteToDraw.Scale)), new Rectangle(textureArea.X, textureArea.Y, textureArea.Width, newHeightToDrawn), Color.White, 0.0f, Vector2.Zero, carSideEffect, 0.0f);
                }
            }

            // Helicopters are drawn last, over the whole road scene, with the scene shake.
            helicopterManager.Draw(spriteBatch, screenShakeManager, currentBoosterTime > 0);

            spriteBatch.End();
        }


        /// <summary>
        /// Builds the frame in passes. The road goes to sceneRenderTarget. The first wiper mask
        /// goes to cleanMapRenderTarget. Blood goes to overexposureRenderTarget and is multiplied
        /// by the second mask and by the first. Scene, blood, wipers and speed lines are then
        /// assembled in cleanMapRenderTarget and scaled to the back buffer under the HUD.
        /// </summary>
        public void Draw(float gameTime)
        {
            graphicsDevice.SetRenderTarget(sceneRenderTarget);
            Render(gameTime);

            Vector2 shakeOffset = screenShakeManager.GetShakeVector();

            //Prepare mask
            graphicsDevice.SetRenderTarget(cleanMapRenderTarget);
            graphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin();
            spriteBatch.Draw(cleanMapTexture, InternalResolution, Color.White);
            // The mask is twice the screen size and rotates about its top-center pivot at the top
            // middle of the screen, sweeping by pass1angle.
            spriteBatch.Draw(cleanMapMaskTexture, new Rectangle(InternalResolution.Width/2, 0, InternalResolution.Width*2, InternalResolution.Height*2), new Rectangle(0, 0, cleanMapMaskTexture.Width, cleanMapMaskTexture.Height), Color.White, pass1angle, new Vector2(cleanMapMaskTexture.Width / 2 ,0), SpriteEffects.None, 0);
            spriteBatch.End();
            //overexpose
            graphicsDevice.SetRenderTarget(overexposureRenderTarget);
            graphicsDevice.Clear(Color.Transparent);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
            bloodsplatEngine.Draw(spriteBatch);
            spriteBatch.End();

            // Immediate mode with the mask blend multiplies the blood already drawn by each mask's
            // alpha, so blood disappears where a blade has passed.
            spriteBatch.Begin(SpriteSortMode.Immediate, alphaMaskBlendState);

            spriteBatch.Draw(cleanMapMaskRTexture, new Rectangle(InternalResolution.Width / 2, 0, InternalResolution.Width * 2, InternalResolution.Height * 2), new Rectangle(0, 0, cleanMapMaskTexture.Width, cleanMapMaskTexture.Height), Color.White, pass2angle, new Vector2(cleanMapMaskTexture.Width / 2, 0), SpriteEffects.None, 0);

            spriteBatch.Draw(cleanMapRenderTarget, InternalResolution, Color.White);


            spriteBatch.End();


            //Draw!
            graphicsDevice.SetRenderTarget(cleanMapRenderTarget);
            graphicsDevice.Clear(Color.Black);
            DrawSprite(sceneRenderTarget, BlendState.Opaque, shakeOffset);
            DrawSprite(overexposureRenderTarget, BlendState.AlphaBlend, shakeOffset);
            //Add wipers on top of wiper made sprite
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
            // Blades and speed lines are drawn after the shaken layers, so they do not shake.
            if (isCleaning)
            {
                spriteBatch.Draw(wipersTexture, new Vector2(InternalResolution.Width / 2, 0), new Rectangle(0, 0, 32, 1024), Color.White, wipersAngle, Vector2.Zero, (((float)InternalResolution.Height) / 1024f), SpriteEffects.None, 0f);
            }
            if (currentBoosterTime > 0)
            {                
                spriteBatch.Draw(speedline1Texture, InternalResolution, speedline1Texture.Bounds, Color.White, 0.0f, Vector2.Zero, speedlineFrame, 0);
            }
            spriteBatch.End();

            //Draw "SOURCE" on screen
            graphicsDevice.SetRenderTarget(null);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
            // Scales the internal-resolution frame to the full viewport; the HUD below is drawn at
            // native resolution.
            spriteBatch.Draw(cleanMapRenderTarget, graphicsDevice.Viewport.Bounds, Color.White);
            
            if (displayHud)
            {
                Vector2 tireBarShakeVector = tireBarShakeManager.GetShakeVector();
                Vector2 shieldBarShakeVector = shieldBarShakeManager.GetShakeVector();

                // Bar frame width follows the maximum life. The fill is inset by 10% of the bar
                // height, shaken, and sized by current life. At hudScale 1.12 with a maximum of 1
                // and life 0.5, the frame is 112 pixels wide and the fill about 50.
                Rectangle tireBarContainer = new Rectangle(tireIconDest.X + (int)(tireIconDest.Width * 0.7f), tireIconDest.Y + (int)(tireIconDest.Height * 0.2f), (int)(barWidth * hudScale * GameState.PlayerStats.MaxTireLife), (int)(tireIconDest.Height * 0.5f));
                Rectangle tireBarContent = new Rectangle(tireBarContainer.X + (int)(tireBarContainer.Height * 0.1f + tireBarShakeVector.X), tireBarContainer.Y + (int)(tireBarContainer.Height * 0.1f + tireBarShakeVector.Y), (int)(barWidth * hudScale * GameState.PlayerStats.TireLife - (tireBarContainer.Height * 0.2f)), (int)(tireBarContainer.Height * 0.8f));

                spriteBatch.Draw(particleTexture, tireBarContainer, brightBarSource, Color.White);
                if (lowTireFlick)
                {
                    spriteBatch.Draw(particleTexture, tireBarContent, darkBarSource, Color.White);
                }


                // The shield bar reuses the tire rectangles one icon lower, replacing the tire
                // shake offset with the shield shake.
                tireBarContainer.Y += tireIconDest.Height;
                tireBarContent.Y += tireIconDest.Height + (int)(-tireBarShakeVector.Y + shieldBarShakeVector.Y);
                tireBarContent.X += (int)(-tireBarShakeVector.X + shieldBarShakeVector.X);

                tireBarContainer.Width = (int)(barWidth * hudScale * GameState.PlayerStats.MaxShieldLife);
                tireBarContent.Width = (int)(barWidth * hudScale * GameState.PlayerStats.ShieldLife - (tireBarContainer.Height * 0.2f));

                spriteBatch.Draw(particleTexture, tireBarContainer, brightBarSource, Color.White);
                if (lowShieldFlick)
                {
                    spriteBatch.Draw(particleTexture, tireBarContent, darkBarSource, Color.White);
                }

                spriteBatch.Draw(iconsTexture, tireIconDest, new Rectangle(0, 0, 64, 64), Color.White);
                spriteBatch.Draw(iconsTexture, shieldIconDest, new Rectangle(64, 0, 64, 64), Color.White);

                Vector2 boosterShakeVector = Vector2.Zero;
                Vector2 bulletTimeShakeVector = Vector2.Zero;
                Vector2 windshieldShakeVector = Vector2.Zero;

                Vector2 iconShakeVector = iconShakeManager.GetShakeVector();

                shakedBoosterIconDest = boosterIconDest;
                shakedBulletTimeIconDest = bulletTimeIconDest;
                shakedWindshieldIconDest = windshieldIconDest;

                // Only the icon last flagged in Update gets the icon shake offset; its counter
                // text moves with it.
                if (iconToShake == 0)
                {
                    boosterShakeVector = iconShakeVector;
                    shakedBoosterIconDest.X += (int)iconShakeVector.X;
                    shakedBoosterIconDest.Y += (int)iconShakeVector.Y;
                }
                else if (iconToShake == 1)
                {
                    bulletTimeShakeVector = iconShakeVector;
                    shakedBulletTimeIconDest.X += (int)iconShakeVector.X;
                    shakedBulletTimeIconDest.Y += (int)iconShakeVector.Y;
                }
                else if (iconToShake == 2)
                {
                    windshieldShakeVector = iconShakeVector;
                    shakedWindshieldIconDest.X += (int)iconShakeVector.X;
                    shakedWindshieldIconDest.Y += (int)iconShakeVector.Y;
                }

                spriteBatch.Draw(iconsTexture, shakedBulletTimeIconDest, new Rectangle(64, 64, 64, 64), Color.White);
                spriteBatch.Draw(iconsTexture, shakedBoosterIconDest, new Rectangle(64, 128, 64, 64), Color.White);
                spriteBatch.Draw(iconsTexture, shakedWindshieldIconDest, new Rectangle(64, 192, 64, 64), Color.White);

                spriteBatch.DrawString(hudFont, "x" + GameState.PlayerStats.BoosterCount, new Vector2(boosterIconDest.X + boosterIconDest.Width + boosterShakeVector.X, boosterIconDest.Y + boosterShakeVector.Y), Color.White, 0.0f, Vector2.Zero, hudScale * 0.9f, SpriteEffects.None, 0);
                spriteBatch.DrawString(hudFont, "x" + GameState.PlayerStats.BulletTimeCount, new Vector2(bulletTimeIconDest.X + bulletTimeIconDest.Width + bulletTimeShakeVector.X, bulletTimeIconDest.Y + bulletTimeShakeVector.Y), Color.White, 0.0f, Vector2.Zero, hudScale * 0.9f, SpriteEffects.None, 0);
                spriteBatch.DrawString(hudFont, "x" + GameState.PlayerStats.WindshieldCount, new Vector2(windshieldIconDest.X + windshieldIconDest.Width + windshieldShakeVector.X, windshieldIconDest.Y + windshieldShakeVector.Y), Color.White, 0.0f, Vector2.Zero, hudScale * 0.9f, SpriteEffects.None, 0);

                comboManager.Draw(spriteBatch);
                
                scoreManager.Draw(spriteBatch);
                

                if(MissionManager.TapeAvailable > 0 && currentTapeTime == 0)
                {
                    // Golden tapes use a different atlas region, and tapeFlipFlapFrame picks the
                    // blink row.
                    spriteBatch.Draw(iconsTexture, tapeDest, new Rectangle(128 + (MissionManager.GoldenTape ? 128 : 0), 128 * tapeFlipFlapFrame + (MissionManager.GoldenTape ? 512 : 0), 128, 128), Color.White);
                }

                 //Tuto
                if(displayTuto)
                {
                    // Two tutorial hints in the bottom corners, at 0.2 of the viewport height,
                    // showing row tutoFrame of atlas columns 384 and 256.
                    spriteBatch.Draw(iconsTexture, new Rectangle((int)(graphicsDevice.Viewport.Bounds.X + graphicsDevice.Viewport.Bounds.Width - graphicsDevice.Viewport.Bounds.Height* 0.25f), (int)(graphicsDevice.Viewport.Bounds.Y + graphicsDevice.Viewport.Bounds.Height - graphicsDevice.Viewport.Bounds.Height *0.3f), (int)(graphicsDevice.Viewport.Bounds.Height * 0.2f), (int)(graphicsDevice.Viewport.Bounds.Height * 0.2f)), new Rectangle(384, 128*tutoFrame, 128, 128), Color.White);
                    spriteBatch.Draw(iconsTexture, new Rectangle((int)(graphicsDevice.Viewport.Bounds.X + graphicsDevice.Viewport.Bounds.Height * 0.05f), (int)(graphicsDevice.Viewport.Bounds.Y + graphicsDevice.Viewport.Bounds.Height - graphicsDevice.Viewport.Bounds.Height * 0.3f), (int)(graphicsDevice.Viewport.Bounds.Height * 0.2f), (int)(graphicsDevice.Viewport.Bounds.Height * 0.2f)), new Rectangle(256, 128 * tutoFrame, 128, 128), Color.White);
                }

                //Alert
                if (hasZombieOnCar)
                {
                    spriteBatch.Draw(shakeIconTexture, new Rectangle((int)(graphicsDevice.Viewport.Bounds.X + graphicsDevice.Viewport.Bounds.Width * 0.5f - graphicsDevice.Viewport.Bounds.Height * 0.15f), (int)(graphicsDevice.Viewport.Bounds.Y + graphicsDevice.Viewport.Bounds.Height * 0.2f), (int)(graphicsDevice.Viewport.Bounds.X + graphicsDevice.Viewport.Bounds.Height * 0.3f), (int)(graphicsDevice.Viewport.Bounds.X + graphicsDevice.Viewport.Bounds.Height * 0.3f)), new Rectangle(310, 23, 200, 215), Color.White, 0.0f, Vector2.Zero, shakeIconEffect, 1.0f);
                }

                if (hasShownLimit)
                {
                    falseAdsManager.Draw(spriteBatch);
                }

            }

            spriteBatch.End();

            // Counts displayed frames only once the run has started, for the frame rate sample in
            // Update.
            if (hasStarted)
            {
                frameCount++;
            }
        }

        /// <summary>
        /// Stretches a full-screen layer over the bound target, moved by the shake offset.
        /// </summary>
        private void DrawSprite(Texture2D source, BlendState blendState, Vector2 shakeOffset)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, blendState);
            spriteBatch.Draw(source, new Rectangle((int)shakeOffset.X, (int)shakeOffset.Y, InternalResolution.Width, InternalResolution.Height), Color.White);
            spriteBatch.End();
        }

        private void DrawSprite(Texture2D source, Texture2D dest, BlendState blendState)
        {

            spriteBatch.Begin(SpriteSortMode.Deferred, blendState);
            spriteBatch.Draw(source, new Rectangle(0, 0, dest.Width, dest.Height), Color.White);
            spriteBatch.End();
        }

        private static void Swap<T>(ref T a, ref T b)
        {
            T tmp = a;
            a = b;
            b = tmp;
        }

        /// <summary>
        /// Turns sensors, touches and gestures into this frame's flags after clearing the previous
        /// ones. If several touches steer, the last one processed wins.
        /// </summary>
        private void UpdateTouch()
        {
            touchTurning = 0;
            touchSwipeLeftRight = false;
            touchSwipeUp = false;
            touchSwipeDown = false;
            touchShake = false;
            touchTape = false;
            touchPause = false;

            //Phone tilt
            if (accelerometerAvailable)
            {
                accelerometerValue = accelerometer.CurrentValue.Acceleration;
                //Shake
                if (Math.Abs(accelerometerValue.Length()) >= 20)
                {                    
                    touchShake = true;
                }
                // Tilt steering only works once the run has started, and always gives full left or
                // right. The sign flips for a LandscapeLeft locked orientation.
                if (GameState.PlayerStats.TiltToTurn && hasStarted && Math.Abs(accelerometerValue.Y) >= GameState.GameSettings.TILT_START)
                {
                    if (accelerometerValue.Y > 0)
                    {
                        touchTurning = -1;
                    }
                    else
                    {
                        touchTurning = 1;
                    }

                    if (GameState.GameSettings.ORIENTATION_LOCKED == DisplayOrientation.LandscapeLeft)
                    {
                        touchTurning *= -1;
                    }
                    displayTuto = false;
                }                
            }

            //Touch screen
            TouchCollection touchCollection = TouchPanel.GetState();
            foreach (TouchLocation tl in touchCollection)
            {                
                if (tl.State == TouchLocationState.Pressed || tl.State == TouchLocationState.Moved)
                {
                    // A touch in the tape icon's box counts as a tape tap and is not also used for
                    // steering.
                    if (tl.Position.Y >= graphicsDevice.Viewport.Height * 0.4f && tl.Position.Y <= graphicsDevice.Viewport.Height * 0.6f)
                        {
                            if (tl.Position.X >= graphicsDevice.Viewport.Width * 0.1f && tl.Position.X <= graphicsDevice.Viewport.Width * 0.1f + graphicsDevice.Viewport.Height * 0.2f)
                            {
                                touchTape = true;
                                continue;
                            }
                        }


                    // In touch mode, any touch below the top 10% steers by its distance from
                    // center. On a 1280-wide screen, a touch at X 960 gives 0.5.
                    if (!GameState.PlayerStats.TiltToTurn && tl.Position.Y >= graphicsDevice.Viewport.Height * 0.1f)
                    {
                        touchTurning = ((tl.Position.X - graphicsDevice.Viewport.Width / 2) / (graphicsDevice.Viewport.Width / 2));
                        displayTuto = false;
                        continue;
                    }
                    

                    //Pause Click
                    if (tl.State == TouchLocationState.Pressed)
                    {
                        // Pause is a fresh press in the top-right corner. In touch mode only the
                        // top 10% reaches this check, because lower touches steer.
                        if (tl.Position.Y <= graphicsDevice.Viewport.Height * 0.15f)
                        {
                            if (tl.Position.X >= graphicsDevice.Viewport.Width * 0.85f)
                            {
                                touchPause = true;
                            }
                        }
                    }
                }
            }

            //Swipe
            while (TouchPanel.IsGestureAvailable)
            {
                GestureSample touchGesture = TouchPanel.ReadGesture();                
                if (touchGesture.GestureType == GestureType.HorizontalDrag)
                {
                    if (Math.Abs(touchGesture.Delta.X) >= graphicsDevice.Viewport.Width * 0.075f && Math.Abs(touchGesture.Delta.X) <= graphicsDevice.Viewport.Width * 0.6f)
                    {
                        touchSwipeLeftRight = true;
                    }
                }
                else if (touchGesture.GestureType == GestureType.VerticalDrag)
                {
                    if (Math.Abs(touchGesture.Delta.Y) >= graphicsDevice.Viewport.Height * 0.08f)
                    {
                        if (touchGesture.Delta.Y > 0)
                        {
                            touchSwipeDown = true;
                        }
                        else
                        {
                            touchSwipeUp = true;
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Turns keyboard and gamepad state into this frame's flags. Steering is held input, with
        /// left checked before right. The action buttons fire only on the frame they go from
        /// released to pressed.
        /// </summary>
        private void UpdateInputs()
        {
            wiperButton = false;
            boosterButton = false;
            slowmoButton = false;
            pauseButton = false;
            tapeButton = false;
            gamePadTurning = 0;

            //Key & Gamepad input
            if (keyboardState.IsKeyDown(Keys.Left) || gamePadState.DPad.Left == ButtonState.Pressed || gamePadState.ThumbSticks.Left.X <= -triggerDZ)
            {                
                displayTuto = false;
                gamePadTurning = -1.0f;
            }
            else if(keyboardState.IsKeyDown(Keys.Right) || gamePadState.DPad.Right == ButtonState.Pressed || gamePadState.ThumbSticks.Left.X >= triggerDZ)
            {
                displayTuto = false;
                gamePadTurning = 1.0f;
            }

            if ((gamePadState.Buttons.X == ButtonState.Pressed && previousGamePadState.Buttons.X == ButtonState.Released) || (keyboardState.IsKeyDown(Keys.C) && previousKeyboardState.IsKeyUp(Keys.C)))
            {
                boosterButton = true;
            }
            if ((gamePadState.Buttons.Y == ButtonState.Pressed && previousGamePadState.Buttons.Y == ButtonState.Released) || (keyboardState.IsKeyDown(Keys.V) && previousKeyboardState.IsKeyUp(Keys.V)))
            {
                slowmoButton = true;
            }
            if ((gamePadState.Buttons.B == ButtonState.Pressed && previousGamePadState.Buttons.B == ButtonState.Released) || (keyboardState.IsKeyDown(Keys.B) && previousKeyboardState.IsKeyUp(Keys.B)))
            {
                wiperButton = true;
            }
            if ((gamePadState.Buttons.A == ButtonState.Pressed && previousGamePadState.Buttons.A == ButtonState.Released) || (keyboardState.IsKeyDown(Keys.Enter) && previousKeyboardState.IsKeyUp(Keys.Enter)))
            {
                tapeButton = true;
            }
            // Start, Back or Escape each request a pause on their press edge.
            if ((gamePadState.Buttons.Start == ButtonState.Pressed && previousGamePadState.Buttons.Start == ButtonState.Released) || (gamePadState.Buttons.Back == ButtonState.Pressed && previousGamePadState.Buttons.Back == ButtonState.Released) || (keyboardState.IsKeyDown(Keys.Escape) && previousKeyboardState.IsKeyUp(Keys.Escape)))
            {
                pauseButton = true;
            }
        }
    }
    #endregion
}
