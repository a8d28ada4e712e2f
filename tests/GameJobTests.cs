/*
 * Xunit facts that play the game through keys and time, and sometimes through direct calls: an
 * endless run with its round transitions, the new-record entry, pause, the world map, campaign
 * wins and losses, and the hazards and powerups. Screens are told apart by CanvasGroup alpha and
 * by the static State and Game flags. The LaserLevel helper changes a level's config after Build
 * and before StartEndless, so those changes must already be in place when the level starts. Checks
 * like "x == null" on game objects rely on Unity's equality, which is true once an object is
 * destroyed.
 */
using System.Linq;
using NordeNex;
using UnityEngine;
using Xunit;

/// <summary>The game itself, driven with keys.</summary>
public class GameJobTests : GameTest
{
    [Fact]
    public void EndlessGameMovesEatsAndEndsOnTheLeaderboard()
    {
        // A new endless game is active, with the player at the origin and the game group fully
        // shown.
        var s = Build();
        StartEndless();
        Assert.True(State.isGameActive);
        Assert.Equal(Vector3.zero, Player.transform.position);
        Assert.Equal(1, s.gameGroup.alpha);

        // Moving right makes the x scale positive and leaves the tail more than 0.5 behind. Moving
        // left flips the x scale negative.
        Hold(1, KeyCode.RightArrow);
        Assert.True(Player.transform.position.x > 0.3f);
        Assert.True(Player.transform.localScale.x > 0);
        Assert.True(Player.GetComponent<PlayerMovement>().tail1.localPosition.x < -0.5f);
        Hold(2, KeyCode.LeftArrow);
        Assert.True(Player.transform.localScale.x < 0);
        var body = Player.GetComponent<Rigidbody2D>();
        // The speed after 1.5 s of holding and the speed 0.5 s later agree to one decimal, which
        // shows the player has reached a top speed.
        Host.KeyDown(KeyCode.LeftArrow);
        Run(1.5f);
        float speed = body.velocity.x;
        Run(0.5f);
        Host.KeyUp(KeyCode.LeftArrow);
        Assert.Equal(speed, body.velocity.x, 1);          // the authored drag gives a top speed
        // After 6 s held to the left, the player must stay within 1 unit of the left viewport edge
        // instead of leaving the screen.
        Hold(6, KeyCode.LeftArrow);                       // held inside the screen
        float left = s.mainCamera.ViewportToWorldPoint(Vector3.zero).x;
        Assert.InRange(Player.transform.position.x, left, left + 1);
        Run(2);

        // A 0.5 ghost scores 10, updates the English score text, and is gone within 0.5 s.
        var small = GhostOnPlayer(s.ghostPrefab, 0.5f);
        Assert.Equal(10, Game.score);
        Assert.Equal("Score: 10", s.uiManager.textScore.text);
        Assert.Equal(1.1f, Player.transform.localScale.y, 3);   // height ratio 2: 1 + 0.5 * growthRate 0.2
        Run(0.5f);
        Assert.True(small == null);

        // A size-3 ghost destroys the player and ends the game at once. The game-over group shows
        // 0.5 s later.
        GhostOnPlayer(s.ghostPrefab, 3);
        Assert.True(Player == null);
        Assert.False(State.isGameActive);
        Run(0.5f);
        Assert.Equal(1, s.gameOverGroup.alpha);
        Assert.True(State.isGameOver);
        // Confirming on game over must save antler level 2 as the best flower growth and show the
        // leaderboard with 10 on its first line.
        Game.endlessModeAntlerLevel = 2;
        Press(KeyCode.Return);
        Assert.Equal(2, StorageManager.GetBestEndlessFlowerGrowth());
        Assert.Equal(1, s.leaderboardGroup.alpha);
        Assert.Equal("10", s.leaderboardManager.textScore.text.Split('\n')[0]);
    }

