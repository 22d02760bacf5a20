/*
 * Drives defence mode through Play command strings and checks the values Play.Get prints, joined
 * by "|" when several paths are read. Each test starts on a fresh save folder and server, runs
 * 'frames 20' and the Combat command, then alternates frame steps with assertions, so frame counts
 * decide when each check lands. A few tests set or read DefenceMode, Monster or PlayerController_Z
 * instances directly.
 */
using UnityEngine;
using Xunit;

public class DefenceTests
{
    const string Combat = "UI_HUDCombat.Do_PlayDirect";

    [Fact]
    public void Night_darkens_day_counts_and_day_11_clears_the_match()
    {
        // Short day and night times let the following frame steps reach night and then dawn.
        Play.Start("DefenceMode.DayTime = 6", "DefenceMode.NightTime = 6", "frames 20", Combat, "frames 62");
        Assert.True(SoundManager.Instance.Night.isPlaying);
        // Setting dayz to 10 during the night makes the coming dawn day 11, which the last check
        // expects to end in Game Clear.
        Play.Do("frames 45", "DefenceMode.dayz = 10");
        Assert.Equal("0", Play.Get("Directional Light.intensity"));
        Assert.Equal("30", Play.Get("Main Camera.farClipPlane"));
        Assert.Equal("True", Play.Get("PlayerController_Z.PointLight_Character"));
        Play.Do("frames 25");
        Assert.Equal("The Sun is Raising..", Play.Get("UI_HUDCombat.CenterMassage_Normal"));
        Play.Do("frames 35");
        Assert.Equal("11", Play.Get("DefenceMode.Dayz_T"));
        Assert.Equal("1", Play.Get("RenderSettings.reflectionIntensity"));
        Assert.Equal("1000", Play.Get("Main Camera.farClipPlane"));
        Assert.Equal("False", Play.Get("PlayerController_Z.PointLight_Weapon"));
        Assert.Equal("Game Clear", Play.Get("UI_HUDCombat.Top_GameOver_T"));
    }

    [Fact]
    public void Monsters_attack_the_tent_and_the_player()
    {
        Play.Start("frames 20", Combat, "frames 130");
        Assert.Equal("80", Play.Get("UI_HUDCombat.HPTEXT"));
        Assert.Equal("True", Play.Get("UI_HUDCombat.DamagedDirection_Ob"));
        Play.Do("frames 25");
        // Once the player is dead Monster_2 drops its target, and tent HP text differing from 300
        // shows the tent was hit too.
        Assert.Equal("True", Play.Get("PlayerController_Z.Dead"));
        Assert.Equal("null", Play.Get("Monster_2.Player_Ob"));
        Assert.NotEqual("300", Play.Get("DefenceMode.TentHP_T"));
        Play.Do("DefenceMode.TentHP = 3", "frames 30");
        Assert.Equal("Game Over", Play.Get("UI_HUDCombat.Top_GameOver_T"));
    }

    [Fact]
    public void A_shot_reddens_and_hurts_a_monster_a_head_shot_kills_it()
    {
        const string Colors = "Monster_0.Character_Model.block.colors";
        // The 'key r' to 'up r' press is the shot; Monster_0 at 25 HP loses 10 to a body hit,
        // hence the expected 15.
        Play.Start("frames 20", Combat, "frames 2", "Monster_0.CurHP = 25", "Monster_0.Alive = true", "Monster_0.transform.position = 0,0,-4",
            "key r", "frames 5", "up r");
        Assert.Equal("15|[FF1A1A]HIT", Play.Get("Monster_0.CurHP", "UI_HUDCombat.Hit_Text_T"));
        Assert.Contains("[_Color, RGBA(1.000, 0.000, 0.000", Play.Get(Colors));
        Play.Do("frames 5");
        Assert.DoesNotContain("RGBA(1.000, 0.000, 0.000", Play.Get(Colors));
        // At y -0.3 the same shot hits the head for 20, so 15 becomes -5 and the hit text switches
        // to the other colour markup.
        Play.Do("Monster_0.transform.position = 0,-0.3,-4", "key r", "frames 5", "up r");
        Assert.Equal("-5|[FFE016]HIT", Play.Get("Monster_0.CurHP", "UI_HUDCombat.Hit_Text_T"));
        Play.Do("frames 1");
        Assert.Equal("True|False|True", Play.Get("UI_HUDCombat.Dead", "Monster_0.Alive", "SoundManager.ZombieDead_Sound.isPlaying"));
        Play.Do("frames 20");
        Assert.Equal("False", Play.Get("Monster_0.BoxCollider"));
    }

    [Fact]
    public void A_monster_comes_back_alive_after_the_respawn_time()
    {
        // With RespawnTime 10, a monster zeroed in combat is expected alive again with collider on
        // and 100 HP after 105 frames.
        Play.Start("DefenceMode.RespawnTime = 10", "frames 20", Combat, "frames 3", "Monster_0.CurHP = 0", "frames 105");
        Assert.Equal("True|True|100", Play.Get("Monster_0.Alive", "Monster_0.BoxCollider", "Monster_0.CurHP"));
        Play.Do("frames 25");
        Assert.Equal("True|True", Play.Get("Monster_0.Alive", "Monster_0.CharacterPreFabs"));
    }

