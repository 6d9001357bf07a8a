using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Rolling_Thunder.Scenes
{
    /// <summary>
    /// Plays a level: the ball rolls over the level's boxes, picks up powerups and wins on a goal
    /// box. In edit mode the still ball is the cursor that places boxes and powerups.
    /// </summary>
    public class GameScene : Scene
    {
        /// <summary>True when the level is opened in the level editor.</summary>
        public bool editMode;

        public PlayerBall Player1;

        // The ball model has a radius of 100, so the ball's radius is 0.25.
        private static readonly Vector3 BallScale = new Vector3(0.0025f);
        private static readonly Vector3 PowerupScale = new Vector3(0.5f);
        // Spin added per second for each unit of the ball's acceleration.
        private const float SpinPerAcceleration = 0.0002f;
        // Seconds the ball coasts after a victory before the game-over screen.
        private const double VictoryDelay = 2.0;
        private const float CameraDistance = 6f;

        // Lighting.
        private static readonly Vector3 SunPosition = new Vector3(20f, 40f, 10f);
        private const float SunPower = 0.3f;
        private static readonly Vector4 DiffuseColor = Vector4.One;
        private const float DiffuseIntensity = 0.45f;
        private static readonly Vector4 AmbientColor = Vector4.One;
        private const float AmbientIntensity = 0.35f;

        private List<TelredorBox> m_boxes = new List<TelredorBox>();
        private List<PhysicalPowerup> m_powerUps = new List<PhysicalPowerup>();
        private BaseCamera m_camera;
        private bool m_userLevel;
        private double m_victoryTime;

        private KeyboardState keyboardStateCurrent;
        private KeyboardState keyboardStatePrevious;
        private GamePadState gamePadStateCurrent;
        private GamePadState gamePadStatePrevious;

        public GameScene(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            m_camera = new BaseCamera(Game);
            base.Initialize();
        }

        /// <summary>
        /// Loads level levelNumber: a user level from storage when entered from the level editor
        /// select, otherwise the shipped level.
        /// </summary>
        public override void OnEnter()
        {
            GameCore core = (GameCore)Game;
            SceneManager sceneManager = (SceneManager)Game.Services.GetService(typeof(SceneManager));
            m_userLevel = sceneManager.m_previousScene is LevelEditorSelectScene;

            List<BlockPosition> blocks;
            List<PowerUpData> powerUps;
            if (m_userLevel)
            {
                StorageContainer container = OpenContainer();
                using (Stream stream = container.OpenFile("userLevel" + levelNumber + ".xml", FileMode.Open))
                    blocks = Read<List<BlockPosition>>(stream);
                using (Stream stream = container.OpenFile("userPowerUps" + levelNumber + ".xml", FileMode.Open))
                    powerUps = Read<List<PowerUpData>>(stream);
                container.Dispose();
            }
            else
            {
                using (Stream stream = File.OpenRead("Content/XML/" + levelNumber + ".xml"))
                    blocks = Read<List<BlockPosition>>(stream);
                using (Stream stream = File.OpenRead("Content/XML/powerUps" + levelNumber + ".xml"))
                    powerUps = Read<List<PowerUpData>>(stream);
            }

            m_boxes.Clear();
            foreach (BlockPosition block in blocks)
                AddBox(block.Position, block.BoxDimensions, block.Rotation, block.TextureName, block.Goal);
            m_powerUps.Clear();
            foreach (PowerUpData data in powerUps)
                AddPowerup(data.position, (PowerupType)data.type);

            Vector3 start = Vector3.Zero;
            if (m_boxes.Count > 0)
                start = m_boxes[0].Position + Vector3.UnitY * (m_boxes[0].Scale.Y * 0.5f + 0.3f);
            Model ball = Game.Content.Load<Model>("models/ball");
            Player1 = new PlayerBall(Game);
            Player1.Initialize(ref ball, start, BallScale);
            Player1.Initialize();
            Player1.HelperPitch = -0.4f;
            m_victoryTime = 0;

            core.m_gameHasStarted = true;
            keyboardStatePrevious = Keyboard.GetState();
            gamePadStatePrevious = GamePad.GetState((PlayerIndex)core.m_activePlayer.number);
            base.OnEnter();
        }

        public override void Update(GameTime gameTime)
        {
            GameCore core = (GameCore)Game;
            SceneManager sceneManager = (SceneManager)Game.Services.GetService(typeof(SceneManager));
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            keyboardStateCurrent = Keyboard.GetState();
            gamePadStateCurrent = GamePad.GetState((PlayerIndex)core.m_activePlayer.number);

            if (Pressed(Keys.Escape, Buttons.Back))
            {
                Leave(sceneManager);
                return;
            }

            // The right stick or W, A, S, D turn the camera around the ball.
            Vector2 look = gamePadStateCurrent.ThumbSticks.Right;
            if (keyboardStateCurrent.IsKeyDown(Keys.A)) look.X -= 1;
            if (keyboardStateCurrent.IsKeyDown(Keys.D)) look.X += 1;
            if (keyboardStateCurrent.IsKeyDown(Keys.W)) look.Y += 1;
            if (keyboardStateCurrent.IsKeyDown(Keys.S)) look.Y -= 1;
            Player1.HelperYaw -= look.X * 2f * elapsed;
            Player1.HelperPitch -= look.Y * elapsed;

            if (editMode)
                UpdateEditor();
            else
                UpdateRolling(elapsed);

            Player1.Update(gameTime, editMode);
            foreach (PhysicalPowerup powerup in m_powerUps)
                powerup.Update(gameTime);

            if (!editMode)
                Collide();

            // The camera sits behind the ball, turned by the ball's helper yaw and pitch.
            m_camera.Position = Vector3.Transform(Vector3.UnitZ * CameraDistance, Player1.CameraHelperMatrix);
            m_camera.Rotation = Matrix.CreateFromYawPitchRoll(Player1.HelperYaw, Player1.HelperPitch, 0);
            m_camera.Update(gameTime);

            if (Player1.Victory)
                m_victoryTime += gameTime.ElapsedGameTime.TotalSeconds;
            if (m_victoryTime > VictoryDelay || (!editMode && Player1.Position.Y < -10))
                sceneManager.ChangeScene(SceneManager.GameScenes.GameOver);

            keyboardStatePrevious = keyboardStateCurrent;
            gamePadStatePrevious = gamePadStateCurrent;
            base.Update(gameTime);
        }

        /// <summary>
        /// The left stick or the arrow keys roll the ball relative to the camera; A or Space
        /// jumps from the ground.
        /// </summary>
        private void UpdateRolling(float elapsed)
        {
            Vector2 move = gamePadStateCurrent.ThumbSticks.Left;
            if (keyboardStateCurrent.IsKeyDown(Keys.Left)) move.X -= 1;
            if (keyboardStateCurrent.IsKeyDown(Keys.Right)) move.X += 1;
            if (keyboardStateCurrent.IsKeyDown(Keys.Up)) move.Y += 1;
            if (keyboardStateCurrent.IsKeyDown(Keys.Down)) move.Y -= 1;

            Matrix yaw = Matrix.CreateRotationY(Player1.HelperYaw);
            Vector3 direction = Vector3.Transform(Vector3.Right, yaw) * move.X + Vector3.Transform(Vector3.Forward, yaw) * move.Y;
            float step = Player1.m_acceleration * SpinPerAcceleration * elapsed;
            Player1.SpinX += direction.X * step;
            Player1.SpinZ += direction.Z * step;

            if (Player1.Landed && Pressed(Keys.Space, Buttons.A))
                Player1.Jump();
        }

        /// <summary>
        /// Lands the ball on a box top it meets from above, stops it at a box's side, and picks up
        /// the powerups it touches. Landing on a goal box wins.
        /// </summary>
        private void Collide()
        {
            BoundingSphere ball = Player1.BoundingSphere;
            float bottom = ball.Center.Y - ball.Radius;
            Player1.Landed = false;
            Player1.CanRollLeft = Player1.CanRollRight = Player1.CanRollUp = Player1.CanRollDown = true;

            foreach (TelredorBox box in m_boxes)
            {
                BoundingBox bounds = box.BoundingBox;
                bool over = ball.Center.X >= bounds.Min.X && ball.Center.X <= bounds.Max.X && ball.Center.Z >= bounds.Min.Z && ball.Center.Z <= bounds.Max.Z;
                // The bottom crossed the top this frame, moving down by Gravity.
                if (over && Player1.Gravity >= 0 && bottom <= bounds.Max.Y + 0.001f && bottom + Player1.Gravity >= bounds.Max.Y - 0.001f)
                {
                    Player1.Land();
                    Player1.Position = new Vector3(Player1.Position.X, bounds.Max.Y + ball.Radius, Player1.Position.Z);
                    if (box.Goal && !Player1.Victory)
                        Win();
                }
                else if (bottom < bounds.Max.Y - 0.01f && bounds.Intersects(ball))
                {
                    Player1.CanRollRight &= ball.Center.X >= bounds.Min.X;
                    Player1.CanRollLeft &= ball.Center.X <= bounds.Max.X;
                    Player1.CanRollDown &= ball.Center.Z >= bounds.Min.Z;
                    Player1.CanRollUp &= ball.Center.Z <= bounds.Max.Z;
                }
            }

            if ((!Player1.CanRollRight && Player1.SpinX > 0) || (!Player1.CanRollLeft && Player1.SpinX < 0))
                Player1.SpinX = 0;
            if ((!Player1.CanRollDown && Player1.SpinZ > 0) || (!Player1.CanRollUp && Player1.SpinZ < 0))
                Player1.SpinZ = 0;

            for (int i = m_powerUps.Count - 1; i >= 0; i--)
            {
                if (m_powerUps[i].m_boundingSphere.Intersects(Player1.BoundingSphere))
                {
                    m_powerUps[i].PickUp(Player1);
                    m_powerUps.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Winning the highest unlocked level unlocks the next, saved for the signed-in gamer.
        /// </summary>
        private void Win()
        {
            GameCore core = (GameCore)Game;
            Player1.Victory = true;
            if (levelNumber != core.m_levelsUnlocked)
                return;
            core.m_levelsUnlocked++;
            if (core.m_activeGamer == null || core.m_storageDevice == null)
                return;
            StorageContainer container = OpenContainer();
            Write(container, "levelsUnlocked" + core.m_activeGamer.Gamertag + ".xml", core.m_levelsUnlocked);
            container.Dispose();
        }

        /// <summary>
        /// Arrow keys or the D-pad move the cursor one unit in X or Z, PageUp and PageDown in Y;
        /// 1 places a box, 2 a coin, 3 a speed powerup; G toggles the goal of the box there.
        /// </summary>
        private void UpdateEditor()
        {
            Vector3 cursor = Player1.Position;
            if (Pressed(Keys.Left, Buttons.DPadLeft)) cursor.X -= 1;
            if (Pressed(Keys.Right, Buttons.DPadRight)) cursor.X += 1;
            if (Pressed(Keys.Up, Buttons.DPadUp)) cursor.Z -= 1;
            if (Pressed(Keys.Down, Buttons.DPadDown)) cursor.Z += 1;
            if (Pressed(Keys.PageUp)) cursor.Y += 1;
            if (Pressed(Keys.PageDown)) cursor.Y -= 1;
            Player1.Position = cursor;

            if (Pressed(Keys.D1))
                AddBox(cursor, Vector3.One, Vector3.Zero, "textures/white", false);
            if (Pressed(Keys.D2))
                AddPowerup(cursor, PowerupType.Coin);
            if (Pressed(Keys.D3))
                AddPowerup(cursor, PowerupType.Speed);
            if (Pressed(Keys.G))
            {
                TelredorBox box = m_boxes.Find(b => b.BoundingBox.Contains(cursor) != ContainmentType.Disjoint);
                if (box != null)
                    box.Goal = !box.Goal;
            }
        }

        /// <summary>
        /// Play returns to the level select. The editor goes to the level editor select, saving a
        /// user level first and choosing the storage device if none is chosen.
        /// </summary>
        private void Leave(SceneManager sceneManager)
        {
            GameCore core = (GameCore)Game;
            if (!editMode)
            {
                sceneManager.ChangeScene(SceneManager.GameScenes.LevelSelect);
                return;
            }
            if (core.m_storageDevice == null)
                core.m_storageDevice = StorageDevice.EndShowSelector(StorageDevice.BeginShowSelector((PlayerIndex)core.m_activePlayer.number, null, null));
            if (m_userLevel)
                Save();
            sceneManager.ChangeScene(SceneManager.GameScenes.LevelEditorSelect);
        }

        /// <summary>
        /// Writes the boxes and powerups as user level levelNumber; a box's full size is its scale.
        /// </summary>
        private void Save()
        {
            List<BlockPosition> blocks = new List<BlockPosition>();
            foreach (TelredorBox box in m_boxes)
            {
                BlockPosition block = new BlockPosition();
                block.Position = box.Position;
                block.BoxDimensions = box.Scale;
                block.Rotation = box.Rotation;
                block.TextureName = box.TextureName;
                block.Goal = box.Goal;
                blocks.Add(block);
            }
            List<PowerUpData> powerUps = new List<PowerUpData>();
            foreach (PhysicalPowerup powerup in m_powerUps)
            {
                PowerUpData data = new PowerUpData();
                data.position = powerup.m_model.Position;
                data.type = (int)powerup.m_type;
                powerUps.Add(data);
            }

            StorageContainer container = OpenContainer();
            Write(container, "userLevel" + levelNumber + ".xml", blocks);
            Write(container, "userPowerUps" + levelNumber + ".xml", powerUps);
            container.Dispose();
        }

        public override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            GraphicsDevice.BlendState = BlendState.Opaque;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            Matrix view = m_camera.View;
            Matrix projection = m_camera.Projection;
            foreach (TelredorBox box in m_boxes)
            {
                if (!box.Goal)
                    box.Draw(gameTime, ref view, ref projection, m_camera.LookAt, m_camera.Position, SunPosition, SunPower, DiffuseColor, DiffuseIntensity, AmbientColor, AmbientIntensity, false);
            }
            Player1.Draw(gameTime, ref view, ref projection);
            foreach (PhysicalPowerup powerup in m_powerUps)
                powerup.Draw(gameTime, ref view, ref projection);
            foreach (TelredorBox box in m_boxes)
            {
                if (box.Goal)
                    box.DrawWithTransparency(gameTime, ref view, ref projection, m_camera.LookAt, m_camera.Position, SunPosition, SunPower, DiffuseColor, DiffuseIntensity, AmbientColor, AmbientIntensity, true);
            }
            base.Draw(gameTime);
        }

        private void AddBox(Vector3 position, Vector3 size, Vector3 rotation, string textureName, bool goal)
        {
            Texture2D texture = Game.Content.Load<Texture2D>(textureName);
            TelredorBox box = new TelredorBox(Game, size, position);
            box.Initialize(position, size, rotation, ref texture);
            box.TextureName = textureName;
            box.Goal = goal;
            box.BoundingBox = new BoundingBox(position - size * 0.5f, position + size * 0.5f);
            m_boxes.Add(box);
        }

        private void AddPowerup(Vector3 position, PowerupType type)
        {
            PhysicalPowerup powerup = new PhysicalPowerup(Game);
            powerup.Initialize(position, PowerupScale, type);
            m_powerUps.Add(powerup);
        }

        /// <summary>A fresh press of the key.</summary>
        private bool Pressed(Keys key)
        {
            return keyboardStateCurrent.IsKeyDown(key) && keyboardStatePrevious.IsKeyUp(key);
        }

        /// <summary>A fresh press of the key or of the active player's button.</summary>
        private bool Pressed(Keys key, Buttons button)
        {
            return Pressed(key) || (gamePadStateCurrent.IsButtonDown(button) && gamePadStatePrevious.IsButtonUp(button));
        }

        private StorageContainer OpenContainer()
        {
            StorageDevice device = ((GameCore)Game).m_storageDevice;
            IAsyncResult result = device.BeginOpenContainer("RollingHotBalls", null, null);
            result.AsyncWaitHandle.WaitOne();
            StorageContainer container = device.EndOpenContainer(result);
            result.AsyncWaitHandle.Close();
            return container;
        }

        private static T Read<T>(Stream stream)
        {
            return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        /// <summary>Replaces the file with the value, as the level editor select writes levels.</summary>
        private static void Write<T>(StorageContainer container, string filename, T value)
        {
            if (container.FileExists(filename))
                container.DeleteFile(filename);
            using (Stream stream = container.CreateFile(filename))
                new XmlSerializer(typeof(T)).Serialize(stream, value);
        }
    }
}