    [Fact]
    public void WinningAnEndlessRoundGrowsAPieceAndPlaysTheNextTier()
    {
        var s = Build();
        StartEndless();
        var antler = Player.antlerBehavior;
        // The antler behaviour and the game both hold a level, and both are set to 2 so that the
        // next piece is the flower. Growing first lets the player eat the ghosts.
        antler.endlessModeAntlerLevel = 2;                // the next piece is the flower
        Game.endlessModeAntlerLevel = 2;
        Player.AddSizeMultipier(1);
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        Assert.False(State.isInEndlessResetTransition);
        // With 10 points the round goes on, and 20 wins it. The transition then starts, the
        // collider turns off and the "Win" clip plays.
        GhostOnPlayer(s.ghostPrefab, 0.5f);               // 20 points: the round is won
        Assert.True(State.isInEndlessResetTransition);
        Assert.False(Player.GetComponent<Collider2D>().enabled);
        Assert.Equal("Win", s.sfxSource.lastOneShotClip.name);
        // After 4 s the player sits under the shake parent while the flower grows. About 1 s later
        // it is unparented and the flower is active, with petals following.
        Run(4);
        Assert.Same(s.shakeObjectParent.transform, Player.transform.parent);
        Assert.Equal("FlowerGrowing", s.sfxSource.lastOneShotClip.name);
        Run(1.05f);
        Assert.Null(Player.transform.parent);
        var flower = Player.GetComponentsInChildren<Flower>().Single();
        Assert.True(flower.gameObject.activeInHierarchy);
        Run(0.2f);
        Assert.NotEmpty(All<FlowerPetal>());
        // When the transition ends, the collider is back, the level is 3, the scale is reset to 1
        // and play has moved to endlessLevels[1].
        Run(2);
        Assert.False(State.isInEndlessResetTransition);
        Assert.True(Player.GetComponent<Collider2D>().enabled);
        Assert.Equal(3, Game.endlessModeAntlerLevel);
        Assert.Equal(1, Player.transform.localScale.y, 2);
        Assert.Same(s.endlessLevels[1], Game.levelConfig);
        Assert.Equal(1, s.superchargeGroup.alpha);        // the laser tier has supercharge

        // Putting the score 10 short of the goal lets a single eat win this tier and move on to
        // endlessLevels[2].
        Game.score = Game.levelConfig.numPointsToWin - 10;
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        Assert.True(RunUntil(() => !State.isInEndlessResetTransition, 10));
        // In the last tier one eat does not end the round, but growing and then eating does. Each
        // win leaves the game on endlessLevels[2], which is what the two loop passes check.
        for (int round = 0; round < 2; round++)           // the last tier's rounds are won by growing, not by one eat
        {
            Assert.Same(s.endlessLevels[2], Game.levelConfig);
            GhostOnPlayer(s.ghostPrefab, 0.5f);
            Assert.False(State.isInEndlessResetTransition);
            Player.AddSizeMultipier(1);
            GhostOnPlayer(s.ghostPrefab, 0.5f);
            Assert.True(State.isInEndlessResetTransition);
            Assert.True(RunUntil(() => !State.isInEndlessResetTransition, 10));
        }
    }

