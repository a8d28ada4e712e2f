/*
 * Owns the running game. It exposes a single instance, holds the current game's values and builds
 * three helper handlers in Awake, all sharing one start/stop handler. Each frame it has the input
 * handler process input, then the running handler update gameplay, plus a test hook when a test
 * config is loaded. Start requests, pause subscriptions and player trigger events are passed
 * straight to the matching handler.
 */
using UnityEngine;
using System;

namespace NordeNex
{
    public class GhostGameManager : MonoBehaviour
    {
        public static GhostGameManager Instance;

        public GameObject PlayerPrefab;
        public SpawnPositions[] playerSpawnPositions;
        public Transform bossSpawnPosition;
        public AudioClipSettings winClip;
        public AudioClipSettings playerEarnedSupercharge;
        public bool debugShowCollisionInfo;
        public SpriteRenderer fullSizeComparison;
        public GameObject darknessImage;
        public float darknessImageFadeDuration;
        public MenuNavigation pauseGameMenu;
        public EndlessModeConfigSO endlessModeConfig;
        public GameObject flowerPetalEmitter;
        public GameObject shakeObjectParent;

        [Header("Runtime")]
        public CurrentGameValues curGame;

        GhostGameInputHandler gameInputHandler;
        GhostGameStartStopHandler gameStartStopHandler;
        GhostGameRunningHandler gameRunningHandler;

        private void Awake()
        {
            Instance = this;
            // The start/stop handler is built first because the other two handlers take it in
            // their constructors.
            gameStartStopHandler = new GhostGameStartStopHandler(this, endlessModeConfig, PlayerPrefab, playerSpawnPositions,
                bossSpawnPosition, darknessImage, darknessImageFadeDuration, winClip, flowerPetalEmitter, shakeObjectParent);
            gameInputHandler = new GhostGameInputHandler(gameStartStopHandler, pauseGameMenu);
            gameRunningHandler = new GhostGameRunningHandler(this, gameStartStopHandler, debugShowCollisionInfo,
                playerEarnedSupercharge);
        }

        // Use this for initialization
        void Start()
        {
        }

        private void Update()
        {
            // Input is handled before gameplay updates, so a pause or state change from this
            // frame's input is already set when UpdateActions runs.
            gameInputHandler.HandleInput();
            gameRunningHandler.UpdateActions();

            if (Config.testConfigEnabled)
            {
                gameStartStopHandler.TestUpdate();
            }
        }

        public void StartGame(LevelConfigSO levelConfig, string levelStorageId, bool isEndlessMode)
        {
            gameStartStopHandler.StartGame(levelConfig, levelStorageId, isEndlessMode);
        }

        public void SubscribeToPauseEvent(Action<bool> callback)
        {
            gameInputHandler.SubscribeToPauseEvent(callback);
        }

        public void PlayerOnTriggerStay(PlayerBehavior player, Collider2D other)
        {
            gameRunningHandler.PlayerOnTriggerStay(player, other);
        }

        public void PlayerOnTriggerEnter(PlayerBehavior player, Collider2D other)
        {
            gameRunningHandler.PlayerOnTriggerEnter(player, other);
        }

        public void PlayerOnTriggerExit(PlayerBehavior player, Collider2D other)
        {
            gameRunningHandler.PlayerOnTriggerExit(player, other);
        }

        public float GetPlayerFullSizeRatio()
        {
            // Returns 0 with a warning when no game or player exists yet. Callers receive 0 rather
            // than an exception before a game has started.
            if (curGame == null || curGame.player == null)
            {
                Debug.LogWarning("Asking for size when game isn't ready");
                return 0;
            }
            // Compares the player's height with the fullSizeComparison sprite's object, without
            // logging.
            return gameRunningHandler.GetHeightRatio(curGame.player, fullSizeComparison.gameObject, false);
        }

        public float GetHeightRatio(PlayerBehavior player, GameObject other, bool includeInLog)
        {
            return gameRunningHandler.GetHeightRatio(player, other, includeInLog);
        }
    }
}
