/*
 * Adds n to the coin total saved under the key in ModuleMaster.Instance.Coin; a negative n lowers
 * it.
 */
using UnityEngine;

public class Rewards : MonoBehaviour
{
  public static Rewards Instance;

  void Awake()
  {
    Instance = this;
  }

  public void Give_GameCoin(int n)
  {
    int coin = ES2.Load<int>(ModuleMaster.Instance.Coin);
    coin += n;
    ES2.Save(coin, ModuleMaster.Instance.Coin);
  }
}
