/*
 * Runs the title-screen menus, the options sliders, and the hand-off into a game. In Start it
 * attaches one selection callback per MenuNavigation (and slider callbacks for options and
 * how-to-play), loads stored options, then starts the splash sequence. Each callback moves between
 * panels in the same order: hide the current CanvasGroup, show the next with a delay, turn the old
 * navigation off and the new one on. The slider values are read from and written to
 * StorageManager, and each change is applied to the mixer, the scene light and the camera
 * background right away. Games start only after the Fungus "View Game" block completes.
 */
using Fungus;
using UnityEngine;
using System;
using Rewired;
using UnityEngine.UI;
using UnityEngine.Audio;

namespace NordeNex
{
    public class GameSceneManager : MonoBehaviour
    {
        /// <summary>
        /// Single-instance handle, assigned in Awake. Other classes use it to reach ShowStartScreen
        /// and the game-start methods.
        /// </summary>
        public static GameSceneManager Instance;
        
        public Flowchart flowchart;
       
        /// <summary>
        /// Every entry is started together by StartAudio.
        /// </summary>
        public AudioSource[] backgroundMusic;
        public AudioMixer masterAudioMixer;


        //////////////////////////////////
        // Menu Variables
        //////////////////////////////////
        [Header("Menu Items")]
        public MenuNavigation startScreenMenu;
        public MenuNavigation optionsMenuNavigation;
        public MenuNavigation creditsMenuNavigation;
        public MenuNavigation confirmDeleteDataMenuNavigation;
        public MenuNavigation leaderboardMenuNavigation;
        public MenuNavigation howToPlayMenuNavigation;

        /// <summary>
        /// Each group is paired with the MenuNavigation of the same panel. A panel is only usable
        /// when its group is shown and its navigation is turned on.
        /// </summary>
        public CanvasGroup startMenuCanvasGroup;
        public CanvasGroup optionsMenuCanvasGroup;
        public CanvasGroup creditsCanvasGroup;
        public CanvasGroup confirmDeleteDataCanvasGroup;
        public CanvasGroup howToPlayMenuCanvasGroup;
        /// <summary>
        /// Only the x of this anchor is used. The cursor keeps its own y when it is sent off
        /// screen.
        /// </summary>
        public Transform cursorAnchorRightOffScreen;

        //////////////////////////////////
        // Volume Sliders Variables
        //////////////////////////////////
        [Header("Volume Sliders")]
        public float sliderSpeed = 0.10f;
        /// <summary>
        /// This is in normalized scroll units per second at full axis. At 1.0, holding the stick
        /// scrolls the whole how-to-play page in about one second.
        /// </summary>
        public float howToPlaySliderSpeed = 1.0f;
        public Transform musicSliderLeftAnchor;
        public Transform musicSliderRightAnchor;
        public Transform musicSliderIcon;
        public Transform sfxSliderLeftAnchor;
        public Transform sfxSliderRightAnchor;
        public Transform sfxSliderIcon;
        public AudioClipSettings sfxSliderSound;
        /// <summary>
        /// These strings must match parameters exposed on the mixer asset. AudioMixer.SetFloat
        /// returns false and changes nothing if a name is not found.
        /// </summary>
        string mixerMusicVolumeParameter = "MusicVolume";
        string mixerSfxVolumeParameter = "SfxVolume";

        /// <summary>
        /// These defaults only last until Start, when RefreshOptionsFromStorage overwrites them
        /// with stored values.
        /// </summary>
        private float musicVolumeSliderValue = 1.0f;
        private float sfxVolumeSliderValue = 1.0f;

        //////////////////////////////////
        // Brightness Slider Variables
        //////////////////////////////////
        [Header("Brightness Slider")]
        public Transform brightnessSliderLeftAnchor;
        public Transform brightnessSliderRightAnchor;
        public Transform brightnessSliderIcon;
        public Light sceneBrightnessLight;
        public Camera brightnessForestCamera;

        /// <summary>
        /// Until RefreshOptionsFromStorage runs, this is 0, the darkest setting.
        /// </summary>
        private float brightnessSliderValue;

        //////////////////////////////////
        // How To Play Variables
        //////////////////////////////////
        [Header("How To Play")]
        public ScrollRect howToPlayScrollbar;
        
