/*
 * Holds the win count and rewards for team battle and zombie modes, plus the zombie end time,
 * reachable through the static Instance.
 */
using UnityEngine;

public class GamebalanceManager : MonoBehaviour
{
  public static GamebalanceManager Instance;

  //teambattle
  public int TeamBattleWinCount;
  public int Reward_TeamBattle_Win;
  public int Reward_Teambattle_Lost;

  //zombie
  public int Reward_Zombie_Win;
  public int Reward_Zombie_Lost;
  public double GameEndTime_Zombie;

  void Awake()
  {
    Instance = this;
  }
}
