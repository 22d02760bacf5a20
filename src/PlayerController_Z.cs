using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The player's character (prefab "Character"). The local one (its PhotonView is mine) is Instance:
/// it starts the room's parts on Start, follows the HUD's stage into its own stage, moves, turns,
/// jumps and shoots by the HUD's input, takes damage from monsters, dies and comes back. Other
/// players' characters join the combat player list and carry their owner's team tag.
/// </summary>
public class PlayerController_Z : MonoBehaviour
{
    public static PlayerController_Z Instance;

    public PhotonView PV;

    // The model child holds the Animator, CharacterAssetPrefabs and CharacterSettingManager; the
    // animation events reach the scripts there.
    public GameObject Model;
    public Animator Animator;
    public CharacterAssetPrefabs CharacterAssetPrefabs_Script;

    public GameObject MainCamera;
    public GameObject WeaponCamera;
    public GameObject HeadCollider;
    public GameObject BodyCollider;
    public GameObject PointLight_Weapon;
    public GameObject PointLight_Character;

    // Ray mask of the shot; Room_Property.Set_Team_A and Set_Team_B replace it.
    public int layerMask = ~((1 << 10) | (1 << 11));

    // Stage of the room (set by the HUD: 1 lobby, 2 viewing, 3 combat) and the player's own stage,
    // which follows it once the player's part of that stage is done.
    public int Step_InRoom;
    public int Step_InPlayer;

    public string PlayerTag;
    public string PlayerName_S;

    public float RunSpeedSetting = 1;
    public float MoveSpeed = 1.5f;
    public float Speed_Int;
    public Vector3 RunVector;

    public float RotationSpeed = 0.2f;
    public float JumpPower = 5;
    public float Gravity = 9.8f;

    public int EquipedWeapon;
    public int WeaponType_int;
    public int CurWeapon;
    public int AssistCount;

    public float DamageColorChangeTime_Set = 0.2f;

    public int MaxHP = 100;
    public int CurHP = 100;
    public bool Dead;
    public float RespawnTime = 3;

    CharacterController Controller;
    Vector3 CameraPosition_Ini;
    Quaternion CameraRotation_Ini;
    float CameraPitch;
    bool Jumping;
    float JumpVelocity;
    float GroundY;

    void Awake()
    {
        PV = GetComponent<PhotonView>();
        Controller = GetComponent<CharacterController>();
        Animator = Model.GetComponent<Animator>();
        CharacterAssetPrefabs_Script = Model.GetComponent<CharacterAssetPrefabs>();
        CameraPosition_Ini = MainCamera.transform.localPosition;
        CameraRotation_Ini = MainCamera.transform.localRotation;

        if (PV.isMine)
        {
            Instance = this;
        }
    }

    void Start()
    {
        PlayerName_S = PV.owner.NickName;
        gameObject.name = PlayerName_S;

        Room_Property.Instance.AddCombatPlayer(gameObject);

        if (PV.isMine)
        {
            Ini_Character();
        }
    }

    /// <summary>
    /// The local character's start in a room: room and player properties, the stage objects, the
    /// user list, and the HUD's lobby layout.
    /// </summary>
    void Ini_Character()
    {
        CurHP = MaxHP;
        UI_HUDCombat.Instance.CharacterAssetPrefabs = CharacterAssetPrefabs_Script;

        Room_Property.Instance.RoomProperty_ini();
        Room_Property.Instance.PlayerProperty_ini();
        Room_Property.Instance.MakeStage_ini();
        Room_Property.Instance.UserList_ini();
        Room_Property.Instance.PlayerZ_On = true;

        UI_HUDCombat.Instance.Started = true;
        UI_HUDCombat.Instance.MainScene();
        UI_HUDCombat.Instance.Enter_Massage();
        StartCoroutine(Room_Property.Instance.AutoShow());
    }

    void Update()
    {
        if (!PV.isMine)
        {
            Set_OwnerTag();
            return;
        }

        Check_Step();

        if (UserSingleton.Instance.DebugWindowOn)
        {
            Room_Property.Instance.TestText();
        }

        if (Step_InRoom == 1)
        {
            Room_Property.Instance.View_Camera();
        }

        if (Step_InPlayer < 2)
            return;

        if (!Dead)
        {
            Move_Character();
            Rotate_Character();
        }

        if (Step_InPlayer < 3)
            return;

        Room_Property.Instance.CheckCombatStart();
        Check_Jump();
        Check_Attack();
    }

