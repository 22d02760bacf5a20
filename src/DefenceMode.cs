/*
 * Runs the defence mode: a tent with hit points, monsters that come back after dying, and a day
 * and night clock. Update acts only while the room is in combat and not ended. Every client ends
 * the game once TentHP reaches zero, but only the master advances the clock and respawns monsters.
 * Night, dayz and TentHP travel through the view's serialization and are read back in the order
 * they are written. GameEnd checks and sets the room's GameEnd_Did flag, so the end popup opens
 * once however many paths reach it.
 */
using UnityEngine;
using System.Collections;

public class DefenceMode : MonoBehaviour
{
  public static DefenceMode Instance;
  public PhotonView PV;

  public bool OnDefenceMode;

  //Day & Night (the master flips Night on its timer, DayNight.cs shows it)
  public bool Night;
  public bool Night_Before;
  public int dayz = 1;
  public UILabel Dayz_T;
  public float DayTime;
  public float NightTime;
  public float DayNightLeaveTime;

  //Tent
  public Transform Destination;
  public float dist_des;
  public int TentHP;
  public int TentHP_Set;
  public UILabel TentHP_T;

  //Monster
  public Monster[] Monsters;
  public float RespawnTime;
  float[] DeadTime;
  public float AttackDistance;

  //the weapon slot that hits monsters four times as hard
  public int WeaponType;

  void Awake()
  {
    Instance = this;
    PV = GetComponent<PhotonView>();
  }
  void Start()
  {
    TentHP = TentHP_Set;
    DayNightLeaveTime = DayTime;
    // DeadTime is sized from Monsters here, so Monsters must be assigned before Start, and its
    // length must not change afterwards.
    DeadTime = new float[Monsters.Length];
    Dayz_T.text = string.Format("{0}", dayz);
    Show_TentHP();
  }
  void Update()
  {
    if(!Check_OnCombat())
    {
      return;
    }
    // The tent check comes before the master check, so every client runs GameEnd on its own
    // TentHP.
    if(TentHP <= 0)
    {
      GameEnd("Game Over");
      return;
    }
    if(!Room_Property.Instance.isMaster)
    {
      return;
    }
    Check_DayNight();
    Check_MonsterRespone();
  }

  bool Check_OnCombat()
  {
    return OnDefenceMode && Room_Property.Instance.r_oncombat && !Room_Property.Instance.r_gameend
                         && !Room_Property.Instance.GameEnd_Did;
  }

  //a new day counts when night turns to day
  void Check_DayNight()
  {
    // With DayTime 60 and NightTime 30, day lasts 60 s, then Night is set for 30 s, then dayz goes
    // up by one and a new 60 s day starts; the overshoot below zero is discarded.
    DayNightLeaveTime -= Time.deltaTime;
    if(DayNightLeaveTime > 0)
    {
      return;
    }
    if(Night)
    {
      Night = false;
      dayz++;
      DayNightLeaveTime = DayTime;
    }
    else
    {
      Night = true;
      DayNightLeaveTime = NightTime;
    }
  }

  //a monster dead for RespawnTime seconds comes back at its spawn point
  void Check_MonsterRespone()
  {
    for(int i = 0; i < Monsters.Length; i++)
    {
      // A living monster keeps its timer at zero, so the respawn delay counts from the moment it
      // is found dead.
      if(Monsters[i].Alive)
      {
        DeadTime[i] = 0;
        continue;
      }
      DeadTime[i] += Time.deltaTime;
      if(DeadTime[i] >= RespawnTime)
      {
        // Respawn restores the spawn position and full MaxHP_Set health, and returns the monster
        // to idle.
        DeadTime[i] = 0;
        Monsters[i].transform.position = Monsters[i].MonsterSponePosition;
        Monsters[i].MaxHP = Monsters[i].MaxHP_Set;
        Monsters[i].CurHP = Monsters[i].MaxHP_Set;
        Monsters[i].Alive = true;
        Monsters[i].monsterstate = Monster.MonsterState.idle;
      }
    }
  }

  //a monster at the tent
  public void Damaged_fromMonster(int n)
  {
    if(!Check_OnCombat())
    {
      return;
    }
    TentHP -= n;
    // Damage is clamped at zero, so the label never shows a negative number, and Update's TentHP
    // <= 0 test ends the game.
    if(TentHP < 0)
    {
      TentHP = 0;
    }
    Show_TentHP();
  }

  void Show_TentHP()
  {
    TentHP_T.text = string.Format("{0}", TentHP);
  }

  [PunRPC]
  public void GameClear()
  {
    GameEnd("Game Clear");
  }

  void GameEnd(string value)
  {
    if(Room_Property.Instance.GameEnd_Did)
    {
      return;
    }
    Room_Property.Instance.GameEnd_Did = true;
    Room_Property.Instance.Set_RoomValue_Bool("r_gameend", true);

    UI_HUDCombat.Instance.Top_GameOver_T.text = value;
    UI_HUDCombat.Instance.Open_GameEnd_PopUp(false);
  }

  void OnPhotonSerializeView(PhotonStream Stream, PhotonMessageInfo Info)
  {
    if(Stream.isWriting)
    {
      Stream.SendNext(Night);
      Stream.SendNext(dayz);
      Stream.SendNext(TentHP);
    }
    else
    {
      Night = (bool)Stream.ReceiveNext();
      dayz = (int)Stream.ReceiveNext();
      TentHP = (int)Stream.ReceiveNext();
      Show_TentHP();
    }
  }
}
