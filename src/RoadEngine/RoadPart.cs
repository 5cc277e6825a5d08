namespace DeadEnd.RoadEngine
{
    /// <summary>
    /// Represents an instance of a single part of the road, constituted by one or more road segments.
    /// </summary>
    public struct RoadPart
    {
        public float Height;
        public float Curve;

        public float Size;

        /// <summary>
        /// The texture array that should be used when drawing this roadpart (signs, buildings, trees...)
        /// </summary>
        public int Template;

        public Sprite? LeftSprite;
        public Sprite? RightSprite;

        /// <summary>
        /// SuperposedObject holds a second object on the same part alongside ObjectOnRoad.
        /// </summary>
        public ObjectOnRoad ObjectOnRoad;
        public ObjectOnRoad SuperposedObject;

        public bool CanPutTrap;
        public int EnnemiesToPop;

        public RoadPart(float height, float curve, float size, int template, Sprite? leftSprite, Sprite? rightSprite)
        {
            this.Height = height;
            this.Curve = curve;
            this.Size = size;
            this.Template = template;
            this.LeftSprite = leftSprite;
            this.RightSprite = rightSprite;
            this.ObjectOnRoad = null;
            this.SuperposedObject = null;
            this.CanPutTrap = true;
            // −1 is the default for a part that has no enemy count set.
            this.EnnemiesToPop = -1;
        }
    }
}
