using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using DeadEnd.RoadGenerator;
using DeadEnd.RoadEngine;
using DeadEnd.SoundEngine;
using DeadEnd.GameState;
using DeadEnd.OSSpecific;

using Android.Content;
using Android.Net;			// User feedback

using Android.App;

namespace DeadEnd
{
	public enum GameScreen
	{
		MainMenu = 0,
		SplashLoading = 1,
		Gameplay = 2,
		GameOver = 3,
		Garage = 4,
		About = 5,
		Pause = 6,
		Audio = 7,
		Control = 8,
		Highscore = 9,
		Ending = 10,
	}
	
	/// <summary>
	/// This is the main type for your game
	/// </summary>
	public class DeadEndGame : Microsoft.Xna.Framework.Game
	{
		public static bool IsFullGame = false;
		
		GraphicsDeviceManager graphics;
		SpriteBatch spriteBatch;
        Engine engine;
        Texture2D pauseTexture;
        
        GameScreen currentScreen = GameScreen.SplashLoading;
        float pauseStep = 0.5f;
        float currentPauseStep;
		int pauseTextureId;
		
		float pauseBorderTime = 0.25f;
        float currentPauseBorderTime;
        bool pauseRemoveBorder = false;
		
		// Loading
		bool hasRequestedLoading;
		bool hasSkippedFirstFrame;
		bool hasFinishedLoading;
		float minimumSplashDuration = 4f;
		float currentSplashDuration;
        Texture2D splashLogoTexture;
		bool isFadingOut;
        float splashFadeOutTime = 1f;
        float currentSplashFadeOutTime = 0f;
        
        Texture2D fullgameTexture;
        Texture2D inappTexture;

        // Main menu
        Texture2D mainMenuTexture;   
        float blackBorderRemovalTime = 0.5f;
        bool removingBlackBorder;
        float currentBlackBorderRemovalTime;
        float currentStartButtonTime;
        int startButtonIcon;
        
        // UI
        Texture2D opaqueWhiteTexture;
        
        // About
        Texture2D aboutTexture;
		int aboutState = 0;
		
		// ------------------------
		// Input Variables
		// ------------------------
		// Touch
		bool touchTap;
		Vector2 touchPosition;
        GamePadState gamePadState;
        GamePadState previousGamePadState;
        KeyboardState keyboardState;
        KeyboardState previousKeyboardState;
        bool okButton;
        bool cancelButton;
        bool startButton;
        bool upButton;
        bool downButton;
        bool leftButton;
        bool rightButton;
        int selectedMainMenuItem;
        
		// Garage
		Texture2D garagePinupTexture;
        Texture2D iconsTexture;
        
        SpriteFont hudFont;
        SpriteFont menuFont;

        bool justPurchased = false;
        bool cold = false;
        float menuOffset;

        bool exit;

        float currentGarageFadeTime;
        float garageFadeTime = 0.5f;

        float currentMenuDropTime;
        float menuDropTime = 0.5f;

        bool garageFadeOut;
        bool menuDropOut;

        float offsetDropStart;
        
        int selectedUpgradeItem = -1;
        int[] iconID = new int[]{0, 1, 3, 5, 7, 2};
        
		// Garage tutorial
        float currentGameoverBorderTime;

        float currentGameoverFadeTime;
        float distanceToDisplay;

        uint scoreToDisplay;
        uint killToDisplay;
        uint comboToDisplay;

        bool gameoverFadeOut;
        bool gameoverBorderOut;

        float gameoverBorderTime = 2.0f;
        float gameoverFadeTime = 0.5f;

        GameScreen requestScreen;

        float currentSharedFadeTime;
        float sharedFadeTime = 0.5f;
        bool sharedFadeOut = false;

        Color blackBorderColor = new Color(39, 17, 25);
        Color menuBackgroundColor = new Color(254, 255, 230);
        Color item1Color = new Color(65, 12, 12);
        Color item2Color = new Color(41, 13, 24);
        Color itemSelectedColor = new Color(87, 17, 3);
        Color itemBackgroundColor = new Color(224, 221, 193);

        System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
		// ------------------------

		Texture2D vignettingTexture;
		
		Texture2D dinerTexture;
		
        Texture2D missionMenuTexture;
        Texture2D missionTexture;
        int currentMissionPage = 0;
        
		ScreenShakeManager cashShakeManager;
		
		// Highscores
		
		Texture2D audiobgTexture;
		Texture2D audiobuttonsTexture;
		
		Texture2D controlTexture;
		
		Texture2D gameoverTexture;
		
		Texture2D tutoBoostersTexture;
		Texture2D tutoSlowmoTexture;
		Texture2D tutoWipersTexture;
		Texture2D tutoHowToPlayTexture;
		Texture2D tutoMissionGarageTexture;
		
		float tutoAppearTime = 0.5f;
        float currentTutoAppearTime;
        bool tutoClosed;
        
        int[] upgradeItemOrder = new int[]{0, 1, 5, 2, 3, 4};
        
        int tutorialToShow = -1;
        int tutorialMenuIndex = -1;
        
        bool tutoDisplayFromStart;
        
        bool displayKeyboard;
        
		Ending ending;

		float triggerDZ = 0.35f;

		public DeadEndGame()
		{
			graphics = new GraphicsDeviceManager(this);
			
			Content.RootDirectory = "Content";
		}
		
		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize()
		{
			GraphicsDevice.DeviceReset += OnDeviceReset;
			
			graphics.IsFullScreen = true;
			
			graphics.PreferMultiSampling = false;
			graphics.SynchronizeWithVerticalRetrace = false;
			
			graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
			
			GameSettings.ORIENTATION_LOCKED = graphics.SupportedOrientations;
			
			graphics.ApplyChanges();
			
			TouchPanel.EnabledGestures = GestureType.Tap | GestureType.FreeDrag;
			
			// Screen shake manager
			cashShakeManager = new ScreenShakeManager(GraphicsDevice.Viewport.Bounds.Height / 1080f);
			
            gamePadState = GamePad.GetState(PlayerIndex.One);
            keyboardState = Keyboard.GetState();
            previousGamePadState = gamePadState;
            previousKeyboardState = keyboardState;
			
			base.Initialize();
		}

		/// <summary>
		/// LoadContent will be called once per game and is the place to load
		/// all of your content.
		/// </summary>
		protected override void LoadContent()
		{
			// Create a new SpriteBatch, which can be used to draw textures.
			spriteBatch = new SpriteBatch(GraphicsDevice);
			
			opaqueWhiteTexture = Content.Load<Texture2D>("UI/opaqueWhite");
			splashLogoTexture = Content.Load<Texture2D>("UI/splashLogo");
			
			hudFont = Content.Load<SpriteFont>("Fonts/hudFont");
			
			vignettingTexture = Content.Load<Texture2D>("Gfx/vignetting");
			
			SoundManager.PreLoad(Content);
			SoundManager.PlayMusic_MainMenu();
		}
		
		private void LoadEngine()
		{
			// Sound Manager
			SoundManager.Load(Content, Microsoft.Xna.Framework.Game.Activity);

			// Road Engine
			engine = new Engine( spriteBatch, GraphicsDevice.Viewport, Content, GraphicsDevice, PlayerIndex.One);
			
			engine.Road = Generator.GetNewRoad();
			
			pauseTexture = Content.Load<Texture2D>("UI/pause0");
			mainMenuTexture = Content.Load<Texture2D>("UI/mainMenu");
			aboutTexture = Content.Load<Texture2D>("UI/about");
			garagePinupTexture = Content.Load<Texture2D>("UI/garage1");
			audiobgTexture = Content.Load<Texture2D>("UI/audiobg");
			audiobuttonsTexture = Content.Load<Texture2D>("UI/audiobuttons");
			iconsTexture = Content.Load<Texture2D>("UI/icons");
			menuFont = Content.Load<SpriteFont>("Fonts/menuFont");
			
			controlTexture = Content.Load<Texture2D>("UI/control");
			
			gameoverTexture = Content.Load<Texture2D>("UI/gameover");
			
			dinerTexture = Content.Load<Texture2D>("UI/diner");
			
			missionMenuTexture = Content.Load<Texture2D>("UI/missionMenu");
			missionTexture = Content.Load<Texture2D>("UI/mission");
			
			tutoBoostersTexture = Content.Load<Texture2D>("Tuto/tutoBoosters");
			tutoSlowmoTexture = Content.Load<Texture2D>("Tuto/tutoSlowmo");
			tutoWipersTexture = Content.Load<Texture2D>("Tuto/tutoWipers");
			tutoMissionGarageTexture = Content.Load<Texture2D>("Tuto/tutoMissionGarage");
			tutoHowToPlayTexture = Content.Load<Texture2D>("Tuto/tutoHowToPlay");
			
			fullgameTexture = Content.Load<Texture2D>("UI/fullgame");
			inappTexture = Content.Load<Texture2D>("UI/inapp");
			
			// Ending
			ending = new Ending(Content, GraphicsDevice);
			
			// In-app purchase
			PurchaseManager.Initialize();
			IsFullGame = PurchaseManager.HasPurchased();
			
			// Ready to play
			hasFinishedLoading = true;
		}

		/// <summary>
		/// UnloadContent will be called once per game and is the place to unload
		/// all content.
		/// </summary>
		protected override void UnloadContent()
		{
			engine.UnloadContent();
			
			SoundManager.Dispose();
		}
		
