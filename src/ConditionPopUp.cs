/*
 * Runs a chain of popups in which Order indexes both arrays. Each named coroutine may show its
 * window and then advances Order, and closing a window starts the next coroutine while any remain.
 */
using UnityEngine;
using System.Collections;

public class ConditionPopUp : MonoBehaviour 
{
  public static ConditionPopUp Instance;
  public int Order;
  


  public GameObject[] PopUpWindow_ConditionEvent;
  public string[] EventName_ConditionEvent;

  void Awake()
  {
    Instance = this;
  }
  public void Check_ConditionPop_1()
  {

        StartCoroutine(EventName_ConditionEvent[0], 0);
    

  }
  public IEnumerator LevelUp()
  {
    // Shows the level-up window only when the saved level differs from the saved previous level;
    // Order advances either way.
    if(ES2.Load<int>("PlayerLevel_Before") != ES2.Load<int>("PlayerLevel"))
    {
      PlayerLevel.Instance.Check_Rewards();
      PopUpWindow_ConditionEvent[Order].SetActive(true);
    }
    
    Order++;

    yield return null;
  }


  public void Check_Next()
  {
    if(PopUpWindow_ConditionEvent.Length > Order)
    {
      StartCoroutine(EventName_ConditionEvent[Order], Order);
    }
  }
  public void Close_Window()
  {

    ModuleMaster.Instance.Close_Window();
    Check_Next();
  }
}
