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

    protected World()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", m_prefs);
        Environment.SetEnvironmentVariable("WWW_SERVER", null);
        Engine.Reset();
    }

    public void Dispose()
    {
        Engine.Reset();
        File.Delete(m_prefs);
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

    /// <summary>A scene object holding a component, as the boot scene would.</summary>
    protected static T Make<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }
}
