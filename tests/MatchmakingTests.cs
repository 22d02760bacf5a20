/*
 * Covers how the local player gets into rooms: quick match, joining a chosen mode, named manual
 * rooms, the room browser, lost connections and the saved nickname. Rooms are seeded through
 * PhotonServer.AddRoom with mode, maximum and player count, and results are read back from the
 * joined room's name, its r_mode property and UI_OutGame.ServerLog, which Room, Mode and Hud
 * shorten.
 */
using System;
using Xunit;

public class MatchmakingTests
{
    const string Browser = "UI_HUDCombat.Open_FindRoomWindow";

    static string Room(string path = "Name") { return Play.Get("PhotonNetwork.room." + path); }
    static string Mode() { return Play.Get("Room_Property.r_mode"); }
    static string Hud(string field) { return Play.Get("UI_HUDCombat." + field); }

    [Fact]
    public void Quick_match_rotates_the_mode_past_rooms_it_cannot_take_and_wraps()
    {
        Play.Start();
        // Starting beside one full teambattle room logs no refused JoinRandomRoom, and a defence
        // room is created instead.
        Assert.DoesNotContain("refused: JoinRandomRoom", Play.Log("PhotonServer.AddRoom teambattle 8 8", "frames 20"));
        Assert.Contains("CreateRoom_2_defence_1(283)", Play.Get("UI_OutGame.ServerLog"));
        Assert.Equal("Random", ES2.Load<string>("RoomMakingType"));
        // Each quick match moves to the next mode in the order teambattle, zombie, zombieio,
        // defence, then wraps back to teambattle.
        foreach (string mode in new[] { "teambattle", "zombie", "zombieio", "defence", "teambattle" })
        {
            Play.Do("UI_HUDCombat.Join_Fast_Room", "frames 20");
            Assert.Equal(mode, Mode());
        }
    }

    [Theory]
    [InlineData("zombie", 8, 2, true, false, true)]
    [InlineData("teambattle", 8, 8, true, false, false)]
    [InlineData("teambattle", 8, 2, false, false, false)]
    [InlineData("teambattle", 8, 2, true, true, false)]
    [InlineData("defence", 4, 1, true, false, false)]
    public void Quick_match_takes_only_an_open_free_unended_room_of_its_size(string mode, int max, int players, bool open, bool ended, bool taken)
    {
        Play.Start("frames 20");
        // Only the zombie case, open, 2 of 8 and not ended, is taken; a full room, a closed room,
        // an ended one or a defence room of size 4 is passed over.
        string name = Play.Do($"PhotonServer.AddRoom {mode} {max} {players} {open}");
        if (ended)
            Array.Find(PhotonNetwork.GetRoomList(), r => r.Name == name).CustomProperties["r_gameend"] = true;
        Play.Do("UI_HUDCombat.Join_Fast_Room", "frames 20");
        Assert.Equal(taken, Room() == name);
    }

    [Fact]
    public void A_chosen_mode_joins_an_open_room_of_it_else_makes_one()
    {
        Play.Start("frames 20", "PhotonServer.AddRoom teambattle 8 8", "PhotonServer.AddRoom zombie 8 2");
        string free = Play.Do("PhotonServer.AddRoom teambattle 8 2");
        // Join_HvsH_Room passes over the full teambattle room and the zombie room and joins the
        // free teambattle one.
        Play.Do("UI_HUDCombat.Join_HvsH_Room", "frames 20");
        Assert.Equal(free, Room());

        Play.Do(Browser, "frames 5", "UI_HUDCombat.Join_Defence_Room", "frames 20");
        // With no defence room listed, the random join fails and a defence room is made.
        Assert.Contains("OnPhotonRandomJoinFailed", Play.Get("UI_OutGame.ServerLog"));
        Assert.Equal("defence", Mode());

        // From inside a room, too.
        Play.Do("UI_HUDCombat.Join_ZvsZ_Room", "frames 20");
        Assert.Equal("zombieio", Mode());
    }

