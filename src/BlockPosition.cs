/*
 * Holds the saved description of one level block: position, size, rotation, texture name and goal
 * flag. The public parameterless constructor and get/set properties let XmlSerializer write and
 * read lists of it. The level editor select scene serializes a List of these as a level file.
 */
namespace Rolling_Thunder
{
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// This class is just a data holder for model data.
    /// </summary>
    public class BlockPosition
    {
        Vector3 m_position;
        Vector3 m_boxDimensions;
        Vector3 m_rotation;
        string m_textureName;
        bool m_goal;
        public BlockPosition()
        {

        }

        public Vector3 Position
        {
            get { return m_position; }
            set { m_position = value; }
        }

        /// <summary>
        /// In the level writer this is filled with the box's BoxWidthX, BoxHeightY and BoxLengthZ
        /// each multiplied by 2.
        /// </summary>
        public Vector3 BoxDimensions
        {
            get { return m_boxDimensions; }
            set { m_boxDimensions = value; }
        }

        public string TextureName
        {
            get { return m_textureName; }
            set { m_textureName = value; }
        }

        public Vector3 Rotation
        {
            get { return m_rotation; }
            set { m_rotation = value; }
        }

        public bool Goal
        {
            get { return m_goal; }
            set { m_goal = value; }
        }
    }
}
