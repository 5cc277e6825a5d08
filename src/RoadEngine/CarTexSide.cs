namespace DeadEnd.RoadEngine
{
    /// <summary>
    /// The side an object is seen from; also the row of the 3x3 object sheets.
    /// </summary>
    public enum CarTexSide
    {
        Back,
        TurningLeft,
        TurningRight
    }
}
