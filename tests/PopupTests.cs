/*
 * Tests for the settings, language, lives and quit boxes on the map, driven by taps, waits and the
 * device's back command. The settings test restarts on the first game's save folder to prove the
 * toggles were stored, checking both the toggles and the user model. The language test ends by
 * setting the language code back, because the choice outlasts the game object.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PopupTests
{
    [Fact]
    public void SoundAndMusicSwitchedOffInTheSettingsStayOffAfterARestart()
    {
        string save;
        using (var game = LauncherTests.OnTheMap())
        {
            // Both toggles start on, so one tap each switches music and sound off.
            game.Do("tap SettingButton");
            game.Do("wait 1");
            game.Do("tap MusicToggle");
            game.Do("tap SoundToggle");
            game.Do("tap CloseButton");
            game.Do("wait 1");
            Assert.False(TestGame.Shows("SettingBox(Clone)"));
            // The folder is kept so the second game loads the save the first one wrote.
            save = game.SaveFolder;
        }
        using (var game = LauncherTests.OnTheMap(save))
        {
            game.Do("tap SettingButton");
            game.Do("wait 1");

            // The toggles and the user model are checked separately, so both the restored UI and
            // the stored flags must be off.
            Assert.False(Host.Player.Find("MusicToggle").GetComponent<Toggle>().isOn);
            Assert.False(Host.Player.Find("SoundToggle").GetComponent<Toggle>().isOn);
            Assert.False(Singleton<GameManager>.Instance.User.MusicEnabled);
            Assert.False(Singleton<GameManager>.Instance.User.SoundEnabled);
        }
    }

    [Fact]
    public void BackClosesTheTopBoxAndChoosingAnotherLanguageChangesTheMapTexts()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            game.Do("tap SettingButton");
            game.Do("wait 1");
            game.Do("tap LanguageButton");
            game.Do("wait 1");
            // Back closes only the top box: the language box goes, but the settings box under it
            // stays.
            game.Do("back");
            game.Do("wait 1");
            Assert.False(TestGame.Shows("LanguageSettingBox(Clone)"));
            Assert.True(TestGame.Shows("SettingBox(Clone)"));
            game.Do("tap LanguageButton");
            game.Do("wait 1");
            // An entry addressed as #12 must exist, so the list shows at least thirteen entries if
            // the #N suffix counts from 0.
            Assert.True(TestGame.Shows("Item(Clone)#12"));
            game.Do("tap Item(Clone)#1");
            game.Do("wait 1");
            // Picking an entry only changes the shown name; the map texts change after SureButton.
            Assert.Equal("Français", TestGame.Text("LangName"));

            game.Do("tap SureButton");
            game.Do("wait 2");

            // Both the play button and a task's name are now in French, so the map texts are
            // reloaded, not just the box.
            Assert.Equal("Jouer", TestGame.Text("PlayButton/Text"));
            Assert.Equal("Accueillir le visiteur", TestGame.Text("TaskItem/Content/Name"));
            // The choice lives on in the language table for the rest of this process's games.
            LangConfig.Current.CurLangCode = "en";
        }
    }

    [Fact]
    public void TheLivesBoxClosesWithItsCloseButtonAndWithBack()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            game.Do("tap _energyPropertyView");
            game.Do("wait 1");
            // A new game starts with full lives, so the box shows its full title.
            Assert.Equal("Your lives are full!", TestGame.Text("EnergyBox(Clone)/Content/TitleFull"));
            game.Do("tap EnergyBox(Clone)/Content/CloseButton");
            game.Do("wait 1");
            Assert.False(TestGame.Shows("EnergyBox(Clone)"));

            game.Do("tap _energyPropertyView");
            game.Do("wait 1");
            Assert.True(TestGame.Shows("EnergyBox(Clone)"));
            game.Do("back");
            game.Do("wait 1");
            Assert.False(TestGame.Shows("EnergyBox(Clone)"));
            // Back closed the lives box and was used up by it, so it did not also ask to quit.
            Assert.False(TestGame.Shows("GameQuitComfirmBox(Clone)"));
        }
    }

    [Fact]
    public void BackOnTheMapAsksBeforeQuittingAndBackAgainKeepsPlaying()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            game.Do("back");
            game.Do("wait 1");
            // With no box open on the map, back asks to quit instead of quitting.
            Assert.Equal("Quit the game?", TestGame.Text("GameQuitComfirmBox(Clone)/Content/Title"));

            game.Do("back");
            game.Do("wait 1");

            Assert.False(TestGame.Shows("GameQuitComfirmBox(Clone)"));
            // The second back dismisses the prompt, and the host records no request to quit.
            Assert.False(EngineHost.QuitRequested);
        }
    }
}
