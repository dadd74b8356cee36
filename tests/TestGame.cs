using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A game started as the host starts it, in a save folder of its own (and with the servers' data
/// of a folder of its own when given); disposing quits it.
/// </summary>
public sealed class TestGame : IDisposable
{
    public readonly string SaveFolder;
    public readonly Player Player;
    private readonly Servers.GameServerStandIn _servers;

    public TestGame(string saveFolder = null, string serverData = null)
    {
        SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        _servers = Program.Start(Program.FindProjectRoot(), SaveFolder, serverData);
        Player = new Player(new StringWriter());
    }

    /// <summary>
    /// Runs one host command, as a line of the start's input.
    /// </summary>
    public void Do(string command)
    {
        Player.Execute(command);
    }

    /// <summary>
    /// The text of the active object at the path, or null when there is none.
    /// </summary>
    public static string Text(string path)
    {
        try
        {
            return Player.Find(path).GetComponent<UnityEngine.UI.Text>().text;
        }
        catch (ArgumentException)
        {
            return null;
        }
    }

    public static bool Shows(string path)
    {
        try
        {
            return Player.Find(path) != null;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    public void Dispose()
    {
        EngineHost.Quit();
        _servers.Stop();
    }
}
