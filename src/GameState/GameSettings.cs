using Microsoft.Xna.Framework;

namespace DeadEnd.GameState
{
    /// <summary>
    /// Tuning values for a run. Speeds are per 1/60 s frame, times are in seconds, and damages are
    /// taken from a life of 1 (tires or shield without upgrades).
    /// </summary>
    public static class GameSettings
    {
        /// <summary>
        /// The orientation the screen is locked to. Tilt steering is flipped for LandscapeLeft.
        /// </summary>
        public static DisplayOrientation ORIENTATION_LOCKED;

        // Damages. A bar is 100 × life wide, so a hit of 0.2 takes a fifth of a new bar.
        public const float DAMAGE_GRASS_PER_SECOND = 0.1f;
        public const float DAMAGE_TRAP_HARROWS = 0.2f;
        public const float DAMAGE_TRAP_HOLE = 0.25f;
        public const float DAMAGE_TRAP_WRECK = 0.25f;
        public const float DAMAGE_CAR_BUMP = 0.3f;
        public const float DAMAGE_COPTER = 0.2f;
        /// <summary>
        /// Taken once per animation cycle (0.129 s) of a riding zombie: a new shield lasts about 5 s.
        /// </summary>
        public const float DAMAGE_ZOMBIE_ON_CAR = 0.025f;

        /// <summary>
        /// At or below this life the bar blinks.
        /// </summary>
        public const float WARNING_LOW_LIFE = 0.25f;

        // Shakes: the offset is up to ±duration × force pixels, fading as the duration runs out.
        public const float SHAKE_DRIVING_ON_GRASS_FORCE = 30f;
        public const float SHAKE_DRIVING_ON_GRASS_DURATION = 0.2f;
        public const float SHAKE_DRIVING_ON_TRAP_FORCE = 40f;
        public const float SHAKE_DRIVING_ON_TRAP_DURATION = 0.3f;
        public const float SHAKE_CAR_BUMP_FORCE = 60f;
        public const float SHAKE_CAR_BUMP_VALUE = 0.4f;
        public const float SHAKE_COPTER_DAMAGE_FORCE = 50f;
        public const float SHAKE_COPTER_DAMAGE_DURATION = 0.3f;
        public const float SHAKE_ZOMBIE_ON_CAR_FORCE = 40f;
        public const float SHAKE_ZOMBIE_ON_CAR_VALUE = 0.3f;
        public const float SHAKE_ICON_FORCE = 30f;
        public const float SHAKE_ICON_DURATION = 0.5f;

        // Combos.
        public const float COMBO_TIME_BEFORE_COMBO_BREAKS = 2.0f;
        public const float COMBO_TIME_COMBO_STAYS_ON_SCREEN = 1.5f;
        public const uint SCORE_PER_SINGLE_ZOMBIE = 10;

        // Speed. A mile is 1000 road parts: the max speed goes up by a step each mile, from 4 at
        // the start to 6.25 from mile 9, and the booster adds half of it.
        public const float MAX_SPEED_DEFAULT = 4f;
        public const float MAX_SPEED_STEP = 0.25f;
        public const int MAX_SPEED_PARTS_PER_DIFF = 1000;
        public const int MAX_SPEED_MAX_DIFF = 10;
        public const float BOOSTER_SPEED_BONUS = 0.5f;

        // Steering.
        public const float TURN_SIDE_LATENCE = 0.2f;
        public const float DRIFT_LATENCE = 0.5f;
        /// <summary>
        /// Sideways acceleration, in m/s², past which tilting the phone steers.
        /// </summary>
        public const float TILT_START = 1.5f;

        /// <summary>
        /// Chance that a zombie hit jumps on the car instead of being crushed.
        /// </summary>
        public const float ZOMBIE_CAR_CHANCE = 0.1f;

        // Low framerate: the average over the first seconds of a run, in frames per second.
        public const float LOW_FRAMERATE_MEASUREMENT_TIME = 5f;
        public const float LOW_FRAMERATE_LIMIT = 20f;

        // Trial limits: the distance in miles, the tapes that may be used, the upgrade levels
        // that may be bought in all, and the level no item may reach past.
        public const float TRIAL_MAX_DISTANCE = 2f;
        public const int TRIAL_MAX_TAPE = 1;
        public const int TRIAL_MAX_UPGRADE_COUNT = 3;
        public const int TRIAL_MAX_UPGRAEDE_LVL = 1;
    }
}
