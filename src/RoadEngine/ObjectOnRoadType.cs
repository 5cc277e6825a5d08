namespace DeadEnd.RoadEngine
{
    /// <summary>
    /// The kind of an object on the road; also the index of its texture in the engine.
    /// </summary>
    public enum ObjectOnRoadType
    {
        Player,
        Zombie1,
        Traps1,
        FatZombie1,
        ZombiesCar1,
        Death1,
        Death2,
        Hummer1,
        Bonus1,
        PlayerCar = Player
    }
}
