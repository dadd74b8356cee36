using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

public class LauncherLoaderTests
{
    [Fact]
    public void AsksForTheLaunchSceneOnceTheExpansionFileIsThere()
    {
        using (new TestGame())
        {
            var asked = new List<string>();
            EngineHost.SceneBuilder = asked.Add;
            Assert.NotNull(Player.Find("Canvas/LauncherLoader"));

            EngineHost.Run(1f);

            Assert.Equal(new[] { "LauncherScene" }, asked);
        }
    }
}
