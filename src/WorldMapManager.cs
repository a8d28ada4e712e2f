/*
 * Runs the world-map screen: a hero walks between level tiles that are grouped into worlds, an
 * enemy on each tile is shrunk away once passed, and a chosen level is launched. Update reads left
 * and right input to move the selection, saves each new position through StorageManager, and
 * allows a step right only when the current level is complete. TransitionToMap restores the saved
 * position and opens the map behind a flowchart fade, while AdvanceToNextWorld and
 * ReturnToPreviousWorld move the hero across world edges. inTransitionBetweenWorlds blocks input
 * during those moves. The camera follows the hero's x in LateUpdate only while
 * cameraShouldFollowPlayer is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NordeNex {
  public  class WorldMapManager : MonoBehaviour {

    public static WorldMapManager Instance;

    public WorldMapWorldData[] worlds;

    public MoveTo hero;
    public Color incompleteColor;
    public Color completeColor;
    public GameObject worldMapCanvas;

    public AudioClipSettings eatSound;
    public AudioClipSettings spitUpSound;

    public string blockNameViewWorldMap = "View World Map";
    [Header("Navigating")]
    public float enemyShrinkDuration = 0.3f;
    public float delayBeforeSpitting = 0.3f;

    [Header("Debug UI")]
    public CanvasGroup debugGroup;
    public Text debugText;

    [Header("Runtime")]
    public int curSelectedWorldIndex;
    public int curSelectedLevelIndex;

    /// <summary>
    /// Cleared whenever the map closes or launches, so the next frame in which a level can start
    /// only arms it.
    /// </summary>
    bool canCaptureInput = false;
    Transform mainCameraTransform;

    bool cameraShouldFollowPlayer;

    /// <summary>
    /// True from the start of a cross-world move until 2 s after the second fade, and it blocks
    /// navigation, launching and cancel.
    /// </summary>
    bool inTransitionBetweenWorlds;

    void Awake() {
      Instance = this;
    }

    void Start() {
      mainCameraTransform = Camera.main.transform;
      worldMapCanvas.SetActive(false);

      bool debugEnabled = Config.testConfigEnabled && Config.test.showWorldMapDebugUI;
      debugGroup.Show(debugEnabled, debugEnabled);

      // Places the hero at the tile picked by the indices set in the inspector until
      // TransitionToMap loads the saved ones.
      UpdateGhostPosition();
    }

    private void UpdateTileColors() {

      for (int i = 0; i < worlds.Length; ++i) {
        WorldMapWorldData worldData = worlds[i];
        for (int j = 0; j < worldData.levelTiles.Length; ++j) {
          // The level id used with StorageManager, e.g. world id "w1" and level id "3" give
          // "w1-3"; LaunchLevel and Update build the same format.
          string levelId = string.Format("{0}-{1}",
            worldData.worldStorageId,
            worldData.levelTiles[j].levelStorageId);
          bool isLevelComplete = StorageManager.IsLevelComplete(levelId);
          worldData.levelTiles[j].levelImage.color = isLevelComplete ? completeColor : incompleteColor;
        }
      }
    }

    void Update() {
      if (GlobalStateManager.Instance.CanNavigateWorldMap() &&
          !inTransitionBetweenWorlds) {

        var horitontalAxis = InputManager.Instance.GetAxisButtonDown(ButtonIds.HorizontalAxis);
        if (horitontalAxis < 0) {
          // Stepping left inside a world regrows the enemy of the tile being returned to, then
          // walks the hero there.
          if (curSelectedLevelIndex > 0) {
            curSelectedLevelIndex--;
            StorageManager.SaveWorldMapPosition(curSelectedWorldIndex, curSelectedLevelIndex);
            ArriveBackAtLevel(curSelectedWorldIndex, curSelectedLevelIndex);
            UpdateGhostPosition();
          } else if (curSelectedWorldIndex > 0) {
            curSelectedWorldIndex--;
            // Crossing left selects the last level of the previous world, e.g. world 1 level 0
            // becomes world 0 level Length-1.
            curSelectedLevelIndex = worlds[curSelectedWorldIndex].levelTiles.Length - 1;
            StorageManager.SaveWorldMapPosition(curSelectedWorldIndex, curSelectedLevelIndex);

            ArriveBackAtLevel(curSelectedWorldIndex, curSelectedLevelIndex);
            // The hero's move comes from ReturnToPreviousWorld here, not from UpdateGhostPosition.
            ReturnToPreviousWorld();
          }
          RefreshDebugUI();
        } else if (horitontalAxis > 0) {
          bool isLevelComplete = StorageManager.IsLevelComplete(
            string.Format("{0}-{1}", 
              worlds[curSelectedWorldIndex].worldStorageId,
              worlds[curSelectedWorldIndex].levelTiles[curSelectedLevelIndex].levelStorageId));

          // The test config can open every level to traversal whether or not it is complete.
          if (Config.testConfigEnabled && Config.test.allowWorldMapTraversal) {
            isLevelComplete = true;
          }

          if (isLevelComplete) {
            if (curSelectedLevelIndex < worlds[curSelectedWorldIndex].levelTiles.Length - 1) {
              // The enemy of the tile being left is shrunk before the index moves on.
              MovePastLevel(curSelectedWorldIndex, curSelectedLevelIndex);
              curSelectedLevelIndex++;
              StorageManager.SaveWorldMapPosition(curSelectedWorldIndex, curSelectedLevelIndex);
              UpdateGhostPosition();
            } else if (curSelectedWorldIndex < worlds.Length - 1) {
              MovePastLevel(curSelectedWorldIndex, curSelectedLevelIndex);
              curSelectedWorldIndex++;
              curSelectedLevelIndex = 0;
              StorageManager.SaveWorldMapPosition(curSelectedWorldIndex, curSelectedLevelIndex);
              AdvanceToNextWorld();
            }
            RefreshDebugUI();
          }

        }

      }
      if (GlobalStateManager.Instance.CanStartLevel() && 
          !inTransitionBetweenWorlds) {
        // Note that world map does not need to wait for button up
        // to start the level.
        // Workaround: Ignore number of frames since menu is first shown.
        if (!canCaptureInput) {
          canCaptureInput = true;
        } else if (canCaptureInput &&
                   InputManager.Instance.GetButtonUp(ButtonIds.Confirm)) {
          // Stop camera, so precise input window is controlled by world map.
          cameraShouldFollowPlayer = false;

          // Confirm is read on button up, and the camera freezes before the level is launched.
          LaunchLevel();
        }

      }

      if (GlobalStateManager.Instance.CanNavigateWorldMap() && 
          !inTransitionBetweenWorlds &&
          InputManager.Instance.GetButtonUp(ButtonIds.Cancel) ) {
        // Stop camera, so precise input window is controlled by world map.
        cameraShouldFollowPlayer = false;

        // Cancel closes the map, resets input arming and returns to the start screen.
        worldMapCanvas.SetActive(false);
        GlobalStateManager.Instance.isWorldMapOpen = false;
        canCaptureInput = false;
        GameSceneManager.Instance.ShowStartScreen(false);
      }
    }

    void MovePastLevel(int worldIndex, int levelIndex) {
      var tile = worlds[worldIndex].levelTiles[levelIndex];

      // Shrinks the passed tile's enemy over enemyShrinkDuration and plays the eat sound;
      // ArriveBackAtLevel makes the same call with Vector2.one and Vector2.zero swapped.
      ShrinkManager.Instance.ShrinkObject(tile.enemy, false, default(Vector2), default(Vector2),
        true, Vector2.one, Vector2.zero, enemyShrinkDuration);
      gameObject.PlayOneShot(eatSound);
    }

    void ArriveBackAtLevel(int worldIndex, int levelIndex) {
      WorldMapLevelTile curTile = worlds[worldIndex].levelTiles[levelIndex];
      gameObject.PlayOneShot(spitUpSound);
      // The spit sound plays at once, and the regrow starts delayBeforeSpitting later on the tile
      // captured before the delay.
      Util.ExecuteCallbackAfterDelay(this, () => { 
        ShrinkManager.Instance.ShrinkObject(curTile.enemy, false, default(Vector2), default(Vector2),
          true, Vector2.zero, Vector2.one, enemyShrinkDuration);
      }, delayBeforeSpitting);

    }


    void LateUpdate() {
      if (cameraShouldFollowPlayer) {
        UpdateCameraPositionToPlayer();
      }
    }

    void UpdateCameraPositionToPlayer() {
      var newPos = mainCameraTransform.position;
      // Only x follows the hero, so the camera keeps the y and z set for the world.
      newPos.x = hero.transform.position.x;
      mainCameraTransform.position = newPos;
    }

    void LaunchLevel() {
      // Map state is cleared before the game scene manager receives the config and the
      // "world-level" id.
      worldMapCanvas.SetActive(false);
      GlobalStateManager.Instance.isWorldMapOpen = false;
      canCaptureInput = false;

      WorldMapWorldData worldData = worlds[curSelectedWorldIndex];
      WorldMapLevelTile tileData = worldData.levelTiles[curSelectedLevelIndex];
      string levelId = string.Format(
        "{0}-{1}",
        worldData.worldStorageId,
        tileData.levelStorageId);

      GameSceneManager.Instance.LevelSelectedFromWorldMap(tileData.levelConfig, levelId);
    }

    // Triggered by flowchart as part of ExecuteBlock
    public void TransitionToMap() {
      var worldPos = StorageManager.GetWorldMapPosition();
      curSelectedWorldIndex = worldPos.x;
      curSelectedLevelIndex = worldPos.y;

      // Instantly shrink all previous enemies
      for (int i = 0; i <= curSelectedWorldIndex; ++i) {
        int levelCount = i < curSelectedWorldIndex ? worlds[i].levelTiles.Length : curSelectedLevelIndex;
        for (int j = 0; j < levelCount; ++j) {
          var tile = worlds[i].levelTiles[j];
          ShrinkManager.Instance.ShrinkObject(tile.enemy, false, default(Vector2), default(Vector2),
            true, Vector2.one, Vector2.zero);
        }
      }

      FadeOut();
      // After the first fade delay the camera and hero are placed while the screen is faded out;
      // the map opens for input one more delay later, about 2 s after the call.
      Util.ExecuteCallbackAfterDelay(this, () => {
        canCaptureInput = false;
        UpdateTileColors();
        mainCameraTransform.position = worlds[curSelectedWorldIndex].worldCameraPosition.position;
        UpdateGhostPosition(true);
        UpdateCameraPositionToPlayer();

        FadeIn();
        Util.ExecuteCallbackAfterDelay(this, () => {
          cameraShouldFollowPlayer = true;
          GlobalStateManager.Instance.isWorldMapOpen = true;
          worldMapCanvas.SetActive(true);
        }, GetFadeDelay());

      }, GetFadeDelay());

      // Runs at once with the restored indices, before the delayed steps.
      RefreshDebugUI();
    }

    void UpdateGhostPosition(bool isImmediate = false) {
      Vector3 destination = worlds[curSelectedWorldIndex].levelTiles[curSelectedLevelIndex].heroAnchor.position;
      hero.SetDestination(destination);
      if (isImmediate) {
        // Setting the transform as well as the destination makes the hero jump there instead of
        // walking.
        hero.transform.position = destination;
      }
    }

    void RefreshDebugUI() {
      if (Config.testConfigEnabled && Config.test.showWorldMapDebugUI) {
        var levelConfig = worlds[curSelectedWorldIndex].levelTiles[curSelectedLevelIndex].levelConfig;
        debugText.text = levelConfig.DebugText();
      }
    }

    float GetFadeDelay() {
      // A fixed 1 second, used as the wait after both the FadeOut and the FadeIn blocks.
      return 1.0f;
    }

    void FadeOut() {
      GameSceneManager.Instance.flowchart.ExecuteBlock("FadeOut");
    }

    void FadeIn() {
      GameSceneManager.Instance.flowchart.ExecuteBlock("FadeIn");
    }

    void AdvanceToNextWorld() {
      inTransitionBetweenWorlds = true;

      // The caller has already moved the index to the new world, so index-1 is the world being
      // left and the index is at least 1 here.
      WorldMapWorldData prevWorld = worlds[curSelectedWorldIndex - 1];
      WorldMapWorldData world = worlds[curSelectedWorldIndex];
      WorldMapLevelTile level = world.levelTiles[curSelectedLevelIndex];

      // Stop camera, so precise input window is controlled by world map.
      cameraShouldFollowPlayer = false;

      // The hero walks off the right edge of the old world while the screen fades out; then the
      // camera moves and the hero is placed off-screen left of the new world, walks in after the
      // fade in, and input returns 2 s later, about 4 s in all.
      hero.SetDestination(prevWorld.anchorOffScreenRight.position);

      FadeOut();
      Util.ExecuteCallbackAfterDelay(this, () => {
        Vector3 newCameraPosition = world.worldCameraPosition.position;
        newCameraPosition.x = level.heroAnchor.position.x;
        mainCameraTransform.position = newCameraPosition;
        hero.SetDestination(world.anchorOffScreenLeft.position);
        hero.gameObject.transform.position = world.anchorOffScreenLeft.position;
        FadeIn();
        Util.ExecuteCallbackAfterDelay(this, () => {
          hero.SetDestination(level.heroAnchor.position);
          Util.ExecuteCallbackAfterDelay(this, () => {
            cameraShouldFollowPlayer = true;
            inTransitionBetweenWorlds = false;
          }, 2.0f);
        }, GetFadeDelay());
      }, GetFadeDelay());
    }

    void ReturnToPreviousWorld() {
      inTransitionBetweenWorlds = true;

      // The index has already been lowered, so index+1 is the world being left; this mirrors
      // AdvanceToNextWorld with left and right swapped.
      WorldMapWorldData nextWorld = worlds[curSelectedWorldIndex + 1];
      WorldMapWorldData world = worlds[curSelectedWorldIndex];
      WorldMapLevelTile level = world.levelTiles[curSelectedLevelIndex];

      // Stop camera, so precise input window is controlled by world map.
      cameraShouldFollowPlayer = false;

      hero.SetDestination(nextWorld.anchorOffScreenLeft.position);

      FadeOut();
      Util.ExecuteCallbackAfterDelay(this, () => {
        Vector3 newCameraPosition = world.worldCameraPosition.position;
        newCameraPosition.x = level.heroAnchor.position.x;
        mainCameraTransform.position = newCameraPosition;
        hero.SetDestination(world.anchorOffScreenRight.position);
        hero.gameObject.transform.position = world.anchorOffScreenRight.position;
        FadeIn();
        Util.ExecuteCallbackAfterDelay(this, () => {
          hero.SetDestination(level.heroAnchor.position);
          Util.ExecuteCallbackAfterDelay(this, () => {
            cameraShouldFollowPlayer = true;
            inTransitionBetweenWorlds = false;
          }, 2.0f);
        }, GetFadeDelay());
      }, GetFadeDelay());
    }

  }
}
