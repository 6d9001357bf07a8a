/*
 * Shows a row of unlocked levels that scrolls sideways and lets the active player pick one with
 * the keyboard or a gamepad. OnEnter reads the gamer's saved unlock count through LoadTimes.
 * LoadLevels then counts the numbered level XML files up to that count. Update compares this
 * frame's input with the last frame's to move the selection, returns to the start scene on B, runs
 * a two-stage confirm and pulses the highlight colour. Draw places the selected label at the
 * centre, and OnExit stores the chosen level as a one-based levelNumber.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Rolling_Thunder.Sprites;
using Rolling_Thunder.Scenes;

namespace Rolling_Thunder.Scenes
{
    /// <summary>
    /// A level select scene
    /// </summary>
    public class LevelSelectScene : Scene
    {
        /// <summary>
        /// Cursor instance
        /// </summary>
        private FrameAnimation m_cursor;

        /// <summary>
        /// Keyboard state for current frame
        /// </summary>
        private KeyboardState keyboardStateCurrent;

        /// <summary>
        /// Keyboard state for previous frame
        /// </summary>
        private KeyboardState keyboardStatePrevious;

        /// <summary>
        /// Current frame game pad state
        /// </summary>
        private List<GamePadState> m_currentGamePadStates;

        /// <summary>
        /// Previous frame game pad state
        /// </summary>
        private List<GamePadState> m_previousGamePadStates;

        /// <summary>
        /// Background image
        /// </summary>
        private Sprite background;

        /// <summary>
        /// Audio manager instance
        /// </summary>
        private AudioManager m_audioManager;


        /// <summary>
        /// Zero-based index of the highlighted level, kept between 0 and m_numberOfLevels - 1 by
        /// the left and right handling in Update.
        /// </summary>
        private int m_selection;

        /// <summary>
        /// Set only by LoadLevels and never below 1, so the first level can always be selected.
        /// </summary>
        private int m_numberOfLevels;

        /// <summary>
        /// Index into the four-entry gamepad lists, read again from the ActivePlayer service on
        /// every update, so it must stay within 0 to 3.
        /// </summary>
        private int m_activePlayer;

        /// <summary>
        /// Set when a trial player moves to or confirms a level past index 3; only gamepad movement
        /// clears it, because keyboard movement never resets it.
        /// </summary>
        private bool m_bTrialMessage;

        private SpriteFont font;
        private SpriteFont smallFont30,smallFont20;
        private Color m_selectionColor;
        private bool pulsatingUp;

        
        /// <summary>
        /// The first accepted confirm sets this so Draw shows the loading text; a confirm accepted
        /// while it is already set switches to the game scene.
        /// </summary>
        private bool m_bLoading;

        private SpriteFont fonteN;
        private Color colorN = Color.White;

        /// <summary>Constructor</summary>
		public LevelSelectScene(Game game) : base(game)
		{
		}

        /// <summary>Initialize</summary>
		public override void Initialize()
		{

            SpriteBatch spriteBatch = SpriteBatch;
            Texture2D texture = base.Game.Content.Load<Texture2D>("sprites/cursor");

            m_cursor = new FrameAnimation(base.Game);
            m_cursor.Initialize(ref texture, ref spriteBatch);
            m_cursor.Transform.Position = new Vector2(100, 500);
            m_cursor.FrameDelay = 50;

            // Slices a horizontal strip into square frames as tall as the texture; a 256x64
            // texture gives four 64x64 frames at x = 0, 64, 128 and 192.
            for (int i = 0; i < texture.Width / texture.Height; ++i)
            {
                m_cursor.Frames.Add(new Rectangle(texture.Height * i, 0, texture.Height, texture.Height));
            }

            // One slot per PlayerIndex, so a player number indexes straight into both lists; the
            // previous slots start at default states, so the first frame sees no stale presses.
            m_currentGamePadStates = new List<GamePadState>();
            m_previousGamePadStates = new List<GamePadState>();

            m_currentGamePadStates.Add(new GamePadState());
            m_currentGamePadStates.Add(new GamePadState());
            m_currentGamePadStates.Add(new GamePadState());
            m_currentGamePadStates.Add(new GamePadState());

            m_previousGamePadStates.Add(new GamePadState());
            m_previousGamePadStates.Add(new GamePadState());
            m_previousGamePadStates.Add(new GamePadState());
            m_previousGamePadStates.Add(new GamePadState());

            texture = base.Game.Content.Load<Texture2D>("backgrounds/levelselect");

            background = new Sprite(base.Game);
            background.Initialize(ref texture, ref spriteBatch);
            background.Transform.Depth = 1.0f;

            m_audioManager = (AudioManager)base.Game.Services.GetService(typeof(AudioManager));

            m_selectionColor = Color.Red;

           
            


            base.Initialize();

            // Counts levels here so the row exists before the first OnEnter; OnEnter counts again
            // once the saved unlock count is known.
            LoadLevels();
            font = Game.Content.Load<SpriteFont>("fonts/font50");
            smallFont30 = Game.Content.Load<SpriteFont>("fonts/font30");
            smallFont30 = Game.Content.Load<SpriteFont>("fonts/font20");
		}

        /// <summary>Update</summary>
		public override void Update(GameTime gameTime)
		{   
            // All four pads are polled because the confirm-release check below looks at every pad,
            // not just the active one.
            m_currentGamePadStates[0] = GamePad.GetState(PlayerIndex.One);
            m_currentGamePadStates[1] = GamePad.GetState(PlayerIndex.Two);
            m_currentGamePadStates[2] = GamePad.GetState(PlayerIndex.Three);
            m_currentGamePadStates[3] = GamePad.GetState(PlayerIndex.Four);

            m_activePlayer = ((ActivePlayer)(Game.Services.GetService(typeof(ActivePlayer)))).number;

            SceneManager sceneManager = (SceneManager)(Game.Services.GetService(typeof(SceneManager)));

            keyboardStateCurrent = Keyboard.GetState();
            // A key acts only on the frame it goes down, so holding Right moves one step rather
            // than one step per frame.
            if (keyboardStateCurrent.IsKeyDown(Keys.Right) && !keyboardStatePrevious.IsKeyDown(Keys.Right))
            {
                if (m_selection < m_numberOfLevels - 1)
                {
                    m_selection++;
                }
                // Index 3 is the fourth level, so any selection from the fifth level on raises the
                // trial message.
                if ((Guide.IsTrialMode) && (m_selection > 3))
                {
                    m_bTrialMessage = true;
                }
                
            }
            else if (keyboardStateCurrent.IsKeyDown(Keys.Left) && !keyboardStatePrevious.IsKeyDown(Keys.Left))
            {
                if (m_selection > 0)
                {
                    m_selection--;
                }
            }

            // Stick movement counts as a press only when it crosses 0.25 this frame: going from
            // 0.1 to 0.4 moves once, and holding at 0.4 does not repeat.
            if ((m_currentGamePadStates[m_activePlayer].DPad.Right == ButtonState.Pressed && m_previousGamePadStates[m_activePlayer].DPad.Right == ButtonState.Released) ||
                (m_currentGamePadStates[m_activePlayer].ThumbSticks.Left.X > 0.25 && m_previousGamePadStates[m_activePlayer].ThumbSticks.Left.X < 0.25))
            {
                if (m_selection < m_numberOfLevels - 1)
                {
                    m_selection++;
                }
                m_bTrialMessage = false;
                
            }
            else if ((m_currentGamePadStates[m_activePlayer].DPad.Left == ButtonState.Pressed && m_previousGamePadStates[m_activePlayer].DPad.Left == ButtonState.Released) ||
                (m_currentGamePadStates[m_activePlayer].ThumbSticks.Left.X < -0.25 && m_previousGamePadStates[m_activePlayer].ThumbSticks.Left.X > -0.25))
            {
                if (m_selection > 0)
                {
                    m_selection--;
                }
                m_bTrialMessage = false;
            }
            

            //back to title screen
            if (m_currentGamePadStates[m_activePlayer].Buttons.B == ButtonState.Pressed && m_previousGamePadStates[m_activePlayer].Buttons.B == ButtonState.Released)
            {
                sceneManager.ChangeScene(SceneManager.GameScenes.Start);
            }
            

            m_cursor.Transform.Position = new Vector2(630, 220);
            
            //Selection!!
            if ((!Keyboard.GetState().IsKeyDown(Keys.Enter)) &&
                (m_currentGamePadStates[0].Buttons.A != ButtonState.Pressed) &&
                (m_currentGamePadStates[1].Buttons.A != ButtonState.Pressed) &&
                (m_currentGamePadStates[2].Buttons.A != ButtonState.Pressed) &&
                (m_currentGamePadStates[3].Buttons.A != ButtonState.Pressed))
                {
                    m_justEntered = false;
                }
            // Enter, or A from the active player, is accepted only once m_justEntered is cleared.
            if ((Keyboard.GetState().IsKeyDown(Keys.Enter) ||
                m_currentGamePadStates[m_activePlayer].IsButtonDown(Buttons.A)) && (m_justEntered == false))
            {
                if ((Guide.IsTrialMode) && (m_selection > 3))
                {
                    m_bTrialMessage = true;
                }else
                {
                    // Confirm is not edge-checked, so with Enter or A held, one frame sets loading
                    // and a later frame changes scene, letting the loading text draw at least once
                    // first.
                    if (m_bLoading == true)
                    {
                        sceneManager.ChangeScene(SceneManager.GameScenes.Game);
                    }
                    m_bLoading = true;
                }
                
            }

            //color flashing
            if (pulsatingUp)
            {
                m_selectionColor.G += 5;
            }
            else
            {
                m_selectionColor.G -= 5;
            }
            if ((m_selectionColor.G < 100))
            {
                pulsatingUp = true;
            }
            else if (m_selectionColor.G >= 255)
            {
                pulsatingUp = false;
            }

            base.Update(gameTime);

            // The previous states are copied only after all input checks, so the next frame's edge
            // tests compare against this frame.
            m_previousGamePadStates[0] = m_currentGamePadStates[0];
            m_previousGamePadStates[1] = m_currentGamePadStates[1];
            m_previousGamePadStates[2] = m_currentGamePadStates[2];
            m_previousGamePadStates[3] = m_currentGamePadStates[3];
            keyboardStatePrevious = keyboardStateCurrent;
		}

        /// <summary>Draw</summary>
		public override void Draw(GameTime gameTime)
		{
            Viewport viewport = this.GraphicsDevice.Viewport;
            // Text is placed within the title-safe area so it stays visible on screens that crop
            // the edges.
            Rectangle titleSafeArea = viewport.TitleSafeArea;

            base.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            background.SourceRectangleHotSpot = Vector2.Zero;
            background.Transform.Position = Vector2.Zero;
            // Stretches the background to fill the viewport: a 640x360 texture on a 1280x720
            // viewport gets a scale of (2, 2).
            background.Transform.Scale = new Vector2((float)base.GraphicsDevice.Viewport.Width / (float)background.Texture.Width,
                (float)base.GraphicsDevice.Viewport.Height / (float)background.Texture.Height);

            background.Draw(gameTime);

            base.Draw(gameTime);

            // The 0.15 width terms cancel, so label i sits at x = 0.5 * safeWidth + step * (i -
            // m_selection), where step is the width of "Level XX ". With safeWidth 1280, step 200
            // and selection 2, Level 1 is at 240 and Level 3 at 640, so the row slides to keep the
            // selection at the centre.
            for (int i = 0; i < m_numberOfLevels; i++)
            {
                if (i == m_selection)
                {
                    colorN = m_selectionColor;
                }
                else
                {
                    colorN = Color.White;
                }
                // HighDef selects the large font; otherwise the smaller one is used for both the
                // labels and the spacing step.
                if (((GameCore)Game).HighDef)
                {
                    SpriteBatch.DrawString(font, "Level " + (i + 1).ToString(), new Vector2((titleSafeArea.Width * 0.5f) + (titleSafeArea.Width * 0.15f) + (font.MeasureString("Level XX ").X) * i - ((titleSafeArea.Width * 0.15f) + (font.MeasureString("Level XX ").X) * m_selection), titleSafeArea.Y + titleSafeArea.Height * 0.3f),colorN);
                }
                else
                {
                    SpriteBatch.DrawString(smallFont30, "Level " + (i + 1).ToString(), new Vector2((titleSafeArea.Width * 0.5f) + (titleSafeArea.Width * 0.15f) + (smallFont30.MeasureString("Level XX ").X) * i - ((titleSafeArea.Width * 0.15f) + (smallFont30.MeasureString("Level XX ").X) * m_selection), titleSafeArea.Y + titleSafeArea.Height * 0.3f), colorN);
                
                }


            }

            // The three trial lines are centred across the safe area and stacked down from 90% of
            // its height, each spaced by the height of the second line.
            if ((Guide.IsTrialMode) && (m_bTrialMessage))
            {
                fonteN = smallFont30;
                SpriteBatch.DrawString(fonteN, m_trialMessageString1, new Vector2(titleSafeArea.X + titleSafeArea.Width * 0.5f - fonteN.MeasureString(m_trialMessageString1).X * 0.5f, titleSafeArea.Height * 0.9f), Color.OrangeRed);
                SpriteBatch.DrawString(fonteN, m_trialMessageString2, new Vector2(titleSafeArea.X + titleSafeArea.Width * 0.5f - fonteN.MeasureString(m_trialMessageString2).X * 0.5f, titleSafeArea.Height * 0.9f + fonteN.MeasureString(m_trialMessageString2).Y), Color.OrangeRed);
                SpriteBatch.DrawString(fonteN, m_trialMessageString3, new Vector2(titleSafeArea.X + titleSafeArea.Width * 0.5f - fonteN.MeasureString(m_trialMessageString3).X * 0.5f, titleSafeArea.Height * 0.9f + fonteN.MeasureString(m_trialMessageString2).Y + fonteN.MeasureString(m_trialMessageString2).Y), Color.OrangeRed);
            }

            // The loading text is centred on the safe area both ways by subtracting half of its
            // measured size.
            if(m_bLoading)
            {
                SpriteBatch.DrawString(font, "LOADERIZING...", new Vector2(titleSafeArea.X + titleSafeArea.Width * 0.5f - font.MeasureString("LOADERIZING...").X*0.5f, titleSafeArea.Y + titleSafeArea.Height * 0.5f-font.MeasureString("LOADERIZING...").Y*0.5f), Color.White);
            }

            SpriteBatch.End();
		}

        string m_trialMessageString1 = "TRIAL MODE ACTIVE";
        string m_trialMessageString2 = "PURCHASE FULL GAME FOR ADDITIONAL ROLLING";
        string m_trialMessageString3 = "(80 Microsoft points)";
        private bool firstTime = true;

        /// <summary>
        /// OnEnter overload
        /// </summary>
        public override void OnEnter()
        {
            // Clears loading on every entry, so returning from a level needs two confirms again.
            m_bLoading = false;
            m_activePlayer = ((ActivePlayer)(Game.Services.GetService(typeof(ActivePlayer)))).number;
            // Saved progress is read only when a signed-in gamer still exists and the storage
            // device is connected; otherwise the unlock count already held by the game is used.
            if ((((GameCore)Game).m_activeGamer != null) && !((GameCore)Game).m_activeGamer.IsDisposed && ((GameCore)Game).m_storageDevice.IsConnected)
            {
                LoadTimes();
            }


            // Runs after LoadTimes so the count of levels reflects the unlock count just read.
            LoadLevels();
            // Locks confirm until every confirm button has been released.
            m_justEntered = true;
            firstTime = false;
            base.OnEnter();


        }


        /// <summary>
        /// OnExit overload
        /// </summary>
        public override void OnExit()
        {
            // Converts the zero-based selection into the one-based level number used outside this
            // scene.
            levelNumber = m_selection + 1;


            base.OnExit();
        }

        /// <summary>
        /// Starts at one level and adds one for each existing file 1.xml, 2.xml and so on. It stops
        /// at the first file that fails to open or at the file whose number equals the unlock
        /// count. With 3 levels unlocked and files 1 to 10 present, files 1 and 2 add one each,
        /// file 3 breaks the loop, and the count is 3. A missing 1.xml leaves the count at 1.
        /// </summary>
        private void LoadLevels()
        {
            m_numberOfLevels = 1;
            for (int i = 1; i < 29; i++)
            {
                StreamReader sr;
                try
                {
                    // The file is opened only to test that it exists, and it is closed at once.
                    sr = new StreamReader("Content/XML/" + i.ToString() + ".xml");
                    sr.Close();
                    if ((((GameCore)Game).m_levelsUnlocked == i)||(i==29))
                    {
                        break;
                    }
                    m_numberOfLevels++;

                    sr.Dispose();
                    continue;
                }
                catch
                {
                    break;
                }

            }
        }


        /// <summary>
        /// Opens the save container, reads one integer from the XML file named after the signed-in
        /// gamer's gamertag, and stores it as the game's unlock count.
        /// </summary>
        public void LoadTimes()
        {
            StorageDevice storageDevice = ((GameCore)Game).m_storageDevice;
            int levelsUnlocked = 0;

            IAsyncResult result = storageDevice.BeginOpenContainer("RollingHotBalls", null, null);

            // Blocks the calling update until the container is open.
            result.AsyncWaitHandle.WaitOne();


            StorageContainer fileContainer = storageDevice.EndOpenContainer(result);


            result.AsyncWaitHandle.Close();


            String filenameN = "levelsUnlocked" + ((GameCore)Game).m_activeGamer.Gamertag + ".xml";
            // With no save file the unlock count keeps its current value.
            if (!fileContainer.FileExists(filenameN))
            {
                fileContainer.Dispose();

                return;
            }

            Stream fileStream = fileContainer.OpenFile(filenameN, FileMode.Open);

            System.Xml.Serialization.XmlSerializer serializer = new
                System.Xml.Serialization.XmlSerializer(levelsUnlocked.GetType());
            levelsUnlocked = (int)serializer.Deserialize(fileStream);
            ((GameCore)Game).m_levelsUnlocked = levelsUnlocked;
            // A saved zero becomes 1 so that at least the first level stays available.
            if (((GameCore)Game).m_levelsUnlocked == 0)
            {
                ((GameCore)Game).m_levelsUnlocked = 1;
            }
            fileStream.Close();
            fileStream.Dispose();
            fileContainer.Dispose();


        }
    }
}