    [Fact]
    public void NewRecordTakesANameAndSavesTheRankings()
    {
        // The score 600 ranks between 900 and 500. The name slots start from the stored "BOB" plus
        // a blank fourth slot, and the new rank shows as an empty second line in the name list.
        Leaderboard(("ANN", 900), ("BEN", 500), ("CY", 100));
        PlayerPrefs.SetString("last-new-record-name", "BOB");
        var s = Build();
        Run(1);
        GameSceneManager.Instance.ShowStartScreen(showLeaderboard: true, gameScore: 600);
        Run(0.5f);
        Assert.Equal(1, s.newRecordGroup.alpha);
        Assert.Equal(0, s.closeLeaderboardGroup.alpha);
        Assert.Equal("BOB ", string.Concat(s.letterSlots.Take(4).Select(t => t.text)));
        Assert.Equal("ANN\n\nBEN", string.Join("\n", s.leaderboardManager.textName.text.Split('\n').Take(3)));

        // Each Up or Down press moves the letter by one step: B goes to A, then Down twice gives
        // C.
        Press(KeyCode.UpArrow);                           // B -> A
        Press(KeyCode.DownArrow);
        Press(KeyCode.DownArrow);                         // -> C
        Assert.Equal("C", s.letterSlots[0].text);
        // The up arrow follows the selected slot. Right and Confirm move it one slot right, and
        // Cancel moves it one slot left.
        Press(KeyCode.RightArrow);
        Assert.Equal(s.letterSlots[1].transform.position.x, s.leaderboardManager.letterUpArrow.position.x);
        Press(KeyCode.Escape);                            // Cancel moves left
        Press(KeyCode.Return);                            // Confirm on a letter moves right
        Assert.Equal(s.letterSlots[1].transform.position.x, s.leaderboardManager.letterUpArrow.position.x);
        // Nine more presses to the right go past the letters to the submit button, which lights up
        // while the letter arrow hides.
        for (int i = 0; i < 9; i++) Press(KeyCode.RightArrow);
        Assert.True(s.leaderboardManager.submitButtonHighlight.activeSelf);
        Assert.False(s.leaderboardManager.letterUpArrow.gameObject.activeSelf);
        Press(KeyCode.Return);                            // Submit

        // Only the first letter changed, so the name is C plus "OB" from "BOB". The saved rankings
        // are kept in descending score order, with the new entry second.
        const string name = "COB";
        Assert.Equal(name, PlayerPrefs.GetString("last-new-record-name"));
        var saved = JsonUtility.FromJson<LeaderboardData>(PlayerPrefs.GetString("leaderboard-values")).rankings;
        Assert.Equal(new[] { "ANN", name, "BEN", "CY" }, saved.Take(4).Select(e => e.name));
        Assert.Equal(new[] { 900, 600, 500, 100 }, saved.Take(4).Select(e => e.score));
        Assert.Equal(0, s.newRecordGroup.alpha);
        Assert.Equal(1, s.closeLeaderboardGroup.alpha);
        Assert.True(s.leaderboardMenu.isOn);
        // After a game, Back on the leaderboard returns to the start screen.
        Press(KeyCode.Return);                            // Back after a game goes to the start screen
        Run(0.5f);
        Assert.True(s.startMenu.isOn);
        Assert.Equal(1, s.startGroup.alpha);
    }

    [Fact]
    public void PauseStopsTimeAndResumeOrQuitLeavesIt()
    {
        var s = Build();
        StartEndless();
        // Pause sets timeScale to 0, stops the play stopwatch and shows the pause menu. Holding
        // right then leaves the player at x 0.
        Press(KeyCode.P);
        Assert.Equal(0, Time.timeScale);
        Assert.False(Game.playTimeStopwatch.IsRunning);
        Assert.Equal(1, s.pausedGroup.alpha);
        Assert.True(s.pauseMenu.isOn);
        Hold(0.5f, KeyCode.RightArrow);
        Assert.Equal(0, Player.transform.position.x);
        // Resume, the first option, restores timeScale and the stopwatch and hides the pause
        // group.
        Press(KeyCode.Return);                            // Resume
        Assert.Equal(1, Time.timeScale);
        Assert.True(Game.playTimeStopwatch.IsRunning);
        Assert.Equal(0, s.pausedGroup.alpha);
        Assert.False(State.isGamePaused);

        Run(0.2f);
        Press(KeyCode.P);
        // Down selects Quit. Quitting must set timeScale back to 1, end the game, and within 0.5 s
        // remove the player and show the start screen.
        Press(KeyCode.DownArrow);
        Press(KeyCode.Return);                            // Quit
        Assert.Equal(1, Time.timeScale);
        Assert.False(State.isGameActive);
        Run(0.5f);
        Assert.Empty(All<PlayerBehavior>());
        Assert.Equal(0, s.gameGroup.alpha);
        Assert.True(s.startMenu.isOn);
        Assert.Equal(1, s.startGroup.alpha);
    }