        /// <summary>
        /// Decides where Back from the leaderboard returns to. It is true when the leaderboard was
        /// opened by ShowStartScreen after a game, and false when opened from the options menu.
        /// </summary>
        bool dismissLeaderboardToStartScreen = false;

        //////////////////////////////////
        // Intro Sequence Variables
        //////////////////////////////////
        string blockNameSplash = "View Splash";
        /// <summary>
        /// These must match block names in the assigned Fungus flowchart exactly. They are looked
        /// up by name at run time.
        /// </summary>
        string blockNameViewStartScene = "View Start Screen";
        string blockNameViewGame = "View Game";



        private void Awake()
        {
            // Set in Awake so it is assigned before any Start method runs in the scene.
            Instance = this;
            InitializeTelemetryLogging();
        }

        private void InitializeTelemetryLogging()
        {
            // false because if someone has it enabled and doesn't have a test.config they should get overriden.
            Telemetry.EnableLoggingToFile = false;
            if (Config.testConfigEnabled && Config.test.logTelemetryToFile)
            {
                Telemetry.EnableLoggingToFile = true;
            }
        }

        // Use this for initialization
        void Start()
        {
            // The callbacks are wired in Start rather than Awake, so the MenuNavigation components
            // have finished their own Awake before they are configured.
            startScreenMenu.selectionCallback = this.SelectStartMenuButton;
            optionsMenuNavigation.selectionCallback = this.SelectOptionsMenuButton;
            optionsMenuNavigation.sliderCallback = this.SelectOptionsMenuSlider;
            creditsMenuNavigation.selectionCallback = this.SelectCreditsMenuButton;
            confirmDeleteDataMenuNavigation.selectionCallback = this.SelectConfirmDeleteDataMenuButton;
            leaderboardMenuNavigation.selectionCallback = this.SelectLeaderboardMenuButton;
            howToPlayMenuNavigation.selectionCallback = this.SelectHowToPlayMenuButton;
            howToPlayMenuNavigation.sliderCallback = this.SelectHowToPlayMenuSlider;
            // Stored volumes and brightness are applied before the splash, so the mixer and
            // lighting already match the player's settings when anything is shown.
            RefreshOptionsFromStorage();

            // With the test config's skip flag, the splash manager runs its skip path instead, and
            // the "View Splash" block is not executed.
            if (Config.testConfigEnabled && Config.test.skipSplashScreen)
            {
                SplashScreenManager.Instance.SkippingSplashScreenActions();
            }
            else
            {
                SplashScreenManager.Instance.StartSplashScreen();
                flowchart.ExecuteBlock(blockNameSplash);
            }
        }

        /// <summary>
        /// Starts every background source at once, so layered tracks begin in step. Nothing in this
        /// class calls it.
        /// </summary>
        public void StartAudio()
        {
            foreach (var audioSource in backgroundMusic)
            {
                audioSource.Play();
            }
        }

        public void Update()
        {
            // Test-config shortcut. Pressing C jumps straight to the campaign map from any state.
            if (Config.testConfigEnabled && Input.GetKeyDown(KeyCode.C))
            {
                PlayCampaignMode();
            }
        }

        /// <summary>
        /// Called with defaults to show the plain start menu, and with showLeaderboard true after
        /// an endless game to show the score first. Either way every other menu panel is hidden and
        /// its navigation turned off, so this can be called from any screen.
        /// </summary>
        public void ShowStartScreen(bool showLeaderboard = false, int gameScore = 0)
        {
            dismissLeaderboardToStartScreen = showLeaderboard;
            if (showLeaderboard)
            {
                // The start menu is hidden here. Back from the leaderboard will show it, because
                // dismissLeaderboardToStartScreen was just set true.
                startMenuCanvasGroup.Hide();
                LeaderboardManager.Instance.TurnOn(showLeaderboard, gameScore);
            } 
            else
            {
                startMenuCanvasGroup.Show(delay: true);
                LeaderboardManager.Instance.TurnOff();
            }

            optionsMenuCanvasGroup.Hide();
            creditsCanvasGroup.Hide();
            confirmDeleteDataCanvasGroup.Hide();
            howToPlayMenuCanvasGroup.Hide();
            // Other systems read this flag. It is cleared again when a game mode is chosen.
            GlobalStateManager.Instance.isStartScreenOpen = true;
            flowchart.ExecuteBlock(blockNameViewStartScene);
            optionsMenuNavigation.TurnOff();
            creditsMenuNavigation.TurnOff();
            confirmDeleteDataMenuNavigation.TurnOff();
            // The callback reads the captured showLeaderboard. Start-menu input is only enabled
            // when no leaderboard covers the menu; otherwise SelectLeaderboardMenuButton turns it
            // on later.
            Util.ExecuteCallbackAfterDelay(this, () =>
            {
                if (!showLeaderboard)
                {
                    startScreenMenu.TurnOn();
                }
            });
        }

