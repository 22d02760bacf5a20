/*
 * Keeps the stage objects' state as six parallel arrays, one slot per object, and shows the map
 * that matches the mode string. ini_StageObject has to run first, because it sizes the arrays that
 * Ini_StageObject_Master then fills in place with random positions, types and rewards. A client
 * that receives the Send_StageObject RPC skips both steps, because the RPC replaces its arrays
 * with the sent ones.
 */
using UnityEngine;

public class StageObjectManager : MonoBehaviour
{
  public static StageObjectManager Instance;
  public PhotonView PV;

  //Map
  public GameObject Map_Defence;
  public GameObject Map_TeamBattle;
  public GameObject Map_Zombie;
  public GameObject Map_ZombieIO;

  //StageObject setting
  public int StageObjectCount;
  public float StageSize;
  public float ResponLeaveTime_Set_Value;
  public int TypeCount = 3;
  public int RewardValue_Max = 10;

  //StageObject state (the master sets it up and sends it to a player who joins)
  public Vector3[] StageObject_Vector3;
  public bool[] StageObject_B;
  public float[] ResponLeaveTime_Set;
  public float[] ResponLeaveTime;
  public int[] Type;
  public int[] RewardValue;

  void Awake()
  {
    Instance = this;
    PV = GetComponent<PhotonView>();
  }

  //only the map of the mode is shown
  public void Set_Map(string mode)
  {
    // A mode that matches none of the four strings hides every map.
    Map_Defence.SetActive(mode == "defence");
    Map_TeamBattle.SetActive(mode == "teambattle");
    Map_Zombie.SetActive(mode == "zombie");
    Map_ZombieIO.SetActive(mode == "zombieio");
  }

  public void ini_StageObject()
  {
    // All six arrays share StageObjectCount, so one index names the same object in each array;
    // calling this again throws away any earlier state.
    StageObject_Vector3 = new Vector3[StageObjectCount];
    StageObject_B = new bool[StageObjectCount];
    ResponLeaveTime_Set = new float[StageObjectCount];
    ResponLeaveTime = new float[StageObjectCount];
    Type = new int[StageObjectCount];
    RewardValue = new int[StageObjectCount];
  }

  public void Ini_StageObject_Master()
  {
    for(int i = 0; i < StageObjectCount; i++)
    {
      // The position is on the ground plane (y = 0). With StageSize 20, x and z each fall between
      // -10 and 10.
      StageObject_Vector3[i] = new Vector3(Random.Range(-StageSize / 2, StageSize / 2), 0,
                                           Random.Range(-StageSize / 2, StageSize / 2));
      StageObject_B[i] = true;
      ResponLeaveTime_Set[i] = ResponLeaveTime_Set_Value;
      ResponLeaveTime[i] = 0;
      // The integer RandomRange excludes its upper bound. With TypeCount 3, Type is 0 to 2; with
      // RewardValue_Max 10, RewardValue is 1 to 10.
      Type[i] = Random.RandomRange(0, TypeCount);
      RewardValue[i] = Random.RandomRange(1, RewardValue_Max + 1);
    }
  }

  [PunRPC]
  public void Send_StageObject(Vector3[] stageObject_Vector3, bool[] stageObject_B, float[] responLeaveTime_Set,
                               float[] responLeaveTime, int[] type, int[] rewardValue)
  {
    // The arrays are taken as sent, without being checked against StageObjectCount, so their
    // lengths come from the sender.
    StageObject_Vector3 = stageObject_Vector3;
    StageObject_B = stageObject_B;
    ResponLeaveTime_Set = responLeaveTime_Set;
    ResponLeaveTime = responLeaveTime;
    Type = type;
    RewardValue = rewardValue;
  }
}