    [Fact]
    public void WorldMapWalksSavesAndReturns()
    {
        // With "1-1" stored as complete, tile 0 is drawn yellow and tile 1 gray.
        PlayerPrefs.SetString("levels-completed", "1-1");
        var s = Build();
        Run(1);
        // C opens the world map, and the 2.2 s wait covers the transition before the hero is
        // checked on tile 0.
        Press(KeyCode.C);
        Run(2.2f);
        var map = s.worldMapManager;
        Assert.True(State.isWorldMapOpen);
        Assert.True(s.worldMapGroup.gameObject.activeSelf);
        Assert.Equal(s.worlds[0].levelTiles[0].heroAnchor.position, map.hero.transform.position);
        Assert.Equal(Color.yellow, s.worlds[0].levelTiles[0].levelImage.color);
        Assert.Equal(Color.gray, s.worlds[0].levelTiles[1].levelImage.color);

        // A move to the next tile stores cur-level-index at once and shows that level's win
        // condition in the debug text.
        Press(KeyCode.RightArrow);
        Run(0.6f);
        Assert.Equal(1, map.curSelectedLevelIndex);
        Assert.Equal(1, PlayerPrefs.GetInt("cur-level-index"));
        Assert.Equal(s.worlds[0].levelTiles[1].heroAnchor.position, map.hero.transform.position);
        Assert.Contains("Win Condition: SurviveTime", map.debugText.text);
        // From tile 2, another Right goes past world 1's last tile to world 2, tile 0.
        // cur-world-index is stored, and the camera x follows the hero.
        Press(KeyCode.RightArrow);
        Press(KeyCode.RightArrow);                        // past the last tile: into world 2
        Run(4.5f);
        Assert.Equal((1, 0), (map.curSelectedWorldIndex, map.curSelectedLevelIndex));
        Assert.Equal(1, PlayerPrefs.GetInt("cur-world-index"));
        Assert.Equal(s.worlds[1].levelTiles[0].heroAnchor.position, map.hero.transform.position);
        Assert.Equal(s.worlds[1].levelTiles[0].heroAnchor.position.x, s.mainCamera.transform.position.x, 3);
        // Left from world 2's first tile returns to world 1's last tile, index 2.
        Press(KeyCode.LeftArrow);                         // back to world 1's last tile
        Run(4.5f);
        Assert.Equal((0, 2), (map.curSelectedWorldIndex, map.curSelectedLevelIndex));

        Press(KeyCode.Escape);
        Run(0.5f);
        Assert.False(State.isWorldMapOpen);
        Assert.False(s.worldMapGroup.gameObject.activeSelf);
        Assert.True(s.startMenu.isOn);
    }

    [Fact]
    public void CampaignLevelShowsItsGoalAndAWinMarksItComplete()
    {
        var s = Build();
        Run(1);
        Press(KeyCode.C);
        Run(2.2f);
        // Confirm starts the selected level 1-1, whose goal is 30 points.
        Press(KeyCode.Return);
        Run(1.1f);
        Assert.True(State.isGameActive);
        Assert.Equal("Get 30 points", s.uiManager.textHowToWin.text);
        Assert.Equal("30 points to go", s.uiManager.progressTowardsWinning.text);
        Player.AddSizeMultipier(1);
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        Assert.Equal("20 points to go", s.uiManager.progressTowardsWinning.text);
        // An extra ghost is placed at y 4, away from the player. After the winning eat it must
        // have xSpeed 10.
        var late = EnemySpawnerBehavior.Instance.SpawnThisMonster(s.ghostPrefab, false, 0.5f, 0.5f);
        late.transform.position = new Vector3(0, 4, 0);
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        Assert.False(State.isGameActive);
        Assert.Equal(10, late.GetComponent<EnemyBaseBehavior>().xSpeed);
        // Winning marks "1-1" complete and sets the flower growth to 1. The won screen shows 0.4 s
        // later, and Confirm goes back to the map.
        Assert.True(StorageManager.IsLevelComplete("1-1"));
        Assert.Equal(1, StorageManager.GetCurrentFlowerGrowth());
        Run(0.4f);
        Assert.Equal(1, s.gameWonGroup.alpha);
        Assert.True(State.isGameWon);
        Press(KeyCode.Return);
        Run(2.2f);
        Assert.True(State.isWorldMapOpen);
        Assert.Equal(0, s.gameWonGroup.alpha);

        // 1-2 has a time goal. Losing it and confirming returns to the map without marking it
        // complete.
        Press(KeyCode.RightArrow);                        // 1-2, then a loss
        Run(0.5f);
        Press(KeyCode.Return);
        Run(1.1f);
        Assert.Equal("Survive 20 seconds", s.uiManager.textHowToWin.text);
        GhostOnPlayer(s.ghostPrefab, 3);
        Run(0.4f);
        Press(KeyCode.Return);
        Run(2.2f);
        Assert.True(State.isWorldMapOpen);
        Assert.False(StorageManager.IsLevelComplete("1-2"));
    }

