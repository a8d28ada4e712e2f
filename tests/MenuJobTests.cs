/*
 * Drives the front-end menus with simulated key presses and frames. After each step it checks
 * stored PlayerPrefs values, mixer levels, light intensity and canvas-group alphas. Each test
 * seeds PlayerPrefs first when it needs stored settings or rankings. It then builds a fresh scene,
 * either through the base Build, which also turns ghosts off, or through GameScene.Build directly
 * to get the real splash. From there it walks the screens in order: start menu, Options, then a
 * screen reached from Options. Short Run calls after each Confirm let the fades finish before any
 * alpha is asserted.
 */
using System.Linq;
using NordeNex;
using UnityEngine;
using Xunit;

/// <summary>Boot, start menu, options, credits and How to play, delete data, leaderboard view.</summary>
public class MenuJobTests : GameTest
{
    [Fact]
    public void BootAppliesStoredSettingsAndPlaysTheSplash()
    {
        // These are seeded before the scene is built, so the boot reads stored settings instead of
        // defaults.
        PlayerPrefs.SetFloat("music-volume", 0.5f);
        PlayerPrefs.SetFloat("brightness", 0.25f);
        // The non-test config plays the full splash, which the later Run calls step through.
        var s = GameScene.Build(false);
        Host.Frame();
        Assert.True(s.mixer.GetFloat("MusicVolume", out float db));
        // Volume maps to decibels as 20 * log10(v), so 0.5 gives about -6.02, checked to one
        // decimal.
        Assert.Equal(-6.02f, db, 1);
        // The stored brightness of 0.25 is applied directly as the scene light's intensity.
        Assert.Equal(0.25f, s.sceneLight.intensity, 3);
        Assert.Equal(1, s.splashGroup.alpha);
        Assert.False(s.backgroundMusic[0].isPlaying);

        // After 0.3 s every background track is playing. A further 0.8 s brings the GhostGrow
        // sound while the start menu still takes no input.
        Run(0.3f);
        Assert.All(s.backgroundMusic, a => Assert.True(a.isPlaying));
        Run(0.8f);
        Assert.Equal("GhostGrow", s.sfxSource.lastOneShotClip.name);
        Assert.False(s.startMenu.isOn);
        // Once the splash has faded, about 3.6 s in, the start group is shown and the menu takes
        // input.
        Run(2.5f);
        Assert.Equal(0, s.splashGroup.alpha);
        Assert.Equal(1, s.startGroup.alpha);
        Assert.True(s.startMenu.isOn);
        Assert.True(GlobalStateManager.Instance.IsOnStartScreen());
    }

