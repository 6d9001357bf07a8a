/*
 * Draws a loaded model through one custom effect object in place of the effects it was loaded
 * with. Initialize creates that effect, optionally has ChangeEffect record each part's original
 * BasicEffect texture, then points every part at the new effect. Draw and DrawWithTransparency
 * walk meshes and parts in that same order, writing world matrix, camera, lighting and texture
 * into the effect before DrawPart issues each part; they differ only in technique and tiling.
 * Because all parts share the one effect, its settings last only until the next part overwrites
 * them.
 */
namespace Rolling_Thunder
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;
    
    /// <summary>
    /// Draws a model through one shared TelredorEffect, with scale, X/Y/Z rotation and translation
    /// applied on top of each mesh's bone transform.
    /// </summary>
    public class ShadedModel : DrawableGameComponent
    {
        public TelredorEffect m_effect;
        private Vector3 m_position;
        private List<Texture2D> textureList;
        private Vector3 m_scale = Vector3.One;
        /// <summary>
        /// Starts as a zero-size box at the initial position; neither the Position nor the Scale
        /// setter changes it.
        /// </summary>
        private BoundingBox m_boundingBox;
        private Vector4 vLightDirection = new Vector4(0.0f, 1.0f, 0.0f, 1.0f);
        private Vector4 v_specularColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
        /// <summary>
        /// Overwritten for every part drawn, so after a draw it holds the world matrix of the last
        /// part.
        /// </summary>
        public Matrix m_world;
        public float m_rotX = 0.0f;
        public float m_rotY = 0.0f;
        public float m_rotZ = 0.0f;

        /// <summary>
        /// Fallback for parts when no texture list exists; it is loaded at the end of Initialize,
        /// so it is unset until then.
        /// </summary>
        Texture2D m_whiteTexture;

        public Model m_model;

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
        public Matrix World
        {
            get { return m_world; }
            set { m_world = value; }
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

        public ShadedModel(Game game)
            : base(game)
        {
        }

        public virtual void Initialize(Vector3 position, Vector3 scale, Model model, bool changeEffect)
        {
            m_model = model;
            m_position = position;
            m_scale = scale;
            m_boundingBox = new BoundingBox(position, position);
            m_effect = new TelredorEffect(Game);
            m_effect.Initialize();
            
            // ChangeEffect must run here, before the loop below replaces each part's effect,
            // because it casts every part's effect to BasicEffect and an explicit cast of another
            // type throws InvalidCastException.
            if (changeEffect)
            {
                ChangeEffect();
            }

            foreach (ModelMesh mesh in m_model.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Every part now refers to the same effect object, which is why DrawPart can
                    // use part.Effect and find the technique the draw method just set.
                    meshPart.Effect = m_effect.GetEffect;
                }
            }

            base.Initialize();
            m_whiteTexture = Game.Content.Load<Texture2D>("textures/white");

        }

        /// <summary>
        /// Overload that ignores all its camera and player arguments and only runs the base update.
        /// </summary>
        public virtual void Update(GameTime gameTime, Matrix view, Matrix projection, Vector3 lookAt, Vector3 camPos, Vector3 playerPos)
        {
            base.Update(gameTime);
        }

        public virtual void Draw(GameTime gameTime, ref Matrix view, ref Matrix projection, Vector3 lookAt, Vector3 camPos, Vector3 sunPos, float sunPower, Vector4 diffuseColor, float diffuseIntensity, Vector4 ambientColor, float ambientIntensity, bool enableCubeMap, Texture2D texture)
        {
            // textureList holds one entry per mesh part across all meshes, so the index runs on
            // from one mesh to the next.
            int index = 0;
            // Draw the model.
            foreach (ModelMesh mesh in m_model.Meshes)
            {
                // These settings go on the single shared effect, so each part is drawn right after
                // its own settings, with its own texture.
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // The bone transforms are recopied for every part, although they are the same
                    // for all parts within one Draw call.
                    Matrix[] transforms = new Matrix[m_model.Bones.Count];
                    m_model.CopyAbsoluteBoneTransformsTo(transforms);
                    // Row vectors multiply left to right, so a vertex is scaled, rotated about X,
                    // then Y, then Z, moved by its bone transform and finally translated. Example:
                    // scale 2, m_rotY = pi/2, identity bone and Position (10, 0, 0) take (1, 0, 0)
                    // to (2, 0, 0), then (0, 0, -2), then (10, 0, -2).
                    m_world = Matrix.CreateScale(Scale) * Matrix.CreateRotationX(m_rotX) * Matrix.CreateRotationY(m_rotY) * Matrix.CreateRotationZ(m_rotZ) * transforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(this.Position);
                    m_effect.LightDirection = vLightDirection;
                    m_effect.WorldViewProjection = m_world * view * projection;
                    m_effect.View = view;
                    m_effect.Projection = projection;
                    m_effect.World = m_world;
                    m_effect.EyeDirection = new Vector4(lookAt, 0.0f);
                    // An entry can be null when the loaded BasicEffect had no texture; only a null
                    // list, not a null entry, selects the white texture.
                    if (textureList != null)
                    {
                        m_effect.Texture = textureList[index];
                    }
                    else
                    {
                        m_effect.Texture = m_whiteTexture;
                    }
                    // A texture argument overrides both the list entry and the white fallback for
                    // every part in this draw.
                    if (texture != null)
                    {
                        m_effect.Texture = texture;
                    }
                    m_effect.SpecularColor = v_specularColor;
                    m_effect.CameraPosition = camPos;
                    // ContentManager caches assets by name, so after the first load this returns
                    // the same cube texture without reading it again.
                    m_effect.CubeMap = Game.Content.Load<TextureCube>("textures/lokskycube");
                    m_effect.EnableCubeMap = enableCubeMap;
                    m_effect.AmbientItensity = ambientIntensity;
                    m_effect.AmbientColor = ambientColor;
                    m_effect.DiffuseItensity = diffuseIntensity;
                    m_effect.DiffuseColor = diffuseColor;
                    m_effect.PointLightPosition = sunPos;
                    m_effect.PointLightPower = sunPower;

                    //Untransparent model
                    m_effect.GetEffect.CurrentTechnique = m_effect.GetEffect.Techniques["Technique1"];
                    // Incremented after the texture lookup above, so that lookup used this part's
                    // position in the list.
                    index++;
                    DrawPart(part);
                }
            }
            base.Draw(gameTime);
        }

        public virtual void DrawWithTransparency(GameTime gameTime, ref Matrix view, ref Matrix projection, Vector3 lookAt, Vector3 camPos, Vector3 sunPos, float sunPower, Vector4 diffuseColor, float diffuseIntensity, Vector4 ambientColor, float ambientIntensity, bool enableCubeMap, Texture2D texture, float tileX, float tileY)
        {
            int index = 0;
            // Draw the model.
            foreach (ModelMesh mesh in m_model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // These tiling values stay on the shared effect after this call, since Draw
                    // does not set them.
                    m_effect.TileX = tileX;
                    m_effect.TileY = tileY;
                    Matrix[] transforms = new Matrix[m_model.Bones.Count];
                    m_model.CopyAbsoluteBoneTransformsTo(transforms);
                    m_world = Matrix.CreateScale(Scale) * Matrix.CreateRotationX(m_rotX) * Matrix.CreateRotationY(m_rotY) * Matrix.CreateRotationZ(m_rotZ) * transforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(this.Position);
                    m_effect.LightDirection = vLightDirection;
                    m_effect.WorldViewProjection = m_world * view * projection;
                    m_effect.View = view;
                    m_effect.Projection = projection;
                    m_effect.World = m_world;
                    m_effect.EyeDirection = new Vector4(lookAt, 0.0f);
                    if (textureList != null)
                    {
                        m_effect.Texture = textureList[index];
                    }
                    else
                    {
                        m_effect.Texture = m_whiteTexture;
                    }
                    if (texture != null)
                    {
                        m_effect.Texture = texture;
                    }
                    m_effect.SpecularColor = v_specularColor;
                    m_effect.CameraPosition = camPos;
                    m_effect.CubeMap = Game.Content.Load<TextureCube>("textures/lokskycube");
                    m_effect.EnableCubeMap = enableCubeMap;
                    m_effect.AmbientItensity = ambientIntensity;
                    m_effect.AmbientColor = ambientColor;
                    m_effect.DiffuseItensity = diffuseIntensity;
                    m_effect.DiffuseColor = diffuseColor;
                    m_effect.PointLightPosition = sunPos;
                    m_effect.PointLightPower = sunPower;

                    //Transparent model
                    m_effect.GetEffect.CurrentTechnique = m_effect.GetEffect.Techniques["Opacity"];
                    index++;
                    DrawPart(part);
                }
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws one mesh part with its effect as it is set now, as ModelMesh.Draw does for
        /// every part.
        /// </summary>
        private void DrawPart(ModelMeshPart part)
        {
            // Binds the part's own buffers; VertexOffset is added to each index read, and
            // StartIndex and PrimitiveCount pick this part's triangles out of buffers that may
            // hold other parts too.
            GraphicsDevice.SetVertexBuffer(part.VertexBuffer);
            GraphicsDevice.Indices = part.IndexBuffer;
            // One draw per pass of the technique the caller selected, with Apply pushing the
            // effect's current parameters to the device first.
            foreach (EffectPass pass in part.Effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, part.StartIndex, part.PrimitiveCount);
            }
        }

        public Vector3 Position
        {
            get { return m_position; }
            set { m_position = value; }
        }

        public Vector3 Scale
        {
            get { return m_scale; }
            set { m_scale = value; }
        }

        public BoundingBox BoundingBox
        {
            get { return m_boundingBox; }
            set { m_boundingBox = value; }
        }

        public void ChangeEffect()
        {
            // Rebuilt from scratch on each call; calling it after Initialize reads the shared
            // effect rather than the effects the model was loaded with.
            textureList = new List<Texture2D>();
            BasicEffect currentEffect;
            foreach (ModelMesh mesh in m_model.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    currentEffect = (BasicEffect)meshPart.Effect;
                    textureList.Add(currentEffect.Texture);
                }
            }

        }
    }
}
