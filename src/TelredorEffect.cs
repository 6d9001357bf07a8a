using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Rolling_Thunder.Sprites;

namespace Rolling_Thunder
{
	#region DECLARATIONS

	/// <summary>
	/// Class representation of an HLSL shader effect
	/// </summary>
	public class TelredorEffect : GameComponent
    {
        #region DATA MEMBERS
        /// <summary>
        /// Hold the effect
        /// </summary>
        public Effect m_effect;

        /// <summary>
        /// Exposes the same Effect object the setters below write to. Replacing it changes which
        /// effect they affect.
        /// </summary>
        public Effect GetEffect
        {
            get { return m_effect; }
            set { m_effect = value; }
        }
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Constructor for TelredorEffect class.
        /// </summary>
        /// <param name="game">Game</param>
        public TelredorEffect(Game game)
            : base(game)
        {
            // Loaded in the constructor, so the content manager must be usable when this component
            // is created.
            m_effect = Game.Content.Load<Effect>("effects/TelredorEffect1");
        }
        #endregion

        #region INITIALIZE & UPDATE
        /// <summary>
        /// Initialize() method
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Update() method
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        #endregion

        #region SETTERS
        /// <summary>
        /// Setter for the World matrix
        /// </summary>
        public Matrix World { set { m_effect.Parameters["World"].SetValue(value); } }

        /// <summary>
        /// Setter for the light direction
        /// </summary>
        public Vector4 LightDirection { set { m_effect.Parameters["vLightDirection"].SetValue(value); } }

        /// <summary>
        /// Setter for the world view projection matrix
        /// </summary>
        public Matrix WorldViewProjection { set { m_effect.Parameters["WVP"].SetValue(value); } }

        /// <summary>
        /// Setter for the View matrix
        /// </summary>
        public Matrix View { set { m_effect.Parameters["View"].SetValue(value); } }

        /// <summary>
        /// Setter for the Projection matrix
        /// </summary>
        public Matrix Projection { set { m_effect.Parameters["Projection"].SetValue(value); } }

        ///<summary>
        /// Setter for the eye direction
        /// </summary>
        public Vector4 EyeDirection { set { m_effect.Parameters["vecEye"].SetValue(value); } }

        /// <summary>
        /// Setter for the texture
        /// </summary>
        public Texture2D Texture { set { m_effect.Parameters["DiffuseTexture"].SetValue(value); } }

        /// <summary>
        /// Setter for the specular color
        /// </summary>
        public Vector4 SpecularColor { set { m_effect.Parameters["vSpecularColor"].SetValue(value); } }

        /// <summary>
        /// Setter for the camera position
        /// </summary>
        public Vector3 CameraPosition { set { m_effect.Parameters["eyePosition"].SetValue(value); } }

        /// <summary>
        /// Setter for the cube map
        /// </summary>
        public TextureCube CubeMap { set { m_effect.Parameters["cubeMap"].SetValue(value); } }

        /// <summary>
        /// Setter for ambient intensity
        /// </summary>
        public float AmbientItensity { set { m_effect.Parameters["ambientIntensity"].SetValue(value); } }

        /// <summary>
        /// Setter for diffuse intensity
        /// </summary>
        public float DiffuseItensity { set { m_effect.Parameters["diffuseIntensity"].SetValue(value); } }

        /// <summary>
        /// Setter for the ambient color
        /// </summary>
        public Vector4 AmbientColor { set { m_effect.Parameters["ambientColor"].SetValue(value); } }

        /// <summary>
        /// Setter for the diffuse color
        /// </summary>
        public Vector4 DiffuseColor { set { m_effect.Parameters["diffuseColor"].SetValue(value); } }

        /// <summary>
        /// Setter for the point light position
        /// </summary>
        public Vector3 PointLightPosition { set { m_effect.Parameters["xLightPos"].SetValue(value); } }

        /// <summary>
        /// Setter for the cubemapping enable
        /// </summary>
        public bool EnableCubeMap { set { m_effect.Parameters["enableCubeMap"].SetValue(value); } }

        /// <summary>
        /// Setter for point light power
        /// </summary>
        public float PointLightPower { set { m_effect.Parameters["xLightPower"].SetValue(value); } }
        // Setter for Texture Tiling
        public float TileX { set { m_effect.Parameters["tileX"].SetValue(value); } }
        /// <summary>
        /// Texture tiling factors, passed to the shader unchanged.
        /// </summary>
        public float TileY { set { m_effect.Parameters["tileY"].SetValue(value); } }
        #endregion
    }
	#endregion
}
