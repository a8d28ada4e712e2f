using System;
using System.IO;
using NordeNex;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a reset engine stand-in (scene, clock, keys) with its own PlayerPrefs
/// folder, and may build the example's scene.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "ghost-tests", Guid.NewGuid().ToString("N"));
    protected GameScene scene;

    protected GameTest()
    {
        Application.DataFolder = folder;
        Host.Reset();
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        Host.Reset();
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }

    // The scene; the test config by default with ghosts off, so nothing random spawns.
    protected GameScene Build(bool testConfig = true, Action<GameConfigSO> configure = null)
    {
        scene = GameScene.Build(testConfig, c =>
        {
            c.testConfig.disableGhosts = true;
            configure?.Invoke(c);
        });
        Run(0.1f);
        return scene;
    }

    protected static void Press(KeyCode key)
    {
        Host.KeyDown(key);
        Host.Frame();
        Host.KeyUp(key);
        Host.Frame();
    }

    protected static void Hold(float seconds, params KeyCode[] keys)
    {
        foreach (var key in keys) Host.KeyDown(key);
        Host.RunSeconds(seconds);
        foreach (var key in keys) Host.KeyUp(key);
        Host.Frame();
    }

    protected static void Run(float seconds) => Host.RunSeconds(seconds);

    // Moves a menu's selection from its top to the index, then Confirm.
    protected static void Select(MenuNavigation menu, int index)
    {
        while (menu.selectedIndex > index) Press(KeyCode.UpArrow);
        while (menu.selectedIndex < index) Press(KeyCode.DownArrow);
        Press(KeyCode.Return);
    }

    protected void OpenOptions()
    {
        Run(1);
        Select(scene.startMenu, 1);
        Run(0.5f);
    }

    // Stores leaderboard rankings, top first, as the game saves them.
    protected static void Leaderboard(params (string name, int score)[] entries)
    {
        var data = new LeaderboardData { rankings = new LeaderboardEntry[10] };
        for (int i = 0; i < entries.Length; i++) data.rankings[i] = new LeaderboardEntry(entries[i].name, entries[i].score, "d");
        for (int i = entries.Length; i < 10; i++) data.rankings[i] = new LeaderboardEntry();
        PlayerPrefs.SetString("leaderboard-values", JsonUtility.ToJson(data));
    }

    // Frames until the condition holds (true) or the time is up (false).
    protected static bool RunUntil(Func<bool> condition, float maxSeconds)
    {
        for (float t = 0; t < maxSeconds; t += 1f / 60)
        {
            if (condition()) return true;
            Host.Frame();
        }
        return condition();
    }

    protected static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    protected static CurrentGameValues Game => GhostGameManager.Instance.curGame;
    protected static GlobalStateManager State => GlobalStateManager.Instance;
    protected static PlayerBehavior Player => Game.player;

    // Starts an endless game from the start screen: Confirm on Endless, then the "View Game" block.
    // The test config's endlessModeStartLevel picks the tier: 0 shields, 1 lasers/supercharge/wind, 2 storm/darkness with lasers/supercharge.
    protected void StartEndless()
    {
        Run(1);
        Press(KeyCode.Return);
        Run(1.2f);
    }

    // A ghost of the given prefab and height scale, placed on the player so it meets them next frame.
    protected GameObject GhostOnPlayer(GameObject prefab, float scale, bool supercharge = false)
    {
        var ghost = EnemySpawnerBehavior.Instance.SpawnThisMonster(prefab, supercharge, scale, scale);
        ghost.GetComponent<EnemyBaseBehavior>().xSpeed = 0;
        ghost.transform.position = Player.transform.position;
        Host.Frame();
        return ghost;
    }
}
