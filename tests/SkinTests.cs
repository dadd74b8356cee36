/*
 * Tests of object skins, the skin panel and character info on the home map. SofaShown reads which
 * sofa skins are active, and most tests compare it before and after a panel action. The first test
 * restarts on the same save folder to show that a confirmed skin is stored, while a cancelled
 * choice only previews and reverts. Other tests set controller state directly, such as an edit
 * status, a skin preview or an unlock, to reach panels without the screens that would normally
 * open them.
 */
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
        // Joined with commas, two active skins would read "Sofa1,Sofa2", so each equality check
        // also proves that only one skin is shown.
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
    public void ASkinChosenInThePanelIsKeptAfterARestartAndCancellingKeepsTheOldOne()
    {
        string save;
        using (var game = LauncherTests.OnTheMap())
        {
            Assert.Equal("Sofa1", SofaShown());
            // Holding the sofa for 1.2 seconds opens the skin panel; a plain tap in normal status
            // does not.
            game.Do("hold Entrance_Sofa 1.2");
            Assert.True(SkinCustomizePanel.Current.IsShow);
            game.Do("tap Items/2");
            game.Do("tap ConfirmButton");
            game.Do("wait 1");
            Assert.False(TestGame.Shows("SkinCustomizePanel/Content"));
            Assert.Equal("Sofa2", SofaShown());
            // The confirmed second skin shows at once and is expected back after the restart
            // below.
            save = game.SaveFolder;
        }
        using (var game = LauncherTests.OnTheMap(save))
        {
            Assert.Equal("Sofa2", SofaShown());
            game.Do("hold Entrance_Sofa 1.2");
            // Choosing an item previews it on the map straight away, before any confirm.
            game.Do("tap Items/1");
            Assert.Equal("Sofa1", SofaShown());
            game.Do("tap CancelButton");
            game.Do("wait 1");

            Assert.False(TestGame.Shows("SkinCustomizePanel/Content"));
            Assert.Equal("Sofa2", SofaShown());
            // After the cancel, the stored current skin is still 2, not the previewed 1.
            Assert.Equal(2, Singleton<GameManager>.Instance.User.GetSkinStatus("EntranceSofa", false).CurrSkin);
        }
    }

    [Fact]
    public void TheSkinPreviewShowsThePreviewedSkinAndBackShowsTheSavedOneAgain()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            // The preview is started on the controller directly, showing the sofa's second skin.
            HopEnvController.Current.StartPreviewSkins(true, new List<string> { "EntranceSofa_2" }, null, "test");
            game.Do("wait 1");
            Assert.Equal("Sofa2", SofaShown());
            game.Do("tap SkinPreviewUI(Clone)/BackButton");
            game.Do("wait 1");
            Assert.Equal("Sofa1", SofaShown());
        }
    }

    [Fact]
    public void TappingACharacterOnceMetShowsItsInfoAndFunFactsFromItsTables()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            game.Do("tap C3");
            game.Do("wait 1");
            // Before the two tasks below are finished, tapping C3 opens no info box.
            Assert.False(TestGame.Shows("CharacterInfoBox(Clone)"));

            UserModel user = Singleton<GameManager>.Instance.User;
            user.GetTaskInfo("T_EntranceGreetVisitor").SetStatus(TaskStatus.Finish, false);
            user.GetTaskInfo("T_EntranceMeettheNeighbors").SetStatus(TaskStatus.Finish, false);
            game.Do("tap C3");
            game.Do("wait 1");

            Assert.Equal("Sam Parker", TestGame.Text("CharacterInfoBox(Clone)/Content/FullName"));
            Assert.Equal("The neighbor", TestGame.Text("CharacterInfoBox(Clone)/Content/Relation"));
            // With no sprite, the null-conditional yields null and the check fails, instead of
            // throwing.
            Assert.Equal("LargeHeadIcon", Host.Player.Find("CharacterInfoBox(Clone)/Content/HeadIcon").GetComponent<UnityEngine.UI.Image>().sprite?.name);
            Assert.Equal("Sam grows tomatoes on the roof.", TestGame.Text("CharacterInfoBox(Clone)/Content/FunFacts/FunFact/Text"));
            // Opening the box clears the character's new-info flag.
            Assert.False(user.GetDataModel<CharacterInfoUserModel>().GetCharacterById("C3").NewInfoToCheck);
        }
    }

    [Fact]
    public void InEditModeATapEditsAnObjectsSkinAndTheCameraWaitsForThePanel()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            game.Do("tap Entrance_Sofa");
            // In normal status a tap does not open the panel.
            Assert.False(SkinCustomizePanel.Current.IsShow);

            // As the edit button of the time-limited house's map does.
            HopEnvController.Current.Status = HopEnvStatus.Editer;
            Assert.True(HopEnvController.Current.mapCamera.Operable);
            game.Do("tap Entrance_Sofa");
            Assert.True(SkinCustomizePanel.Current.IsShow);
            // While the panel is open the map camera stops taking input, and the cancel below
            // gives it back.
            Assert.False(HopEnvController.Current.mapCamera.Operable);
            game.Do("tap CancelButton");
            game.Do("wait 1");

            Assert.True(HopEnvController.Current.mapCamera.Operable);
        }
    }

    [Fact]
    public void ANewStyleIsOfferedInThePanelAndWithTooFewCoinsConfirmOpensTheShop()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            // As a visit to a friend using it does.
            Singleton<GameManager>.Instance.User.GetSkinStatus("EntranceSofa", true).UnlockSkin(3, true);
            game.Do("wait 1");
            // The unlock opens the panel by itself with the third skin selected and already shown
            // on the map.
            Assert.True(SkinCustomizePanel.Current.IsShow);
            Assert.True(TestGame.Shows("Items/3/Selected"));
            Assert.Equal("Sofa3", SofaShown());
            Assert.Equal("150", TestGame.Text("Unowned/CoinNum"));

            game.Do("tap ConfirmButton");
            game.Do("wait 1");
            Assert.True(TestGame.Shows("DiamondShop(Clone)"));
            Assert.True(SkinCustomizePanel.Current.IsShow);
            // The style costs 150 and the player has 100, so confirm opens the shop and leaves the
            // panel open.
            Assert.Equal(100, Singleton<GameManager>.Instance.User.Cash);
        }
    }
}
