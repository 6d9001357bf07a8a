#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Rolling_Thunder
{
    public class ModelBox : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// The size becomes the initial scale. Rotation starts at zero until Initialize or the
        /// Rotation setter sets it.
        /// </summary>
        public ModelBox(Game game, Vector3 size, Vector3 position) : base(game)        
        {
            m_scale = size;
            m_position = position;
        }

        public Vector3 m_scale;
        public Vector3 m_position;
        public Vector3 m_rotation;
        public Texture2D m_texture;
        private BoundingBox m_boundingBox;
        private Matrix m_world;
        private string m_textureName;
        private bool m_goal;

        protected float m_rotX;
        protected float m_rotY;
        protected float m_rotZ;

        private ShadedModel m_model;
        private Texture2D m_whiteTexture;
        private Vector4 vLightDirection = new Vector4(0.0f, 10.0f, 0, 1.0f);
        private Vector4 v_specularColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
        public bool buildTelredorBoxShape = false;

        /// <summary>
        /// These three dimensions start at half a unit and are independent of m_scale.
        /// </summary>
        private float m_boxLengthZ = 0.5f;
        private float m_boxHeightY = 0.5f;
        private float m_boxWidthX = 0.5f;

        /// <summary>
        /// The float containing the length of the box
        /// </summary>
        public float BoxLengthZ
        {
            get { return m_boxLengthZ; }
            set { m_boxLengthZ = value; }
        }

        /// <summary>
        /// The float containing the height of the box
        /// </summary>
        public float BoxHeightY
        {
            get { return m_boxHeightY; }
            set { m_boxHeightY = value; }
        }

        /// <summary>
        /// The float containing the width of the box
        /// </summary>
        public float BoxWidthX
        {
            get { return m_boxWidthX; }
            set { m_boxWidthX = value; }
        }


        /// <summary>
        /// Get/Sets the 3D position of the box object
        /// </summary>
        public Vector3 Position
        {
            get { return m_position; }
            set { m_position = value; }
        }

        /// <summary>
        /// Get/Sets the 3D rotation of the box object
        /// </summary>
        public Vector3 Rotation
        {
            get { return m_rotation; }
            set { m_rotation = value; }
        }

        /// <summary>
        /// Get/Sets the 3D scale of the box object
        /// </summary>
        public Vector3 Scale
        {
            get { return m_scale; }
            set { m_scale = value; }
        }

        /// <summary>
        /// Get/Sets the Float amount of rotation of the box object on the X axis
        /// </summary>
        public Single RotX
        {
            get { return m_rotX; }
            set { m_rotX = value; }
        }

        /// <summary>
        /// Get/Sets the Float amount of rotation of the box object on the Y axis
        /// </summary>
        public Single RotY
        {
            get { return m_rotY; }
            set { m_rotY = value; }
        }

        /// <summary>
        /// Get/Sets the Float amount of rotation of the box object on the Z axis
        /// </summary>
        public Single RotZ
        {
            get { return m_rotZ; }
            set { m_rotZ = value; }
        }

        public Matrix World
        {
            get { return m_world; }
            set { m_world = value; }
        }

        public Vector4 VLightDirection
        {
            get { return vLightDirection; }
            set { vLightDirection = value; }
        }

        public Vector4 V_specularColor
        {
            get { return v_specularColor; }
            set { v_specularColor = value; }
        }

        public string TextureName
        {
            get { return m_textureName; }
            set { m_textureName = value; }
        }

        /// <summary>
        /// Nothing in this class computes the bounds; they are only valid once a caller assigns
        /// them.
        /// </summary>
        public BoundingBox BoundingBox
        {
            get { return m_boundingBox; }
            set { m_boundingBox = value; }
        }

        /// <summary>
        /// Initialized the box
        /// </summary>
        /// <param name="position">position in 3D space, to draw the box</param>
        /// <param name="scale">scale of the box, l,w,h</param>        
        public virtual void Initialize(Vector3 position, Vector3 scale, Vector3 rotation, ref Texture2D texture)
        {
            m_position = position;
            m_scale = scale;
            m_rotation = rotation;
            // Only the texture reference is stored; the caller keeps ownership of the texture.
            m_texture = texture;

            // The white texture is loaded through the shared content manager, so repeated loads
            // reuse one cached asset.
            m_whiteTexture = Game.Content.Load<Texture2D>("textures/white");
            m_model = new ShadedModel(Game);
            // The model is placed using the position and scale given here; each draw hands it the
            // box's current placement.
            m_model.Initialize(position, scale, Game.Content.Load<Model>("models/box1x1y1z"), false);

            // The base Initialize call comes after the model is set up so that LoadContent
            // overrides can already use it.
            base.Initialize();
        }

        protected override void UnloadContent()
        {
            // The shared model is disposed before base cleanup runs.
            m_model.Dispose();
            base.UnloadContent();
        }

        public virtual void DrawWithTransparency(GameTime gameTime, ref Matrix view, ref Matrix projection, ref Vector3 lookAt, ref Vector3 camPos, ref Vector3 sunPos, float sunPower, ref Vector4 diffuseColor, float diffuseIntensity, ref Vector4 ambientColor, float ambientIntensity, bool enableCubeMap, Texture2D texture, float tileX, float tileY)
        {
            // The world matrix is rebuilt from Scale, Rotation and Position on every draw, so any
            // value written to World beforehand is overwritten here. Order is scale, then X, Y, Z
            // rotation in radians, then translation; changing the order changes where the box ends
            // up.
            World = Matrix.CreateScale(Scale) *
                    Matrix.CreateRotationX(Rotation.X) * Matrix.CreateRotationY(Rotation.Y) * Matrix.CreateRotationZ(Rotation.Z) *
                    Matrix.CreateTranslation(Position);

            // The model builds the same world matrix from the box's placement, given here. This
            // draws with the texture passed in by the caller, not m_texture, and the model
            // receives the lighting values as given.
            m_model.Position = Position;
            m_model.Scale = Scale;
            m_model.RotX = Rotation.X;
            m_model.RotY = Rotation.Y;
            m_model.RotZ = Rotation.Z;
            m_model.DrawWithTransparency(gameTime, ref view, ref projection, lookAt, camPos, sunPos, sunPower, diffuseColor, diffuseIntensity, ambientColor, ambientIntensity, enableCubeMap, texture, tileX, tileY);
            base.Draw(gameTime);

        }

        /// <summary>
        /// Marks this box as a goal; the flag is only stored here.
        /// </summary>
        public bool Goal
        {
            get { return m_goal; }
            set { m_goal = value; }
        }
    }
}