    [Fact]
    public void ShieldGhostSlidesInIdlesLeavesAndShieldsOneHit()
    {
        var s = Build();
        StartEndless();
        // The player is moved to y 4.5 while the test waits for the first shield ghost.
        Player.transform.position = new Vector3(0, 4.5f, 0);
        Assert.True(RunUntil(() => All<ShieldPowerup>().Length == 1, 6));
        var first = All<ShieldPowerup>()[0];
        Host.Frame();
        var animator = first.GetComponent<Animator>();
        Assert.Equal("ShieldGhostSpawn", first.GetComponent<AudioSource>().lastOneShotClip.name);
        // The shield ghost plays its spawn clip, slides in to within about 4.1 of centre and goes
        // idle. It must hold its x for 3.5 s, then stop idling and leave.
        Assert.True(RunUntil(() => animator.GetBool("isIdle"), 5));
        float x = first.transform.position.x;
        Assert.InRange(x, -4.1f, 4.1f);
        Run(3.5f);
        Assert.Equal(x, first.transform.position.x, 3);
        Run(1);
        Assert.False(animator.GetBool("isIdle"));
        Assert.True(RunUntil(() => first == null, 8));   // gone past the screen's edge

        Assert.True(RunUntil(() => All<ShieldPowerup>().Length == 1, 6));
        var shield = All<ShieldPowerup>()[0].gameObject;
        // Putting the next shield on the player collects it, which sets hasShield and shows the
        // first shield object.
        shield.transform.position = Player.transform.position;
        Host.Frame();
        Assert.True(Game.hasShield);
        Assert.True(Player.shieldObjects[0].activeSelf);

        // A size-3 ghost, deadly without a shield, now only uses up the shield and starts
        // recovery. The ghost is destroyed so it cannot touch the player again when recovery ends
        // about 2 s later.
        var big = GhostOnPlayer(s.ghostPrefab, 3);
        Assert.True(Player != null);
        Assert.False(Game.hasShield);
        Assert.False(Player.shieldObjects[0].activeSelf);
        Assert.True(Game.isRecovering);
        Assert.True(Player.animator.GetBool("isRecovering"));
        Object.Destroy(big);
        Run(2.1f);
        Assert.False(Game.isRecovering);
        Assert.False(Player.animator.GetBool("isRecovering"));
        Assert.True(State.isGameActive);
    }

    // The laser tier with only lasers: no ghosts, no wind, one laser at a time.
    GameScene LaserLevel(bool dark = false)
    {
        var s = Build(configure: c => { c.testConfig.disableGhosts = false; c.testConfig.endlessModeStartLevel = dark ? 2 : 1; });
        var level = s.endlessLevels[dark ? 2 : 1];
        level.timeBeforeEnemiesSpawn = 1000;
        level.windEnabled = level.rainEnabled = level.blizzardEnabled = false;
        level.laserGhostEnabled = true;
        level.laserGhostSpawnFrequency = new Vector2(3, 5);
        level.laserGhostTriggerMultipleFrequency = 0;
        return s;
    }

    [Fact]
    public void LaserGhostsWarnFireAndStopWhenAnEndIsEaten()
    {
        var s = LaserLevel();
        StartEndless();
        // A pair of endpoints is harmless for its first 0.5 s. Eating one kills it and gives the
        // other its sad sprite, no beam fires, and the game goes on once both have left.
        Assert.True(RunUntil(() => All<LaserEndpoint>().Length == 2, 6));
        var ends = All<LaserEndpoint>();
        Run(0.5f);
        Assert.All(ends, e => Assert.False(e.isDangerous));
        Player.transform.position = ends[0].transform.position;
        Host.Frame();
        Host.Frame();
        Assert.True(ends[0].GetComponent<EnemyBaseBehavior>().isKilled);
        Assert.Same(ends[1].sadImage, ends[1].endpointSpriteRenderer.sprite);
        Player.transform.position = Vector3.zero;
        Run(3.5f);
        Assert.Empty(All<Laser>());
        Assert.True(ends[1].isDangerous);
        Assert.True(RunUntil(() => All<LaserEndpoint>().Length == 0, 5));   // they leave
        Assert.True(State.isGameActive);

        // The next pair plays the long warning and fires one beam centred between its two ends.
        // The player at the origin is on that line and dies on the next frame.
        Assert.True(RunUntil(() => All<LaserEndpoint>().Length == 2, 6));
        Run(0.5f);
        Assert.True(s.laserSpawner.warningSoundAudioSource.isPlaying);
        Assert.Equal("LaserWarningLong", s.laserSpawner.warningSoundAudioSource.clip.name);
        Assert.True(RunUntil(() => All<Laser>().Length == 1, 3));
        ends = All<LaserEndpoint>();
        Assert.All(ends, e => Assert.True(e.isDangerous));
        var beam = All<Laser>()[0].transform;
        Assert.Equal((ends[0].transform.position + ends[1].transform.position) / 2, beam.position);
        Host.Frame();
        Assert.False(State.isGameActive);                 // the beam runs through the centre: the player dies
        Assert.True(Player == null);
    }

