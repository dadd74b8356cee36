using System;
using System.IO;
using System.Reflection;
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

    /// <summary>
    /// The servers' stand-in the game talks to.
    /// </summary>
    public Servers.GameServerStandIn ServerStandIn
    {
        get { return _servers; }
    }

    /// <summary>
    /// dataFolder, when given, is the servers' data folder in place of stubs/Servers/Data.
    /// </summary>
    public TestGame(string saveFolder = null, string dataFolder = null)
    {
        SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        DropSingletons();
        _servers = Program.Start(Program.FindProjectRoot(), SaveFolder, dataFolder);
        Player = new Player(new StringWriter());
    }

    /// <summary>
    /// A copy of the servers' data folder (stubs/Servers/Data) in a folder of its own, for a test to
    /// change and start a game with.
    /// </summary>
    public static string CopyOfServerData()
    {
        string data = Path.Combine(Path.GetTempPath(), "game-test-data-" + Guid.NewGuid().ToString("N"));
        string source = Path.Combine(Program.FindProjectRoot(), "stubs", "Servers", "Data");
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(data, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        return data;
    }

    /// <summary>
    /// Each game starts as in a new process: the game's lazily made singletons (a static field of
    /// the class's own type) are dropped, and so are the listeners of the game's events.
    /// </summary>
    private static void DropSingletons()
    {
        ((System.Collections.IDictionary)typeof(QuabeRex.EventManager).GetField("_events", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
        {
            if (typeof(UnityEngine.Object).IsAssignableFrom(type) || type.ContainsGenericParameters)
            {
                continue;
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral)
                {
                    field.SetValue(null, null);
                }
            }
        }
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
