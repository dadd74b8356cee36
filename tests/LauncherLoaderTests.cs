/*
 * Tests the first loader, which waits for the expansion file and the storage permission before it
 * asks for the launch scene. The flags on GooglePlayObbDownloadManager and
 * AndroidPermissionsManager are set before the first run, because the loader reads them when it
 * starts. EngineHost.SceneBuilder is replaced with a list's Add, so scene requests are recorded
 * and can be asserted on rather than built.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

public class LauncherLoaderTests
{
    private const string WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";

    [Fact]
    public void AsksForTheLaunchSceneOnceTheExpansionFileIsThere()
    {
        using (new TestGame())
        {
            var asked = new List<string>();
            // Scene requests are recorded in the list instead of being built.
            EngineHost.SceneBuilder = asked.Add;
            Assert.NotNull(Player.Find("Canvas/LauncherLoader"));

            EngineHost.Run(1f);

            Assert.Equal(new[] { "LauncherScene" }, asked);
            // With the file present, the ask panel is never shown.
            Assert.False(TestGame.Shows("LauncherLoader/ask"));
        }
    }

    /// <summary>
    /// Without the expansion file the loader needs the storage: a refusal keeps its ask panel up,
    /// the ask button asks again and, once refused, sends the player to the settings, from where
    /// the granted permission lets the launch go on.
    /// </summary>
    [Fact]
    public void ARefusedStoragePermissionIsAskedForUntilGranted()
    {
        using (var game = new TestGame())
        {
            var asked = new List<string>();
            EngineHost.SceneBuilder = asked.Add;
            GooglePlayObbDownloadManager.ExpansionFileAbsent = true;
            // Added before the first run, so the loader meets the refusal on its first check.
            AndroidPermissionsManager.DeniedPermissions.Add(WRITE_EXTERNAL_STORAGE);
            EngineHost.Run(1f);

            Assert.Equal("The game keeps its files on your device's storage. Please allow it to use the storage.", TestGame.Text("ask/notice"));
            Assert.Equal("Allow", TestGame.Text("AskButton/askText"));
            Assert.Equal("Quit", TestGame.Text("QuitButton/quitText"));
            game.Do("tap AskButton");
            // The pause and resume stand for leaving for the permission prompt and coming back,
            // which is when the loader reads the answer.
            game.Do("pause");
            game.Do("resume");

            // Exactly one request was made, for the storage permission.
            Assert.Equal(new[] { WRITE_EXTERNAL_STORAGE }, AndroidPermissionsManager.RequestedPermissions);
            Assert.Equal("Settings", TestGame.Text("AskButton/askText"));
            // No scene is asked for while the permission is refused.
            Assert.Empty(asked);

            // Clearing the denials grants the permission; the second pause and resume is the
            // return from the settings.
            AndroidPermissionsManager.DeniedPermissions.Clear();
            game.Do("pause");
            game.Do("resume");
            EngineHost.Run(1f);

            Assert.False(TestGame.Shows("LauncherLoader/ask"));
            Assert.Equal(new[] { "LauncherScene" }, asked);
        }
    }

    [Fact]
    public void TheAskPanelsQuitButtonQuitsTheGame()
    {
        using (var game = new TestGame())
        {
            AndroidPermissionsManager.DeniedPermissions.Add(WRITE_EXTERNAL_STORAGE);
            GooglePlayObbDownloadManager.ExpansionFileAbsent = true;
            EngineHost.Run(1f);

            game.Do("tap QuitButton");

            // The quit is recorded on EngineHost, so the test process keeps running.
            Assert.True(EngineHost.QuitRequested);
        }
    }
}
