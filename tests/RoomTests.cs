/*
 * Checks room behaviour after joining: map and lobby setup, viewing mode, team and spawn choice,
 * the wait before combat, user lists, master switching and zombie timing. The local Start opens
 * the room browser, runs the given join and then the extra lines, and Is compares the "|"-joined
 * values of the paths with an expected string.
 */
using System;
using System.IO;
using Xunit;

public class RoomTests
{
    const string HvsH = "UI_HUDCombat.Join_HvsH_Room", HvsZ = "UI_HUDCombat.Join_HvsZ_Room", ZvsZ = "UI_HUDCombat.Join_ZvsZ_Room";

    static void Is(string expected, params string[] paths)
    {
        Assert.Equal(expected, Play.Get(paths));
    }

    static void Start(string join, params string[] lines)
    {
        Play.Start("frames 20", "UI_HUDCombat.Open_FindRoomWindow", "frames 5", join, "frames 30");
        Play.Do(lines);
    }

    [Fact]
    public void Joining_sets_the_map_and_the_lobby()
    {
        Play.Start("frames 20");
        // Right after start the defence map and day-night object are active and p_exp starts at 1.
        Is("True", "StageObjectManager.Map_Defence");
        Is("True", "DayNight.gameObject.activeSelf");
        Assert.Equal(1, PhotonNetwork.player.CustomProperties["p_exp"]);
    }

    [Fact]
    public void Viewing_shows_the_panel_blinks_and_flies()
    {
        Play.Start("frames 20", "UI_HUDCombat.EnterRoom", "frames 1");
        Is("True", "UI_HUDCombat.Defence");
        Is("True", "UI_HUDCombat.PlayButton");
        // Holding f for 5 frames in viewing mode hides the viewing message and lifts the player to
        // y 2.5.
        Play.Do("frames 10", "key f", "frames 5", "up f");
        Is("False", "UI_HUDCombat.ViewingModeMassage");
        Assert.Equal(2.5, PlayerController_Z.Instance.transform.position.y, 3);
    }

    [Fact]
    public void Combat_takes_the_smaller_team_and_its_spawn()
    {
        Start(HvsH);
        // With the other player on blue, the local player is tagged Team B, spawns at (0, 1, 8)
        // and counts as one person in the room.
        PhotonServer.AddPlayer("Bob").SetTeam(PunTeams.Team.blue);
        Play.Do("UI_HUDCombat.Do_PlayDirect", "frames 2");
        Is("Team B", "PlayerController_Z.tag");
        Is("(0.0, 1.0, 8.0)", "PlayerController_Z.transform.position");
        Is("Weapon_0", "WeaponSlot_Image_0.spriteName");
        Is("1", "Room_Property.r_peoplecount");
    }

    [Fact]
    public void Game_starts_after_the_wait_with_two()
    {
        Start(HvsH, "PhotonServer.AddPlayer Bob", "UI_HUDCombat.Do_PlayDirect", "frames 2");
        // Two players start a countdown; after 100 frames combat is on and GameEndTime equals
        // r_initime plus 310.
        Is("True", "UI_HUDCombat.WaitingTime_Value.gameObject.activeSelf");
        Play.Do("frames 100");
        Is("True", "Room_Property.r_oncombat");
        Is("Kill opponent team", "UI_HUDCombat.RedText");
        Assert.Equal(Room_Property.Instance.r_initime + 310, Room_Property.Instance.GameEndTime);
        Play.Do("frames 50");
        Is("False", "UI_HUDCombat.RedText.gameObject.activeSelf");
    }

    [Fact]
    public void Lobby_camera_follows_another_player()
    {
        Play.Start("frames 20", "PhotonServer.AddPlayer Bob", "frames 1", "Bob.transform.position = (5,1,5)", "frames 50");
        // The lobby camera sits 10 above and 10 behind the other player at (5,1,5), reading (5,
        // 11, 15).
        Is("(5.0, 11.0, 15.0)", "PlayerController_Z.MainCamera.transform.position");
        Play.Do("Bob.RunVector = (1,0,0)", "frames 1");
        Is("True", "SoundManager.FootStep.gameObject.activeSelf");
    }

    [Fact]
    public void User_lists_and_the_zombieio_rank()
    {
        Play.Start("frames 20", "PhotonServer.AddRoom teambattle 8 1", HvsH, "frames 30");
        // The teambattle list puts Player_1 before the local name; in zombieio a second player
        // with a taken name still gets its own rank.
        Assert.Equal("Player_1\n" + Play.Get("PlayerController_Z.PlayerName_S"), Play.Get("UI_HUDCombat.UserList_T"));
        Start(ZvsZ, "PhotonServer.AddPlayer Bob", "PhotonServer.SetPlayerProperty Bob p_exp 5", "frames 12");
        Assert.Equal("#1. Bob (5)\n[7AFF7B]#2. " + Play.Get("PlayerController_Z.PlayerName_S") + " (1)", Play.Get("UI_HUDCombat.UserList_Sort_T"));

        // Two players named alike are both ranked.
        Play.Do("PhotonServer.AddPlayer Bob", "frames 12");
        Assert.StartsWith("#1. Bob (5)\n[7AFF7B]#2. " + Play.Get("PlayerController_Z.PlayerName_S") + " (1)\n#3. Bob (1)", Play.Get("UI_HUDCombat.UserList_Sort_T"));
    }

