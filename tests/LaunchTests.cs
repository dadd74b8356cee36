/*
 * Checks the launch by running the engine for set spans of game time: a fresh install reaching the
 * map, a second start on the same save folder, and a save file that cannot be parsed. TextAt reads
 * a label's text by its object path. Each test owns its save folder through TestGame, and passing
 * that folder to a new TestGame makes it a restart.
 */
using System.IO;
using Host;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LaunchTests
{
    private static string TextAt(string path)
    {
        return Player.Find(path).GetComponent<Text>().text;
    }

    [Fact]
    public void LaunchesOnTheShippedConfigsToTheHomeMapOfANewUser()
    {
        using (var game = new TestGame())
        {
            EngineHost.Run(1f);
            GameManager gameManager = Singleton<GameManager>.Instance;
            bool complete = false;
            // Hooked after the first second, so the event has to fire within the next five; if it
            // fired earlier, the flag would stay false.
            gameManager.LaunchComplete += () => complete = true;

            EngineHost.Run(5f);

            Assert.True(complete);
            Assert.True(gameManager.NewInstallUser);
            Assert.True(gameManager.isMapScene());
            Assert.NotEmpty(IAPConfig.Current.items);
            // The save is written by the end of the launch, not only when the game closes.
            Assert.True(File.Exists(Path.Combine(game.SaveFolder, "user.db")));
            UserInfo hud = UserInfo.Current;
            Assert.Equal(gameManager.User.Cash.ToString(), hud.goldPropertyView.text.text);
            Assert.Equal("5", hud.energyPropertyView.energyCountText.text);
            Assert.Equal("0", hud.starPropertyView.text.text);
            Assert.Equal("1", TextAt("MapUINormal/levelLabel"));
        }
    }

    [Fact]
    public void ASecondStartReadsTheSaveBackInsteadOfMakingANewUser()
    {
        string save;
        int installTime;
        int cash;
        using (var game = new TestGame())
        {
            EngineHost.Run(6f);
            UserModel user = Singleton<GameManager>.Instance.User;
            // The 25 extra coins make the reloaded balance differ from a new user's, so the later
            // assert can tell a read-back save from a fresh one.
            user.AddCash(25, TrackGotSource.DeepLink);
            installTime = user.InstallTime;
            cash = user.Cash;
            save = game.SaveFolder;
        }
        // The same folder is reused, so this start finds the user.db written by the first game.
        using (new TestGame(save))
        {
            EngineHost.Run(6f);
            GameManager gameManager = Singleton<GameManager>.Instance;

            Assert.False(gameManager.NewInstallUser);
            Assert.Equal(installTime, gameManager.User.InstallTime);
            Assert.Equal(cash.ToString(), UserInfo.Current.goldPropertyView.text.text);
        }
    }

    [Fact]
    public void AnUnreadableSaveIsToldInAnAlertBeforeTheMapWithAFreshUser()
    {
        // A unique temporary folder holding a user.db of plain text, which the game must reject.
        string save = Path.Combine(Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(save);
        File.WriteAllText(Path.Combine(save, "user.db"), "not a save");
        using (var game = new TestGame(save))
        {
            EngineHost.Run(6f);
            Assert.Equal("Your game data could not be read. Please restart the game.", TestGame.Text("Alert_OK(Clone)/Content/Message"));
            // The map waits behind the alert until it is tapped.
            Assert.False(Singleton<GameManager>.Instance.isMapScene());

            game.Do("tap OKButton");
            EngineHost.Run(3f);

            Assert.True(Singleton<GameManager>.Instance.isMapScene());
            // A CurrMaxLevel of 0 shows that a new user took the place of the unreadable one.
            Assert.Equal(0, Singleton<GameManager>.Instance.User.CurrMaxLevel);
        }
    }
}