    [Fact]
    public void Another_players_character_is_a_monsters_target()
    {
        // The local player is sent to 0,1,-40 so the added blue-team character at 14,1,14 becomes
        // Monster_0's target; the local HP then stays 100 while the monster attacks.
        Play.Start("frames 20", Combat, "frames 3", "PhotonServer.AddPlayer Bob", "frames 2", "Bob.PV.owner.SetTeam blue",
            "PlayerController_Z.transform.position = 0,1,-40", "frames 55", "Bob.transform.position = 14,1,14", "frames 3");
        Assert.Equal("Team A|Bob", Play.Get("Bob.tag", "Monster_0.Player_Ob.name"));
        Play.Do("frames 10");
        Assert.Equal("attack|100", Play.Get("Monster_0.monsterstate", "PlayerController_Z.CurHP"));
    }

    [Fact]
    public void The_outline_option_shows_at_once_in_combat()
    {
        // OutLine_On changes the _Outline float on the next frame: 0.005 when true, 0.002 when
        // false.
        Play.Start("frames 20", Combat, "frames 5", "ES2.Save true OutLine_On", "frames 1");
        Assert.Equal("[_Outline, 0.005]", Play.Get("Monster_0.Character_Model.block.floats"));
        Play.Do("ES2.Save false OutLine_On", "frames 1");
        Assert.Equal("[_Outline, 0.002]", Play.Get("Monster_0.Character_Model.block.floats"));
    }

    [Fact]
    public void Falling_onto_the_dead_floor_kills()
    {
        Play.Start("frames 20", Combat, "frames 5", "PlayerController_Z.transform.position = (0,-20,0)", "frames 1");
        Assert.Equal("True", Play.Get("PlayerController_Z.Dead"));
        Assert.Equal("True", Play.Get("UI_HUDCombat.DeadDisplay"));
        Play.Do("frames 31");
        Assert.Equal("100", Play.Get("PlayerController_Z.CurHP"));
        Assert.Equal("(0.0, 1.0, -8.0)", Play.Get("PlayerController_Z.transform.position"));
    }

    [Theory]
    [InlineData("Equip_1", "False", 10)]
    [InlineData("Equip_1", "True", 20)]
    [InlineData("Equip_4", "False", 40)]
    [InlineData("Equip_4", "True", 80)]
    public void Head_shot_doubles_defence_weapon_quadruples(string slot, string head, int lost)
    {
        // Expected loss for OnDamage 10: body 10, head 20, and Equip_4 quadruples both to 40 and
        // 80.
        Play.Start("DefenceMode.RespawnTime = 0", "frames 20", Combat, "frames 3", "UI_HUDCombat." + slot, "Monster_0.OnDamage " + head + " 10");
        Assert.Equal(100 - lost, DefenceMode.Instance.Monsters[0].CurHP);
    }

    [Fact]
    public void The_AI_chooses_its_state_from_player_tent_and_HP()
    {
        Play.Start("DefenceMode.RespawnTime = 100", "frames 20", Combat, "frames 3");
        Monster m = DefenceMode.Instance.Monsters[0];
        GameObject player = PlayerController_Z.Instance.gameObject;
        // Sets Monster_0's position, target and HP, then returns its state printed two frames
        // later.
        string State(Vector3 at, GameObject target, int hp)
        {
            m.transform.position = at;
            m.Player_Ob = target;
            m.CurHP = hp;
            return Play.Do("frames 2", "? Monster_0.monsterstate");
        }
        // With the player at (10,1,10), a target about 5 units away gives trace, about 1.4 units
        // gives attack, no target near (2,0,0) gives attack_des, and a dead player sends the
        // monster idle and clears its target.
        player.transform.position = new Vector3(10, 1, 10);
        Assert.Equal("idle", State(new Vector3(20, 0, 20), null, 100));
        Assert.Equal("trace", State(new Vector3(15, 0, 10), player, 100));
        Assert.Equal("attack", State(new Vector3(11, 0, 10), player, 100));
        Assert.Equal("attack_des", State(new Vector3(2, 0, 0), null, 100));
        Assert.Equal("dead", State(new Vector3(11, 0, 10), player, 0));
        PlayerController_Z.Instance.Dead = true;
        Assert.Equal("idle", State(new Vector3(11, 0, 10), player, 100));
        Assert.Null(m.Player_Ob);
    }

    [Fact]
    public void HP_stops_at_zero_for_the_player_and_the_tent()
    {
        // Hits larger than the HP left, 10 on 5 for the player and 5 on 3 for the tent, must stop
        // at 0 rather than go negative.
        Play.Start("frames 20", Combat, "frames 3", "PlayerController_Z.CurHP = 5", "DefenceMode.TentHP = 3", "DefenceMode.Damaged_fromMonster 5");
        PlayerController_Z.Instance.Damaged_fromMonster(DefenceMode.Instance.Monsters[0].transform, 10);
        Assert.Equal("0", Play.Get("PlayerController_Z.CurHP"));
        Assert.Equal("0", Play.Get("UI_HUDCombat.HPTEXT"));
        Assert.Equal("0", Play.Get("DefenceMode.TentHP_T"));
    }
}
