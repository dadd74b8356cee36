using System;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: does the Unity player's part and no more. It packs the configs, points the game's
    /// server addresses at the local stand-in, builds the launcher scene, then reads commands from
    /// standard input, one a line, and runs frames.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string root = FindProjectRoot();
            string save = Path.Combine(Environment.CurrentDirectory, ".save");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--save")
                {
                    save = Path.GetFullPath(args[i + 1]);
                }
            }
            Servers.GameServerStandIn servers = Start(root, save);
            var player = new Player(Console.Out);
            string line;
            bool running = true;
            while (running && (line = Console.ReadLine()) != null)
            {
                running = player.Execute(line);
            }
            if (running)
            {
                player.Execute("quit");
            }
            servers.Stop();
            return 0;
        }

        /// <summary>
        /// Packs the configs, starts the servers' stand-in, sets the engine and the store up and loads
        /// scene 0, as the player does at its start. data, when given, is the servers' data folder in
        /// place of the one host/settings.json names.
        /// </summary>
        public static Servers.GameServerStandIn Start(string root, string save, string data = null)
        {
            string assets = Path.Combine(root, "Assets");
            string configs = Path.Combine(assets, "ConfCreator", "Config");
            ConfigPacker.Pack(configs, Path.Combine(assets, "StreamingAssets", "config0.dat"));
            Servers.GameServerStandIn servers = ServerSetup.Start(root, save, data);
            EngineHost.Init(assets, save);
            // The player settings' bundle version is the game's version.
            EngineHost.Version = GameConfig.APP_VERSION;
            StoreSetup.Start(configs);
            EngineHost.Scenes = Scenes.Names;
            EngineHost.SceneBuilder = Scenes.Build;
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            EngineHost.Step();
            return servers;
        }

        /// <summary>
        /// The folder holding Game.csproj: the working folder or one above it, else the one above the
        /// program's own folder.
        /// </summary>
        public static string FindProjectRoot()
        {
            foreach (string start in new[] { Environment.CurrentDirectory, AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (File.Exists(Path.Combine(dir.FullName, "Game.csproj")))
                    {
                        return dir.FullName;
                    }
                }
            }
            return Environment.CurrentDirectory;
        }
    }
}
