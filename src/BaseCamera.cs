/*
 * Runs a first-person-style camera component that keeps the world, view and projection matrices
 * and a view frustum for the rest of the game to read. The constructor reads the graphics device
 * viewport for the aspect ratio, so the device must exist before a camera is built. Callers set
 * Yaw, Pitch and Roll as per-frame turn amounts. Update applies them to the accumulated rotation,
 * clears them, and rebuilds the look-at point and view matrix from Position. The frustum is
 * refreshed at the start of Update, before this call rebuilds the view matrix.
 */
namespace Rolling_Thunder
{
    using System;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;


    public class BaseCamera : GameComponent
    {
        private Vector3 m_translation = new Vector3(0.0f, 0.0f, 0.0f);
        Matrix m_world;
        public Matrix m_view;
        public Matrix m_projection;

        public Vector3 m_position = new Vector3(0.0f, 0.0f, 1.0f);
        public Vector3 m_lookAt = new Vector3();

        protected float m_yaw;
        protected float m_pitch;
        protected float m_roll;

        private BoundingFrustum m_viewFrustum;
        protected Matrix m_rotation;
        private Vector3 m_currentLeft;

        #region "Mutator/Accessors

        public Matrix World { get { return m_world; } set { m_world = value; } }
        public Matrix View { get { return m_view; } set { m_view = value; } }
        public Matrix Projection { get { return m_projection; } set { m_projection = value; } }
        public Vector3 Translation { get { return m_translation; } set { m_translation = value; } }
        public Vector3 Position { get { return m_position; } set { m_position = value; } }
        public Vector3 LookAt { get { return m_lookAt; } set { m_lookAt = value; } }
        public BoundingFrustum ViewFrustum { get { return m_viewFrustum; } set { m_viewFrustum = value; } }
        public float Roll { get { return m_roll; } set { m_roll = value; } }
        public float Pitch { get { return m_pitch; } set { m_pitch = value; } }
        public float Yaw { get { return m_yaw; } set { m_yaw = value; } }
        public Matrix Rotation
        { get { return m_rotation; } set { m_rotation = value; } }
        public Vector3 CurrentLeft { get { return m_currentLeft; } set { m_currentLeft = value; } }

        #endregion

	
        public BaseCamera(Game game) : base(game)
        {
            // Unit scale, zero rotation and zero translation multiply out to the identity matrix.
            m_world = Matrix.CreateScale(Vector3.One) * Matrix.CreateFromYawPitchRoll(0.0f, 0.0f, 0.0f) * Matrix.CreateTranslation(Vector3.Zero);
            // Starts at (0,0,1), looking at the origin with +Y up.
            m_view = Matrix.CreateLookAt(Vector3.Backward,Vector3.Zero,Vector3.Up);
            // Uses a 90 degree vertical field of view, drawing from 0.01 to 1000 units.
            m_projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, base.Game.GraphicsDevice.Viewport.AspectRatio, 0.01f, 1000f);

            m_yaw = 0.0f;
            m_pitch = 0.0f;
            m_roll = 0.0f;
            m_rotation = Matrix.Identity;
            m_viewFrustum = new BoundingFrustum(this.View * this.Projection);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public virtual void Update(GameTime gameTime)
        {
            // Update the ViewFrustum with latest from view and projection
            m_viewFrustum.Matrix = this.View * this.Projection;

            // New code that allows roll camera
            m_rotation *= Matrix.CreateFromAxisAngle(m_rotation.Right, m_pitch);
            // Each turn uses the axes of the rotation as already changed by the turn before it, in
            // the order pitch, yaw, roll. For example, Yaw = 0.1 turns 0.1 radians about the
            // camera's current up axis, not the world's.
            m_rotation *= Matrix.CreateFromAxisAngle(m_rotation.Up, m_yaw);
            m_rotation *= Matrix.CreateFromAxisAngle(m_rotation.Forward, m_roll);
            
            // Clearing the angles makes them one-shot deltas: setting Yaw to 0.1 turns the camera
            // once, not 0.1 every frame.
            m_yaw = 0.0f;
            m_pitch = 0.0f;
            m_roll = 0.0f;

            // The look-at point is always exactly one unit ahead of the position along the rotated
            // forward axis.
            m_lookAt = m_position + m_rotation.Forward;
            m_world = Matrix.CreateScale(Vector3.One) * Matrix.CreateFromYawPitchRoll(0.0f, 11000f, 0.0f) * Matrix.CreateTranslation(m_translation);
            
            // Passing the rotated up vector carries roll into the view; a fixed world up would
            // drop it.
            m_view = Matrix.CreateLookAt(m_position, m_lookAt, m_rotation.Up);

            base.Update(gameTime);
        }
    }
}
