/*
 * Xunit tests that build the game scene through the GameTest base class and then drive it with
 * frames, key and mouse events and elapsed time. They check visible state such as texts,
 * transforms, files and event calls. Each fact starts with Build, which can take a configure
 * delegate that edits testConfig. Some facts call Host.Reset and Build again to restart with files
 * already on disk. Where console output is checked, Console.Out is swapped for a StringWriter
 * inside try/finally, so the old writer comes back even if the call throws.
 */
using System;
using System.IO;
using System.Linq;
using NordeNex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Localization, input, and the parts called through their public API.</summary>
public class CallJobTests : GameTest
{
    [Fact]
    public void TextsAndFontsComeFromTheForcedLanguage()
    {
        // With the language forced to "ES", the labels, the version text and the score prefix must
        // all come out in Spanish. The label font must be the "main" font of languages[1], so the
        // Spanish profile is expected at index 1.
        var s = Build(configure: c => c.testConfig.forceLanguageCode = "ES");
        Run(1);
        Assert.Equal("Sin fin", s.startMenu.options[0].GetComponent<Text>().text);
        Assert.Same(s.localizationManager.languages[1].profile.fontsDict["main"].font, s.startMenu.options[0].GetComponent<Text>().font);
        Assert.Equal("Versión 1.0.0", All<VersionTextUpdater>()[0].GetComponent<Text>().text);
        StartEndless();
        Assert.Equal("Puntos: 0", s.uiManager.textScore.text);
        // Eating a ghost of size 0.5 scores 10, so the localized prefix must also be used when the
        // score is redrawn.
        GhostOnPlayer(s.ghostPrefab, 0.5f);
        Assert.Equal("Puntos: 10", s.uiManager.textScore.text);
    }

    [Fact]
    public void InputReadsTheKeyTableAxisButtonsAndRewired()
    {
        var s = Build();
        OpenOptions();
        var input = InputManager.Instance;
        Host.KeyDown(KeyCode.Z);
        Host.Frame();
        // The mixed-case "cONFIRM" and the "Confirm" below name the same button, so the lookup
        // must ignore case.
        Assert.True(input.GetButtonDown("cONFIRM"));
        Host.KeyUp(KeyCode.Z);
        Host.Frame();
        Assert.True(input.GetButtonUp("Confirm"));
        Assert.False(input.GetButtonUp("Cancel"));

        // Held down: one step at once, the next after 0.5 s, then every 0.25 s, in unscaled time.
        Time.timeScale = 0;
        Hold(1.1f, KeyCode.S);
        Assert.Equal(4, s.optionsMenu.selectedIndex);
        // Held for only 0.2 s, W gives just its immediate step, so the index goes from 4 back to
        // 3.
        Hold(0.2f, KeyCode.W);
        Assert.Equal(3, s.optionsMenu.selectedIndex);
        Time.timeScale = 1;

        // With useRewired on, the same keys must be read through that path: RightArrow gives a
        // Horizontal axis of 1, and X counts as Cancel and not as Confirm.
        input.useRewired = true;
        Host.KeyDown(KeyCode.RightArrow);
        Host.KeyDown(KeyCode.X);
        Host.Frame();
        Assert.Equal(1, input.GetAxis("Horizontal"));
        Assert.True(input.GetButtonDown("Cancel"));
        Assert.False(input.GetButtonDown("Confirm"));
    }

