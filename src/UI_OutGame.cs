/*
 * Drives the out-of-game menu. Intro shows the intro object for IntroTime seconds when it runs as
 * a coroutine. Start fills the gold and cash labels from saved values. Close_PopUp hides every
 * pop-up at once, and the human info panel is updated by character index.
 */
using UnityEngine;
using System.Collections;

public class UI_OutGame : MonoBehaviour
{
  public static UI_OutGame Instance;

  public UILabel ServerLog;
  public bool JoinRoom;

  //Intro
  public GameObject Intro_Ob;
  public float IntroTime;

  //Status
  public UILabel Gold_T;
  public UILabel Cash_T;

  //PopUp
  public GameObject CashShop_Ob;
  public GameObject CashShop_Reward;
  public GameObject BackGroundButton_Popup;
  public GameObject[] PopUps;

  //Character Inven ("Human" or "Zombie": which list is shown)
  public string Human_b = "Human";
  public CharacterInven_Icon[] Inven_Icons;
  public UISprite HumanInfo_Image;
  public GameObject HumanInfo_Lock;

  void Awake()
  {
    Instance = this;
  }
  void Start()
  {
    Status_Ini();
  }

  public IEnumerator Intro()
  {
    // This only runs when started with StartCoroutine; a direct call just builds the iterator and
    // shows nothing.
    Intro_Ob.SetActive(true);
    yield return new WaitForSeconds(IntroTime);
    Intro_Ob.SetActive(false);
  }

  public void Status_Ini()
  {
    Gold_T.text = string.Format("{0}", ES2.Load<int>("Gold"));
    Cash_T.text = string.Format("{0}", ES2.Load<int>("Cash"));
  }

  public void Close_PopUp()
  {
    CashShop_Ob.SetActive(false);
    CashShop_Reward.SetActive(false);
    BackGroundButton_Popup.SetActive(false);
    // Each entry of PopUps is deactivated without a null check, so every slot must be filled.
    for(int i = 0; i < PopUps.Length; i++)
    {
      PopUps[i].SetActive(false);
    }
  }

  public void SelectFalseHumanInven()
  {
    for(int i = 0; i < Inven_Icons.Length; i++)
    {
      Inven_Icons[i].Select.SetActive(false);
    }
  }

  public void DisPlayHumanInfo(int i)
  {
    // Example: i = 3 gives the sprite name Character_3.
    HumanInfo_Image.spriteName = "Character_" + string.Format("{0}", i);
  }

  //the lock shows while Human_Own_<i> is not saved true
  public void Check_HumanOwn(int i)
  {
    // Example: i = 2 reads the saved bool under the key Human_Own_2.
    if(ES2.Load<bool>("Human_Own_" + string.Format("{0}", i)))
    {
      HumanInfo_Lock.SetActive(false);
    }
    else
    {
      HumanInfo_Lock.SetActive(true);
    }
  }
}
