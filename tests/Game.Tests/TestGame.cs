using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the example host's scenes with a fresh PlayerPrefs file and a fixed seed; Restart quits
/// (so everything saves) and boots again on the same file.
/// </summary>
public abstract class TestGame : IDisposable
{
    protected readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".prefs");
    protected Host Game;

    protected TestGame() { Game = new Host(Prefs, 7); }

    protected void Restart()
    {
        Game.Quit();
        Game = new Host(Prefs, 7);
    }

    /// <summary>Presses Play and lets the level build.</summary>
    protected void Play()
    {
        Game.Run("press Play");
        Game.Frames(3);
    }

    protected void Seconds(float s) => Game.Run(FormattableString.Invariant($"seconds {s}"));

    protected static GameObject Player => GameObject.Find("Player");
    protected static T Get<T>() => Player.GetComponent<T>();

    public void Dispose()
    {
        Game.Quit();
        File.Delete(Prefs);
    }
}
