namespace DeadEnd.RoadEngine
{
    /// <summary>
    /// Represents an entire road made out of RoadParts.
    /// </summary>
    public class Road
    {
        public RoadPart[] Parts;

        public Road()
        {
        }

        /// <summary>
        /// Stores the array reference itself, so later changes to the caller's array show up in the
        /// road.
        /// </summary>
        public Road(ref RoadPart[] parts)
        {
            this.Parts = parts;
        }

        public Road(int size)
        {
            this.Parts = new RoadPart[size];
        }
    }
}
