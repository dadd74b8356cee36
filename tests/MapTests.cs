/*
 * Tests for moving between maps, visiting friends, and a few map behaviours, each driven through a
 * game from LauncherTests.OnTheMap. A test sends text commands to game.Do: "tap" names an object,
 * and "wait" lets the game run for some seconds. It then checks the GameManager singleton's User,
 * MapManager.Current and which objects TestGame.Shows reports. Finish writes task progress
 * straight into the user model so a test can reach a map state without playing for it. The wishing
 * tree test reuses one save folder across three games and swaps its user.db so that one save acts
 * both as the owner and as the visitor.
 */
using System.IO;
using QuabeRex;
using UnityEngine;
using Xunit;

public class MapTests
{
    /// <summary>
    /// Sets each named task to Finish on the running game's user, so it must be called inside a
    /// using block, after the GameManager has a User.
    /// </summary>
    private static void Finish(params string[] tasks)
    {
        foreach (string task in tasks)
        {
            Singleton<GameManager>.Instance.User.GetTaskInfo(task).SetStatus(TaskStatus.Finish, false);
        }
    }

    [Fact]
    public void AnOpenMapIsEnteredFromTheWorldMapAndHomeIsReachedAgain()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            // With these four tasks finished, the Island is expected to be open: its Lock object
            // stays hidden on the world map.
            Finish("T_EntranceGreetVisitor", "T_EntranceMeettheNeighbors", "T_BedroomUnpackShoes", "T_BedroomGiveRexOldPhoto");
            game.Do("tap WorldMapButton");
            game.Do("wait 1");
            Assert.False(TestGame.Shows("Maps/Island/Lock"));
            game.Do("tap Maps/Island");
            // Eight seconds leaves time for the map switch to complete before the current map and
            // its objects are read.
            game.Do("wait 8");
            Assert.Equal(MapType.Island, Singleton<GameManager>.Instance.User.CurrentMap);
            Assert.NotNull(MapManager.Current.GetMapCharactorObject("C1"));
            // This progress should show only the first ribbon of the first castle skin; a later
            // skin or ribbon would mean more progress was counted than was finished.
            Assert.True(TestGame.Shows("IMEntranceSandCastle/Skins/Castle1/Ribbons/Ribbon1"));
            Assert.False(TestGame.Shows("IMEntranceSandCastle/Skins/Castle1/Ribbons/Ribbon2"));
            Assert.False(TestGame.Shows("IMEntranceSandCastle/Skins/Castle2"));
            Assert.True(TestGame.Shows("MapUINormal/PlayButton"));

