/*
 * Redeems coupon codes against rows read from the CSV/Coupon resource in Awake. A typed code is
 * refused if its CouponCode_ marker exists, and otherwise is matched against each row's Code
 * column. A match grants up to three rewards, shows the reward panel and saves the marker. A
 * reward named Cash or Gold adds to that saved currency, and any other name unlocks a character.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;


public class Coupon : MonoBehaviour
{
  public static Coupon Instance;
  /// <summary>
  /// Holds one dictionary per CSV row, keyed by column name; cells are cast to string or int, so
  /// each must hold exactly that type or the cast throws.
  /// </summary>
  public List<Dictionary<string, object>> CouponCSV;

  private UIInput uiinput;
  public GameObject CouponInput_Pop;
  public GameObject CouponReward_Display;

  public GameObject InputBox;
  public UILabel CouponCodeTextUI;
  public string CouponText;


  public GameObject Reward_1_Amount_Ob;
  public GameObject Reward_2_Amount_Ob;
  public GameObject Reward_3_Amount_Ob;

  public UILabel Reward_1_Amount_T;
  public UILabel Reward_2_Amount_T;
  public UILabel Reward_3_Amount_T;
  void Awake()
  {
    Instance = this;

    Parse_CSV();
  }
  public void Parse_CSV()
  {
    CouponCSV = CSVReader.Read("CSV/Coupon");
  }
  public void Check_Coupon()
  {
    CouponText = CouponCodeTextUI.text;
    Check_Coupon_UniCode();
  }
  public void Check_Coupon_UniCode()
  {
    CouponText = CouponCodeTextUI.text;
    // A code already redeemed here is refused before the table is searched.
    if(ES2.Exists("CouponCode_" + CouponText))
    {
      Show_UsedCode();
      return;
    }
    // This is a linear search in which the first row whose Code matches exactly, case included,
    // wins.
    for(int i = 0; i < CouponCSV.Count; i++)
    {
      if(CouponText == (string)CouponCSV[i]["Code"])
      {
        OK_Code(i);
        return;
      }
    }
    Show_WrongCode();
  }

  public void OK_Code(int i)
  {
    GiveReward(1, i, "Reward_1_Name", "Reward_1_Amount");
    GiveReward(2, i, "Reward_2_Name", "Reward_2_Amount");
    GiveReward(3, i, "Reward_3_Name", "Reward_3_Amount");

    UI_OutGame.Instance.Close_PopUp();
    UI_OutGame.Instance.BackGroundButton_Popup.SetActive(true);
    CouponReward_Display.SetActive(true);
    // The marker is saved only after all three slots are granted, so an exception in any slot
    // leaves the code redeemable.
    ES2.Save(true, "CouponCode_" + CouponText);
  }
  public void GiveReward(int RewardOrder, int i, string CsvColumnName, string CsvColumnAmount)
  {
    // An empty name cell means this slot gives nothing, and the else branch hides its display.
    if((string)CouponCSV[i][CsvColumnName] != string.Empty)
    {
      if((string)CouponCSV[i][CsvColumnName] == "Cash"
                                          || (string)CouponCSV[i][CsvColumnName] == "Gold")
      {
        // The name doubles as the save key, so a Gold reward of 100 with 250 stored saves 350
        // under Gold.
        int Currency = ES2.Load<int>((string)CouponCSV[i][CsvColumnName]);
        
        Currency += (int)CouponCSV[i][CsvColumnAmount];

        ES2.Save(Currency, (string)CouponCSV[i][CsvColumnName]);
      }
      else
      {
        // Any other name is treated as a character id and sets its own flag to true; the amount
        // cell is not read.
        ES2.Save(true, "Human_Own" + (string)CouponCSV[i][CsvColumnName]);
      }

      if(RewardOrder == 1)
      {
        Reward_1_Amount_Ob.SetActive(true);
        if((string)CouponCSV[i][CsvColumnName] == "Cash"
                                          || (string)CouponCSV[i][CsvColumnName] == "Gold")
        {
          // Currency slots show the amount granted, not the new total.
          Reward_1_Amount_T.text = string.Format("{0}",((int)CouponCSV[i][CsvColumnAmount]));
        }
        else
        {
          // Character slots swap the slot sprite to that character's image and clear the amount
          // text.
          Reward_1_Amount_Ob.GetComponent<UISprite>().spriteName = "Character" + ((string)CouponCSV[i][CsvColumnName]);
          Reward_1_Amount_T.text = string.Empty;
        }
      }
      else if(RewardOrder == 2)
      {
        Reward_2_Amount_Ob.SetActive(true);
        if((string)CouponCSV[i][CsvColumnName] == "Cash"
                                          || (string)CouponCSV[i][CsvColumnName] == "Gold")
        {
          Reward_2_Amount_T.text = string.Format("{0}",((int)CouponCSV[i][CsvColumnAmount]));
        }
        else
        {
          Reward_2_Amount_Ob.GetComponent<UISprite>().spriteName = "Character" + ((string)CouponCSV[i][CsvColumnName]);
          Reward_2_Amount_T.text = string.Empty;
        }
      }
      else if(RewardOrder == 3)
      {
        Reward_3_Amount_Ob.SetActive(true);
        if((string)CouponCSV[i][CsvColumnName] == "Cash"
                                          || (string)CouponCSV[i][CsvColumnName] == "Gold")
        {
          Reward_3_Amount_T.text = string.Format("{0}",((int)CouponCSV[i][CsvColumnAmount]));
        }
        else
        {
          Reward_3_Amount_Ob.GetComponent<UISprite>().spriteName = "Character" + ((string)CouponCSV[i][CsvColumnName]);
          Reward_3_Amount_T.text = string.Empty;
        }
      }

    }
    else
    {
      if(RewardOrder == 1)
      {
        Reward_1_Amount_Ob.SetActive(false);
        Reward_1_Amount_T.text = string.Empty;
      }
      else if(RewardOrder == 2)
      {
        Reward_2_Amount_Ob.SetActive(false);
        Reward_2_Amount_T.text = string.Empty;
      }
      else if(RewardOrder == 3)
      {
        Reward_3_Amount_Ob.SetActive(false);
        Reward_3_Amount_T.text = string.Empty;
      }
    }
  }
  public void Show_WrongCode()
  {
    // Feedback is written into the same label the code is read from, so the text must be replaced
    // before retrying.
    CouponCodeTextUI.text = "WrongCode";
  }
  public void Show_UsedCode()
  {
    CouponCodeTextUI.text = "UsedCode";
  }
  public void Show_CouponInputPopUp()
  {
    UI_OutGame.Instance.Close_PopUp();
    UI_OutGame.Instance.BackGroundButton_Popup.SetActive(true);
    CouponInput_Pop.SetActive(true);
  }
}