    [Fact]
    public void ScreenCaptureWritesNumberedFoldersAndReadsThemBack()
    {
        var s = Build();
        var capture = s.screenCapture;
        string root = Path.Combine(folder, "Screenshots");
        // A numeric folder "00004" and a non-numeric "notes" are made before the rebuild. The next
        // capture must then take 00005, which means numbering follows the highest numeric folder
        // and skips "notes".
        Directory.CreateDirectory(Path.Combine(root, "00004"));
        Directory.CreateDirectory(Path.Combine(root, "notes"));
        Host.Reset();
        s = Build();
        capture = s.screenCapture;

        var shot = capture.TakeScreenshot();
        Assert.EndsWith("00005", shot.directory);
        // The capture camera stays enabled only until the next frame, which writes image-00000.png
        // and then turns the camera off again.
        Assert.True(s.captureCamera.enabled);
        Host.Frame();
        Assert.True(File.Exists(Path.Combine(shot.directory, "image-00000.png")));
        Assert.False(s.captureCamera.enabled);

        capture.StartRecording();
        Run(0.35f);
        var video = capture.StopRecording(true);
        Assert.EndsWith("00006", video.directory);
        // frameRate holds 0.1. Over 0.35 s of recording, 4 or 5 frames are accepted, since the
        // count depends on where the frame steps fall. Each frame is read back as a 320x180
        // sprite.
        Assert.Equal(0.1f, video.frameRate);
        var frames = capture.GetSnapshotSprites(video.directory);
        Assert.InRange(frames.Length, 4, 5);
        Assert.Equal(new Rect(0, 0, 320, 180), frames[0].rect);

        capture.StartRecording();
        Run(0.2f);
        // Stopping with false throws the recording away: it returns null and no 00007 folder is
        // made. A second stop, with nothing recording, also returns null.
        Assert.Null(capture.StopRecording(false));
        Assert.False(Directory.Exists(Path.Combine(root, "00007")));
        Assert.Null(capture.StopRecording(true));
        // The folder list still includes "notes", so the listing does not filter by name, unlike
        // the numbering.
        Assert.Equal(new[] { "00004", "00005", "00006", "notes" }, capture.GetAllSnapshotFolders().Select(Path.GetFileName).OrderBy(n => n));
    }

    [Fact]
    public void GameEventsCallEnabledListenersOnce()
    {
        var s = Build();
        int calls = 0;
        s.gameEventListener.response.AddListener(() => calls++);
        s.gameEvent.Raise();
        Assert.Equal(1, calls);
        // A disabled listener is skipped. After the GameObject is deactivated and reactivated, a
        // raise must count once, going from 1 to 2 and not to 3, so a listener must never be
        // registered twice.
        s.gameEventListener.enabled = false;
        s.gameEvent.Raise();
        Assert.Equal(1, calls);
        s.gameEventListener.enabled = true;
        s.gameEventListener.gameObject.SetActive(false);
        s.gameEventListener.gameObject.SetActive(true);
        s.gameEvent.Raise();
        Assert.Equal(2, calls);
    }

    [Fact]
    public void SceneComponentsOnTheStartScreen()
    {
        var s = Build();
        var labels = s.startMenu.options.Select(o => o.GetComponent<Text>()).ToArray();
        // Each label reports a different best-fit size. After 0.5 s every label must use 24, the
        // smallest of the four.
        int[] fits = { 31, 40, 24, 30 };
        for (int i = 0; i < 4; i++) labels[i].cachedTextGenerator.fontSizeUsedForBestFit = fits[i];
        var star = All<SpinImageBehavior>().Single().transform;
        var eye = All<EyeTracking>().Single().transform;
        var model = All<RotateObject>().Single().transform;
        Quaternion modelStart = model.rotation;
        var bar = All<SpriteFillBar2>().Single();
        var mushroom = All<SmoothScale>().Single();
        float spin = star.localEulerAngles.z;
        Run(0.5f);
        // At -360 degrees a second, 0.5 s turns the star 180 degrees. Adding 360 before the modulo
        // keeps the difference positive when the angle wraps.
        Assert.Equal(180, (spin - star.localEulerAngles.z + 360) % 360, 0);    // -360 degrees a second
        Assert.All(labels, l => Assert.Equal(24, l.fontSize));
        Assert.DoesNotContain(Host.SceneObjects, o => o.name == "EditorOnlyMarker");
        Assert.Equal(0, bar.fillImage.localScale.y);
        // The bar starts at a y scale of 0, and a fill of 0.25 must give a y scale of 0.5.
        bar.SetFillBar(0.25f);
        Assert.Equal(0.5f, bar.fillImage.localScale.y);

        bool? done = null;
        // The callback must not fire at 0.5 s. By 1.1 s it must have fired with true and the y
        // scale must have reached 2.
        mushroom.SetScale(new Vector3(2, 2, 1), ok => done = ok);
        Run(0.5f);
        Assert.Null(done);
        Run(0.6f);
        Assert.Equal(2, mushroom.transform.localScale.y, 3);
        Assert.True(done);

        // Dragging with button 0 from x 100 to x 200 must rotate the model, and releasing the
        // button must clear isRotating.
        Host.MouseMove(new Vector3(100, 100, 0));
        Host.MouseButton(0, true);
        Host.Frame();
        Host.MouseMove(new Vector3(200, 100, 0));
        Host.Frame();
        Host.MouseButton(0, false);
        Host.Frame();
        Assert.NotEqual(modelStart.eulerAngles, model.rotation.eulerAngles);
        Assert.False(All<RotateObject>()[0].isRotating);

        StartEndless();
        Vector3 eyeStart = eye.position;
        Run(0.1f);
        // The eye moves 0.2 from (-7, -3.5) toward the player at the origin. The direction is (7,
        // 3.5), about 7.826 long, so x = -7 + 0.894 * 0.2, about -6.821.
        Assert.Equal(0.2f, (eye.position - new Vector3(-7, -3.5f, 0)).magnitude, 3);   // looks at the player
        Assert.Equal(new Vector3(7, 3.5f, 0).normalized.x * 0.2f - 7, eye.position.x, 3);
    }

