/*
 * Starts a run with "frames 20", then checks the server log, the room mode, the HUD enter button
 * and that a player controller instance exists.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void First_run_connects_makes_a_defence_room_and_the_character()
    {
        Play.Start("frames 20");

        // The whole log must match exactly and in order, so the failed random join has to come
        // before both room creation steps.
        Assert.Equal("\nOnConnectedToMaster(40)\nOnJoinedLobby(46)\nGameModeNotExist(62)\nJoinRandomRoom(112)\nJoinedLobby(212)"
            + "\nOnPhotonRandomJoinFailed(188)\nCreateRoom_1__0(208)\nCreateRoom_2_defence_0(283)\nOnJoinedRoom", Play.Get("UI_OutGame.ServerLog"));
        Assert.Equal("defence", Play.Get("Room_Property.r_mode"));
        Assert.Equal("True", Play.Get("UI_HUDCombat.EnterButton"));
        Assert.NotNull(PlayerController_Z.Instance);
    }
}
