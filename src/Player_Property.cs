/*
 * Instance points at the last-awoken copy, which holds one public int field.
 */
using UnityEngine;

public class Player_Property : MonoBehaviour
{
  public static Player_Property Instance;

  public int MyCharacterBoundColorStep;

  void Awake()
  {
    Instance = this;
  }
}
