using System.Collections.Generic;
using QuabeRex;
using UnityEngine;
using Xunit;

public class SkinTests
{
    /// <summary>
    /// The names of the sofa's styles shown on the map.
    /// </summary>
    private static string SofaShown()
    {
        var shown = new List<string>();
        foreach (Transform skin in MapManager.Current.GetMapEnviromentObject("Entrance_Sofa").transform.Find("Skins"))
        {
            if (skin.gameObject.activeSelf)
            {
                shown.Add(skin.name);
            }
        }
        return string.Join(",", shown);
    }

    [Fact]
    public void TheSkinPreviewShowsThePreviewedSkinAndBackShowsTheSavedOneAgain()
    {
        using (var game = PopupTests.OnTheMap())
        {
            HopEnvController.Current.StartPreviewSkins(true, new List<string> { "EntranceSofa_2" }, null, "test");
            game.Do("wait 1");
            Assert.Equal("Sofa2", SofaShown());
            game.Do("tap SkinPreviewUI(Clone)/BackButton");
            game.Do("wait 1");
            Assert.Equal("Sofa1", SofaShown());
        }
    }
}
