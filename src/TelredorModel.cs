using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rolling_Thunder
{
	/// <summary> Basic model component, drawn with default lighting.
	/// </summary>
	public class TelredorModel : DrawableGameComponent
	{
		private Model m_model;
		private Vector3 m_position;
		private Vector3 m_scale = Vector3.One;
		private BoundingBox m_boundingBox;
		private Matrix m_world;

		protected float m_rotX;
		protected float m_rotY;
		protected float m_rotZ;

		public Matrix World
		{
			get
			{
				return m_world;
			}
			set
			{
				m_world = value;
			}
		}

		public TelredorModel(Game game)
			: base(game)
		{
			m_world = Matrix.Identity;
		}

		/// <summary>  Initialize the game block.
		/// </summary>
		/// <param name="model">	  	Model to render.
		/// </param>
		/// <param name="position">	  	The position.
		/// </param>
		/// <param name="scale">	  	The scale.
		public virtual void Initialize(ref Model model, Vector3 position, Vector3 scale)
		{
			m_model = model;
			m_position = position;
			m_scale = scale;
			// The box starts as a single point at the position; it has no size until a caller
			// assigns BoundingBox.
			m_boundingBox = new BoundingBox(position, position);

			base.Initialize();
		}

		public override void Update(GameTime gameTime)
		{
			// World uses only scale and position, with no rotation; Draw below builds its own
			// matrix and does not read it.
			m_world = Matrix.CreateScale(m_scale) * Matrix.Identity * Matrix.CreateTranslation(Position);

			base.Update(gameTime);
		}

		/// <summary> Basic draw world component.
		/// </summary>
		/// <param name="gameTime"> The game time.
		/// </param>
		/// <param name="view">	    View.
		/// </param>
		/// <param name="projection"> The projection.
		public virtual void Draw(GameTime gameTime, ref Matrix view, ref Matrix projection)
		{
			
			// Depth state so the model writes to the depth buffer...

			DepthStencilState depthBufferState = new DepthStencilState();
			depthBufferState.DepthBufferWriteEnable = true;
			// A new depth state is created and set on every draw, so depth writes are on for this
			// model whatever the previous draw left set.
			GraphicsDevice.DepthStencilState = depthBufferState;

			// Copy info from the model to apply changes on it...
			Matrix[] transforms = new Matrix[m_model.Bones.Count];
			// Absolute bone transforms place each mesh relative to the model root, so meshes on
			// nested bones appear where the model file puts them.
			m_model.CopyAbsoluteBoneTransformsTo(transforms);

			// Draw the model...

			// For each mesh..
			foreach (ModelMesh mesh in m_model.Meshes)
			{
				// For each affect of each mesh...
				foreach (BasicEffect effect in mesh.Effects)
				{
					effect.EnableDefaultLighting();

					// XNA multiplies row vectors, so the leftmost matrix applies first: scale,
					// then rotation about X, Y and Z in that order, then the bone offset, then
					// translation. Reordering moves or spins the mesh around a different point.
					effect.World = Matrix.CreateScale(Scale) * Matrix.CreateRotationX(m_rotX) * Matrix.CreateRotationY(m_rotY) * Matrix.CreateRotationZ(m_rotZ) * transforms[mesh.ParentBone.Index] * Matrix.CreateTranslation(Position);
					effect.View = view;
					effect.Projection = projection;
				}

				// Draw the mesh affected by transformations.
				mesh.Draw();
			}

			base.Draw(gameTime);
			
			
		}


		public Model Model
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
		public Vector3 Scale
		{
			get
			{
				return m_scale;
			}
			set
			{
				m_scale = value;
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
	}
}
