using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Rolling_Thunder.Scenes
{
    /// <summary>
    /// Holds the scenes and runs the current one. Registered as a service.
    /// </summary>
    public class SceneManager : DrawableGameComponent
    {
        /// <summary>
        /// The scenes, in the order of Scenes: Game must stay at index 1.
        /// </summary>
        public enum GameScenes { Title, Game, Start, LevelSelect, Instructions, Credits, GameOver, LevelEditorSelect }

        private List<Scene> m_scenes = new List<Scene>();
        private Scene m_currentScene;
        public Scene m_previousScene;

        public SceneManager(Game game)
            : base(game)
        {
        }

        public List<Scene> Scenes
        {
            get { return m_scenes; }
        }

        public Scene CurrentScene
        {
            get { return m_currentScene; }
        }

        /// <summary>
        /// Creates and initializes every scene, then enters the title.
        /// </summary>
        public override void Initialize()
        {
            m_scenes.Add(new TitleScene(Game));
            m_scenes.Add(new GameScene(Game));
            m_scenes.Add(new StartScene(Game));
            m_scenes.Add(new LevelSelectScene(Game));
            m_scenes.Add(new InstructionScene(Game));
            m_scenes.Add(new CreditsScene(Game));
            m_scenes.Add(new GameOverScene(Game));
            m_scenes.Add(new LevelEditorSelectScene(Game));
            foreach (Scene scene in m_scenes)
                scene.Initialize();

            m_currentScene = m_scenes[(int)GameScenes.Title];
            m_currentScene.OnEnter();
            base.Initialize();
        }

        /// <summary>
        /// Leaves the current scene and enters the given one; changing to the current scene does
        /// nothing.
        /// </summary>
        public void ChangeScene(GameScenes scene)
        {
            Scene next = m_scenes[(int)scene];
            if (next == m_currentScene)
                return;
            m_previousScene = m_currentScene;
            m_currentScene.OnExit();
            m_currentScene = next;
            m_currentScene.OnEnter();
        }

        public override void Update(GameTime gameTime)
        {
            m_currentScene.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            m_currentScene.Draw(gameTime);
            base.Draw(gameTime);
        }
    }
}