            // The return trip goes through the world map again, and the checks confirm the house
            // scene and its play button come back.
            game.Do("tap WorldMapButton");
            game.Do("wait 1");
            game.Do("tap Maps/House");
            game.Do("wait 8");
            Assert.Equal(MapType.House, Singleton<GameManager>.Instance.User.CurrentMap);
            Assert.True(TestGame.Shows("HopEnv/Bedroom"));
            Assert.True(TestGame.Shows("MapUINormal/PlayButton"));
        }
    }

    [Fact]
    public void ALockedMapShowsItsLockAndIsRefused()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            Finish("T_EntranceGreetVisitor", "T_EntranceMeettheNeighbors", "T_BedroomUnpackShoes", "T_BedroomGiveRexOldPhoto");
            game.Do("tap WorldMapButton");
            game.Do("wait 1");
            // Downtown stays locked with these four tasks finished;
            // PedestriansWalkTheStreetsOfDowntown finishes two more and does get in.
            Assert.True(TestGame.Shows("Maps/Downtown/Lock"));
            Assert.False(TestGame.Shows("Maps/House/Lock"));

            game.Do("tap Maps/Downtown");
            game.Do("wait 8");
            // Refusal is checked in three ways: the prompt's text, the current map still being
            // House, and the world map UI still being open.
            Assert.Equal("Coming soon!", PromptInfo.Current.proText.text);
            Assert.Equal(MapType.House, Singleton<GameManager>.Instance.User.CurrentMap);
            Assert.True(TestGame.Shows("MapUIWorldMap(Clone)"));
        }
    }

    [Fact]
    public void VisitingAFriendShowsTheirHouseAndHomeRestoresTheMapTwiceInARow()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            UserModel player = Singleton<GameManager>.Instance.User;
            // Two friends are listed, so each visit lands on one of the two names checked below.
            Assert.Equal("2", TestGame.Text("MapUISocial/FriendsCount"));
            // The second pass checks that a visit still works after returning home from the first
            // one.
            for (int visit = 0; visit < 2; visit++)
            {
                game.Do("tap VisitButton");
                game.Do("wait 6");
                Assert.Equal(HopEnvStatus.Visit, HopEnvController.Current.Status);
                Assert.Contains(MapManager.Current.User.FbName, new[] { "Mia", "Leo" });
                Assert.True(TestGame.Shows("HopEnv/Bedroom/Content"));
                Assert.False(TestGame.Shows("MapUINormal/PlayButton"));

                game.Do("tap HomeButton");
                game.Do("wait 6");
                Assert.Equal(HopEnvStatus.Normal, HopEnvController.Current.Status);
                // Same, not Equal: home must bring back the very user object from before the
                // visit, not a rebuilt copy.
                Assert.Same(player, MapManager.Current.User);
                Assert.False(TestGame.Shows("HopEnv/Bedroom/Content"));
                Assert.True(TestGame.Shows("MapUINormal/PlayButton"));
                Assert.True(TestGame.Shows("MapUISocial/VisitButton"));
            }
        }
    }

    [Fact]
    public void AVisitTapsTheFriendsWishingTreeWhoseNewRibbonFliesInAtTheirNextStart()
    {
        string save, owner;
        // Path prefix of the bedroom tree's ribbons; a number is appended to pick a ribbon.
        const string tree = "HopEnv/Bedroom/Content/Bedroom_WishingTree/Skins/Tree1/Ribbons/";
        using (var game = LauncherTests.OnTheMap())
        {
            // Unlike the other tests, T_BedroomCleanWishtree is finished here, in place of
            // T_BedroomGiveRexOldPhoto.
            Finish("T_EntranceGreetVisitor", "T_EntranceMeettheNeighbors", "T_BedroomUnpackShoes", "T_BedroomCleanWishtree");
            game.Do("wait 3");
            save = game.SaveFolder;
            // The owner's devId lets the second game visit exactly this save, rather than a random
            // friend.
            owner = Singleton<GameManager>.Instance.User.devId;
        }
        // Moving user.db aside makes the next game on this folder start without the owner's save,
        // and the owner's save is kept for the third game.
        File.Move(Path.Combine(save, "user.db"), Path.Combine(save, "owner.db"));
        using (var game = LauncherTests.OnTheMap(save))
        {
            // StartVisit is called with the owner's devId instead of tapping VisitButton, so the
            // visited house is known.
            HopEnvController.Current.StartVisit(owner);
            game.Do("wait 6");
            Assert.Equal(owner, MapManager.Current.User.devId);
            // Before this visit, the owner's tree shows only the first ribbon.
            Assert.True(TestGame.Shows(tree + "Ribbon1"));
            Assert.False(TestGame.Shows(tree + "Ribbon2"));
            game.Do("tap HomeButton");
            game.Do("wait 6");
        }
        // Copying back with overwrite set replaces the visitor's save, so the third game starts as
        // the owner again.
        File.Copy(Path.Combine(save, "owner.db"), Path.Combine(save, "user.db"), true);
        using (var game = LauncherTests.OnTheMap(save))
        {
            WishingTreeModel taps = Singleton<GameManager>.Instance.User.GetDataModel<WishingTreeModel>();
            // The owner's model counts exactly one visit to the house tree, and its ribbon is
            // already shown, so no new-visitor flag is left pending.
            Assert.Equal(1, taps.GetVisitsNum(WishingTreeModel.WishTreeType.House));
            Assert.True(TestGame.Shows(tree + "Ribbon2"));
            Assert.False(TestGame.Shows(tree + "Ribbon3"));
            Assert.False(taps.HasNewVisitorWishingTree(WishingTreeModel.WishTreeType.House));
        }
    }

    [Fact]
    public void ADoorOpensWhileTheCharacterWalksThroughAndClosesBehindIt()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            Animator door = Host.Player.Find("Doorway_Door").GetComponent<Animator>();
            // The door starts closed; the state name is taken from layer 0 of its animator.
            Assert.True(door.GetCurrentAnimatorStateInfo(0).IsName("Door_Close"));

            // Tapping the mailbox makes the character walk through the doorway. After 1.9 seconds
            // the door is opening, and 3 seconds later it is closing behind the character.
            game.Do("tap Doorway_Mailbox");
            game.Do("wait 1.9");
            Assert.True(door.GetCurrentAnimatorStateInfo(0).IsName("Door_Opening"));
            game.Do("wait 3");
            Assert.True(door.GetCurrentAnimatorStateInfo(0).IsName("Door_Closeing"));
            // Precision 2 rounds both values to two decimals, so the character must stand at x =
            // 6.00 once the door closes.
            Assert.Equal(6f, MapManager.Current.GetMapCharactorObject("C1").transform.position.x, 2);
        }
    }

    [Fact]
    public void PedestriansWalkTheStreetsOfDowntown()
    {
        using (var game = LauncherTests.OnTheMap())
        {
            Finish("T_EntranceGreetVisitor", "T_EntranceMeettheNeighbors", "T_BedroomUnpackShoes", "T_BedroomCleanWishtree", "T_BedroomGiveRexOldPhoto", "T_IMEntranceEnterGate");
            game.Do("tap WorldMapButton");
            game.Do("wait 1");
            game.Do("tap Maps/Downtown");
            game.Do("wait 8");
            Assert.Equal(MapType.Downtown, Singleton<GameManager>.Instance.User.CurrentMap);

            Transform walker = Host.Player.Find("Pedestrians/Walker1").transform;
            float x = walker.position.x;
            game.Do("wait 1");
            // Precision 0 rounds to whole numbers, so a move of 1.6 or 2.4 units in either
            // direction passes, but 2.6 does not.
            Assert.Equal(2f, System.Math.Abs(walker.position.x - x), 0);
            // The second walker sits away from its parent's origin, so it has also been placed on
            // the street.
            Assert.NotEqual(Vector3.zero, walker.parent.Find("Walker2").localPosition);
        }
    }
}