    [Fact]
    public void Debug_window_and_fps()
    {
        Play.Start("frames 20", "UI_HUDCombat.Button_DebugWindow", "frames 1");
        Is("defence", "RoomData_0.text");
        Play.Do("frames 100");
        Is("FPS", "PersonalDataName_5.text");
        Play.Do("UI_HUDCombat.Button_DebugWindow");
        Is("False", "UI_HUDCombat.DebugWindow");
    }

    [Fact]
    public void Master_switch_state_and_stage_objects()
    {
        Play.Start("frames 20", "PhotonServer.AddRoom teambattle 8 1", HvsH, "frames 30");
        Is("False", "Room_Property.isMaster");
        Play.Do("PhotonServer.RemovePlayer Player_1", "frames 2");
        Is("True", "Room_Property.isMaster");
        // Removing Player_1 makes the local player master, and the last values Room_Property's PV
        // sent are false and 0.0.
        Assert.Equal(new object[] { false, 0.0 }, Room_Property.Instance.PV.LastSent.ToArray());
        Start(ZvsZ);
        // In zombieio, a joining player is sent the stage objects by RPC within a frame.
        Assert.Contains("RPC Send_StageObject to Bob", Play.Log("PhotonServer.AddPlayer Bob", "frames 1"));
    }

    [Theory]
    [InlineData("UI_HUDCombat.Join_Defence_Room", "Team A", "12")]
    [InlineData(HvsH, "Team A", "12")]
    [InlineData(HvsZ, "Team A", "12")]
    [InlineData(ZvsZ, "None", "14")]
    public void Each_mode_has_its_team(string join, string team, string layer)
    {
        Start(join, "UI_HUDCombat.Do_PlayDirect", "frames 2");
        Is(team, "PlayerController_Z.PlayerTag");
        Is(layer, "PlayerController_Z.HeadCollider.layer");
    }

    [Fact]
    public void Alone_no_start_late_joiner_takes_master_time()
    {
        // Alone, combat does not start even after 150 frames; a late joiner of a room already in
        // combat sees Playing instead of the play button.
        Start(HvsH, "UI_HUDCombat.Do_PlayDirect", "frames 150");
        Is("False", "Room_Property.r_oncombat");
        Play.Start("frames 20", "PhotonServer.AddRoom zombie 8 1", HvsZ, "frames 30");
        Play.Do("UI_HUDCombat.EnterRoom", "PhotonServer.SetRoomProperty r_peoplecount 1", "PhotonServer.SetRoomProperty r_oncombat true", "frames 2");
        Is("True", "UI_HUDCombat.Playing.gameObject.activeSelf");
        Is("False", "UI_HUDCombat.PlayButton");
        Play.Do("UI_HUDCombat.Do_PlayDirect", "frames 5");
        // StartLeaveTime plus the time elapsed since r_initime must fall between 9.9 and 10.1.
        Assert.InRange(Room_Property.Instance.StartLeaveTime + PhotonNetwork.time - Room_Property.Instance.r_initime, 9.9, 10.1);
    }

    [Fact]
    public void A_master_in_the_lobby_keeps_a_zombie_room_open()
    {
        // A master still in the lobby keeps r_gameend false after 120 frames.
        Start("UI_HUDCombat.Create_HvsZ_Room", "frames 120");
        Is("True|False", "Room_Property.isMaster", "Room_Property.r_gameend");
    }

    [Fact]
    public void Zombie_time_left_and_carried_values_reset()
    {
        Start(HvsZ, "PhotonServer.AddPlayer Bob", "PhotonServer.SetRoomProperty r_peoplecount 1", "UI_HUDCombat.Do_PlayDirect", "frames 150");
        // TimeToEnd shows 300 minus GamePlayTime formatted with "#,#", and PlayerProperty_ini
        // resets p_kill from 3 to 0.
        Assert.Equal((300 - Room_Property.Instance.GamePlayTime).ToString("#,#"), Play.Get("UI_HUDCombat.TimeToEnd"));
        Play.Do("PhotonServer.SetPlayerProperty " + Play.Get("PlayerController_Z.PlayerName_S") + " p_kill 3", "Room_Property.PlayerProperty_ini");
        Assert.Equal(0, PhotonNetwork.player.CustomProperties["p_kill"]);
    }
}