    [Fact]
    public void SceneComponentsAroundThePlayer()
    {
        var s = Build(configure: c => c.testConfig.endlessModeStartLevel = 1);
        StartEndless();
        Player.GetComponent<BoundToScreenBehavior>().horizontalWrapAround = true;
        // At x -9.9 the player is past the left edge. It must come back beyond x 8 on the right,
        // and the second frame checks that it does not wrap back.
        Player.transform.position = new Vector3(-9.9f, 0, 0);   // past the left edge: wrapped right, and it stays
        Host.Frame();
        Host.Frame();
        Assert.True(Player.transform.position.x > 8);
        var owl = All<SightTriggerBehavior>().Single();
        // Below the owl at y -4 the player fires the "targetInSight" trigger, and back at the
        // origin it fires "targetGone".
        Player.transform.position = new Vector3(0, -4, 0);
        Host.Frame();
        Assert.True(owl.myAnimator.GetTrigger("targetInSight"));
        Player.transform.position = Vector3.zero;
        Host.Frame();
        Assert.True(owl.myAnimator.GetTrigger("targetGone"));

        var ghost = EnemySpawnerBehavior.Instance.SpawnThisMonster(s.ghostPrefab, false, 0.5f, 0.5f);
        ghost.GetComponent<EnemyBaseBehavior>().xSpeed = 0;
        // With xSpeed 0 the ghost stays where it is put. At x 0.9 the mouth shows the tongue, and
        // at x 5, out of range, it shows the happy state.
        ghost.transform.position = new Vector3(0.9f, 0, 0);   // inside the salivate box, outside the body
        Host.Frame();
        Assert.Equal(PlayerBehavior.mouthStateTongue, Player.animator.GetInteger("MouthState"));
        ghost.transform.position = new Vector3(5, 0, 0);
        Host.Frame();
        Assert.Equal(PlayerBehavior.mouthStateHappy, Player.animator.GetInteger("MouthState"));

        var fill = Player.fillBar.fillImage.GetComponent<SpriteRenderer>();
        Assert.False(fill.enabled);
        // The fill renderer stays hidden until the first meter update. After UpdateHoverMeter(0.5)
        // its y scale is half that of the full image.
        Player.UpdateHoverMeter(0.5f);
        Assert.True(fill.enabled);
        Assert.Equal(0.5f * Player.fillBar.fillFullImage.transform.localScale.y, Player.fillBar.fillImage.transform.localScale.y);

        float shakeX = s.shakeObjectParent.transform.position.x;
        // After 0.02 s the shake parent must have moved but stayed within 0.05 of x 0.
        Run(0.02f);
        Assert.NotEqual(shakeX, s.shakeObjectParent.transform.position.x);
        Assert.InRange(s.shakeObjectParent.transform.position.x, -0.05f, 0.05f);

        var material = s.windVisuals.GetComponent<SpriteRenderer>().sharedMaterial;
        // Once wind is on, 0.3 s must scroll the wind material's main texture offset away from 0.
        Assert.True(RunUntil(() => s.windEvent.isOn, 5));
        Run(0.3f);
        Assert.NotEqual(0, material.GetTextureOffset("_MainTex").x);

        GhostOnPlayer(s.ghostPrefab, 0.5f);
        Player.antlerBehavior.endlessModeAntlerLevel = 2;
        // At antler level 2, finishing a round returns the grown pieces in this order: both
        // antlers, then the flower.
        var pieces = Player.FinishedEndlessModeRound();
        Assert.Equal(new[] { "AntlerLeft", "AntlerRight", "Flower" }, pieces.Select(p => p.name));
        var emitter = UnityEngine.Object.Instantiate(s.petalEmitterPrefab);
        emitter.GetComponent<FlowerPetalEmitter>().executeOnce = true;
        Host.Frame();
        Host.Frame();
        // Two frames are enough for an executeOnce emitter to spawn four petals and destroy
        // itself. The == null check uses Unity's equality, which is true for a destroyed object.
        Assert.Equal(4, All<FlowerPetal>().Length);
        Assert.True(emitter == null);
    }

