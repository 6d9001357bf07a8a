using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Rolling_Thunder
{
	/// <summary>Each road is made up from several individual Blocks.
	/// </summary>
	public class BuildingBlock : DrawableGameComponent
	{
		private ShadedModel m_model;
		private BoundingBox m_boundingBox;
		private Vector3 m_position;
		private string m_modelName;
		private float m_boxLengthZ = 0.5f;
		private float m_boxHeightY = 0.5f;
		private float m_boxWidthX = 0.5f;
		public BuildingBlock(Game game)
			: base(game)
		{
		}

		/// <summary>  Initializes the block with the given model and box dimensions.
		/// </summary>
		/// <param name="model">   The model.
		/// </param>
		/// <param name="position">Position in 3-space.
		/// </param>
		public virtual void Initialize(ref Model model, Vector3 position, float widthX, float heightY, float lengthZ)
		{
			// Create model of block...
			m_model = new ShadedModel(Game);
			// The model always gets unit scale; the box dimensions do not resize what is drawn.
			m_model.Initialize(position, Vector3.One, model, false);

			// Initialize does not set the bounding box, so it stays at its default until a caller
			// assigns it. The box sizes default to 0.5 on each axis when not set here.
			Position = position;
			BoxWidthX = widthX;
			BoxHeightY = heightY;
			BoxLengthZ = lengthZ;

			base.Initialize();
		}

		/// <summary> Update function of game block.
		/// </summary>
		/// <param name="gameTime"> The game time.
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}

		/// <summary>  Drawing function of block.
		/// </summary>
		/// <param name="gameTime">	  	The game time.
		/// </param>
		/// <param name="view">	  	The view.
		/// </param>
		/// <param name="projection"> The projection.
		public virtual void Draw(GameTime gameTime, ref Matrix view, ref Matrix projection, Vector3 lookAt, Vector3 camPos, Vector3 sunPos, float sunPower,
								 Vector4 diffuseColor, float diffuseIntensity, Vector4 ambientColor, float ambientIntensity, bool enableCubeMap, Texture2D texture)
		{
			// All lighting, camera and texture values pass straight through; the block keeps no
			// shading state of its own.
			m_model.Draw(gameTime, ref view, ref projection, lookAt, camPos, sunPos, sunPower, diffuseColor, diffuseIntensity, ambientColor, ambientIntensity, enableCubeMap, texture);
			base.Draw(gameTime);
		}

		public ShadedModel Model
		{
			get
			{
				return m_model;
			}
			set
			{
				m_model = value;
			}
		}
		public BoundingBox BoundingBox
		{
			get
			{
				return m_boundingBox;
			}
			set
			{
				m_boundingBox = value;
			}
		}
		public Vector3 Position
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

		public float BoxLengthZ
		{
			get
			{
				return m_boxLengthZ;
			}
			set
			{
				m_boxLengthZ = value;
			}
		}

		public float BoxHeightY
		{
			get
			{
				return m_boxHeightY;
			}
			set
			{
				m_boxHeightY = value;
			}
		}

		public float BoxWidthX
		{
			get
			{
				return m_boxWidthX;
			}
			set
			{
				m_boxWidthX = value;
			}
		}

		public string ModelName
		{
			get
			{
				return m_modelName;
			}
			set
			{
				m_modelName = value;
			}
		}
	}
}
