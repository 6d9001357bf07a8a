/*
 * Draws a textured box as a game component. A unit cube centred on the origin is stored in three
 * vertex buffers, each holding one pair of opposite faces, and only the world matrix gives it
 * size, orientation and position. Initialize stores placement, creates the TelredorEffect and
 * builds the buffers, and ReInitialize disposes and rebuilds them. Both draw methods rebuild the
 * world matrix, load camera and lighting values into the effect, and draw each buffer with tiling
 * taken from the two box dimensions it spans. They differ only in the technique they select, and
 * both need Initialize to have run first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Rolling_Thunder
{
    public class TelredorBox : Microsoft.Xna.Framework.DrawableGameComponent
    {
        /// <summary>
        /// Passed to the effect as its light direction on every draw call; the VLightDirection
        /// property replaces it.
        /// </summary>
        private Vector4 vLightDirection = new Vector4(0.0f, 10f, 0.0f, 1.0f);
        private Vector4 v_specularColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);

        /// <summary>
        /// Defaults that Initialize and ReInitialize overwrite with the scale components; the draw
        /// methods double these to set texture tiling for each face pair.
        /// </summary>
        private float m_boxLengthZ = 0.5f;
        private float m_boxHeightY = 0.5f;
        private float m_boxWidthX = 0.5f;

        /// <summary>
        /// Scale, per-axis rotation in radians, and translation that the draw methods combine into
        /// m_world.
        /// </summary>
        private Vector3 m_scale;
        private Vector3 m_position;
        private Vector3 m_rotation;

        /// <summary>
        /// Each array holds twelve vertices, two opposite faces of two triangles each; BuildShape
        /// fills them and uploads them to the matching vertex buffers.
        /// </summary>
        private VertexPositionNormalTexture[] m_vertices;
        private VertexPositionNormalTexture[] m_vertices2;
        private VertexPositionNormalTexture[] m_vertices3;


        private int m_triangles;
        private VertexBuffer m_vertexBuffer;
        private VertexBuffer m_vertexBuffer2;
        private VertexBuffer m_vertexBuffer3;
        public Texture2D m_texture;
        private TelredorEffect m_effect;
        private BasicEffect m_basicEffect;

        private List<Texture2D> textureList;
        private BoundingBox m_boundingBox;
        /// <summary>
        /// Rebuilt at the start of every draw call, so a value set through World is overwritten
        /// before it is used.
        /// </summary>
        private Matrix m_world;

        private string m_textureName;
        private bool m_goal = false;
    
        /// <summary>
        /// Separate from m_rotation; the draw methods build the world matrix from Rotation only.
        /// </summary>
        protected float m_rotX;
        protected float m_rotY;
        protected float m_rotZ;

        private Texture2D m_whiteTexture;

        /// <summary>
        /// Only stores size and position; the box dimensions keep their 0.5 defaults, and no effect
        /// or buffers exist until Initialize runs.
        /// </summary>
        public TelredorBox(Game game, Vector3 size, Vector3 position)
            : base(game)
        {
            m_scale = size;
            m_position = position;
        }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        public virtual void Initialize(Vector3 position, Vector3 scale, Vector3 rotation, ref Texture2D texture)
        {
            // Sets up everything the draw methods read: placement values, a new TelredorEffect,
            // the texture and the three vertex buffers; ReInitialize is the path that later
            // releases and replaces the buffers.
            m_position = position;
            m_scale = scale;
            m_rotation = rotation;

            // Box dimensions mirror the scale so tiling follows face size: scale (3, 1, 2) gives
            // the front and back faces TileX 6 and TileY 2, top and bottom 6 and 4, and the sides
            // 4 and 2.
            m_boxWidthX = scale.X;
            m_boxHeightY = scale.Y;
            m_boxLengthZ = scale.Z;

            m_effect = new TelredorEffect(this.Game);
            m_effect.Initialize();

            m_texture = texture;

            // Loaded through the game's ContentManager, which caches assets by name.
            m_whiteTexture = Game.Content.Load<Texture2D>("textures/white");

            this.BuildShape();

            base.Initialize();

            // The as-cast requires Game to be a GameCore; any other Game type yields null and the
            // field access throws.
            if(!(Game as GameCore).m_gameHasStarted)
                m_basicEffect = new BasicEffect(this.GraphicsDevice);
        }

        /// <summary>
        /// Requires a prior Initialize, because it disposes the buffers Initialize built; the
        /// texture argument is not stored, so m_texture and the existing effect stay as they were.
        /// </summary>
        public virtual void ReInitialize(Vector3 position, Vector3 scale, Vector3 rotation, ref Texture2D texture)
        {
            m_position = position;
            m_scale = scale;
            m_rotation = rotation;

            m_boxWidthX = scale.X;
            m_boxHeightY = scale.Y;
            m_boxLengthZ = scale.Z;

            // BuildShape makes new buffers, so the old ones are released first.
            m_vertexBuffer.Dispose();
            m_vertexBuffer2.Dispose();
            m_vertexBuffer3.Dispose();
            this.BuildShape();
        }

        /// <summary>
        /// Builds a unit cube centred on the origin with corners at ±0.5 on every axis; the world
        /// matrix alone supplies size, orientation and position, and each call creates three new
        /// GPU buffers.
        /// </summary>
        public void BuildShape()
        {
            m_triangles = 12;
            m_vertices = new VertexPositionNormalTexture[12];
            m_vertices2 = new VertexPositionNormalTexture[12];
            m_vertices3 = new VertexPositionNormalTexture[12];

            // va to vd lie on the z = -0.5 plane and ve to vh on the z = +0.5 plane.
            Vector3 va = new Vector3(-0.5f,  0.5f, -0.5f);
            Vector3 vb = new Vector3(-0.5f, -0.5f, -0.5f);
            Vector3 vc = new Vector3( 0.5f,  0.5f, -0.5f);
            Vector3 vd = new Vector3( 0.5f, -0.5f, -0.5f);
            Vector3 ve = new Vector3(-0.5f,  0.5f,  0.5f);
            Vector3 vf = new Vector3( 0.5f,  0.5f,  0.5f);
            Vector3 vg = new Vector3(-0.5f, -0.5f,  0.5f);
            Vector3 vh = new Vector3( 0.5f, -0.5f,  0.5f);

            Vector3 n1 = new Vector3(0f,0.5f,0f);
            Vector3 n2 = new Vector3(0f,0.5f,0f);
            Vector3 n3 = new Vector3(0f,0.5f,0f);
            Vector3 n4 = new Vector3(0f,0.5f,0f);
            Vector3 n5 = new Vector3(0f, 0.5f, 0f);
            Vector3 n6 = new Vector3(0f, 0.5f, 0f);

            // Texture coordinates span only 0 to 0.25 on each axis; the draw methods pass separate
            // TileX and TileY values to the effect for each buffer.
            Vector2 uvA = new Vector2(0.25f, 0.0f);
            Vector2 uvB = new Vector2(0.0f, 0.0f);
            Vector2 uvC = new Vector2(0.25f, 0.25f);
            Vector2 uvD = new Vector2(0.0f, 0.25f);

            // First buffer: the z = -0.5 face (vertices 0 to 5) and the z = +0.5 face (6 to 11),
            // which span width X and height Y.
            m_vertices[0] = new VertexPositionNormalTexture(va, n1, uvA);
            m_vertices[1] = new VertexPositionNormalTexture(vb, n1, uvC);
            m_vertices[2] = new VertexPositionNormalTexture(vc, n1, uvB);

            m_vertices[3] = new VertexPositionNormalTexture(vb, n1, uvC);
            m_vertices[4] = new VertexPositionNormalTexture(vd, n1, uvD);
            m_vertices[5] = new VertexPositionNormalTexture(vc, n1, uvB);

            m_vertices[6] = new VertexPositionNormalTexture(ve, n2, uvB);
            m_vertices[7] = new VertexPositionNormalTexture(vf, n2, uvA);
            m_vertices[8] = new VertexPositionNormalTexture(vg, n2, uvD);

            m_vertices[9] =  new VertexPositionNormalTexture(vg, n2, uvD);
            m_vertices[10] = new VertexPositionNormalTexture(vf, n2, uvA);
            m_vertices[11] = new VertexPositionNormalTexture(vh, n2, uvC);
         
            // Second buffer: the y = +0.5 face and the y = -0.5 face, which span width X and
            // length Z.
            m_vertices2[0] = new VertexPositionNormalTexture(va, n3, uvC);
            m_vertices2[1] = new VertexPositionNormalTexture(vf, n3, uvB);
            m_vertices2[2] = new VertexPositionNormalTexture(ve, n3, uvA);

            m_vertices2[3] = new VertexPositionNormalTexture(va, n3, uvC);
            m_vertices2[4] = new VertexPositionNormalTexture(vc, n3, uvD);
            m_vertices2[5] = new VertexPositionNormalTexture(vf, n3, uvB);

            m_vertices2[6] = new VertexPositionNormalTexture(vb, n4, uvA);
            m_vertices2[7] = new VertexPositionNormalTexture(vg, n4, uvC);
            m_vertices2[8] = new VertexPositionNormalTexture(vh, n4, uvD);

            m_vertices2[9] =  new VertexPositionNormalTexture(vb, n4, uvA);
            m_vertices2[10] = new VertexPositionNormalTexture(vh, n4, uvD);
            m_vertices2[11] = new VertexPositionNormalTexture(vd, n4, uvB);

            // Third buffer: the x = -0.5 face and the x = +0.5 face, which span length Z and
            // height Y.
            m_vertices3[0] = new VertexPositionNormalTexture(va, n5, uvB);
            m_vertices3[1] = new VertexPositionNormalTexture(vg, n5, uvC);
            m_vertices3[2] = new VertexPositionNormalTexture(vb, n5, uvD);

            m_vertices3[3] = new VertexPositionNormalTexture(ve, n5, uvA);
            m_vertices3[4] = new VertexPositionNormalTexture(vg, n5, uvC);
            m_vertices3[5] = new VertexPositionNormalTexture(va, n5, uvB);

            m_vertices3[6] = new VertexPositionNormalTexture(vc, n6, uvA);
            m_vertices3[7] = new VertexPositionNormalTexture(vd, n6, uvC);
            m_vertices3[8] = new VertexPositionNormalTexture(vh, n6, uvD);

            m_vertices3[9] =  new VertexPositionNormalTexture(vf, n6, uvB);
            m_vertices3[10] = new VertexPositionNormalTexture(vc, n6, uvA);
            m_vertices3[11] = new VertexPositionNormalTexture(vh, n6, uvD);
            
            // Each buffer is WriteOnly and sized from its array; the arrays stay in fields, so the
            // vertex data remains readable on the CPU side.
            m_vertexBuffer = new VertexBuffer(base.Game.GraphicsDevice, typeof(VertexPositionNormalTexture), m_vertices.Length, BufferUsage.WriteOnly);
            m_vertexBuffer.SetData<VertexPositionNormalTexture>(m_vertices);

            m_vertexBuffer2 = new VertexBuffer(base.Game.GraphicsDevice, typeof(VertexPositionNormalTexture), m_vertices2.Length, BufferUsage.WriteOnly);
            m_vertexBuffer2.SetData<VertexPositionNormalTexture>(m_vertices2);

            m_vertexBuffer3 = new VertexBuffer(base.Game.GraphicsDevice, typeof(VertexPositionNormalTexture), m_vertices3.Length, BufferUsage.WriteOnly);
            m_vertexBuffer3.SetData<VertexPositionNormalTexture>(m_vertices3);
        }
        /// <summary>
        /// Allows the game component to draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public virtual void Draw(GameTime gameTime, ref Matrix view, ref Matrix projection, Vector3 lookAt, Vector3 camPos, Vector3 sunPos, float sunPower,
            Vector4 diffuseColor, float diffuseIntensity, Vector4 ambientColor, float ambientIntensity, bool enableCubeMap)
        {
            // Assigning through World refreshes m_world before it is read below; under XNA's
            // row-vector convention the vertex is scaled first, then rotated about X, Y and Z in
            // that order, then translated.
            World = Matrix.CreateScale(Scale) *
                    Matrix.CreateRotationX(Rotation.X) *
                    Matrix.CreateRotationY(Rotation.Y) *
                    Matrix.CreateRotationZ(Rotation.Z) *
                    Matrix.CreateTranslation(Position);

            base.GraphicsDevice.SetVertexBuffer(m_vertexBuffer);
            // Culling is off for all three buffers so every face draws whatever its winding;
            // counter-clockwise culling is set back after the last buffer.
            base.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            m_effect.LightDirection = vLightDirection;
            // Multiplied as world, view, projection in that order, matching XNA's row-vector
            // matrices.
            m_effect.WorldViewProjection = m_world * view * projection;
            m_effect.View = view;
            m_effect.Projection = projection;
            m_effect.World = m_world;
            // A w of 0 gives the look-at vector the form of a direction rather than a point.
            m_effect.EyeDirection = new Vector4(lookAt, 0f);

            //set our texture variables
            m_effect.GetEffect.CurrentTechnique = m_effect.GetEffect.Techniques["Technique1"];
            m_effect.Texture = m_texture;
            m_effect.SpecularColor = v_specularColor;
            m_effect.CameraPosition = camPos;
            // Requested every frame; after the first load, ContentManager returns the cached cube
            // for the same asset name.
            m_effect.CubeMap = base.Game.Content.Load<TextureCube>("textures/lokskycube");
            m_effect.EnableCubeMap = enableCubeMap;
            // The effect's property names are spelled Itensity and must be used as they stand.
            m_effect.AmbientItensity = ambientIntensity;
            m_effect.AmbientColor = ambientColor;
            m_effect.DiffuseItensity = diffuseIntensity;
            m_effect.DiffuseColor = diffuseColor;
            m_effect.PointLightPosition = sunPos;
            m_effect.PointLightPower = sunPower;
            
            
            m_effect.Texture = m_texture;
            // Tiling is twice the face's dimensions, so a box of scale 1 on every axis gets TileX
            // and TileY of 2.
            m_effect.TileX = BoxWidthX * 2;
            m_effect.TileY = BoxHeightY * 2;
            foreach (EffectPass pass in m_effect.GetEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // Four triangles from vertex 0 cover all twelve vertices, so both faces in the
                // buffer draw in each pass.
                base.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 4);
            }

            // Effect parameters from the first buffer carry over; only the buffer and the tiling
            // change.
            base.GraphicsDevice.SetVertexBuffer(m_vertexBuffer2);
            base.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            m_effect.TileX = BoxWidthX * 2;
            m_effect.TileY = BoxLengthZ * 2;

            foreach (EffectPass pass in m_effect.GetEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                base.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 4);
            }

            base.GraphicsDevice.SetVertexBuffer(m_vertexBuffer3);
            base.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            // The sides span length Z horizontally and height Y vertically.
            m_effect.TileX = BoxLengthZ * 2;
            m_effect.TileY = BoxHeightY * 2;

            foreach (EffectPass pass in m_effect.GetEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                base.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 4);
            }

            // Restores counter-clockwise culling for whatever draws next.
            base.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

            base.Draw(gameTime);        
        }

        /// <summary>
        /// Follows the same steps as Draw but selects the Opacity technique; a change to one method
        /// needs the same change in the other to keep the two paths matching.
        /// </summary>
        public virtual void DrawWithTransparency(GameTime gameTime, ref Matrix view, ref Matrix projection, Vector3 lookAt, Vector3 camPos, Vector3 sunPos, float sunPower,
            Vector4 diffuseColor, float diffuseIntensity, Vector4 ambientColor, float ambientIntensity, bool enableCubeMap)
        {
            World = Matrix.CreateScale(Scale) *
                    Matrix.CreateRotationX(Rotation.X) *
                    Matrix.CreateRotationY(Rotation.Y) *
                    Matrix.CreateRotationZ(Rotation.Z) *
                    Matrix.CreateTranslation(Position);

            base.GraphicsDevice.SetVertexBuffer(m_vertexBuffer);
            base.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            m_effect.LightDirection = vLightDirection;
            m_effect.WorldViewProjection = m_world * view * projection;
            m_effect.View = view;
            m_effect.Projection = projection;
            m_effect.World = m_world;
            m_effect.EyeDirection = new Vector4(lookAt, 0f);

            //set our texture variables
            m_effect.GetEffect.CurrentTechnique = m_effect.GetEffect.Techniques["Opacity"];
            m_effect.Texture = m_texture;
            m_effect.SpecularColor = v_specularColor;
            m_effect.CameraPosition = camPos;
            m_effect.CubeMap = base.Game.Content.Load<TextureCube>("textures/lokskycube");
            m_effect.EnableCubeMap = enableCubeMap;
            m_effect.AmbientItensity = ambientIntensity;
            m_effect.AmbientColor = ambientColor;
            m_effect.DiffuseItensity = diffuseIntensity;
            m_effect.DiffuseColor = diffuseColor;
            m_effect.PointLightPosition = sunPos;
            m_effect.PointLightPower = sunPower;


            m_effect.Texture = m_texture;
            m_effect.TileX = BoxWidthX * 2;
            m_effect.TileY = BoxHeightY * 2;
            foreach (EffectPass pass in m_effect.GetEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                base.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 4);
            }

            base.GraphicsDevice.SetVertexBuffer(m_vertexBuffer2);
            base.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            m_effect.TileX = BoxWidthX * 2;
            m_effect.TileY = BoxLengthZ * 2;

            foreach (EffectPass pass in m_effect.GetEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                base.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 4);
            }

            base.GraphicsDevice.SetVertexBuffer(m_vertexBuffer3);
            base.GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            m_effect.TileX = BoxLengthZ * 2;
            m_effect.TileY = BoxHeightY * 2;

            foreach (EffectPass pass in m_effect.GetEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                base.GraphicsDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, 4);
            }

            base.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

            base.Draw(gameTime);        
        }

        public bool Goal
        {
            get { return m_goal; }
            set { m_goal = value; }
        }
        /// <summary>
        /// A replacement effect takes hold at the next draw call, and the draw methods look up the
        /// Technique1 and Opacity techniques on it by name.
        /// </summary>
        public TelredorEffect Effect
        {
            get { return m_effect; }
            set { m_effect = value; }
        }
        public List<Texture2D> TextureList
        {
            get { return textureList; }
            set { textureList = value; }
        }
        public float RotZ
        {
            get { return m_rotZ; }
            set { m_rotZ = value; }
        }
        public float RotY
        {
            get { return m_rotY; }
            set { m_rotY = value; }
        }
        public float RotX
        {
            get { return m_rotX; }
            set { m_rotX = value; }
        }
        /// <summary>
        /// Overwritten at the start of each draw call from Scale, Rotation and Position, so set
        /// those instead to move the box.
        /// </summary>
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
        public BoundingBox BoundingBox
        {
            get { return m_boundingBox; }
            set { m_boundingBox = value; }
        }
        /// <summary>
        /// Read when the next draw call builds the world matrix.
        /// </summary>
        public Vector3 Position
        {
            get { return m_position; }
            set { m_position = value; }
        }
        /// <summary>
        /// Changing a box dimension alters only texture tiling, not the drawn size, which comes
        /// from Scale.
        /// </summary>
        public float BoxLengthZ
        {
            get { return m_boxLengthZ; }
            set { m_boxLengthZ = value; }
        }
        public float BoxHeightY
        {
            get { return m_boxHeightY; }
            set { m_boxHeightY = value; }
        }
        public float BoxWidthX
        {
            get { return m_boxWidthX; }
            set { m_boxWidthX = value; }
        }
        public Vector3 Rotation
        {
            get { return m_rotation; }
            set { m_rotation = value; }
        }
        /// <summary>
        /// Setting Scale resizes the drawn box but leaves the box dimensions, and so the tiling,
        /// unchanged until ReInitialize copies the new scale into them.
        /// </summary>
        public Vector3 Scale
        {
            get { return m_scale; }
            set { m_scale = value; }
        }
    }
}
