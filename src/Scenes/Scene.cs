using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Rolling_Thunder.Scenes
{
    /// <summary>
    /// One screen of the game. Its child components are initialized, updated and drawn with it;
    /// the SceneManager updates and draws only the current scene.
    /// </summary>
    public class Scene : DrawableGameComponent
    {
        /// <summary>
        /// Set on entry by the scenes, so that a press held from the previous scene is ignored.
        /// </summary>
        protected bool m_justEntered;

        protected static bool twoPlayers;

        /// <summary>
        /// The level chosen last, shared by all scenes: set by the select scenes, read by the game.
        /// </summary>
        protected static int levelNumber = 1;

        private List<GameComponent> m_components = new List<GameComponent>();
        private SpriteBatch m_spriteBatch;

        public Scene(Game game)
            : base(game)
        {
        }

        public List<GameComponent> Components
        {
            get { return m_components; }
        }

        /// <summary>
        /// Created on first use, so a scene's Initialize may use it before base.Initialize().
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get
            {
                if (m_spriteBatch == null)
                    m_spriteBatch = new SpriteBatch(Game.GraphicsDevice);
                return m_spriteBatch;
            }
        }

        public override void Initialize()
        {
            foreach (GameComponent component in m_components)
                component.Initialize();
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            foreach (GameComponent component in m_components)
            {
                if (component.Enabled)
                    component.Update(gameTime);
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (GameComponent component in m_components)
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null && drawable.Visible)
                    drawable.Draw(gameTime);
            }
            base.Draw(gameTime);
        }

        /// <summary>Called when the scene becomes the current one.</summary>
        public virtual void OnEnter()
        {
        }

        /// <summary>Called when another scene takes its place.</summary>
        public virtual void OnExit()
        {
        }
    }
}
