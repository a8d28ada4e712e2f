/*
 * Builds the whole game scene in code. Build creates an empty GameScene and hands Assemble to
 * Host.LoadScene; Assemble creates the config and then runs the Build steps in a fixed order. Each
 * step stores what it makes in the public fields, and later steps wire those fields into managers.
 * So the prefabs exist before the levels that name them, and the levels exist before the game
 * manager and world map that use them. Static helpers at the end make the pieces: objects placed
 * in local units, blank sprites at 100 pixels per unit, colliders, clips, hidden canvas groups,
 * localized labels and vertical menus.
 */
using System.IO;
using System.Linq;
using Fungus;
using NordeNex;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The game's scene as the engine would load it: every manager, menu, prefab and level config,
/// built from the project's classes with blank placeholder art and sounds. The example runs it;
/// the tests build it too (call Host.Reset() first when building again in the same process).
/// </summary>
public class GameScene
{
    public GameConfigSO config;

    // Managers
    public ConfigManager configManager;
    public AudioManager audioManager;
    public InputManager inputManager;
    public LocalizationManager localizationManager;
    public GlobalStateManager globalState;
    public GameSceneManager gameSceneManager;
    public SplashScreenManager splashScreenManager;
    public LeaderboardManager leaderboardManager;
    public UIManager uiManager;
    public GhostGameManager ghostGameManager;
    public EnemySpawnerBehavior enemySpawner;
    public ShieldGhostSpawner shieldGhostSpawner;
    public LaserSpawner laserSpawner;
    public WeatherManager weatherManager;
    public WindWeatherEvent windEvent;
    public RainWeatherEvent rainEvent;
    public BlizzardWeatherEvent blizzardEvent;
    public ShrinkManager shrinkManager;
    public WorldMapManager worldMapManager;
    public NordeNex.ScreenCapture screenCapture;

    // Scene pieces
    public Camera mainCamera;
    public Camera captureCamera;
    public Light sceneLight;
    public AudioMixer mixer;
    public Flowchart flowchart;
    /// <summary>
    /// Two looping sources, music and then ambience, with ambience parented under the music object;
    /// GameSceneManager receives this same array.
    /// </summary>
    public AudioSource[] backgroundMusic;
    public AudioSource musicSource;
    public AudioSource sfxSource;
    public CameraFilterPack_Atmosphere_Rain rainFilter;
    public CameraFilterPack_Blizzard blizzardFilter;
    /// <summary>
    /// BuildMenus assigns these to the same transforms it hands to GameSceneManager, so callers can
    /// read where the slider icons are.
    /// </summary>
    public Transform musicSliderIcon, sfxSliderIcon, brightnessSliderIcon;
    public ScrollRect howToPlayScroll;
    public SpriteRenderer fullSizeComparison;
    public GameObject darknessImage;
    public GameObject shakeObjectParent;
    public GameObject windVisuals;
    public GameEvent gameEvent;
    public GameEventListener gameEventListener;

    // Menus and canvas groups
    public MenuNavigation startMenu, optionsMenu, creditsMenu, confirmDeleteMenu, leaderboardMenu, howToPlayMenu, pauseMenu;
    public CanvasGroup splashGroup, fadeGroup, startGroup, optionsGroup, creditsGroup, confirmDeleteGroup, howToPlayGroup;
    public CanvasGroup leaderboardGroup, closeLeaderboardGroup, latestScoreGroup, newRecordGroup;
    public CanvasGroup gameGroup, gameOverGroup, gameWonGroup, pausedGroup, superchargeGroup;
    public CanvasGroup worldMapGroup, worldMapDebugGroup;
    /// <summary>
    /// Ten name-entry labels, one per character, shared with LeaderboardManager.
    /// </summary>
    public Text[] letterSlots;

    // Prefabs
    public GameObject playerPrefab, ghostPrefab, wavyGhostPrefab, shatterBugPrefab, explosionPrefab;
    public GameObject bossPrefab, slowShotPrefab, shieldGhostPrefab, laserGhostPrefab, laserBeamPrefab;
    public GameObject raindropPrefab, petalEmitterPrefab, petalPrefab, deathEffectPrefab;

    // Levels
    public EndlessModeConfigSO endlessConfig;
    /// <summary>
    /// The three levels used by the endless tiers, in tier order.
    /// </summary>
    public LevelConfigSO[] endlessLevels;
    /// <summary>
    /// Six levels in world order; BuildWorldMap puts the first three in world "1" and the last
    /// three in world "2".
    /// </summary>
    public LevelConfigSO[] campaignLevels;
    public WorldMapWorldData[] worlds;

    /// <summary>
    /// The scene is returned at once, and its fields are filled by Assemble when Host.LoadScene
    /// runs the callback; testConfig and configure are only passed through.
    /// </summary>
    public static GameScene Build(bool testConfig, System.Action<GameConfigSO> configure = null)
    {
        var scene = new GameScene();
        Host.LoadScene(() => scene.Assemble(testConfig, configure));
        return scene;
    }

    /// <summary>
    /// BuildPrefabs must come before BuildLevels, whose enemy lists and boss level hold prefab
    /// references. BuildLevels must come before BuildGame (endless config) and BuildWorldMap
    /// (campaign levels). BuildCameraAndAudio must come before BuildMenus and BuildGame, which wire
    /// its camera, light, mixer, music and filters.
    /// </summary>
    void Assemble(bool testConfig, System.Action<GameConfigSO> configure)
    {
        // Config first: other components read it in their Awake.
        config = ScriptableObject.CreateInstance<GameConfigSO>();
        config.name = "GameConfig";
        // Only the client version and the default record name are set; every other GameConfig
        // field keeps its default.
        config.gameConfig = new GameConfig { clientVersion = "1.0.0", defaultNewRecordName = "GHOST" };
        config.enableTestConfig = testConfig;
        config.testConfig = new TestConfig();
        config.demoConfig = new DemoConfig();
        // configure runs after the test and demo configs exist but before ConfigManager is
        // created, so a test can change any part of the config; a null callback is skipped.
        configure?.Invoke(config);
        configManager = Obj("ConfigManager").AddComponent<ConfigManager>();
        configManager.config = config;

        BuildCameraAndAudio();
        BuildInputAndLocalization();
        globalState = Obj("GlobalStateManager").AddComponent<GlobalStateManager>();
        shrinkManager = Obj("ShrinkManager").AddComponent<ShrinkManager>();
        BuildPrefabs();
        BuildLevels();
        BuildMenus();
        BuildGame();
        BuildWorldMap();
        BuildDecorations();
    }