    [Fact]
    public void SuperchargeFillsBoostsAndEnds()
    {
        var s = Build(configure: c => c.testConfig.endlessModeStartLevel = 1);
        // With wind off and a 1000-point goal, the round cannot end. Each eat with true adds a
        // third of the meter and the eat with false adds nothing, so two gives 2/3 and the third
        // fills it.
        s.endlessLevels[1].windEnabled = false;
        s.endlessLevels[1].numPointsToWin = 1000;
        StartEndless();
        GhostOnPlayer(s.ghostPrefab, 0.5f, true);
        GhostOnPlayer(s.ghostPrefab, 0.5f, false);
        GhostOnPlayer(s.ghostPrefab, 0.5f, true);
        Assert.Equal(2f / 3, Game.superchargeFill, 3);
        Assert.False(Game.hasSupercharge);
        GhostOnPlayer(s.ghostPrefab, 0.5f, true);
        Assert.True(Game.hasSupercharge);
        Assert.True(Player.superchargeEffectObject.activeSelf);
        Assert.True(Player.trailRenderer.enabled);
        Assert.Same(Player.bodySupercharge, Player.bodyRenderer.sprite);
        // While supercharged, the player passes 3 units a second. The meter drains and stays above
        // 0.25 after 2 s, and by 7.2 s the effect, the trail and the body sprite are all back to
        // normal.
        Hold(1, KeyCode.RightArrow);
        Assert.True(Player.GetComponent<Rigidbody2D>().velocity.x > 3);
        Run(2);
        Assert.True(s.uiManager.superchargeFill.fillAmount > 0.25f);
        Run(5.2f);
        Assert.False(Game.hasSupercharge);
        Assert.Equal(0, Game.superchargeFill);
        Assert.False(Player.superchargeEffectObject.activeSelf);
        Assert.False(Player.trailRenderer.enabled);
        Assert.NotSame(Player.bodySupercharge, Player.bodyRenderer.sprite);
    }

    [Fact]
    public void WeatherPushesRainsAndTurnsTheGhosts()
    {
        var s = Build(configure: c => c.testConfig.endlessModeStartLevel = 1);
        StartEndless();
        // Wind must start within 5 s, push the player above 0.5 units a second, and stop with its
        // visuals about 4 s later.
        Assert.True(RunUntil(() => s.windEvent.isOn, 5));
        Assert.True(s.windVisuals.activeSelf);
        Run(1);
        Assert.True(Player.GetComponent<Rigidbody2D>().velocity.magnitude > 0.5f);
        Run(3.1f);
        Assert.False(s.windEvent.isOn);
        Assert.False(s.windVisuals.activeSelf);

        Host.Reset();
        // Tier 2 can start with rain or with the blizzard, so the test waits for rain either way.
        s = Build(configure: c => c.testConfig.endlessModeStartLevel = 2);
        StartEndless();
        Assert.True(RunUntil(() => s.rainEvent.isOn || s.blizzardEvent.isOn, 5));
        bool rainFirst = s.rainEvent.isOn;
        if (!rainFirst) Assert.True(RunUntil(() => s.rainEvent.isOn, 12));
        Assert.True(s.rainFilter.enabled);
        Assert.True(RunUntil(() => All<Raindrop>().Length > 0, 1));
        Player.AddSizeMultipier(1);
        All<Raindrop>()[0].transform.position = Player.transform.position;
        Host.Frame();
        // A raindrop on the grown player: 2 * (1 - 0.2) = 1.6.
        Assert.Equal(1.6f, Player.transform.localScale.y, 3);   // growth factor -1: 2 * (1 - 0.2)
        // The blizzard replaces rain. Ghosts spawned during it have a nonzero y direction, and the
        // spawner flag clears when it ends.
        Assert.True(RunUntil(() => s.blizzardEvent.isOn, 12));
        Assert.False(s.rainEvent.isOn);
        Assert.True(s.blizzardFilter.enabled);
        Assert.True(s.enemySpawner.blizzardIsOn);
        var ghost = s.enemySpawner.SpawnThisMonster(s.ghostPrefab, false, 0.5f, 0.5f).GetComponent<EnemyBaseBehavior>();
        Assert.NotEqual(0, ghost.direction.y);
        Assert.True(RunUntil(() => !s.blizzardEvent.isOn, 6));
        Assert.False(s.enemySpawner.blizzardIsOn);
    }

