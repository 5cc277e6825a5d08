namespace DeadEnd.RoadEngine
{
    /// <summary>
    /// The roadside sprites of the sprites texture.
    /// </summary>
    public enum SpriteFrame
    {
        Tree1,
        Cone1,
        Cone2,
        Tree2,
        Cone3,
        Jump1
    }
}