    void BuildCameraAndAudio()
    {
        // Both cameras sit at z = -10, in front of the z = 0 plane where the sprites lie.
        // Orthographic size 5 shows 10 world units of height, so y runs from -5 to 5 around the
        // origin.
        var cameraObject = Obj("Main Camera", null, 0, 0, -10);
        cameraObject.tag = "MainCamera";
        mainCamera = cameraObject.AddComponent<Camera>();
        mainCamera.orthographic = true;
        mainCamera.orthographicSize = 5;
        mainCamera.backgroundColor = new Color(0.25f, 0.45f, 0.3f);
        // The rain and blizzard filters live on the main camera; BuildGame later hands them to the
        // rain and blizzard weather events.
        rainFilter = cameraObject.AddComponent<CameraFilterPack_Atmosphere_Rain>();
        blizzardFilter = cameraObject.AddComponent<CameraFilterPack_Blizzard>();

        var captureObject = Obj("Capture Camera", null, 0, 0, -10);
        captureCamera = captureObject.AddComponent<Camera>();
        captureCamera.orthographic = true;
        captureCamera.orthographicSize = 5;
        // A 320 × 180 target has a 16:9 shape, so with orthographic size 5 the capture camera
        // frames 10 units of height by about 17.8 units of width.
        captureCamera.targetTexture = new RenderTexture(320, 180, 24);
        screenCapture = Obj("ScreenCapture").AddComponent<NordeNex.ScreenCapture>();
        screenCapture.cameraWithRenderTexture = captureCamera;

        sceneLight = Obj("Light").AddComponent<Light>();
        // Handed to GameSceneManager as its master mixer in BuildMenus.
        mixer = new AudioMixer();

        var audio = Obj("AudioManager");
        audioManager = audio.AddComponent<AudioManager>();
        // Both sources are children of the AudioManager object and become its music and
        // sound-effect outputs.
        musicSource = Obj("MusicSource", audio.transform).AddComponent<AudioSource>();
        sfxSource = Obj("SfxSource", audio.transform).AddComponent<AudioSource>();
        audioManager.backgroundMusicAudioSource = musicSource;
        audioManager.sfxAudioSource = sfxSource;

        var music = Obj("BackgroundMusic");
        backgroundMusic = new[] { Source(music, "Music", 60, true), Source(Obj("Ambience", music.transform), "Ambience", 30, true) };
    }