    [Fact]
    public void DarknessFadesInAndGhostsDrawInsideTheMask()
    {
        var s = LaserLevel(dark: true);
        StartEndless();
        Run(1.1f);
        // After 1.1 s the darkness is fully opaque, and the player's sprite mask is on.
        Assert.Equal(1, s.darknessImage.GetComponent<SpriteRenderer>().color.a, 3);
        Assert.True(Player.darknessSpriteMask.activeSelf);
        Player.AddSizeMultipier(1);
        // After growing, the mask x scale must be -0.66 * 20 + 40.8 = 27.6.
        Assert.Equal(-0.66f * 20 + 40.8f, Player.darknessSpriteMask.transform.localScale.x, 2);
        var ghost = s.enemySpawner.SpawnThisMonster(s.ghostPrefab, false, 0.5f, 0.5f).GetComponent<EnemyBaseBehavior>();
        Assert.Equal(SpriteMaskInteraction.VisibleInsideMask, ghost.GetComponent<SpriteRenderer>().maskInteraction);
        Assert.True(ghost.showInDarkObject.activeSelf);
        Assert.True(RunUntil(() => All<LaserEndpoint>().Length == 2, 6));
        var end = All<LaserEndpoint>()[0];
        Assert.Equal(SpriteMaskInteraction.VisibleInsideMask, end.GetComponent<SpriteRenderer>().maskInteraction);
        Assert.True(end.darkAlternativeImage.activeSelf);
        // The player is moved far away to y 50 so the beam can fire without killing it. The beam
        // must draw only inside the mask, like the ghosts and the endpoints.
        Player.transform.position = new Vector3(0, 50, 0);
        Assert.True(RunUntil(() => All<Laser>().Length == 1, 6));
        Assert.Equal(SpriteMaskInteraction.VisibleInsideMask, All<Laser>()[0].GetComponent<SpriteRenderer>().maskInteraction);
    }

    [Fact]
    public void BossFiresShrinkingShotsInBurstsAndAShatterBugExplodes()
    {
        var s = Build();
        Run(1);
        // campaignLevels[5] is started directly as "2-3". The boss stands at x 5 and the player
        // starts at x -6.
        GameSceneManager.Instance.LevelSelectedFromWorldMap(s.campaignLevels[5], "2-3");
        Run(1.1f);
        var boss = All<BossFaceBehavior>().Single();
        Assert.Equal(new Vector3(5, 0, 0), boss.transform.position);
        Assert.Equal(-6, Player.transform.position.x);
        Player.AddSizeMultipier(1);
        // No shot by 1.9 s, and five by 3.6 s. There are still five 1.1 s later, so no new burst
        // has come yet.
        Run(1.9f);
        Assert.Empty(All<SlowProjectile>());
        Run(1.7f);
        Assert.Equal(5, All<SlowProjectile>().Length);    // a burst of five
        Run(1.1f);
        Assert.Equal(5, All<SlowProjectile>().Length);    // then three skipped
        Assert.True(RunUntil(() => Player.transform.localScale.y < 2, 4));
        // A hit shrinks the grown player: 2 * (1 - 0.1 * 0.2) = 1.96.
        Assert.Equal(1.96f, Player.transform.localScale.y, 3);   // growthFactor -0.1 * growthRate 0.2

        // Eating a shatter bug makes one explosion, which must grow by more than 4 in x within 0.5
        // s.
        GhostOnPlayer(s.shatterBugPrefab, 0.5f);
        var explosion = All<ShatterBugExplosion>().Single();
        float size = explosion.transform.localScale.x;
        Run(0.5f);
        Assert.True(explosion.transform.localScale.x > size + 4);
    }
}
