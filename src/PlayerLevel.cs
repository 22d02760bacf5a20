using UnityEngine;

public class PlayerLevel : MonoBehaviour
{
  public static PlayerLevel Instance;

  //coins for each level gained
  public int RewardPerLevel;

  void Awake()
  {
    Instance = this;
  }

  //the level-up reward, then PlayerLevel_Before = PlayerLevel, so the pop-up comes once a level
  public void Check_Rewards()
  {
    int level = ES2.Load<int>("PlayerLevel");
    int level_before = ES2.Load<int>("PlayerLevel_Before");

    int levelup = level - level_before;
    if(levelup > 0)
    {
      Rewards.Instance.Give_GameCoin(RewardPerLevel * levelup);
    }

    ES2.Save(level, "PlayerLevel_Before");
  }
}
