/*
 * Holds the position, scale, rotation and depth used to place a 2D sprite; each value is a plain
 * field read and written through a property with no checks.
 */
using Microsoft.Xna.Framework;

namespace Rolling_Thunder
{
	///<summary>Used to transform 2D models on the screen.</summary>
	public class Transformation
	{
		private Vector2 m_position;
		private Vector2 m_scale;
		private float m_rotation;
		private float m_depth;

		/// <summary>
		/// Defaults give an unscaled, unrotated sprite at the origin at depth 0.
		/// </summary>
		public Transformation()
		{
			m_position = Vector2.Zero;
			m_scale = Vector2.One;
			m_rotation = 0;
			m_depth = 0;
		}

		public Transformation(Vector2 position, Vector2 scale, float rotation, float depth)
		{
			m_position = position;
			m_scale = scale;
			m_rotation = rotation;
			m_depth = depth;
		}

		public float Depth
		{
			get
			{
				return m_depth;
			}
			set
			{
				m_depth = value;
			}
		}

		public float Rotation
		{
			get
			{
				return m_rotation;
			}
			set
			{
				m_rotation = value;
			}
		}

		public Vector2 Scale
		{
			get
			{
				return m_scale;
			}
			set
			{
				m_scale = value;
			}
		}

		public Vector2 Position
		{
			get
			{
				return m_position;
			}
			set
			{
				m_position = value;
			}
		}
	}
}
