/*
 * Checks the combat HUD and its chat: message submission, window toggles, timed centre messages,
 * quit dialogs, the other-game links and the mode announcement in a room. Most tests run twenty
 * frames first, then call HUD methods by name and read state back as strings from Play.Get, where
 * several paths come back as one bar-joined string. Play.Log exposes side effects such as
 * quitting, opening a link and ad requests.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ChatWindowTests
{
    [Fact]
    public void Chat_is_stripped_sent_to_the_list_and_the_input_cleared()
    {
        // The input holds colour and bold markup; submitting strips every tag and sends the rest
        // under the local player name.
        Play.Start("frames 20", "UI_HUDCombat.mInput = hello [ff0000]all[-] [b]x[/b]", "UI_HUDCombat.OnSubmit");

        // The list ends with the mode announcement, then the stripped message, so the announcement
        // is already there before any chat.
        Assert.EndsWith("\n[00ff00]Enter defece mode. defece tent at the center\n"
            + PhotonNetwork.playerName + " : hello all x", Play.Get("UI_HUDCombat.TextList"));
        // A successful submit clears the input.
        Assert.Equal("", Play.Get("UI_HUDCombat.mInput"));
    }

    [Fact]
    public void Windows_open_close_and_toggle()
    {
        // One toggle hides chat and shows the debug window, so chat starts shown and debug hidden;
        // opening the score pop-up hides the HUD pop-up.
        Play.Start("frames 20", "UI_HUDCombat.Button_ChatWindow", "UI_HUDCombat.Button_DebugWindow", "UI_HUDCombat.Open_PopUp_Score");
        Assert.Equal("False|False", Play.Get("UI_HUDCombat.ChatWindow", "UserSingleton.ChatWindow_On"));
        Assert.Equal("True|True", Play.Get("UI_HUDCombat.DebugWindow", "UserSingleton.DebugWindowOn"));
        Assert.Equal("True|False", Play.Get("UI_HUDCombat.PopUp_Score", "UI_HUDCombat.PopUp_HUD"));

        // Entering a room shows the viewing mode message after one frame.
        Play.Do("UI_HUDCombat.Button_ChatWindow", "UI_HUDCombat.Close_PopUp_Score", "UI_HUDCombat.Open_Confirm_GameEnd",
            "UI_HUDCombat.EnterRoom", "frames 1");
        Assert.Equal("True|True", Play.Get("UI_HUDCombat.ChatWindow", "UserSingleton.ChatWindow_On"));
        Assert.Equal("False|True", Play.Get("UI_HUDCombat.PopUp_Score", "UI_HUDCombat.PopUp_HUD"));
        Assert.Equal("True", Play.Get("UI_HUDCombat.Confirm_GameEnd"));
        Assert.Equal("True", Play.Get("UI_HUDCombat.ViewingModeMassage"));
        Play.Do("UI_HUDCombat.Close_ViewingModeMassage");
        Assert.Equal("False", Play.Get("UI_HUDCombat.ViewingModeMassage"));
    }

    [Fact]
    public void Centre_messages_show_drift_up_and_hide_after_their_times()
    {
        // Both messages are raised together; after fifteen frames the small one sits at y 9 and
        // the big one at y 15, seven more hide only the small one, and ten more hide the big one.
        Play.Start("frames 20", "UI_HUDCombat.Do_CenterMassage_Up Big news", "UI_HUDCombat.Do_CenterMassage_Up_Small Small news", "frames 15");
        Assert.Equal("Small news", Play.Get("UI_HUDCombat.Centermassage_Up_Small"));
        Assert.Equal("(0.0, 9.0, 0.0)", Play.Get("UI_HUDCombat.Centermassage_Up_Small.transform.localPosition"));
        Assert.Equal("(0.0, 15.0, 0.0)", Play.Get("UI_HUDCombat.Centermassage_Up.transform.localPosition"));

        Play.Do("frames 7");
        Assert.Equal("False", Play.Get("UI_HUDCombat.Centermassage_Up_Small.gameObject"));
        Assert.Equal("True", Play.Get("UI_HUDCombat.Centermassage_Up.gameObject"));
        Play.Do("frames 10");
        Assert.Equal("False", Play.Get("UI_HUDCombat.Centermassage_Up.gameObject"));
    }

    [Fact]
    public void Night_in_combat_shows_the_normal_message_in_red_for_five_seconds()
    {
        // DayNightLeaveTime is cut to 0.05 so night arrives within the next forty frames.
        Play.Start("frames 20", "UI_HUDCombat.Do_PlayDirect", "frames 20", "DefenceMode.DayNightLeaveTime = 0.05", "frames 40");
        Assert.Equal("Night is Coming.. Zombie will be stronger", Play.Get("UI_HUDCombat.CenterMassage_Normal"));
        Assert.Equal(Color.red, UI_HUDCombat.Instance.CenterMassage_Normal.color);
        Assert.Equal("True", Play.Get("UI_HUDCombat.CenterMassage_Normal.gameObject"));
        Play.Do("frames 15");
        Assert.Equal("False", Play.Get("UI_HUDCombat.CenterMassage_Normal.gameObject"));
    }

    [Fact]
    public void Quit_in_the_lobby_asks_and_quits_the_app()
    {
        // Quit is reset after the quit button, so the check below sees only the quit caused by the
        // app-quit button.
        Play.Start("frames 20", "UI_HUDCombat.Button_Quit", "EngineHost.Quit = false");
        Assert.Equal("True|False", Play.Get("UI_HUDCombat.AppQuit", "UI_HUDCombat.GameQuit"));
        Assert.Contains("Application.Quit", Play.Log("UI_HUDCombat.Button_AppQuit"));
        Assert.True(EngineHost.Quit);
    }

    [Fact]
    public void Other_game_opens_its_store_and_its_pop_up()
    {
        Play.Start("frames 20");
        // Play.Log captures the OpenURL call, so the store link is checked without leaving the
        // run.
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.ZenvoLin.Clicker", Play.Log("OtherGame.Go_RaisingHeroes"));
        Play.Do("OtherGame.Open_OtherGame_PopUp");
        Assert.Equal("True", Play.Get("OtherGame.OtherGame_PopUp"));
    }

    [Fact]
    public void An_empty_or_markup_only_submit_sends_nothing_and_keeps_focus()
    {
        // Submitting with empty input, then with markup only, adds no line: the list keeps its two
        // start lines and the input keeps focus.
        Play.Start("frames 20", "UI_HUDCombat.mInput.isSelected = true", "UI_HUDCombat.OnSubmit", "UI_HUDCombat.mInput = [ff0000][b]", "UI_HUDCombat.OnSubmit");
        Assert.Equal(2, UI_HUDCombat.Instance.TextList.lines.Count);
        Assert.Equal("True", Play.Get("UI_HUDCombat.mInput.isSelected"));
    }

    [Theory]
    [InlineData(null, "Enter defece mode", false)]
    [InlineData("teambattle", "Enter teambattle", true)]
    [InlineData("zombie", "Enter zombie mode", true)]
    public void In_a_room_the_mode_is_told_and_quit_asks_to_leave_with_an_ad_for_a_non_master(string otherRoom, string enter, bool ad)
    {
        // With no room given the run starts as usual; otherwise a server room of that mode is
        // added first, and this player is then not the master client, which decides the ad.
        Play.Start(otherRoom == null ? "frames 1" : "PhotonServer.AddRoom " + otherRoom + " 8 1", "frames 20");
        Assert.Contains("\n[00ff00]" + enter, Play.Get("UI_HUDCombat.TextList"));
        Assert.Equal(ad, !PhotonNetwork.isMasterClient);

        // Quitting in combat opens the game quit dialog, not the app one, and only a non-master's
        // quit requests an interstitial ad.
        string said = Play.Log("UI_HUDCombat.Do_PlayDirect", "frames 5", "UI_HUDCombat.Button_Quit");
        Assert.Equal(ad, said.Contains("Interstitial ad requested"));
        Assert.Equal("True|False", Play.Get("UI_HUDCombat.GameQuit", "UI_HUDCombat.AppQuit"));
    }
}