    // Another player's character carries its owner's team tag, as the owner's own copy does, so
    // the monsters recognize it.
    void Set_OwnerTag()
    {
        if (PV.owner.GetTeam() == PunTeams.Team.blue)
        {
            gameObject.tag = "Team A";
        }
        else if (PV.owner.GetTeam() == PunTeams.Team.red)
        {
            gameObject.tag = "Team B";
        }
    }

    /// <summary>
    /// Step_InPlayer follows Step_InRoom: viewing starts the viewing notice and the Play button
    /// check; combat puts the player on a team, at its spawn, with the human buttons, and starts
    /// the waiting time.
    /// </summary>
    void Check_Step()
    {
        if (Step_InPlayer == Step_InRoom)
            return;

        if (Step_InRoom == 2)
        {
            Reset_Camera();
            StartCoroutine(UI_HUDCombat.Instance.Display_ViewingMode());
            StartCoroutine(Room_Property.Instance.Check_PlayButton());
        }
        else if (Step_InRoom == 3)
        {
            Reset_Camera();
            Room_Property.Instance.ConfirmTeam();
            Move_ToSpawn();

            // The master counts the waiting time down (Check_Time) once a player is in combat;
            // the others take it from the master's start time.
            Room_Property.Instance.OnTimer = true;
            if (Room_Property.Instance.isMaster)
            {
                Room_Property.Instance.StartLeaveTime = Room_Property.Instance.WaitingTimeToStart;
            }
            Room_Property.Instance.IniTime_Other();

            UI_HUDCombat.Instance.Set_Human_UIButton();
            Set_HP_Display();
        }

        Step_InPlayer = Step_InRoom;
    }

    // The lobby's spectator view moves the camera away; the player's own view starts from the
    // prefab's place again.
    void Reset_Camera()
    {
        CameraPitch = 0;
        MainCamera.transform.localPosition = CameraPosition_Ini;
        MainCamera.transform.localRotation = CameraRotation_Ini;
    }

    void Move_ToSpawn()
    {
        if (PlayerTag == "Team B")
        {
            transform.position = Room_Property.Instance.PlayerRespone_B.position;
        }
        else
        {
            transform.position = Room_Property.Instance.PlayerRespone_A.position;
        }
    }

    // RunVector and Speed_Int come from the HUD's Move, in the pad's axes: the character's
    // facing turns them into the world.
    void Move_Character()
    {
        Controller.Move(transform.rotation * RunVector * Time.deltaTime);
    }

    // The HUD's touch drag yaws the character and pitches the camera.
    void Rotate_Character()
    {
        float speed = RotationSpeed * UserSingleton.Instance.RotationSpeed_Option_Zoom;

        transform.Rotate(0, UI_HUDCombat.Instance.TouchMove_X * speed, 0);

        CameraPitch = Mathf.Clamp(CameraPitch - UI_HUDCombat.Instance.TouchMove_Y * speed, -60, 60);
        MainCamera.transform.localRotation = CameraRotation_Ini * Quaternion.Euler(CameraPitch, 0, 0);
    }

    /// <summary>
    /// A jump starts upward at JumpPower and falls back by Gravity onto the height it started from.
    /// </summary>
    void Check_Jump()
    {
        if (UI_HUDCombat.Instance.JumpButtonDown)
        {
            UI_HUDCombat.Instance.JumpButtonDown = false;
            if (!Jumping && !Dead)
            {
                Jumping = true;
                GroundY = transform.position.y;
                JumpVelocity = JumpPower;
            }
        }

        if (Jumping)
        {
            JumpVelocity -= Gravity * Time.deltaTime;
            Controller.Move(new Vector3(0, JumpVelocity * Time.deltaTime, 0));
            if (transform.position.y <= GroundY)
            {
                transform.position = new Vector3(transform.position.x, GroundY, transform.position.z);
                Jumping = false;
            }
        }
    }

