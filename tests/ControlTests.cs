/*
 * Drives the player controller and the combat HUD with scripted key, touch and stick input, then
 * checks position, facing, speed, zoom, crosshair size and weapon slots. Combat starts a run,
 * enters combat directly and steps two frames before the given steps, so every combat test begins
 * from the same state. Numbers read back as strings are parsed with the invariant culture and
 * rounded to three places so float noise does not break exact compares.
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

public class ControlTests
{
    /// <summary>
    /// Path prefixes for the player controller and the HUD, joined to member names in every Play
    /// step.
    /// </summary>
    const string P = "PlayerController_Z.", H = "UI_HUDCombat.";

    static void Combat(params string[] lines)
    {
        Play.Start("frames 20", H + "Do_PlayDirect", "frames 2");
        Play.Do(lines);
    }

    /// <summary>
    /// Rounding to three decimals turns, for example, 4.4999998 into 4.5.
    /// </summary>
    static float Number(string path) => (float)Math.Round(float.Parse(Play.Get(path), CultureInfo.InvariantCulture), 3);

    static float Aim() => Number(H + "AimSize");

    [Fact]
    public void Keys_move_and_lift_while_viewing()
    {
        Play.Start("frames 20", H + "EnterRoom", "frames 2");
        float z = Number(P + "transform.position.z");
        Play.Do("key w", "frames 5", "up w");
        // Five frames of W advance z by 4.5; F then lifts the player to y 2.5 with speed code 4.5.
        Assert.Equal(z + 4.5f, Number(P + "transform.position.z"));
        Play.Do("key f", "frames 5", "up f");
        Assert.Equal("4.5", Play.Get(P + "Speed_Int"));
        Assert.Equal(2.5f, Number(P + "transform.position.y"));
    }

    [Fact]
    public void A_drag_on_the_rotation_area_turns()
    {
        // A drag of 100 pixels right and 20 up turns yaw by 20 and pitches the camera by 4, a
        // fifth of the pixel move in each case, and clearing all touches keeps the yaw.
        Combat("touch 1500 500 Began", "frames 1", "touch 1600 480 Moved", "frames 1");
        Assert.Equal("20", Play.Get(P + "transform.eulerAngles.y"));
        Assert.Equal(4, Number(P + "MainCamera.transform.localEulerAngles.x"));
        Play.Do("touch", "frames 3");
        Assert.Equal("20", Play.Get(P + "transform.eulerAngles.y"));

        // A finger on the stick lifts first: the rotation finger keeps turning.
        Play.Do("touch 200 500 Began 0", "frames 1", "touch 200 500 Stationary 0 1500 500 Began 1", "frames 1",
            "touch 200 500 Ended 0 1500 500 Stationary 1", "frames 1", "touch 1600 480 Moved 1", "frames 1");
        // The second drag adds another 20, giving 40.
        Assert.Equal(40, Number(P + "transform.eulerAngles.y"));
    }

    [Fact]
    public void Walking_follows_the_facing()
    {
        // A 450-pixel drag turns to 90, so W then moves along x, ending at (4.5, 1, -8).
        Combat("touch 1000 500 Began", "frames 1", "touch 1450 500 Moved", "frames 1", "touch", "key w", "frames 5", "up w");
        Assert.Equal("90|(4.5, 1.0, -8.0)", Play.Get(P + "transform.eulerAngles.y", P + "transform.position"));
    }

    [Fact]
    public void A_number_key_equips_the_saved_weapon()
    {
        Play.Start("frames 20");
        // Equip_2 is saved after start, so key 2 must read the saved slot when pressed; switching
        // weapons also leaves the scope, back to field of view 60.
        ES2.Save(9, "Equip_2");
        Play.Do(H + "Do_PlayDirect", "frames 2", H + "ZoomInOut", "frames 30", "key 2", "frames 1");
        Assert.Equal("9|2", Play.Get(P + "EquipedWeapon", P + "WeaponType_int"));
        Assert.Equal("False, True, False, False|60", Play.Get(H + "WeaponSlot", P + "MainCamera.fieldOfView"));
        Assert.Equal("Weapon_9|64", Play.Get("WeaponSlot_Image_1.spriteName", "WeaponSlot_Image_1.height"));
    }

    [Fact]
    public void Combat_shows_the_crosshair_and_zoom_steps_to_the_scope_and_back()
    {
        Combat();
        Assert.Equal("True|True", Play.Get(H + "RoundAim", H + "Point"));
        Play.Do(H + "ZoomInOut", "frames 30");
        Assert.Equal("10", Play.Get(P + "MainCamera.fieldOfView"));
        Assert.Equal("True|False", Play.Get(H + "Scope", H + "RoundAim"));
        Play.Do(H + "ZoomInOut", "frames 30");
        Assert.Equal("60", Play.Get(P + "MainCamera.fieldOfView"));
        Assert.Equal("False|True", Play.Get(H + "Scope", H + "RoundAim"));

        // Toggled back, or a weapon changed, while it still steps in: it stays out.
        foreach (string stop in new[] { H + "ZoomInOut", H + "Equip_1" })
        {
            Play.Do(H + "ZoomInOut", "frames 3", stop, "frames 30");
            Assert.Equal("False|60|False", Play.Get(H + "Zoom_b", P + "MainCamera.fieldOfView", H + "Scope"));
        }
    }

    [Fact]
    public void Holding_attack_plays_the_clip_events()
    {
        // Aim size reads 12 two frames into the attack and 6 two frames later, once the clip
        // readies its impact; two more frames end the attack, release brings it to 0, and
        // Press_Attack starts it again at 12.
        Combat("key r", "frames 2");
        Assert.Equal(12, Aim());
        Play.Do("frames 2");
        Assert.Equal(6, Aim());
        CharacterSettingManager manager = PlayerController_Z.Instance.Model.GetComponent<CharacterSettingManager>();
        Assert.True(manager.ImpackReady);
        Play.Do("frames 2");
        Assert.True(manager.AttackEnd_b);
        Assert.Equal("True", Play.Get("Model.AttackEnd_b"));
        Play.Do("up r", "frames 4");
        Assert.Equal(0, Aim());
        Play.Do(H + "Press_Attack", "frames 2");
        Assert.Equal(12, Aim());
    }

    [Fact]
    public void Space_or_the_button_jumps_once()
    {
        // The held flag is cleared after one frame, and the button pressed ten frames later leaves
        // the position at (0, 1.4, -8) as before.
        Combat("key space", "frames 1", "up space");
        Assert.Equal("False|(0.0, 1.4, -8.0)", Play.Get(H + "JumpButtonDown", P + "transform.position"));
        Play.Do("frames 10", H + "Button_Jump", "frames 1");
        Assert.Equal("False|(0.0, 1.4, -8.0)", Play.Get(H + "JumpButtonDown", P + "transform.position"));
    }

    /// <summary>
    /// Each row holds input steps split on a bar, the expected speed code and the run vector. Stick
    /// (30, 40) has length 50, so direction (0.6, 0.8) times 9 gives (5.4, 7.2); a more sideways
    /// stick drops the code to 7.5 and a backward one to 4.5, while RunSpeedSetting 2 doubles the
    /// vector but not the code.
    /// </summary>
    [Theory]
    [InlineData("key w", "9", "(0.0, 0.0, 9.0)")]
    [InlineData("key a|key s", "9", "(-9.0, 0.0, 0.0)")]
    [InlineData("key s", "6", "(0.0, 0.0, -6.0)")]
    [InlineData("stick 30,40,0", "9", "(5.4, 0.0, 7.2)")]
    [InlineData("stick 40,30,0", "7.5", "(6.0, 0.0, 4.5)")]
    [InlineData("stick 30,-40,0", "4.5", "(2.7, 0.0, -3.6)")]
    [InlineData("stick 0,50,0|" + P + "RunSpeedSetting = 2", "9", "(0.0, 0.0, 18.0)")]
    public void Speed_codes(string input, string speed, string run)
    {
        // The stick shorthand becomes a Press_Move step plus a Stick.localPosition assignment
        // before splitting.
        Combat(input.Replace("stick ", H + "Press_Move|" + H + "Stick.localPosition = ").Split('|'));
        Play.Do("frames 1");
        Assert.Equal(speed + "|" + run, Play.Get(P + "Speed_Int", P + "RunVector"));
    }

    [Fact]
    public void The_crosshair_stays_within_0_and_40()
    {
        Combat("key r");
        float most = 0;
        // Sixty frames of held attack must push the aim size up to 40 and no further.
        for (int i = 0; i < 60; i++)
        {
            Play.Do("frames 1");
            most = Math.Max(most, Aim());
        }
        Assert.Equal(40, most);
        Play.Do("up r", "frames 2");
        float open = Aim();
        // One impact event takes 12 off the current size, and five frames bring it back to 0 with
        // the top arm at y 8.
        Play.Do("Model.Impack 0");
        Assert.Equal(open - 12, Aim());
        Play.Do("frames 5");
        Assert.Equal(0, Aim());
        Assert.Equal("(0.0, 8.0, 0.0)", Play.Get(H + "CrossAim_Up.localPosition"));
    }

    [Fact]
    public void The_lowest_number_key_wins()
    {
        Play.Start("frames 20");
        ES2.Save(5, "Equip_2");
        ES2.Save(3, "Equip_3");
        // Keys 4, 3 and 2 go down in the same frame and slot 2 wins; once 2 is lifted, slot 3
        // takes over.
        Play.Do(H + "Do_PlayDirect", "frames 2", "key 4", "key 3", "key 2", "frames 1");
        Assert.Equal("5|False, True, False, False", Play.Get(P + "EquipedWeapon", H + "WeaponSlot"));
        Play.Do("up 2", "frames 1");
        Assert.Equal("3|False, False, True, False", Play.Get(P + "EquipedWeapon", H + "WeaponSlot"));
    }
}