        //////////////////////////////////
        // Start Screen Menu Actions
        //////////////////////////////////
        private void PlayCampaignMode()
        {
            Telemetry.LogEvent(TelemetryCategory.Menu, "Enter campaign mode");

            // Sends the menu cursor to the off-screen anchor's x while keeping its current y. For
            // example, a cursor at y=2 with the anchor at (10, 5) moves toward (10, 2), a
            // horizontal slide.
            MoveTo moveTo = startScreenMenu.cursorMoveTo;
            Vector3 destination = cursorAnchorRightOffScreen.transform.position;
            destination.y = moveTo.transform.position.y;
            moveTo.SetDestination(destination);

            // Menu input stops before the map transition, so no further selections reach
            // SelectStartMenuButton.
            startScreenMenu.TurnOff();
            GlobalStateManager.Instance.isStartScreenOpen = false;
            WorldMapManager.Instance.TransitionToMap();
        }

        /// <summary>
        /// Index 0 starts endless mode, 1 opens options, 2 opens how-to-play and 3 quits. Any other
        /// index does nothing. It returns true for every index.
        /// </summary>
        public bool SelectStartMenuButton(int selectedIndex)
        {
            if (selectedIndex == 0)
            {
                Telemetry.LogEvent(TelemetryCategory.Menu, "Start endless mode");

                MoveTo moveTo = startScreenMenu.cursorMoveTo;
                Vector3 destination = cursorAnchorRightOffScreen.transform.position;
                destination.y = moveTo.transform.position.y;
                moveTo.SetDestination(destination);

                startScreenMenu.TurnOff();
                GlobalStateManager.Instance.isStartScreenOpen = false;
                // Runs the same cursor exit as PlayCampaignMode, then goes through the
                // flowchart-driven StartEndlessModeGame.
                Instance.StartEndlessModeGame();
            }
            else if (selectedIndex == 1)
            {
                startMenuCanvasGroup.Hide();
                optionsMenuCanvasGroup.Show(delay: true);
                startScreenMenu.TurnOff();
                optionsMenuNavigation.TurnOn();
            }
            else if (selectedIndex == 2)
            {
                startMenuCanvasGroup.Hide();
                howToPlayMenuCanvasGroup.Show(delay: true);
                startScreenMenu.TurnOff();
                howToPlayMenuNavigation.TurnOn();
                // Resets the scroll view to the top. In a ScrollRect, 1.0 is the top, so the page
                // always opens at its first entry.
                howToPlayScrollbar.verticalNormalizedPosition = 1.0f;
            }
            else if (selectedIndex == 3)
            {
                // Application.Quit has no effect inside the Unity editor; it only closes a built
                // player.
                Application.Quit();
            }
            return true;
        }

        //////////////////////////////////
        // Options Menu Actions
        //////////////////////////////////
        