    void BuildInputAndLocalization()
    {
        inputManager = Obj("InputManager").AddComponent<InputManager>();
        inputManager.useRewired = false;
        inputManager.buttons = new[]
        {
            new InputButton { buttonId = ButtonIds.Confirm, keys = new[] { KeyCode.Return, KeyCode.Space, KeyCode.Z } },
            new InputButton { buttonId = ButtonIds.Cancel, keys = new[] { KeyCode.Escape, KeyCode.Backspace, KeyCode.X } },
            new InputButton { buttonId = ButtonIds.Pause, keys = new[] { KeyCode.P } },
        };

        // The strings file is read from the application's base directory. If it is missing,
        // File.ReadAllText throws FileNotFoundException and Assemble stops at this point.
        var strings = new TextAsset(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "strings.xml")));
        localizationManager = Obj("LocalizationManager").AddComponent<LocalizationManager>();
        // Both languages share the one strings file and differ only in the column they read and in
        // their language code.
        localizationManager.languages = new[] { Language("english", "en", strings), Language("spanish", "es", strings) };
    }

    /// <summary>
    /// The single font has id "main", the fontId every Label gives its LocalizeText, so localized
    /// texts find a font in either language.
    /// </summary>
    static LanguageProfileConfig Language(string column, string code, TextAsset strings)
    {
        var profile = ScriptableObject.CreateInstance<LanguageProfileSO>();
        profile.name = column;
        profile.stringsFile = strings;
        profile.columnName = column;
        profile.fonts = new[] { new LocalizedFont { fontId = "main", font = new Font() } };
        return new LanguageProfileConfig { languageCodes = new[] { code }, profile = profile };
    }

    /// <summary>
    /// Pieces are built before the prefabs that reference them: the death effect before the player,
    /// the explosion before the shatter bug, the slow shot before the boss, and the petal before
    /// its emitter.
    /// </summary>
    void BuildPrefabs()
    {
        deathEffectPrefab = Pre("PlayerDeathEffect");
        Sprite(deathEffectPrefab);
        BuildPlayerPrefab();

        ghostPrefab = Ghost("Ghost", EnemyType.Basic);
        wavyGhostPrefab = Ghost("WavyGhost", EnemyType.Wavy);
        // Only the wavy ghost turns on sine-wave movement; otherwise the two ghosts get the same
        // build and differ only in type and sound name.
        wavyGhostPrefab.GetComponent<EnemyBaseBehavior>().moveInSineWave = true;

        explosionPrefab = Pre("ShatterBugExplosion");
        Sprite(explosionPrefab);
        explosionPrefab.AddComponent<ShatterBugExplosion>();
        shatterBugPrefab = Pre("ShatterBug");
        Sprite(shatterBugPrefab);
        // Blank sprites default to 100 × 100 pixels at 100 pixels per unit, so a 1 × 1 box matches
        // the sprite before the object's scale is applied.
        Box(shatterBugPrefab, 1, 1, true);
        var bug = shatterBugPrefab.AddComponent<ShatterBugBehavior>();
        bug.enemyType = EnemyType.ShatterBug;
        bug.deathSound = Sound("BugDeath", 0.3f);
        bug.explosionMaskPrefab = explosionPrefab;

        slowShotPrefab = Pre("SlowShot");
        // Scale 0.3 shrinks the one-unit sprite and its box together to 0.3 units.
        slowShotPrefab.transform.localScale = new Vector3(0.3f, 0.3f, 1);
        Sprite(slowShotPrefab);
        Box(slowShotPrefab, 1, 1, true);
        slowShotPrefab.AddComponent<SlowProjectile>();
        bossPrefab = Pre("Boss");
        // Scale 3 makes the boss's sprite and its 1 × 1 box cover 3 × 3 world units.
        bossPrefab.transform.localScale = new Vector3(3, 3, 1);
        Sprite(bossPrefab);
        Box(bossPrefab, 1, 1, true);
        var boss = bossPrefab.AddComponent<BossFaceBehavior>();
        boss.enemyType = EnemyType.Boss;
        boss.deathSound = Sound("BossDeath", 1);
        boss.alwaysDefaultSize = true;
        boss.xSpeed = 0;
        // This score of 50 equals the 50 points that level 2-3 asks for.
        boss.score = 50;
        boss.initialDelay = 2;
        boss.spawnDistanceFromCenter = 2;
        boss.projectilePrefab = slowShotPrefab;

        shieldGhostPrefab = Pre("ShieldGhost");
        shieldGhostPrefab.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        Sprite(shieldGhostPrefab);
        Box(shieldGhostPrefab, 1, 1, true);
        var shieldEnemy = shieldGhostPrefab.AddComponent<EnemyBaseBehavior>();
        shieldEnemy.enemyType = EnemyType.Shield;
        shieldEnemy.deathSound = Sound("ShieldGhostDeath", 0.3f);
        shieldEnemy.alwaysDefaultSize = true;
        // ShieldPowerup is linked to the enemy behaviour on the same prefab, and an Animator and
        // an AudioSource are added to that prefab as well.
        var shield = shieldGhostPrefab.AddComponent<ShieldPowerup>();
        shield.enemyBehavior = shieldEnemy;
        shield.spawnNoise = Sound("ShieldGhostSpawn", 0.5f);
        shield.idleAnimTrigger = "isIdle";
        shieldGhostPrefab.AddComponent<Animator>();
        shieldGhostPrefab.AddComponent<AudioSource>();

        laserGhostPrefab = Pre("LaserGhost");
        laserGhostPrefab.transform.localScale = new Vector3(0.6f, 0.6f, 1);
        var laserGhostSprite = Sprite(laserGhostPrefab);
        Box(laserGhostPrefab, 1, 1, true);
        var laserEnemy = laserGhostPrefab.AddComponent<EnemyBaseBehavior>();
        laserEnemy.enemyType = EnemyType.Laser;
        laserEnemy.deathSound = Sound("LaserGhostDeath", 0.3f);
        laserEnemy.alwaysDefaultSize = true;
        laserEnemy.xSpeed = 0;
        var endpoint = laserGhostPrefab.AddComponent<LaserEndpoint>();
        // The danger image sits 0.6 local units above the ghost's centre; the parent's 0.6 scale
        // turns this into 0.36 world units.
        endpoint.dangerImage = Pre("DangerImage", laserGhostPrefab.transform, 0, 0.6f);
        Sprite(endpoint.dangerImage);
        endpoint.darkAlternativeImage = Pre("DarkImage", laserGhostPrefab.transform);
        Sprite(endpoint.darkAlternativeImage);
        // Only the dark alternative starts inactive; the danger image starts active.
        endpoint.darkAlternativeImage.SetActive(false);
        endpoint.endpointSpriteRenderer = laserGhostSprite;
        endpoint.dangerColor = Color.red;
        endpoint.sadImage = Blank();
        laserGhostPrefab.AddComponent<MoveTo>();
        // Looping is off for this danger source, unlike the music and weather sources.
        Source(laserGhostPrefab, "LaserDanger", 1, false);

        laserBeamPrefab = Pre("LaserBeam");
        // A 20 × 128 sprite at 100 pixels per unit is 0.2 × 1.28 units, the same as the beam's
        // trigger box. The warning zone under it is three times as wide (0.6) with the same
        // height.
        Sprite(laserBeamPrefab, 20, 128);
        Box(laserBeamPrefab, 0.2f, 1.28f, true);
        laserBeamPrefab.AddComponent<Laser>();
        var warningZone = Pre("LaserWarningZone", laserBeamPrefab.transform);
        Box(warningZone, 0.6f, 1.28f, true);
        warningZone.AddComponent<LaserWarningZone>();

        raindropPrefab = Pre("Raindrop");
        raindropPrefab.transform.localScale = new Vector3(0.3f, 0.3f, 1);
        Sprite(raindropPrefab);
        Box(raindropPrefab, 1, 1, true);
        var drop = raindropPrefab.AddComponent<Raindrop>();
        drop.direction = Vector3.down;
        drop.hitPlayerSound = Sound("RaindropHit", 0.3f);

        petalPrefab = Pre("Petal");
        petalPrefab.transform.localScale = new Vector3(0.2f, 0.2f, 1);
        Sprite(petalPrefab);
        petalPrefab.AddComponent<Rigidbody2D>();
        petalPrefab.AddComponent<FlowerPetal>();
        petalEmitterPrefab = Pre("PetalEmitter");
        var emitter = petalEmitterPrefab.AddComponent<FlowerPetalEmitter>();
        emitter.petalPrefab = petalPrefab;
        // The arc anchors sit one unit up and one unit to either side of the emitter.
        emitter.leftArcPos = Pre("LeftArc", petalEmitterPrefab.transform, -1, 1).transform;
        emitter.rightArcPos = Pre("RightArc", petalEmitterPrefab.transform, 1, 1).transform;

    }

    void BuildPlayerPrefab()
    {
        playerPrefab = Pre("Player");
        var root = playerPrefab.transform;
        Sprite(playerPrefab);
        var body = playerPrefab.AddComponent<Rigidbody2D>();
        // The player's box is solid. Every other box built in this class is a trigger: enemies,
        // projectiles, raindrops, sensors and bounds.
        Box(playerPrefab, 1, 1, false);
        var player = playerPrefab.AddComponent<PlayerBehavior>();
        var movement = playerPrefab.AddComponent<PlayerMovement>();
        body.drag = movement.drag;                          // the authored drag, used while moving
        playerPrefab.AddComponent<BoundToScreenBehavior>();
        player.animator = playerPrefab.AddComponent<Animator>();
        player.trailRenderer = playerPrefab.AddComponent<TrailRenderer>();
        player.trailRenderer.enabled = false;

        // Body, tails, eyes and arms are child prefabs placed in local units around the root.
        // PlayerBehavior keeps the renderers for the body, tails and eyes; the arms' renderers are
        // not stored anywhere.
        player.bodyRenderer = Sprite(Pre("Body", root));
        var tail1 = Pre("Tail1", root, -0.5f, -0.2f);
        var tail2 = Pre("Tail2", root, -0.8f, -0.3f);
        player.tail1Renderer = Sprite(tail1);
        player.tail2Renderer = Sprite(tail2);
        var leftEye = Pre("LeftEye", root, -0.15f, 0.2f);
        var rightEye = Pre("RightEye", root, 0.15f, 0.2f);
        player.leftEyeRenderer = Sprite(leftEye);
        player.rightEyeRenderer = Sprite(rightEye);
        var eyesClosed = Pre("EyesClosed", root, 0, 0.2f);
        Sprite(eyesClosed);
        // The closed eyes start inactive, so only the open pair shows at first.
        eyesClosed.SetActive(false);
        player.eyesOpen = new[] { leftEye, rightEye };
        player.eyesClosed = new[] { eyesClosed };
        var leftArm = Pre("LeftArm", root, -0.4f, -0.1f);
        var rightArm = Pre("RightArm", root, 0.4f, -0.1f);
        Sprite(leftArm);
        Sprite(rightArm);
        movement.tail1 = tail1.transform;
        movement.tail2 = tail2.transform;
        movement.leftArm = leftArm.transform;
        movement.rightArm = rightArm.transform;
        movement.speedSettings = new[] { new Vector2(3, 1.65f), new Vector2(5, 2.5f) };

        var shieldObject = Pre("Shield", root);
        Sprite(shieldObject);
        player.shieldObjects = new[] { shieldObject };
        player.shieldGainSound = Sound("ShieldGain", 0.5f);
        player.shieldLostSound = Sound("ShieldLost", 0.5f);

        // The supercharge objects are parented to the root and to each tail, so they move with
        // those parts; the five Blank sprites are plain 100 × 100 placeholders.
        player.superchargeEffectObject = Pre("SuperchargeEffect", root);
        player.superchargeEffectObjectTail1 = Pre("SuperchargeTail1", tail1.transform);
        player.superchargeEffectObjectTail2 = Pre("SuperchargeTail2", tail2.transform);
        Sprite(player.superchargeEffectObject);
        Sprite(player.superchargeEffectObjectTail1);
        Sprite(player.superchargeEffectObjectTail2);
        player.bodySupercharge = Blank();
        player.tail1Supercharge = Blank();
        player.tail2Supercharge = Blank();
        player.leftEyeSupercharge = Blank();
        player.rightEyeSupercharge = Blank();

        player.darknessSpriteMask = Pre("DarknessMask", root);
        Sprite(player.darknessSpriteMask);
        // Authored at the size PlayerBehavior.UpdateGlowSize gives the starting player (10 % of full size).
        player.darknessSpriteMask.transform.localScale = new Vector3(34.2f, 34.2f, 1);
        player.darknessSpriteMask.SetActive(false);

        var antlers = Pre("Antlers", root, 0, 0.6f);
        var antler = antlers.AddComponent<AntlerGrowthBehavior>();
        var piece1 = Pre("AntlerLeft", antlers.transform, -0.3f, 0.2f);
        var piece2 = Pre("AntlerRight", antlers.transform, 0.3f, 0.2f);
        var flowerObject = Pre("Flower", antlers.transform, 0, 0.5f);
        Sprite(piece1);
        Sprite(piece2);
        Sprite(flowerObject);
        // The petal direction marker sits one unit above the flower.
        flowerObject.AddComponent<Flower>().petalEmitterDirection = Pre("PetalDirection", flowerObject.transform, 0, 1).transform;
        // Growth levels 1, 2 and 3 each hold one item: the left antler, the right antler, then the
        // flower. All of them sit under the Antlers child, 0.6 units above the root.
        antler.levels = new[]
        {
            new AntlerGrowthLevel { growthLevel = 1, items = new[] { piece1 } },
            new AntlerGrowthLevel { growthLevel = 2, items = new[] { piece2 } },
            new AntlerGrowthLevel { growthLevel = 3, items = new[] { flowerObject } },
        };
        antler.newFlowerSound = Sound("NewFlower", 0.5f);
        player.antlerBehavior = antler;
        player.flowerGrowingSound = Sound("FlowerGrowing", 1);
        player.flowerAppearedSound = Sound("FlowerAppeared", 0.5f);

        var salivate = Pre("SalivateTrigger", root);
        // This 1.6 × 1.6 trigger is centred on the root like the 1 × 1 body box but reaches 0.3
        // units further on each side.
        Box(salivate, 1.6f, 1.6f, true);
        salivate.AddComponent<PlayerSalivateBehavior>();

        // The meter sits 0.7 units right of the root. Its full and fill images are both 10 × 100
        // sprites, so each is 0.1 × 1 units and both sit at the meter's origin.
        var meter = Pre("HoverMeter", root, 0.7f, 0);
        var meterFull = Pre("HoverMeterFull", meter.transform);
        var meterFill = Pre("HoverMeterFill", meter.transform);
        Sprite(meterFull, 10, 100);
        Sprite(meterFill, 10, 100);
        player.fillBar = meter.AddComponent<SpriteFillBar>();
        player.fillBar.visualObjects = new[] { meterFull, meterFill };
        player.fillBar.fillImage = meterFill;
        player.fillBar.fillFullImage = meterFull;

        player.deathClip = AudioClip.Create("PlayerDeath", 1);
        player.deathParticleSystemPrefab = deathEffectPrefab;
    }

    /// <summary>
    /// Each ghost scores 10, so the 20-point shield level takes two such ghosts and level 1-1's 30
    /// points take three.
    /// </summary>
    GameObject Ghost(string name, EnemyType type)
    {
        var ghost = Pre(name);
        Sprite(ghost);
        Box(ghost, 1, 1, true);
        var enemy = ghost.AddComponent<EnemyBaseBehavior>();
        enemy.enemyType = type;
        enemy.deathSound = Sound(name + "Death", 0.3f);
        enemy.score = 10;
        enemy.supportsSupercharge = true;
        // The supercharge effect and the dark image start inactive, so a new ghost shows only its
        // base sprite.
        enemy.superchargeEffectObject = Pre("SuperchargeEffect", ghost.transform);
        Sprite(enemy.superchargeEffectObject);
        enemy.superchargeEffectObject.SetActive(false);
        enemy.showInDarkObject = Pre("DarkImage", ghost.transform);
        Sprite(enemy.showInDarkObject);
        enemy.showInDarkObject.SetActive(false);
        return ghost;
    }

    void BuildLevels()
    {
        // The plain list's weights total 4, with 3 for the basic ghost. The mixed list's weights
        // of 3, 2 and 1 total 6, which gives the shatter bug one sixth.
        var plain = new[] { Enemy(ghostPrefab, 3), Enemy(wavyGhostPrefab, 1) };
        var mixed = new[] { Enemy(ghostPrefab, 3), Enemy(wavyGhostPrefab, 2), Enemy(shatterBugPrefab, 1) };

        var shieldLevel = Level("Endless Shields", true, plain, l =>
        {
            l.numPointsToWin = 20;
            l.shieldGhostEnabled = true;
            l.shieldGhostSpawnFrequency = new Vector2(3, 5);
            l.shieldGhostIdleDuration = new Vector2(4, 4);
        });
        // 100 points is ten ghosts at 10 points each.
        var laserLevel = Level("Endless Lasers Supercharge Wind", true, mixed, l =>
        {
            l.numPointsToWin = 100;
            Lasers(l);
            Supercharge(l);
            l.windEnabled = true;
            l.windDuration = new Vector2(4, 4);
            l.weatherEventFrequency = new Vector2(2, 4);
        });
        // The last tier repeats and the score carries over, so it is won by size, which each round resets.
        var stormLevel = Level("Endless Rain Blizzard Darkness", true, mixed, l =>
        {
            l.winCondition = WinCondition.ReachSize;
            l.sizeToReach = 0.2f;
            Lasers(l);
            Supercharge(l);
            l.rainEnabled = true;
            l.rainDuration = new Vector2(5, 5);
            l.raindropFrequency = new Vector2(0.3f, 0.6f);
            l.blizzardEnabled = true;
            l.blizzardDuration = new Vector2(5, 5);
            l.blizzardEnemySpawnRateFactor = 0.7f;
            l.darknessEnabled = true;
            l.darknessShowEnemyAlternativeImage = true;
            l.darknessShowLaserAlternativeImage = true;
            l.weatherEventFrequency = new Vector2(2, 4);
        });
        // The endless levels are stored in the same order the tiers below use them.
        endlessLevels = new[] { shieldLevel, laserLevel, stormLevel };
        endlessConfig = ScriptableObject.CreateInstance<EndlessModeConfigSO>();
        endlessConfig.name = "EndlessModeConfig";
        // Each tier offers a single level. The rounds total 1 + 1 + 2 = 4, with the storm level
        // covering the last two.
        endlessConfig.tiers = new[]
        {
            new EndlessModeTier { levelOptions = new[] { shieldLevel }, numRounds = 1 },
            new EndlessModeTier { levelOptions = new[] { laserLevel }, numRounds = 1 },
            new EndlessModeTier { levelOptions = new[] { stormLevel }, numRounds = 2 },
        };

        // BuildWorldMap depends on this order to put 1-1 to 1-3 in world 1 and 2-1 to 2-3 in world
        // 2.
        campaignLevels = new[]
        {
            Level("1-1 Points", false, plain, l =>
            {
                l.numPointsToWin = 30;
                l.superchargeEnabled = true;
                l.superchargeGhostsRequiredToFill = 2;
                l.superchargeEnemySpawnRate = 1;
            }),
            Level("1-2 Survive", false, plain, l =>
            {
                l.winCondition = WinCondition.SurviveTime;
                l.timeToSurvive = 20;
                l.rainEnabled = true;
                l.rainDuration = new Vector2(4, 4);
                l.blizzardEnabled = true;
                l.blizzardDuration = new Vector2(4, 4);
                l.weatherEventFrequency = new Vector2(1, 2);
            }),
            Level("1-3 Eat Any", false, plain, l => { l.winCondition = WinCondition.EnemyTypeCount; l.numEnemiesToEat = 3; }),
            Level("2-1 Eat Basic", false, plain, l =>
            {
                l.winCondition = WinCondition.EnemyTypeCount;
                l.eatAnyGhostToWin = false;
                l.requiredEnemyType = EnemyType.Basic;
                l.numEnemiesToEat = 2;
            }),
            Level("2-2 Grow", false, plain, l => { l.winCondition = WinCondition.ReachSize; l.sizeToReach = 0.2f; }),
            Level("2-3 Boss", false, mixed, l =>
            {
                l.numPointsToWin = 50;
                l.bossPrefabToSpawn = bossPrefab;
                // The player starts at the left spawn (-6, 0), on the opposite side from the boss
                // spawn at (5, 0).
                l.playerSpawnPos = PlayerSpawnPosition.Left;
            }),
        };
    }

    static EnemyConfig Enemy(GameObject prefab, int weight) => new EnemyConfig { prefab = prefab, spawnWeight = weight };

    /// <summary>
    /// Shared by the laser and storm endless levels.
    /// </summary>
    static void Lasers(LevelConfigSO l)
    {
        l.laserGhostEnabled = true;
        l.laserGhostSpawnFrequency = new Vector2(3, 5);
        l.laserGhostDangerDuration = 3;
    }

    // Half the ghosts charged, so three are eaten within a round.
    static void Supercharge(LevelConfigSO l)
    {
        l.superchargeEnabled = true;
        l.superchargeGhostsRequiredToFill = 3;
        l.superchargeEnemySpawnRate = 0.5f;
        l.superchargeDuration = 8;
    }

    // A level with every ghost ability and weather off, then the given changes.
    static LevelConfigSO Level(string name, bool endless, EnemyConfig[] enemies, System.Action<LevelConfigSO> setup)
    {
        var level = ScriptableObject.CreateInstance<LevelConfigSO>();
        level.name = name;
        level.endlessModeEnabled = endless;
        level.enemyTypes = enemies;
        level.shieldGhostEnabled = false;
        level.laserGhostEnabled = false;
        level.superchargeEnabled = false;
        level.winCondition = WinCondition.Points;
        setup(level);
        return level;
    }

    void BuildMenus()
    {
        var gsmObject = Obj("GameSceneManager");
        gameSceneManager = gsmObject.AddComponent<GameSceneManager>();
        var gsm = gameSceneManager;

        splashGroup = Group("Splash");
        Label(splashGroup, "splashTitle", 0, 1);
        var splashAnimator = splashGroup.gameObject.AddComponent<Animator>();
        // At 3.1 seconds the clip is long enough for its last event at 3. Unity sends animation
        // events by method name to components on the animated object, which here includes the
        // SplashScreenManager added below.
        var clip = new AnimationClip { name = "Splash", length = 3.1f, loop = false };
        clip.events = new[]
        {
            new AnimationEvent { time = 0.2f, functionName = "StartAudio" },
            new AnimationEvent { time = 1f, functionName = "PlayGhostGrowSound" },
            new AnimationEvent { time = 3f, functionName = "FinishedSplashAnimation" },
        };
        splashAnimator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { clip } };
        // The Animator starts disabled, so the clip does not play until something enables it.
        splashAnimator.enabled = false;
        splashScreenManager = splashGroup.gameObject.AddComponent<SplashScreenManager>();
        splashScreenManager.ghostGrowSound = Sound("GhostGrow", 1);

        startGroup = Group("StartMenu");
        startMenu = Menu(startGroup, "menuEndless", "menuOptions", "menuHowToPlay", "menuQuit");
        // At (7, -4.5) the version text lies near the bottom-right of the 10-unit-high view.
        var version = Obj("Version", startGroup.transform, 7, -4.5f);
        version.AddComponent<Text>();
        version.AddComponent<VersionTextUpdater>();
        // The start screen's ghost wears the antlers and flower grown so far.
        var menuGhost = SpriteObj("MenuGhost", startGroup.transform, 5, 0);
        var menuAntlers = Obj("MenuAntlers", menuGhost.transform, 0, 0.6f).AddComponent<AntlerGrowthBehavior>();
        // Range(1, 3) gives levels 1, 2 and 3, placed at x = 0.3 × level − 0.6, that is -0.3, 0
        // and 0.3.
        menuAntlers.levels = Enumerable.Range(1, 3).Select(level => new AntlerGrowthLevel
        {
            growthLevel = level,
            items = new[] { SpriteObj("MenuAntler" + level, menuAntlers.transform, 0.3f * level - 0.6f, 0.3f, 40, 40) },
        }).ToArray();
        var equalizer = Obj("TextBestFitEqualizer", startGroup.transform).AddComponent<TextBestFitEqualizer>();
        // Label adds a Text to every start option, so GetComponent finds one for each of the four
        // options.
        equalizer.textFields = startMenu.options.Select(o => o.GetComponent<Text>()).ToArray();

        optionsGroup = Group("Options");
        optionsMenu = Menu(optionsGroup, "optionsMusic", "optionsSfx", "optionsBrightness", "optionsCredits",
            "optionsDeleteData", "optionsLeaderboard", "optionsBack");
        // Each slider has anchors at x = 0 and x = 4 on its own row (y = 3, 2, 1). The music and
        // sfx icons start on the right anchor and the brightness icon on the left; both
        // GameSceneManager and this class keep the icon transforms.
        gsm.musicSliderLeftAnchor = Obj("MusicSliderLeft", optionsGroup.transform, 0, 3).transform;
        gsm.musicSliderRightAnchor = Obj("MusicSliderRight", optionsGroup.transform, 4, 3).transform;
        gsm.musicSliderIcon = musicSliderIcon = SpriteObj("MusicSliderIcon", optionsGroup.transform, 4, 3, 30, 30).transform;
        gsm.sfxSliderLeftAnchor = Obj("SfxSliderLeft", optionsGroup.transform, 0, 2).transform;
        gsm.sfxSliderRightAnchor = Obj("SfxSliderRight", optionsGroup.transform, 4, 2).transform;
        gsm.sfxSliderIcon = sfxSliderIcon = SpriteObj("SfxSliderIcon", optionsGroup.transform, 4, 2, 30, 30).transform;
        gsm.brightnessSliderLeftAnchor = Obj("BrightnessSliderLeft", optionsGroup.transform, 0, 1).transform;
        gsm.brightnessSliderRightAnchor = Obj("BrightnessSliderRight", optionsGroup.transform, 4, 1).transform;
        gsm.brightnessSliderIcon = brightnessSliderIcon = SpriteObj("BrightnessSliderIcon", optionsGroup.transform, 0, 1, 30, 30).transform;

        creditsGroup = Group("Credits");
        Label(creditsGroup, "creditsText", 0, 2);
        creditsMenu = Menu(creditsGroup, "optionsBack");
        confirmDeleteGroup = Group("ConfirmDeleteData");
        Label(confirmDeleteGroup, "deleteDataPrompt", 0, 2);
        confirmDeleteMenu = Menu(confirmDeleteGroup, "deleteDataBack", "deleteDataDelete");
        howToPlayGroup = Group("HowToPlay");
        Label(howToPlayGroup, "howToPlayText", 0, 2);
        howToPlayMenu = Menu(howToPlayGroup, "optionsBack");
        // The how-to-play menu uses the vertical axis as its slider axis, and its ScrollRect goes
        // to GameSceneManager as howToPlayScrollbar.
        howToPlayMenu.sliderAxisId = ButtonIds.VerticalAxis;
        howToPlayScroll = howToPlayGroup.gameObject.AddComponent<ScrollRect>();

        // This has to run before the wiring below, because it sets leaderboardMenu, which
        // GameSceneManager receives.
        BuildLeaderboard();

        fadeGroup = Group("Fade");
        flowchart = Obj("Flowchart").AddComponent<Flowchart>();
        // Each block's action only shows or hides groups. View Start Screen and View Game also put
        // the camera back at (0, 0, -10), away from the world camera positions at x = 100 and 200.
        flowchart.AddBlock("View Splash", 3, () => splashGroup.Show());
        flowchart.AddBlock("View Start Screen", 0.5f, () =>
        {
            splashGroup.Hide();
            mainCamera.transform.position = new Vector3(0, 0, -10);
        });
        flowchart.AddBlock("View Game", 1, () =>
        {
            startGroup.Hide();
            mainCamera.transform.position = new Vector3(0, 0, -10);
        });
        flowchart.AddBlock("FadeOut", 1, () =>
        {
            fadeGroup.Show();
            startGroup.Hide();
        });
        flowchart.AddBlock("FadeIn", 1, () => fadeGroup.Hide());

        gsm.flowchart = flowchart;
        gsm.backgroundMusic = backgroundMusic;
        gsm.masterAudioMixer = mixer;
        gsm.startScreenMenu = startMenu;
        gsm.optionsMenuNavigation = optionsMenu;
        gsm.creditsMenuNavigation = creditsMenu;
        gsm.confirmDeleteDataMenuNavigation = confirmDeleteMenu;
        gsm.leaderboardMenuNavigation = leaderboardMenu;
        gsm.howToPlayMenuNavigation = howToPlayMenu;
        gsm.startMenuCanvasGroup = startGroup;
        gsm.optionsMenuCanvasGroup = optionsGroup;
        gsm.creditsCanvasGroup = creditsGroup;
        gsm.confirmDeleteDataCanvasGroup = confirmDeleteGroup;
        gsm.howToPlayMenuCanvasGroup = howToPlayGroup;
        // At x = 12 this anchor lies past the right edge of the view.
        gsm.cursorAnchorRightOffScreen = Obj("CursorOffScreen", null, 12, 0).transform;
        gsm.sfxSliderSound = Sound("SfxPreview", 0.3f);
        gsm.sceneBrightnessLight = sceneLight;
        gsm.brightnessForestCamera = mainCamera;
        gsm.howToPlayScrollbar = howToPlayScroll;
    }

    void BuildLeaderboard()
    {
        leaderboardGroup = Group("Leaderboard");
        var lb = leaderboardManager = leaderboardGroup.gameObject.AddComponent<LeaderboardManager>();
        Label(leaderboardGroup, "leaderboardTitle", 0, 4);
        lb.textName = Label(leaderboardGroup, null, -2, 1, "Names");
        lb.textScore = Label(leaderboardGroup, null, 2, 1, "Scores");
        lb.canvasGroup = leaderboardGroup;

        // These child groups have alpha 1 but sit under the alpha-0 Leaderboard group. CanvasGroup
        // alpha multiplies down the hierarchy, so they stay hidden while the parent is at 0.
        closeLeaderboardGroup = Group("CloseLeaderboard", leaderboardGroup.transform, 1);
        leaderboardMenu = Menu(closeLeaderboardGroup, "leaderboardBack");
        // Menu places its single option at y = 0; this line then moves it to y = -4, near the
        // bottom of the view.
        leaderboardMenu.options[0].localPosition = new Vector3(0, -4, 0);
        lb.closeLeaderboardButton = closeLeaderboardGroup;
        lb.menuNavigation = leaderboardMenu;

        latestScoreGroup = Group("LatestScore", leaderboardGroup.transform, 1);
        Label(latestScoreGroup, "latestScoreLabel", -2, -3);
        lb.latestScoreCanvasGroup = latestScoreGroup;
        lb.textLatestGameScoreValue = Label(latestScoreGroup, null, 2, -3, "LatestScoreValue");

        newRecordGroup = Group("NewRecord", leaderboardGroup.transform, 1);
        Label(newRecordGroup, "newRecordTitle", 0, -2);
        // Slots i = 0 to 9 land at x = -4.5 to 4.5, one unit apart, on the row y = -3.
        letterSlots = Enumerable.Range(0, 10).Select(i => Label(newRecordGroup, null, -4.5f + i, -3, "Letter" + i)).ToArray();
        lb.letterSlots = letterSlots;
        Label(newRecordGroup, "newRecordSubmit", 6.5f, -3);
        // The highlight sits at x = 6.5 over the submit label, past the last letter slot at 4.5.
        lb.submitButtonHighlight = SpriteObj("SubmitHighlight", newRecordGroup.transform, 6.5f, -3, 150, 60);
        // The arrows start half a unit above and below the first slot at x = -4.5.
        lb.letterUpArrow = SpriteObj("LetterUpArrow", newRecordGroup.transform, -4.5f, -2.5f, 30, 30).transform;
        lb.letterDownArrow = SpriteObj("LetterDownArrow", newRecordGroup.transform, -4.5f, -3.5f, 30, 30).transform;
        lb.newRecordCanvasGroup = newRecordGroup;
        // Space first: empty slots start as spaces, which the submitted name trims away.
        lb.allowableCharacters = new[] { " ABCDEFGHIJKLMNOPQRSTUVWXYZ", "0123456789" };
    }

    void BuildGame()
    {
        gameGroup = Group("GameHud");
        var ui = uiManager = gameGroup.gameObject.AddComponent<UIManager>();
        ui.textScore = Label(gameGroup, null, -7, 4.5f, "Score");
        ui.textHowToWin = Label(gameGroup, null, 0, 4.5f, "HowToWin");
        ui.progressTowardsWinning = Label(gameGroup, null, 0, 4, "Progress");
        // The supercharge group has alpha 1 but is a child of the alpha-0 HUD, so it shows only as
        // far as the HUD does.
        superchargeGroup = Group("Supercharge", gameGroup.transform, 1);
        var fill = Obj("SuperchargeFill", superchargeGroup.transform, 7, 4.5f);
        ui.superchargeFill = fill.AddComponent<Image>();
        ui.superchargeFullAnimtion = fill.AddComponent<Animation>();
        ui.superchargeUICanvasGroup = superchargeGroup;
        gameOverGroup = Group("GameOver");
        Label(gameOverGroup, "gameOverText", 0, 1);
        gameWonGroup = Group("GameWon");
        Label(gameWonGroup, "gameWonText", 0, 1);
        pausedGroup = Group("Paused");
        Label(pausedGroup, "pauseTitle", 0, 2);
        pauseMenu = Menu(pausedGroup, "pauseResume", "pauseQuit");
        ui.gameGroup = gameGroup;
        ui.gameOverGroup = gameOverGroup;
        ui.gameWonGroup = gameWonGroup;
        ui.gamePausedGroup = pausedGroup;
        ui.pauseGameMenu = pauseMenu;

        // 1800 × 1000 pixels at 100 per unit makes 18 × 10 units, which covers the view's full
        // height; the colour's alpha of 0 starts it fully transparent.
        darknessImage = SpriteObj("Darkness", null, 0, 0, 1800, 1000);
        darknessImage.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
        darknessImage.AddComponent<SpriteFader>();
        shakeObjectParent = Obj("ShakeParent");
        var shake = shakeObjectParent.AddComponent<SimpleAnimation>();
        shake.targetParameter = SimpleAnimationTargetType.Horizontal;
        shake.period = 0.1f;
        shake.magnitude = 0.05f;
        // Placed at x = 50, well outside the view, scaled tenfold and with its renderer turned
        // off.
        fullSizeComparison = SpriteObj("FullSizeComparison", null, 50, 0).GetComponent<SpriteRenderer>();
        fullSizeComparison.transform.localScale = new Vector3(10, 10, 1);
        fullSizeComparison.enabled = false;

        var ggm = ghostGameManager = Obj("GhostGameManager").AddComponent<GhostGameManager>();
        ggm.PlayerPrefab = playerPrefab;
        // The three spawn ids map to (0, 0), (-6, 0) and (6, 0), and each level picks one through
        // playerSpawnPos.
        ggm.playerSpawnPositions = new[]
        {
            new SpawnPositions { id = PlayerSpawnPosition.Center, position = Obj("SpawnCenter", null, 0, 0).transform },
            new SpawnPositions { id = PlayerSpawnPosition.Left, position = Obj("SpawnLeft", null, -6, 0).transform },
            new SpawnPositions { id = PlayerSpawnPosition.Right, position = Obj("SpawnRight", null, 6, 0).transform },
        };
        ggm.bossSpawnPosition = Obj("BossSpawn", null, 5, 0).transform;
        ggm.winClip = Sound("Win", 1);
        ggm.playerEarnedSupercharge = Sound("SuperchargeEarned", 0.5f);
        ggm.fullSizeComparison = fullSizeComparison;
        ggm.darknessImage = darknessImage;
        ggm.darknessImageFadeDuration = 1;
        ggm.pauseGameMenu = pauseMenu;
        ggm.endlessModeConfig = endlessConfig;
        ggm.flowerPetalEmitter = petalEmitterPrefab;
        ggm.shakeObjectParent = shakeObjectParent;

        enemySpawner = Obj("EnemySpawner").AddComponent<EnemySpawnerBehavior>();
        shieldGhostSpawner = Obj("ShieldGhostSpawner").AddComponent<ShieldGhostSpawner>();
        shieldGhostSpawner.shieldPowerupPrefab = shieldGhostPrefab;
        // The stop region spans x = -4 to 4 around the centre.
        shieldGhostSpawner.stopRegionLeft = Obj("ShieldStopLeft", null, -4, 0).transform;
        shieldGhostSpawner.stopRegionRight = Obj("ShieldStopRight", null, 4, 0).transform;

        var laserObject = Obj("LaserSpawner");
        laserSpawner = laserObject.AddComponent<LaserSpawner>();
        laserSpawner.laserGhostPrefab = laserGhostPrefab;
        laserSpawner.laserPrefab = laserBeamPrefab;
        laserSpawner.warningSoundAudioSource = laserObject.AddComponent<AudioSource>();
        laserSpawner.shortWarningSound = Sound("LaserWarningShort", 1);
        laserSpawner.longWarningSound = Sound("LaserWarningLong", 2.6f);
        laserSpawner.mainGameCamera = mainCamera;
        // The three options are a horizontal line through the middle, a vertical line through the
        // middle, and a corner-to-corner diagonal, with ends given as 0–1 screen fractions.
        laserSpawner.options = new[]
        {
            new LaserOptionConfig { end1ScreenPoint = new Vector2(0, 0.5f), end2ScreenPoint = new Vector2(1, 0.5f) },
            new LaserOptionConfig { end1ScreenPoint = new Vector2(0.5f, 0), end2ScreenPoint = new Vector2(0.5f, 1) },
            new LaserOptionConfig { end1ScreenPoint = new Vector2(0, 0), end2ScreenPoint = new Vector2(1, 1) },
        };

        // One object carries the manager and all three weather events, and each event gets its own
        // looping audio child.
        var weather = Obj("WeatherManager");
        weatherManager = weather.AddComponent<WeatherManager>();
        windEvent = weather.AddComponent<WindWeatherEvent>();
        rainEvent = weather.AddComponent<RainWeatherEvent>();
        blizzardEvent = weather.AddComponent<BlizzardWeatherEvent>();
        windEvent.windAudioSource = Source(Obj("WindAudio", weather.transform), "Wind", 4, true);
        windVisuals = SpriteObj("WindVisuals", null, 0, 0, 1800, 1000);
        // The wind visuals get a new material of their own instead of sharing one.
        windVisuals.GetComponent<SpriteRenderer>().sharedMaterial = new Material();
        windEvent.windVisuals = windVisuals.AddComponent<ScrollingOffset>();
        rainEvent.rainAudioSource = Source(Obj("RainAudio", weather.transform), "Rain", 4, true);
        rainEvent.rainVisualEffect = rainFilter;
        rainEvent.raindropPrefab = raindropPrefab;
        // The rain spawn points at y = 6 sit one unit above the view's top edge, at x = -8 and x =
        // 8.
        rainEvent.leftSpawnPoint = Obj("RainLeft", null, -8, 6).transform;
        rainEvent.rightSpawnPoint = Obj("RainRight", null, 8, 6).transform;
        blizzardEvent.blizzardAudioSource = Source(Obj("BlizzardAudio", weather.transform), "Blizzard", 4, true);
        blizzardEvent.blizzardVisualEffect = blizzardFilter;

        // Just outside the spawn line (x = +/-10, y in -5..5): whatever leaves is removed.
        OuterBound("OuterBoundLeft", -14, 0, 2, 30);
        OuterBound("OuterBoundRight", 14, 0, 2, 30);
        OuterBound("OuterBoundTop", 0, 9, 30, 2);
        OuterBound("OuterBoundBottom", 0, -9, 30, 2);
    }

    /// <summary>
    /// Unity raises 2D trigger events only when at least one of the two colliders has a
    /// Rigidbody2D. Each bound therefore carries one, and the enemy prefabs with only a
    /// BoxCollider2D still report contact with it.
    /// </summary>
    void OuterBound(string name, float x, float y, float w, float h)
    {
        var bound = Obj(name, null, x, y);
        Box(bound, w, h, true);
        bound.AddComponent<Rigidbody2D>();
        bound.AddComponent<OuterBoundsBehavior>();
    }

    void BuildWorldMap()
    {
        var mapObject = Obj("WorldMap");
        mapObject.AddComponent<AudioSource>();
        var map = worldMapManager = mapObject.AddComponent<WorldMapManager>();
        // World "1" at x = 100 takes levels 1-1 to 1-3, and world "2" at x = 200 takes the rest;
        // both lie far from the origin where the game is played.
        worlds = new[] { World("1", 100, campaignLevels.Take(3).ToArray()), World("2", 200, campaignLevels.Skip(3).ToArray()) };
        map.worlds = worlds;
        // (96, 1) is the hero anchor of world 1's first tile: world x 100 plus tile x -4, and
        // anchor y 1 on a tile at y 0.
        var hero = SpriteObj("WorldMapHero", null, 96, 1);
        map.hero = hero.AddComponent<MoveTo>();
        map.hero.moveDuration = 0.5f;
        map.incompleteColor = Color.gray;
        map.completeColor = Color.yellow;
        map.eatSound = Sound("MapEat", 0.3f);
        map.spitUpSound = Sound("MapSpitUp", 0.3f);
        // Unlike the other groups, the world map canvas and its debug child start at alpha 1.
        worldMapGroup = Group("WorldMapCanvas", null, 1);
        Label(worldMapGroup, "worldMapTitle", 0, 4.5f);
        map.worldMapCanvas = worldMapGroup.gameObject;
        worldMapDebugGroup = Group("WorldMapDebug", worldMapGroup.transform, 1);
        map.debugGroup = worldMapDebugGroup;
        map.debugText = Label(worldMapDebugGroup, null, -6, 0, "DebugText");
    }

    WorldMapWorldData World(string storageId, float x, LevelConfigSO[] levels)
    {
        var worldObject = Obj("World" + storageId, null, x, 0);
        var world = worldObject.AddComponent<WorldMapWorldData>();
        world.worldStorageId = storageId;
        // The camera position sits at the world's centre, at z = -10 like the main camera.
        world.worldCameraPosition = Obj("CameraPosition", worldObject.transform, 0, 0, -10).transform;
        world.anchorOffScreenLeft = Obj("OffScreenLeft", worldObject.transform, -10, 1).transform;
        world.anchorOffScreenRight = Obj("OffScreenRight", worldObject.transform, 10, 1).transform;
        world.levelTiles = levels.Select((level, i) =>
        {
            // Tiles i = 0, 1 and 2 sit at local x = -4, 0 and 4. Names and storage ids count from
            // 1, so world 2's second tile is Tile2-2 with storage id "2".
            var tileObject = SpriteObj("Tile" + storageId + "-" + (i + 1), worldObject.transform, -4 + 4 * i, 0);
            var tile = tileObject.AddComponent<WorldMapLevelTile>();
            tile.levelImage = tileObject.GetComponent<SpriteRenderer>();
            tile.enemy = SpriteObj("TileGhost" + storageId + "-" + (i + 1), tileObject.transform, 0, -1, 60, 60);
            tile.heroAnchor = Obj("HeroAnchor", tileObject.transform, 0, 1).transform;
            tile.levelConfig = level;
            tile.levelStorageId = (i + 1).ToString();
            return tile;
        }).ToArray();
        return world;
    }

    void BuildDecorations()
    {
        // Small pieces the start screen and the forest hold; each runs as its code says.
        SpriteObj("SpinningStar", null, -7, 3.5f, 40, 40).AddComponent<SpinImageBehavior>();
        SpriteObj("PulsingMushroom", null, 7, -3.5f, 40, 40).AddComponent<SmoothScale>();
        SpriteObj("WatchingEye", null, -7, -3.5f, 30, 30).AddComponent<EyeTracking>();

        var fillBar = Obj("ForestFillBar", null, 8, 3);
        var fullFill = SpriteObj("FullFill", fillBar.transform, 0, 0, 10, 100);
        // The full-fill sprite is 0.1 × 1 units, and its y scale of 2 makes it twice the height of
        // the unscaled fill.
        fullFill.transform.localScale = new Vector3(1, 2, 1);
        var fillImage = SpriteObj("Fill", fillBar.transform, 0, 0, 10, 100);
        var bar2 = fillBar.AddComponent<SpriteFillBar2>();
        bar2.fullFillImage = fullFill.transform;
        bar2.fillImage = fillImage.transform;

        var sight = SpriteObj("WatchingOwl", null, 0, -4.5f, 60, 60);
        // The owl's 2 × 2 trigger is much larger than its 0.6-unit sprite.
        Box(sight, 2, 2, true);
        var sightTrigger = sight.AddComponent<SightTriggerBehavior>();
        sightTrigger.myAnimator = sight.AddComponent<Animator>();
        sightTrigger.TargetInSightTigger = "targetInSight";
        sightTrigger.TargetGoneTrigger = "targetGone";

        Obj("EditorOnlyMarker").AddComponent<TempGameObject>();

        var rotatorParent = Obj("ModelViewer", null, 60, 0);
        var rotator = SpriteObj("Model", rotatorParent.transform, 0, 0);
        // The centre point is a child of the rotating model itself, placed at its origin.
        rotator.AddComponent<RotateObject>().centerPoint = Obj("CenterPoint", rotator.transform).gameObject;

        gameEvent = ScriptableObject.CreateInstance<GameEvent>();
        gameEvent.name = "GameEvent";
        gameEvent.gameEventName = "ForestEvent";
        gameEventListener = Obj("GameEventListener").AddComponent<GameEventListener>();
        gameEventListener.gameEvent = gameEvent;
        gameEventListener.response = new UnityEvent();
        // The listener's response does nothing but write a message through Debug.Log.
        gameEventListener.response.AddListener(() => UnityEngine.Debug.Log("Game event \"ForestEvent\" answered"));
    }

    // ---- Building helpers ----

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        // The position is set after parenting, so x, y and z are local to the parent; with no
        // parent they are world coordinates.
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent;
        }
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    // A prefab object: outside the scene until instantiated.
    static GameObject Pre(string name, Transform parent = null, float x = 0, float y = 0)
    {
        // Prefab parts always get z = 0; the parent is passed on to Host.Prefab.
        var go = Host.Prefab(name, parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// A new w × h texture, the whole texture as the sprite rect, a centre pivot and 100 pixels per
    /// unit, so the default size is one unit square.
    /// </summary>
    static Sprite Blank(int w = 100, int h = 100) =>
        UnityEngine.Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(.5f, .5f), 100);

    static SpriteRenderer Sprite(GameObject go, int w = 100, int h = 100)
    {
        var renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = Blank(w, h);
        return renderer;
    }

    static GameObject SpriteObj(string name, Transform parent, float x, float y, int w = 100, int h = 100)
    {
        var go = Obj(name, parent, x, y);
        Sprite(go, w, h);
        return go;
    }

    static BoxCollider2D Box(GameObject go, float w, float h, bool trigger)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Only the clip is set; the other AudioClipSettings fields keep their defaults.
    /// </summary>
    static AudioClipSettings Sound(string name, float seconds) =>
        new AudioClipSettings { audioClip = AudioClip.Create(name, seconds) };

    static AudioSource Source(GameObject go, string clipName, float seconds, bool loop)
    {
        var source = go.AddComponent<AudioSource>();
        source.clip = AudioClip.Create(clipName, seconds);
        source.loop = loop;
        return source;
    }

    static CanvasGroup Group(string name, Transform parent = null, float alpha = 0)
    {
        // The default alpha of 0 means a group starts invisible unless it is given 1.
        var group = Obj(name, parent).AddComponent<CanvasGroup>();
        group.alpha = alpha;
        return group;
    }

    // A text; with a string id it is filled from the strings file in the current language.
    static Text Label(CanvasGroup group, string stringId, float x, float y, string name = null)
    {
        // The object takes its name from name, or else from stringId, and every call passes one of
        // them. Without a stringId no LocalizeText is added, and the Text is left for code to
        // fill, as with scores and leaderboard fields.
        var go = Obj(name ?? stringId, group.transform, x, y);
        var text = go.AddComponent<Text>();
        if (stringId != null)
        {
            var localize = go.AddComponent<LocalizeText>();
            localize.stringId = stringId;
            localize.fontId = "main";
        }
        return text;
    }

    // A vertical menu of localized options with a gliding cursor on its left.
    static MenuNavigation Menu(CanvasGroup group, params string[] stringIds)
    {
        var menu = group.gameObject.AddComponent<MenuNavigation>();
        // top centres the list vertically. Three ids give top = 1 and rows at y = 1, 0, -1; four
        // give 1.5, 0.5, -0.5, -1.5; one id gives a single row at 0.
        float top = (stringIds.Length - 1) / 2f;
        menu.options = stringIds.Select((id, i) => Label(group, id, 0, top - i).transform).ToArray();
        menu.cursorOffset = new Vector3(-2, 0, 0);
        // The cursor starts at x = -2 beside the first row, which matches the cursor offset of -2.
        menu.cursorMoveTo = SpriteObj("Cursor", group.transform, -2, top, 40, 40).AddComponent<MoveTo>();
        return menu;
    }
}