    [Fact]
    public void StartMenuMovesTheCursorAndQuitEndsTheProgram()
    {
        var s = Build();
        Run(1);
        // The test config skips the splash: music on, start screen at once.
        Assert.True(s.backgroundMusic[0].isPlaying);
        Assert.True(s.startMenu.isOn);
        // Four presses from index 0 stop at 3, so the selection clamps at the bottom row.
        for (int i = 0; i < 4; i++) Press(KeyCode.DownArrow);
        Assert.Equal(3, s.startMenu.selectedIndex);
        Press(KeyCode.UpArrow);
        Assert.Equal(2, s.startMenu.selectedIndex);
        Run(0.5f);
        // Half a second lets the cursor reach its target, the option's position plus cursorOffset.
        Assert.Equal(s.startMenu.options[2].position + s.startMenu.cursorOffset, s.startMenu.cursorMoveTo.transform.position);
        Press(KeyCode.DownArrow);
        // Moving onto the last row does not quit; only Confirm sets QuitRequested.
        Assert.False(Application.QuitRequested);
        Press(KeyCode.Return);
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void OptionSlidersStoreAndApplyTheirValues()
    {
        var s = Build();
        OpenOptions();
        Hold(2, KeyCode.LeftArrow);                       // music 1 -> 0.8
        float music = PlayerPrefs.GetFloat("music-volume");
        // Holding Left lowers the slider by 0.1 per second, so two seconds take it from 1 to 0.8.
        Assert.Equal(0.8f, music, 1);
        // The slider icon's x is 4 * value, which puts it at 3.2 for 0.8.
        Assert.Equal(4 * music, s.musicSliderIcon.position.x, 3);
        s.mixer.GetFloat("MusicVolume", out float musicDb);
        // The mixer receives the same 20 * log10 conversion, about -1.94 dB for 0.8.
        Assert.Equal(20 * System.Math.Log10(music), musicDb, 2);

        Press(KeyCode.DownArrow);
        // Counting one-shots before the hold measures how many previews the one-second change
        // plays.
        int before = s.sfxSource.oneShotCount;
        Hold(1, KeyCode.LeftArrow);                       // sfx 1 -> 0.9, the preview without overlap
        float sfx = PlayerPrefs.GetFloat("sfx-volume");
        Assert.Equal(0.9f, sfx, 1);
        // The range of three to five allows for frame timing.
        Assert.InRange(s.sfxSource.oneShotCount - before, 3, 5);
        Assert.Equal("SfxPreview", s.sfxSource.lastOneShotClip.name);
        s.mixer.GetFloat("SfxVolume", out float sfxDb);
        Assert.Equal(20 * System.Math.Log10(sfx), sfxDb, 2);

        Press(KeyCode.DownArrow);
        Hold(1, KeyCode.RightArrow);                      // brightness 0 -> 0.1
        float light = PlayerPrefs.GetFloat("brightness");
        // Brightness defaults to 0, so one second at 0.1 per second takes it to 0.1.
        Assert.Equal(0.1f, light, 1);
        Assert.Equal(light, s.sceneLight.intensity, 4);
        Assert.Equal(4 * light, s.brightnessSliderIcon.position.x, 3);
        Color.RGBToHSV(s.mainCamera.backgroundColor, out _, out _, out float v);
        // The camera background's HSV value follows (49 + 34 * light) / 100, so 0.1 gives 0.524.
        Assert.Equal((49 + 34 * light) / 100, v, 3);

        // The next run starts with the stored values.
        Host.Reset();
        // Host.Reset keeps this test's PlayerPrefs folder, so the rebuilt scene boots with the
        // values just stored.
        s = Build();
        Assert.Equal(4 * music, s.musicSliderIcon.position.x, 3);
        Assert.Equal(4 * sfx, s.sfxSliderIcon.position.x, 3);
        Assert.Equal(light, s.sceneLight.intensity, 4);
        s.mixer.GetFloat("MusicVolume", out float again);
        Assert.Equal(musicDb, again, 3);
    }

    [Fact]
    public void CreditsAndHowToPlayOpenAndGoBack()
    {
        var s = Build();
        OpenOptions();
        // Row 3 of Options opens Credits.
        Select(s.optionsMenu, 3);
        Run(0.5f);
        Assert.True(s.creditsMenu.isOn);
        Assert.Equal(1, s.creditsGroup.alpha);
        Assert.Equal(0, s.optionsGroup.alpha);
        Press(KeyCode.Escape);
        Run(0.5f);
        Assert.True(s.optionsMenu.isOn);
        Assert.Equal(0, s.creditsGroup.alpha);
        Assert.Equal(1, s.optionsGroup.alpha);

        Press(KeyCode.Escape);                            // Cancel in Options goes back to the start menu
        Run(0.5f);
        Assert.True(s.startMenu.isOn);
        Select(s.startMenu, 2);
        Run(0.5f);
        Assert.Equal(1, s.howToPlayGroup.alpha);
        // How to play opens scrolled to the top (normalized 1). Half a second of Down reaches 0.5,
        // so one second would cover the page, and a quarter second of Up returns to 0.75.
        Assert.Equal(1, s.howToPlayScroll.verticalNormalizedPosition);
        Hold(0.5f, KeyCode.DownArrow);
        Assert.Equal(0.5f, s.howToPlayScroll.verticalNormalizedPosition, 1);
        Hold(0.25f, KeyCode.UpArrow);
        Assert.Equal(0.75f, s.howToPlayScroll.verticalNormalizedPosition, 1);
        // Confirm closes How to play straight back to the start menu.
        Press(KeyCode.Return);
        Run(0.5f);
        Assert.Equal(0, s.howToPlayGroup.alpha);
        Assert.True(s.startMenu.isOn);
        Assert.Equal(1, s.startGroup.alpha);
    }

    [Fact]
    public void DeleteDataBackKeepsAndDeleteClears()
    {
        PlayerPrefs.SetFloat("music-volume", 0.2f);
        // A stored ranking lets the test see that Back keeps it on screen and Delete blanks it.
        Leaderboard(("ANN", 900));
        var s = Build();
        OpenOptions();
        // Row 4 of Options opens the delete confirmation, with Back selected first.
        Select(s.optionsMenu, 4);
        Run(0.5f);
        Assert.Equal(1, s.confirmDeleteGroup.alpha);
        Press(KeyCode.Return);                            // Back
        Run(0.5f);
        Assert.True(s.optionsMenu.isOn);
        Assert.True(PlayerPrefs.HasKey("music-volume"));
        Assert.StartsWith("ANN", s.leaderboardManager.textName.text);

        Select(s.optionsMenu, 4);
        Run(0.5f);
        // Down moves the selection to Delete.
        Press(KeyCode.DownArrow);
        Press(KeyCode.Return);                            // Delete
        Run(0.5f);
        Assert.True(s.optionsMenu.isOn);
        Assert.False(PlayerPrefs.HasKey("music-volume"));
        Assert.False(PlayerPrefs.HasKey("leaderboard-values"));
        // Ten empty ranking lines joined by newlines leave nine newline characters.
        Assert.Equal(new string('\n', 9), s.leaderboardManager.textName.text);
        // With music-volume gone the default of 1 applies at once: the icon sits at x = 4 * 1 and
        // the mixer at 20 * log10(1) = 0 dB.
        Assert.Equal(4, s.musicSliderIcon.position.x, 3);
        s.mixer.GetFloat("MusicVolume", out float db);
        Assert.Equal(0, db, 3);
    }

    [Fact]
    public void LeaderboardShowsTenEntriesWithCommasAndGoesBack()
    {
        // Scores fall by 1000 per place from 1,234,567, so the tenth is 1,234,567 - 9,000 =
        // 1,225,567.
        Leaderboard(Enumerable.Range(0, 10).Select(i => ("P" + i, 1234567 - i * 1000)).ToArray());
        var s = Build();
        OpenOptions();
        // Row 5 of Options opens the leaderboard view.
        Select(s.optionsMenu, 5);
        Run(0.5f);
        Assert.Equal(1, s.leaderboardGroup.alpha);
        Assert.True(s.leaderboardMenu.isOn);
        var names = s.leaderboardManager.textName.text.Split('\n');
        var scores = s.leaderboardManager.textScore.text.Split('\n');
        Assert.Equal(10, names.Length);
        Assert.Equal("P0", names[0]);
        Assert.Equal("P9", names[9]);
        Assert.Equal("1,234,567", scores[0]);
        Assert.Equal("1,225,567", scores[9]);
        // Confirm on the leaderboard returns to Options, not to the start menu.
        Press(KeyCode.Return);
        Run(0.5f);
        Assert.Equal(0, s.leaderboardGroup.alpha);
        Assert.True(s.optionsMenu.isOn);
        Assert.Equal(1, s.optionsGroup.alpha);
    }
}
