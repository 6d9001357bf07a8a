using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Rolling_Thunder.Scenes;

namespace Rolling_Thunder
{
    /// <summary>
    /// The game: holds the player's state shared by the scenes and registers the services they
    /// look up.
    /// </summary>
    public class GameCore : Game
    {
        private GraphicsDeviceManager m_graphics;

        public bool m_gameHasStarted;
        public SignedInGamer m_activeGamer;
        public StorageDevice m_storageDevice;
        public ActivePlayer m_activePlayer;
        public int m_levelsUnlocked = 1;

        public GameCore()
        {
            m_graphics = new GraphicsDeviceManager(this);
            m_graphics.PreferredBackBufferWidth = 1280;
            m_graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// True when the back buffer has at least 720 lines; the scenes then use the large fonts.
        /// </summary>
        public bool HighDef
        {
            get { return GraphicsDevice.PresentationParameters.BackBufferHeight >= 720; }
        }

        /// <summary>
        /// Registers the services and creates the scenes, now that the graphics device exists.
        /// </summary>
        protected override void Initialize()
        {
            m_activePlayer = new ActivePlayer(this);
            Services.AddService(typeof(ActivePlayer), m_activePlayer);
            Services.AddService(typeof(AudioManager), new AudioManager(this));

            SceneManager sceneManager = new SceneManager(this);
            Services.AddService(typeof(SceneManager), sceneManager);
            Components.Add(sceneManager);

            base.Initialize();
        }
    }
}
