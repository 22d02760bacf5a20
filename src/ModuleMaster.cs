/*
 * Registers itself as Instance on Awake; Close_Window hides every entry of Windows and then the
 * background button, so none of those may be null.
 */
using UnityEngine;

public class ModuleMaster : MonoBehaviour
{
  public static ModuleMaster Instance;

  //save key of the coins
  public string Coin = "Gold";

  public GameObject BackGroundButton;
  public GameObject[] Windows;

  void Awake()
  {
    Instance = this;
  }

  public void Close_Window()
  {
    for(int i = 0; i < Windows.Length; i++)
    {
      Windows[i].SetActive(false);
    }
    BackGroundButton.SetActive(false);
  }
}
