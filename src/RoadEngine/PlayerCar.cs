/*
 * Sets the player's car starting values: a back-view car with no AI at road position 10, with its
 * driving tuning values.
 */
using DeadEnd.GameState;

namespace DeadEnd.RoadEngine
{
    public class PlayerCar : ObjectOnRoad
    {
        public float Acceleration { get; set; }
        public float Deceleration { get; set; }
        public float Breaking { get; set; }
        public float MaxSpeed { get; set; }
        public float BoosterSpeedBonus { get; set; }
        public float TrueMaxSpeed { get; set; }

        public PlayerCar():base(10.0f, 0.0f, 0.0f, 0, ObjectOnRoadType.PlayerCar, CarTexSide.Back, true, false)
        {
            this.Acceleration = 0.05f;
            this.Deceleration = 0.1f;
            this.Breaking = 0.6f;
            this.MaxSpeed = GameSettings.MAX_SPEED_DEFAULT;
            this.TrueMaxSpeed = GameSettings.MAX_SPEED_DEFAULT; 
            // The booster bonus is calculated once from the default maximum speed; changing
            // MaxSpeed later does not update it.
            this.BoosterSpeedBonus = MaxSpeed * GameSettings.BOOSTER_SPEED_BONUS;
        }
    }
}
