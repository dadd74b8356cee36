using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A game started as the host starts it, in a save folder of its own; disposing quits it.
/// </summary>
public sealed class TestGame : IDisposable
{
    public readonly string SaveFolder;
    public readonly Player Player;
    private readonly Servers.GameServerStandIn _servers;

    public TestGame(string saveFolder = null)
    {
        SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        _servers = Program.Start(Program.FindProjectRoot(), SaveFolder);
        Player = new Player(new StringWriter());
    }

    public void Dispose()
    {
        EngineHost.Quit();
        _servers.Stop();
    }
}
