/*
 * Impack and AttackEnd only set their flags true; nothing here clears them, and the int argument
 * is unused.
 */
using UnityEngine;

public class CharacterSettingManager : MonoBehaviour 
{

  public bool ImpackReady;
  public bool AttackEnd_b;

  void Start()
  {
  }
  void Update()
  {

  }


  public void Impack(int value)
  {
    ImpackReady = true;
  }
  public void AttackEnd(int value)
  {
    AttackEnd_b = true;
  }
}
