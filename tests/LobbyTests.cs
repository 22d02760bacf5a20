/*
 * Checks lobby features whose results land in the ES2 save: coupons, a dated prompt with a gold
 * reward, the character inventory and the level-up popup. Each test starts on a fresh save folder
 * through Play.Start, so saved values begin empty; one test uses Play.Begin to restart on the same
 * folder and show the popup does not repeat.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class LobbyTests
{
    [Fact]
    public void A_coupon_gives_its_rewards_and_shows_them()
    {
        Play.Start("frames 2", "Coupon.Show_CouponInputPopUp");
        Assert.Equal("True", Play.Get("Coupon.CouponInput_Pop"));
        // SURVIVOR pays 2000 gold, 100 cash and ownership of character 5; the third slot shows an
        // icon instead of an amount, and the code is then marked used in the save.
        Play.Do("Coupon.CouponCodeTextUI = SURVIVOR", "Coupon.Check_Coupon");
        Assert.Equal(2000, ES2.Load<int>("Gold"));
        Assert.Equal(100, ES2.Load<int>("Cash"));
        Assert.True(ES2.Load<bool>("Human_Own_5"));
        Assert.Equal("2000|100|", Play.Get("Coupon.Reward_1_Amount_T", "Coupon.Reward_2_Amount_T", "Coupon.Reward_3_Amount_T"));
        Assert.Equal("Character_5", Play.Get("Coupon.Reward_3_Amount_Ob.spriteName"));
        Assert.Equal("True", Play.Get("Coupon.CouponReward_Display"));
        Assert.True(ES2.Load<bool>("CouponCode_SURVIVOR"));
    }

    [Fact]
    public void The_review_prompt_comes_on_a_later_date_and_pays_its_reward()
    {
        // A first check shows nothing and stores today's date for the next comparison.
        Play.Start("frames 2", "Review.Check_Review");
        Assert.Equal("False", Play.Get("Review.Review_Window"));
        Assert.Equal(DateTime.Today, DateTime.Parse(ES2.Load<string>("didReviewTimeDay")));

        // The same day number a month ago.
        ES2.Save(DateTime.Today.AddMonths(-1).ToString("yyyy-MM-dd"), "didReviewTimeDay");
        // With the stored date moved a month back, the same check now opens the prompt and the
        // background button.
        Play.Do("Review.Check_Review");
        Assert.Equal("True", Play.Get("Review.Review_Window"));
        Assert.Equal("True", Play.Get("ModuleMaster.BackGroundButton"));

        // Going on from the prompt swaps to the reward window, and taking the reward saves a flag
        // and 100 gold.
        Play.Do("Review.Go_Review");
        Assert.Equal("False", Play.Get("Review.Review_Window"));
        Assert.Equal("True", Play.Get("Review.Reward_Window"));
        Play.Do("Review.Get_Reward");
        Assert.True(ES2.Load<bool>("GoReview"));
        Assert.Equal(100, ES2.Load<int>("Gold"));
        Assert.Equal("False", Play.Get("Review.Reward_Window"));

        // The same date again: no prompt.
        Play.Do("Review.Check_Review");
        Assert.Equal("False", Play.Get("Review.Review_Window"));
    }

    [Fact]
    public void Choosing_a_zombie_in_the_inventory_saves_and_shows_it()
    {
        // With Zombie chosen, selecting icon 2 after icon 1 saves SelectZombie as 2, leaves
        // SelectHuman unsaved and moves the selection mark; the info lock shows until Human_Own_2
        // is saved.
        Play.Start("frames 2", "UI_OutGame.Human_b = Zombie", "CharacterInven_Icon_1.Select_Human", "CharacterInven_Icon_2.Select_Human");
        Assert.Equal(2, ES2.Load<int>("SelectZombie"));
        Assert.False(ES2.Exists("SelectHuman"));
        Assert.Equal("False", Play.Get("CharacterInven_Icon_1.Select"));
        Assert.Equal("True", Play.Get("CharacterInven_Icon_2.Select"));
        Assert.Equal("Character_2", Play.Get("UI_OutGame.HumanInfo_Image.spriteName"));
        Assert.Equal("True", Play.Get("UI_OutGame.HumanInfo_Lock"));
        ES2.Save(true, "Human_Own_2");
        Play.Do("CharacterInven_Icon_2.Select_Human");
        Assert.Equal("False", Play.Get("UI_OutGame.HumanInfo_Lock"));
    }

    [Fact]
    public void A_level_up_pays_and_pops_up_once()
    {
        Play.Start("frames 2");
        // A level going from 1 to 3 pays 200 gold once; after a restart on the same save the check
        // shows no popup and the gold stays 200.
        ES2.Save(3, "PlayerLevel");
        ES2.Save(1, "PlayerLevel_Before");
        Play.Do("ConditionPopUp.Check_ConditionPop_1");
        Assert.Equal("True", Play.Get("ConditionPopUp.PopUpWindow_ConditionEvent"));
        Assert.Equal(200, ES2.Load<int>("Gold"));
        Play.Do("ConditionPopUp.Close_Window");
        Assert.Equal("False", Play.Get("ConditionPopUp.PopUpWindow_ConditionEvent"));

        Play.Begin("frames 2", "ConditionPopUp.Check_ConditionPop_1");
        Assert.Equal("False", Play.Get("ConditionPopUp.PopUpWindow_ConditionEvent"));
        Assert.Equal(200, ES2.Load<int>("Gold"));
    }

    [Fact]
    public void The_coupon_table_reads_whole_numbers_as_int_and_empty_cells_as_empty_text()
    {
        Play.Start();
        // Row values keep their types: 1000 comes back as an int, blank cells as empty strings.
        Dictionary<string, object> row = Coupon.Instance.CouponCSV.Find(r => (string)r["Code"] == "ZOMBIEGOLD");
        Assert.Equal("Gold", row["Reward_1_Name"]);
        Assert.Equal(1000, row["Reward_1_Amount"]);
        Assert.Equal("", row["Reward_2_Name"]);
        Assert.Equal("", row["Reward_3_Amount"]);
    }

    [Fact]
    public void An_empty_reward_hides_its_slot_and_a_code_works_once()
    {
        // SURVIVOR then ZOMBIEGOLD gives 2000 plus 1000 gold, and ZOMBIEGOLD's empty second and
        // third rewards hide their slots.
        Play.Start("frames 2", "Coupon.CouponCodeTextUI = SURVIVOR", "Coupon.Check_Coupon", "Coupon.CouponCodeTextUI = ZOMBIEGOLD", "Coupon.Check_Coupon");
        Assert.Equal("True|False|False", Play.Get("Coupon.Reward_1_Amount_Ob", "Coupon.Reward_2_Amount_Ob", "Coupon.Reward_3_Amount_Ob"));
        Assert.Equal("", Play.Get("Coupon.Reward_2_Amount_T"));
        Assert.Equal(3000, ES2.Load<int>("Gold"));

        // Entering a used code writes UsedCode into the input without paying again; an unknown
        // code writes WrongCode.
        Play.Do("Coupon.CouponCodeTextUI = ZOMBIEGOLD", "Coupon.Check_Coupon");
        Assert.Equal("UsedCode", Play.Get("Coupon.CouponCodeTextUI"));
        Assert.Equal(3000, ES2.Load<int>("Gold"));
        Play.Do("Coupon.CouponCodeTextUI = NOSUCHCODE", "Coupon.Check_Coupon");
        Assert.Equal("WrongCode", Play.Get("Coupon.CouponCodeTextUI"));
    }
}