    /// <summary>
    /// While the attack is held the attack clip plays; each Impack event of the clip fires one shot.
    /// </summary>
    void Check_Attack()
    {
        if (UI_HUDCombat.Instance.AttackButtonDown && !Dead)
        {
            Animator.SetBool("Shoot_b", true);
            CharacterAssetPrefabs_Script.AttackIng = true;
        }
        else if (Animator.GetBool("Shoot_b"))
        {
            Animator.SetBool("Shoot_b", false);
            CharacterAssetPrefabs_Script.AttackIng = false;
        }

        if (CharacterAssetPrefabs_Script.ImpackReady)
        {
            CharacterAssetPrefabs_Script.ImpackReady = false;
            Shoot();
        }
    }

    /// <summary>
    /// A ray from the camera along its view; a monster's head collider is a head shot. A shot that
    /// takes the monster's last HP shows the kill cue.
    /// </summary>
    void Shoot()
    {
        RaycastHit hit;
        Ray ray = new Ray(MainCamera.transform.position, MainCamera.transform.forward);
        if (!Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            return;

        Monster monster = null;
        for (Transform t = hit.collider.transform; t != null && monster == null; t = t.parent)
        {
            monster = t.GetComponent<Monster>();
        }
        if (monster == null || monster.CurHP <= 0)
            return;

        bool headShot = hit.collider.gameObject == monster.HeadCollider;
        int damage = (int)UserSingleton.Instance.Weapon[EquipedWeapon]["Damage"];
        monster.OnDamage(headShot, damage);

        if (monster.CurHP <= 0)
        {
            UI_HUDCombat.Instance.DeadDisplayTime = UI_HUDCombat.Instance.DeadDisplayTime_Set;
        }
    }

    // ================================================= Damage and death

    public void Damaged_fromMonster(Transform from, int damage)
    {
        // Only the owner's copy takes the damage (its HUD and properties are the local ones).
        if (!PV.isMine || Dead)
            return;

        CurHP = Mathf.Clamp(CurHP - damage, 0, MaxHP);
        Set_HP_Display();

        // Yaw of the attacker relative to my facing; the HUD turns its arrow counter-clockwise, so
        // the angle is negated (an attacker on my right points right).
        Vector3 dir = from.position - transform.position;
        float angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg - transform.eulerAngles.y;
        UI_HUDCombat.Instance.Do_DamagedDirection(-angle);
        UI_HUDCombat.Instance.DamagedDisplayTime = UI_HUDCombat.Instance.DamagedDisplayTime_Set;

        if (CurHP <= 0)
        {
            Dead_fromMonster();
        }
    }

    public void Dead_fromMonster()
    {
        if (!PV.isMine || Dead)
            return;

        CurHP = 0;
        Set_HP_Display();

        // In zombie mode a human who dies becomes a zombie and plays on.
        if (Room_Property.Instance.r_mode == "zombie" && PlayerTag == "Team A")
        {
            TurnZombie();
            CurHP = MaxHP;
            Set_HP_Display();
            return;
        }

        Dead = true;

        if (Room_Property.Instance.r_mode == "teambattle")
        {
            if (PlayerTag == "Team A")
            {
                Room_Property.Instance.Set_RoomValue_PlusOne("r_redteamkill");
            }
            else
            {
                Room_Property.Instance.Set_RoomValue_PlusOne("r_blueteamkill");
            }
            Room_Property.Instance.Set_PlayerValue_PlusOne("p_dead");
        }

        UI_HUDCombat.Instance.DeadDisplay.SetActive(true);
        StartCoroutine(Respawn());
    }

    IEnumerator Respawn()
    {
        yield return new WaitForSeconds(RespawnTime);

        UI_HUDCombat.Instance.DeadDisplay.SetActive(false);
        Move_ToSpawn();
        CurHP = MaxHP;
        Set_HP_Display();
        Dead = false;
    }

    void Set_HP_Display()
    {
        UI_HUDCombat.Instance.HPBar.value = (float)CurHP / MaxHP;
        UI_HUDCombat.Instance.HPTEXT.text = string.Format("{0}", CurHP);
    }

    // ================================================= Zombie

    /// <summary>
    /// Becomes a zombie: in zombie mode it joins team B and the counts move from people to
    /// zombies; in zombieio the team stays None. Run on the player's own client (an RPC from the
    /// master reaches it there).
    /// </summary>
    [PunRPC]
    public void TurnZombie()
    {
        if (Room_Property.Instance.r_mode == "zombie")
        {
            Room_Property.Instance.Set_Team_B();
            gameObject.tag = PlayerTag;
            UserSingleton.Instance.PlayerTag = PlayerTag;

            int people = (int)PhotonNetwork.room.CustomProperties["r_peoplecount"];
            int zombie = (int)PhotonNetwork.room.CustomProperties["r_zombiecount"];
            Room_Property.Instance.Set_RoomValue_int("r_peoplecount", people, people - 1);
            Room_Property.Instance.Set_RoomValue_int("r_zombiecount", zombie, zombie + 1);
        }

        UI_HUDCombat.Instance.Set_Zombie_UIButton();
        Animator.SetBool("Zombie_b", true);
    }

    /// <summary>
    /// Run by the master at the start of a zombie match: one random player of the room turns into a
    /// zombie, on that player's own character.
    /// </summary>
    public void TurnPlayerZombieTeam()
    {
        PhotonPlayer[] players = PhotonNetwork.playerList;
        PhotonPlayer pick = players[Random.RandomRange(0, players.Length)];

        if (pick.IsLocal)
        {
            TurnZombie();
            return;
        }

        foreach (GameObject player in Room_Property.Instance.Player)
        {
            if (player == null)
                continue;

            PlayerController_Z character = player.GetComponent<PlayerController_Z>();
            if (character != null && character.PV.owner == pick)
            {
                character.PV.RPC("TurnZombie", pick);
                return;
            }
        }
    }

    // ================================================= Score pop-up

    /// <summary>
    /// Fills the score pop-up: blue players in the A rows, red in the B rows, each ranked by p_kill,
    /// highest first; rows past the team are emptied.
    /// </summary>
    public void SetConnectPlayerScore()
    {
        List<PhotonPlayer> Ateam = new List<PhotonPlayer>();
        List<PhotonPlayer> Bteam = new List<PhotonPlayer>();

        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            if (player.GetTeam() == PunTeams.Team.blue)
            {
                Ateam.Add(player);
            }
            else if (player.GetTeam() == PunTeams.Team.red)
            {
                Bteam.Add(player);
            }
        }

        Set_TeamScore(Ateam.OrderByDescending(p => Kill_Value(p)).ToList(),
            UI_HUDCombat.Instance.Rank_Ateam, UI_HUDCombat.Instance.Name_Ateam, UI_HUDCombat.Instance.Kill_Ateam);
        Set_TeamScore(Bteam.OrderByDescending(p => Kill_Value(p)).ToList(),
            UI_HUDCombat.Instance.Rank_Bteam, UI_HUDCombat.Instance.Name_Bteam, UI_HUDCombat.Instance.Kill_Bteam);

        UI_HUDCombat.Instance.Ateam_You_InPopUp.SetActive(PhotonNetwork.player.GetTeam() == PunTeams.Team.blue);
        UI_HUDCombat.Instance.Bteam_You_InPopUp.SetActive(PhotonNetwork.player.GetTeam() == PunTeams.Team.red);
    }

    void Set_TeamScore(List<PhotonPlayer> team, UILabel[] Rank, UILabel[] Name, UILabel[] Kill)
    {
        for (int i = 0; i < Rank.Length; i++)
        {
            if (i < team.Count)
            {
                Rank[i].text = string.Format("{0}", i + 1);
                Name[i].text = team[i].NickName;
                Kill[i].text = string.Format("{0}", Kill_Value(team[i]));
            }
            else
            {
                Rank[i].text = string.Empty;
                Name[i].text = string.Empty;
                Kill[i].text = string.Empty;
            }
        }
    }

    int Kill_Value(PhotonPlayer player)
    {
        return (player.CustomProperties["p_kill"] as int?) ?? 0;
    }

    // ================================================= Chat

    public void Button_Chat(string text)
    {
        PV.RPC("Receive_Chat", PhotonTargets.All, PlayerName_S + " : " + text);
    }

    [PunRPC]
    void Receive_Chat(string massage)
    {
        UI_HUDCombat.Instance.ShowReceiveMassage(massage);
    }
}
