/*
 * Pairs an integer id with a float position as a plain value type.
 */
namespace DeadEnd.RoadEngine
{
	public struct Sprite
	{
		public int Id;
		public float Position;
		public Sprite(int id, float position)
		{
			this.Id = id;
			this.Position = position;
		}
	}
}
