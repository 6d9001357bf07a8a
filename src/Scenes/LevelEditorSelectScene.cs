/*
 * Lets the player choose one of the user-made levels kept in the "RollingHotBalls" storage
 * container. Entering the scene counts the files named userLevel1.xml, userLevel2.xml and so on.
 * If the first one is missing, it writes empty level, enemy and power-up files for levels 1 to 9.
 * Update moves a zero-based selection with the arrow keys or the active player's D-pad, and
 * switches to the Game scene on Enter or A. Leaving the scene stores the one-based level number.
 * Draw scrolls the row of level labels so the selected one sits under a cursor at a fixed spot.
 */
namespace Rolling_Thunder.Scenes
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Storage;
    using Rolling_Thunder.Sprites;

    /// <summary>
    /// This scene lets the player pick one of the user-made levels.
    /// </summary>
    public class LevelEditorSelectScene : Scene
    {
        #region "Fields"
        bool firstTime = true;
        FrameAnimation m_cursor;
        
        KeyboardState keyboardStateCurrent;
        
        KeyboardState keyboardStatePrevious;
        
        /// <summary>
        /// Holds one entry per player, index 0 to 3, paired with the previous list so that button
        /// presses are seen only on the frame they start.
        /// </summary>
        List<GamePadState> m_currentGamePadStates;
        
        List<GamePadState> m_previousGamePadStates;
        
        Texture2D background;

        AudioManager m_audioManager;

        /// <summary>
        /// A zero-based index that Update keeps between 0 and m_numberOfLevels - 1.
        /// </summary>
        int m_selection;

        int m_numberOfLevels;

        SpriteFont font;

        /// <summary>
        /// Used as an index into the pad state lists, so it must be 0 to 3.
        /// </summary>
        int m_activePlayer;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="game"></param>
        public LevelEditorSelectScene(Game game)
            : base(game)
        {
        }
        #endregion

        #region Initialize - Update - Draw
        public override void Initialize()
        {
            SpriteBatch spriteBatch = SpriteBatch;
            Texture2D cursorTexture = Game.Content.Load<Texture2D>(@"sprites/cursor");

            m_cursor = new FrameAnimation(Game);
            m_cursor.Initialize(ref cursorTexture, ref spriteBatch);
            m_cursor.Transform.Position = new Vector2(100, 500);
            m_cursor.FrameDelay = 50;

            // Cuts the cursor texture into square frames side by side. A 256x64 texture gives 4
            // frames at x = 0, 64, 128 and 192. A leftover strip narrower than the height is
            // dropped by integer division.
            for (int i = 0; i < (cursorTexture.Width / cursorTexture.Height); i++)
            {

                m_cursor.Frames.Add(new Rectangle(cursorTexture.Height * i, 0, cursorTexture.Height, cursorTexture.Height
                ));
            }

            m_currentGamePadStates = new List<GamePadState>();
            m_previousGamePadStates = new List<GamePadState>();

            // Four default entries are needed because Update assigns by index 0 to 3, and indexing
            // an empty list would throw.
            m_currentGamePadStates.Add(new GamePadState());
            m_currentGamePadStates.Add(new GamePadState());
            m_currentGamePadStates.Add(new GamePadState());
            m_currentGamePadStates.Add(new GamePadState());

            m_previousGamePadStates.Add(new GamePadState());
            m_previousGamePadStates.Add(new GamePadState());
            m_previousGamePadStates.Add(new GamePadState());
            m_previousGamePadStates.Add(new GamePadState());

            background = Game.Content.Load<Texture2D>(@"backgrounds/leveleditselect");
            m_audioManager = (AudioManager)Game.Services.GetService(typeof(AudioManager));

            // Adds the cursor to the scene's components so it is managed with the scene.
            Components.Add(m_cursor);
            base.Initialize();

            font = Game.Content.Load<SpriteFont>("fonts/font50");
        }

        public override void Update(GameTime gameTime)
        {
            m_currentGamePadStates[0] = GamePad.GetState(PlayerIndex.One);
            m_currentGamePadStates[1] = GamePad.GetState(PlayerIndex.Two);
            m_currentGamePadStates[2] = GamePad.GetState(PlayerIndex.Three);
            m_currentGamePadStates[3] = GamePad.GetState(PlayerIndex.Four);

            // Read again every frame, so a change of active player takes effect at once.
            m_activePlayer = ((ActivePlayer)Game.Services.GetService(typeof(ActivePlayer))).number;

            SceneManager sceneManager = ((SceneManager)Game.Services.GetService(typeof(SceneManager)));

            keyboardStateCurrent = Keyboard.GetState();
            // Moves only on the frame the key goes down, so holding it moves one step. Right is
            // checked before Left, so pressing both moves right.
            if (keyboardStateCurrent.IsKeyDown(Keys.Right) && keyboardStatePrevious.IsKeyUp(Keys.Right))
            {
                // Stops at the last level: with 3 levels the selection cannot go past 2.
                if(m_selection < m_numberOfLevels - 1)
                m_selection += 1;
            }
            else if (keyboardStateCurrent.IsKeyDown(Keys.Left) && keyboardStatePrevious.IsKeyUp(Keys.Left))
            {
                if (m_selection > 0)
                    m_selection -= 1;
            }
            // Checked apart from the keyboard, so a key and the D-pad pressed in the same frame
            // can move the selection two steps.
            if (m_currentGamePadStates[m_activePlayer].DPad.Right == ButtonState.Pressed && m_previousGamePadStates[m_activePlayer].DPad.Right != ButtonState.Pressed)
            {
                if (m_selection < m_numberOfLevels-1)
                    m_selection += 1;
            }
            else if (m_currentGamePadStates[m_activePlayer].DPad.Left == ButtonState.Pressed && m_previousGamePadStates[m_activePlayer].DPad.Left != ButtonState.Pressed)
            {
                if (m_selection > 0)
                    m_selection -= 1;
            }

            // The cursor stays at a fixed spot; the labels scroll under it instead.
            m_cursor.Transform.Position = new Vector2(630, 220);

            // All four pads' A and the Enter key must be up before a press is accepted, though
            // only the active player's A can then select.
            if (Keyboard.GetState().IsKeyUp(Keys.Enter) && m_currentGamePadStates[0].Buttons.A != ButtonState.Pressed && m_currentGamePadStates[1].Buttons.A != ButtonState.Pressed && m_currentGamePadStates[2].Buttons.A != ButtonState.Pressed && m_currentGamePadStates[3].Buttons.A != ButtonState.Pressed)
                m_justEntered = false;

            if ((Keyboard.GetState().IsKeyDown(Keys.Enter) || m_currentGamePadStates[m_activePlayer].IsButtonDown(Buttons.A)) && m_justEntered == false)
            {
                sceneManager.ChangeScene(SceneManager.GameScenes.Game);
            }

            base.Update(gameTime);
            // The states are saved after all checks so that next frame compares against this one.
            m_previousGamePadStates[0] = m_currentGamePadStates[0];
            m_previousGamePadStates[1] = m_currentGamePadStates[1];
            m_previousGamePadStates[2] = m_currentGamePadStates[2];
            m_previousGamePadStates[3] = m_currentGamePadStates[3];
            keyboardStatePrevious = keyboardStateCurrent;
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Draw(GameTime gameTime)
        {
            // Immediate mode draws in call order, so the background comes first, then whatever
            // base.Draw draws, then the labels.
            SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
            SpriteBatch.Draw(background, Vector2.Zero, Color.White);
            base.Draw(gameTime);

            for (int i = 0; i < m_numberOfLevels; i++)
            {
                // Label i is drawn at x = 500 + 260 * (i - selection), so the selected label is
                // always at x = 500. With selection 2, Level 1 is at -20, Level 3 at 500 and Level
                // 4 at 760.
                SpriteBatch.DrawString(font, "Level " + (i + 1).ToString(), new Vector2(500 + 260 * i - 260 * m_selection, 260), Color.Black);
            }

            SpriteBatch.End();
        }

        #endregion

        #region Enter - Exit
        public override void OnEnter()
        {
            // Levels are counted again on each entry, so levels saved since the last visit appear.
            LoadLevels();
            m_justEntered = true;
            firstTime = false;
            
            base.OnEnter();
        }

        public override void OnExit()
        {
            // The stored level number is one-based: selection 0 means userLevel1.
            levelNumber = m_selection + 1;
            base.OnExit();
        }

        private void LoadLevels()
        {
            StorageContainer container = null;

            // Resetting first means the count always starts from zero, even when the scene is
            // entered again.
            m_numberOfLevels = 0;

            // The asynchronous open is made blocking by waiting on its handle before
            // EndOpenContainer.
            var result = (Game as GameCore).m_storageDevice.BeginOpenContainer("RollingHotBalls", null, null);

            result.AsyncWaitHandle.WaitOne();

            container = (Game as GameCore).m_storageDevice.EndOpenContainer(result);

            result.AsyncWaitHandle.Close();

            try
            {
                // This probe only checks whether the first level exists. Opening a missing file
                // throws, which triggers the creation below.
                Stream stream1 = container.OpenFile("userLevel1.xml", FileMode.Open);
                stream1.Close();
            }
            catch
            {
                // i runs from 1 to 9, so nine empty level sets are written. CreateEmptyLevels
                // opens and disposes its own container for each file.
                for (int i = 1; i < 10; i++)
                {
                    container.Dispose();
                    CreateEmptyLevels(i, container);
                }

                // The container above is disposed, so a fresh one is opened to count the levels.
                result = (Game as GameCore).m_storageDevice.BeginOpenContainer("RollingHotBalls", null, null);
                result.AsyncWaitHandle.WaitOne();
                container = (Game as GameCore).m_storageDevice.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();
            }


            int levelIndex = 1;
            try
            {
                // The loop ends only when OpenFile throws, so the count is the number of files in
                // a row starting from 1. With files 1, 2, 3 and 5 the count is 3. Any other
                // exception also ends the count.
                while (true)
                {
                    Stream stream1 = container.OpenFile("userLevel" + levelIndex.ToString() + ".xml", FileMode.Open);
                    m_numberOfLevels++;
                    levelIndex++;
                    stream1.Close();
                }
            }
            catch
            {
                // The container is disposed only on this path, because the loop has no other way
                // out.
                container.Dispose();
            }
        }

        /// <summary>
        /// Writes three XML files for one level number: userLevel{n}.xml from a List of
        /// BlockPosition, userDudes{n}.xml from a List of DudeData, and userPowerUps{n}.xml from a
        /// List of PowerUpData. The source lists are created empty here, so every loop runs zero
        /// times and each file holds an empty list. Each file is written the same way: open the
        /// container, delete any old file, create the file, serialize, close the stream and dispose
        /// the container. The container argument is replaced by a fresh one each time.
        /// </summary>
        private void CreateEmptyLevels(int identifier, StorageContainer container)
        {
            StorageDevice storagedevice = (Game as GameCore).m_storageDevice;
            List<Enemy> enemies = new List<Enemy>();
            List<ModelBox> boxes = new List<ModelBox>();
            List<BlockPosition> boxData = new List<BlockPosition>();
            List<DudeData> enemyData = new List<DudeData>();
            List<PhysicalPowerup> powerUps = new List<PhysicalPowerup>();
            List<PhysicalPowerup> powerUps2 = new List<PhysicalPowerup>();

            boxData.Clear();

            for (int i = 0; i < boxes.Count; i++)
            {
                boxData.Add(new BlockPosition());
                // The new item is added before the indexed writes, so boxData[i] is the item just
                // added while the list starts empty.
                boxData[boxData.Count - 1].Position = boxes[i].Position;
                boxData[i].BoxDimensions = new Vector3(boxes[i].BoxWidthX, boxes[i].BoxHeightY, boxes[i].BoxLengthZ) * 2;
                boxData[i].TextureName = boxes[i].TextureName;
                boxData[i].Rotation = boxes[i].Rotation;
                boxData[i].Goal = boxes[i].Goal;
            }

            //WRITE BOXES

            var result = storagedevice.BeginOpenContainer("RollingHotBalls", null, null);

            result.AsyncWaitHandle.WaitOne();

            container = storagedevice.EndOpenContainer(result);

            //Close the wait handle.
            result.AsyncWaitHandle.Close();


            string filename = "userLevel" + identifier.ToString() + ".xml";

            // An existing file is deleted first so that CreateFile starts from an empty file.
            if (container.FileExists(filename))
            {
                container.DeleteFile(filename);
            }

            Stream stream = container.CreateFile(filename);

            // The serializer is built from the list's runtime type, List of BlockPosition, so the
            // file must be read back with that same type.
            XmlSerializer serializer = new XmlSerializer(boxData.GetType());
            serializer.Serialize(stream, boxData);
            stream.Close();
            container.Dispose();

            //WRITE DUDES


            enemyData.Clear();

            for (int i = 0; i < enemies.Count; i++)
            {
                enemyData.Add(new DudeData());
                enemyData[enemyData.Count - 1].StartingPoint = new Vector3(enemies[i].StartingBox.Min.X, enemies[i].StartingBox.Min.Y, enemies[i].StartingBox.Min.Z);
                // The dimensions come out as AreaBox.Max minus StartingBox.Min. The subtraction
                // here is reversed by the negation below. For a start of (1,0,2) and an area max
                // of (5,3,6), this gives (-4,-3,-4), and then (4,3,4).
                enemyData[enemyData.Count - 1].BoxDimensions = enemyData[enemyData.Count - 1].StartingPoint - new Vector3(enemies[i].AreaBox.Max.X, enemies[i].AreaBox.Max.Y, enemies[i].AreaBox.Max.Z);
                enemyData[enemyData.Count - 1].BoxDimensions *= -1;
            }

            result = storagedevice.BeginOpenContainer("RollingHotBalls", null, null);

            result.AsyncWaitHandle.WaitOne();

            container = storagedevice.EndOpenContainer(result);

            //Close the wait handle.
            result.AsyncWaitHandle.Close();


            filename = "userDudes" + identifier.ToString() + ".xml";

            if (container.FileExists(filename))
            {
                container.DeleteFile(filename);
            }

            stream = container.CreateFile(filename);

            serializer = new XmlSerializer(enemyData.GetType());
            serializer.Serialize(stream, enemyData);
            stream.Close();
            container.Dispose();

            //WRITE POWERUPS
            List<PowerUpData> powerUpData = new List<PowerUpData>();

            // Both power-up lists go into one file, the first list before the second. The index i
            // matches here only because powerUpData starts empty.
            for (int i = 0; i < powerUps.Count; i++)
            {
                powerUpData.Add(new PowerUpData());
                powerUpData[i].position = powerUps[i].m_model.Position;
                // The power-up type is stored as an integer cast of m_type.
                powerUpData[i].type = (int)powerUps[i].m_type;
            }
            for (int i = 0; i < powerUps2.Count; i++)
            {
                powerUpData.Add(new PowerUpData());
                // Count - 1 selects the item just added, because these items follow any from the
                // first list.
                powerUpData[powerUpData.Count - 1].position = powerUps2[i].m_model.Position;
                powerUpData[powerUpData.Count - 1].type = (int)powerUps2[i].m_type;
            }

            result = storagedevice.BeginOpenContainer("RollingHotBalls", null, null);

            result.AsyncWaitHandle.WaitOne();

            container = storagedevice.EndOpenContainer(result);

            //Close the wait handle.
            result.AsyncWaitHandle.Close();


            filename = "userPowerUps" + identifier.ToString() + ".xml";

            if (container.FileExists(filename))
            {
                container.DeleteFile(filename);
            }

            stream = container.CreateFile(filename);

            serializer = new XmlSerializer(powerUpData.GetType());
            serializer.Serialize(stream, powerUpData);
            stream.Close();
            container.Dispose();
        }
        #endregion
    }
}
