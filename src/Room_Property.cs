/*
 * Keeps a multiplayer match's state in Photon room and player custom properties and drives the
 * match from them. Local r_ fields mirror the room properties: RoomProperty_ini fills them first,
 * and Sync_Room_Property refreshes them whenever the room properties change. The master client
 * starts the match by sending the GameStart RPC to everyone and stamps the start time into the
 * room, and the other clients rebuild their countdown from it. Each frame, Update checks for game
 * end, advances the timers, toggles footsteps and measures FPS. RoomProperty_ini must run before
 * PlayerProperty_ini, UserList_ini and ConfirmTeam, since they branch on r_mode.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Reached through the static Instance set in Awake, so only one of these should exist in a scene;
/// other scripts and the methods here read its fields through Instance.
/// </summary>
public class Room_Property : MonoBehaviour
{
    public PhotonView PV;
    public static Room_Property Instance;

    /// <summary>
    /// Accumulates entries across every room Ini_ call, so each call sends all keys added so far,
    /// not just its own.
    /// </summary>
    public ExitGames.Client.Photon.Hashtable propsToSet = new ExitGames.Client.Photon.Hashtable();
    /// <summary>
    /// The player-side counterpart of propsToSet, shared by the Ini_PlayerValue_ methods and
    /// growing across calls in the same way.
    /// </summary>
    public ExitGames.Client.Photon.Hashtable someCustomPropertiesToSet = new ExitGames.Client.Photon.Hashtable();

    public ExitGames.Client.Photon.Hashtable setValue = new ExitGames.Client.Photon.Hashtable();
    public ExitGames.Client.Photon.Hashtable expectedValue = new ExitGames.Client.Photon.Hashtable();

    public ExitGames.Client.Photon.Hashtable setValue_Player = new ExitGames.Client.Photon.Hashtable();
    public ExitGames.Client.Photon.Hashtable expectedValue_Player = new ExitGames.Client.Photon.Hashtable();

    //룸 property

    public string r_mode;
    /// <summary>
    /// The r_ fields below are local copies of the room properties with the same key names;
    /// Sync_Room_Property overwrites them on every room property change.
    /// </summary>
    public bool r_oncombat;
    public bool r_gameend;
    public double r_initime;
    /// <summary>
    /// Team kill totals; Check_GameEnd compares them against TeamBattleWinCount in teambattle mode.
    /// </summary>
    public int r_blueteamkill;
    public int r_redteamkill;
    /// <summary>
    /// Incremented once per player in ConfirmTeam; in zombie mode a value of zero or less counts as
    /// a zombie win in Check_GameEnd.
    /// </summary>
    public int r_peoplecount;
    public int r_zombiecount;

    //room ini
    public int MaxPlayer_Defence;
    public int MaxPlayer_TeamBattle;
    public int MaxPlayer_Zombie;
    public int MaxPlayer_ZombieIO;

    public int Defence_RoomCount;
    public int TeamBattle_RoomCount;
    public int Zombie_RoomCount;
    public int ZombieIO_RoomCount;

    public Transform PlayerRespone_A;
    public Transform PlayerRespone_B;

    //player list

    public int CombatPlayerCount;
    /// <summary>
    /// Index into Player of the character currently spectated; it is picked by AutoShow and read by
    /// View_Camera and Check_FootStep.
    /// </summary>
    public int ViewIndex;
    public float AfterGameEndTime;

    /// <summary>
    /// Must hold at least 100 slots, because AddCombatPlayer and Checked_CombatPlayer index it from
    /// 0 to 99.
    /// </summary>
    public GameObject[] Player;


    /// <summary>
    /// Absolute Photon time at which combat begins, computed as r_initime + WaitingTimeToStart.
    /// </summary>
    public double StartCombatTime;
    /// <summary>
    /// Seconds of combat played so far; Check_Time advances it on the master and
    /// OnPhotonSerializeView copies it to the other clients.
    /// </summary>
    public double GamePlayTime;
    public double GamePlayTime_Set;
    public double WaitingTimeToStart;
    /// <summary>
    /// Seconds left before combat can start; a negative value means the wait is over, which both
    /// CheckCombatStart and the zombie end check require.
    /// </summary>
    public double StartLeaveTime;
    public double GameEndTime;

    public bool PlayerZ_On;
    public string RoomName;
    public UILabel RoomName_T;
    public bool Lobby_Immediate;

    /// <summary>
    /// Set when the GameEnd coroutine begins, so Check_GameEnd and CheckCombatStart act at most
    /// once per match.
    /// </summary>
    public bool GameEnd_Did;

    /// <summary>
    /// Set by the first GameStart RPC this client receives, so repeated RPCs do nothing.
    /// </summary>
    public bool GameStart_B;

    public bool isMaster;

    public GameObject DefenceMode_Ob;
    public GameObject DayNight_Ob;

    /// <summary>
    /// Synced from the view owner by OnPhotonSerializeView; the master's timers in Check_Time only
    /// run while it is true.
    /// </summary>
    public bool OnTimer;
    public bool OnTimer_RestClient;

    public int test;

    public float FPS;
    public bool infinity;

    /// <summary>
    /// Caches the PhotonView used for RPCs and publishes this component as the shared Instance
    /// before any Start runs.
    /// </summary>
    private void Awake()
    {
        PV = GetComponent<PhotonView>();
        Instance = this;
    }

    /// <summary>
    /// Runs the end check before the timers, so a time-based end sees the GamePlayTime from the
    /// previous frame.
    /// </summary>
    public void Update()
    {
       
        Check_GameEnd();
        Check_Time();
        Check_FootStep();
        Check_FPS();
    }

    float time_10 = 0;
    int count = 0;

    /// <summary>
    /// Adds to the same frame-time window as Check_FPS but never shows or resets it.
    /// </summary>
    public void Start_FPS()
    {
        time_10 += Time.deltaTime;
        count += 1;
    }
    /// <summary>
    /// Sums frame times until more than 10 seconds have passed, then stores the average seconds per
    /// frame in FPS and shows its inverse truncated. For example, 10.02 s over 601 frames gives FPS
    /// 0.016672, which is shown as 59.
    /// </summary>
    public void Check_FPS()
    {
        time_10 += Time.deltaTime;
        count += 1;
        if (time_10 > 10)
        {
            FPS = time_10 / count;
            UI_HUDCombat.Instance.PersonalDataName[5].text = "FPS";
            UI_HUDCombat.Instance.PersonalData[5].text = string.Format("{0}", (int)(1 / FPS));
            time_10 = 0;
            count = 0;
        }

    }

    /// <summary>
    /// The first client in the room (player count 1 or less) creates the default keys. Every client
    /// then reads them into the r_ fields, and these casts throw if a key is missing. r_mode itself
    /// is not created here and must already be a room property.
    /// </summary>
    public void RoomProperty_ini()
    {
        if(PhotonNetwork.room.playerCount<=1)
        {
            // Each Ini_ call keeps an existing value, so a key already present in the room is sent
            // back unchanged.
            Ini_RoomValue_Bool("r_oncombat", false);
            Ini_RoomValue_Bool("r_gameend", false);
            Ini_RoomValue_Double("r_initime", 0);
            Ini_RoomValue_Int("r_blueteamkill", 0);
            Ini_RoomValue_Int("r_redteamkill", 0);
            Ini_RoomValue_Int("r_peoplecount", 0);
            Ini_RoomValue_Int("r_zombiecount", 0);
        }

        r_mode = (string)PhotonNetwork.room.customProperties["r_mode"];
        r_oncombat = (bool)PhotonNetwork.room.customProperties["r_oncombat"];
        r_gameend = (bool)PhotonNetwork.room.customProperties["r_gameend"];
        r_initime = (double)PhotonNetwork.room.customProperties["r_initime"];
        r_blueteamkill = (int)PhotonNetwork.room.customProperties["r_blueteamkill"];
        r_redteamkill = (int)PhotonNetwork.room.customProperties["r_redteamkill"];
        r_peoplecount = (int)PhotonNetwork.room.customProperties["r_peoplecount"];
        r_zombiecount = (int)PhotonNetwork.room.customProperties["r_zombiecount"];

        RoomName_T.text = RoomName;

        // The map is chosen from the mode string that was just read.
        StageObjectManager.Instance.Set_Map(r_mode);

        if ((string)PhotonNetwork.room.customProperties["r_mode"] == "defence")
        {
            DefenceMode_Ob.SetActive(true);
            DayNight_Ob.SetActive(true);
            DefenceMode_Ob.GetComponent<DefenceMode>().OnDefenceMode = true;
        }

        // Only sets isMaster to true; the flag is cleared again only when the master switches and
        // CheckMaster runs.
        if (PhotonNetwork.isMasterClient)
        {
            isMaster = true;
        }

       
    }

    /// <summary>
    /// A missing p_kill means this player has never been initialised, so all five stats are
    /// created, with experience starting at 1. Otherwise the existing stats are reset to zero. Uses
    /// r_mode, so RoomProperty_ini must run first.
    /// </summary>
    public void PlayerProperty_ini()
    {
        if (r_mode == "zombie" || r_mode == "zombieio")
        {
            // In both zombie modes p_deadonce ends up false: Ini_PlayerValue_Bool creates it when
            // missing and otherwise goes through Set_PlayerValue_Bool, which changes it to false.
            Ini_PlayerValue_Bool("p_deadonce", false);
        }

        if (PhotonNetwork.player.CustomProperties["p_kill"] == null)
        {
            Ini_PlayerValue_Int("p_gamestep", 0);
            Ini_PlayerValue_Int("p_kill", 0);
            Ini_PlayerValue_Int("p_dead", 0);
            Ini_PlayerValue_Int("p_assist", 0);
            Ini_PlayerValue_Int("p_exp", 1);
        }

        //다시 로그인 해서 들어왓을시 Property 보정
        else
        {
            // Each call passes the current value as the expected one and 0 as the new one. For
            // example, p_kill 7 is sent as 0 expecting 7, while a stat already at 0 sends nothing.
            Set_PlayerValue_Int("p_gamestep", (int)PhotonNetwork.player.CustomProperties["p_gamestep"], 0);
            Set_PlayerValue_Int("p_kill", (int)PhotonNetwork.player.CustomProperties["p_kill"], 0);
            Set_PlayerValue_Int("p_dead", (int)PhotonNetwork.player.CustomProperties["p_dead"], 0);
            Set_PlayerValue_Int("p_assist", (int)PhotonNetwork.player.CustomProperties["p_assist"], 0);
            Set_PlayerValue_Int("p_exp", (int)PhotonNetwork.player.CustomProperties["p_exp"], 0);
        }
    }

    /// <summary>
    /// Only the first player in the room sets up the stage objects; later joiners get them from the
    /// master, for example through Send_StageObject in zombieio.
    /// </summary>
    public void MakeStage_ini()
    {
        if (PhotonNetwork.room.playerCount <= 1)
        {
            //StageObject 최초 Ini 및 Master Client가 Ini 해줌.
            StageObjectManager.Instance.ini_StageObject();
            StageObjectManager.Instance.Ini_StageObject_Master();
        }

    }

    /// <summary>
    /// In team modes the plain name list is refreshed once on every client through an RPC. In
    /// zombieio a coroutine resends a ranked list every second. Other modes show nothing.
    /// </summary>
    public void UserList_ini()
    {
        if (r_mode == "defence" || r_mode == "teambattle" || r_mode == "zombie")
        {
            PV.RPC("ReNewal_UserList", PhotonTargets.All);
        }
        else if (r_mode == "zombieio") // zombie io EXP Rank List
        {
            StartCoroutine("Start_ReNewal_UserList_ZombieIO");
        }
    }

    /// <summary>
    /// Builds a newline-separated list of every nickname in PhotonNetwork.playerList order; the
    /// first name replaces the initial placeholder text.
    /// </summary>
    [PunRPC]
    public void ReNewal_UserList()
    {
        PhotonPlayer[] players = PhotonNetwork.playerList;

        string userList = "aa";
        int count = 0;
        foreach (var player in players)
        {
            if (count == 0)
            {
                userList = player.NickName;
            }
            else
            {
                userList = userList + "\n" + player.NickName;
            }
            count += 1;
        }
        UserSingleton.Instance.UI_HUDCombat.UserList_T.text = userList;
    }

    /// <summary>
    /// Started by name, so StopCoroutine with the same string can end it. It sends the ranking RPC
    /// to all clients once per second for up to 100000 iterations.
    /// </summary>
    private IEnumerator Start_ReNewal_UserList_ZombieIO()
    {
        for(int i=0;i<100000;i++)
        {
            PV.RPC("ReNewal_UserList_ZombieIO", PhotonTargets.All);
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Ranks players by their p_exp property. A missing or non-int value counts as 0, and ties keep
    /// playerList order because LINQ orderby is a stable sort.
    /// </summary>
    [PunRPC]
    public void ReNewal_UserList_ZombieIO()
    {

        List<KeyValuePair<string, int>> userPoints = new List<KeyValuePair<string, int>>();

        PhotonPlayer[] players = PhotonNetwork.playerList;

        foreach (var player in players)
        {
            userPoints.Add(new KeyValuePair<string, int>(player.NickName, (player.customProperties["p_exp"] as int?) ?? 0));
        }


        // Example: A with 5 and B with 9 produce the lines "#1. B (9)" and "#2. A (5)".
        var sortedUserList = from entry in userPoints
                             orderby entry.Value descending
                             select new { Id = entry.Key, Point = entry.Value };


        string userList = "aa";
        string userLine = "bb";
        int count = 1;
        foreach (var user in sortedUserList)
        {
            if (count == 1)
            {
                // Comparing the nickname with the local player's name picks out this client's own
                // line, which gets a colour tag in front of it.
                if (user.Id == PlayerController_Z.Instance.PlayerName_S)
                {
                    userList = "[7AFF7B]" + "#" + string.Format("{0}", count) + ". " + user.Id + " ("+ user.Point +")";
                    
                }
                else
                {
                    userList = "#" + string.Format("{0}", count) + ". " + user.Id + " (" + user.Point + ")";
                }

                
            }
            else
            {
                if (user.Id == PlayerController_Z.Instance.PlayerName_S)
                {
                    userLine = "[7AFF7B]" + "#" + string.Format("{0}", count) + ". " + user.Id + " (" + user.Point + ")";
                    userList = userList + "\n" + userLine;
                }
                else
                {
                    userLine = "#" + string.Format("{0}", count) + ". " + user.Id + " (" + user.Point + ")";
                    userList = userList + "\n" + userLine;
                }

               
            }
            count += 1;
        }

        // Each client writes the result to its own HUD, so the highlight differs per client even
        // though the ranking is the same.
        UI_HUDCombat.Instance.UserList_Sort_T.text = userList;

    }


    // =========================================== Player 리스트에 넣거나 빼줌 (StageObjectManager.cs 에서 사용)
    public void AddCombatPlayer(GameObject Value)
    {
        // Stores the object in the first empty slot; if all 100 are filled, the object is silently
        // not added.
        for(int i=0;i<100;i++)
        {
            if(Player[i]==null)
            {
                Player[i] = Value;
                break;
            }
        }

        // Keeps the index of the last filled slot, so the count is the highest index plus one
        // rather than the number of entries. For example, slots 0 and 2 filled give 3.
        for (int i =0;i<100;i++)
        {
            if (Player[i] != null)
            {
                CombatPlayerCount = i + 1;
            }
        }
    }

    /// <summary>
    /// Coroutine that picks a new player to spectate every 5 seconds, for up to 10000 rounds, but
    /// only while Step_InRoom is 1 and more than one combat player is active.
    /// </summary>
    public IEnumerator AutoShow()
    {
        for (int i = 0; i < 10000; i++)
        {
            if (PlayerController_Z.Instance.Step_InRoom == 1)
            {
                // Recounts CombatPlayerCount as the number of active players before the random
                // pick.
                Checked_CombatPlayer();

                if (CombatPlayerCount > 1)
                {
                    // The int overload of Random.RandomRange excludes the upper bound, so the
                    // index falls between 0 and CombatPlayerCount - 1.
                    ViewIndex = Random.RandomRange(0, CombatPlayerCount);

                    // If the picked slot is empty or inactive, the first active slot whose object
                    // name differs from the local player's name is used. If none is found,
                    // ViewIndex keeps the bad pick.
                    if (Player[ViewIndex] == null || Player[ViewIndex].activeInHierarchy == false)
                    {
                        for (int j = 0; j < CombatPlayerCount; j++)
                        {
                            if (Player[j] != null && Player[j].activeInHierarchy == true)
                            {
                                if (Player[j].name != PlayerController_Z.Instance.PlayerName_S)
                                {
                                    ViewIndex = j;
                                    break;
                                }

                            }
                        }
                    }
                    else
                    {
                        // If the pick is the local player, the first non-null slot with another
                        // name is used instead.
                        if (Player[ViewIndex].name == PlayerController_Z.Instance.PlayerName_S)
                        {
                            for (int j = 0; j < CombatPlayerCount; j++)
                            {
                                if (Player[j] != null && Player[j].name != PlayerController_Z.Instance.PlayerName_S)
                                {
                                    ViewIndex = j;
                                    break;
                                }

                            }
                        }

                    }

                }
            }

            yield return new WaitForSeconds(5);
        }
    }

    /// <summary>
    /// Does nothing until PlayerZ_On is set. While spectating (Step_InRoom 1), the footstep sound
    /// object is active exactly when the viewed player's RunVector is non-zero.
    /// </summary>
    public void Check_FootStep()
    {
        if (PlayerZ_On == false)
            return;

        if(PlayerController_Z.Instance.Step_InRoom == 1)
        {
            if (Player[ViewIndex] != null && Player[ViewIndex].activeInHierarchy == true)
            {
                if (Player[ViewIndex].GetComponent<PlayerController_Z>().RunVector != Vector3.zero)
                {
                    SoundManager.Instance.FootStep.gameObject.SetActive(true);
                }
                else
                {
                    SoundManager.Instance.FootStep.gameObject.SetActive(false);
                }
            }
        }
    }
   

    /// <summary>
    /// Puts the camera 10 units up and 10 units along +z from the viewed player and points it at
    /// that player. It leaves the camera alone when the slot is empty or inactive.
    /// </summary>
    public void View_Camera()
    {
        if (Player[ViewIndex] != null && Player[ViewIndex].activeInHierarchy == true)
        {
            PlayerController_Z.Instance.MainCamera.transform.position = Player[ViewIndex].transform.position + new Vector3(0, 10, 10);
            PlayerController_Z.Instance.MainCamera.transform.LookAt(Player[ViewIndex].transform);
        }

    }

    /// <summary>
    /// Counts active, non-null entries in all 100 slots; unlike AddCombatPlayer, gaps between
    /// filled slots do not raise the count.
    /// </summary>
    public void Checked_CombatPlayer()
    {
        int Count = 0;
        for (int i = 0; i < 100; i++)
        {
            if (Player[i] != null && Player[i].activeInHierarchy == true)
            {
                Count += 1;
            }
        }

        CombatPlayerCount = Count;
    }
    // ========================= ========================= end

    public void TestText()
    {
        for (int i = 0; i < 8; i++)
        {
            //RoomData
            if (PhotonNetwork.room.CustomProperties[UI_HUDCombat.Instance.RoomData_String[i]] != null)
            {
                UI_HUDCombat.Instance.RoomDataName[i].text = UI_HUDCombat.Instance.RoomData_String[i];
                UI_HUDCombat.Instance.RoomData[i].text = string.Format("{0}", PhotonNetwork.room.CustomProperties[UI_HUDCombat.Instance.RoomData_String[i]]);
            }

            //PlayerData
            if (PhotonNetwork.player.CustomProperties[UI_HUDCombat.Instance.PersonalData_String[i]] != null)
            {
                UI_HUDCombat.Instance.PersonalDataName[i].text = UI_HUDCombat.Instance.PersonalData_String[i];
                UI_HUDCombat.Instance.PersonalData[i].text = string.Format("{0}", PhotonNetwork.player.CustomProperties[UI_HUDCombat.Instance.PersonalData_String[i]]);
            }
        }

        UI_HUDCombat.Instance.RoomDataName[8].text = "CombatPlayerCount";
        UI_HUDCombat.Instance.RoomData[8].text = string.Format("{0}", CombatPlayerCount);


        //DisPlay 수동으로 세팅.
        if (r_mode == "defence")
        {
            UI_HUDCombat.Instance.DisPlayDataName[0].text = "MaxPlayer";
            // The byte cast wraps values above 255; for example, 300 is shown as 44.
            UI_HUDCombat.Instance.DisPlayData[0].text = string.Format("{0}", (byte)Room_Property.Instance.MaxPlayer_Defence);
        }
        else if (r_mode == "teambattle")
        {
            UI_HUDCombat.Instance.DisPlayDataName[0].text = "MaxPlayer";
            UI_HUDCombat.Instance.DisPlayData[0].text = string.Format("{0}", (byte)Room_Property.Instance.MaxPlayer_TeamBattle);
        }
        else if (r_mode == "zombie")
        {
            UI_HUDCombat.Instance.DisPlayDataName[0].text = "MaxPlayer";
            UI_HUDCombat.Instance.DisPlayData[0].text = string.Format("{0}", (byte)Room_Property.Instance.MaxPlayer_Zombie);
        }
        else if (r_mode == "zombieio")
        {
            UI_HUDCombat.Instance.DisPlayDataName[0].text = "MaxPlayer";
            UI_HUDCombat.Instance.DisPlayData[0].text = string.Format("{0}", (byte)Room_Property.Instance.MaxPlayer_ZombieIO);
        }

        UI_HUDCombat.Instance.DisPlayDataName[1].text = "Player_Property.Instance.MyCharacterBoundColorStep";
        UI_HUDCombat.Instance.DisPlayData[1].text = string.Format("{0}", Player_Property.Instance.MyCharacterBoundColorStep);

        UI_HUDCombat.Instance.DisPlayDataName[2].text = "RoomName";
        UI_HUDCombat.Instance.DisPlayData[2].text = string.Format("{0}", RoomName);

        UI_HUDCombat.Instance.DisPlayDataName[3].text = "StartCombatTime";
        // The "#,#.##" format groups thousands and keeps up to two decimals, so 1234.567 is shown
        // as "1,234.57", and 0 is shown as an empty string.
        UI_HUDCombat.Instance.DisPlayData[3].text = string.Format("{0}", StartCombatTime.ToString("#,#.##"));

        UI_HUDCombat.Instance.DisPlayDataName[4].text = "GamePlayTime";
        UI_HUDCombat.Instance.DisPlayData[4].text = string.Format("{0}", GamePlayTime.ToString("#,#.##"));

        UI_HUDCombat.Instance.DisPlayDataName[5].text = "GamePlayTime_Set";
        UI_HUDCombat.Instance.DisPlayData[5].text = string.Format("{0}", GamePlayTime_Set.ToString("#,#.##"));

        UI_HUDCombat.Instance.DisPlayDataName[6].text = "IniTime";
        UI_HUDCombat.Instance.DisPlayData[6].text = string.Format("{0}", r_initime.ToString("#,#.##"));

        UI_HUDCombat.Instance.DisPlayDataName[7].text = "StartLeaveTime";
        UI_HUDCombat.Instance.DisPlayData[7].text = string.Format("{0}", StartLeaveTime.ToString("#,#.##"));

        UI_HUDCombat.Instance.DisPlayDataName[8].text = "GameEndTime";
        UI_HUDCombat.Instance.DisPlayData[8].text = string.Format("{0}", GameEndTime.ToString("#,#.##"));

        UI_HUDCombat.Instance.DisPlayDataName[14].text = "HumanEquip";
        // Reads the integer stored under the key EquipHuman through ES2.
        UI_HUDCombat.Instance.DisPlayData[14].text = string.Format("{0}", ES2.Load<int>("EquipHuman"));

        UI_HUDCombat.Instance.DisPlayDataName[15].text = "CurWeapon";
        UI_HUDCombat.Instance.DisPlayData[15].text = string.Format("{0}", PlayerController_Z.Instance.CurWeapon);
    }

    /// <summary>
    /// Coroutine that decides when the play button is shown. Team modes and zombieio show it once.
    /// Zombie mode checks every second: it hides the button and stops once Step_InRoom reaches 3,
    /// and shows it while combat has not started.
    /// </summary>
    public IEnumerator Check_PlayButton()
    {
        if (r_mode == "defence")
        {
            UI_HUDCombat.Instance.PlayButton.SetActive(true);
            yield return null;
        }
        else if (r_mode == "teambattle")
        {
            UI_HUDCombat.Instance.PlayButton.SetActive(true);
            yield return null;
        }
        else if (r_mode == "zombie")
        {
            for (int i = 0; i < 100000; i++)
            {
                if (PlayerController_Z.Instance.Step_InRoom == 3)
                {
                    UI_HUDCombat.Instance.PlayButton.SetActive(false);
                    break;
                }
                else
                {
                    if (r_oncombat == false)
                    {
                        UI_HUDCombat.Instance.PlayButton.SetActive(true);
                    }

                }
                yield return new WaitForSeconds(1);
            }
        }
        else if (r_mode == "zombieio")
        {
            UI_HUDCombat.Instance.PlayButton.SetActive(true);
            yield return null;
        }
    }

    /// <summary>
    /// Counts players on each PUN team, then picks this player's team from r_mode. In teambattle
    /// the player joins the smaller team; for example, blue 3 and red 2 gives Team B.
    /// </summary>
    public void ConfirmTeam()
    {
        PhotonPlayer[] players = PhotonNetwork.playerList;

        int blue_num=0;
        int red_num=0;

        foreach (var player in players)
        {
            if (player.GetTeam() == PunTeams.Team.blue)
            {
                blue_num += 1;
            }

            if (player.GetTeam() == PunTeams.Team.red)
            {
                red_num += 1;
            }

          
        }

        if(r_mode=="defence")
        {
            PlayerController_Z.Instance.PlayerTag = "Team A";
            Set_Team_A();
        }
        else if(r_mode == "teambattle")
        {
            if (blue_num > red_num)
            {
                PlayerController_Z.Instance.PlayerTag = "Team B";
                Set_Team_B();
            }
            else if (blue_num < red_num)
            {
                PlayerController_Z.Instance.PlayerTag = "Team A";
                Set_Team_A();
            }
            else
            {
                // On a tie, a player already on red stays on Team B and everyone else goes to Team
                // A; the tag is set inside Set_Team_A and Set_Team_B.
                if (PhotonNetwork.player.GetTeam() == PunTeams.Team.red)
                {
                    Set_Team_B();
                }
                else
                {
                    Set_Team_A();
                }
                          
            }
        }
       else  if (r_mode == "zombie")
        {
            PlayerController_Z.Instance.PlayerTag = "Team A";
            Set_Team_A();
        }
        else if ( r_mode == "zombieio")
        {
            PlayerController_Z.Instance.PlayerTag = "None";
            Set_Team_None();
        }

        // Adds one to r_peoplecount by compare-and-swap against the value just read, so the update
        // only applies if no other client changed it in between.
        int Value = (int)PhotonNetwork.room.customProperties["r_peoplecount"];
        Set_RoomValue_int("r_peoplecount", Value, Value + 1);
        UserSingleton.Instance.PlayerTag = PlayerController_Z.Instance.PlayerTag;

        // The assigned tag names must exist in the project's tag list for this assignment to work.
        PlayerController_Z.Instance.gameObject.tag = PlayerController_Z.Instance.PlayerTag;
    }

    /// <summary>
    /// Puts this player on blue and moves its head and body colliders to layer 12.
    /// </summary>
    public void Set_Team_A()
    {
        PlayerController_Z.Instance.PlayerTag = "Team A";
        PhotonNetwork.player.SetTeam(PunTeams.Team.blue);
        PlayerController_Z.Instance.HeadCollider.layer = 12;
        PlayerController_Z.Instance.BodyCollider.layer = 12;
  
        // The mask leaves out the two named collider layers and layer 12, the layer just given to
        // this player's own colliders.
        PlayerController_Z.Instance.layerMask = ~((1 << LayerMask.NameToLayer("RecongnintionCollider")) |     //11층 제외
              ((1 << LayerMask.NameToLayer("MeleeAttackCollider"))|(1<<12)));
    }

    /// <summary>
    /// The red-team version of Set_Team_A, using layer 13 for the colliders and for the mask.
    /// </summary>
    public void Set_Team_B()
    {
        PlayerController_Z.Instance.PlayerTag = "Team B";
        PhotonNetwork.player.SetTeam(PunTeams.Team.red);
        PlayerController_Z.Instance.HeadCollider.layer = 13;
        PlayerController_Z.Instance.BodyCollider.layer = 13;

        PlayerController_Z.Instance.layerMask = ~((1 << LayerMask.NameToLayer("RecongnintionCollider")) |     //11층 제외
                ((1 << LayerMask.NameToLayer("MeleeAttackCollider")) | (1 << 13)));

    }

    /// <summary>
    /// Moves the colliders to layer 14 but does not change layerMask, so whatever mask was set
    /// earlier stays in place.
    /// </summary>
    public void Set_Team_None()
    {
        PlayerController_Z.Instance.PlayerTag = "None";
        PhotonNetwork.player.SetTeam(PunTeams.Team.none);
        PlayerController_Z.Instance.HeadCollider.layer = 14;
        PlayerController_Z.Instance.BodyCollider.layer = 14;
    }


    // ================================================= Room Add >> Properties
    public void Ini_RoomValue_Bool(string Name, bool value)
    {
        if (PhotonNetwork.room.CustomProperties[Name] == null)
        {
            propsToSet.Add(Name, value);
            PhotonNetwork.room.SetCustomProperties(propsToSet, null, false);
        }
        else
        {
            bool OldValue = (bool)PhotonNetwork.room.CustomProperties[Name];

            propsToSet.Add(Name, OldValue);
            PhotonNetwork.room.SetCustomProperties(propsToSet, null, false);

        }
    }
    /// <summary>
    /// Changes the key only if it holds a different value. The current value is passed as the
    /// expected one, so the server applies the change only if the key still has that value. A
    /// missing key makes the unboxing cast throw.
    /// </summary>
    public void Set_RoomValue_Bool(string Name, bool newValue)
    {

        bool PreValue = (bool)PhotonNetwork.room.CustomProperties[Name];

        if (newValue != PreValue)
        {
            ExitGames.Client.Photon.Hashtable setValue = new ExitGames.Client.Photon.Hashtable();
            ExitGames.Client.Photon.Hashtable expectedValue = new ExitGames.Client.Photon.Hashtable();
            setValue.Add(Name, newValue);
            expectedValue.Add(Name, PreValue);

            PhotonNetwork.room.SetCustomProperties(setValue, expectedValue, false);
        }
    }

    /// <summary>
    /// Same pattern as Ini_RoomValue_Bool for a double; the stored value must be a boxed double,
    /// and an int does not cast.
    /// </summary>
    public void Ini_RoomValue_Double(string Name, double value)
    {
        if (PhotonNetwork.room.CustomProperties[Name] == null)
        {
            propsToSet.Add(Name, value);
            PhotonNetwork.room.SetCustomProperties(propsToSet, null, false);
        }
        else
        {
            double OldValue = (double)PhotonNetwork.room.CustomProperties[Name];

            propsToSet.Add(Name, OldValue);
            PhotonNetwork.room.SetCustomProperties(propsToSet, null, false);

        }
    }
    /// <summary>
    /// Compare-and-swap write for a double room key, skipped when the value is unchanged.
    /// </summary>
    public void Set_RoomValue_Double(string Name, double newValue)
    {

        double PreValue = (double)PhotonNetwork.room.CustomProperties[Name];

        if (newValue != PreValue)
        {
            ExitGames.Client.Photon.Hashtable setValue = new ExitGames.Client.Photon.Hashtable();
            ExitGames.Client.Photon.Hashtable expectedValue = new ExitGames.Client.Photon.Hashtable();
            setValue.Add(Name, newValue);
            expectedValue.Add(Name, PreValue);

            PhotonNetwork.room.SetCustomProperties(setValue, expectedValue, false);
        }
    }

    /// <summary>
    /// Same pattern as Ini_RoomValue_Bool for an int key.
    /// </summary>
    public void Ini_RoomValue_Int(string Name, int value)
    {
        if (PhotonNetwork.room.CustomProperties[Name] == null)
        {
            propsToSet.Add(Name, value);
            PhotonNetwork.room.SetCustomProperties(propsToSet, null, false);
        }
        else
        {
            int OldValue = (int)PhotonNetwork.room.CustomProperties[Name];

            propsToSet.Add(Name, OldValue);
            PhotonNetwork.room.SetCustomProperties(propsToSet, null, false);

        }
    }

    /// <summary>
    /// Increments an int room key by compare-and-swap. If another client updated it first, the
    /// expected value no longer matches and this increment is dropped instead of retried.
    /// </summary>
    public void Set_RoomValue_PlusOne(string Name)
    {
        int PreValue = (int)PhotonNetwork.room.CustomProperties[Name];

        int newValue = PreValue + 1;

        if (newValue != PreValue)
        {
            ExitGames.Client.Photon.Hashtable setValue = new ExitGames.Client.Photon.Hashtable();
            ExitGames.Client.Photon.Hashtable expectedValue = new ExitGames.Client.Photon.Hashtable();
            setValue.Add(Name, newValue);
            expectedValue.Add(Name, PreValue);

            PhotonNetwork.room.SetCustomProperties(setValue, expectedValue, false);
        }
    }

    /// <summary>
    /// Unlike the other setters, the caller supplies the expected old value, so a stale argument
    /// makes the server reject the write.
    /// </summary>
    public void Set_RoomValue_int(string Name, int value, int newValue)
    {
        if (newValue != value)
        {

            ExitGames.Client.Photon.Hashtable setValue = new ExitGames.Client.Photon.Hashtable();
            ExitGames.Client.Photon.Hashtable expectedValue = new ExitGames.Client.Photon.Hashtable();
            setValue.Add(Name, newValue);
            expectedValue.Add(Name, value);

            PhotonNetwork.room.SetCustomProperties(setValue, expectedValue, false);
        }
    }

    /// <summary>
    /// Same pattern as Ini_RoomValue_Bool for a string key.
    /// </summary>
    public void Ini_RoomValue_String(string Name, string value)
    {
        if (PhotonNetwork.room.CustomProperties[Name] == null)
        {
            propsToSet.Add(Name, value);
            PhotonNetwork.room.SetCustomProperties(propsToSet, null, false);
        }
        else
        {
            string OldValue = (string)PhotonNetwork.room.CustomProperties[Name];

            propsToSet.Add(Name, OldValue);
            PhotonNetwork.room.SetCustomProperties(propsToSet, null, false);

        }
    }

    /// <summary>
    /// Compare-and-swap write for a string room key, skipped when the string is unchanged.
    /// </summary>
    public void Set_RoomValue_String(string Name, string newValue)
    {

        string PreValue = (string)PhotonNetwork.room.CustomProperties[Name];

        if (newValue != PreValue)
        {
            ExitGames.Client.Photon.Hashtable setValue = new ExitGames.Client.Photon.Hashtable();
            ExitGames.Client.Photon.Hashtable expectedValue = new ExitGames.Client.Photon.Hashtable();
            setValue.Add(Name, newValue);
            expectedValue.Add(Name, PreValue);

            PhotonNetwork.room.SetCustomProperties(setValue, expectedValue, false);
        }
    }


    // ================================================= Players Add >> Properties
    public void Ini_PlayerValue_Bool(string Name, bool value)
    {
        if (PhotonNetwork.player.CustomProperties[Name] == null)
        {
            someCustomPropertiesToSet.Add(Name, value);
            PhotonNetwork.player.SetCustomProperties(someCustomPropertiesToSet, null, false);
        }
        else
        {
            Set_PlayerValue_Bool(Name, value);
        }
    }
    /// <summary>
    /// Compare-and-swap on the local player's properties, skipped when the value is unchanged. A
    /// missing key throws at the cast.
    /// </summary>
    public void Set_PlayerValue_Bool(string Name, bool newValue)
    {

        bool PreValue = (bool)PhotonNetwork.player.CustomProperties[Name];

        if (newValue != PreValue)
        {
            ExitGames.Client.Photon.Hashtable setValue = new ExitGames.Client.Photon.Hashtable();
            ExitGames.Client.Photon.Hashtable expectedValue = new ExitGames.Client.Photon.Hashtable();
            setValue.Add(Name, newValue);
            expectedValue.Add(Name, PreValue);

            PhotonNetwork.player.SetCustomProperties(setValue, expectedValue, false);
        }
    }

    /// <summary>
    /// Creates the player key when it is missing; otherwise it sends the existing value again.
    /// </summary>
    public void Ini_PlayerValue_Int(string Name, int value)
    {
        if (PhotonNetwork.player.CustomProperties[Name] == null)
        {
            someCustomPropertiesToSet.Add(Name, value);
            PhotonNetwork.player.SetCustomProperties(someCustomPropertiesToSet, null, false);
        }
        else
        {
            int OldValue = (int)PhotonNetwork.player.CustomProperties[Name];
            someCustomPropertiesToSet.Add(Name, OldValue);
            PhotonNetwork.player.SetCustomProperties(someCustomPropertiesToSet, null, false);
        }
    }

    /// <summary>
    /// Adds one to a local player int key, guarded by the value read just before.
    /// </summary>
    public void Set_PlayerValue_PlusOne(string Name)
    {
        int PreValue = (int)PhotonNetwork.player.CustomProperties[Name];

        int newValue = PreValue + 1;

        if (newValue != PreValue)
        {
            ExitGames.Client.Photon.Hashtable setValue = new ExitGames.Client.Photon.Hashtable();
            ExitGames.Client.Photon.Hashtable expectedValue = new ExitGames.Client.Photon.Hashtable();
            setValue.Add(Name, newValue);
            expectedValue.Add(Name, PreValue);

            PhotonNetwork.player.SetCustomProperties(setValue, expectedValue, false);
        }

    }

    /// <summary>
    /// Player-side version of Set_RoomValue_int, with the expected value supplied by the caller.
    /// </summary>
    public void Set_PlayerValue_Int(string Name, int value, int newValue)
    {
        if (newValue != value)
        {

            ExitGames.Client.Photon.Hashtable setValue = new ExitGames.Client.Photon.Hashtable();
            ExitGames.Client.Photon.Hashtable expectedValue = new ExitGames.Client.Photon.Hashtable();
            setValue.Add(Name, newValue);
            expectedValue.Add(Name, value);

            PhotonNetwork.player.SetCustomProperties(setValue, expectedValue, false);
        }
    }

    /// <summary>
    /// Reloads every r_ field from the room properties; each cast throws if its key is absent.
    /// </summary>
    private void Sync_Room_Property()
    {
        r_mode = (string)PhotonNetwork.room.customProperties["r_mode"];
        r_oncombat = (bool)PhotonNetwork.room.customProperties["r_oncombat"];
        r_gameend = (bool)PhotonNetwork.room.customProperties["r_gameend"];
        r_initime = (double)PhotonNetwork.room.customProperties["r_initime"];
        r_blueteamkill = (int)PhotonNetwork.room.customProperties["r_blueteamkill"];
        r_redteamkill = (int)PhotonNetwork.room.customProperties["r_redteamkill"];
        r_peoplecount = (int)PhotonNetwork.room.customProperties["r_peoplecount"];
        r_zombiecount = (int)PhotonNetwork.room.customProperties["r_zombiecount"];
    }
    /// <summary>
    /// Copies the local player's PUN score into AssistCount.
    /// </summary>
    private void Sync_Player_Property()
    {
        PlayerController_Z.Instance.AssistCount = PhotonNetwork.player.GetScore();
    }

    // ================================================= HUD TeamScore
    public void SetTeamScore()
    {
        //팀배틀 Score Ini
        if (r_mode == "teambattle")
        {
            if (PlayerController_Z.Instance.Step_InPlayer < 3)
            {
                //인게임, 팀배틀
                UI_HUDCombat.Instance.BlueTeamKill_InView.text = string.Format("{0}", r_blueteamkill);
                UI_HUDCombat.Instance.RedTeamKill_InView.text = string.Format("{0}", r_redteamkill);
            }

            if (PlayerController_Z.Instance.Step_InPlayer == 3)
            {
                // Traced per team: a blue player gets A set to blue kills and B set to red kills,
                // and a red player gets B set to blue kills and A set to red kills.
                if (PhotonNetwork.player.GetTeam() == PunTeams.Team.blue)
                {
                    UI_HUDCombat.Instance.Score_Ateam_int = (int)PhotonNetwork.room.CustomProperties["r_blueteamkill"];
                    UI_HUDCombat.Instance.Score_Ateam.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Ateam_int);
                    UI_HUDCombat.Instance.Score_Ateam_InHUD.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Ateam_int);
                }
                else
                {
                    UI_HUDCombat.Instance.Score_Bteam_int = (int)PhotonNetwork.room.CustomProperties["r_blueteamkill"];
                    UI_HUDCombat.Instance.Score_Bteam.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Bteam_int);
                    UI_HUDCombat.Instance.Score_Bteam_InHUD.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Bteam_int);
                }

                if (PhotonNetwork.player.GetTeam() == PunTeams.Team.red)
                {
                    UI_HUDCombat.Instance.Score_Ateam_int = (int)PhotonNetwork.room.CustomProperties["r_redteamkill"];
                    UI_HUDCombat.Instance.Score_Ateam.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Ateam_int);
                    UI_HUDCombat.Instance.Score_Ateam_InHUD.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Ateam_int);
                }
                else
                {
                    UI_HUDCombat.Instance.Score_Bteam_int = (int)PhotonNetwork.room.CustomProperties["r_redteamkill"];
                    UI_HUDCombat.Instance.Score_Bteam.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Bteam_int);
                    UI_HUDCombat.Instance.Score_Bteam_InHUD.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Bteam_int);
                }
            }
        }
        else if (Instance.r_mode == "zombie")
        {
            // Zombie mode shows r_peoplecount as the alive count.
            UI_HUDCombat.Instance.Score_Alive_int = r_peoplecount;
            UI_HUDCombat.Instance.Score_Alive_InHUD.text = string.Format("{0}", UI_HUDCombat.Instance.Score_Alive_int);
        }
        else
        {

        }
    }

    // ================================================= 게임 End Check
    private void Check_GameEnd()
    {
        if (GameEnd_Did == true)
            return;

        if (r_mode == "teambattle")
        {
            if (Instance.r_blueteamkill >= GamebalanceManager.Instance.TeamBattleWinCount)
            {
                StartCoroutine(GameEnd("BlueTeamWin"));
                return;
            }
            else if (Instance.r_redteamkill >= GamebalanceManager.Instance.TeamBattleWinCount)
            {
                StartCoroutine(GameEnd("RedTeamWin"));
                return;
            }
        }
        else if(r_mode == "zombie")
        {
            // During zombie combat, play time past GamePlayTime_Set is a human win; otherwise no
            // people left is a zombie win.
            if(r_oncombat == true)
            {
                if(GamePlayTime_Set<GamePlayTime)
                {
                    StartCoroutine(GameEnd("Human Win"));
                }
                else if (r_peoplecount <= 0)
                {
                    StartCoroutine(GameEnd("Zombie Win"));
                }
            }
            else
            {
                // After the start countdown, the end checks apply even without combat: a room
                // already marked ended, time over, or no people left.
                if (StartLeaveTime < 0)
                {
                    if (r_gameend == true)
                    {
                        StartCoroutine(GameEnd("Human Win"));
                    }
                    else if (GamePlayTime_Set < GamePlayTime)
                    {
                        StartCoroutine(GameEnd("Human Win"));
                    }
                    else if (r_peoplecount <= 0)
                    {
                        StartCoroutine(GameEnd("Zombie Win"));
                    }
                }
            }


        }
    }

    /// <summary>
    /// StartCoroutine runs this up to its first yield right away, so GameEnd_Did is already set
    /// before Check_GameEnd runs in the next frame.
    /// </summary>
    public IEnumerator GameEnd(string value)
    {
        GameEnd_Did = true;
        // The compare-and-swap writes do nothing when the room already has these values, for
        // example when another client ended the game first.
        Set_RoomValue_Bool("r_gameend", true);
        Set_RoomValue_Bool("r_oncombat", false);

        // Players below Step_InRoom 3 only see a plain end message and no reward.
        if (PlayerController_Z.Instance.Step_InRoom < 3)
        {
            UI_HUDCombat.Instance.Reward_GameOver_T.gameObject.SetActive(false);
            UI_HUDCombat.Instance.Reward_GameOver_Icon.gameObject.SetActive(false);
            UI_HUDCombat.Instance.RedText.text = "GameEnd";
        }
        else
        {
            if (r_mode == "teambattle")
            {
                
                UI_HUDCombat.Instance.GameOver_Gold.SetActive(true);

                // Team A counts as blue and Team B as red; the result message and the coin reward
                // are chosen by comparing the winner string with the local team.
                if (PlayerController_Z.Instance.PlayerTag == "Team A")
                {
                    if (value == "BlueTeamWin")
                    {
                        UI_HUDCombat.Instance.RedText.text = "VITORY";
                        UI_HUDCombat.Instance.Reward_GameOver_T.text = "Reward Coin : " + string.Format("{0}", GamebalanceManager.Instance.Reward_TeamBattle_Win);
                        Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_TeamBattle_Win);

                    }
                    else
                    {
                        UI_HUDCombat.Instance.RedText.text = "DEFEAT";
                        UI_HUDCombat.Instance.Reward_GameOver_T.text = "Reward Coin : " + string.Format("{0}", GamebalanceManager.Instance.Reward_Teambattle_Lost);
                        Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_Teambattle_Lost);
                    }

                }
                else if (PlayerController_Z.Instance.PlayerTag == "Team B")
                {
                    if (value == "RedTeamWin")
                    {
                        UI_HUDCombat.Instance.RedText.text = "VITORY";
                        UI_HUDCombat.Instance.Reward_GameOver_T.text = "Reward Coin : " + string.Format("{0}", GamebalanceManager.Instance.Reward_TeamBattle_Win);
                        Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_TeamBattle_Win);
                    }
                    else
                    {
                        UI_HUDCombat.Instance.RedText.text = "DEFEAT";
                        UI_HUDCombat.Instance.Reward_GameOver_T.text = "Reward Coin : " + string.Format("{0}", GamebalanceManager.Instance.Reward_Teambattle_Lost);
                        Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_Teambattle_Lost);
                    }
                }
                else
                {
                    UI_HUDCombat.Instance.RedText.text = "Game End";
                }
            }
            else if (r_mode == "zombie")
            {
                // In zombie mode Team A wins with "Human Win" and Team B wins with "Zombie Win",
                // and the reward follows.
                UI_HUDCombat.Instance.RedText.text = value;
                UI_HUDCombat.Instance.Top_GameOver_T.text = value;
                UI_HUDCombat.Instance.TimeToEnd.gameObject.SetActive(false);
                UI_HUDCombat.Instance.GameOver_Gold.SetActive(true);

                if (PlayerController_Z.Instance.PlayerTag == "Team A")
                {
                    if (value == "Human Win")
                    {
                        UI_HUDCombat.Instance.Bottom_GameOver_T.text = "Reward Coin : " + string.Format("{0}", GamebalanceManager.Instance.Reward_Zombie_Win);
                        Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_Zombie_Win);
                    }
                    else
                    {
                        UI_HUDCombat.Instance.Bottom_GameOver_T.text = "Reward Coin : " + string.Format("{0}", GamebalanceManager.Instance.Reward_Zombie_Lost);
                        Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_Zombie_Lost);
                    }

                }
                else if (PlayerController_Z.Instance.PlayerTag == "Team B")
                {
                    if (value == "Zombie Win")
                    {
                        UI_HUDCombat.Instance.Bottom_GameOver_T.text = "Reward Coin : " + string.Format("{0}", GamebalanceManager.Instance.Reward_Zombie_Win);
                        Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_Zombie_Win);
                    }
                    else
                    {
                        UI_HUDCombat.Instance.Bottom_GameOver_T.text = "Reward Coin : " + string.Format("{0}", GamebalanceManager.Instance.Reward_Zombie_Lost);
                        Rewards.Instance.Give_GameCoin(GamebalanceManager.Instance.Reward_Zombie_Lost);
                    }
                }
            }
        }

        if (r_mode != "defence")
        {
            UI_HUDCombat.Instance.RedText.gameObject.SetActive(true);
        }


        // The message stays up for AfterGameEndTime seconds before the result popups open.
        yield return new WaitForSeconds(AfterGameEndTime);


        UI_HUDCombat.Instance.RedText.gameObject.SetActive(false);

        if (r_mode == "teambattle")
        {
            // Only clients whose isMaster is false call ShowInterstitialAd before the score popup.
            if (Instance.isMaster == false)
            {
                Admop_Ads.Instance.ShowInterstitialAd();
            }
            UI_HUDCombat.Instance.Confirm_GameEnd.SetActive(true);

            UI_HUDCombat.Instance.PopUpBackGround.SetActive(true);
            UI_HUDCombat.Instance.Open_PopUp_Score();
        }
        else if (r_mode == "zombie")
        {
            UI_HUDCombat.Instance.Open_GameEnd_PopUp(false);
            UI_HUDCombat.Instance.Top_GameOver_T.text = value;
        }

       
    }

    // ================================================= 게임 Start Check
    public void CheckCombatStart()
    {
        if (isMaster != true)
            return;

        if (r_oncombat == true)
            return;

        if (GameEnd_Did == true)
            return;

        if(r_mode == "defence")
        {
            if (CombatPlayerCount >= 1)
            {
                PV.RPC("GameStart", PhotonTargets.All);
            }
        }
        else
        {
            if (StartLeaveTime < 0)
            {
                if (CombatPlayerCount >= 2)
                {
                    PV.RPC("GameStart", PhotonTargets.All);
                }
            }
        }
        
    }

    /// <summary>
    /// Runs on every client through the RPC. The GameStart_B guard keeps the start actions to one
    /// per client.
    /// </summary>
    [PunRPC]
    public void GameStart()
    {
        if (GameStart_B == true)
            return;

        GameStart_B = true;
        Player_Property.Instance.MyCharacterBoundColorStep+=1;
        StartCoroutine(UI_HUDCombat.Instance.GameStart_text());

        // Only the master marks the room as in combat, and the compare-and-swap keeps the write
        // from repeating.
        if (isMaster == true && r_oncombat == false)
        {
            Set_RoomValue_Bool("r_oncombat", true);
        }

        

        if ((string)PhotonNetwork.room.customProperties["r_mode"] == "zombie")
        {
            // In zombie mode only the master calls TurnPlayerZombieTeam, while in zombieio every
            // client turns its own player.
            if (isMaster == true)
            {
                PlayerController_Z.Instance.TurnPlayerZombieTeam();
            }
        }
        else if ((string)PhotonNetwork.room.customProperties["r_mode"] == "zombieio")
        {
            
            PlayerController_Z.Instance.TurnZombie();
        }

        IniTime_ini();
    }

    // ================================================= Time Check
    public void IniTime_ini()
    {
        if (isMaster == true)
        {
            r_initime = PhotonNetwork.time;
            Set_RoomValue_Double("r_initime", r_initime);
            StartCombatTime = r_initime + WaitingTimeToStart;
        }

        if(r_mode =="zombie")
        {
            GameEndTime = StartCombatTime + GamebalanceManager.Instance.GameEndTime_Zombie;
        }
        else
        {
            GameEndTime = StartCombatTime + GamePlayTime_Set;
        }

    }

    /// <summary>
    /// Non-master clients rebuild the countdown from the shared r_initime. Example: r_initime 1000,
    /// wait 10, current time 1004 gives StartLeaveTime 6, which Check_Time then lowers every frame.
    /// </summary>
    public void IniTime_Other()
    {
        if (isMaster != true)
        {
            StartCombatTime = r_initime + WaitingTimeToStart;
            StartLeaveTime = StartCombatTime - PhotonNetwork.time;
            OnTimer_RestClient = true;
        }
    }

    /// <summary>
    /// The non-master countdown runs regardless of OnTimer. The master lowers StartLeaveTime until
    /// GameStart_B is set, and adds to GamePlayTime only while combat is on and the game has not
    /// ended.
    /// </summary>
    public void Check_Time()
    {
        if(OnTimer_RestClient == true)
        {
            StartLeaveTime -= Time.deltaTime;
        }

        if (OnTimer != true)
            return;

        if (isMaster != true)
            return;

        if (GameStart_B != true)
        {
            StartLeaveTime -= Time.deltaTime;
        }
        

        if (r_oncombat == true)
        {
            if (r_gameend != true)
            {
                GamePlayTime += Time.deltaTime;
            }
        }
    }

    // ================================================= Master Check
    public void CheckMaster()
    {
        if (PhotonNetwork.isMasterClient)
        {
            isMaster = true;
        }
        else
        {
            isMaster = false;
        }
    }


    // ================================================= 콜백 함수들
    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (r_mode == "zombieio")
            {
                StageObjectManager.Instance.PV.RPC("Send_StageObject", player, StageObjectManager.Instance.StageObject_Vector3,
                StageObjectManager.Instance.StageObject_B,
                StageObjectManager.Instance.ResponLeaveTime_Set,
                StageObjectManager.Instance.ResponLeaveTime,
                StageObjectManager.Instance.Type,
                StageObjectManager.Instance.RewardValue);
            }
        }
    }

    /// <summary>
    /// Ignored until PlayerZ_On is set and the player has reached Step_InRoom 1. After that, every
    /// room property change refreshes the r_ fields, the score and the HUD, and increments
    /// MyCharacterBoundColorStep.
    /// </summary>
    void OnPhotonCustomRoomPropertiesChanged()
    {
        if (PlayerZ_On == false)
            return;

        if (PlayerController_Z.Instance.Step_InRoom >= 1)
        {
            Sync_Room_Property();
            Sync_Player_Property();
            SetTeamScore();
            Player_Property.Instance.MyCharacterBoundColorStep += 1;
        }
    }

    /// <summary>
    /// Rebuilds the player list for the current mode when someone leaves.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        UserList_ini();
    }

    void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        CheckMaster();
    }

    /// <summary>
    /// The writing side sends OnTimer and then GamePlayTime, and readers must receive them in the
    /// same order with the same types, so these lines have to change together.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream Stream, PhotonMessageInfo Info)
    {
        if (Stream.isWriting == true)
        {
            Stream.SendNext(OnTimer);
            Stream.SendNext(GamePlayTime);
        }
        else
        {
            //게임 시작시
            OnTimer = (bool)Stream.ReceiveNext();
            GamePlayTime = (double)Stream.ReceiveNext();
        }
    }
}
