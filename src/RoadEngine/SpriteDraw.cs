namespace DeadEnd.RoadEngine
{
    /// <summary>
    /// A sprite queued for drawing. Value type, so a pushed copy is not changed by later edits.
    /// </summary>
    public struct SpriteDraw
    {
        public int FrameId;
        public int TextureId;
        public int X;
        public int Y;
        public int MaxY;
        public float Scale;
        public CarTexSide Side;

        /// <summary>
        /// True for an object drawn from the object sheets, false for a roadside sprite.
        /// </summary>
        public bool ObjectOnRoad;
        public bool IsPlayer;
        public bool IsCar;
    }
}
