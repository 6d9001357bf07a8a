using Microsoft.Xna.Framework;

namespace Rolling_Thunder
{
    /// <summary>
    /// An enemy: the box it starts in and the area it keeps to.
    /// </summary>
    public class Enemy
    {
        public BoundingBox StartingBox { get; set; }

        public BoundingBox AreaBox { get; set; }
    }

    /// <summary>
    /// This class is just a data holder for enemy data in level files.
    /// </summary>
    public class DudeData
    {
        public Vector3 StartingPoint { get; set; }

        public Vector3 BoxDimensions { get; set; }
    }
}
