/*
 * Runs the instructions screen: Initialize loads the background sprite, Draw stretches it over the
 * viewport, and Update polls four controllers and the keyboard and asks the scene manager for the
 * start scene on a fresh press. A fresh press is found by comparing this frame's input with the
 * last frame's, so the previous-state fields are overwritten only at the end of Update, after all
 * checks.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Rolling_Thunder.Sprites;
using Microsoft.Xna.Framework.Content;

namespace Rolling_Thunder.Scenes
{
    /// <summary>
    /// Shows the instructions background. A fresh press of B on any of the four controllers, or of
    /// Escape, returns to the start screen.
    /// </summary>
    public class InstructionScene : Scene
    {
        private KeyboardState keyboardStateCurrent;
        private KeyboardState keyboardStatePrevious;
        private List<GamePadState> m_currentGamePadStates;
        private List<GamePadState> m_previousGamePadStates;
        private Sprite background;
        /// <summary>
        /// Read only in Initialize, so a derived scene must assign a different path before
        /// Initialize runs.
        /// </summary>
        protected string m_backgroundName = @"backgrounds/instructions";

        public InstructionScene(Game game)
            : base(game)
        {
            // Both lists get four entries up front so they can be indexed by PlayerIndex cast to
            // int, 0 to 3; the assignments in Update replace entries and would throw on an empty
            // list.
            m_currentGamePadStates = new List<GamePadState>();
            m_currentGamePadStates.Add(new GamePadState());
            m_currentGamePadStates.Add(new GamePadState());
            m_currentGamePadStates.Add(new GamePadState());
            m_currentGamePadStates.Add(new GamePadState());
            m_previousGamePadStates = new List<GamePadState>();
            m_previousGamePadStates.Add(new GamePadState());
            m_previousGamePadStates.Add(new GamePadState());
            m_previousGamePadStates.Add(new GamePadState());
            m_previousGamePadStates.Add(new GamePadState());
        }
        
        public override void Initialize()
        {
            // The batch is copied to a local because it is passed by ref to Sprite.Initialize, and
            // a property cannot be passed by ref.
            SpriteBatch spriteBatch = SpriteBatch;
            Texture2D theTexture = Game.Content.Load<Texture2D>(m_backgroundName);
            background = new Sprite(Game);
            background.Initialize(ref theTexture, ref spriteBatch);
            base.Initialize();
        }
        
        public override void Update(GameTime gameTime)
        {
            // A SceneManager must be registered in the game services before this scene updates,
            // since the result is used directly on a press.
            SceneManager sceneManager = (SceneManager)Game.Services.GetService(typeof(SceneManager));
            m_currentGamePadStates[(int)PlayerIndex.One] = GamePad.GetState(PlayerIndex.One);
            m_currentGamePadStates[(int)PlayerIndex.Two] = GamePad.GetState(PlayerIndex.Two);
            m_currentGamePadStates[(int)PlayerIndex.Three] = GamePad.GetState(PlayerIndex.Three);
            m_currentGamePadStates[(int)PlayerIndex.Four] = GamePad.GetState(PlayerIndex.Four);
            keyboardStateCurrent = Keyboard.GetState(); 
            for (int i = 0; i < m_currentGamePadStates.Count; i++)
            {
                GamePadState gpState = m_currentGamePadStates[i];
                GamePadButtons buttons = gpState.Buttons;
                // A default GamePadState has B released, so a B already held on the first update
                // counts as a fresh press; the same holds for Escape, as the starting keyboard
                // state has no keys down.
                if ((buttons.B == ButtonState.Pressed))
                {
                    if(m_previousGamePadStates[i].Buttons.B == ButtonState.Released){
                        sceneManager.ChangeScene(SceneManager.GameScenes.Start);
                    }
                }
            }
            // Escape works like B, on the press edge.
            if (keyboardStateCurrent.IsKeyDown(Keys.Escape) && keyboardStatePrevious.IsKeyUp(Keys.Escape))
            {
                sceneManager.ChangeScene(SceneManager.GameScenes.Start);
            }
            // Saving current as previous after the checks makes a held input fire only on its
            // first frame: pressed now and released before fires, pressed in both does not.
            keyboardStatePrevious = keyboardStateCurrent;
            m_previousGamePadStates[(int)PlayerIndex.One] = m_currentGamePadStates[(int)PlayerIndex.One];
            m_previousGamePadStates[(int)PlayerIndex.Two] = m_currentGamePadStates[(int)PlayerIndex.Two];
            m_previousGamePadStates[(int)PlayerIndex.Three] = m_currentGamePadStates[(int)PlayerIndex.Three];
            m_previousGamePadStates[(int)PlayerIndex.Four] = m_currentGamePadStates[(int)PlayerIndex.Four];
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch.Begin();
            background.SourceRectangleHotSpot = Vector2.Zero;
            background.Transform.Position = Vector2.Zero;
            // Scale per axis is viewport size over texture size, so the image fills the screen
            // even when aspect ratios differ; for example a 1280x720 viewport and a 1024x768
            // texture give (1.25, 0.9375).
            background.Transform.Scale = new Vector2((float)GraphicsDevice.Viewport.Width / (float)background.Texture.Width, (float)GraphicsDevice.Viewport.Height / (float)background.Texture.Height);
            background.Draw(gameTime);
            SpriteBatch.End();
            base.Draw(gameTime);
        }

        public override void OnEnter()
        {
            base.OnEnter();
        }
        
    }
}