        public bool SelectOptionsMenuButton(int selectedIndex)
        {
            // Indices 0 to 2 return false and change no panel. The same three rows are driven
            // through SelectOptionsMenuSlider.
            if (selectedIndex == 0)
            {
                // we shouldn't get here, this option is disabled.
                return false;
            }
            else if (selectedIndex == 1)
            {
                // we shouldn't get here, this option is disabled.
                return false;
            }
            else if (selectedIndex == 2)
            {
                // we shouldn't get here, this option is disabled.
                return false;
            }
            else if (selectedIndex == 3)
            {
                Telemetry.LogEvent(TelemetryCategory.Menu, "Open credits");
                optionsMenuCanvasGroup.Hide();
                creditsCanvasGroup.Show(delay: true);
                optionsMenuNavigation.TurnOff();
                creditsMenuNavigation.TurnOn();
            }
            else if (selectedIndex == 4)
            {
                // This only opens the confirmation panel. Data is cleared in
                // SelectConfirmDeleteDataMenuButton.
                optionsMenuCanvasGroup.Hide();
                confirmDeleteDataCanvasGroup.Show(delay: true);
                optionsMenuNavigation.TurnOff();
                confirmDeleteDataMenuNavigation.TurnOn();
            }
            else if (selectedIndex == 5)
            {
                optionsMenuCanvasGroup.Hide();
                optionsMenuNavigation.TurnOff();
                // Back on the leaderboard will return to this options menu, not the start screen.
                dismissLeaderboardToStartScreen = false;
                LeaderboardManager.Instance.TurnOn(false, 0);
            }
            else if (selectedIndex == 6 || selectedIndex == -1)
            {
                // Index 6 and -1 are handled as Back. The cursor stays hidden when the start menu
                // reappears.
                optionsMenuCanvasGroup.Hide();
                startMenuCanvasGroup.Show(delay: true);
                optionsMenuNavigation.TurnOff();
                startScreenMenu.TurnOn(showCursor: false);
            }
            return true;
        }

        // selected index corresponds to the options that are sliders 
        // (0 = music volume, 1 = sfx volume, 2 = brightness)
        public void SelectOptionsMenuSlider(int selectedIndex, float axisValue)
        {
            // do nothing if the player isn't holding 'left' or 'right'
            if (axisValue == 0)
            {
                return;
            }
            // The value moves by frame time, so speed does not depend on frame rate. For example,
            // with sliderSpeed 0.1, full right input and a 0.016 s frame, it moves 0.0016 per
            // frame. That is about 0.1 per second, so a full sweep takes about 10 seconds. The
            // result is clamped to 0..1 and saved on every frame the input is held.
            if (selectedIndex == 0)
            {
                float movementByTime = Time.deltaTime * axisValue * sliderSpeed;
                musicVolumeSliderValue = Mathf.Clamp01(musicVolumeSliderValue + movementByTime);
                StorageManager.SetMusicVolumeLevel(musicVolumeSliderValue);
                UpdateSliderPositions();
            }
            else if (selectedIndex == 1)
            {
                // The old value is kept so the feedback sound plays only when the value really
                // changed. Holding right at 1.0 clamps back to 1.0 and stays silent.
                float initialValue = sfxVolumeSliderValue;
                float movementByTime = Time.deltaTime * axisValue * sliderSpeed;
                sfxVolumeSliderValue = Mathf.Clamp01(sfxVolumeSliderValue + movementByTime);
                StorageManager.SetSfxVolumeLevel(sfxVolumeSliderValue);
                if (!Mathf.Approximately(initialValue, sfxVolumeSliderValue))
                {
                    AudioManager.Instance.PlayOneShot(sfxSliderSound, preventOverlap: true);
                }
                UpdateSliderPositions();
            }
            else if (selectedIndex == 2)
            {
                float movementByTime = Time.deltaTime * axisValue * sliderSpeed;
                brightnessSliderValue = Mathf.Clamp01(brightnessSliderValue + movementByTime);
                StorageManager.SetBrightnessLevel(brightnessSliderValue);
                UpdateBrightnessSlider();
            }
        }

