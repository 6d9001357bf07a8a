/*
 * A collectible object in the world that loads a model for its powerup type, keeps a bounding
 * sphere on the model, spins coins around Z and, when picked up, either gives the player a timed
 * powerup or adds to the score. Initialize must run before Update or Draw, because it creates the
 * model wrapper, sphere and effect they use. Update builds the world matrix that Draw later uses
 * with the caller's view and projection.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Rolling_Thunder
{
    public class PhysicalPowerup : DrawableGameComponent
    {
        public BoundingSphere m_boundingSphere;
        public ShadedModel m_model;

        public PowerupType m_type;
        public float m_rotationSpeed;

        BasicEffect m_basicEffect;
        Model simpleModel;

        public PhysicalPowerup(Game game)
            : base(game)
        {
        }

        public virtual void Initialize(Vector3 position, Vector3 scale, PowerupType type)
        {
            // The speed model is loaded first as a default, so a type matched by neither case
            // still gets a model.
            Model model = this.Game.Content.Load<Model>("models/powerups/speed");
            m_type = type;
            m_model = new ShadedModel(this.Game);
            switch (m_type)
            {
                case PowerupType.Speed:
                    {
                        model = this.Game.Content.Load<Model>("models/powerups/speed");

                    }break;
                case PowerupType.Coin:
                    {
                        model = this.Game.Content.Load<Model>("models/powerups/coin");
                        // Only coins get a rotation speed; other types keep the default of zero
                        // and do not spin.
                        m_rotationSpeed = 1f;
                    } break;
            }

            m_model.Initialize(position, scale, model, false);

            // The radius comes from the X scale alone; a scale of 2 gives a radius of 0.8.
            m_boundingSphere = new BoundingSphere(position, scale.X * 0.4f);

            base.Initialize();

            m_basicEffect = new BasicEffect(GraphicsDevice);
            simpleModel = model;
        }

        protected override void UnloadContent()
        {
            this.m_model.Dispose();
            m_basicEffect.Dispose();
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // The sphere is moved to the model each frame so that collision checks use the current
            // position.
            this.m_boundingSphere.Center = this.m_model.Position;

            // At 60 updates per second a coin adds about 0.0167 to RotZ per update.
            this.m_model.RotZ += m_rotationSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Scaling and the X, Y, Z rotations happen about the model origin before the
            // translation moves the result to its position.
            this.m_model.m_world = Matrix.CreateScale(this.m_model.Scale) * Matrix.CreateRotationX(this.m_model.m_rotX) * Matrix.CreateRotationY(this.m_model.m_rotY) * Matrix.CreateRotationZ(this.m_model.m_rotZ) * Matrix.CreateTranslation(this.m_model.Position);

            base.Update(gameTime);
        }

        public virtual void Draw(GameTime gameTime, ref Matrix view, ref Matrix projection)
        {
            foreach (ModelMesh mesh in this.simpleModel.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Every mesh part is switched to this instance's basic effect before drawing.
                    part.Effect = m_basicEffect;
                }
            }
            
            this.simpleModel.Draw(this.m_model.m_world, view, projection);

            base.Draw(gameTime);
        }

        /// <summary>
        /// A speed pickup gives the player a timed powerup; a coin adds one to the score.
        /// </summary>
        public void PickUp(PlayerBall player)
        {
            // Types other than Speed and Coin have no effect on pickup.
            switch (m_type)
            {
                case PowerupType.Speed:
                    AbstractPowerup powerup = new AbstractPowerup(this.Game);
                    powerup.Initialize(player, m_type);
                    player.m_powerUps.Add(powerup);
                    break;
                case PowerupType.Coin:
                    player.Score += 1;
                    break;
            }
        }
    }
}
