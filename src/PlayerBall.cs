/*
 * Simulates the player's ball as a model that slides on X and Z by its spin values and falls on Y
 * by a gravity speed. Each Update moves the ball, turns the spin into rolling rotation, damps and
 * slows the spin, applies or resets gravity, rebuilds the collision box and sphere, positions a
 * camera helper matrix, and updates and expires power-ups. Land and Jump are the only methods here
 * that switch the landed state, which controls whether gravity keeps growing. Edit mode freezes
 * gravity and spin, and victory stops gravity from growing and raises friction.
 */
namespace Rolling_Thunder
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class PlayerBall : TelredorModel
    {
        /// <summary>
        /// Jump sets the fall speed to minus this, so the ball rises 0.04 units in the first frame.
        /// </summary>
        private float m_jumpPower = 0.04f;
        /// <summary>
        /// Added to the fall speed each airborne frame. After a jump the ball rises for 40 frames
        /// (0.04 / 0.001) and climbs about 0.82 units in total.
        /// </summary>
        private float m_gravityConstant = 0.001f;

        private bool m_canRollRight;
        private bool m_canRollLeft;
        private bool m_canRollUp;
        private bool m_canRollDown;
        /// <summary>
        /// The damping check in Update compares the spin total with this times 1.41, which is
        /// 0.0564.
        /// </summary>
        public float m_speedLimit = 0.04f;
        public float m_speedLimitX;
        public float m_speedLimitZ;
        public float m_acceleration = 200;
        /// <summary>
        /// Subtracted from each spin's size every frame. Victory raises it to 0.0008.
        /// </summary>
        private float m_friction = 0.00001f;
        private float m_helperPitch;
        private float m_helperYaw;
        private Matrix m_cameraHelperMatrix;
        private float m_spinX;
        private float m_spinZ;
        private bool landed = false;
        /// <summary>
        /// Downward speed in units per frame. A negative value moves the ball up.
        /// </summary>
        private float m_gravity = 0f;
        private int m_score;

        private bool m_victory;

        private BoundingSphere m_boundingSphere;

        public List<AbstractPowerup> m_powerUps = new List<AbstractPowerup>();

        public PlayerBall(Game game)
            : base(game)
        {

        }

        public override void Initialize()
        {
            // The model must be loaded with at least two meshes before Initialize, because the
            // sphere radius comes from mesh index 1, scaled by Scale.X.
            BoundingSphere = new BoundingSphere(this.Position, this.Model.Meshes[1].BoundingSphere.Radius * this.Scale.X);
            base.Initialize();
        }


        public virtual void Update(GameTime gameTime, bool editMode)
        {
            // Spin values are per-frame displacements. A SpinX of 0.02 moves the ball 0.02 units
            // along X each frame.
            this.Position += Vector3.UnitX * m_spinX;
            this.Position += Vector3.UnitZ * m_spinZ;
            
            // The roll rotation is ten times the distance moved: X movement turns the ball about
            // Z, and Z movement turns it about X.
            m_rotZ -= m_spinX*10;
            m_rotX += m_spinZ*10;

            MathHelper.Clamp(m_spinX, -0.00001f, 0.00001f);
            MathHelper.Clamp(m_spinZ, -0.00001f, 0.00001f);

            // Damps speed above the speed limit times sqrt(2)
            if (Math.Abs(m_spinZ) + Math.Abs(m_spinX) > m_speedLimit * 1.41f)
            {
                // Runs when |X| + |Z| is above 0.0564. For example, spins of 0.05 and 0.02 add up
                // to 0.07, so both shrink by 3%, to 0.0485 and 0.0194.
                m_spinX *= 0.97f;
                m_spinZ *= 0.97f;
            } 

            // The ball moves by the gravity value before gravity changes, so a new value takes
            // effect on the next frame.
            this.Position -= Vector3.UnitY * this.Gravity;
            if (!landed && !editMode && !Victory)
            {
                // Gravity grows only while the ball is airborne outside edit mode and before
                // victory. On victory it keeps its current value.
                Gravity += m_gravityConstant;
            }
            else if (editMode&&!Victory )
            {
                // Edit mode outside victory stops all motion every frame.
                Gravity = 0;
                SpinX = 0;
                SpinZ = 0;
            }

            if (Victory)
            {
                m_friction = 0.0008f;
            }
            // A cube centered on the ball, reaching Scale.X * 100 from the center along each axis.
            this.BoundingBox = new BoundingBox(new Vector3(this.Position.X - this.Scale.X * 100, this.Position.Y - this.Scale.X * 100, this.Position.Z - this.Scale.X * 100),
                new Vector3(this.Position.X + this.Scale.X * 100, this.Position.Y + this.Scale.X * 100, this.Position.Z + this.Scale.X * 100));

            this.BoundingSphere = new BoundingSphere(this.Position, this.Model.Meshes[1].BoundingSphere.Radius * this.Scale.X);

            // Friction steps spin toward zero by a fixed amount; a spin smaller than the step
            // stops at zero.
            if (m_spinX > 0)
                m_spinX = Math.Max(m_spinX - m_friction, 0);
            else if (m_spinX < 0)
                m_spinX = Math.Min(m_spinX + m_friction, 0);

            if (m_spinZ > 0)
                m_spinZ = Math.Max(m_spinZ - m_friction, 0);
            else if (m_spinZ < 0)
                m_spinZ = Math.Min(m_spinZ + m_friction, 0);

            // Keeps the helper pitch between -1.08 and 0.4 radians.
            if (m_helperPitch < -1.08f)
                m_helperPitch = -1.08f;
            if (m_helperPitch > 0.4f)
                m_helperPitch = 0.4f;

            // A half-scale frame at the ball's position, turned by the helper yaw and pitch.
            m_cameraHelperMatrix = Matrix.CreateScale(new Vector3(0.5f)) * Matrix.CreateFromYawPitchRoll(m_helperYaw,m_helperPitch,0) * Matrix.CreateTranslation(Position);

            for(int i = 0 ; i < m_powerUps.Count; i++){
                m_powerUps[i].Update(gameTime);
                // An expired power-up is removed as soon as its remaining time is below zero.
                if (m_powerUps[i].m_duration < TimeSpan.Zero)
                {
                    // Removing at i shifts the next power-up into slot i, so i steps back to
                    // update it this frame too.
                    m_powerUps.RemoveAt(i--);
                }
            }

            // If X or Y has become NaN, the whole position goes back to the origin.
            if(float.IsNaN(Position.X) || float.IsNaN(Position.Y))
            {
                Position = Vector3.Zero;
            }

            // Runs after all of the ball's own steps, so the base update sees this frame's
            // position.
            base.Update(gameTime);
        }

        public float Friction
        {
            get { return m_friction; }
            set { m_friction = value; }
        }

        public bool CanRollDown
        {
            get { return m_canRollDown; }
            set { m_canRollDown = value; }
        }

        public bool CanRollUp
        {
            get { return m_canRollUp; }
            set { m_canRollUp = value; }
        }

        public bool CanRollLeft
        {
            get { return m_canRollLeft; }
            set { m_canRollLeft = value; }
        }

        public bool CanRollRight
        {
            get { return m_canRollRight; }
            set { m_canRollRight = value; }
        }
        public float HelperPitch
        {
            get { return m_helperPitch; }
            set { m_helperPitch = value; }
        }
        public float HelperYaw
        {
            get { return m_helperYaw; }
            set { m_helperYaw = value; }
        }
        public Matrix CameraHelperMatrix
        {
            get { return m_cameraHelperMatrix; }
            set { m_cameraHelperMatrix = value; }
        }

        public float SpinZ
        {
            get { return m_spinZ; }
            set { m_spinZ = value; }
        }

        public float SpinX
        {
            get { return m_spinX; }
            set { m_spinX = value; }
        }

        public bool Landed
        {
            get { return landed; }
            set { landed = value; }
        }

        public float Gravity
        {
            get { return m_gravity; }
            set { m_gravity = value; }
        }

        public int Score
        {
            get { return m_score; }
            set { m_score = value; }
        }

        public BoundingSphere BoundingSphere
        {
            get { return m_boundingSphere; }
            set { this.m_boundingSphere = value; }
        }

        public bool Victory
        {
            get { return m_victory; }
            set { m_victory = value; }
        }

        public void Land()
        {
            landed = true;
            // Landing clears the fall speed, so the next jump or fall starts from rest.
            Gravity = 0;
        }

        public void Jump()
        {
            m_gravity = -m_jumpPower;
            landed = false;
        }
    }
}