        /// <summary>
        /// Recomputes both volume icons and both mixer values from the current fields, whichever
        /// slider moved. Each icon's x is placed between its anchors by the 0..1 value; for
        /// example, 0.25 puts it a quarter of the way from the left anchor.
        /// </summary>
        void UpdateSliderPositions()
        {
            // set position of music volume slider
            float musicX = Mathf.Lerp(musicSliderLeftAnchor.position.x,  musicSliderRightAnchor.position.x, musicVolumeSliderValue);
            musicSliderIcon.position = VectorHelper.SetX(musicSliderIcon.position, musicX);

            // set position of sfx volume slider
            float sfxX = Mathf.Lerp(sfxSliderLeftAnchor.position.x, sfxSliderRightAnchor.position.x, sfxVolumeSliderValue);
            sfxSliderIcon.position = VectorHelper.SetX(sfxSliderIcon.position, sfxX);
            

            // Converts the linear 0..1 slider value to decibels. The clamp to 0.001 keeps Log10 away
            // from zero, so the floor is -60 dB (20 * log10(0.001)), and 0.5 gives about -6 dB.
            float volumeDb = Mathf.Log10(Mathf.Clamp(musicVolumeSliderValue, 0.001f, 1.0f)) * 20.0f;
            masterAudioMixer.SetFloat(mixerMusicVolumeParameter, volumeDb);
            float sfxVolumeDb = Mathf.Log10(Mathf.Clamp(sfxVolumeSliderValue, 0.001f, 1.0f)) * 20.0f;
            masterAudioMixer.SetFloat(mixerSfxVolumeParameter, sfxVolumeDb);
        }

        /// <summary>
        /// Applies the brightness value in three places: the icon position, the light intensity
        /// (which equals the slider value, so 0 to 1) and the camera background colour.
        /// </summary>
        void UpdateBrightnessSlider()
        {
            // move the slider icon
            float brightnessX = Mathf.Lerp(brightnessSliderLeftAnchor.position.x, brightnessSliderRightAnchor.position.x, brightnessSliderValue);
            brightnessSliderIcon.position = VectorHelper.SetX(brightnessSliderIcon.position, brightnessX);

            // Adjust the light
            sceneBrightnessLight.intensity = brightnessSliderValue;

            // Adjust sprite color
            float spriteH;
            float spriteS;
            float spriteV;
            // Hue and saturation are taken from the current background colour and kept. Only the
            // HSV value is replaced, so repeated calls do not drift the tint.
            Color.RGBToHSV(brightnessForestCamera.backgroundColor, out spriteH, out spriteS, out spriteV);
            // valueByBrightness is the color's value, between 49 and 83 percent
            float valueByBrightness = Mathf.Lerp(49.0f, 83.0f, brightnessSliderValue) / 100.0f;
            // For example, a slider value of 0.5 gives Lerp(49, 83, 0.5) = 66, so the background
            // gets value 0.66 with its hue unchanged.
            Color newSpriteColor = Color.HSVToRGB(spriteH, spriteS, valueByBrightness);
            brightnessForestCamera.backgroundColor = newSpriteColor;
        }

        /// <summary>
        /// Used at Start and after data deletion. It reloads all three values, then pushes them to
        /// the icons, mixer, light and camera.
        /// </summary>
        private void RefreshOptionsFromStorage()
        {
            musicVolumeSliderValue = StorageManager.GetMusicVolumeLevel();
            sfxVolumeSliderValue = StorageManager.GetSfxVolumeLevel();
            brightnessSliderValue = StorageManager.GetBrightnessLevel();
            UpdateSliderPositions();
            UpdateBrightnessSlider();
        }

        //////////////////////////////////
        // Credits Menu Actions
        //////////////////////////////////
        // <option choice='Back'/>
        public bool SelectCreditsMenuButton(int selectedIndex)
        {
            // The credits panel has only Back, so index 0 and -1 return to options. Other indices
            // leave the panel open.
            if (selectedIndex == 0 || selectedIndex == -1)
            {
                creditsCanvasGroup.Hide();
                creditsMenuNavigation.TurnOff();
                optionsMenuCanvasGroup.Show(delay: true);
                optionsMenuNavigation.TurnOn(showCursor: false);
            }
            return true;
        }

        //////////////////////////////////
        // Leaderboard Menu Actions
        //////////////////////////////////
        // <option choice = "Back" />
        public bool SelectLeaderboardMenuButton(int selectedIndex)
        {
            if (selectedIndex == 0 || selectedIndex == -1)
            {
                // The same flag set by ShowStartScreen or the options Leaderboard entry picks the
                // return screen. The cursor stays hidden on either.
                if (dismissLeaderboardToStartScreen)
                {
                    LeaderboardManager.Instance.TurnOff();
                    startMenuCanvasGroup.Show(delay: true);
                    startScreenMenu.TurnOn(showCursor: false);
                }
                else
                {
                    LeaderboardManager.Instance.TurnOff();
                    optionsMenuCanvasGroup.Show(delay: true);
                    optionsMenuNavigation.TurnOn(showCursor: false);
                }
            }
            return true;
        }

