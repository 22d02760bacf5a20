using UnityEngine;
using System.Collections.Generic;

public class UserSingleton : MonoBehaviour
{
  public static UserSingleton Instance;

  public int WeaponType;
  //Weapon[weapon id]["Animation"], ["Damage"]
  public List<Dictionary<string, object>> Weapon;

  public UI_HUDCombat UI_HUDCombat;
  public string PlayerTag;

  public bool ChatWindow_On;
  public bool DebugWindowOn;
  public float RotationSpeed_Option_Zoom = 1;

  void Awake()
  {
    Instance = this;

    Weapon = CSVReader.Read("CSV/Weapon");
  }

  //on a first run (no saved PlayerName) the nickname is "Player" + a random 4-digit number, saved
  public bool Check_PlayerName_Exist()
  {
    if(!ES2.Exists("PlayerName") || ES2.Load<string>("PlayerName") == string.Empty)
    {
      string name = "Player" + string.Format("{0}", Random.RandomRange(1000, 10000));
      ES2.Save(name, "PlayerName");
    }

    PhotonNetwork.playerName = ES2.Load<string>("PlayerName");
    return true;
  }
}
