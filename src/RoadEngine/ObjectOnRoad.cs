/*
 * Holds the road position, speed, lane X and animation state of one road object, and steps its
 * three-frame animation. When IsAI is set, Animate also makes the object weave: it waits one
 * second, then slides its lane X to the mirror value across the centre over one second, and
 * repeats.
 */
using System;

namespace DeadEnd.RoadEngine
{
	/// <summary>
	/// Represents an object on the road, such as a car another human object.
	/// </summary>
	public class ObjectOnRoad
	{
        public float Position { get; set; }
		public float Speed { get; set; }
		public float PosX { get; set; }
        public int PreviousSegment { get; set; }
        public CarTexSide Side { get; set; }
		public int CurrentAnimFrame { get; set; }
        public ObjectOnRoadType Type { get; set; }
        public bool AlreadyListed { get; set; }

        private float _currentAnimTime;
        private float _frameSpeed;

        public bool IsCar { get; set; }
        public bool IsAI { get; set; }

        public bool HasDamaged { get; set; }

        private bool _isAITurning;
        private float _AITimeSinceLastTurn;
        private float _AITurnEvery = 1.0f;
        private float _AITurningTime = 1.0f;
        private float _AICurrentTurning;
        private float _AITurnTo;
        private float _AITurnFrom;

        /// <summary>
        /// Creates an instance of the ObjectOnRoad class.
        /// </summary>
        public ObjectOnRoad()
        {
            this.Position = 10F;
            this.Speed = 0F;
            this.PosX = 0F;
            this.PreviousSegment = 0;
            this.CurrentAnimFrame = 0;
            this.AlreadyListed = false;
        }

        /// <summary>
        /// Only one animation frame advances per call, however large elapsedSeconds is.
        /// </summary>
        public void Animate(float elapsedSeconds)
        {
            if (IsAI)
            {
                if (_isAITurning)
                {
                    _AICurrentTurning += elapsedSeconds;
                    // The progress ratio is clamped, so the final step lands on the target.
                    PosX = _AITurnFrom + (_AITurnTo - _AITurnFrom) * Math.Min(_AICurrentTurning / _AITurningTime, 1.0f);

                    if (_AICurrentTurning >= _AITurningTime)
                    {
                        _AICurrentTurning -= _AITurningTime;
                        _isAITurning = false;
                    }
                }
                else
                {
                    // The idle timer only runs between turns, so each cycle is one second of
                    // waiting followed by one second of turning.
                    _AITimeSinceLastTurn += elapsedSeconds;
                    if (_AITimeSinceLastTurn >= _AITurnEvery)
                    {
                        _AITimeSinceLastTurn -= _AITurnEvery;

                        _isAITurning = true;
                        _AITurnFrom = PosX;
                        // The target is the lane mirrored across the centre: from 0.4 the object
                        // slides to -0.4 and is at 0 halfway through the turn.
                        _AITurnTo = -PosX;
                    }
                }
            }
            _currentAnimTime += elapsedSeconds;

            if (Type == ObjectOnRoadType.ZombiesCar1)
            {
                // For this type the frame time shrinks as the speed grows: speed 0.83 gives about
                // 0.5 s per frame.
                _frameSpeed = 0.415f/Speed;
            }

            if (_currentAnimTime >= _frameSpeed)
            {
                _currentAnimTime -= _frameSpeed;
                CurrentAnimFrame++;
                // Frames cycle 0, 1, 2, 0, and so on.
                if (CurrentAnimFrame == 3)
                    CurrentAnimFrame = 0;
            }
        }

        public void ForceAnimate(float elapsedSeconds)
        {
            _currentAnimTime += elapsedSeconds;

            // These two types switch to a fixed fast frame time of 0.043 s; all other types keep
            // their current frame time.
            if (Type == ObjectOnRoadType.ZombiesCar1 || Type == ObjectOnRoadType.Hummer1)
            {
                _frameSpeed = 0.043f;
            }

            if (_currentAnimTime >= _frameSpeed)
            {
                _currentAnimTime -= _frameSpeed;
                CurrentAnimFrame++;
                if (CurrentAnimFrame == 3)
                    CurrentAnimFrame = 0;
            }
        }

        /// <summary>
        /// The parameterless constructor never sets a frame time, so it stays 0 and the animation
        /// advances one frame on every call.
        /// </summary>
        public ObjectOnRoad(float position, float speed, float posX, int previousSegment, ObjectOnRoadType type, CarTexSide side, bool isCar, bool isAI)
        {
            Position = position;
            Speed = speed;
            PosX = posX;
            PreviousSegment = previousSegment;
            this.Type = type;
            Side = side;
            AlreadyListed = false;
            this.IsCar = isCar;

            IsAI = isAI;
            HasDamaged = false;
            
            if (type == ObjectOnRoadType.ZombiesCar1)
            {
                _frameSpeed = 0.3f;
            }
            else if (type == ObjectOnRoadType.Zombie1 || type == ObjectOnRoadType.FatZombie1)
            {
                // Normal and fat zombies animate slowest, zombie cars at 0.3 s, and every other
                // type fastest at 0.083 s per frame.
                _frameSpeed = 0.6f;
            }
            else
            {
                _frameSpeed = 0.083f;
            }
        }
	}
}