        //////////////////////////////////
        // Confirm Delete Data Menu Actions
        //////////////////////////////////
        // <option choice = "Back" />
        // <option choice = "Delete" />
        public bool SelectConfirmDeleteDataMenuButton(int selectedIndex)
        {
            // Back leaves every branch empty. Both outcomes then fall through to the shared
            // return-to-options steps below.
            if (selectedIndex == 0 || selectedIndex == -1)
            {
                // do nothing. This will fall through to hiding the canvas and showing the options menu
                // do not clear data!
            }
            else if (selectedIndex == 1)
            {
                // clear data!
                Telemetry.LogEvent(TelemetryCategory.Menu, "Delete Data action confirmed");
                // After storage is cleared, every dependent view is refreshed from it: antler
                // growth, leaderboard rankings with recent results dropped, and the option
                // sliders. Stored defaults then appear at once.
                StorageManager.ClearAll();
                AntlerGrowthBehavior.RefreshAll();
                LeaderboardManager.Instance.RefreshLeaderboard(fetchRankingsFromStorage: true, clearRecentResults: true);
                RefreshOptionsFromStorage();
            }
            // These steps run for every index, including ones with no branch, so any selection
            // closes the confirmation panel.
            confirmDeleteDataCanvasGroup.Hide();
            confirmDeleteDataMenuNavigation.TurnOff();
            optionsMenuCanvasGroup.Show(delay: true);
            optionsMenuNavigation.TurnOn(showCursor: false);
            return true;
        }

        //////////////////////////////////
        // How To Play actions
        //////////////////////////////////
        // <choice = "Back" />
        public bool SelectHowToPlayMenuButton(int selectedIndex)
        {
            // The index is ignored. Any selection, including -1, returns to the start menu.
            howToPlayMenuCanvasGroup.Hide();
            howToPlayMenuNavigation.TurnOff();
            startMenuCanvasGroup.Show(delay: true);
            startScreenMenu.TurnOn(showCursor: false);
            return true;
        }

        // selected index corresponds to the up/down movements
        public void SelectHowToPlayMenuSlider(int selectedIndex, float axisValue)
        {
            // do nothing if the player isn't holding 'left' or 'right'
            if (axisValue == 0)
            {
                return;
            }
            
            // For example, with howToPlaySliderSpeed 1.0, an axis of -0.5 and a 0.02 s frame, the
            // position falls by 0.01 (scrolling down). It is clamped so it stays between 0
            // (bottom) and 1 (top).
            float movementByTime = Time.deltaTime * axisValue * howToPlaySliderSpeed;
            float newValue = Mathf.Clamp01(howToPlayScrollbar.verticalNormalizedPosition + movementByTime);
            howToPlayScrollbar.verticalNormalizedPosition = newValue;
        }

        /// <summary>
        /// The level config and storage id are captured by the callback. The game starts, and
        /// isGameActive is set, only when the "View Game" block completes.
        /// </summary>
        public void LevelSelectedFromWorldMap(LevelConfigSO levelConfig, string levelStorageId)
        {
            System.Action callback = () =>
            {
                GhostGameManager.Instance.StartGame(levelConfig, levelStorageId, false);
                GlobalStateManager.Instance.isGameActive = true;
            };
            // The block is looked up by name so the completion callback can be attached to
            // ExecuteBlock.
            Block block = flowchart.FindBlock(blockNameViewGame);
            flowchart.ExecuteBlock(block, onComplete: callback);
        }

        /// <summary>
        /// Same flow as LevelSelectedFromWorldMap, but with no level config or storage id, and the
        /// endless flag set to true.
        /// </summary>
        public void StartEndlessModeGame()
        {
            System.Action callback = () =>
            {
                GhostGameManager.Instance.StartGame(null, null, true);
                GlobalStateManager.Instance.isGameActive = true;
            };
            Block block = flowchart.FindBlock(blockNameViewGame);
            flowchart.ExecuteBlock(block, onComplete: callback);
        }
    }
}
