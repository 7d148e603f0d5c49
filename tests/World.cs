using System;
using System.IO;
using UnityEngine;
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

    /// <summary>A scene object holding a component, as the boot scene would.</summary>
    protected static T Make<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }
}
