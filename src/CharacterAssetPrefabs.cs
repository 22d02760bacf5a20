/*
 * Receives Impack, AttackStart and AttackEnd calls. It records impact and attack-end flags and,
 * for non-monsters, forwards impact and start to the combat HUD's aim checks.
 */
using UnityEngine;

public class CharacterAssetPrefabs : MonoBehaviour 
{
  public bool ImpackReady;
  public bool AttackEnd_b;
  public bool AttackIng;
  public bool isMonster;
  public bool isWeapon;
  public void Impack(int value)
  {
    // A weapon ignores all three calls, and the int argument is never read.
    if (isWeapon) 
    {
      return;
    }
    ImpackReady = true;
    if (!isMonster)
    {
      UI_HUDCombat.Instance.CheckImpackForAim();
    }
  }
  public void AttackEnd(int value)
  {
    if (isWeapon) 
    {
      return;
    }
    AttackEnd_b = true;
    AttackIng = false;
  }
  public void AttackStart(int value)
  {
    if (isWeapon) 
    {
      return;
    }
    if (!isMonster)
    {
      UI_HUDCombat.Instance.CheckStartForAim();
    }
  }
}