    [Fact]
    public void A_manual_secret_room_is_made_and_joined_by_its_name()
    {
        // A secret manual room named abc is created as zombie and stays out of the room list;
        // joining by that name afterwards ends in abc again.
        Play.Start("frames 20", Browser, "frames 5", "UI_HUDCombat.Open_ManualRoom", "UI_HUDCombat.Button_HvsZ",
            "UI_HUDCombat.Button_SecretRoom", "UI_HUDCombat.ManualRoomID = abc", "UI_HUDCombat.Confirm_CreateManualRoom", "frames 20");
        Assert.Equal("abc", Room());
        Assert.Equal("zombie", Mode());
        Assert.Empty(PhotonNetwork.GetRoomList());

        Play.Do("PhotonServer.AddPlayer Bob", Browser, "frames 5", "UI_HUDCombat.Open_JoinManualRoom",
            "UI_HUDCombat.ManualRoomID_Join = abc", "UI_HUDCombat.Confirm_JoinManualRoom", "frames 20");
        Assert.Equal("abc", Room());
    }

    [Theory]
    [InlineData("Open_JoinManualRoom", "ManualRoomID_Join = nope", "Confirm_JoinManualRoom", "OnPhotonJoinRoomFailed_ManualJoin")]
    [InlineData("Open_ManualRoom", "ManualRoomID = Room_1", "Confirm_CreateManualRoom", "GameMode : empty")]
    public void A_manual_room_that_fails_ends_in_a_new_random_room(string open, string type, string confirm, string log)
    {
        // A join to an unknown name, or a creation under the name Room_1, logs its failure and
        // ends in Room_2 with RoomMakingType back at Random.
        Play.Start("frames 20", "PhotonServer.AddPlayer Bob", Browser, "frames 5",
            "UI_HUDCombat." + open, "UI_HUDCombat." + type, "UI_HUDCombat." + confirm, "frames 20");
        Assert.Contains(log, Play.Get("UI_OutGame.ServerLog"));
        Assert.Equal("Room_2", Room());
        Assert.Equal("Random", ES2.Load<string>("RoomMakingType"));
    }

    [Fact]
    public void The_room_browser_counts_rooms_makes_one_and_goes_back()
    {
        Play.Start("frames 20", "PhotonServer.AddPlayer Bob", "PhotonServer.AddRoom zombie 8 2", "PhotonServer.AddRoom zombie 8 8",
            "PhotonServer.AddRoom zombieio 10 1", Browser, "frames 5");
        Assert.Equal("True", Hud("FindRoomWindow"));
        // Counts per mode are defence 1, teambattle 0, zombie 2 and zombieio 1, with the full
        // zombie room counted too.
        Assert.Equal("1 0 2 1", string.Join(" ", Array.ConvertAll(new[] { "Defence_RoomCount_T", "HvsH_RoomCount", "HvsZ_RoomCount", "ZvsZ_RoomCount" },
            Hud)));

        Play.Do("UI_HUDCombat.Close_FindRoomWindow", "frames 5");
        Assert.Equal("Room_1", Room());

        Play.Do(Browser, "frames 5", "UI_HUDCombat.Create_ZvsZ_Room", "frames 5");
        Assert.Equal("zombieio", Mode());
    }

    [Fact]
    public void Lost_connections_show_the_disconnect_window()
    {
        // With no internet at start the intro is hidden and the disconnect window shown; a
        // connection lost later shows it too, and confirming rejoins.
        Play.Start("Application.internetReachability = NotReachable", "frames 5");
        Assert.Equal("False", Play.Get("UI_OutGame.Intro_Ob"));
        Assert.Equal("True", Play.Get("Photon_Z.DisConnect_Ob"));
        Assert.False(PhotonNetwork.connected);

        Play.Start("frames 20", Browser, "frames 5", "PhotonServer.LoseConnection", "frames 10");
        Assert.Equal("True", Play.Get("Photon_Z.DisConnect_Ob"));
        Play.Do("Photon_Z.Button_ConfirmDisConnect", "frames 20");
        Assert.Equal("False", Play.Get("Photon_Z.DisConnect_Ob"));
        Assert.Equal("Joined", Play.Get("PhotonNetwork.connectionStateDetailed"));
    }

    [Fact]
    public void The_saved_nickname_is_kept_and_listed()
    {
        Play.Start("frames 20");
        // A saved PlayerName of Player plus four digits survives a restart on the same save and
        // follows Player_1 in the user list.
        string name = ES2.Load<string>("PlayerName");
        Assert.Matches("^Player[0-9]{4}$", name);

        Play.Begin("PhotonServer.AddRoom teambattle 8 1", "frames 20");
        Assert.Equal(name, Play.Get("PhotonNetwork.playerName"));
        Assert.Equal("Player_1\n" + name, Hud("UserList_T"));
    }
}
