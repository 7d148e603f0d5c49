using System;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine scene and an empty save of the test's own, for each test.
/// </summary>
public abstract class World : IDisposable
{
    readonly string m_prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
    readonly string m_boards = Path.Combine(Path.GetTempPath(), "boards-" + Guid.NewGuid().ToString("N") + ".json");

    protected World()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", m_prefs);
        Environment.SetEnvironmentVariable("LEADERBOARD_FILE", m_boards);
        Environment.SetEnvironmentVariable("WWW_SERVER", null);
        Engine.Reset();
        UnityEngine.Random.seed = 1;
        GameData.m_playPrestartTutorial = false;
        GameData.m_adColonyVisiable = GameData.m_interstitialVisiable = GameData.m_bannerVisiable = false;
    }

    public void Dispose()
    {
        Engine.Reset();
        File.Delete(m_prefs);
        File.Delete(m_boards);
    }

    /// <summary>Starts the game on a save that has finished the in-game tutorial (adjusted by
    /// the caller first) and lets it reach the menu.</summary>
    protected static PrestartMainPage BootToMenu(Action<PlayerData> save = null)
    {
        PlayerData pd = Make<PlayerData>();
        pd.load();
        pd.FinishInGameTutorial = true;
        if (save != null) save(pd);
        pd.save();
        Engine.Reset();
        Host.Boot();
        Engine.Run(5f, Host.FrameTime);
        Assert.Equal(FlowManager.Flow.Menu, FlowManager.Instance.m_curFlow);
        return Object.FindObjectOfType(typeof(PrestartMainPage)) as PrestartMainPage;
    }

    /// <summary>From the menu, the start button twice (no items bought), then the stage's
    /// opening wait.</summary>
    protected static StageManager BootToGame(Action<PlayerData> save = null, params string[] items)
    {
        BootToMenu(save);
        Tap("StartButton");
        Engine.Run(1f);
        foreach (string item in items) Tap("ItemPage/" + item);
        Tap("StartButton");
        StageManager stage = null;
        for (int i = 0; i < 300 && stage == null; i++)
        {
            Engine.Step(Host.FrameTime);
            stage = Object.FindObjectOfType(typeof(StageManager)) as StageManager;
        }
        Assert.Equal(FlowManager.Flow.Game, FlowManager.Instance.m_curFlow);
        return stage;
    }

    /// <summary>Plays on for the simulated seconds, touching each enemy's height on the screen as it
    /// comes within one frame of the check point (a strike), when attack says so; stops early, with
    /// true, once until holds.</summary>
    protected static bool Play(float seconds, Func<Enemy, bool> attack = null, Func<bool> until = null)
    {
        bool touched = false;
        for (float t = 0; t < seconds - 1e-4f && !Engine.QuitRequested; t += Host.FrameTime)
        {
            Vector2? touch = null;
            GameObject root = GameObject.Find(GameData.m_enemyRootName);
            Transform check = GameData.m_checkPointTrans;
            if (root != null && check != null && !touched)
            {
                float step = GameData.m_cameraTransTween.m_velocity.x * Host.FrameTime;
                foreach (Transform e in root.transform)
                {
                    Enemy enemy = e.GetComponent<Enemy>();
                    float dx = e.position.x - check.position.x;
                    if (e.gameObject.activeSelf && !enemy.Dead && enemy.collider2D.enabled && dx > 0 && dx <= 1.5f * step
                        && (attack == null || attack(enemy)))
                        touch = Camera.main.WorldToScreenPoint(e.position);
                }
            }
            touched = touch != null;
            Input.SetTouch(touch);
            Engine.Step(Host.FrameTime);
            if (until != null && until())
            {
                Input.SetTouch(null);
                return true;
            }
        }
        Input.SetTouch(null);
        return false;
    }

    /// <summary>The label text at that path, or null when it is not on the screen.</summary>
    protected static string Text(string path)
    {
        GameObject go = Host.Find(path);
        return go == null ? null : go.GetComponent<UILabel>().text;
    }

    protected static void Tap(params string[] names)
    {
        foreach (string name in names) Assert.True(Host.Tap(name), "no " + name);
    }

    /// <summary>The device's culture, until disposed.</summary>
    protected sealed class DeviceCulture : IDisposable
    {
        readonly System.Globalization.CultureInfo m_old = System.Globalization.CultureInfo.CurrentCulture;
        public DeviceCulture(string name) { System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(name); }
        public void Dispose() { System.Globalization.CultureInfo.CurrentCulture = m_old; }
    }

    /// <summary>A scene object holding a component, as the boot scene would.</summary>
    protected static T Make<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }
}
