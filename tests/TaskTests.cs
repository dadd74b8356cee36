using QuabeRex;
using Xunit;

public class TaskTests
{
    /// <summary>
    /// A new user back on the home map after winning level 1, with the star it gave.
    /// </summary>
    private static TestGame WithAStar()
    {
        TestGame game = LevelTests.InLevelOne();
        game.Do("swipe Element_6_7 up");
        game.Do("wait 3");
        game.Do("tap TutorLayer(Clone)");
        game.Do("swipe Element_2_0 right");
        game.Do("wait 60");
        game.Do("tap StarAwards(Clone)/Content/ContinueButton");
        game.Do("wait 8");
        Assert.Equal(1, Singleton<GameManager>.Instance.User.StarInfo.Star);
        return game;
    }

    [Fact]
    public void TheFirstTaskPlaysItsCutsceneAndDialogueAndOpensTheNextTask()
    {
        using (var game = WithAStar())
        {
            game.Do("tap TaskItem/Content");
            game.Do("wait 1");
            Assert.Equal(0, Singleton<GameManager>.Instance.User.StarInfo.Star);

            game.Do("wait 5");
            Assert.True(TestGame.Shows("BlackBar/Content"));
            Assert.True(TestGame.Shows("SkipButton/Content"));
            Assert.Equal("You", TestGame.Text("Closeup/Content/Dialog0/Name"));
            Assert.Contains("Welcome", TestGame.Text("Closeup/Content/Dialog0/Text"));
            game.Do("tap Closeup/Content");
            game.Do("wait 5");
            Assert.Equal("The visitor", TestGame.Text("Closeup/Content/Dialog1/Name"));
            game.Do("tap Closeup/Content");
            game.Do("wait 1.5");

            Assert.False(TestGame.Shows("Closeup/Content"));
            Assert.False(TestGame.Shows("BlackBar/Content"));
            Assert.Equal("task_meet_neighbors", Host.Player.Find("NewTaskPopup/item1/Root/Icon").GetComponent<UnityEngine.UI.Image>().sprite.name);
            game.Do("wait 1.5");
            Assert.Equal("Meet the neighbors", TestGame.Text("MapUITask/Items/TaskItem/Content/Name"));
        }
    }
}
