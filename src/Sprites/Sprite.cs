using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rolling_Thunder.Sprites
{
    /// <summary>
    /// A texture drawn through a shared SpriteBatch, placed by its Transformation around its hot
    /// spot (the texture's centre unless set).
    /// </summary>
    public class Sprite : DrawableGameComponent
    {
        private Texture2D m_texture;
        private SpriteBatch m_spriteBatch;
        private readonly Transformation m_transform = new Transformation();
        private Vector2 m_hotSpot;

        public Sprite(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// The SpriteBatch is the caller's; Draw must run between its Begin and End.
        /// </summary>
        public virtual void Initialize(ref Texture2D texture, ref SpriteBatch spriteBatch)
        {
            m_texture = texture;
            m_spriteBatch = spriteBatch;
            m_hotSpot = new Vector2(texture.Width * 0.5f, texture.Height * 0.5f);
            base.Initialize();
        }

        /// <summary>
        /// The part of the texture drawn; null draws all of it.
        /// </summary>
        protected virtual Rectangle? SourceRectangle
        {
            get { return null; }
        }

        public override void Draw(GameTime gameTime)
        {
            m_spriteBatch.Draw(m_texture, m_transform.Position, SourceRectangle, Color.White, m_transform.Rotation, m_hotSpot, m_transform.Scale, SpriteEffects.None, m_transform.Depth);
            base.Draw(gameTime);
        }

        public Texture2D Texture
        {
            get { return m_texture; }
        }

        public Transformation Transform
        {
            get { return m_transform; }
        }

        public Vector2 SourceRectangleHotSpot
        {
            get { return m_hotSpot; }
            set { m_hotSpot = value; }
        }
    }

    /// <summary>
    /// A sprite that steps through frames of its texture, one every FrameDelay milliseconds.
    /// </summary>
    public class FrameAnimation : Sprite
    {
        private readonly List<Rectangle> m_frames = new List<Rectangle>();
        private int m_frameDelay;
        private int m_currentFrame;
        private double m_frameTime;

        public FrameAnimation(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Frames are square cells as high as the texture, so the hot spot is a cell's centre.
        /// </summary>
        public override void Initialize(ref Texture2D texture, ref SpriteBatch spriteBatch)
        {
            base.Initialize(ref texture, ref spriteBatch);
            SourceRectangleHotSpot = new Vector2(texture.Height * 0.5f, texture.Height * 0.5f);
        }

        public override void Update(GameTime gameTime)
        {
            m_frameTime += gameTime.ElapsedGameTime.TotalMilliseconds;
            if (m_frames.Count > 0 && m_frameTime >= m_frameDelay)
            {
                m_frameTime = 0;
                m_currentFrame = (m_currentFrame + 1) % m_frames.Count;
            }
            base.Update(gameTime);
        }

        protected override Rectangle? SourceRectangle
        {
            get { return m_frames.Count > 0 ? m_frames[m_currentFrame] : (Rectangle?)null; }
        }

        public List<Rectangle> Frames
        {
            get { return m_frames; }
        }

        /// <summary>
        /// Milliseconds each frame is shown.
        /// </summary>
        public int FrameDelay
        {
            get { return m_frameDelay; }
            set { m_frameDelay = value; }
        }
    }
}
