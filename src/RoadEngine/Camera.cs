namespace DeadEnd.RoadEngine
{
    /// <summary>
    /// The camera the road is projected from.
    /// </summary>
    public class Camera
    {
        public int Height { get; set; }

        /// <summary>
        /// The number of road segments drawn.
        /// </summary>
        public int DepthOfField { get; set; }

        public int Distance { get; set; }

        public Camera(int height, int depthOfField, int distance)
        {
            this.Height = height;
            this.DepthOfField = depthOfField;
            this.Distance = distance;
        }
    }
}
