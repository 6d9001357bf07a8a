/*
 * Wraps one Vector3 in a class, so every holder shares a single position object instead of copying
 * the struct.
 */
using Rolling_Thunder;
using Microsoft.Xna.Framework;

namespace Rolling_Thunder
{
    public class BallPosition
    {
        private Vector3 m_position;

        public BallPosition()
        {
        }

        public Vector3 Position
        {
            get { return m_position; }
            set { m_position = value; }
        }
    }
}
