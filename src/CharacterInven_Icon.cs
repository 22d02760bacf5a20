/*
 * An inventory icon that, when selected, stores its CharacterIndex as the chosen human or zombie
 * and refreshes the outgame info panel for that index.
 */
using UnityEngine;

public class CharacterInven_Icon : MonoBehaviour 
{
  public int CharacterIndex;
  public UISprite FaceImage;
  public UISprite ZombieImage;
  public UISprite CharacterBackground;

  public GameObject Lock;
  public GameObject Select;

  public void Select_Human()
  {
    if (UI_OutGame.Instance.Human_b == "Human")
    {
      ES2.Save(CharacterIndex, "SelectHuman");
      
    }
    else
    {
      ES2.Save(CharacterIndex, "SelectZombie");
    }
    UI_OutGame.Instance.SelectFalseHumanInven();
    UI_OutGame.Instance.DisPlayHumanInfo(CharacterIndex);
    UI_OutGame.Instance.Check_HumanOwn(CharacterIndex);
    // This icon's marker is turned on last, after the inventory-wide selection call.
    Select.SetActive(true);


  }
}
