/*
 * Any collider tagged Team A, Team B or None that enters this trigger gets zero HP and
 * Dead_fromMonster, so such objects must carry PlayerController_Z.
 */
using UnityEngine;

public class DeadFloor : MonoBehaviour 
{

  void OnTriggerEnter(Collider other)
  {
    if(other.gameObject.CompareTag("Team A") || other.gameObject.CompareTag("Team B") || other.gameObject.CompareTag("None"))
    {
      other.gameObject.GetComponent<PlayerController_Z>().CurHP = 0;
      other.gameObject.GetComponent<PlayerController_Z>().Dead_fromMonster();
    }
  }
}
