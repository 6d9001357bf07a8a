/*
 * Runs the title menu. Each update reads four gamepads and the keyboard, moves a selection index
 * on new up or down presses, starts and polls a storage-device selector, and acts on a new A or
 * Enter press by changing scene, exiting or opening the marketplace. Previous input states are
 * stored at the end of Update, so every press test compares this update with the last one. Draw
 * lists the items at fixed fractions of the title-safe area and colours the chosen one with a
 * pulsing colour. OnEnter raises an entry flag that blocks selection until the confirm inputs are
 * released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

using Rolling_Thunder.Sprites;



namespace Rolling_Thunder.Scenes
{
	public class StartScene : Scene
	{
		/// <summary>
		/// Animated cursor placed beside the selected item; its frames are cut from one horizontal
		/// strip texture.
		/// </summary>
		private FrameAnimation m_cursor;

		KeyboardState keyboardStateCurrent;
		KeyboardState keyboardStatePrevious;
		/// <summary>
		/// Slots 0 to 3 map to PlayerIndex One to Four; the current and previous lists must keep
		/// the same length because Update indexes both with one loop counter.
		/// </summary>
		List<GamePadState> m_currentGamePadStates;
		List<GamePadState> m_previousGamePadStates;


		Sprite background;

		bool videoStopped;
		bool firstTime = true;

		/// <summary>
		/// Menu index: 0 Roll out, 1 Instructions, 2 Credits, 3 Quit, 4 Buy full game, which can be
		/// reached only in trial mode.
		/// </summary>
		int m_selection;

		int selectedSlogan;

		SpriteFont fancyFont;
		SpriteFont font50;
		SpriteFont font30;

		List<string> slogans;


		/// <summary>
		/// Red stays full while the green channel moves by 5 each update, so the highlighted item
		/// shades between red and yellow.
		/// </summary>
		Color m_selectionColor;
		bool pulsatingUp = false;

		/// <summary>
		/// Handle of the pending storage selector; null means none has been started, and choosing
		/// Roll out clears it so the selector can be shown again.
		/// </summary>
		IAsyncResult result;

		public StartScene(Game game)
			: base(game)
		{
			// Add amount of controllers that are connected
			m_currentGamePadStates = new List<GamePadState>();
			m_previousGamePadStates = new List<GamePadState>();

			// For each player...
			m_currentGamePadStates.Add(new GamePadState());
			m_currentGamePadStates.Add(new GamePadState());
			m_currentGamePadStates.Add(new GamePadState());
			m_currentGamePadStates.Add(new GamePadState());

			m_previousGamePadStates.Add(new GamePadState());
			m_previousGamePadStates.Add(new GamePadState());
			m_previousGamePadStates.Add(new GamePadState());
			m_previousGamePadStates.Add(new GamePadState());

			// Create slogan text list.
			slogans = new List<string>();
		}


		public override void Initialize()
		{
			SpriteBatch spriteBatch = SpriteBatch;

			Texture2D cursorTexture = Game.Content.Load<Texture2D>("sprites/cursor");
			m_cursor = new FrameAnimation(Game);
			m_cursor.Initialize(ref cursorTexture, ref spriteBatch);
			// Update overwrites this position every frame from the title-safe area and the
			// selection.
			m_cursor.Transform.Position = new Vector2(100.0f, 500.0f);
			m_cursor.FrameDelay = 50;
			int i;
			// The strip holds square frames whose side is the texture height, so the frame count
			// is width divided by height; a 256 by 32 texture adds 8 rectangles starting at x = 0,
			// 32, ..., 224, and integer division drops any partial frame at the right edge.
			for (i = 0; i < cursorTexture.Width / cursorTexture.Height; i++)
			{
				m_cursor.Frames.Add(new Rectangle(cursorTexture.Height * i, 0, cursorTexture.Height, cursorTexture.Height));
			}


			Texture2D backgroundTexture = Game.Content.Load<Texture2D>("backgrounds/title");
			background = new Sprite(Game);
			background.Initialize(ref backgroundTexture, ref spriteBatch);
			background.Transform.Depth = 1.0f;
			// Draw resets the position and hot spot to zero and rescales the sprite every frame,
			// so these values only hold until the first draw.
			background.Transform.Position = new Vector2(640.0f, 360.0f);

			fancyFont = Game.Content.Load<SpriteFont>("fonts/fancyfont");
			font50 = Game.Content.Load<SpriteFont>("fonts/font50");
			font30 = Game.Content.Load<SpriteFont>("fonts/font30");

			m_selectionColor = Color.Red;

			base.Initialize();

			slogans.Add("Why WOULDN'T you want him to marry your daughter?");
			slogans.Add("He's not much to look at, but his kill/death ratio is THROUGH THE ROOF!");
			slogans.Add("You a cop? You have to tell him if you're a cop.");
			slogans.Add("Strong as a house, dumb as a brick.");
			slogans.Add("\"Hey, you kids wanna see a dead body?\"");
			slogans.Add("\"DID I EVER TELL YOU BROTHERRRRRR, ABOUT THE TIME I PULLED A SEVEN-DIMENSIONAL IDENTITY MATRIX FROM THE TOP ROPE?!\"");

			// Seeded from the current tick count, so the chosen index, 0 to 5 for the six slogans,
			// depends on the start-up time.
			System.Random random = new System.Random(DateTime.Now.Ticks.GetHashCode());
			selectedSlogan = random.Next(0, slogans.Count);
		}


		public override void Update(GameTime gameTime)
		{
			// Load scene manager...
			SceneManager sceneManager = (SceneManager)Game.Services.GetService(typeof(SceneManager));

			// GAMEPAD ONLY!  Set the states for each input...
			m_currentGamePadStates[0] = GamePad.GetState(PlayerIndex.One);
			m_currentGamePadStates[1] = GamePad.GetState(PlayerIndex.Two);
			m_currentGamePadStates[2] = GamePad.GetState(PlayerIndex.Three);
			m_currentGamePadStates[3] = GamePad.GetState(PlayerIndex.Four);


			// Set current keyboard state...
			keyboardStateCurrent = Keyboard.GetState();

			// Selection handling and the storage selector below run only while this is true; it is
			// set true at the start of every update.
			videoStopped = true;

			// Check input for each player...
			for (int i = 0; i < m_currentGamePadStates.Count; i++ )
			{

				// Check for start button use...
				if (m_currentGamePadStates[i].Buttons.Start == ButtonState.Pressed && m_previousGamePadStates[i].Buttons.Start != ButtonState.Pressed)
				{
					videoStopped = true;
				}


				// Check for down input on the dpad or analog stick...
				if ((m_currentGamePadStates[i].DPad.Down == ButtonState.Pressed && m_previousGamePadStates[i].DPad.Down != ButtonState.Pressed) ||
					(m_currentGamePadStates[i].ThumbSticks.Left.Y < -0.25f && m_previousGamePadStates[i].ThumbSticks.Left.Y > -0.25f))
				{
					// If its trial mode, use each option...
					if (Guide.IsTrialMode)
					{
						// Only a new press counts: the D-pad must go from released to pressed, or
						// the stick's Y must cross -0.25 downward, so a held direction moves once.
						// Trial mode adds the Buy item, so the last index is 4 rather than 3, and
						// the index stops there instead of wrapping. Each pad is tested on its
						// own, so two pads pushed in the same update move two steps.
						if (m_selection < 4)
						{
							m_selection += 1;
						}

					}
					else
					{
						// See if they are at the max...
						if (m_selection < 3)
						{
							m_selection += 1;
						}

					}


				}
				// Check for up input on the dpad or analog stick...
				else if ((m_currentGamePadStates[i].DPad.Up == ButtonState.Pressed && m_previousGamePadStates[i].DPad.Up != ButtonState.Pressed) ||
					(m_currentGamePadStates[i].ThumbSticks.Left.Y > 0.25f && m_previousGamePadStates[i].ThumbSticks.Left.Y < 0.25f))
				{
					// Up stops at 0; the stick must cross +0.25 upward, mirroring the down test.
					if (m_selection > 0)
					{
						m_selection -= 1;
					}

				}


			}


			// Records whether this update began the selector, so the catch block only ends a
			// selector started in this same pass.
			bool startStorageSelection = false;

			try
			{
				// Show the storage selector only once while no device is chosen and the guide is hidden...
				if (videoStopped && (Game as GameCore).m_storageDevice == null && !Guide.IsVisible && result == null)
				{
					startStorageSelection = true;

					// The selector is shown for the controller whose number the game's active
					// player holds, cast to PlayerIndex.
					result = StorageDevice.BeginShowSelector((PlayerIndex)((GameCore)Game).m_activePlayer.number, null, null);
				}

				// Polled every update: once the asynchronous selector completes, EndShowSelector
				// returns the chosen device, which is stored on the game and, through the null
				// test above, stops further selectors.
				if ((Game as GameCore).m_storageDevice == null && result != null && result.IsCompleted)
				{
					(Game as GameCore).m_storageDevice = StorageDevice.EndShowSelector(result);
				}
			}
			catch
			{
				// If anything above throws after this pass began the selector, EndShowSelector is
				// called on its handle to close it.
				if (startStorageSelection && result != null)
				{
					StorageDevice.EndShowSelector(result);
				}
			}


			// KeyBoard stuff under here..


			// Down
			if (keyboardStateCurrent.IsKeyDown(Keys.Down) && !keyboardStatePrevious.IsKeyDown(Keys.Down))
			{
				// The keyboard uses the same limits as the gamepads, 3 or 4 in trial mode; Down
				// wins when both keys are newly pressed.
				if (m_selection < (Guide.IsTrialMode ? 4 : 3))
				{
					m_selection += 1;
				}
			}

			// Up
			else if (keyboardStateCurrent.IsKeyDown(Keys.Up) && !keyboardStatePrevious.IsKeyDown(Keys.Up))
			{
				if (m_selection > 0)
				{
					m_selection -= 1;
				}
			}


			Rectangle viewport;

			#region Set cursor position
			// Set cursor position to between button selections...
			viewport = GraphicsDevice.Viewport.TitleSafeArea;
			// Example: with a 1280 by 720 title-safe area at the origin, selection 2 and a
			// 64-pixel cursor at scale 1, the position is (128, 216 + 144 + 32) = (128, 392). The
			// 0.3 plus 0.1 per step matches the text rows drawn in Draw.
			m_cursor.Transform.Position = new Vector2(viewport.X + (viewport.Width * 0.1f), viewport.Y + (viewport.Height * 0.3f) + (viewport.Height * 0.1f * m_selection) + (m_cursor.Texture.Height * m_cursor.Transform.Scale.Y * 0.5f));
			#endregion

			// Check for enter or A press to select something...
			// The entry flag clears only once Enter is up and the active player's A is released,
			// so a press still held from the previous scene does not pick an item.
			if (!keyboardStateCurrent.IsKeyDown(Keys.Enter))
			{
				// Only the active player's pad is checked; A on any other pad does not clear the
				// flag.
				if (m_currentGamePadStates[((GameCore)Game).m_activePlayer.number].Buttons.A == ButtonState.Released)
				{
					m_justEntered = false;
				}
			}

			// Each pass handles one pad, and pass 0 also stands for the keyboard.
			for (int i = 0; i < m_currentGamePadStates.Count; i++)
			{
				// Enter is tested as held, through a fresh Keyboard.GetState call, and only in
				// pass 0; when it matches, the switch runs for player index 0 without looking at
				// pad 0's buttons.
				if (videoStopped)
				{
					// Use keyboard instead of gamepad...

					// Keyboard will always be player 1, so it is taken in the first pass only...
					if (Keyboard.GetState().IsKeyDown(Keys.Enter) && !m_justEntered && i == 0)
					{
						// ignore which player this is for if its keyboard...
					}
					// Not using keyboard so use gamepads...
					else
					{
						// A pad acts only on a new A press, pressed now and released last update,
						// and only while the entry flag is clear; otherwise continue moves to the
						// next pad.
						if (m_currentGamePadStates[i].Buttons.A != ButtonState.Pressed || 
							m_previousGamePadStates[i].Buttons.A != ButtonState.Released || m_justEntered)
						{
							continue;
						}
					}


					// Find the selection made by player #i if using gamepad or player 1 if using keyboard...

					switch (m_selection)
					{
						// New game
						case 0:

							// Reset the selector so it shows again if no storage device was chosen...
							result = null;

							// Storage device not decided...
							if ((Game as GameCore).m_storageDevice == null)
							{
								// Without a storage device nothing starts; continue moves to the
								// next pad, and because result was cleared above, the selector is
								// shown again on the next update.
								continue;
							}

							twoPlayers = false;

							(sceneManager.Scenes[1] as GameScene).editMode = false;
							// Scene 1 is cast to GameScene and taken out of edit mode before the
							// change to level select; the pad index that chose the item is then
							// stored as the active player's number, with the keyboard counting as
							// index 0.
							sceneManager.ChangeScene(SceneManager.GameScenes.LevelSelect);

							((ActivePlayer)Game.Services.GetService(typeof(ActivePlayer))).number = i;
							break;

						// Instructions...
						case 1:
							sceneManager.ChangeScene(SceneManager.GameScenes.Instructions);
							break;

						// Credits...
						case 2:
							sceneManager.ChangeScene(SceneManager.GameScenes.Credits);
							break;

						// Quit...
						case 3:
							Game.Exit();
							break;

						// Buy...
						case 4:

							// Make sure player made selection that is signed in with Xbox Live...
							bool signedInPlayer = false;
							// k keeps the index of the signed-in gamer on pad i and stays -1 when
							// none matches.
							int k = -1;
							for (int j = 0; j < Gamer.SignedInGamers.Count; j++)
							{
								// Make sure they signed in with the player they made selection with...
								if (Gamer.SignedInGamers[j].PlayerIndex == (PlayerIndex)i)
								{
									signedInPlayer = true;
									k = j;
								}
							}


							// If they aren't signed in, show error message
							if (signedInPlayer == false || Gamer.SignedInGamers[k].Privileges.AllowPurchaseContent == false)
							{
								// Reached when no gamer is signed in on pad i, where the || stops
								// before indexing with k = -1, or when that gamer may not buy
								// content; the box offers two buttons with the first focused, and
								// its result is not read.
								List<string> bufferButtons = new List<string>();
								bufferButtons.Add("Alright, alright! Geez...");
								bufferButtons.Add("That's what SHE said!");

								Guide.BeginShowMessageBox("Slow down there, buddy!", "You need to be signed in with an Xbox-live enabled gamertag in order to buy stuff off of the marketplace!\r\n\r\nOh, and if you ARE signed in with one of those, make sure you use the controller you signed in with!",
									bufferButtons, 0, MessageBoxIcon.Alert, null, null);
							}
							// Otherwise show marketplace and allow to purchase...
							else if (Gamer.SignedInGamers[k].Privileges.AllowPurchaseContent == true)
							{
								// Opens the marketplace for the pad that made the choice.
								Guide.ShowMarketplace((PlayerIndex)i);
							}



							break;
					}

				}




			}


			// Pulsating red...
			if (pulsatingUp)
			{
				// Green rises by 5 while pulsatingUp is set and falls by 5 otherwise.
				m_selectionColor.G += 5;
			}
			else
			{
				m_selectionColor.G -= 5;
			}

			// The direction flips when green drops below 100 or reaches 255.
			if (m_selectionColor.G < 100)
			{
				pulsatingUp = true;
			}
			else if (m_selectionColor.G >= 255)
			{
				pulsatingUp = false;
			}

			// Buffer key state...
			keyboardStatePrevious = keyboardStateCurrent;


			// Buffer gamepad states...
			m_previousGamePadStates[0] = m_currentGamePadStates[0];
			// Stored after all input checks, so the next update's edge tests compare against this
			// update.
			m_previousGamePadStates[1] = m_currentGamePadStates[1];
			m_previousGamePadStates[2] = m_currentGamePadStates[2];
			m_previousGamePadStates[3] = m_currentGamePadStates[3];

			base.Update(gameTime);
		}


		public override void Draw(GameTime gameTime)
		{


			Rectangle titleSafeRect;

			// ***************************************************************************
			// Calc scale for cursor...
			// ***************************************************************************
			Viewport viewPort = GraphicsDevice.Viewport;
			titleSafeRect = viewPort.TitleSafeArea;
			// Cursor scale is the title-safe size divided by the background size; a 1152 by 648
			// safe area over a 1280 by 720 background gives 0.9 by 0.9.
			Vector2 scale = new Vector2((float)titleSafeRect.Width / (float)(background.Texture.Width), (float)titleSafeRect.Height / (float)(background.Texture.Height));


			GraphicsDevice.Clear(Color.Black);

			// Back to front, so the background at depth 1 lies under the text at depth 0.
			SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

			// Set every frame before base.Draw; Update also reads this scale to centre the cursor
			// on a row, so it uses the value from the previous draw.
			m_cursor.Transform.Scale = scale;

			// Draw all sprites...
			base.Draw(gameTime);

			// Draw background...


			background.SourceRectangleHotSpot = Vector2.Zero;
			background.Transform.Position = Vector2.Zero;
			// Stretched to the full viewport rather than the safe area and anchored at its
			// top-left by the zero hot spot and position; a 640 by 360 texture on a 1280 by 720
			// viewport gets scale 2.
			background.Transform.Scale = new Vector2((float)GraphicsDevice.Viewport.Width / (float)(background.Texture.Width), (float)GraphicsDevice.Viewport.Height / (float)(background.Texture.Height));


			background.Draw(gameTime);





			// HighDef picks the font loaded as font50, otherwise font30; rows sit at 15% of the
			// safe width and from 30% to 70% of its height in steps of 10%, and the row equal to
			// m_selection uses the pulsing colour.
			if (((GameCore)Game).HighDef)
			{
				if (m_selection == 0)
				{
					SpriteBatch.DrawString(font50, "Roll out", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.3f)), m_selectionColor);
				}
				else
				{
					SpriteBatch.DrawString(font50, "Roll out", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.3f)), Color.White);
				}

				if (m_selection == 1)
				{
					SpriteBatch.DrawString(font50, "Instructions", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.4f)), m_selectionColor);
				}
				else
				{
					SpriteBatch.DrawString(font50, "Instructions", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.4f)), Color.White);
				}

				if (m_selection == 2)
				{
					SpriteBatch.DrawString(font50, "Credits", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.5f)), m_selectionColor);
				}
				else
				{
					SpriteBatch.DrawString(font50, "Credits", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.5f)), Color.White);
				}

				if (m_selection == 3)
				{
					SpriteBatch.DrawString(font50, "Quit", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.6f)), m_selectionColor);
				}
				else
				{
					SpriteBatch.DrawString(font50, "Quit", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.6f)), Color.White);
				}


				// The buy row is drawn only in trial mode, matching the index 4 that Update allows
				// only then.
				if (Guide.IsTrialMode)
				{
					if (m_selection == 4)
					{
						SpriteBatch.DrawString(font50, "Buy full game", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.7f)), m_selectionColor);
					}
					else
					{
						SpriteBatch.DrawString(font50, "Buy full game", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.7f)), Color.White);
					}
				}

			}

			else
			{
				if (m_selection == 0)
				{
					SpriteBatch.DrawString(font30, "Roll out", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.3f)), m_selectionColor);
				}
				else
				{
					SpriteBatch.DrawString(font30, "Roll out", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.3f)), Color.White);
				}

				if (m_selection == 1)
				{
					SpriteBatch.DrawString(font30, "Instructions", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.4f)), m_selectionColor);
				}
				else
				{
					SpriteBatch.DrawString(font30, "Instructions", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.4f)), Color.White);
				}

				if (m_selection == 2)
				{
					SpriteBatch.DrawString(font30, "Credits", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.5f)), m_selectionColor);
				}
				else
				{
					SpriteBatch.DrawString(font30, "Credits", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.5f)), Color.White);
				}

				if (m_selection == 3)
				{
					SpriteBatch.DrawString(font30, "Quit", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.6f)), m_selectionColor);
				}
				else
				{
					SpriteBatch.DrawString(font30, "Quit", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.6f)), Color.White);
				}


				if (Guide.IsTrialMode)
				{
					if (m_selection == 4)
					{
						SpriteBatch.DrawString(font30, "Buy full game", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.7f)), m_selectionColor);
					}
					else
					{
						SpriteBatch.DrawString(font30, "Buy full game", new Vector2(titleSafeRect.X + (titleSafeRect.Width * 0.15f), titleSafeRect.Y + (titleSafeRect.Height * 0.7f)), Color.White);
					}
				}
			}

			// Submits the batch opened above, with sprites sorted back to front.
			SpriteBatch.End();


		}

		public override void OnEnter()
		{
			// Set on every entry, so selection stays blocked until the release check in Update
			// clears it.
			m_justEntered = true;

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
