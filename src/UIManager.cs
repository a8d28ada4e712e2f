/*
 * Drives the in-game HUD: the score text, the win-condition text and progress line, the
 * supercharge bar, and the game, game-over, won and paused canvas groups. Start hides every group
 * and empties the bar, and SetupGame then shows the game group and picks the widgets the level
 * config asks for. SetSupercharge only records a target fill, and Update eases the bar toward it
 * each frame. Text is built from templates fetched from LocalizationManager and filled with
 * string.Format. Other code reaches the single live component through Instance, which Awake
 * assigns.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace NordeNex  {
  public class UIManager : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so callers can rely on it only after this component has woken; a second
    /// UIManager would replace the first.
    /// </summary>
    public static UIManager Instance;

    public Text textScore;
    public Text textHowToWin;
    public Text progressTowardsWinning;

    public CanvasGroup gameGroup;
    public CanvasGroup gameOverGroup;
    public CanvasGroup gameWonGroup;
    public CanvasGroup gamePausedGroup;
    public MenuNavigation pauseGameMenu;

    [Header("Supercharge UI")]
    public CanvasGroup superchargeUICanvasGroup;
    public Image superchargeFill;
    public Animation superchargeFullAnimtion;

    public float fadeDuration = 0.3f;

    public float superchargeFillSpeed = 0.1f;
    /// <summary>
    /// The fill the bar is moving toward, set through SetSupercharge; the bar itself changes only
    /// in Update.
    /// </summary>
    float targetSuperchargeFill;
    /// <summary>
    /// The bar's colour as captured in Start, put back whenever the bar is not exactly full.
    /// </summary>
    Color origSuperchargeColor;

    void Awake() {
      Instance = this;
    }

    void Start() {
      // The full-bar animation starts off and is switched on only by Update once the fill reaches
      // exactly 1.
      superchargeFullAnimtion.enabled = false;
      origSuperchargeColor = superchargeFill.color;
      superchargeFill.fillAmount = 0.0f;
      targetSuperchargeFill = 0.0f;

      SetPoints(0);
      gameGroup.Hide();
      gameOverGroup.Hide();
      gameWonGroup.Hide();
      gamePausedGroup.Hide();
    }

    void Update() {
      // Nothing runs once the fill equals the target, so the animation and colour keep whatever
      // state the last change left.
      if (superchargeFill.fillAmount != targetSuperchargeFill) {
        // The step per frame is the frame time times superchargeFillSpeed, e.g. 1/60 s × 0.1 ≈
        // 0.0017 at 60 fps.
        float delta = Time.deltaTime * superchargeFillSpeed;

        superchargeFill.fillAmount = Util.MoveToward(
          superchargeFill.fillAmount, delta, targetSuperchargeFill);


        // An exact comparison with 1.0, so the animation plays only when the fill lands on 1
        // itself, not on values near it.
        superchargeFullAnimtion.enabled = superchargeFill.fillAmount == 1.0f;
        if (!superchargeFullAnimtion.enabled) {
          superchargeFill.color = origSuperchargeColor;
        }
      }
    }

    public void SetupGame(LevelConfigSO levelConfig) {
      gameGroup.Show();
      gameOverGroup.Hide();
      gameWonGroup.Hide();
      gamePausedGroup.Hide();
      // The supercharge group gets the level's superchargeEnabled flag for both arguments.
      superchargeUICanvasGroup.Show(levelConfig.superchargeEnabled, 
                                    levelConfig.superchargeEnabled);

      // Endless levels have no goal, so the how-to-win text and the progress line are both
      // switched off.
      bool showWinUI = !levelConfig.endlessModeEnabled;
      textHowToWin.gameObject.SetActive(showWinUI);
      progressTowardsWinning.gameObject.SetActive(showWinUI);
    }

    public void SetPoints(int points) {
      // The localized template is read even when textScore is unset, and the points fill its
      // format placeholder.
      string template = LocalizationManager.Instance.GetString(LocalizationIds.scoreStringId);
      string newString = string.Format(template, points);
      if (textScore != null) {
        textScore.text = newString;
      }
    }

    public void ShowWin(Action callback = null) {
      gameWonGroup.FadeIn(this, fadeDuration);
      
      // The callback gets the same delay as the fade, so it runs once the won panel has had time
      // to appear; a null callback is passed on as is.
      Util.ExecuteCallbackAfterDelay(this, callback, fadeDuration);
    }

    public void ShowGameOver(Action callback = null) {
      gameOverGroup.FadeIn(this, fadeDuration);

      Util.ExecuteCallbackAfterDelay(this, callback, fadeDuration);

    }

    public void PauseGame() {
      // Alpha, interactable and raycast blocking are set directly here, and the pause menu is
      // turned on only afterward.
      gamePausedGroup.alpha = 1;
      gamePausedGroup.interactable = true;
      gamePausedGroup.blocksRaycasts = true;

      pauseGameMenu.TurnOn(true);
    }

    public void UnpauseGame() {
      // The menu is turned off before its group is hidden, the reverse of the order in PauseGame.
      pauseGameMenu.TurnOff();
      gamePausedGroup.Hide();
    }

    public void SetSupercharge(float fillAmount) {
      // Only stores the target, so a jump from 0 to 1 shows as a gradual fill over later frames.
      this.targetSuperchargeFill = fillAmount;
    }

    public void HideGameUI()
    {
      gameGroup.Hide();
      gameOverGroup.Hide();
      gamePausedGroup.Hide();
      gameWonGroup.Hide();
    }

    public void SetHowToWin(LevelConfigSO levelConfig)
    {
      // Each win condition has its own localized template, and any value outside these four leaves
      // the text unchanged.
      if (levelConfig.winCondition == WinCondition.Points)
      {
        textHowToWin.text = string.Format( LocalizationManager.Instance.GetString(LocalizationIds.winConditionPoints), levelConfig.numPointsToWin);
      }
      else if (levelConfig.winCondition == WinCondition.EnemyTypeCount)
      {
        if (levelConfig.eatAnyGhostToWin)
        {
          textHowToWin.text = string.Format( LocalizationManager.Instance.GetString(LocalizationIds.winConditionAnyEnemyCount), levelConfig.numEnemiesToEat);
        }
        else
        {
          textHowToWin.text = string.Format(LocalizationManager.Instance.GetString(LocalizationIds.winConditionSpecificEnemyCount),
                                            levelConfig.numEnemiesToEat, levelConfig.requiredEnemyType.ToString());
        }
      }
      else if (levelConfig.winCondition == WinCondition.SurviveTime)
      {
        textHowToWin.text = string.Format(LocalizationManager.Instance.GetString(LocalizationIds.winConditionTime), levelConfig.timeToSurvive);
      }
      else if (levelConfig.winCondition == WinCondition.ReachSize)
      {
        // sizeToReach is a fraction, so 0.75 becomes 75 for the template.
        int percent = Mathf.RoundToInt(levelConfig.sizeToReach * 100);
        textHowToWin.text = string.Format(LocalizationManager.Instance.GetString(LocalizationIds.winConditionReachSize), percent);
      }
    }

    public void SetProgressTowardWinning(CurrentGameValues curGame)
    {
      LevelConfigSO levelConfig = curGame.levelConfig;
      if (levelConfig.winCondition == WinCondition.Points)
      {
        int pointsRemaining = levelConfig.numPointsToWin - curGame.score;
        // Clamped so a score past the goal reads 0 remaining, e.g. 100 needed with a score of 120
        // gives 0, not -20.
        pointsRemaining = Mathf.Max(pointsRemaining, 0);
        progressTowardsWinning.text = string.Format( LocalizationManager.Instance.GetString(LocalizationIds.winProgressPoints), pointsRemaining);
      }
      else if (levelConfig.winCondition == WinCondition.EnemyTypeCount)
      {
        if (levelConfig.eatAnyGhostToWin)
        {
          // Note: specificEnemyCount[x] could be confused with total player size
          int enemiesRemaining = levelConfig.numEnemiesToEat - curGame.totalEnemyCount;
          progressTowardsWinning.text = string.Format( LocalizationManager.Instance.GetString(LocalizationIds.winProgressAnyEnemyCount), enemiesRemaining);
        }
        else
        {
          int count = 0;
          // An enemy type not yet in the dictionary counts as zero eaten rather than raising a
          // lookup error.
          if (curGame.specificEnemyCount.ContainsKey(levelConfig.requiredEnemyType))
          {
            count = curGame.specificEnemyCount[levelConfig.requiredEnemyType];
          }
          int enemiesRemaining = levelConfig.numEnemiesToEat - count;
          progressTowardsWinning.text = string.Format( LocalizationManager.Instance.GetString(LocalizationIds.winProgressSpecificEnemyCount), enemiesRemaining,
                                                     levelConfig.requiredEnemyType.ToString());
        }
      }
      else if (levelConfig.winCondition == WinCondition.SurviveTime)
      {
        // The cast truncates toward zero, e.g. 60 s to survive after 12.7 s elapsed shows 47.
        int timeRemaining = (int)(levelConfig.timeToSurvive - curGame.playTimeStopwatch.Elapsed.TotalSeconds);
        progressTowardsWinning.text = string.Format( LocalizationManager.Instance.GetString(LocalizationIds.winProgressTime), timeRemaining);

      }
      else if (levelConfig.winCondition == WinCondition.ReachSize)
      {
        var progressRatio = GhostGameManager.Instance.GetPlayerFullSizeRatio();
        // Capped at 100 so growth beyond the target size still shows as 100 percent.
        int percentGrown = Mathf.Min(100, Mathf.RoundToInt(progressRatio * 100));
        progressTowardsWinning.text = string.Format( LocalizationManager.Instance.GetString(LocalizationIds.winProgressReachSize), percentGrown);
      }
    }

  }
}
