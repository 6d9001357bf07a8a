/*
 * Shows the end-of-game screen for player 1 and returns to level select when A or Enter is
 * pressed. On entry it reads the previous scene as a GameScene, picks a loss or win background
 * from the player's final height and Victory flag, and stores the player's score. Update waits
 * until both A and Enter have been released before it accepts a press. Draw shows the chosen
 * background with the score on top.
 */
using Rolling_Thunder;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Rolling_Thunder.Scenes
{
    public class GameOverScene : Scene
    {
        protected GamePadState gamePadStateCurrent;
        protected GamePadState gamePadStatePrevious;

        /// <summary>
        /// p1win is set from the previous game's victory on each entry; p2win is never set.
        /// </summary>
        bool p1loss=false;
        /// <summary>
        /// Checked after the loss flag when the background is chosen, so a win overrides a loss.
        /// </summary>
        bool p1win = false;
        bool p2win = false;

        Texture2D background;

        SpriteFont spriteFont;

        int m_score;

        public GameOverScene(Game game)
            : base(game)
        {
            // The font is loaded once, at construction, not on each entry.
            spriteFont = Game.Content.Load<SpriteFont>("fonts/font");
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {      
            SceneManager sceneManager = (SceneManager)Game.Services.GetService(typeof(SceneManager));

            // A press held from the game does not count until A and Enter have been released.
            if (GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Released && Keyboard.GetState().IsKeyUp(Keys.Enter))
                m_justEntered = false;
            // Only pad one and the keyboard are read here.
            if((GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Enter)) && !m_justEntered)
            {
                sceneManager.ChangeScene(SceneManager.GameScenes.LevelSelect);
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch.Begin();
            SpriteBatch.Draw(background, Vector2.Zero, Color.White);
            // The score is drawn at (600, 300) over the background.
            SpriteBatch.DrawString(spriteFont, "P1 score: "+m_score.ToString(), new Vector2(600, 300), Color.Black);
            SpriteBatch.End();
            base.Draw(gameTime);
        }

        public override void OnEnter()
        {
            SceneManager sceneManager = (SceneManager)Game.Services.GetService(typeof(SceneManager));

            try
            {
                // A player below Y = -10 counts as having fallen off. If the previous scene is not
                // a GameScene, the cast throws and the catch leaves both flags unchanged.
                if (((GameScene)sceneManager.m_previousScene).Player1.Position.Y < -10)
                    p1loss = true;
                p1win = ((GameScene)sceneManager.m_previousScene).Player1.Victory;
            }
            catch
            {
            }

            if (p1loss)
                background = Game.Content.Load<Texture2D>("backgrounds/p1loss");

            // Because this load comes after the loss load, a player who both fell and won gets the
            // win background.
            if (p1win)
                background = Game.Content.Load<Texture2D>("backgrounds/p1win");

            if (p2win)
                background = Game.Content.Load<Texture2D>("backgrounds/p2win");

            m_score = ((GameScene)sceneManager.m_previousScene).Player1.Score;
            // Setting this blocks the press that ended the game from skipping this screen at once.
            m_justEntered = true;

            base.OnEnter();
        }
    }
}
