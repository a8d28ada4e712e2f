/*
 * Checks single game rules in isolation and the edge cases around them. Most tests build the
 * scene, optionally change the test config or a level config before the level starts, then start
 * an endless round or a campaign level. Ghosts, drops and beams are placed straight onto the
 * player so each contact happens on the next frame, and the singletons' state is read afterwards.
 * Host.Reset followed by Build gives a second independent run inside one test. A few tests sleep
 * the thread, because some timers only advance with real time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NordeNex;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths the jobs rest on.</summary>
public class RuleTests : GameTest
{
    // A campaign level started as the map starts it, without the walk there.
    void Campaign(int index)
    {
        // The name "L" + index is the key that IsLevelComplete later checks.
        GameSceneManager.Instance.LevelSelectedFromWorldMap(scene.campaignLevels[index], "L" + index);
        // The 1.1 s covers the level's start transition before it is playable.
        Run(1.1f);
    }

    /// <summary>
    /// Unlike GhostOnPlayer, this instantiates the prefab directly instead of going through the
    /// spawner, and it sets both x and y scale. With xSpeed at 0 it stays on the player for the
    /// next frame's contact.
    /// </summary>
    GameObject Instance(GameObject prefab, float scale)
    {
        var ghost = Object.Instantiate(prefab, Player.transform.position, Quaternion.identity);
        ghost.transform.localScale = new Vector3(scale, scale, 1);
        ghost.GetComponent<EnemyBaseBehavior>().xSpeed = 0;
        Host.Frame();
        return ghost;
    }

    [Fact]
    public void WinConditions_SurviveTimeTypeCountAndSize()
    {
        var s = Build();
        Run(1);
        // Survive time: the play clock is a wall-clock stopwatch, so this one waits for real.
        s.campaignLevels[1].timeToSurvive = 0.4f;
        Campaign(1);
        // Eating a half-size ghost keeps the level going while the survive time runs.
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        Assert.True(State.isGameActive);
        // 450 ms of real time passes the 0.4 s target; the following frames let the game notice
        // it.
        System.Threading.Thread.Sleep(450);
        Run(0.25f);
        Assert.False(State.isGameActive);
        // Winning marks L1 complete in storage.
        Assert.True(StorageManager.IsLevelComplete("L1"));

        Campaign(3);                                      // 2 Basic ghosts; a wavy one does not count
        Assert.Equal("Eat 2 Basic ghosts", s.uiManager.textHowToWin.text);
        GhostOnPlayer(s.wavyGhostPrefab, 0.5f);
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        // The wavy ghost is eaten but not counted, so after one Basic ghost one is left.
        Assert.Equal("1 Basic ghosts to go", s.uiManager.progressTowardsWinning.text);
        Assert.True(State.isGameActive);
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        Assert.False(State.isGameActive);

        Campaign(2);                                      // any 3 ghosts
        Assert.Equal("Eat 3 ghosts", s.uiManager.textHowToWin.text);
        GhostOnPlayer(s.wavyGhostPrefab, 0.5f);
        GhostOnPlayer(s.shatterBugPrefab, 0.5f);
        Assert.Equal("1 ghosts to go", s.uiManager.progressTowardsWinning.text);
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        Assert.False(State.isGameActive);

        Campaign(4);                                      // grow to 20 % of full size
        Assert.Equal("Grow to 20%", s.uiManager.textHowToWin.text);
        // This brings the player close to the target, so one half-size ghost reads 19% and the
        // next reaches 20%.
        Player.AddSizeMultipier(0.8f);
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        Assert.Equal("19% grown", s.uiManager.progressTowardsWinning.text);
        Assert.True(State.isGameActive);
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        Assert.False(State.isGameActive);
    }

    [Fact]
    public void SurviveTime_ALostLevelIsNotWonLaterAndItsPollEndsWithItsGame()
    {
        var s = Build();
        Run(1);
        s.campaignLevels[1].timeToSurvive = 0.4f;
        Campaign(1);
        // A ghost scaled 3 is taller than the player, so the player is eaten and the level is lost
        // before the 0.4 s run out.
        GhostOnPlayer(s.ghostPrefab, 3);                  // lost
        string left = s.uiManager.progressTowardsWinning.text;
        System.Threading.Thread.Sleep(1450);              // the clock would read past -1 s
        Run(0.5f);
        // The progress text is unchanged after the time would have run out, so no survive-time
        // check carries on after the loss.
        Assert.Equal(left, s.uiManager.progressTowardsWinning.text);
        Assert.False(StorageManager.IsLevelComplete("L1"));
        Assert.False(State.isShowingWinningAnimation);

        Campaign(3);                                      // won once, not again by the old poll
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        Assert.False(State.isGameActive);
        // Counting one-shots right after the win catches any late win sound; the count must not
        // change over half a second.
        int count = s.sfxSource.oneShotCount;
        Run(0.5f);
        Assert.Equal(count, s.sfxSource.oneShotCount);

        Host.Reset();                                     // a later endless round counts from its own start
        s = Build();
        // Tier 1 is the round after the first, so making it survive-time checks that its time
        // starts at that round.
        s.endlessLevels[1].winCondition = WinCondition.SurviveTime;
        s.endlessLevels[1].timeToSurvive = 0.4f;
        StartEndless();
        System.Threading.Thread.Sleep(450);
        // Ten points short of the target, so eating one ghost finishes tier 0 and starts the reset
        // transition.
        Game.score = Game.levelConfig.numPointsToWin - 10;
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        // RunUntil waits up to 10 s for the transition to end.
        Assert.True(RunUntil(() => !State.isInEndlessResetTransition, 10));
        Run(0.1f);
        // Tier index 1 and endlessModeAntlerLevel 1 show the second round is still running, even
        // though the 450 ms slept earlier would already exceed its 0.4 s.
        Assert.Equal((1, 1), (Game.endlessModeTierIndex, Game.endlessModeAntlerLevel));   // not won at once
    }

    [Fact]
    public void Growth_EqualHeightEatsAndTheGrowthFollowsTheRatioAndMultipliers()
    {
        // bonusGrowthMultiplier 3 and the tier's growthMultiplier 2 both scale each growth step.
        var s = Build(configure: c => c.testConfig.bonusGrowthMultiplier = 3);
        s.endlessLevels[0].growthMultiplier = 2;
        StartEndless();
        // Facing left shows as a negative x scale.
        Hold(0.3f, KeyCode.LeftArrow);                    // facing left
        Instance(s.ghostPrefab, 1);                       // same height: eaten, ratio 1
        // A height ratio of 1 gives a base step of 0.2, times 2 times 3, so the height becomes 1 +
        // 1.2 = 2.2.
        Assert.Equal(1 + 0.2f * 2 * 3, Player.transform.localScale.y, 3);
        Assert.True(Player.transform.localScale.x < 0);
        // Facing is kept in the sign of x, while its size still matches y.
        Assert.Equal(-Player.transform.localScale.y, Player.transform.localScale.x, 3);
        Instance(s.ghostPrefab, 2.3f);                    // 2.3 > 2.2: the player dies
        Assert.False(State.isGameActive);
    }

    [Fact]
    public void Growth_ShrinkingStopsAtTheStartSize()
    {
        // Start level 2 is the storm tier, which has raindrops.
        var s = Build(configure: c => c.testConfig.endlessModeStartLevel = 2);
        StartEndless();
        var drop = Object.Instantiate(s.raindropPrefab, Player.transform.position, Quaternion.identity);
        // A growthFactor of -6 would shrink the player far below the start size.
        drop.GetComponent<Raindrop>().growthFactor = -6;
        Host.Frame();
        // The height stays at 1, and the drop is destroyed on contact.
        Assert.Equal(1, Player.transform.localScale.y);
        Assert.True(drop == null);
    }

    [Fact]
    public void Shield_BlocksOneLaserHitDoesNotStackAndRecoveryRechecksOverlaps()
    {
        var s = Build();
        // A high point target keeps the round from ending while shield ghosts are eaten.
        s.endlessLevels[0].numPointsToWin = 1000;
        StartEndless();
        Instance(s.shieldGhostPrefab, 0.5f);
        Assert.True(Game.hasShield);
        Instance(s.shieldGhostPrefab, 0.5f);              // eaten and scored, no second shield
        // Two shield ghosts give 20 points.
        Assert.Equal(20, Game.score);
        // A beam placed on the player uses up the shield instead of ending the game.
        Object.Instantiate(s.laserBeamPrefab, Player.transform.position, Quaternion.identity);
        Host.Frame();
        Assert.False(Game.hasShield);
        Assert.True(State.isGameActive);
        GhostOnPlayer(s.ghostPrefab, 3);                  // ignored while recovering
        Assert.True(State.isGameActive);
        // The 2.1 s outlast the recovery, and the overlap still present at its end is checked
        // then.
        Run(2.1f);                                        // still inside the big ghost when it ends
        Assert.False(State.isGameActive);
    }

    [Fact]
    public void Supercharge_OnlyChargedGhostsFillAndNotDuringTheBoost()
    {
        // Start level 1 has supercharge; wind is off so nothing pushes the player off the ghosts.
        var s = Build(configure: c => c.testConfig.endlessModeStartLevel = 1);
        s.endlessLevels[1].numPointsToWin = 1000;
        s.endlessLevels[1].windEnabled = false;
        StartEndless();
        Player.AddSizeMultipier(3);                       // 40 %: the light's base is held
        GhostOnPlayer(s.shatterBugPrefab, 0.5f, true);    // a shatter bug is never charged
        // The fill stays 0 even though the spawn asked for a charged shatter bug.
        Assert.Equal(0, Game.superchargeFill);
        // Three charged Basic ghosts fill the supercharge.
        for (int i = 0; i < 3; i++) GhostOnPlayer(s.ghostPrefab, 0.5f, true);
        Assert.True(Game.hasSupercharge);
        var mask = Player.darknessSpriteMask.transform;
        // -0.66 * 39 + 40.8 = 15.06, and during the boost the mask is 1.1 times that, about 16.57.
        float held = -0.66f * 39 + 40.8f;
        Assert.Equal(held * 1.1f, mask.localScale.x, 3);
        GhostOnPlayer(s.ghostPrefab, 0.5f, true);         // lost while boosting, the light stays
        Assert.Equal(held * 1.1f, mask.localScale.x, 3);
        // After 8.1 s the boost has ended: the flag and fill reset and the mask returns to 15.06.
        Run(8.1f);
        Assert.False(Game.hasSupercharge);
        Assert.Equal(0, Game.superchargeFill);
        Assert.Equal(held, mask.localScale.x, 3);
    }

    [Fact]
    public void EndlessTiers_AdvanceAfterTheirRoundsAndTheLastOneRepeats()
    {
        var s = Build();
        StartEndless();
        var seen = new List<LevelConfigSO> { Game.levelConfig };
        for (int round = 0; round < 3; round++)
        {
            Player.AddSizeMultipier(1);
            // Ten points short of the target, so the next ghost completes the round.
            Game.score = Game.levelConfig.numPointsToWin - 10;
            GhostOnPlayer(s.ghostPrefab, 0.5f);
            // The test waits for the reset transition to finish before reading the next tier's
            // config.
            Assert.True(RunUntil(() => !State.isInEndlessResetTransition, 10));
            seen.Add(Game.levelConfig);
        }
        // The tiers run 0, 1, 2 and then 2 again, so the last tier repeats once it is reached.
        Assert.Equal(new[] { 0, 1, 2, 2 }, seen.Select(l => System.Array.IndexOf(s.endlessLevels, l)));
        // endlessModeTierCompletions of 1 counts the single win on the last tier.
        Assert.Equal((2, 1), (Game.endlessModeTierIndex, Game.endlessModeTierCompletions));
        // Tier 2 has the darkness mask active.
        Assert.True(Player.darknessSpriteMask.activeSelf);

        Host.Reset();
        // endlessModeStartLevel 2 starts the game directly on the last tier.
        s = Build(configure: c => c.testConfig.endlessModeStartLevel = 2);
        StartEndless();
        Assert.Same(s.endlessLevels[2], Game.levelConfig);
        Assert.Equal(2, Game.endlessModeTierIndex);
    }

    [Fact]
    public void Leaderboard_TiesGoBelowAndALowScoreIsOnlyTheLatest()
    {
        // The stored scores run from 2000 down to 1100 in steps of 100, with N0 first.
        Leaderboard(Enumerable.Range(0, 10).Select(i => ("N" + i, 2000 - i * 100)).ToArray());
        var s = Build();
        var board = s.leaderboardManager;
        // 1800 ties N2. The new entry goes below it with an empty name line, and N9 falls off the
        // ten.
        Assert.True(board.SubmitEndlessModeScore(1800));  // tie with N2: lands below it
        Assert.Equal("N2\n\nN3", string.Join("\n", board.textName.text.Split('\n').Skip(2).Take(3)));
        Assert.Equal(10, board.textName.text.Split('\n').Length);
        Assert.DoesNotContain("N9", board.textName.text);

        Host.Reset();
        s = Build();
        board = s.leaderboardManager;
        // 1100 ties N9, the tenth. Ties go below, so the score does not place and the call returns
        // false.
        Assert.False(board.SubmitEndlessModeScore(1100)); // below the tenth
        // The score is still shown with a thousands separator, in the latest-score group rather
        // than the new-record one.
        Assert.Equal("1,100", board.textLatestGameScoreValue.text);
        Assert.Equal(1, s.latestScoreGroup.alpha);
        Assert.Equal(0, s.newRecordGroup.alpha);
        // After a frame the leaderboard menu opens with the old board unchanged, N9 included.
        Run(0.1f);
        Assert.True(s.leaderboardMenu.isOn);
        Assert.Contains("N9", board.textName.text);
    }

    [Fact]
    public void NameEntry_LettersWrapAndTheSlotsStopAtTheEnds()
    {
        var s = Build();
        Run(0.5f);
        s.leaderboardManager.TurnOn(true, 5);             // empty board: first place, default name
        Run(0.1f);
        // The default name fills all ten slots, padded with spaces.
        Assert.Equal("GHOST     ", string.Concat(s.letterSlots.Select(t => t.text)));
        Press(KeyCode.LeftArrow);                         // nothing left of the first slot
        // The up-arrow marker stays over slot 0 after Left.
        Assert.Equal(s.letterSlots[0].transform.position.x, s.leaderboardManager.letterUpArrow.position.x);
        // Nine Rights reach slot 9, the last one.
        for (int i = 0; i < 9; i++) Press(KeyCode.RightArrow);
        Press(KeyCode.UpArrow);                           // ' ' is first: up wraps to '9'
        Assert.Equal("9", s.letterSlots[9].text);
        // Down from '9' goes back to ' ' and then to 'A', so 'A' follows ' ' and '9' comes just
        // before ' '.
        Press(KeyCode.DownArrow);
        Press(KeyCode.DownArrow);
        Assert.Equal("A", s.letterSlots[9].text);
        Press(KeyCode.RightArrow);
        // Right from slot 9 moves onto Submit.
        Assert.True(s.leaderboardManager.submitButtonHighlight.activeSelf);
        Press(KeyCode.RightArrow);                        // nothing right of Submit
        Press(KeyCode.LeftArrow);                         // back to the last slot
        Assert.Equal(s.letterSlots[9].transform.position.x, s.leaderboardManager.letterUpArrow.position.x);
        // Down turns 'A' into 'B'; the two Returns then end the entry, storing the name and
        // placing it first.
        Press(KeyCode.DownArrow);
        Press(KeyCode.Return);
        Press(KeyCode.Return);
        Assert.Equal("GHOST    B", PlayerPrefs.GetString("last-new-record-name"));
        Assert.StartsWith("GHOST    B\n", s.leaderboardManager.textName.text);
    }

    [Fact]
    public void Storage_LevelsIgnoreCaseAndDoNotRepeat()
    {
        Assert.False(StorageManager.IsLevelComplete("1-1"));
        // w-1 and W-1 are the same level ignoring case, so only the first spelling is stored,
        // comma-separated.
        StorageManager.SetLevelComplete("w-1");
        StorageManager.SetLevelComplete("W-1");
        StorageManager.SetLevelComplete("2-2");
        Assert.Equal("w-1,2-2", PlayerPrefs.GetString("levels-completed"));
        Assert.True(StorageManager.IsLevelComplete("W-1"));
        // '2' does not match '2-2', so lookup compares whole names.
        Assert.False(StorageManager.IsLevelComplete("2"));
        // With nothing stored, the sfx volume reads 1 and brightness reads 0.
        Assert.Equal(1f, StorageManager.GetSfxVolumeLevel());
        Assert.Equal(0f, StorageManager.GetBrightnessLevel());
    }

    [Fact]
    public void Menus_SelectionIsClampedAndCancelKeepsTheSpot()
    {
        var s = Build();
        Run(1);
        // Up at index 0 stays at 0.
        Press(KeyCode.UpArrow);
        Assert.Equal(0, s.startMenu.selectedIndex);
        Press(KeyCode.Escape);                            // Cancel on the start menu does nothing
        Assert.True(s.startMenu.isOn);
        Select(s.startMenu, 1);
        Run(0.5f);
        // Eight Downs stop at 6, the options menu's last row.
        for (int i = 0; i < 8; i++) Press(KeyCode.DownArrow);
        Assert.Equal(6, s.optionsMenu.selectedIndex);
        Press(KeyCode.UpArrow);
        Press(KeyCode.UpArrow);
        Press(KeyCode.Return);                            // Delete data
        Run(0.5f);
        Press(KeyCode.Escape);                            // Cancel = Back
        Run(0.5f);
        // The selection is still on row 4 after the confirmation closes.
        Assert.Equal(4, s.optionsMenu.selectedIndex);     // the selection stays
        // Select moves Up to row 0 and Confirms, and the options menu stays on.
        Select(s.optionsMenu, 0);                         // a slider row: Confirm does nothing
        Assert.True(s.optionsMenu.isOn);
        Select(s.optionsMenu, 6);                         // Back
        Run(0.5f);
        Assert.True(s.startMenu.isOn);
        // Back returns to the start menu with row 1, Options, still selected.
        Assert.Equal(1, s.startMenu.selectedIndex);
    }

    [Fact]
    public void AxisButtons_ReleaseResetsTheCooldown()
    {
        var s = Build();
        OpenOptions();
        Press(KeyCode.DownArrow);
        Press(KeyCode.DownArrow);
        // S moves down like the arrow key, so two Downs and S give index 3.
        Press(KeyCode.S);
        Assert.Equal(3, s.optionsMenu.selectedIndex);
        Host.KeyDown(KeyCode.DownArrow);
        Host.Frame();
        // While both arrows are held the axis reads 0.
        Host.KeyDown(KeyCode.UpArrow);                    // both: the axis reads 0
        Host.RunSeconds(0.3f);
        Host.KeyUp(KeyCode.DownArrow);
        Host.Frame();
        Host.KeyUp(KeyCode.UpArrow);
        Host.Frame();
        // Neither the overlap nor the releases moved the selection.
        Assert.Equal(3, s.optionsMenu.selectedIndex);
    }

    [Fact]
    public void Localization_UnknownCodeFallsBackAndMissingIdsAreEmpty()
    {
        // Forcing an unknown code makes the text fall back to English.
        var s = Build(configure: c => c.testConfig.forceLanguageCode = "fr");
        Run(0.5f);
        Assert.Equal("Endless", s.startMenu.options[0].GetComponent<UnityEngine.UI.Text>().text);
        // A missing string id gives an empty string, and a missing font gives null.
        Assert.Equal(string.Empty, s.localizationManager.GetString("noSuchString"));
        Assert.Null(s.localizationManager.GetFont("noSuchFont"));
        Assert.NotNull(s.localizationManager.GetFont("MAIN"));

        // The first item has no stringId and is skipped, so only "kept" ends up in the dictionary.
        var profile = ScriptableObject.CreateInstance<LanguageProfileSO>();   // an item with no id is left out
        profile.stringsFile = new TextAsset("<strings><item><english>Lost</english></item><item><stringId>kept</stringId><english>Kept</english></item></strings>");
        profile.columnName = "english";
        profile.fonts = new LocalizedFont[0];
        // This parses stringsFile and takes each item's text from the column named by columnName.
        profile.BuildAndVerifyContent();
        Assert.Equal("Kept", profile.stringsDict["kept"].text);
    }

    [Fact]
    public void Weather_TwoEventsTakeTurnsAndTurnOffStopsTheRainHard()
    {
        var s = Build(configure: c => c.testConfig.endlessModeStartLevel = 2);
        // With darkness off, only the weather events are left to observe.
        s.endlessLevels[2].darknessEnabled = false;
        StartEndless();
        var order = new List<string>();
        for (int i = 0; i < 4; i++)
        {
            // Each loop waits up to 5 s for either event to start and up to 6 s for both to stop,
            // recording which one ran.
            Assert.True(RunUntil(() => s.rainEvent.isOn || s.blizzardEvent.isOn, 5));
            order.Add(s.rainEvent.isOn ? "rain" : "blizzard");
            Assert.True(RunUntil(() => !s.rainEvent.isOn && !s.blizzardEvent.isOn, 6));
        }
        // The first two events repeat in the same order and differ, so rain and blizzard
        // alternate.
        Assert.Equal(order.Take(2).Concat(order.Take(2)), order);
        Assert.NotEqual(order[0], order[1]);

        // The test waits for rain with drops on screen, so the hard stop has drops to remove.
        Assert.True(RunUntil(() => s.rainEvent.isOn && All<Raindrop>().Length > 0, 20));
        // P pauses; Down then Return picks quit.
        Press(KeyCode.P);
        Press(KeyCode.DownArrow);
        Press(KeyCode.Return);                            // quit: the weather stops hard
        Host.Frame();
        Assert.False(s.rainEvent.isOn);
        Assert.Empty(All<Raindrop>());
        // Quitting also disables the rain filter.
        Assert.False(s.rainFilter.enabled);
    }

    [Fact]
    public void LaserEndpoints_SitInsideTheEdgesFaceEachOtherAndTheBeamSpansThem()
    {
        var s = Build();
        StartEndless();
        // At y 4 the player is away from the beam, which runs along y 0.
        Player.transform.position = new Vector3(0, 4, 0);
        var option = s.laserSpawner.options[0];
        // A single option forces the spawner to use it, so its computed positions can be read.
        s.laserSpawner.options = new[] { option };
        s.laserSpawner.StartCoroutine(s.laserSpawner.TriggerLaserEvent(false));
        Host.Frame();
        // Screen x 0.01 is mapped across a width of 2 * 5 * 16 / 9, giving x = (0.01 - 0.5) *
        // 17.78 ≈ -8.71; end2 mirrors it at +8.71.
        float x = (0.01f - 0.5f) * 2 * 5 * 16 / 9f;
        Assert.Equal(x, option.end1EndPos.x, 3);
        Assert.Equal(-x, option.end2EndPos.x, 3);
        Assert.Equal(0, option.end1EndPos.y, 3);
        // Each end starts 2 units further out and slides in. End1 points at 90° and end2 at 270°,
        // so they face each other.
        Assert.Equal(x - 2, option.end1StartPos.x, 3);
        Assert.Equal(90, option.end1Rotation.eulerAngles.z, 2);
        Assert.Equal(270, option.end2Rotation.eulerAngles.z, 2);
        Assert.Equal(0.01f, option.end1ScreenPoint.x, 4);
        s.laserSpawner.StartCoroutine(s.laserSpawner.TriggerLaserEvent(false));   // refused while one runs
        Host.Frame();
        // Only the first event's two endpoints exist.
        Assert.Equal(2, All<LaserEndpoint>().Length);
        Assert.True(RunUntil(() => All<Laser>().Length == 1, 4));
        var beam = All<Laser>()[0].transform;
        // The beam spans the 17.42-unit gap, and 17.42 / 1.28 gives a y scale of about 13.61.
        Assert.Equal(-2 * x / 1.28f, beam.localScale.y, 3);
        Assert.Equal(90, beam.rotation.eulerAngles.z, 2);
        Player.transform.position = new Vector3(0, 0.7f, 0);   // beside the beam, in its warning zone
        Host.Frame();
        Assert.Equal(PlayerBehavior.mouthStateGrimacing, Player.animator.GetInteger("MouthState"));
        Player.transform.position = new Vector3(0, 4, 0);
        Host.Frame();
        Assert.Equal(PlayerBehavior.mouthStateHappyClosedMouth, Player.animator.GetInteger("MouthState"));
        // The test waits up to 7 s for the event's endpoints to be removed before triggering it
        // again.
        Assert.True(RunUntil(() => All<LaserEndpoint>().Length == 0, 7));
        s.laserSpawner.StartCoroutine(s.laserSpawner.TriggerLaserEvent(false));
        Host.Frame();
        Assert.Equal(0.01f, option.end1ScreenPoint.x, 4);  // the padding is applied once
    }

    [Fact]
    public void LaserEnd_EatenForTheRoundsWinThrowsNothing()
    {
        var s = Build();
        StartEndless();
        // A laser event is running, so its endpoint can be touched at the moment the round is won.
        s.laserSpawner.StartCoroutine(s.laserSpawner.TriggerLaserEvent(false));
        Host.Frame();
        Game.score = Game.levelConfig.numPointsToWin - 10;
        // Console output is captured to spot logged exceptions and restored in finally, so later
        // tests write to the real output.
        var output = new StringWriter();
        var old = System.Console.Out;
        System.Console.SetOut(output);
        try
        {
            // Moving onto an endpoint eats it, and the points reach the round's target.
            Player.transform.position = All<LaserEndpoint>()[0].transform.position;
            Host.Frame();
            Host.Frame();
        }
        finally
        {
            System.Console.SetOut(old);
        }
        Assert.True(State.isInEndlessResetTransition);
        Assert.DoesNotContain("Exception", output.ToString());
    }

    [Fact]
    public void Blizzard_GhostsKeepTheirSpeedWhenItTurnsThemAndWhenItEnds()
    {
        var s = Build();
        StartEndless();
        var ghost = s.enemySpawner.SpawnThisMonster(s.ghostPrefab, false, 0.5f, 0.5f).GetComponent<EnemyBaseBehavior>();
        // Turning the deviation on rotates an existing ghost off horizontal but keeps its
        // direction a unit vector.
        s.enemySpawner.SetBlizzardAngleDeviation(true, new Vector2(30, 40), true);
        Assert.NotEqual(0, ghost.direction.y);
        Assert.Equal(1, ghost.direction.magnitude, 4);
        s.enemySpawner.SetBlizzardAngleDeviation(false, Vector2.zero, true);
        // Turning the deviation off restores a horizontal direction of length 1.
        Assert.Equal(0, ghost.direction.y);
        Assert.Equal(1, ghost.direction.magnitude, 4);
    }

    [Fact]
    public void Recording_FramesReadBackInTheirNamesOrder()
    {
        var s = Build();
        string dir = Path.Combine(folder, "frames");
        Directory.CreateDirectory(dir);
        // The files are written out of order; each texture's width, i + 1, marks which frame it
        // is.
        foreach (int i in new[] { 3, 0, 5, 1, 4, 2 })
            File.WriteAllBytes(Path.Combine(dir, $"image-{i:00000}.png"), new Texture2D(i + 1, 1).EncodeToPNG());
        var frames = s.screenCapture.GetSnapshotSprites(dir);
        // Widths 1 to 6 show the frames come back sorted by their zero-padded names, not in write
        // order.
        Assert.Equal(new[] { 1f, 2, 3, 4, 5, 6 }, frames.Select(f => f.rect.width));
    }

    [Fact]
    public void Volume_SliderFloorIsMinus60DbAndTheEndStopIsSilent()
    {
        var s = Build();
        OpenOptions();
        // At 0.1 per second, 10.5 s drives music from 1 down to 0.
        Hold(10.5f, KeyCode.LeftArrow);
        s.mixer.GetFloat("MusicVolume", out float db);
        // At 0 the mixer gets -60 dB rather than 20 * log10(0), which is negative infinity.
        Assert.Equal(-60, db, 2);
        Assert.Equal(0, PlayerPrefs.GetFloat("music-volume"));
        Press(KeyCode.DownArrow);
        int count = s.sfxSource.oneShotCount;
        Hold(0.5f, KeyCode.RightArrow);                   // already at 1
        Assert.Equal(count, s.sfxSource.oneShotCount);
    }

    [Fact]
    public void WorldMap_LockedUntilTheTileIsCompleteAndReopensWhereItWas()
    {
        // With traversal off, moving right needs the current tile's level to be complete.
        var s = Build(configure: c => c.testConfig.allowWorldMapTraversal = false);
        // World 0, level 1 is saved, so the map reopens there.
        StorageManager.SaveWorldMapPosition(0, 1);
        Run(1);
        // C followed by 2.2 s opens the map.
        Press(KeyCode.C);
        Run(2.2f);
        var map = s.worldMapManager;
        Assert.Equal(1, map.curSelectedLevelIndex);
        Assert.Equal(0, s.worlds[0].levelTiles[0].enemy.transform.localScale.y);   // passed tiles are eaten
        Assert.Equal(1, s.worlds[0].levelTiles[1].enemy.transform.localScale.y);
        // Right from the second tile stays blocked until level 1-2 is complete.
        Press(KeyCode.RightArrow);
        Assert.Equal(1, map.curSelectedLevelIndex);
        StorageManager.SetLevelComplete("1-2");
        Press(KeyCode.RightArrow);
        Assert.Equal(2, map.curSelectedLevelIndex);
        Press(KeyCode.LeftArrow);
        Press(KeyCode.LeftArrow);
        Press(KeyCode.LeftArrow);                         // nothing left of the first tile
        // The selection stops at world 0, level 0.
        Assert.Equal((0, 0), (map.curSelectedWorldIndex, map.curSelectedLevelIndex));

        Press(KeyCode.Return);                            // a campaign level quit from pause goes back to the map
        Run(1.1f);
        Press(KeyCode.P);
        Press(KeyCode.DownArrow);
        // P, Down and Return quit from the pause menu; the 2.2 s cover the way back.
        Press(KeyCode.Return);
        Run(2.2f);
        Assert.True(State.isWorldMapOpen);
        Assert.False(State.isGameActive);
    }

    [Fact]
    public void Spawner_GhostsComeFromBothSidesByWeightInTheSizeRange()
    {
        // Ghosts are on and the player is invincible, so spawned ghosts can touch the player
        // without ending the run.
        var s = Build(configure: c => { c.testConfig.disableGhosts = false; c.testConfig.playerInvincible = true; });
        // Spawning starts at once, shield ghosts are off and the target is out of reach, so the
        // minute runs uninterrupted.
        s.endlessLevels[0].timeBeforeEnemiesSpawn = 0;
        s.endlessLevels[0].shieldGhostEnabled = false;
        s.endlessLevels[0].numPointsToWin = 100000;
        StartEndless();
        Player.UpdateCollider(false);
        var seen = new Dictionary<EnemyBaseBehavior, (string name, float x, float scale)>();
        // 3600 frames is one minute of game time; each ghost's name, spawn x and height are
        // recorded on the first frame it appears.
        for (int i = 0; i < 60 * 60; i++)
        {
            Host.Frame();
            foreach (var e in All<EnemyBaseBehavior>().Where(e => !seen.ContainsKey(e)))
                seen[e] = (e.name, e.transform.position.x, e.transform.localScale.y);
        }
        var ghosts = seen.Values.ToList();
        Assert.InRange(ghosts.Count, 55, 62);            // one a second
        // Every ghost appears between 9.9 and 10 units from the centre, and both sides are used.
        Assert.All(ghosts, g => Assert.InRange(System.Math.Abs(g.x), 9.9f, 10));
        Assert.Contains(ghosts, g => g.x < 0);
        Assert.Contains(ghosts, g => g.x > 0);
        double wavy = ghosts.Count(g => g.name.StartsWith("Wavy")) / (double)ghosts.Count;
        Assert.InRange(wavy, 0.1, 0.4);                   // weight 1 of 4
        Assert.All(ghosts, g => Assert.InRange(g.scale, 0.5f, 2.8f));   // a similar-size step down stays upright
        // More than 20 distinct heights show that sizes are drawn across the range, not from a few
        // fixed values.
        Assert.True(ghosts.Select(g => g.scale).Distinct().Count() > 20);
    }
}
