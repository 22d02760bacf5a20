/*
 * Keeps itself as the shared Instance and quits the application on Exit_Game.
 */
using UnityEngine;

public class ExitGame : MonoBehaviour
{
  public static ExitGame Instance;

  void Awake()
  {
    Instance = this;
  }

  public void Exit_Game()
  {
    Application.Quit();
  }
}