		private void StartGame()
		{
			engine.Start();
		}
		
		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update(GameTime gameTime)
		{
			if(currentScreen != GameScreen.Gameplay)
			{
				UpdateTouch();
		        gamePadState = GamePad.GetState(PlayerIndex.One);
		        keyboardState = Keyboard.GetState();
		        UpdateInputs();
		        
		        cashShakeManager.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
			}
				
			if(currentScreen == GameScreen.MainMenu)
			{
				engine.Update(gameTime);
				
				currentStartButtonTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
				if(currentStartButtonTime >= 1f)
				{
					currentStartButtonTime -= 1f;
					
					startButtonIcon++;
					startButtonIcon %= 2;
				}
				
				if(removingBlackBorder)
				{
					currentBlackBorderRemovalTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
					
					if(currentBlackBorderRemovalTime >= blackBorderRemovalTime)
					{
						currentBlackBorderRemovalTime = 0f;
						
						removingBlackBorder = false;
						currentScreen = GameScreen.Gameplay;
					}
				}
				else
				{
					if(cancelButton)
					{
						if(tutorialMenuIndex == -1)
							Exit();
						else
						{
							tutoClosed = true;
							PlayerStats.SaveStats();
					       	
					#if DISABLE_SOUND
							SoundManager.PlaySfx_Wilhelm();
					#else
							SoundManager.PlaySfx_Click();
					#endif
							if(tutoDisplayFromStart)
							{
								tutoDisplayFromStart = false;
								startButton = false;
								StartGame();
								removingBlackBorder = true;
								graphics.SupportedOrientations = Window.CurrentOrientation;
					        	GameSettings.ORIENTATION_LOCKED = Window.CurrentOrientation;
							}
						}
					}
					else if(startButton)
					{
						if(PlayerStats.HasSeenTutorial == false)
						{
							PlayerStats.HasSeenTutorial = true;
							tutoDisplayFromStart = true;
							currentTutoAppearTime = 0f;
							tutorialMenuIndex = 0;
					#if DISABLE_SOUND
							SoundManager.PlaySfx_Wilhelm();
					#else
							SoundManager.PlaySfx_Click();
					#endif
						}
						else
						{
							startButton = false;
							StartGame();
							removingBlackBorder = true;
							graphics.SupportedOrientations = Window.CurrentOrientation;
				        	GameSettings.ORIENTATION_LOCKED = Window.CurrentOrientation;
						}
					}
					else if(upButton)
					{
						upButton = false;
							
					#if DISABLE_SOUND
							SoundManager.PlaySfx_Wilhelm();
					#else
							SoundManager.PlaySfx_Click();
					#endif
						
						selectedMainMenuItem--;
						
						if(selectedMainMenuItem == -1)
							selectedMainMenuItem = 5;
					}
					else if(downButton)
					{
						downButton = false;
		
					#if DISABLE_SOUND
							SoundManager.PlaySfx_Wilhelm();
					#else
							SoundManager.PlaySfx_Click();
					#endif
						
						selectedMainMenuItem++;
						selectedMainMenuItem %= 6;
					}
					else if(okButton)
					{
						okButton = false;
						
						if(selectedMainMenuItem == 5)
						{
							SoundManager.PlaySfx_Click();
							currentScreen = GameScreen.About;
						}
						else if(selectedMainMenuItem == 0)
						{
							SoundManager.PlaySfx_Click();
							currentMissionPage = 0;
							currentScreen = GameScreen.Highscore;
						}
						else if(selectedMainMenuItem == 1)
						{
							SoundManager.PlaySfx_Click();
					        menuOffset = -(GraphicsDevice.Viewport.Bounds.Height * 0.215f) * iconID.Length + 10;
							currentScreen = GameScreen.Garage;
							requestScreen = GameScreen.MainMenu;
						}
						else if(selectedMainMenuItem == 2)
						{
							SoundManager.PlaySfx_Click();
							currentScreen = GameScreen.Audio;
						}
						else if(selectedMainMenuItem == 3)
						{
							SoundManager.PlaySfx_Click();
							currentScreen = GameScreen.Control;
						}
						else if(selectedMainMenuItem == 4)
						{
							Exit();
						}
					}
					
					float splitPercentageLeft = (float)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width
							- GraphicsDevice.Viewport.Bounds.Height) / (float)(GraphicsDevice.Viewport.Bounds.X
							 + GraphicsDevice.Viewport.Bounds.Width);
					
			        // UI Touch
			        if(touchTap)
			        {
			        	touchTap = false;
			        	
			        	// Start
			        	if(tutorialMenuIndex == -1
			        	&& touchPosition.X >= 0.25f
			        	&& touchPosition.X < 0.75f
			        	&& touchPosition.Y >= 0.5f
			        	&& touchPosition.Y < 0.75f)
			        	{
							if(PlayerStats.HasSeenTutorial == false)
							{
								PlayerStats.HasSeenTutorial = true;
								tutoDisplayFromStart = true;
								currentTutoAppearTime = 0f;
								tutorialMenuIndex = 0;
				#if DISABLE_SOUND
							SoundManager.PlaySfx_Wilhelm();
				#else
							SoundManager.PlaySfx_Click();
				#endif
							}
							else
							{
								startButton = false;
								StartGame();
								removingBlackBorder = true;
								graphics.SupportedOrientations = Window.CurrentOrientation;
					        	GameSettings.ORIENTATION_LOCKED = Window.CurrentOrientation;
							}
			        	}
			        	// Audio
			        	else if(tutorialMenuIndex == -1
			        	&& touchPosition.X <= 0.1f
			        	&& touchPosition.Y < 0.2f)
			        	{
					        SoundManager.PlaySfx_Click();
			        		currentScreen = GameScreen.Audio;
			        	}
			        	// Control
			        	else if(tutorialMenuIndex == -1
			        	&& touchPosition.X <= (float)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width
							- GraphicsDevice.Viewport.Bounds.Height) / (float)(GraphicsDevice.Viewport.Bounds.X
							 + GraphicsDevice.Viewport.Bounds.Width) && touchPosition.Y < 0.2f)
			        	{
					        SoundManager.PlaySfx_Click();
			        		currentScreen = GameScreen.Control;
			        	}
			        	// Highscore
			        	else if(tutorialMenuIndex == -1
			        	&& touchPosition.X >= splitPercentageLeft
			        	&& touchPosition.Y < 0.19f)
			        	{
			        		SoundManager.PlaySfx_Click();
					        currentMissionPage = 0;
			        		currentScreen = GameScreen.Highscore;
			        	}
			        	// Garage
			        	else if(tutorialMenuIndex == -1
						&& touchPosition.X >= (float)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width
							- GraphicsDevice.Viewport.Bounds.Height) / (float)(GraphicsDevice.Viewport.Bounds.X
							 + GraphicsDevice.Viewport.Bounds.Width) && touchPosition.Y >= 0.19f && touchPosition.Y < 0.43f)
			        	{
					        SoundManager.PlaySfx_Click();
					        menuOffset = -(GraphicsDevice.Viewport.Bounds.Height * 0.215f) * iconID.Length + 10;
			        		currentScreen = GameScreen.Garage;
			        		requestScreen = GameScreen.MainMenu;
			        	}
			        	// In-app
			        	else if(tutorialMenuIndex == -1 && !IsFullGame && touchPosition.Y >= 0.85f
			        	&& touchPosition.X >= 0.25f && touchPosition.X < 0.75f)
			        	{
							SoundManager.PlaySfx_Click();
							PurchaseManager.RequestPurchase();
			        	}
			        	// Social
			        	else if(tutorialMenuIndex == -1 && touchPosition.Y >= 0.85f
			        	&& touchPosition.X < 0.9f * (GraphicsDevice.Viewport.Bounds.Width / GraphicsDevice.Viewport.Bounds.Height)
			        	&& touchPosition.X > 0.5f)
			        	{
							SoundManager.PlaySfx_Click();
							currentScreen = GameScreen.About;
			        	}
		        		// Tuto
		        		else if(tutorialMenuIndex == -1 && touchPosition.Y >= 0.8f && touchPosition.X <= 0.2f)
		        		{
							currentTutoAppearTime = 0f;
					        tutorialMenuIndex = 0;
							SoundManager.PlaySfx_Click();
							PlayerStats.HasSeenTutorial = true;
		        		}
		        		// Exit
		        		else if(tutorialMenuIndex == -1 && touchPosition.Y >= 0.85f
		        		&& touchPosition.X >= 0.9f * (GraphicsDevice.Viewport.Bounds.Width / GraphicsDevice.Viewport.Bounds.Height))
		        		{
							Exit();
		        		}
		        		// Tutorial navigation
		        		else if(tutorialMenuIndex >= 0 && !tutoClosed)
		        		{
		        			int lastIndex = tutorialMenuIndex;
		        			tutorialMenuIndex++;
					        SoundManager.PlaySfx_Click();
					        
		        			if(tutorialMenuIndex == 2 && PlayerStats.CurrentUpdrageLevel[3] == 0)
		        			{
		        				tutorialMenuIndex++;
		        			}
		        			if(tutorialMenuIndex == 3 && PlayerStats.CurrentUpdrageLevel[2] == 0)
		        			{
		        				tutorialMenuIndex++;
		        			}
		        			if(tutorialMenuIndex == 5)
		        			{
		        				tutorialMenuIndex = lastIndex;
		        				tutoClosed = true;
		        				
		        				PlayerStats.SaveStats();
		        			}
		        		}
			        }
				}
		        if(tutorialMenuIndex >= 0 && tutoClosed == false && currentTutoAppearTime < tutoAppearTime)
		        {
		        	currentTutoAppearTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	
		        	if(currentTutoAppearTime >= tutoAppearTime)
		        	{
		        		currentTutoAppearTime = tutoAppearTime;
		        	}
		        }
		        else if (tutorialMenuIndex >= 0 && tutoClosed)
		        {
			        currentTutoAppearTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	
		        	if(currentTutoAppearTime <= 0f)
		        	{
		        		currentTutoAppearTime = 0f;
		        		tutoClosed = false;
		        		tutorialMenuIndex = -1;
		        		
						if(tutoDisplayFromStart)
						{
							tutoDisplayFromStart = false;
							startButton = false;
							StartGame();
							removingBlackBorder = true;
							graphics.SupportedOrientations = Window.CurrentOrientation;
				        	GameSettings.ORIENTATION_LOCKED = Window.CurrentOrientation;
						}
		        	}
		        }
			}
			// ------------------------------
			// In game
			// ------------------------------
			else if(currentScreen == GameScreen.Gameplay)
			{
				engine.Update(gameTime);
				
				if(engine.HasCalledPause)
				{
		            currentScreen = GameScreen.Pause;
		            engine.Pause();
		            currentPauseStep = 0f;
		            currentPauseBorderTime = 0f;
		            engine.HasCalledPause = false;
		            
		#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
		#else
						SoundManager.PlaySfx_Click();
		#endif
				}
			    else if(engine.GameOver)
				{
					currentGameoverFadeTime = 0f;
					currentGameoverBorderTime = 0f;
					currentScreen = GameScreen.GameOver;
					if(engine.DisplayEnding)
					{
						ending.Init();
						currentScreen = GameScreen.Ending;
					}
					requestScreen = GameScreen.Gameplay;
					
					PlayerStats.BestCombo = Math.Max(PlayerStats.BestCombo, engine.BestCombo);
					PlayerStats.BestDistance = Math.Max(PlayerStats.BestDistance, engine.Distance);
					PlayerStats.BestKill = Math.Max(PlayerStats.BestKill, engine.KillCount);
					PlayerStats.CashFlow += engine.Score;
					PlayerStats.TotalKill += engine.KillCount;
					PlayerStats.TotalDistance += engine.Distance;
					
					if(PlayerStats.TotalKill >= MissionManager.TotalKillMission1)
					{
						MissionManager.ValidateMission(6);
					}
					if(PlayerStats.TotalKill >= MissionManager.TotalKillMission2)
					{
						MissionManager.ValidateMission(7);
					}
					if(PlayerStats.TotalKill >= MissionManager.TotalKillMission3)
					{
						MissionManager.ValidateMission(8);
					}
					
					distanceToDisplay = engine.Distance;
					scoreToDisplay = engine.Score;
					killToDisplay = engine.KillCount;
					comboToDisplay= engine.BestCombo;
					
					PlayerStats.SaveStats();
				}
			}
			
			// ------------------------------
			// In Pause
			// ------------------------------
			else if (currentScreen == GameScreen.Pause)
			{
				if(IsFullGame)
					engine.PauseTriggeredByLimit = false;
				
		        if(pauseRemoveBorder)
		        {
		        	currentPauseBorderTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	if(currentPauseBorderTime <= 0)
		        	{
		        		currentPauseBorderTime = 0;
		        		
		                currentScreen = requestScreen;
		                
		                pauseRemoveBorder = false;
		        	}
		        }
		        else if(pauseRemoveBorder == false && currentPauseBorderTime < pauseBorderTime)
		        {
		        	currentPauseBorderTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	if(currentPauseBorderTime >= pauseBorderTime)
		        	{
		        		currentPauseBorderTime = pauseBorderTime;
		        	}
		        }
		        else if(startButton || okButton)
		        {
		        	okButton = false;
					startButton = false;
					requestScreen = GameScreen.Gameplay;
			        engine.Resume();
			        pauseRemoveBorder = true;

				#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
				#else
						SoundManager.PlaySfx_Click();
				#endif
		        }
		        else if(cancelButton)
		        {
		        	cancelButton = false;
					engine.Resume();
					engine.DoGameOver(true);
					currentGameoverBorderTime = gameoverBorderTime;
					currentScreen = GameScreen.Gameplay;
					
				#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
				#else
						SoundManager.PlaySfx_Click();
				#endif
		        }
		        // Tactile
		        else if(touchTap)
		        {
		        	touchTap = false;
		        	float normalizedWidth = (float)GraphicsDevice.Viewport.Height / (float)GraphicsDevice.Viewport.Width / 2f;
		        	if(engine.PauseTriggeredByLimit && touchPosition.Y <= 0.88f
		        		&& (touchPosition.X >= (0.5f - normalizedWidth))
		        		&& (touchPosition.X <= (0.5f + normalizedWidth)))
		        	{
						PurchaseManager.RequestPurchase();
		        	}
		        	else if(engine.PauseTriggeredByLimit
		        		&& (touchPosition.X >= (0.5f - normalizedWidth))
		        		&& (touchPosition.X <= (0.5f + normalizedWidth)))
		        	{
		        		requestScreen = GameScreen.Gameplay;
				        engine.Resume();
				        pauseRemoveBorder = true;

				#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
				#else
						SoundManager.PlaySfx_Click();
				#endif
		        	}
		        	if(!engine.PauseTriggeredByLimit
		        	&& touchPosition.Y >= 0.8f && touchPosition.X > 0.5f)
		        	{
		        		requestScreen = GameScreen.Gameplay;
				        engine.Resume();
				        pauseRemoveBorder = true;

				#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
				#else
						SoundManager.PlaySfx_Click();
				#endif
		        	}
		        	else if(!engine.PauseTriggeredByLimit
		        	&& touchPosition.Y >= 0.8f && touchPosition.X < 0.5f)
		        	{
						engine.Resume();
						engine.DoGameOver(true);
						currentGameoverBorderTime = gameoverBorderTime;
						currentScreen = GameScreen.Gameplay;
						
					#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
					#else
						SoundManager.PlaySfx_Click();
					#endif
		        	}
		        }
		        
		        currentPauseStep += (float)gameTime.ElapsedGameTime.TotalSeconds;
		        if(currentPauseStep >= pauseStep)
		        {
		            currentPauseStep -= pauseStep;
		            pauseTextureId++;
		            pauseTextureId %= 2;
		        }
			}
			// ------------------------------
			// Splash loading
			// ------------------------------
			else if(currentScreen == GameScreen.SplashLoading)
			{
				currentSplashDuration += (float)gameTime.ElapsedGameTime.TotalSeconds;
				
				if(hasFinishedLoading && currentSplashDuration >= minimumSplashDuration)
				{
					isFadingOut = true;
				}
				
				if(isFadingOut)
				{
					currentSplashFadeOutTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
					if(currentSplashFadeOutTime >= splashFadeOutTime)
					{
						currentScreen = GameScreen.MainMenu;
					}
				}
			}
			// ------------------------------
			// About
			// ------------------------------
			else if(currentScreen == GameScreen.About)
			{
				engine.Update(gameTime);
				
				if(sharedFadeOut)
				{
					currentSharedFadeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
					if(currentSharedFadeTime <= 0)
					{
						sharedFadeOut = false;
						currentSharedFadeTime = 0;
						currentScreen = requestScreen;
						aboutState = 0;
					}
				}
				else if(sharedFadeOut == false && currentSharedFadeTime < sharedFadeTime)
				{
					currentSharedFadeTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
					if(currentSharedFadeTime >= sharedFadeTime)
					{
						currentSharedFadeTime = sharedFadeTime;
					}
				}
				else if((cancelButton && aboutState == 0) || (touchTap && touchPosition.Y >= 0.8f && touchPosition.X <= 0.2f))
				{
					cancelButton = false;
					touchTap = false;
					
					requestScreen = GameScreen.MainMenu;
					sharedFadeOut = true;

				#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
				#else
						SoundManager.PlaySfx_Click();
				#endif
				}
				else if(MissionManager.MissionAccomplished[(int)MissionManager.MissionEnum.Mile4]
					&& ((touchTap && aboutState == 0 && touchPosition.Y <= 0.1f && touchPosition.X > 0.5f) || startButton))
				{
					startButton = false;
					touchTap = false;
					
					ending.Init();
					requestScreen = GameScreen.About;
					currentScreen = GameScreen.Ending;

				#if DISABLE_SOUND
					SoundManager.PlaySfx_Wilhelm();
				#else
					SoundManager.PlaySfx_Click();
				#endif
				}
				else if((touchTap && aboutState == 0 && touchPosition.Y <= 0.1f && touchPosition.X <= 0.5f) || (okButton && aboutState == 0))
				{
					touchTap = false;
					okButton = false;
					
					aboutState = 1;
				#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
				#else
						SoundManager.PlaySfx_Click();
				#endif
				}
				else if(touchTap && aboutState == 0 && touchPosition.Y >= 0.1f && touchPosition.X <= 0.5f)
				{
					touchTap = false;
					
					SoundManager.PlaySfx_Click();
					
					Android.Net.Uri uri = Android.Net.Uri.Parse ("https://twitter.com/intent/user?screen_name=ExampleStudio");
					Intent intent = new Intent(Intent.ActionView, uri);
					intent.AddCategory(Intent.CategoryBrowsable);
					Microsoft.Xna.Framework.Game.Activity.StartActivity(intent);
				}
				else if(touchTap && aboutState == 0 && touchPosition.Y >= 0.1f && touchPosition.X >= 0.5f)
				{
					touchTap = false;
					
					SoundManager.PlaySfx_Click();
					
					Android.Net.Uri uri = Android.Net.Uri.Parse ("https://twitter.com/intent/user?screen_name=ExampleArtist");
					Intent intent = new Intent(Intent.ActionView, uri);
					intent.AddCategory(Intent.CategoryBrowsable);
					Microsoft.Xna.Framework.Game.Activity.StartActivity(intent);
				}
				else if(touchTap && aboutState == 1 && touchPosition.X <= 0.4f && touchPosition.Y <= 0.75f || okButton)
				{
					touchTap = false;
					okButton = false;
					
					PlayerStats.ResetStats();
					aboutState = 0;
					SoundManager.PlaySfx_Wilhelm();
				}
				else if(touchTap && aboutState == 1 && touchPosition.X >= 0.6f && touchPosition.Y <= 0.75f || cancelButton)
				{
					touchTap = false;
					cancelButton = false;
					
					aboutState = 0;
				#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
				#else
						SoundManager.PlaySfx_Click();
				#endif
				}
			}
			// ------------------------------
			// Garage
			// ------------------------------
			else if(currentScreen == GameScreen.Garage)
			{
				engine.Update(gameTime);
		        float normalizedWidth = (float)GraphicsDevice.Viewport.Height / (float)GraphicsDevice.Viewport.Width / 2f;
		        if(IsFullGame && currentTutoAppearTime == tutoAppearTime && tutoClosed == false && tutorialToShow == 3)
		        {
		        	tutoClosed = true;
		        }
		        if(tutorialToShow >= 0 && tutoClosed == false && currentTutoAppearTime < tutoAppearTime)
		        {
		        	currentTutoAppearTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	
		        	if(currentTutoAppearTime >= tutoAppearTime)
		        	{
		        		currentTutoAppearTime = tutoAppearTime;
		        	}
		        }
		        else if (tutorialToShow >= 0 && tutoClosed)
		        {
			        currentTutoAppearTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	
		        	if(currentTutoAppearTime <= 0f)
		        	{
		        		currentTutoAppearTime = 0f;
		        		tutoClosed = false;
		        		tutorialToShow = -1;
		        	}
		        }
		        
		        if(menuDropOut)
		        {
		        	currentMenuDropTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	if(currentMenuDropTime <= 0)
		        	{
		        		currentMenuDropTime = 0;
		        		menuDropOut = false;
		        		
		        		garageFadeOut = true;
		        	}
		        	menuOffset = -(GraphicsDevice.Viewport.Bounds.Height * 0.215f) * iconID.Length + 10 + (GraphicsDevice.Viewport.Bounds.Height * 0.215f * iconID.Length + 10) * (currentMenuDropTime / menuDropTime) + offsetDropStart;
		        }

		        if(garageFadeOut)
		        {
			        currentGarageFadeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	if(currentGarageFadeTime <= 0)
		        	{
		        		currentGarageFadeTime = 0;
		                currentScreen = requestScreen;

		        		garageFadeOut = false;
		        	}
		        }
		        else if(currentGarageFadeTime < garageFadeTime)
		        {
			        currentGarageFadeTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	if(currentGarageFadeTime >= garageFadeTime)
		        	{
		        		currentGarageFadeTime = garageFadeTime;
		        	}
		        }
		        else if(menuDropOut == false && currentMenuDropTime < menuDropTime)
		        {
			        currentMenuDropTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	if(currentMenuDropTime >= menuDropTime)
		        	{
		        		currentMenuDropTime = menuDropTime;
		        	}
		        	menuOffset = -(GraphicsDevice.Viewport.Bounds.Height * 0.215f) * iconID.Length + 10 + (GraphicsDevice.Viewport.Bounds.Height * 0.215f * iconID.Length + 10) * (currentMenuDropTime / menuDropTime);
		        }
		        else if(touchTap && currentTutoAppearTime == tutoAppearTime && tutoClosed == false && tutorialToShow == 3 && touchPosition.Y <= 0.88f
	        		&& (touchPosition.X >= (0.5f - normalizedWidth))
	        		&& (touchPosition.X <= (0.5f + normalizedWidth)))
	        	{
	        		touchTap = false;
					PurchaseManager.RequestPurchase();
	        	}
		        else if(currentTutoAppearTime == tutoAppearTime && tutoClosed == false
		        	&& ((gamePadState.Buttons.Back == ButtonState.Pressed
					&& previousGamePadState.Buttons.Back == ButtonState.Released) || touchTap))
		        {
		        	touchTap = false;
		        	
		        	tutoClosed = true;
			#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
			#else
						SoundManager.PlaySfx_Click();
			#endif
		        }
		        else if((gamePadState.Buttons.Back == ButtonState.Pressed
					&& previousGamePadState.Buttons.Back == ButtonState.Released)
				|| (gamePadState.Buttons.B == ButtonState.Pressed
					&& previousGamePadState.Buttons.B == ButtonState.Released))
		        {
		        	menuDropOut = true;
		        	offsetDropStart = menuOffset;
		        	selectedUpgradeItem = -1;
			#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
			#else
						SoundManager.PlaySfx_Click();
			#endif
		        }
		        else if(touchTap)
		        {
		        	touchTap = false;
		        	
		        	// Item selection
		        	if(touchPosition.X > ((float)GraphicsDevice.Viewport.Height * 0.85f / (float)GraphicsDevice.Viewport.Width)
		        	&& touchPosition.Y > 0.225f && touchPosition.Y < 0.86f)
		        	{
		        		float firstY = touchPosition.Y - 0.242f - (menuOffset / GraphicsDevice.Viewport.Height);
		        		selectedUpgradeItem = (int)Math.Floor(firstY / 0.21f);
		        		selectedUpgradeItem = Math.Min(selectedUpgradeItem, PlayerStats.MaxUpdrageLevel.Length - 1);
		        		justPurchased = false;
			#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
			#else
						SoundManager.PlaySfx_Click();
			#endif
		        	}
		        	
		        	// Buy item
		        	int upgradeItemID = 0;
		        	if(selectedUpgradeItem != -1)
		        		upgradeItemID = upgradeItemOrder[selectedUpgradeItem];
		        		
		        	if(selectedUpgradeItem != -1 && PlayerStats.CurrentUpdrageLevel[upgradeItemID] < PlayerStats.MaxUpdrageLevel[upgradeItemID])
		        	{
		        		if(touchPosition.X > (float)GraphicsDevice.Viewport.Height * 0.4f / (float)GraphicsDevice.Viewport.Width
		        		&& touchPosition.Y > 0.65f)
		        		{
		        		if(touchPosition.X < (float)GraphicsDevice.Viewport.Height * 0.75f / (float)GraphicsDevice.Viewport.Width
		        		&& touchPosition.Y < 0.79f)
		        		{
			        		long newCash = (long)PlayerStats.CashFlow - (long)PlayerStats.UpgradeCost[upgradeItemID, PlayerStats.CurrentUpdrageLevel[upgradeItemID]];
			        		
			        		// Trial MAX upgrade count
			        		if(IsFullGame == false
			        			&& (PlayerStats.GetUpgradeCount() >= GameSettings.TRIAL_MAX_UPGRADE_COUNT
			        				|| PlayerStats.CurrentUpdrageLevel[upgradeItemID] >= GameSettings.TRIAL_MAX_UPGRAEDE_LVL))
			        		{
					        	SoundManager.PlaySfx_Error();
					        	tutorialToShow = 3;
					        	tutoClosed = false;
				        		currentTutoAppearTime = 0f;
			        		}
			        		else if(newCash >= 0)
			        		{
			        			PlayerStats.TotalSpent += (uint)PlayerStats.UpgradeCost[upgradeItemID, PlayerStats.CurrentUpdrageLevel[upgradeItemID]];
			        			if(PlayerStats.TotalSpent >= MissionManager.SpendMission1)
			        			{
			        				MissionManager.ValidateMission(17);
			        			}
			        			if(PlayerStats.TotalSpent >= MissionManager.SpendMission2)
			        			{
			        				MissionManager.ValidateMission(18);
			        			}
			        			if(PlayerStats.TotalSpent >= MissionManager.SpendMission3)
			        			{
			        				MissionManager.ValidateMission(19);
			        			}
			        			
			        			PlayerStats.CashFlow = (uint)Math.Max(newCash, 0);
			        			PlayerStats.CurrentUpdrageLevel[upgradeItemID]++;
			        			selectedUpgradeItem = -1;
			        			justPurchased = true;
					        	SoundManager.PlaySfx_Cashout();
					        	
			        			PlayerStats.SaveStats();
			        			PlayerStats.ResetGame();
			        			
			        			// Tutorial
			        			if(upgradeItemID == 2 && PlayerStats.CurrentUpdrageLevel[upgradeItemID] == 1)
			        			{
			        				tutorialToShow = 0;
			        				tutoClosed = false;
			        				currentTutoAppearTime = 0f;
			        			}
			        			else if(upgradeItemID == 3 && PlayerStats.CurrentUpdrageLevel[upgradeItemID] == 1)
			        			{
			        				tutorialToShow = 1;
			        				tutoClosed = false;
			        				currentTutoAppearTime = 0f;
			        			}
			        			else if(upgradeItemID == 4 && PlayerStats.CurrentUpdrageLevel[upgradeItemID] == 1)
			        			{
			        				tutorialToShow = 2;
			        				tutoClosed = false;
			        				currentTutoAppearTime = 0f;
			        			}
			        		}
			        		else
			        		{
								cashShakeManager.ShakeForce = 30f;
								cashShakeManager.ShakeValue = 0.5f;
					        	SoundManager.PlaySfx_Error();
			        		}
		        		}
		        		}
		        	}
		        	
		        	// Back to menu
			        if(touchPosition.Y >= 0.8f && touchPosition.X <= 0.2f || cancelButton)
			        {
			        	cancelButton = false;
			        	
			        	menuDropOut = true;
			        	offsetDropStart = menuOffset;
			        	selectedUpgradeItem = -1;
					#if DISABLE_SOUND
								SoundManager.PlaySfx_Wilhelm();
					#else
								SoundManager.PlaySfx_Click();
					#endif
			        }
		        }
			}
			// ------------------------------
			// Highscore
			// ------------------------------
			else if(currentScreen == GameScreen.Highscore)
			{
				engine.Update(gameTime);
				
				if(sharedFadeOut)
				{
					currentSharedFadeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
					if(currentSharedFadeTime <= 0)
					{
						sharedFadeOut = false;
						currentSharedFadeTime = 0;
						currentScreen = requestScreen;
					}
				}
				else if(sharedFadeOut == false && currentSharedFadeTime < sharedFadeTime)
				{
					currentSharedFadeTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
					if(currentSharedFadeTime >= sharedFadeTime)
					{
						currentSharedFadeTime = sharedFadeTime;
					}
				}
				else if(cancelButton || (touchTap && touchPosition.Y >= 0.8f && touchPosition.X <= 0.2f))
				{
					cancelButton = false;
					touchTap = false;
					
					requestScreen = GameScreen.MainMenu;
					sharedFadeOut = true;

				#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
				#else
						SoundManager.PlaySfx_Click();
				#endif
				}
				else if(touchTap || upButton || downButton || rightButton || leftButton)
				{
					upButton = false;
					downButton = false;
					rightButton = false;
					leftButton = false;
					touchTap = false;
					
			#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
			#else
						SoundManager.PlaySfx_Click();
			#endif
					
					currentMissionPage++;
					currentMissionPage %= 2;
				}
			}
			// ------------------------------
			// Control
			// ------------------------------
			else if(currentScreen == GameScreen.Control)
			{
				engine.Update(gameTime);
				
				if(sharedFadeOut)
				{
					currentSharedFadeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
					if(currentSharedFadeTime <= 0)
					{
						sharedFadeOut = false;
						currentSharedFadeTime = 0;
						currentScreen = requestScreen;
					}
				}
				else if(sharedFadeOut == false && currentSharedFadeTime < sharedFadeTime)
				{
					currentSharedFadeTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
					if(currentSharedFadeTime >= sharedFadeTime)
					{
						currentSharedFadeTime = sharedFadeTime;
					}
				}
				else if(cancelButton || (touchTap && touchPosition.Y >= 0.8f && touchPosition.X <= 0.2f))
				{
					cancelButton = false;
					touchTap = false;
					
					requestScreen = GameScreen.MainMenu;
					sharedFadeOut = true;

				#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
				#else
						SoundManager.PlaySfx_Click();
				#endif
					PlayerStats.SaveStats();
				}
				else if(touchTap && touchPosition.Y >= 0.55f)
				{
					touchTap = false;
					
					PlayerStats.Vibration = !PlayerStats.Vibration;
					
			#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
			#else
						SoundManager.PlaySfx_Click();
			#endif
				}
				else if(touchTap && touchPosition.Y < 0.55f)
				{
					touchTap = false;
					
					PlayerStats.TiltToTurn = !PlayerStats.TiltToTurn;
					
			#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
			#else
						SoundManager.PlaySfx_Click();
			#endif
				}
			}
			// ------------------------------
			// Audio
			// ------------------------------
			else if(currentScreen == GameScreen.Audio)
			{
				engine.Update(gameTime);
				
				if(sharedFadeOut)
				{
					currentSharedFadeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
					if(currentSharedFadeTime <= 0)
					{
						sharedFadeOut = false;
						currentSharedFadeTime = 0;
						currentScreen = requestScreen;
					}
				}
				else if(sharedFadeOut == false && currentSharedFadeTime < sharedFadeTime)
				{
					currentSharedFadeTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
					if(currentSharedFadeTime >= sharedFadeTime)
					{
						currentSharedFadeTime = sharedFadeTime;
					}
				}
				else if(cancelButton || (touchTap && touchPosition.Y >= 0.8f && touchPosition.X <= 0.2f))
				{
					cancelButton = false;
					touchTap = false;
					
					requestScreen = GameScreen.MainMenu;
					sharedFadeOut = true;

				#if DISABLE_SOUND
						SoundManager.PlaySfx_Wilhelm();
				#else
						SoundManager.PlaySfx_Click();
				#endif
					PlayerStats.SaveStats();
				}
				else if(touchTap )
				{
					touchTap = false;
					//If click on "Music" button
					if(touchPosition.X >= 0.175f && touchPosition.X <= 0.285f)
					{
						SoundManager.PlaySfx_Click();
						if(SoundManager.IsMusicEnabled)
						{
							SoundManager.DisableMusic();
						}
						else
						{
							SoundManager.EnableMusic();
						}
					}
					//If click on "Sfx" button
					else if(touchPosition.X >= 0.645f && touchPosition.X <= 0.765f)
					{
						if(SoundManager.IsSfxEnabled)
						{
							SoundManager.PlaySfx_Click();
							SoundManager.DisableSfx();
						}
						else
						{
							SoundManager.EnableSfx();
							SoundManager.PlaySfx_Click();
						}
					}
				}
			}
			// ------------------------------
			// Game Over
			// ------------------------------
			else if(currentScreen == GameScreen.GameOver)
			{
				engine.Update(gameTime);
				
		        if(gameoverFadeOut)
		        {
		        	currentGameoverFadeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	if(currentGameoverFadeTime <= 0)
		        	{
		        		currentGameoverFadeTime = 0;
		                gameoverFadeOut = false;
		                currentScreen = requestScreen;
						requestScreen = GameScreen.GameOver;
		        	}
		        }
		        
		        if(gameoverBorderOut)
		        {
		        	currentGameoverBorderTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	if(currentGameoverBorderTime <= 0)
		        	{
		        		currentGameoverBorderTime = 0;
		        		
		                gameoverBorderOut = false;
		        	}
		        }
		        else if(currentGameoverBorderTime < gameoverBorderTime)
		        {
		        	currentGameoverBorderTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	if(currentGameoverBorderTime >= gameoverBorderTime)
		        	{
		        		currentGameoverBorderTime = gameoverBorderTime;
		        	}
		        }
		        else if(gameoverFadeOut == false && currentGameoverFadeTime < gameoverFadeTime)
		        {
		        	currentGameoverFadeTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	if(currentGameoverFadeTime >= gameoverFadeTime)
		        	{
		        		currentGameoverFadeTime = gameoverFadeTime;
		        		
		        		if(engine.AlreadyReloaded == false)
		        			engine.Road = Generator.GetNewRoad();

				        // App rate
				        Microsoft.Xna.Framework.Game.Activity.RunOnUiThread(() => {
				   			AppRater.AppLaunched(((Android.Views.View)this.Window).Context);
				   		});
		        	}
		        }
				else if(touchTap)
				{
					touchTap = false;
					
			        if(touchPosition.Y > 0.62f && touchPosition.Y < 0.85f)
			        {
			        	// New game
				        if(touchPosition.X > 0.45f && touchPosition.X < 0.634f)
				        {
				        	gameoverBorderOut = true;
				        	currentGameoverBorderTime = blackBorderRemovalTime;
				        	gameoverFadeOut = true;
				        	StartGame();
				        	requestScreen = GameScreen.Gameplay;
				        	
						#if DISABLE_SOUND
							SoundManager.PlaySfx_Wilhelm();
						#else
							SoundManager.PlaySfx_Click();
						#endif
				        }
				        // Garage
				        else if(touchPosition.X > 0.634f && touchPosition.X < 0.818f)
				        {
					        menuOffset = -(GraphicsDevice.Viewport.Bounds.Height * 0.215f) * iconID.Length + 10;
				        	gameoverFadeOut = true;
				        	requestScreen = GameScreen.Garage;
					        
						#if DISABLE_SOUND
							SoundManager.PlaySfx_Wilhelm();
						#else
							SoundManager.PlaySfx_Click();
						#endif
				        }
				        // Twitter
				        else if(touchPosition.X > 0.818f && touchPosition.X < 1f)
				        {
					        SoundManager.PlaySfx_Click();
					        
							if(MissionManager.MissionAccomplished[10] == false)
							{
								MissionManager.ValidateMission(10);
								PlayerStats.SaveStats();
							}
							
				   			Intent tweetIntent = new Intent (Intent.ActionSend);
				   			tweetIntent.PutExtra (Intent.ExtraText, "I drove for " + distanceToDisplay.ToString("#,#0.#0", culture) + " miles"
				   				+ " and smashed " + killToDisplay + " zombies in Dead End! http://deadend.example/ #deadendgame");
				   			tweetIntent.SetType ("text/plain");
				   			Microsoft.Xna.Framework.Game.Activity.StartActivity (Intent.CreateChooser (tweetIntent, "Select your prefered Twitter client."));
				        }
			        }
			        else if(touchPosition.Y >= 0.8f && touchPosition.X <= 0.2f)
			        {
				        gameoverFadeOut = true;
				        requestScreen = GameScreen.MainMenu;
				        SoundManager.PlaySfx_Click();
			        }
				}
				else if(cancelButton)
				{
					cancelButton = false;
			        	
			        gameoverFadeOut = true;
			        requestScreen = GameScreen.MainMenu;
			        
			        SoundManager.PlaySfx_Click();
				}
				else if(startButton)
				{
					startButton = false;
					
					gameoverBorderOut = true;
		        	currentGameoverBorderTime = blackBorderRemovalTime;
		        	gameoverFadeOut = true;
		        	StartGame();
		        	requestScreen = GameScreen.Gameplay;
		        	
				#if DISABLE_SOUND
					SoundManager.PlaySfx_Wilhelm();
				#else
					SoundManager.PlaySfx_Click();
				#endif
				}
			}
			else if(currentScreen == GameScreen.Ending)
			{
		        if(currentGameoverBorderTime < gameoverBorderTime)
		        {
		        	currentGameoverBorderTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
		        	if(currentGameoverBorderTime >= gameoverBorderTime)
		        	{
		        		currentGameoverBorderTime = gameoverBorderTime;
		        	}
		        }
		        
		        if(ending.State != EndingState.FadeOut
		        && ending.State != EndingState.Animating
		        && ending.State != EndingState.Waiting
		        && ending.State != EndingState.FadeToMessage)
		        {
					engine.Update(gameTime);
		        }
		        
		        ending.Update((float)gameTime.ElapsedGameTime.TotalSeconds, GraphicsDevice);
		        
				if(touchTap || okButton || cancelButton)
				{
					touchTap = false;
					okButton = false;
					cancelButton = false;
					
			        if(ending.ReceivedInput())
			        {
				        SoundManager.PlaySfx_Click();
				        
						currentScreen = GameScreen.GameOver;
						if(requestScreen == GameScreen.About)
						{
							currentScreen = GameScreen.About;
						}
			        }
				}
			}
			
			previousGamePadState = gamePadState;
			previousKeyboardState = keyboardState;
			
			MissionManager.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
			
			base.Update(gameTime);
		}

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime)
		{
			if(exit)
			{
				base.Draw(gameTime);
				return;
			}
			
			if(currentScreen == GameScreen.Gameplay)
			{
				engine.Draw((float)gameTime.ElapsedGameTime.TotalSeconds);
				
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
				
				spriteBatch.Draw(pauseTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width - (int)(GraphicsDevice.Viewport.Bounds.Height * 0.06f),
					GraphicsDevice.Viewport.Bounds.Y + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.04f), (int)(GraphicsDevice.Viewport.Bounds.Height * 0.04f),
					(int)(GraphicsDevice.Viewport.Bounds.Height * 0.04f)), new Rectangle(0, 0, 256, 267), Color.White);
				
				spriteBatch.End();
			}
			// ------------------------------
			// Main menu
			// ------------------------------
			else if(currentScreen == GameScreen.MainMenu)
			{
				engine.Draw((float)gameTime.ElapsedGameTime.TotalSeconds);
				
				if(removingBlackBorder == false)
				{
					DrawMainMenu(0f);
				}
				else
				{
					DrawMainMenu(currentBlackBorderRemovalTime / blackBorderRemovalTime);
				}
				
				if(tutorialMenuIndex >= 0)
		        {
		        	Texture2D tutoTexture = tutoHowToPlayTexture;
		           	if(tutorialMenuIndex == 1)
		        		tutoTexture = tutoMissionGarageTexture;
		        	else if(tutorialMenuIndex == 2)
		        		tutoTexture = tutoBoostersTexture;
		        	else if(tutorialMenuIndex == 3)
		        		tutoTexture = tutoSlowmoTexture;
		        	else if(tutorialMenuIndex == 4)
		        		tutoTexture = tutoWipersTexture;
		        	
					spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
					
					spriteBatch.Draw(tutoTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width / 2
						- GraphicsDevice.Viewport.Bounds.Height / 2, GraphicsDevice.Viewport.Bounds.Y, GraphicsDevice.Viewport.Bounds.Height,
						GraphicsDevice.Viewport.Bounds.Height), Color.White * (currentTutoAppearTime / tutoAppearTime));
					
					spriteBatch.End();
		        }
			}
			// ------------------------------
			// Pause
			// ------------------------------
			else if (currentScreen == GameScreen.Pause)
			{
				engine.Draw(0f);
				
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
				
				
				spriteBatch.Draw(pauseTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + (int)(GraphicsDevice.Viewport.Bounds.Width * 0.5f) - (int)(GraphicsDevice.Viewport.Bounds.Height * 0.25f),
					GraphicsDevice.Viewport.Bounds.Y + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.5f) - (int)(GraphicsDevice.Viewport.Bounds.Height * 0.26f), (int)(GraphicsDevice.Viewport.Bounds.Height * 0.52f),
					(int)(GraphicsDevice.Viewport.Bounds.Height * 0.5f)), new Rectangle(pauseTextureId * 256, 0, 256, 267), Color.White);
				
				if(engine.PauseTriggeredByLowFrameRate)
				{
					DrawLowFramerateMessage(currentPauseBorderTime / pauseBorderTime);
				}
				
				spriteBatch.End();
				
				// Black borders
				DrawBlackBorder(1f - (currentPauseBorderTime / pauseBorderTime));
				
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
				
				spriteBatch.Draw(pauseTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + (int)(GraphicsDevice.Viewport.Bounds.Width * 0.5f) - (int)(GraphicsDevice.Viewport.Bounds.Height * 0.183f),
					GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height - (int)(GraphicsDevice.Viewport.Bounds.Height * 0.17f), (int)(GraphicsDevice.Viewport.Bounds.Height * 0.367f),
					(int)(GraphicsDevice.Viewport.Bounds.Height * 0.17)), new Rectangle(0, 275, 512, 237), Color.White);
				
				if(engine.PauseTriggeredByLimit)
				{
					spriteBatch.Draw(inappTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width / 2
						- GraphicsDevice.Viewport.Bounds.Height / 2, GraphicsDevice.Viewport.Bounds.Y, GraphicsDevice.Viewport.Bounds.Height,
						GraphicsDevice.Viewport.Bounds.Height), Color.White);
				}
				
				spriteBatch.End();
			}
			// ------------------------------
			// Splash Loading
			// ------------------------------
			else if(currentScreen == GameScreen.SplashLoading)
			{
		        GraphicsDevice.Clear(Color.Black);
		        
		        float colorAmount = 1f - (currentSplashFadeOutTime / splashFadeOutTime);
		        
		        if(colorAmount < 1f)
		        {
					engine.Draw((float)gameTime.ElapsedGameTime.TotalSeconds);
			        DrawMainMenu(0f);
		        }
		        
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
				
				spriteBatch.Draw(opaqueWhiteTexture, GraphicsDevice.Viewport.Bounds, blackBorderColor * colorAmount);
		        spriteBatch.Draw(splashLogoTexture, new Rectangle((GraphicsDevice.Viewport.Bounds.Width - GraphicsDevice.Viewport.Bounds.Height) / 2,
		        	0, GraphicsDevice.Viewport.Bounds.Height, GraphicsDevice.Viewport.Bounds.Height), Color.White * colorAmount);
				
				spriteBatch.DrawString(hudFont, "Now rewinding...", new Vector2(GraphicsDevice.Viewport.Bounds.X + (int)(GraphicsDevice.Viewport.Bounds.Width * 0.05f),
					GraphicsDevice.Viewport.Bounds.Y + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.05f)), Color.White * colorAmount,
					0f, Vector2.Zero, GraphicsDevice.Viewport.Bounds.Height / 1080f, SpriteEffects.None, 0f);
				
				spriteBatch.End();
				
		        if(!hasRequestedLoading && hasSkippedFirstFrame)
		        {
		        	hasRequestedLoading = true;
		        	LoadEngine();
		        }
		        else if(!hasSkippedFirstFrame)
		        {
		        	hasSkippedFirstFrame = true;
		        }
			}
			// ------------------------------
			// About
			// ------------------------------
			else if(currentScreen == GameScreen.About)
			{
				engine.Draw((float)gameTime.ElapsedGameTime.TotalSeconds);
				
				float movingOut = currentSharedFadeTime / sharedFadeTime;
				
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
				
				spriteBatch.Draw(opaqueWhiteTexture, GraphicsDevice.Viewport.Bounds, blackBorderColor * movingOut);
				
				if(aboutState == 0)
				{
					spriteBatch.Draw(aboutTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width / 2
						- GraphicsDevice.Viewport.Bounds.Height / 2, GraphicsDevice.Viewport.Bounds.Y, GraphicsDevice.Viewport.Bounds.Height,
						GraphicsDevice.Viewport.Bounds.Height), Color.White * movingOut);
					
					spriteBatch.DrawString(hudFont, "Reset save", new Vector2(GraphicsDevice.Viewport.Bounds.X + (int)(GraphicsDevice.Viewport.Bounds.Width * 0.05f),
						GraphicsDevice.Viewport.Bounds.Y + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.05f)), Color.White * movingOut,
						0f, Vector2.Zero, GraphicsDevice.Viewport.Bounds.Height / 1080f, SpriteEffects.None, 0f);
					
					if(MissionManager.MissionAccomplished[(int)MissionManager.MissionEnum.Mile4])
					{
						Vector2 testLength = hudFont.MeasureString("Replay ending");
						Vector2 length = testLength * (GraphicsDevice.Viewport.Bounds.Height / 1080f);
						
						spriteBatch.DrawString(hudFont, "Replay ending", new Vector2(GraphicsDevice.Viewport.Bounds.X + (int)(GraphicsDevice.Viewport.Bounds.Width * 0.95f) - length.X,
							GraphicsDevice.Viewport.Bounds.Y + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.05f)), Color.White * movingOut,
							0f, Vector2.Zero, GraphicsDevice.Viewport.Bounds.Height / 1080f, SpriteEffects.None, 0f);
					}
				}
				else if(aboutState == 1)
				{
					float yesSizeFactor = 1.5f;
					float generalMultiplier = GraphicsDevice.Viewport.Bounds.Height / 1080f;
					
					float yesSize = yesSizeFactor * generalMultiplier;
					
					string line1 = "              Are your sure?\nThis will erase all your game data.\n\n\n          Yes                    No";
					
					Vector2 line1Size = hudFont.MeasureString(line1) * yesSize;

					spriteBatch.DrawString(hudFont, line1, new Vector2(GraphicsDevice.Viewport.Bounds.X + (int)(GraphicsDevice.Viewport.Bounds.Width * 0.5f) - line1Size.X / 2f,
						GraphicsDevice.Viewport.Bounds.Y + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.5f) - line1Size.Y / 2f), Color.White * movingOut,
						0f, Vector2.Zero, yesSize, SpriteEffects.None, 0f);
				}
				
				DrawBackButton(movingOut);
				
				spriteBatch.End();
				DrawMainMenu(movingOut);
			}
			// ------------------------------
			// Garage
			// ------------------------------
			else if(currentScreen == GameScreen.Garage)
			{
				engine.Draw((float)gameTime.ElapsedGameTime.TotalSeconds);
				
				float movingOut = currentGarageFadeTime / garageFadeTime;
				
				if(requestScreen == GameScreen.MainMenu)
					DrawMainMenu(movingOut);
				
				if(movingOut == 1)
					DrawUpgradeMenu();
				
				DrawBlackBorder(0f);
				
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
				
		        spriteBatch.Draw(garagePinupTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X,
		        	GraphicsDevice.Viewport.Bounds.Y, GraphicsDevice.Viewport.Bounds.Height,
		        	GraphicsDevice.Viewport.Bounds.Height), Color.White * movingOut);
		        
				spriteBatch.Draw(garagePinupTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.88f),
		        	GraphicsDevice.Viewport.Bounds.Y, GraphicsDevice.Viewport.Bounds.Width,
		        	GraphicsDevice.Viewport.Bounds.Height),new Rectangle(1023, 0, 1, 1024), Color.White * movingOut);
		        
		        string cashFlow = "Cash: " + ((DeadEnd.GameState.PlayerStats.CashFlow).ToString("C0", culture));
				spriteBatch.DrawString(hudFont, cashFlow, new Vector2(GraphicsDevice.Viewport.Bounds.X + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.064f),
					GraphicsDevice.Viewport.Bounds.Y + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.31f)) + cashShakeManager.GetShakeVector(),
					Color.White * movingOut, 0f, Vector2.Zero, GraphicsDevice.Viewport.Bounds.Height / 1080f * 1.5f, SpriteEffects.None, 0f);
				
				
				string description = "                 Hey sweetheart,\n\n        select an item and I will\n   tell you everything about it.";
				if(cold)
				{
					description = "                Please honey,\n\n          close the door. I can\n           feel the wind under\n              my skirt!";
				}
				else if(justPurchased)
				{
					description = "\n\n                    Thank you\n    for your purchase sweetheart!";
				}
				else if(selectedUpgradeItem != -1)
				{
					description = DeadEnd.GameState.PlayerStats.UpgradeDescription[upgradeItemOrder[selectedUpgradeItem]];
				}
				spriteBatch.DrawString(menuFont, description, new Vector2(GraphicsDevice.Viewport.Bounds.X + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.358f),
					GraphicsDevice.Viewport.Bounds.Y + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.455f)),
					Color.White * movingOut, 0f, Vector2.Zero, GraphicsDevice.Viewport.Bounds.Height / 1080f * 0.75f, SpriteEffects.None, 0f);
				
				if(cold == false && selectedUpgradeItem != -1
				&& PlayerStats.CurrentUpdrageLevel[upgradeItemOrder[selectedUpgradeItem]] < PlayerStats.MaxUpdrageLevel[upgradeItemOrder[selectedUpgradeItem]])
				{
					spriteBatch.Draw(iconsTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.Height * 0.466f), (int)(GraphicsDevice.Viewport.Bounds.Height * 0.650f), (int)(256 * (GraphicsDevice.Viewport.Bounds.Height / 1080f)),
						(int)(128 * (GraphicsDevice.Viewport.Bounds.Height / 1080f))), new Rectangle(0, 256, 128, 64), Color.White);
				}
				
				DrawBackButton(movingOut);
				
				
				if(tutorialToShow >= 0)
				{
					Texture2D tutoTexture = null;
					if(tutorialToShow == 0)
					{
						tutoTexture = tutoSlowmoTexture;
					}
					else if(tutorialToShow == 1)
					{
						tutoTexture = tutoBoostersTexture;
					}
					else if(tutorialToShow == 2)
					{
						tutoTexture = tutoWipersTexture;
					}
					else if (tutorialToShow == 3)
					{
						tutoTexture = inappTexture;
					}
					
					spriteBatch.Draw(tutoTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width / 2
						- GraphicsDevice.Viewport.Bounds.Height / 2, GraphicsDevice.Viewport.Bounds.Y, GraphicsDevice.Viewport.Bounds.Height,
						GraphicsDevice.Viewport.Bounds.Height), Color.White * (currentTutoAppearTime / tutoAppearTime));
				}
				
				spriteBatch.End();
			}
			// ------------------------------
			// Highscore
			// ------------------------------
			else if(currentScreen == GameScreen.Highscore)
			{
				float movingOut = currentSharedFadeTime / sharedFadeTime;
		        
				DeadEnd.RoadEngine.Engine.DrawMainMenu = !MissionManager.MissionAccomplished[16];
				
				engine.Draw((float)gameTime.ElapsedGameTime.TotalSeconds);
				
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
				
				spriteBatch.Draw(dinerTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X,
		        	GraphicsDevice.Viewport.Bounds.Y, GraphicsDevice.Viewport.Bounds.Height,
		        	GraphicsDevice.Viewport.Bounds.Height), Color.White * movingOut);
				spriteBatch.End();
				
				DrawBlackBorder(0f);
				
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
				
				int size = (int)(GraphicsDevice.Viewport.Bounds.Height * 0.85f);
				
				spriteBatch.Draw(missionMenuTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width - size,
					GraphicsDevice.Viewport.Bounds.Y + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.075f),
					size, size), Color.White * movingOut);
				
				DrawBackButton(movingOut);
				
				spriteBatch.Draw(iconsTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width - (int)(size * 0.3f),
					GraphicsDevice.Viewport.Bounds.Y + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.12f),
					(int)(size * 0.2f),
					(int)(size * 0.08f)),
					new Rectangle(380, 538 + currentMissionPage * 55, 132, 55), Color.White * movingOut);
				
				float pageHeight = GraphicsDevice.Viewport.Bounds.Height * 0.65f;
		        float scaleMultiplier = (float)GraphicsDevice.Viewport.Bounds.Height / 1080f;
				
				Vector2 textStart = new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width - size + (GraphicsDevice.Viewport.Bounds.Height * 0.045f),
					GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height * 0.2f);
				Vector2 startString = new Vector2(0, textStart.Y);
				Vector2 currentOffset = new Vector2(0, currentMissionPage * pageHeight);
				currentOffset.Y += textStart.Y;
				
				string missionPerTapeString = "~~ Get a mysterious tape every " + MissionManager.MissionRequiredToGetATape.ToString() + " missions";
				string accomplishedString = "Accomplished missions:";
				string unaccomplishedString = "Unaccomplished missions:";
				
				Vector2 stringMeasureTest;
				
				stringMeasureTest = menuFont.MeasureString(missionPerTapeString) * scaleMultiplier;
				if(currentOffset.Y <= textStart.Y && textStart.Y < currentOffset.Y + pageHeight)
					spriteBatch.DrawString(menuFont, missionPerTapeString, startString + textStart - currentOffset, Color.White, 0f, Vector2.Zero, scaleMultiplier, SpriteEffects.None, 0f);
				textStart.Y += stringMeasureTest.Y * 1.5f;
				
				
				if(MissionManager.MissionAccomplished.Length - MissionManager.GetAccomplishedCount() > 0)
				{
					stringMeasureTest = menuFont.MeasureString(unaccomplishedString) * scaleMultiplier;
					if(currentOffset.Y <= textStart.Y && textStart.Y < currentOffset.Y + pageHeight)
						spriteBatch.DrawString(menuFont, unaccomplishedString, startString + textStart - currentOffset, Color.White, 0f, Vector2.Zero, scaleMultiplier, SpriteEffects.None, 0f);
					textStart.Y += stringMeasureTest.Y * 1.5f;
				}
				
				for(int i = 0; i < MissionManager.MissionLabels.Length; i++)
				{
					if(MissionManager.MissionAccomplished[i] == false)
					{
						stringMeasureTest = menuFont.MeasureString(MissionManager.MissionLabels[i]) * scaleMultiplier;
						if(currentOffset.Y <= textStart.Y && textStart.Y < currentOffset.Y + pageHeight)
							spriteBatch.DrawString(menuFont, MissionManager.MissionLabels[i], startString + textStart - currentOffset, Color.White, 0f, Vector2.Zero, scaleMultiplier, SpriteEffects.None, 0f);
						textStart.Y += stringMeasureTest.Y;
					}
				}
				
				textStart.Y += stringMeasureTest.Y * 0.5f;
				
				
				if(MissionManager.GetAccomplishedCount() > 0)
				{
					stringMeasureTest = menuFont.MeasureString(accomplishedString) * scaleMultiplier;
					if(currentOffset.Y <= textStart.Y && textStart.Y < currentOffset.Y + pageHeight)
						spriteBatch.DrawString(menuFont, accomplishedString, startString + textStart - currentOffset, Color.White, 0f, Vector2.Zero, scaleMultiplier, SpriteEffects.None, 0f);
					textStart.Y += stringMeasureTest.Y * 1.5f;
				}
				
				for(int i = 0; i < MissionManager.MissionLabels.Length; i++)
				{
					if(MissionManager.MissionAccomplished[i] == true)
					{
						stringMeasureTest = menuFont.MeasureString(MissionManager.MissionLabels[i]) * scaleMultiplier;
						if(currentOffset.Y <= textStart.Y && textStart.Y < currentOffset.Y + pageHeight)
							spriteBatch.DrawString(menuFont, MissionManager.MissionLabels[i], startString + textStart - currentOffset, Color.White, 0f, Vector2.Zero, scaleMultiplier, SpriteEffects.None, 0f);
						textStart.Y += stringMeasureTest.Y;
					}
				}
				
				
				spriteBatch.End();
				DrawMainMenu(movingOut);
			}
			// ------------------------------
			// Control
			// ------------------------------
			else if(currentScreen == GameScreen.Control)
			{
				float movingOut = currentSharedFadeTime / sharedFadeTime;
				
				engine.Draw((float)gameTime.ElapsedGameTime.TotalSeconds);
				
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
				
				spriteBatch.Draw(controlTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X,
		        	GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height / 2 - (int)(GraphicsDevice.Viewport.Bounds.Height * 0.16f * (controlTexture.Height / (float)GraphicsDevice.Viewport.Bounds.Height)),
		        	GraphicsDevice.Viewport.Bounds.Width, GraphicsDevice.Viewport.Bounds.Width / 2), Color.White * movingOut);
		        
				string tiltToTurnString = "Tilt to turn: " + (!PlayerStats.TiltToTurn? "off" : "on");
				spriteBatch.DrawString(hudFont, tiltToTurnString, new Vector2(GraphicsDevice.Viewport.Bounds.X + (int)(GraphicsDevice.Viewport.Bounds.Width * 0.64f),
					GraphicsDevice.Viewport.Bounds.Y + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.43f)),
					Color.White * movingOut, 0f, Vector2.Zero, GraphicsDevice.Viewport.Bounds.Height / 1080f * 1.5f, SpriteEffects.None, 0f);
					
				tiltToTurnString = "pro gamers don't use tilt";
				spriteBatch.DrawString(hudFont, tiltToTurnString, new Vector2(GraphicsDevice.Viewport.Bounds.X + (int)(GraphicsDevice.Viewport.Bounds.Width * 0.64f),
					GraphicsDevice.Viewport.Bounds.Y + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.49f)),
					Color.White * movingOut, 0f, Vector2.Zero, GraphicsDevice.Viewport.Bounds.Height / 1080f * 0.75f, SpriteEffects.None, 0f);
				
				string performanceModeString = "Vibration: " + (!PlayerStats.Vibration? "off" : "on");
				spriteBatch.DrawString(hudFont, performanceModeString, new Vector2(GraphicsDevice.Viewport.Bounds.X + (int)(GraphicsDevice.Viewport.Bounds.Width * 0.64f),
					GraphicsDevice.Viewport.Bounds.Y + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.54f)),
					Color.White * movingOut, 0f, Vector2.Zero, GraphicsDevice.Viewport.Bounds.Height / 1080f * 1.5f, SpriteEffects.None, 0f);
				spriteBatch.End();
				
				DrawBlackBorder(0f);
				DrawMainMenu(movingOut);
				
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
				DrawBackButton(movingOut);
				spriteBatch.End();
			}
			// ------------------------------
			// Audio
			// ------------------------------
			else if(currentScreen == GameScreen.Audio)
			{
				float movingOut = currentSharedFadeTime / sharedFadeTime;
				
				engine.Draw((float)gameTime.ElapsedGameTime.TotalSeconds);
				
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
				


				spriteBatch.Draw(audiobgTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X,
		        	GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Height / 2 - GraphicsDevice.Viewport.Bounds.Width / 2,
		        	GraphicsDevice.Viewport.Bounds.Width, GraphicsDevice.Viewport.Bounds.Width), Color.White * movingOut);
		        
				spriteBatch.End();
				
				DrawBlackBorder(0f);
				
				
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
				
				spriteBatch.Draw(audiobuttonsTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width * 0.175f),
		        	GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Height / 2 - (int)(GraphicsDevice.Viewport.Bounds.Width * 0.055f),
		        	(int)(GraphicsDevice.Viewport.Bounds.Width * 0.11f), (int)(GraphicsDevice.Viewport.Bounds.Width * 0.11f)), new Rectangle(SoundManager.IsMusicEnabled ? 0 : 155, 0, 155, 128), Color.White * movingOut);
		        
				spriteBatch.Draw(audiobuttonsTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width * 0.645f),
		        	GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Height / 2 - (int)(GraphicsDevice.Viewport.Bounds.Width * 0.051f),
		        	(int)(GraphicsDevice.Viewport.Bounds.Width * 0.12f), (int)(GraphicsDevice.Viewport.Bounds.Width * 0.12f)), new Rectangle(SoundManager.IsSfxEnabled ? 155 : 0, 128, 155, 128), Color.White * movingOut);
				
				DrawBackButton(movingOut);
				
				spriteBatch.End();
				DrawMainMenu(movingOut);
			}
			// ------------------------------
			// Game Over
			// ------------------------------
			else if(currentScreen == GameScreen.GameOver)
			{
				engine.Draw((float)gameTime.ElapsedGameTime.TotalSeconds);
				
				if(engine.DisplayEnding)
				{
					ending.Draw((float)gameTime.ElapsedGameTime.TotalSeconds, spriteBatch, GraphicsDevice, menuFont);
				}
				
				float colorAmount = currentGameoverFadeTime / gameoverFadeTime;
				
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
				
		        spriteBatch.Draw(gameoverTexture, GraphicsDevice.Viewport.Bounds, Color.White * colorAmount);
				
				float scoreFactor = 1.5f;
				float levelFactor = 1.0f;
				float scaleMultiplier = (float)GraphicsDevice.Viewport.Bounds.Width / 1920f;
				string scoreString = "Distance: " + distanceToDisplay.ToString("#,#0.#0", culture) + " miles";
				Vector2 distanceSize = hudFont.MeasureString(scoreString) * scoreFactor * scaleMultiplier;
				
				spriteBatch.DrawString(hudFont, scoreString, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width * 0.07f,
					GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height * 0.268f), Color.White * colorAmount,
					0f, Vector2.Zero, scoreFactor * scaleMultiplier, SpriteEffects.None, 0f);
				scoreString = "best: " + DeadEnd.GameState.PlayerStats.BestDistance.ToString("#,#0.#0", culture);
				spriteBatch.DrawString(hudFont, scoreString, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width * 0.11f,
					GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height * 0.268f + distanceSize.Y), Color.White * colorAmount,
					0f, Vector2.Zero, levelFactor * scaleMultiplier, SpriteEffects.None, 0f);
				
				scoreString = "Kills: " + killToDisplay;
				distanceSize = hudFont.MeasureString(scoreString) * scoreFactor * scaleMultiplier;
				spriteBatch.DrawString(hudFont, scoreString, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width * 0.07f,
					GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height * 0.42f), Color.White * colorAmount,
					0f, Vector2.Zero, scoreFactor * scaleMultiplier, SpriteEffects.None, 0f);
				scoreString = "best: " + DeadEnd.GameState.PlayerStats.BestKill;
				spriteBatch.DrawString(hudFont, scoreString, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width * 0.11f,
					GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height * 0.42f + distanceSize.Y), Color.White * colorAmount,
					0f, Vector2.Zero, levelFactor * scaleMultiplier, SpriteEffects.None, 0f);
				
				scoreString = "Max combo: " + comboToDisplay;
				distanceSize = hudFont.MeasureString(scoreString) * scoreFactor * scaleMultiplier;
				spriteBatch.DrawString(hudFont, scoreString, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width * 0.07f,
					GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height * 0.56f), Color.White * colorAmount,
					0f, Vector2.Zero, scoreFactor * scaleMultiplier, SpriteEffects.None, 0f);
				scoreString = "best: " + DeadEnd.GameState.PlayerStats.BestCombo;
				spriteBatch.DrawString(hudFont, scoreString, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width * 0.11f,
					GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height * 0.56f + distanceSize.Y), Color.White * colorAmount,
					0f, Vector2.Zero, levelFactor * scaleMultiplier, SpriteEffects.None, 0f);
				
				scoreString = "Cash earned:\n" + scoreToDisplay.ToString("C0", culture);
				distanceSize = hudFont.MeasureString(scoreString) * scoreFactor * scaleMultiplier;
				spriteBatch.DrawString(hudFont, scoreString, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width * 0.5f,
					GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height * 0.268f), Color.White * colorAmount,
					0f, Vector2.Zero, scoreFactor * scaleMultiplier, SpriteEffects.None, 0f);
				scoreString = "total cash:\n" + PlayerStats.CashFlow.ToString("C0", culture);
				spriteBatch.DrawString(hudFont, scoreString, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width * 0.5f,
					GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height * 0.268f + distanceSize.Y), Color.White * colorAmount,
					0f, Vector2.Zero, levelFactor * scaleMultiplier, SpriteEffects.None, 0f);
				
				
				spriteBatch.Draw(iconsTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Width * 0.625f), (int)(GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height * 0.620f),
					(int)(GraphicsDevice.Viewport.Bounds.Width * 0.2f),
					(int)(GraphicsDevice.Viewport.Bounds.Height * 0.20f)), new Rectangle(0, 448, 256, 128), Color.White * colorAmount);
				spriteBatch.Draw(iconsTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width * 0.45f), (int)(GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height * 0.66375f),
					(int)(GraphicsDevice.Viewport.Bounds.Width * 0.2f),
					(int)(GraphicsDevice.Viewport.Bounds.Height * 0.15625f)), new Rectangle(0, 348, 256, 100), Color.White * colorAmount);
				spriteBatch.Draw(iconsTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width * 0.8f), (int)(GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height * 0.620f),
					(int)(GraphicsDevice.Viewport.Bounds.Width * 0.2f),
					(int)(GraphicsDevice.Viewport.Bounds.Height * 0.20f)), new Rectangle(0, 576, 256, 128), Color.White * colorAmount);
				
				
				spriteBatch.End();
				
		        float borderTime; if(gameoverBorderOut == false) borderTime = gameoverBorderTime; else borderTime = blackBorderRemovalTime;
				DrawBlackBorder(1.0f - (currentGameoverBorderTime / borderTime));
				
				if(requestScreen == GameScreen.MainMenu)
				{
					DrawMainMenu(currentGameoverFadeTime / gameoverFadeTime);
				}
				
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
				
				DrawBackButton(colorAmount);
				
				spriteBatch.End();
			}
			// ------------------------------
			// Ending
			// ------------------------------
			else if(currentScreen == GameScreen.Ending)
			{
				if(ending.State != EndingState.FadeOut
		        && ending.State != EndingState.Animating
		        && ending.State != EndingState.Waiting
		        && ending.State != EndingState.FadeToMessage)
		        {
					engine.Draw((float)gameTime.ElapsedGameTime.TotalSeconds);
		        }
		        
				ending.Draw((float)gameTime.ElapsedGameTime.TotalSeconds, spriteBatch, GraphicsDevice, menuFont);
				
				DrawBlackBorder(1f - (currentGameoverBorderTime / gameoverBorderTime));
			}
			
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
			
			MissionManager.Draw(spriteBatch, GraphicsDevice, missionTexture, hudFont);
			
			spriteBatch.Draw(vignettingTexture, GraphicsDevice.Viewport.Bounds, Color.White);
			
			spriteBatch.End();
			
			base.Draw(gameTime);
		}
		
		private void DrawMainMenu(float blackBorderOut)
		{
			DrawBlackBorder(blackBorderOut);
			
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
			
	        spriteBatch.Draw(mainMenuTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width - GraphicsDevice.Viewport.Bounds.Height + (int)(GraphicsDevice.Viewport.Bounds.Height * blackBorderOut),
	        	GraphicsDevice.Viewport.Bounds.Y,
	        	GraphicsDevice.Viewport.Bounds.Height, GraphicsDevice.Viewport.Bounds.Height), Color.White);
			
	        spriteBatch.Draw(iconsTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width / 2 - GraphicsDevice.Viewport.Bounds.Height * 0.15f),
	        	(int)(GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height / 2 - GraphicsDevice.Viewport.Bounds.Height * 0.15f),
	        	(int)(GraphicsDevice.Viewport.Bounds.Height * 0.3f),
				(int)(GraphicsDevice.Viewport.Bounds.Height * 0.3f)),
				new Rectangle(256 * startButtonIcon, 807, 256, 217), Color.White * (1f - blackBorderOut));
			
			// Exit
	        spriteBatch.Draw(iconsTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Height * 0.055f),
		        	(int)(GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height * 0.055f),
		        	(int)(GraphicsDevice.Viewport.Bounds.Height * 0.06f * 0.64f),
					(int)(GraphicsDevice.Viewport.Bounds.Height * 0.06f)),
						new Rectangle(93, 724, 39, 61), Color.White * (1f - blackBorderOut));
			// Tuto
	        spriteBatch.Draw(iconsTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Height * 0.195f),
		        	(int)(GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height * 0.055f),
		        	(int)(GraphicsDevice.Viewport.Bounds.Height * 0.06f),
					(int)(GraphicsDevice.Viewport.Bounds.Height * 0.06f)),
						new Rectangle(150, 724, 61, 61), Color.White * (1f - blackBorderOut));
			
			if(IsFullGame == false)
			{
		        spriteBatch.Draw(fullgameTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width / 2 - (int)(GraphicsDevice.Viewport.Bounds.Height * 0.12917f),
		        	GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height - (int)(GraphicsDevice.Viewport.Bounds.Height * 0.175f),
		        	(int)(GraphicsDevice.Viewport.Bounds.Height * 0.2853f),
					(int)(GraphicsDevice.Viewport.Bounds.Height * 0.175f)),
						new Rectangle(0, 0, 155, 105), Color.White * (1f - blackBorderOut));
			}
			
			string buttonText = "How to\n  play";
			float labelFactor = 1.10f;
			float scaleMultiplier = (float)GraphicsDevice.Viewport.Bounds.Height / 1080f;
			Vector2 labelSize = hudFont.MeasureString(buttonText) * labelFactor * scaleMultiplier;
			
			float padding = (GraphicsDevice.Viewport.Bounds.Height * 0.175f - labelSize.Y) / 2f;
			
			spriteBatch.DrawString(hudFont, buttonText, new Vector2(GraphicsDevice.Viewport.Bounds.X + padding,
					GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height - padding - labelSize.Y), Color.White * (1f - blackBorderOut),
					0f, Vector2.Zero, labelFactor * scaleMultiplier, SpriteEffects.None, 0f);
					
			spriteBatch.End();
		}
		
		private void DrawBlackBorder(float movingOut)
		{
			int blackBorderHeight = (int)(GraphicsDevice.Viewport.Bounds.Height * 0.175f);
			
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
	        spriteBatch.Draw(opaqueWhiteTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X,
	        	GraphicsDevice.Viewport.Bounds.Y,
				GraphicsDevice.Viewport.Bounds.Width, blackBorderHeight - (int)(blackBorderHeight * movingOut)), blackBorderColor);
	        spriteBatch.Draw(opaqueWhiteTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X,
	        	GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height - blackBorderHeight + (int)(blackBorderHeight * movingOut),
				GraphicsDevice.Viewport.Bounds.Width, blackBorderHeight - (int)(blackBorderHeight * movingOut)), blackBorderColor);
			spriteBatch.End();
		}
		
		private void HideExitButton(float blackBorderOut)
		{
			int blackBorderHeight = (int)(GraphicsDevice.Viewport.Bounds.Height * 0.175f);
			
			int iconWidth = (int)(GraphicsDevice.Viewport.Bounds.Height * 0.16f);
			spriteBatch.Draw(opaqueWhiteTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width - iconWidth + (int)(GraphicsDevice.Viewport.Bounds.Height * blackBorderOut),
				GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height - blackBorderHeight
				, iconWidth, blackBorderHeight), blackBorderColor);
		}

		private void DrawUpgradeMenu()
		{
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise);
			
			// Cadre
	        spriteBatch.Draw(opaqueWhiteTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.85f),
	        	GraphicsDevice.Viewport.Bounds.Y + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.18f + menuOffset),
	        	GraphicsDevice.Viewport.Bounds.Width, (int)(GraphicsDevice.Viewport.Bounds.Height * 0.215f * iconID.Length)), menuBackgroundColor);
			
			bool altColor = false;
			for(int i = 0; i < iconID.Length; i++)
			{
				if(selectedUpgradeItem == i)
					DrawUpgradeMenuItem(altColor, i, true);
				else
					DrawUpgradeMenuItem(altColor, i, false);
				
				altColor = !altColor;
			}
	        
			spriteBatch.End();
		}
		
		private void DrawUpgradeMenuItem(bool alt, int id, bool selected)
		{
    		int upgradeItemId = upgradeItemOrder[id];
			float itemHeight = (float)GraphicsDevice.Viewport.Bounds.Height * 0.2f;
			float itemICONWidth = itemHeight * 0.4f;
			float itemPadding = (float)GraphicsDevice.Viewport.Bounds.Height * 0.010f;
			float itemStartX = GraphicsDevice.Viewport.Bounds.Height * 0.242f + id * (itemHeight + itemPadding);
			
			spriteBatch.Draw(opaqueWhiteTexture, new Rectangle(GraphicsDevice.Viewport.Bounds.X + (int)(GraphicsDevice.Viewport.Bounds.Height * 0.85f),
	        	GraphicsDevice.Viewport.Bounds.Y + (int)(itemStartX + menuOffset),
	        	GraphicsDevice.Viewport.Bounds.Width, (int)itemHeight), selected ? itemSelectedColor : (alt? item2Color : item1Color));
			
			float width = GraphicsDevice.Viewport.Bounds.Width - (GraphicsDevice.Viewport.Bounds.X + (GraphicsDevice.Viewport.Bounds.Height * 0.89f) + itemPadding) - itemPadding;
			
			spriteBatch.Draw(opaqueWhiteTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Height * 0.89f + itemPadding),
	        	GraphicsDevice.Viewport.Bounds.Y + (int)(itemStartX + menuOffset + itemPadding + itemHeight / 2f),
	        	(int)width,
	        	(int)(itemHeight / 2f - itemPadding * 2f)), itemBackgroundColor);
	        	
	        float levelItemPadding = (width - itemPadding * (PlayerStats.MaxUpdrageLevel[upgradeItemId] + 1)) / PlayerStats.MaxUpdrageLevel[upgradeItemId];
        	for(int j = 0; j < PlayerStats.CurrentUpdrageLevel[upgradeItemId]; j++)
        	{
				spriteBatch.Draw(opaqueWhiteTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Height * 0.89f + itemPadding + itemPadding * (j + 1) + levelItemPadding * j),
		        	GraphicsDevice.Viewport.Bounds.Y + (int)(itemStartX + menuOffset + itemPadding + itemHeight / 2f + itemPadding),
		        	(int)levelItemPadding,
		        	(int)(itemHeight / 2f - itemPadding * 4f)), selected ? itemSelectedColor : (alt? item2Color : item1Color));
        	}
        	
        	// ICON
        	spriteBatch.Draw(iconsTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Height * 0.89f + itemPadding),
	        	GraphicsDevice.Viewport.Bounds.Y + (int)(itemStartX + menuOffset + itemPadding),
	        	(int)itemICONWidth, (int)itemICONWidth),
	        	new Rectangle(((iconID[upgradeItemId]) % 2) * 64, ((iconID[upgradeItemId]) / 2) * 64, 64, 64), Color.White);

			spriteBatch.DrawString(hudFont, PlayerStats.UpgradeLabel[upgradeItemId], new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Height * 0.89f
				+ itemPadding * 2f + itemICONWidth,
            	GraphicsDevice.Viewport.Bounds.Y + itemStartX + menuOffset + itemPadding),
            	Color.White, 0f, Vector2.Zero, 0.75f * (GraphicsDevice.Viewport.Bounds.Height / 1080f), SpriteEffects.None, 0f);
			string upgradeString = "";
			if(PlayerStats.CurrentUpdrageLevel[upgradeItemId] == PlayerStats.MaxUpdrageLevel[upgradeItemId])
			{
				upgradeString = "Maxed out";
			}
			else
			{
				upgradeString = "Price: " + PlayerStats.UpgradeCost[upgradeItemId, PlayerStats.CurrentUpdrageLevel[upgradeItemId]].ToString("C0", culture);
			}
			spriteBatch.DrawString(hudFont, upgradeString, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Height * 0.89f
				+ itemPadding * 2f + itemICONWidth,
            	GraphicsDevice.Viewport.Bounds.Y + itemStartX + menuOffset + itemPadding + itemHeight / 4f),
            	Color.White, 0f, Vector2.Zero, 0.75f * (GraphicsDevice.Viewport.Bounds.Height / 1080f), SpriteEffects.None, 0f);
		}
		
		private void DrawBackButton(float fade)
		{
	        spriteBatch.Draw(iconsTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Height * 0.055f),
	        	(int)(GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height - GraphicsDevice.Viewport.Bounds.Height * 0.115f),
	        	(int)(GraphicsDevice.Viewport.Bounds.Height * 0.06f * 1.164f),
				(int)(GraphicsDevice.Viewport.Bounds.Height * 0.06f)), new Rectangle(0, 724, 71, 61), Color.White * fade);
		}
		
		private void DrawGameCenterButton(float blackBorderOut, bool isConnecting)
		{
			if(isConnecting)
			{
		        spriteBatch.Draw(iconsTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width - GraphicsDevice.Viewport.Bounds.Height * 0.055f
		        	- (GraphicsDevice.Viewport.Bounds.Height * 0.06f * 0.774f)) + (int)(GraphicsDevice.Viewport.Bounds.Height * blackBorderOut),
		        	(int)(GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height - GraphicsDevice.Viewport.Bounds.Height * 0.115f),
					(int)(GraphicsDevice.Viewport.Bounds.Height * 0.06f * 0.774f),
					(int)(GraphicsDevice.Viewport.Bounds.Height * 0.06f)),
					new Rectangle(167, 263, 58, 75), Color.White);
			}
			else
			{
		        spriteBatch.Draw(iconsTexture, new Rectangle((int)(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width - GraphicsDevice.Viewport.Bounds.Height * 0.055f
		        	- (GraphicsDevice.Viewport.Bounds.Height * 0.1f)) + (int)(GraphicsDevice.Viewport.Bounds.Height * blackBorderOut),
		        	(int)(GraphicsDevice.Viewport.Bounds.Y + GraphicsDevice.Viewport.Bounds.Height - GraphicsDevice.Viewport.Bounds.Height * 0.135f),
					(int)(GraphicsDevice.Viewport.Bounds.Height * 0.1f),
					(int)(GraphicsDevice.Viewport.Bounds.Height * 0.1f)),
					new Rectangle(384, 652, 128, 128), Color.White);
			}
		}
		
		private void DrawLowFramerateMessage(float amount)
		{
			float scaleMultiplier = (float)GraphicsDevice.Viewport.Bounds.Height / 1080f;
			float titleSize = 1.7f * scaleMultiplier;
			float normalParagraphSize = 1.2f * scaleMultiplier;
			float bottomSize = 1.0f * scaleMultiplier;
			
			string title1 = "Woops...";
			string title2 = "Something is wrong";
			string paragraph1 = "Looks like Dead End does not run";
			string paragraph2 = "quite well on your device...";
			string paragraph3 = "We truly apologize for this. :-(";
			string bottomParagraph = "We hope to see you soon on a newer device";
			
			Vector2 title1Measure = menuFont.MeasureString(title1) * titleSize;
			Vector2 title2Measure = menuFont.MeasureString(title2) * titleSize;
			Vector2 paragraph1Measure = menuFont.MeasureString(paragraph1) * normalParagraphSize;
			Vector2 paragraph2Measure = menuFont.MeasureString(paragraph2) * normalParagraphSize;
			Vector2 paragraph3Measure = menuFont.MeasureString(paragraph3) * normalParagraphSize;
			Vector2 bottomParagraphMeasure = menuFont.MeasureString(bottomParagraph) * bottomSize;
			
			// Padding
			float padding = (GraphicsDevice.Viewport.Bounds.Height - title1Measure.Y - title2Measure.Y - paragraph1Measure.Y * 2f - paragraph2Measure.Y
				- paragraph3Measure.Y * 2f - bottomParagraphMeasure.Y) / 2f;
			float ypos = padding + GraphicsDevice.Viewport.Bounds.Y;
			
			spriteBatch.Draw(opaqueWhiteTexture, GraphicsDevice.Viewport.Bounds, blackBorderColor * amount);
			
			spriteBatch.DrawString(menuFont, title1, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width / 2
						- title1Measure.X / 2f, ypos), Color.White * amount,
					0f, Vector2.Zero, titleSize, SpriteEffects.None, 0f);
			ypos += title1Measure.Y;
			
			spriteBatch.DrawString(menuFont, title2, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width / 2
						- title2Measure.X / 2f, ypos), Color.White * amount,
					0f, Vector2.Zero, titleSize, SpriteEffects.None, 0f);
			ypos += title2Measure.Y + paragraph1Measure.Y;
			
			spriteBatch.DrawString(menuFont, paragraph1, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width / 2
						- paragraph1Measure.X / 2f, ypos), Color.White * amount,
					0f, Vector2.Zero, normalParagraphSize, SpriteEffects.None, 0f);
			ypos += paragraph1Measure.Y;
			
			spriteBatch.DrawString(menuFont, paragraph2, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width / 2
						- paragraph2Measure.X / 2f, ypos), Color.White * amount,
					0f, Vector2.Zero, normalParagraphSize, SpriteEffects.None, 0f);
			ypos += paragraph2Measure.Y;
			
			spriteBatch.DrawString(menuFont, paragraph3, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width / 2
						- paragraph3Measure.X / 2f, ypos), Color.White * amount,
					0f, Vector2.Zero, normalParagraphSize, SpriteEffects.None, 0f);
			ypos += paragraph3Measure.Y * 2f;
			
			spriteBatch.DrawString(menuFont, bottomParagraph, new Vector2(GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Width / 2
						- bottomParagraphMeasure.X / 2f, ypos), Color.White * amount,
					0f, Vector2.Zero, bottomSize, SpriteEffects.None, 0f);
		}

		private void UpdateTouch()
		{
			touchTap = false;
			
			while(TouchPanel.IsGestureAvailable)
			{
				GestureSample gesture = TouchPanel.ReadGesture();
				if (gesture.GestureType == GestureType.Tap)
				{
					touchTap = true;
					
					touchPosition.X = gesture.Position.X / GraphicsDevice.Viewport.Width;
					touchPosition.Y = gesture.Position.Y / GraphicsDevice.Viewport.Height;
				}
				else if(gesture.GestureType == GestureType.FreeDrag && currentScreen == GameScreen.Garage
					&& currentMenuDropTime == menuDropTime)
				{
					if(gesture.Position.X >= (GraphicsDevice.Viewport.Bounds.X + GraphicsDevice.Viewport.Bounds.Height * 0.85f))
					{
						menuOffset += gesture.Delta.Y;
						menuOffset = Math.Min(0, menuOffset);
						menuOffset = Math.Max(-(GraphicsDevice.Viewport.Bounds.Height * 0.215f) * iconID.Length + 10f, menuOffset);
						
						cold = false;
						if(menuOffset <= -(GraphicsDevice.Viewport.Bounds.Height * 0.215f) * iconID.Length + 20f)
						{
							cold = true;
							if(MissionManager.MissionAccomplished[9] == false)
							{
								MissionManager.ValidateMission(9);
								PlayerStats.SaveStats();
							}
						}
					}
				}
			}
		}
		
		private void UpdateInputs()
		{
			okButton = false;
			cancelButton = false;
			startButton = false;
			upButton = false;
			downButton = false;
			leftButton = false;
			rightButton = false;
			
	        if((gamePadState.Buttons.A == ButtonState.Pressed
			&& previousGamePadState.Buttons.A == ButtonState.Released)
				|| (keyboardState.IsKeyDown(Keys.Enter) && previousKeyboardState.IsKeyUp(Keys.Enter)))
	        {
	        	okButton = true;
	        }
	        if((gamePadState.Buttons.B == ButtonState.Pressed
			&& previousGamePadState.Buttons.B == ButtonState.Released)
				|| (gamePadState.Buttons.Back == ButtonState.Pressed
			&& previousGamePadState.Buttons.Back == ButtonState.Released)
				|| (keyboardState.IsKeyDown(Keys.Escape) && previousKeyboardState.IsKeyUp(Keys.Escape)))
	        {
	        	cancelButton = true;
	        }
	        if((gamePadState.Buttons.Start == ButtonState.Pressed
			&& previousGamePadState.Buttons.Start == ButtonState.Released)
				|| (keyboardState.IsKeyDown(Keys.Space) && previousKeyboardState.IsKeyUp(Keys.Space)))
	        {
	        	startButton = true;
	        }
	        if((gamePadState.DPad.Left == ButtonState.Pressed
		        && previousGamePadState.DPad.Left == ButtonState.Released) ||
				(gamePadState.ThumbSticks.Left.X <= -triggerDZ
		        && previousGamePadState.ThumbSticks.Left.X > -triggerDZ) || (keyboardState.IsKeyDown(Keys.Left) && previousKeyboardState.IsKeyUp(Keys.Left)))
	        {
				leftButton = true;
	        }
	        if((gamePadState.DPad.Right == ButtonState.Pressed
		        && previousGamePadState.DPad.Right == ButtonState.Released) ||
				(gamePadState.ThumbSticks.Left.X >= triggerDZ
		        && previousGamePadState.ThumbSticks.Left.X < triggerDZ) || (keyboardState.IsKeyDown(Keys.Right) && previousKeyboardState.IsKeyUp(Keys.Right)))
	        {
				rightButton = true;
	        }
	        if((gamePadState.DPad.Up == ButtonState.Pressed
		        && previousGamePadState.DPad.Up == ButtonState.Released) ||
				(gamePadState.ThumbSticks.Left.Y >= triggerDZ
		        && previousGamePadState.ThumbSticks.Left.Y < triggerDZ) || (keyboardState.IsKeyDown(Keys.Up) && previousKeyboardState.IsKeyUp(Keys.Up)))
	        {
				upButton = true;
	        }
	        if((gamePadState.DPad.Down == ButtonState.Pressed
		        && previousGamePadState.DPad.Down == ButtonState.Released) ||
				(gamePadState.ThumbSticks.Left.Y <= -triggerDZ
		        && previousGamePadState.ThumbSticks.Left.Y > -triggerDZ) || (keyboardState.IsKeyDown(Keys.Down) && previousKeyboardState.IsKeyUp(Keys.Down)))
	        {
				downButton = true;
	        }
		}
		
		protected override void OnDeactivated(object sender, EventArgs args)
		{
			SoundManager.Desactivate();
			base.OnDeactivated( sender, args);
		}

		protected override void OnActivated(object sender, EventArgs args)
		{
			SoundManager.Activate();
			base.OnActivated(sender, args);
		}
		
		private void OnDeviceReset(object sender, EventArgs arg)
		{
			if(engine != null)
			{
				engine.InitPostProcessEffects();
			}
		}
		
		protected override void OnExiting (object sender, EventArgs args)
		{
			MediaPlayer.Stop();
			exit = true;
			
			base.OnExiting(sender, args);
		}
	}
}
