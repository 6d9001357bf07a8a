/*
 * Runs the title screen in two phases. A splash video plays first, and once playback passes about
 * four seconds it is overlaid with a randomly chosen slogan and a name line. After that a
 * full-screen background, a prompt and a menu cursor take over. Update reads four gamepads and the
 * keyboard each frame and compares them with the states saved at the end of the previous frame to
 * find fresh presses. The videoStopped flag is set by Update and read by both Update and Draw, and
 * it decides which phase runs. Initialize must run before Update or Draw, because it creates the
 * video player, the video, the fonts and the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Rolling_Thunder.Sprites;

namespace Rolling_Thunder.Scenes
{
    /// <summary>
    /// Title menu scene. m_selection indexes five entries, 0 to 4, and is moved by the Up and Down
    /// keys.
    /// </summary>
    public class TitleScene : Scene
    {
        /// <summary>
        /// Keyboard state of this frame and of the last frame. A key counts as newly pressed only
        /// when it is down now and was up before.
        /// </summary>
        private Microsoft.Xna.Framework.Input.KeyboardState keyboardStateCurrent;
        private Microsoft.Xna.Framework.Input.KeyboardState keyboardStatePrevious;
        /// <summary>
        /// One gamepad state per slot, with index 0 to 3 matching PlayerIndex One to Four.
        /// </summary>
        private List<GamePadState> m_currentGamePadStates;
        private List<GamePadState> m_previousGamePadStates;
        private VideoPlayer videoPlayer;
        private Video video;
        private Texture2D videoTexture;
        private Sprite background;
        private List<string> slogans;

        /// <summary>
        /// Once true, the menu is live and the video is no longer drawn. Nothing in this class sets
        /// it back to false, so entering the scene again skips the video.
        /// </summary>
        private bool videoStopped;

        private int m_selection;
        /// <summary>
        /// Index into slogans, picked once in Initialize, so the same slogan shows each time the
        /// video plays.
        /// </summary>
        private int selectedSlogan;

        private SpriteFont fancyFont;
        private SpriteFont fancyFontSmall;
        private SpriteFont font50;
        private SpriteFont font30;

        private FrameAnimation m_cursor;

        private IAsyncResult result;

        private bool firstTime = true;


        public TitleScene(Game game)
            : base(game)
        {
            m_currentGamePadStates = new List<GamePadState>();
            m_previousGamePadStates = new List<GamePadState>();

            // Four default states go into each list so that indexes 0 to 3 exist before Update
            // assigns them by index. A default state reports every button released, so a button
            // already held on the first frame counts as a fresh press.
            m_currentGamePadStates.Add(new GamePadState());
            m_currentGamePadStates.Add(new GamePadState());
            m_currentGamePadStates.Add(new GamePadState());
            m_currentGamePadStates.Add(new GamePadState());
            m_previousGamePadStates.Add(new GamePadState());
            m_previousGamePadStates.Add(new GamePadState());
            m_previousGamePadStates.Add(new GamePadState());
            m_previousGamePadStates.Add(new GamePadState());

            slogans = new List<string>();
        }

        public override void Initialize()
        {
            SpriteBatch sb = SpriteBatch;

            Texture2D cursor = Game.Content.Load<Texture2D>("sprites/cursor");
            m_cursor = new FrameAnimation(Game);
            m_cursor.Initialize(ref cursor, ref sb);
            m_cursor.Transform.Position = new Vector2(100, 500);
            m_cursor.FrameDelay = 50;
            // The cursor sheet is a row of square frames, each as wide as the texture is tall. For
            // example, a 256 by 32 texture gives 256 / 32 = 8 frames at x = 0, 32, … 224. Integer
            // division drops any partial frame at the right edge.
            for (int i = 0; i < cursor.Width / cursor.Height; ++i)
            {
                m_cursor.Frames.Add(new Rectangle(cursor.Height * i, 0, cursor.Height, cursor.Height));
            }

            videoPlayer = new VideoPlayer();
            video = Game.Content.Load<Video>("videos/splashe2");

            Texture2D backgroundTexture = Game.Content.Load<Texture2D>("backgrounds/title");
            background = new Sprite(Game);
            background.Initialize(ref backgroundTexture, ref sb);

            // Depth 1 places the background farthest back under the BackToFront sort used in Draw.
            background.Transform.Depth = 1f;
            background.Transform.Position = new Vector2(640, 360);

            fancyFont = Game.Content.Load<SpriteFont>("fonts/fancyfont");
            fancyFontSmall = Game.Content.Load<SpriteFont>("fonts/fancyfontsmall");

            font50 = Game.Content.Load<SpriteFont>("fonts/font50");
            font30 = Game.Content.Load<SpriteFont>("fonts/font30");


            // The cursor is added to Components before base.Initialize is called.
            m_cursor.Visible = false;
            Components.Add(m_cursor);

            base.Initialize();

            slogans.Add("He's not much to look at, but his kill/death ratio is THROUGH THE ROOF!");
            slogans.Add("You a cop? You have to tell him if you're a cop.");
            slogans.Add("\"Hey, you kids wanna see a dead body?!\"");
            slogans.Add("It's okay. He's a doctor.");
            slogans.Add("CAUTION! WARM.");
            slogans.Add("FROM THE TOP ROPE!");
            slogans.Add("The fifth Monkee!");
            slogans.Add("Loserville PD!");
            slogans.Add("Too dumb for DirectX, too cheap for Unity.");
            slogans.Add("Don't worry, he's more afraid of you than you are of him.");
            // Next(0, Count) returns 0 to Count - 1, so with the ten slogans above the index falls
            // in 0 to 9.
            Random ran = new Random(DateTime.Now.Ticks.GetHashCode());
            selectedSlogan = ran.Next(0, slogans.Count);
        }

        public override void Update(GameTime gameTime)
        {
            SceneManager manager = (SceneManager)Game.Services.GetService(typeof(SceneManager));

            m_currentGamePadStates[0] = GamePad.GetState(PlayerIndex.One);
            m_currentGamePadStates[1] = GamePad.GetState(PlayerIndex.Two);
            m_currentGamePadStates[2] = GamePad.GetState(PlayerIndex.Three);
            m_currentGamePadStates[3] = GamePad.GetState(PlayerIndex.Four);

            keyboardStateCurrent = Keyboard.GetState();

            // The video phase ends when the player position reaches the video length, or when
            // total time since the game began exceeds it. The second test does not depend on
            // playback position, so it ends the phase even if the position never reaches the end.
            if (videoPlayer.PlayPosition >= video.Duration || gameTime.TotalGameTime.TotalSeconds > video.Duration.TotalSeconds)
                videoStopped = true;

            // Any of the four pads can end the video with a fresh Start press, meaning down this
            // frame and up the frame before.
            for (int i = 0; i < m_currentGamePadStates.Count; ++i)
            {
                GamePadState state = m_currentGamePadStates[i];
                if (state.Buttons.Start == ButtonState.Pressed)
                {
                    if (m_previousGamePadStates[i].Buttons.Start != ButtonState.Pressed)
                    {
                        videoStopped = true;
                    }
                }
            }
            
            // Each fresh key press moves the selection one step, and it stops at 0 and 4 instead
            // of wrapping. Because of the else, a frame where both keys are newly pressed moves
            // only down. This runs during the video too.
            if (keyboardStateCurrent.IsKeyDown(Keys.Down) && keyboardStatePrevious.IsKeyUp(Keys.Down))
            {
                if (m_selection < 4)
                    ++m_selection;
            }
            else if (keyboardStateCurrent.IsKeyDown(Keys.Up) && keyboardStatePrevious.IsKeyUp(Keys.Up))
            {
                if (m_selection > 0)
                    --m_selection;
            }

            Rectangle safeBounds = Game.GraphicsDevice.Viewport.TitleSafeArea;
            // Example: with a safe area at (64, 36) sized 1152 by 648, selection 2 and a 32 pixel
            // tall cursor texture, x = 64 + 115.2 = 179.2 and y = 36 + 194.4 + (36 + 129.6) + 16 =
            // 412.
            m_cursor.Transform.Position = new Vector2(safeBounds.X + safeBounds.Width * 0.1f, safeBounds.Y + safeBounds.Height * 0.3f + (safeBounds.Y + safeBounds.Height * 0.1f * m_selection) + m_cursor.Texture.Height * 0.5f);

            {
                // Reads the keyboard again rather than using keyboardStateCurrent, and clears
                // m_justEntered only on a frame where Enter is up.
                KeyboardState kbState = Keyboard.GetState();
                if (kbState.IsKeyUp(Keys.Enter))
                    m_justEntered = false;
            }

            // Each pad slot is tested in turn. A slot that acts runs the switch with its index i,
            // and i becomes the active player number. Several slots acting in one frame each run
            // the switch.
            for (int i = 0; i < m_currentGamePadStates.Count; ++i)
            {
                if (videoStopped)
                {
                    // Enter only gets this far once it has been released since the scene was
                    // entered, because m_justEntered is cleared only while Enter is up. A held
                    // Enter key that opened this scene therefore cannot pick a menu item in the
                    // same frame. Enter counts in slot 0's pass only. Otherwise a pad only
                    // continues on a fresh A or Start press, meaning down this frame and up the
                    // frame before.
                    if (Keyboard.GetState().IsKeyUp(Keys.Enter) || m_justEntered || i > 0)
                    {
                        if (!(m_currentGamePadStates[i].Buttons.A == ButtonState.Pressed && m_previousGamePadStates[i].Buttons.A != ButtonState.Pressed))
                        {
                            if (m_currentGamePadStates[i].Buttons.Start != ButtonState.Pressed || m_previousGamePadStates[i].Buttons.Start == ButtonState.Pressed)
                                continue;
                        }
                    }

                    // Entries 0 and 3 change scene. Entries 1, 2 and 4 each call Game.Exit.
                    switch (m_selection)
                    {
                        case 0:
                            // The scene at index 1 must be a GameScene. Otherwise the as cast
                            // yields null and the field write throws.
                            twoPlayers = false;
                            (manager.Scenes[1] as GameScene).editMode = false;
                            manager.ChangeScene(SceneManager.GameScenes.Start);
                            (Game.Services.GetService(typeof(ActivePlayer)) as ActivePlayer).number = i;
                            // The signed-in gamer whose PlayerIndex, cast to int, equals slot i
                            // becomes m_activeGamer. If none matches, the field keeps its earlier
                            // value, and if several match, the last one wins.
                            for (int j = 0; j < Gamer.SignedInGamers.Count; ++j)
                            {
                                if ((int)Gamer.SignedInGamers[j].PlayerIndex == i)
                                {
                                    (Game as GameCore).m_activeGamer = Gamer.SignedInGamers[j];
                                }
                            }
                            break;

                        case 1:
                            Game.Exit();
                            break;

                        case 2:
                            this.Game.Exit();
                            break;

                        case 3:
                            (manager.Scenes[1] as GameScene).editMode = true;
                            manager.ChangeScene(SceneManager.GameScenes.LevelSelect);
                            (Game.Services.GetService(typeof(ActivePlayer)) as ActivePlayer).number = i;
                            break;
                        case 4:
                            this.Game.Exit();
                            break;
                    }
                }
            
            }
            // Current states become previous only here, after every edge test above, so a held
            // button reads as a fresh press for exactly one frame.
            keyboardStatePrevious = keyboardStateCurrent;
            m_previousGamePadStates[0] = m_currentGamePadStates[0];
            m_previousGamePadStates[1] = m_currentGamePadStates[1];
            m_previousGamePadStates[2] = m_currentGamePadStates[2];
            m_previousGamePadStates[3] = m_currentGamePadStates[3];


            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            Rectangle screen = GraphicsDevice.Viewport.TitleSafeArea;
            // Ratio of the safe area to the background texture size. For example, a 1152 by 648
            // safe area over a 1280 by 720 texture gives 0.9 on both axes. It is applied to the
            // cursor only.
            Vector2 scale = new Vector2((float)screen.Width / background.Texture.Width, (float)screen.Height / background.Texture.Height);

            GraphicsDevice.Clear(Color.Black);

            // One batch covers the video, text, background and cursor. BackToFront orders the
            // items by layer depth when End is called.
            SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            // videoTexture keeps the last fetched frame after the player stops.
            if (videoPlayer.State != MediaState.Stopped)
                videoTexture = videoPlayer.GetTexture();

            // While stopped, Stop is called on every frame, and base.Draw runs with the cursor
            // scaled to the safe area.
            if (videoStopped)
            {
                videoPlayer.Stop();

                m_cursor.Transform.Scale = scale;

                base.Draw(gameTime);
            }

            

            // The video fills the whole viewport, not just the title-safe area.
            Rectangle videoRect = GraphicsDevice.Viewport.Bounds;

            if (videoTexture != null && !videoStopped)
            {
                string devName = "[HILARIOUS DEV NAME HERE]";
                Rectangle safeRect = GraphicsDevice.Viewport.TitleSafeArea;
                // HighDef picks the larger fonts and a 4 second reveal. Otherwise the smaller
                // fonts appear from 4.3 seconds.
                if (((GameCore)Game).HighDef)
                {
                    if (videoPlayer.PlayPosition >= TimeSpan.FromSeconds(4))
                    {
                        // x = W * 0.5 - (textWidth * 0.5 - safe.X), which centres the text in the
                        // safe area. For example, with X 64, W 1152 and text 400 wide, x = 576 -
                        // (200 - 64) = 440. y is 90% of the safe height without adding safe.Y.
                        SpriteBatch.DrawString(fancyFont, slogans[selectedSlogan], new Vector2(safeRect.Width * 0.5f - (fancyFont.MeasureString(slogans[selectedSlogan]).X * 0.5f - safeRect.X), safeRect.Height * .9f), Color.White);
                        SpriteBatch.DrawString(font50, devName, new Vector2(safeRect.Width * 0.5f - (font50.MeasureString(devName).X * 0.5f - safeRect.X), safeRect.Height * .8f), Color.White);
                    }

                    SpriteBatch.Draw(videoTexture, videoRect, Color.White);

                    if (videoPlayer.PlayPosition >= TimeSpan.FromSeconds(4))
                    {
                        SpriteBatch.DrawString(fancyFont, slogans[selectedSlogan], new Vector2(safeRect.Width * 0.5f - (fancyFont.MeasureString(slogans[selectedSlogan]).X * 0.5f - safeRect.X), safeRect.Height * .9f), Color.White);
                        SpriteBatch.DrawString(font50, devName, new Vector2(safeRect.Width * 0.5f - (font50.MeasureString(devName).X * 0.5f - safeRect.X), safeRect.Height * .8f), Color.White);
                    }
                }
                else
                {
                    if (videoPlayer.PlayPosition >= TimeSpan.FromSeconds(4.3f))
                    {
                        SpriteBatch.DrawString(fancyFontSmall, slogans[selectedSlogan], new Vector2(safeRect.Width * 0.5f - (fancyFontSmall.MeasureString(slogans[selectedSlogan]).X * 0.5f - safeRect.X), safeRect.Height * .9f), Color.White);
                        SpriteBatch.DrawString(font30, devName, new Vector2(safeRect.Width * 0.5f - (font30.MeasureString(devName).X * 0.5f - safeRect.X), safeRect.Height * .8f), Color.White);
                    }

                    SpriteBatch.Draw(videoTexture, videoRect, Color.White);

                    if (videoPlayer.PlayPosition >= TimeSpan.FromSeconds(4.3f))
                    {
                        SpriteBatch.DrawString(fancyFontSmall, slogans[selectedSlogan], new Vector2(safeRect.Width * 0.5f - (fancyFontSmall.MeasureString(slogans[selectedSlogan]).X * 0.5f - safeRect.X), safeRect.Height * .9f), Color.White);
                        SpriteBatch.DrawString(font30, devName, new Vector2(safeRect.Width * 0.5f - (font30.MeasureString(devName).X * 0.5f - safeRect.X), safeRect.Height * .8f), Color.White);
                    }

                }
            }

            if (videoStopped)
            {
                // Drawn from the top-left corner and stretched to the full viewport. For example,
                // a 640 by 360 texture on a 1280 by 720 viewport gets scale 2.
                background.SourceRectangleHotSpot = Vector2.Zero;
                background.Transform.Position = Vector2.Zero;
                background.Transform.Scale = new Vector2((float)GraphicsDevice.Viewport.Width / (float)background.Texture.Width, (float)GraphicsDevice.Viewport.Height / (float)background.Texture.Height);
                background.Draw(gameTime);

                // The prompt is centred horizontally in the safe area, 30% of the way down it.
                if (((GameCore)Game).HighDef)
                    SpriteBatch.DrawString(font50, "Press start to roll out", new Vector2(screen.X + screen.Width * 0.5f - font50.MeasureString("Press start to roll out").X * 0.5f, screen.Y + screen.Height * 0.3f), Color.White);
                else
                    SpriteBatch.DrawString(font30, "Press start to roll out", new Vector2(screen.X + screen.Width * 0.5f - font30.MeasureString("Press start to roll out").X * 0.5f, screen.Y + screen.Height * 0.3f), Color.White);
            }

            

            SpriteBatch.End();
        }

        /// <summary>
        /// Setting m_justEntered keeps an Enter key held over from the previous scene from choosing
        /// an entry until it is released. Playback starts only while the video phase is unfinished.
        /// </summary>
        public override void OnEnter()
        {
            m_justEntered = true;
            if (!videoStopped)
                videoPlayer.Play(video);
            if (firstTime)
            {
                firstTime = false;
            }
            base.OnEnter();
        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }
}