    [Fact]
    public void TelemetryLogsWithItsCategoryAndToAFileWhenAsked()
    {
        var output = new StringWriter();
        var old = Console.Out;
        Console.SetOut(output);
        try
        {
            Build(configure: c => c.testConfig.logTelemetryToFile = true);
            StartEndless();
        }
        finally
        {
            Console.SetOut(old);
        }
        // Each telemetry line goes to the console with its category in brackets. With
        // logTelemetryToFile set, the same lines also go to telemetry.log in the folder.
        Assert.Contains("[Telemetry][Menu] Start endless mode", output.ToString());
        Assert.Contains("[Telemetry][Gameplay] ===== NEW GAME =====", output.ToString());
        var log = File.ReadAllText(Path.Combine(folder, "telemetry.log"));
        Assert.Contains("[Telemetry][Menu] Start endless mode", log);
        Assert.Contains("[Telemetry][Gameplay] Starting a game: LevelConfig: \"Endless Shields\"", log);

        Host.Reset();
        // The log is deleted and the game rebuilt without the flag, so a new game must write no
        // file.
        File.Delete(Path.Combine(folder, "telemetry.log"));
        Build();
        StartEndless();
        Assert.False(File.Exists(Path.Combine(folder, "telemetry.log")));
    }

    [Fact]
    public void PublicCalls()
    {
        var s = Build();
        // Before anything is stored, DebugString shows "<not set>" for the music volume.
        Assert.Contains("music-volume: \"<not set>\"", StorageManager.DebugString());
        StorageManager.SetMusicVolumeLevel(0.5f);
        StorageManager.SaveWorldMapPosition(1, 2);
        StorageManager.SetLastNewRecordName("ZED");
        var text = StorageManager.DebugString();
        Assert.Contains("music-volume: \"0.5\"", text);
        // DebugString puts one key per line, as key: "value", so the world and level indices show
        // up as adjacent lines.
        Assert.Contains("cur-world-index: \"1\"\ncur-level-index: \"2\"", text);
        Assert.Contains("last-new-record-name: \"ZED\"", text);
        Assert.Equal(new Vector2Int(1, 2), StorageManager.GetWorldMapPosition());
        // The stored values must also be in playerprefs.json in the folder, not only in memory.
        Assert.Contains("\"ZED\"", File.ReadAllText(Path.Combine(folder, "playerprefs.json")));

        s.audioManager.SetMasterVolume(0.3f);
        Assert.Equal(0.3f, AudioListener.volume);
        // 1.5 is refused and the listener volume stays at 0.3. Only values up to 1 take effect.
        s.audioManager.SetMasterVolume(1.5f);
        Assert.Equal(0.3f, AudioListener.volume);
        s.audioManager.SetMasterVolume(1);

        // campaignLevels[3] lists its spawn weights and win condition, and campaignLevels[5] names
        // its boss prefab.
        var debug = s.campaignLevels[3].DebugText();
        Assert.Contains("Ghost with spawn weight 3\n", debug);
        Assert.Contains("Win Condition: EnemyTypeCount\nNum ghosts: 2\nSpecific enemy: Basic\n", debug);
        Assert.Contains("shieldGhostEnabled: False\n\n", debug);
        Assert.Contains("Boss Prefab: Boss", s.campaignLevels[5].DebugText());

        var output = new StringWriter();
        var old = Console.Out;
        Console.SetOut(output);
        try
        {
            TestCode.TestUtilGetAngle();
        }
        finally
        {
            Console.SetOut(old);
        }
        // RemoveEmptyEntries drops the empty entry after the final newline. The angle checks must
        // print eight PASS lines and no FAIL.
        var lines = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(8, lines.Count(l => l.StartsWith("PASS - Test Util.GetAngle")));
        Assert.DoesNotContain("FAIL", output.ToString());
    }
}
