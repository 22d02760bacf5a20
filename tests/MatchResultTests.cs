/*
 * Plays matches to their end and checks the local team tag, result texts and the gold paid into
 * the ES2 save. Join builds a room of a mode with a second player on a chosen team before combat
 * starts, and Zombie adds a two-person count and a random seed that decides who turns first. Room
 * state is pushed with SetRoomProperty through the S prefix and read back with the R, H and P
 * prefixes.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class MatchResultTests
{
    const string R = "Room_Property.", H = "UI_HUDCombat.", P = "PlayerController_Z.", S = "PhotonServer.SetRoomProperty ";
    /// <summary>
    /// Nine "True" values joined with ", ", the printed form expected for a nine-element list such
    /// as Zombie_UIButton.
    /// </summary>
    static readonly string All = string.Join(", ", Enumerable.Repeat("True", 9));

    // A room of the mode, Bob in it on his team, then combat.
    static void Join(string join, PunTeams.Team bob, PunTeams.Team mine = PunTeams.Team.none)
    {
        // Both team assignments happen before Do_PlayDirect, so combat starts with them in place.
        Play.Start("frames 20", H + join, "frames 30");
        PhotonServer.AddPlayer("Bob").SetTeam(bob);
        PhotonNetwork.player.SetTeam(mine);
        Play.Do(H + "Do_PlayDirect", "frames 2");
    }

    // Bob counts as a human; seed 1 makes me the first zombie, seed 2 Bob.
    static string Zombie(int seed)
    {
        Join("Join_HvsZ_Room", PunTeams.Team.none);
        // r_peoplecount 2 counts both players as humans before Random.InitState sets who is
        // turned; the log is returned so a test can look for the RPC.
        return Play.Log(S + "r_peoplecount 2", "Random.InitState " + seed, "frames 110");
    }

    [Fact]
    public void Team_battle_counts_a_death_ends_at_ten_and_ranks_the_score()
    {
        Play.Start("frames 20");
        PhotonServer.AddRoom("teambattle", 8, 1);
        Play.Do(H + "Join_HvsH_Room", "frames 30");
        PhotonServer.AddPlayer("Bob").SetTeam(PunTeams.Team.red);
        PhotonNetwork.playerList.First(p => p.NickName == "Player_1").SetTeam(PunTeams.Team.red);
        // With r_redteamkill at 8, the local player's death raises it to 9, shown as
        // Score_Bteam_InHUD, and p_dead to 1, while the match goes on.
        Play.Do(H + "Do_PlayDirect", "frames 2", "PhotonServer.SetPlayerProperty Bob p_kill 3",
            "PhotonServer.SetPlayerProperty Player_1 p_kill 1", S + "r_redteamkill 8", P + "Dead_fromMonster", "frames 1");
        Assert.Equal("False|Team A|9|9|False", Play.Get(R + "isMaster", P + "PlayerTag", R + "r_redteamkill", H + "Score_Bteam_InHUD", R + "GameEnd_Did"));
        Assert.Equal(1, PhotonNetwork.player.CustomProperties["p_dead"]);

        // At 10 the result is DEFEAT with 30 coins; after 50 more frames an interstitial ad is
        // requested and the score popup lists names and kills in eight slots.
        Play.Do(S + "r_redteamkill 10", "frames 1");
        Assert.Equal("DEFEAT|Reward Coin : 30", Play.Get(H + "RedText", H + "Reward_GameOver_T"));
        Assert.Equal(30, ES2.Load<int>("Gold"));

        Assert.Contains("Interstitial ad requested", Play.Log("frames 50"));
        Assert.Equal("True|Bob, Player_1, , , , , , |3, 1, , , , , , ", Play.Get(H + "PopUp_Score", H + "Name_Bteam", H + "Kill_Bteam"));
    }

    [Fact]
    public void Zombie_turns_the_dead_human_and_ends_when_none_is_left()
    {
        Assert.Contains("RPC TurnZombie to Bob", Zombie(2));
        // With one human and one zombie left, the local death tags the player Team B and leaves 0
        // humans and 2 zombies, ending in Zombie Win with 100 coins.
        Play.Do(S + "r_peoplecount 1", S + "r_zombiecount 1", "frames 1", P + "Dead_fromMonster", "frames 1");
        Assert.Equal("Team B|0|2|" + All + "|Zombie Win|Reward Coin : 100", Play.Get(P + "PlayerTag", R + "r_peoplecount",
            R + "r_zombiecount", H + "Zombie_UIButton", H + "RedText", H + "Bottom_GameOver_T"));
        Assert.Equal(100, ES2.Load<int>("Gold"));

        Room room = PhotonNetwork.room;
        Assert.Equal("True", Play.Do("frames 50", "? " + H + "GameOver_Ob"));
        Play.Do(H + "Confirm_GameOver", "frames 30");
        Assert.True(!room.IsOpen && room != PhotonNetwork.room);
        Assert.EndsWith("OnJoinedRoom", Play.Get("UI_OutGame.ServerLog"));
    }

    [Fact]
    public void Zombieio_turns_everyone_and_ranks_the_list_every_second()
    {
        Play.Start("frames 20", H + "Open_FindRoomWindow", "frames 5", H + "Join_ZvsZ_Room", "frames 30", H + "Do_PlayDirect", "frames 2",
            "PhotonServer.AddPlayer Bob", "PhotonServer.SetPlayerProperty Bob p_exp 5", "frames 10");
        string me = PhotonNetwork.playerName;
        // The zombieio list ranks by p_exp and marks the local line; once the other player's p_exp
        // drops to 0 the order flips within 10 frames.
        Assert.Equal("#1. Bob (5)\n[7AFF7B]#2. " + me + " (1)", Play.Get(H + "UserList_Sort_T"));
        Play.Do("PhotonServer.SetPlayerProperty Bob p_exp 0", "frames 10");
        Assert.Equal("[7AFF7B]#1. " + me + " (1)\n#2. Bob (0)", Play.Get(H + "UserList_Sort_T"));

        Play.Do("frames 100");
        // After 100 more frames combat is on, the local tag is None and the Zombie_b animator flag
        // is set.
        Assert.Equal("True|None|" + All + "|" + All.Replace("True", "False"), Play.Get(R + "r_oncombat", P + "PlayerTag", H + "Zombie_UIButton", H + "Human_UIButton"));
        Assert.True(PlayerController_Z.Instance.Animator.GetBool("Zombie_b"));
    }

    [Theory]
    [InlineData(PunTeams.Team.red, "r_blueteamkill", "Team A|VITORY", 100)]
    [InlineData(PunTeams.Team.red, "r_redteamkill", "Team A|DEFEAT", 30)]
    [InlineData(PunTeams.Team.blue, "r_redteamkill", "Team B|VITORY", 100)]
    [InlineData(PunTeams.Team.blue, "r_blueteamkill", "Team B|DEFEAT", 30)]
    public void Team_battle_winner_and_rewards(PunTeams.Team bob, string kills, string result, int coins)
    {
        // A team kill count reaching 10 ends the match; across the four cases the winner gets 100
        // coins and the loser 30.
        Join("Join_HvsH_Room", bob);
        Play.Do(S + kills + " 10", "frames 1");
        Assert.Equal(result + "|Reward Coin : " + coins, Play.Get(P + "PlayerTag", H + "RedText", H + "Reward_GameOver_T"));
        Assert.Equal(coins, ES2.Load<int>("Gold"));
    }

    [Theory]
    [InlineData(1, "r_peoplecount 0", "Team B|Zombie Win", 100)]
    [InlineData(2, "r_peoplecount 0", "Team A|Zombie Win", 30)]
    [InlineData(1, "frames 3000", "Team B|Human Win", 30)]
    [InlineData(2, "frames 3000", "Team A|Human Win", 100)]
    public void Zombie_winner_and_rewards(int seed, string end, string result, int coins)
    {
        Zombie(seed);
        // Seed 1 makes the local player the zombie, Team B; no humans left gives Zombie Win, 3000
        // frames gives Human Win, and the winning side gets 100 coins, the other 30.
        Play.Do(end.StartsWith("r_") ? S + end : end, "frames 1");
        Assert.Equal(result + "|Reward Coin : " + coins, Play.Get(P + "PlayerTag", H + "RedText", H + "Bottom_GameOver_T"));
        Assert.Equal(coins, ES2.Load<int>("Gold"));
    }

    // Even sizes: I keep my team; with none, Team A.
    [Theory]
    [InlineData(PunTeams.Team.none, PunTeams.Team.none, "Team A")]
    [InlineData(PunTeams.Team.blue, PunTeams.Team.red, "Team B")]
    [InlineData(PunTeams.Team.red, PunTeams.Team.blue, "Team A")]
    public void Team_battle_tie_in_team_sizes(PunTeams.Team bob, PunTeams.Team mine, string tag)
    {
        Join("Join_HvsH_Room", bob, mine);
        Assert.Equal(tag, Play.Get(P + "PlayerTag"));
    }
}
