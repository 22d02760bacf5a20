/*
 * Drives the in-game HUD as a scene-wide singleton. It switches panels between the lobby,
 * room-viewing and combat layouts, and turns touch and keyboard input into movement, rotation,
 * attack, jump and weapon-slot state. It also runs the timed center messages and hit effects. Each
 * frame, Update first merges the attack flags and ages the center messages, then runs further
 * stages only once Started is set and PlayerController_Z.Instance.Step_InPlayer reaches 2 and then
 * 3. Results go straight into the PlayerController_Z, UserSingleton and Room_Property instances,
 * while UI button callbacks only flip flags that Update reads later. Room changes clear Photon
 * player properties and Room_Property's pending property collections, then leave the room, with
 * choices such as the game mode carried across scene loads through ES2 saved keys.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;

public class UI_HUDCombat : MonoBehaviour
{
    #region Singleton declaration
    /// <summary>
    /// Set in Awake by whichever instance wakes last, so other scripts reach the HUD through this
    /// field and must not use it before Awake has run.
    /// </summary>
    public static UI_HUDCombat Instance;

    private void Awake()
    {
        Instance = this;
    }
    #endregion

    /// <summary>
    /// Gates everything in Update past the attack-flag merge and message timers; until it is true,
    /// movement, rotation and combat input are ignored.
    /// </summary>
    public bool Started;

    public CharacterAssetPrefabs CharacterAssetPrefabs;

    public Transform Stick;
    public GameObject MovePad;
    public Camera UICamera;

    public Transform TouchForRotaion;
    public UISlider HPBar;
    public UILabel HPTEXT;

    public String RoomName;

    /// <summary>
    /// Combined attack state, recomputed at the top of each Update from the keyboard flag and the
    /// touch-button flag below.
    /// </summary>
    public bool AttackButtonDown;
    public bool AttackButtonDown_PC;
    public bool AttackButtonDown_Mobile;

    public bool MoveButtonDown;
    public bool JumpButtonDown;

    public bool UpButtonDown;
    public bool DownButtonDown;

    public float Input_X;
    public float Input_Y;
    public float TouchMove_X;
    public float TouchMove_Y;
    /// <summary>
    /// True while no finger is tracked for rotation; Rotation clears it when a touch begins on a
    /// collider tagged Rotation and sets it back when that finger ends or all touches are gone.
    /// </summary>
    public bool RotationButtonDown_First = true;

    /// <summary>
    /// fingerId of the touch driving rotation, or -1 once Rotation has released it.
    /// </summary>
    public int TouchID;

    /// <summary>
    /// Spread of the crosshair, kept in 0..40 by every method that changes it; each arm sits 8
    /// units plus this value from the center.
    /// </summary>
    public float AimSize;
    public Transform CrossAim_Right;
    public Transform CrossAim_Left;
    public Transform CrossAim_Up;
    public Transform CrossAim_Down;

    public GameObject Point;
    public GameObject CrossAim;
    public GameObject RoundAim;

    public GameObject Dead;
    /// <summary>
    /// DeadDisplayTime and the other *_Time fields are countdowns lowered by Time.deltaTime each
    /// combat frame; the matching *_Set fields hold the value a countdown restarts from.
    /// </summary>
    public float DeadDisplayTime;
    public float DeadDisplayTime_Set;

    public GameObject DamagedDirection_Ob;
    public float DamagedDirectionDisplayTime;
    public float DamagedDirectionDisplayTime_Set;

    public GameObject DamageDisplay_Ob;
    public float DamagedDisplayTime;
    public float DamagedDisplayTime_Set;

    /// <summary>
    /// Scratch vector rebuilt from zero on each Move call before it is scaled and handed to
    /// PlayerController_Z.
    /// </summary>
    Vector3 RunVector;

    public GameObject Hit_Text_Ob;
    public UILabel Hit_Text_T;

    public GameObject[] WeaponSlot;
    public UISprite[] WeaponSlot_Image;
    public GameObject[] WeaponImageBackGround_ShouldbeEquip;
    public UILabel Ammo_T;

    public GameObject PopUp_HUD;
    public GameObject PopUp_Score;
    public bool OnPopUpScore;

    public GameObject Ateam_You;
    public GameObject Bteam_You;
    public GameObject Ateam_You_InPopUp;
    public GameObject Bteam_You_InPopUp;

    public int Score_Ateam_int;
    public int Score_Bteam_int;

    public UILabel Score_Ateam_InHUD;
    public UILabel Score_Ateam;
    public UILabel[] Rank_Ateam;
    public UILabel[] Name_Ateam;
    public UILabel[] Kill_Ateam;

    public UILabel Score_Bteam_InHUD;
    public UILabel Score_Bteam;
    public UILabel[] Rank_Bteam;
    public UILabel[] Name_Bteam;
    public UILabel[] Kill_Bteam;

    public int Score_Alive_int;
    public UILabel Score_Alive_InHUD;

    public UILabel KillCount;
    public UILabel DeadCount;
    public UILabel AssistCount;

    public UILabel BlueTeamKill_InView;
    public UILabel RedTeamKill_InView;
    public UILabel LeaveTime_InZombie;

    public GameObject InCombat_2Team;
    public GameObject Viewing_2Team;

    public GameObject DeadDisplay;
    public UILabel Player_KillMe;
    public UILabel Distance_KillMe;

    public UISprite Face_KillMe;
    public UISprite Face_KillMe_Zombie;
    public UISprite Weapon_KillMe;

    public UITextList TextList;
    public UIInput mInput;

    public UILabel UserList_T;
    public UILabel UserList_Sort_T;

    public GameObject Aim;
    public GameObject RotationButton;
    public GameObject CenterMassage;
    public GameObject PopUpBackGround;

    public GameObject ManualRoom;
    public GameObject JoinManualRoom;

    public GameObject Scope;
    public GameObject ZombieFull;

    public GameObject Face;

    public GameObject PC_CombatStatus;
    public GameObject PC_NormalStatus;
    public GameObject PlayerInRoom;
    public GameObject PlayerScore;
    public GameObject Score;

    public GameObject TwoTeam;
    public GameObject Survival;
    public GameObject Defence;
    public GameObject Exit;

    public GameObject Setting;

    public GameObject ShowDebug;
    public GameObject Chat;
    public GameObject SocialMotion;
    public GameObject ChatWindow;
    public GameObject SkillButton;
    public GameObject SkillButton_Normal;
    public GameObject SkillButton_Zombie;
    public GameObject DebugWindow;

    public GameObject MoveButton;
    public GameObject MoveBackGround;

    public GameObject MoveStickInCombat;
    public GameObject MoveBackGroundInCombat;

    public GameObject MoveStickInShowTime;
    public GameObject MoveBackGroundInShowTime;

    public GameObject MoveStickZombie;
    public GameObject MoveBackGroundZombie;

    public GameObject OutGame_HUD_BottomLeft;
    public GameObject ChangeWeapon;

    public GameObject PlayButton;
    public GameObject CharacterSelectButton;
    public GameObject PlayDirect;
    public GameObject EnterButton;
    public GameObject FindRoomButton;
    public GameObject FindRoomWindow;
    public GameObject ViewMassage;

    public GameObject Confirm_GameEnd;
    public GameObject FreeReward;
    public GameObject OutGame_HUD;

    public GameObject Jump;
    public GameObject AttackButton;
    public GameObject Jump_Normal;
    public GameObject AttackButton_Zombie;
    public GameObject UP_Ob;
    public GameObject Down_Ob;
    public GameObject Arrow;
    public GameObject Zoom;
    public GameObject OutGame_HUD_BottomRight;

    public GameObject[] Viewing_UIButton;
    public GameObject[] Human_UIButton;
    public GameObject[] Zombie_UIButton;

    public UILabel[] RoomDataName;
    public UILabel[] RoomData;

    public UILabel[] PersonalDataName;
    public UILabel[] PersonalData;

    public UILabel[] DisPlayDataName;
    public UILabel[] DisPlayData;


    public String[] RoomData_String;
    public String[] PersonalData_String;
    public int RoomNameHere;

    public UILabel Defence_RoomCount_T;
    public UILabel HvsH_RoomCount;
    public UILabel HvsZ_RoomCount;
    public UILabel ZvsZ_RoomCount;

    public GameObject SecretRoomIcon;
    public bool SecretRoom_B;

    public UILabel ManualRoomID;

    public GameObject ButtonBackGroundDefence;
    public GameObject ButtonBackGroundHvsH;
    public GameObject ButtonBackGroundHvsZ;
    public GameObject ButtonBackGroundZvsZ;

    public UILabel ManualRoomID_Join;
    public UILabel WaitingNewPlayer;
    public UILabel WaitingTime_Comment;
    public UILabel WaitingTime_Value;
    public UILabel RedText;
    public UILabel TimeToEnd;
    public UILabel Ready;
    public UILabel Playing;

    public UILabel Centermassage_Up;
    public float CenterMassageTime;
    public float CenterMassageTime_Set;
    public UILabel Centermassage_Up_Small;
    public float CenterMassageTime_Small;
    public float CenterMassageTime_Set_Small;
    public UILabel CenterMassage_Normal;
    public float CenterMassageTime_Normal;
    public float CenterMassageTime_Normal_Set;

    public UISprite PlayerFace;
    public UISprite ZombieFace;
    public GameObject ZombieFace_BackGround;

    public bool Zoom_b;

    /// <summary>
    /// Rotation writes a marker from 1 to 10 here to record which branch ran last in the current
    /// frame.
    /// </summary>
    public int test;

    public UILabel Reward_GameOver_T;
    public GameObject Reward_GameOver_Icon;

    public GameObject GameOver_Ob;
    public UILabel Top_GameOver_T;
    public UILabel Middle_GameOver_T;
    public UILabel Bottom_GameOver_T;
    public GameObject GameOver_Gold;

    public GameObject GameQuit;
    public GameObject AppQuit;

    public GameObject ViewingModeMassage;
    public GameObject ViewingModeMassage_Des;

    void Start()
    {
        // Puts the greeting into the chat list as soon as the HUD starts, before any room is
        // joined.
        Welcome_Massage();
    }

    // Update is called once per frame
    void Update()
    {
        // Runs before Attack sets AttackButtonDown_PC, so a held R key shows up in
        // AttackButtonDown one frame later; touch presses arrive through Press_Attack between
        // frames.
        Check_AttackButton();
        Check_Massage();

        // Center messages keep fading even before the match has started, because Check_Massage
        // runs above this return.
        if (!Started)
            return;

        // Below step 2 the player cannot move or look around; step 2 allows movement, rotation and
        // the viewing checks, and step 3 adds combat.
        if (PlayerController_Z.Instance.Step_InPlayer < 2)
            return;

        Move();
        Rotation();
        // Viewing labels are refreshed only at exactly step 2; at step 3 they keep whatever state
        // they were left in.
        if (PlayerController_Z.Instance.Step_InPlayer == 2)
            Check_Viewing();

        if (PlayerController_Z.Instance.Step_InPlayer <3 )
            return;


        // Combat-only stages. CheckTime lowers the timers before CheckHit, CheckDamaged and
        // DamageDisplayTime read them, so those checks see this frame's values.
        Equip();
        CheckTime();
        Attack();
        Key_Jump();
        CheckAimSize();
        CheckHit();
        CheckDamaged();
        DamageDisplayTime();

        Time_DisPlay();

	}

    /// <summary>
    /// A press from either source counts; releasing one of them keeps the attack down while the
    /// other is still held.
    /// </summary>
    public void Check_AttackButton()
    {
        if (AttackButtonDown_PC || AttackButtonDown_Mobile)
        {
            AttackButtonDown = true;
        }
        else
        {
            AttackButtonDown = false;
        }
    }

    /// <summary>
    /// Ensures the Ready label is shown for each known mode; only zombie mode also swaps the play
    /// button and the Playing label depending on whether combat is under way.
    /// </summary>
    public void Check_Viewing()
    {
        if (Room_Property.Instance.r_mode == "defence")
        {
            Ready.gameObject.SetActive(true);
        }
        else if (Room_Property.Instance.r_mode == "teambattle")
        {
            Ready.gameObject.SetActive(true);
        }
        else if (Room_Property.Instance.r_mode == "zombie")
        {
            // In zombie mode with a round in progress, joining is hidden and Playing is shown;
            // between rounds the play button returns.
            if(Room_Property.Instance.r_oncombat)
            {
                PlayButton.SetActive(false);
                Ready.gameObject.SetActive(false);
                Playing.gameObject.SetActive(true);
            }
            else
            {
                PlayButton.gameObject.SetActive(true);
                Ready.gameObject.SetActive(true);
                Playing.gameObject.SetActive(false);
            }
        }
        else if (Room_Property.Instance.r_mode == "zombieio")
        {
            Ready.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the spectator button set and hides the other two.
    /// </summary>
    public void Set_Viewing_UIButton()
    { 
        // The three button arrays must each hold at least 9 entries or this loop throws
        // IndexOutOfRangeException.
        for(int i = 0; i < 9; i ++)
        {
            Viewing_UIButton[i].SetActive(true);
            Human_UIButton[i].SetActive(false);
            Zombie_UIButton[i].SetActive(false);
        }
    }

    public void Set_Human_UIButton()
    {
        for (int i = 0; i < 9; i++)
        {
            Viewing_UIButton[i].SetActive(false);
            Human_UIButton[i].SetActive(true);
            Zombie_UIButton[i].SetActive(false);
        }
    }

    /// <summary>
    /// Besides the button swap, forces weapon slot 4, hides the weapon switcher and moves the
    /// weapon camera to a fixed local pose.
    /// </summary>
    public void Set_Zombie_UIButton()
    {
        // The zombie set walks all 9 entries, like the viewing and human sets.
        for (int i = 0; i < 9; i++)
        {
            Viewing_UIButton[i].SetActive(false);
            Human_UIButton[i].SetActive(false);
            Zombie_UIButton[i].SetActive(true);
            // Repeated on each of the 9 passes, so Equip_4 also resets zoom and rereads the saved
            // Equip_4 weapon every time.
            ChangeWeapon.SetActive(false);
            Equip_4();

        }
        ChangeWeapon.SetActive(false);
        // The camera pose is set after the loop, so any pose written during the Equip_4 calls is
        // replaced by this one.
        PlayerController_Z.Instance.WeaponCamera.transform.localPosition = new Vector3(0, -0.4f, 0.4f);
        PlayerController_Z.Instance.WeaponCamera.transform.localEulerAngles = new Vector3(0, -12, 0);
    }

    /// <summary>
    /// Lobby layout: the free-move stick is shown, combat controls are hidden, and the room step is
    /// set back to 1, which Button_Quit reads to offer quitting the app.
    /// </summary>
    public void MainScene()
    {
        Aim.SetActive(false);
        RotationButton.SetActive(false);

        Face.SetActive(true);
        PC_CombatStatus.SetActive(false);
        PC_NormalStatus.SetActive(true);
        PlayerInRoom.SetActive(true);
        Score.SetActive(false);

        Exit.SetActive(true);
        Setting.SetActive(true);
        Chat.SetActive(true);
        SocialMotion.SetActive(false);
        ChatWindow.SetActive(true);
        SkillButton.SetActive(false);

        MoveButton.SetActive(false);
        MoveBackGround.SetActive(false);

        MoveStickInCombat.SetActive(false);
        MoveBackGroundInCombat.SetActive(false);

        MoveStickInShowTime.SetActive(true);
        MoveBackGroundInShowTime.SetActive(true);

        ChangeWeapon.SetActive(false);
        PlayButton.SetActive(false);
        CharacterSelectButton.SetActive(false);
        Jump.SetActive(false);
        AttackButton.SetActive(false);
        UP_Ob.SetActive(false);
        Down_Ob.SetActive(false);
        Arrow.SetActive(false);
        ViewMassage.SetActive(false);

        OutGame_HUD.SetActive(true);
        FreeReward.SetActive(true);
        OutGame_HUD_BottomLeft.SetActive(true);
        OutGame_HUD_BottomRight.SetActive(true);

        // Step_InRoom ends at 1, 2 or 3 after MainScene, EnterRoom or PlayComBat, and
        // Display_ViewingMode keeps running only while it stays 2.
        PlayerController_Z.Instance.Step_InRoom = 1;
    }

    /// <summary>
    /// Spectator layout inside a room: up and down controls and the viewing message appear,
    /// out-of-game panels close, and the mode-specific score panel opens.
    /// </summary>
    public void EnterRoom()
    {
        Aim.SetActive(false);
        RotationButton.SetActive(true);

        Face.SetActive(false);
        PC_CombatStatus.SetActive(false);
        PC_NormalStatus.SetActive(false);
        PlayerInRoom.SetActive(true);
        Score.SetActive(true);

        Exit.SetActive(true);
        Setting.SetActive(true);
        Chat.SetActive(true);
        SocialMotion.SetActive(false);
        ChatWindow.SetActive(true);
        SkillButton.SetActive(false);

        MoveButton.SetActive(true);
        MoveBackGround.SetActive(true);


        MoveStickInCombat.SetActive(false);
        MoveBackGroundInCombat.SetActive(false);

        MoveStickInShowTime.SetActive(true);
        MoveBackGroundInShowTime.SetActive(true);

        ChangeWeapon.SetActive(false);

        EnterButton.SetActive(false);
        Jump.SetActive(false);
        AttackButton.SetActive(false);
        UP_Ob.SetActive(true);
        Down_Ob.SetActive(true);
        Arrow.SetActive(true);
        ViewMassage.SetActive(true);

        FreeReward.SetActive(true);

        OutGame_HUD.SetActive(false);
        OutGame_HUD_BottomLeft.SetActive(false);
        OutGame_HUD_BottomRight.SetActive(false);

        PlayDirect.SetActive(false);

        // Team battle and zombie modes first refresh the team scores in Room_Property, then open
        // their score panel; defence only opens its panel, and zombieio opens none.
        if (Room_Property.Instance.r_mode == "teambattle")
        {
            Room_Property.Instance.SetTeamScore();

            TwoTeam.SetActive(true);
            Viewing_2Team.SetActive(true);
        }
        else if (Room_Property.Instance.r_mode == "zombie")
        {
            Room_Property.Instance.SetTeamScore();
            Survival.SetActive(true);

        }
        else if (Room_Property.Instance.r_mode == "defence")
        {
            Defence.SetActive(true);
        }

        // Swapping to the viewing buttons comes last, so it overrides any button the layout above
        // may have shown.
        Set_Viewing_UIButton();
        PlayerController_Z.Instance.Step_InRoom = 2;
    }

    /// <summary>
    /// Combat layout: aim, jump, attack and weapon switching appear, the in-combat stick replaces
    /// the free-move one, and the room step becomes 3.
    /// </summary>
    public void PlayComBat()
    {
        Aim.SetActive(true);
        RotationButton.SetActive(true);

        Face.SetActive(true);
        PC_CombatStatus.SetActive(true);
        PC_NormalStatus.SetActive(false);
        Score.SetActive(true);

        Exit.SetActive(true);
        Setting.SetActive(true);
        Chat.SetActive(true);
        SkillButton.SetActive(false);

        MoveButton.SetActive(true);
        MoveBackGround.SetActive(true);

        MoveStickInCombat.SetActive(true);
        MoveBackGroundInCombat.SetActive(true);

        MoveStickInShowTime.SetActive(false);
        MoveBackGroundInShowTime.SetActive(false);

        ChangeWeapon.SetActive(true);

        PlayButton.SetActive(false);
        CharacterSelectButton.SetActive(false);
        EnterButton.SetActive(false);
        Jump.SetActive(true);
        AttackButton.SetActive(true);
        UP_Ob.SetActive(false);
        Down_Ob.SetActive(false);
        Arrow.SetActive(false);
        ViewMassage.SetActive(false);
        FreeReward.SetActive(false);

        OutGame_HUD.SetActive(false);
        OutGame_HUD_BottomLeft.SetActive(false);
        OutGame_HUD_BottomRight.SetActive(false);

        // In team battle the viewing scoreboard gives way to the in-combat one; other modes keep
        // the panels EnterRoom opened.
        if (Room_Property.Instance.r_mode == "teambattle")
        {
            Room_Property.Instance.SetTeamScore();

            Viewing_2Team.SetActive(false);
            InCombat_2Team.SetActive(true);
            PlayerScore.SetActive(true);
        }

        // Weapon slot images are loaded from the saved equipment each time combat starts.
        Ini_Weapon_Image();
        PlayerController_Z.Instance.Step_InRoom = 3;
    }

    /// <summary>
    /// Goes from lobby straight to combat by running both layouts in order; PlayComBat runs second,
    /// so its settings win wherever the two overlap and the room step ends at 3.
    /// </summary>
    public void Do_PlayDirect()
    {
        EnterRoom();
        PlayComBat();
    }

    /// <summary>
    /// Each slot shows the sprite named "Weapon_" plus the weapon id saved under Equip_1 to
    /// Equip_4, drawn at half the atlas height; for example, a 128-pixel sprite is shown 64 high.
    /// </summary>
    public void Ini_Weapon_Image()
    {
        int Height_1 = WeaponSlot_Image[0].atlas.GetSprite("Weapon_" + string.Format("{0}", ES2.Load<int>("Equip_1"))).height;
        WeaponSlot_Image[0].height = Height_1 / 2;
        WeaponSlot_Image[0].spriteName = "Weapon_" + string.Format("{0}", ES2.Load<int>("Equip_1"));

        int Height_2 = WeaponSlot_Image[1].atlas.GetSprite("Weapon_" + string.Format("{0}", ES2.Load<int>("Equip_2"))).height;
        WeaponSlot_Image[1].height = Height_2 / 2;
        WeaponSlot_Image[1].spriteName = "Weapon_" + string.Format("{0}", ES2.Load<int>("Equip_2"));

        int Height_3 = WeaponSlot_Image[2].atlas.GetSprite("Weapon_" + string.Format("{0}", ES2.Load<int>("Equip_3"))).height;
        WeaponSlot_Image[2].height = Height_3 / 2;
        WeaponSlot_Image[2].spriteName = "Weapon_" + string.Format("{0}", ES2.Load<int>("Equip_3"));

        int Height_4 = WeaponSlot_Image[3].atlas.GetSprite("Weapon_" + string.Format("{0}", ES2.Load<int>("Equip_4"))).height;
        WeaponSlot_Image[3].height = Height_4 / 2;
        WeaponSlot_Image[3].spriteName = "Weapon_" + string.Format("{0}", ES2.Load<int>("Equip_4"));
    }

    /// <summary>
    /// Only the death, damage-direction and damage-flash countdowns age here; the center message
    /// timers age in Check_Massage instead.
    /// </summary>
    void CheckTime()
    {
        DeadDisplayTime -= Time.deltaTime;
        DamagedDirectionDisplayTime -= Time.deltaTime;

        DamagedDisplayTime -= Time.deltaTime;
    }

    /// <summary>
    /// Keyboard attack on the R key; the flag stays true only while the key is held.
    /// </summary>
    void Attack()
    {
        if (Input.GetKey(KeyCode.R))
        {
            AttackButtonDown_PC = true;
        }
        else
        {
            AttackButtonDown_PC = false;
        }

    }

    /// <summary>
    /// Press_* and Release_* are meant as UI button down/up callbacks. Each only sets a flag, which
    /// Update reads on its next run.
    /// </summary>
    public void Press_Attack()
    {
        AttackButtonDown_Mobile = true;
    }

    public void Release_Attack()
    {
        AttackButtonDown_Mobile = false;
    }

    public void Press_Move()
    {
        MoveButtonDown = true;
    }

    public void Release_Move()
    {
        MoveButtonDown = false;
    }

    public void Press_Up()
    {
        UpButtonDown = true;
    }

    public void Release_Up()
    {
        UpButtonDown = false;
    }

    public void Press_Down()
    {
        DownButtonDown = true;
    }

    public void Release_Down()
    {
        DownButtonDown = false;
    }

    /// <summary>
    /// Builds the move vector from the on-screen stick or the keyboard. speedCode becomes Speed_Int
    /// and runSpeed scales the final RunVector. Both are 0 when there is no input, which stops the
    /// player.
    /// </summary>
    public void Move()
    {
        // speedCode and runSpeed start at 0, and they stay 0 only when no keyboard key is pressed
        // and the stick is not held.
        RunVector = Vector3.zero;
        int speedCode = 0;
        int runSpeed = 0;


        // The touch stick wins over the keyboard: while it is held, WASD is not read at all.
        if (MoveButtonDown)
        {
            float x = Stick.localPosition.x;
            float y = Stick.localPosition.y;

            // Stick offset divided by the pad radius; for example, with radius 100 and the stick
            // at (30, 80), the vector is (0.3, 0, 0.8).
            RunVector = new Vector3(x, 0, y) / MovePad.GetComponent<UIJoystick>().radius;

            // Any backward pull gives 3. Otherwise 6 when y exceeds x: (30, 80) and (-80, 10) both
            // give 6, while (80, 30) gives 5.
            if (y < 0)
            {
                speedCode = 3;
                runSpeed = 3;
            }
            else if (y > x)
            {
                speedCode = 6;
                runSpeed = 6;
            }
            else
            {
                speedCode = 5;
                runSpeed = 5;
            }
        }
        else
        {
            speedCode = 0;
            // Only one key counts per frame, in the order w, a, s, d; holding w and d moves
            // straight forward.
            if (Input.GetKey("w"))
            {
                // transform here is the HUD object's own transform, so keyboard directions follow
                // that object's axes.
                RunVector += transform.forward;
                runSpeed = 6;
                speedCode = 6;
            }
            else if (Input.GetKey("a"))
            {
                RunVector -= transform.right;
                runSpeed = 6;
                speedCode = 6;
            }
            else if (Input.GetKey("s"))
            {
                RunVector -= transform.forward;
                runSpeed = 4;
                speedCode = 4;
            }
            else if (Input.GetKey("d"))
            {
                RunVector += transform.right;
                runSpeed = 6;
                speedCode = 6;
            }
            else
            {
                runSpeed = 0;
                speedCode = 0;
            }
        }

        // At step 2 (viewing) the player can also fly. Vertical input replaces the horizontal
        // speeds with runSpeed 2 and speedCode 3, and holding both up and down cancels the
        // vertical part.
        if(PlayerController_Z.Instance.Step_InPlayer  == 2)
        {
            if (Input.GetKey("f"))
            {
                RunVector += transform.up;
                runSpeed = 2;
                speedCode = 3;
            }
            else if (Input.GetKey("v"))
            {
                RunVector -= transform.up;
                runSpeed = 2;
                speedCode = 3;
            }

            // The touch up and down buttons are read after the f/v keys, so both sources add
            // together; f plus the up button adds transform.up twice.
            if (UpButtonDown)
            {
                RunVector += transform.up;
                runSpeed = 2;
                speedCode = 3;
            }
            if (DownButtonDown)
            {
                RunVector -= transform.up;
                runSpeed = 2;
                speedCode = 3;
            }
        }
        
        // Speed_Int is speedCode times MoveSpeed. For example, 6 with MoveSpeed 1.5 gives 9.
        PlayerController_Z.Instance.Speed_Int = speedCode * PlayerController_Z.Instance.MoveSpeed;
        // The final velocity multiplies four factors; for example, with the stick at (0.3, 0,
        // 0.8), RunSpeedSetting 1, MoveSpeed 1 and runSpeed 6, it is (1.8, 0, 4.8).
        PlayerController_Z.Instance.RunVector = RunVector * PlayerController_Z.Instance.RunSpeedSetting * PlayerController_Z.Instance.MoveSpeed * runSpeed;

    }

    /// <summary>
    /// Space only ever sets JumpButtonDown; no code in this class clears it.
    /// </summary>
    public void Key_Jump()
    {
        if (Input.GetKey(KeyCode.Space))
        {
            JumpButtonDown = true;
        }
    }

    public void Button_Jump()
    {
        JumpButtonDown = true;
    }

    /// <summary>
    /// While neither an attack animation runs nor the button is held, the crosshair closes by 12
    /// each frame; from 40 it reaches 28, 16, 4 and then 0.
    /// </summary>
    void CheckAimSize()
    {
        if (!CharacterAssetPrefabs.AttackIng && !AttackButtonDown)
        {
            AimSize = Mathf.Clamp(AimSize - 12, 0, 40);
            CrossAim_Right.localPosition = new Vector3(8f + AimSize, 0f, 0f);
            CrossAim_Left.localPosition = new Vector3(-8f - AimSize, 0f, 0f);
            CrossAim_Up.localPosition = new Vector3(0f, 8f + AimSize, 0f);
            CrossAim_Down.localPosition = new Vector3(0f, -8f - AimSize, 0f);
        }

    }

    /// <summary>
    /// Widens the crosshair by 12 per call, capped at 40; from 0, four calls give 12, 24, 36 and
    /// then 40.
    /// </summary>
    public void CheckStartForAim()
    {
            AimSize = Mathf.Clamp(AimSize + 12, 0, 40);
            CrossAim_Right.localPosition = new Vector3(8f + AimSize, 0f, 0f);
            CrossAim_Left.localPosition = new Vector3(-8f - AimSize, 0f, 0f);
            CrossAim_Up.localPosition = new Vector3(0f, 8f + AimSize, 0f);
            CrossAim_Down.localPosition = new Vector3(0f, -8f - AimSize, 0f);
    }

    /// <summary>
    /// Narrows the crosshair by 6 while the attack is held and by 12 otherwise, never below 0.
    /// </summary>
    public void CheckImpackForAim()
    {
        if (AttackButtonDown)
        {
            AimSize = Mathf.Clamp(AimSize - 6, 0, 40);
            CrossAim_Right.localPosition = new Vector3(8f + AimSize, 0f, 0f);
            CrossAim_Left.localPosition = new Vector3(-8f - AimSize, 0f, 0f);
            CrossAim_Up.localPosition = new Vector3(0f, 8f + AimSize, 0f);
            CrossAim_Down.localPosition = new Vector3(0f, -8f - AimSize, 0f);
        }
        else
        {
            AimSize = Mathf.Clamp(AimSize - 12, 0, 40);
            CrossAim_Right.localPosition = new Vector3(8f + AimSize, 0f, 0f);
            CrossAim_Left.localPosition = new Vector3(-8f - AimSize, 0f, 0f);
            CrossAim_Up.localPosition = new Vector3(0f, 8f + AimSize, 0f);
            CrossAim_Down.localPosition = new Vector3(0f, -8f - AimSize, 0f);           
        }

    }

    /// <summary>
    /// The death overlay stays up while DeadDisplayTime is positive, so setting that field to a
    /// number of seconds shows it for that long.
    /// </summary>
    public void CheckHit()
    {
        if (DeadDisplayTime > 0)
        {
            Dead.SetActive(true);
        }
        else
        {
            Dead.SetActive(false);
        }
    }

    /// <summary>
    /// Restarts the damage-direction countdown and turns the indicator about the screen's Z axis by
    /// the given angle in degrees.
    /// </summary>
    public void Do_DamagedDirection(float rotateDegree)
    {
        DamagedDirectionDisplayTime = DamagedDirectionDisplayTime_Set;
        DamagedDirection_Ob.transform.rotation = Quaternion.Euler(0, 0, rotateDegree);
    }

    public void CheckDamaged()
    {
        // Uses >= 0, so the indicator is still shown on a frame where the countdown lands exactly
        // on 0.
        if (DamagedDirectionDisplayTime >= 0)
        {
            DamagedDirection_Ob.SetActive(true);
        }
        else
        {
            DamagedDirection_Ob.SetActive(false);
        }
    }

    /// <summary>
    /// Blinks the damage overlay as its countdown falls, in 0.2-second bands: on at 1 and above,
    /// off at 0.8–1, on at 0.6–0.8, off at 0.4–0.6, on at 0.2–0.4, off below 0.2.
    /// </summary>
    public void DamageDisplayTime()
    {
        if(DamagedDisplayTime >= 1)
        {
            DamageDisplay_Ob.SetActive(true);
        }
        else if(DamagedDisplayTime >= 0.8f)
        {
            DamageDisplay_Ob.SetActive(false);
        }
        else if(DamagedDisplayTime >= 0.6f)
        {
            DamageDisplay_Ob.SetActive(true);
        }
        else if (DamagedDisplayTime >= 0.4f)
        {
            DamageDisplay_Ob.SetActive(false);
        }
        else if (DamagedDisplayTime >= 0.2f)
        {
            DamageDisplay_Ob.SetActive(true);
        }
        else 
        {
            DamageDisplay_Ob.SetActive(false);
        }
    }

    /// <summary>
    /// Tracks one finger for camera rotation. TouchID holds that touch's fingerId, and -1 means
    /// none. TouchMove_X and TouchMove_Y hold the drag delta for the current frame.
    /// </summary>
    void Rotation()
    {
        // Every call first sets test to 1, so a later marker in this frame shows which branch was
        // reached.
        test = 1;
        if (Input.touchCount > 0)
        {
            test = 2;
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    test = 3;
                    // A new touch is taken only while no finger is tracked, but TouchID is set
                    // before the raycast, so a touch that misses the Rotation collider still
                    // becomes the tracked finger.
                    if (RotationButtonDown_First)
                    {
                        TouchID = touch.fingerId;
                        Ray ray = UICamera.ScreenPointToRay(touch.position);
                        RaycastHit hitInfo;

                        // The ray is cast from the UI camera, so only colliders on the HUD tagged
                        // Rotation start a drag.
                        if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity))
                        {
                            if (hitInfo.collider.CompareTag("Rotation"))
                            {

                                TouchMove_X = touch.position.x - Input_X;
                                TouchMove_Y = touch.position.y - Input_Y;

                                Input_X = touch.position.x;
                                Input_Y = touch.position.y;

                                // The start of a drag sets only the baseline position and reports
                                // no movement, so the camera does not jump by the distance from
                                // where the last drag ended.
                                TouchMove_X = 0;
                                TouchMove_Y = 0;
                                RotationButtonDown_First = false;
                            }
                        }
                    }
                }
                // if a touch is still moving or not moved, keep moving. 
                else if ((touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary))
                {
                    // Moving or held touches count only for the tracked finger. Each frame the
                    // delta is measured from last frame's position; a touch that slides off the
                    // Rotation collider reports zero movement but keeps the old baseline.
                    if (TouchID == touch.fingerId)
                    {
                        Ray ray = UICamera.ScreenPointToRay(touch.position);
                        RaycastHit hitInfo;

                        if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity))
                        {
                            if (hitInfo.collider.CompareTag("Rotation"))
                            {

                                TouchMove_X = touch.position.x - Input_X;
                                TouchMove_Y = touch.position.y - Input_Y;

                                Input_X = touch.position.x;
                                Input_Y = touch.position.y;
                            }
                            else
                            {
                                TouchMove_X = 0;
                                TouchMove_Y = 0;
                            }
                        }

                        test = 6;
                    }
                    else
                    {
                        test = 7;
                    }

                }
                // if a finger is leaving the screen, change the toggle back true.
                else if (TouchID == touch.fingerId)
                {
                    RotationButtonDown_First = true;
                    TouchID = -1;
                    TouchMove_X = 0;
                    TouchMove_Y = 0;
                    test = 8;
                }
                else
                {
                    test = 9;
                }

            }
        }
        else
        {
            // With no touches at all, tracking resets the same way as when the tracked finger
            // lifts.
            RotationButtonDown_First = true;
            TouchID = -1;
            TouchMove_X = 0;
            TouchMove_Y = 0;
            test = 10;
        }


    }

    /// <summary>
    /// Polled every combat frame; while a number key is held, the matching Equip_n runs again each
    /// frame, and the lowest held number wins.
    /// </summary>
    void Equip()
    {
        if (Input.GetKey("1"))
        {
            Equip_1();
        }
        else if (Input.GetKey("2"))
        {
            Equip_2();
        }
        else if (Input.GetKey("3"))
        {
            Equip_3();
        }
        else if (Input.GetKey("4"))
        {
            Equip_4();
        }
    }

    /// <summary>
    /// Equip_1 to Equip_4 differ only in the slot number. Each resets zoom, records the slot in
    /// UserSingleton, sets the saved weapon id and its animation type on the player, and shows only
    /// that slot's highlight.
    /// </summary>
    public void Equip_1()
    {
        Default_Zoom();
        UserSingleton.Instance.WeaponType = 1;
        // The same ES2 key is read again on the next line to index UserSingleton.Weapon; the
        // entry's "Animation" value must be castable to int.
        PlayerController_Z.Instance.EquipedWeapon = ES2.Load<int>("Equip_1");
        PlayerController_Z.Instance.WeaponType_int = (int)UserSingleton.Instance.Weapon[ES2.Load<int>("Equip_1")]["Animation"];
        WeaponSlot[0].SetActive(true);
        WeaponSlot[1].SetActive(false);
        WeaponSlot[2].SetActive(false);
        WeaponSlot[3].SetActive(false);
    }

    public void Equip_2()
    {
        Default_Zoom();
        UserSingleton.Instance.WeaponType = 2;
        PlayerController_Z.Instance.EquipedWeapon = ES2.Load<int>("Equip_2");
        PlayerController_Z.Instance.WeaponType_int = (int)UserSingleton.Instance.Weapon[ES2.Load<int>("Equip_2")]["Animation"];
        WeaponSlot[0].SetActive(false);
        WeaponSlot[1].SetActive(true);
        WeaponSlot[2].SetActive(false);
        WeaponSlot[3].SetActive(false);
    }

    public void Equip_3()
    {
        Default_Zoom();
        UserSingleton.Instance.WeaponType = 3;
        PlayerController_Z.Instance.EquipedWeapon = ES2.Load<int>("Equip_3");
        PlayerController_Z.Instance.WeaponType_int = (int)UserSingleton.Instance.Weapon[ES2.Load<int>("Equip_3")]["Animation"];
        WeaponSlot[0].SetActive(false);
        WeaponSlot[1].SetActive(false);
        WeaponSlot[2].SetActive(true);
        WeaponSlot[3].SetActive(false);
    }

    public void Equip_4()
    {
        Default_Zoom();
        UserSingleton.Instance.WeaponType = 4;
        PlayerController_Z.Instance.EquipedWeapon = ES2.Load<int>("Equip_4");
        PlayerController_Z.Instance.WeaponType_int = (int)UserSingleton.Instance.Weapon[ES2.Load<int>("Equip_4")]["Animation"];
        WeaponSlot[0].SetActive(false);
        WeaponSlot[1].SetActive(false);
        WeaponSlot[2].SetActive(false);
        WeaponSlot[3].SetActive(true);
    }

    /// <summary>
    /// The score popup replaces the HUD popup after PlayerController_Z refreshes the connected
    /// players' scores, so the table opens with current data.
    /// </summary>
    public void Open_PopUp_Score()
    {
        OnPopUpScore = true;
        PlayerController_Z.Instance.SetConnectPlayerScore();
        PopUp_HUD.SetActive(false);
        PopUp_Score.SetActive(true);
    }

    public void Close_PopUp_Score()
    {
        OnPopUpScore = false;
        PopUp_HUD.SetActive(true);
        PopUp_Score.SetActive(false);
    }

    /// <summary>
    /// Players other than the master see an interstitial ad before the game-over panel opens.
    /// </summary>
    public void Open_GameEnd_PopUp(bool mid)
    {
        if (!Room_Property.Instance.isMaster)
        {
            Admop_Ads.Instance.ShowInterstitialAd();
        }
        GameOver_Ob.SetActive(true);

        // A true value leaves the middle label in whatever state it already had; only false hides
        // it.
        if (!mid)
            Middle_GameOver_T.gameObject.SetActive(false);

    }

    /// <summary>
    /// Null or empty text is dropped, and nothing happens if no TextList is assigned.
    /// </summary>
    public void ShowReceiveMassage(string value)
    {
        if (TextList != null)
        {
            if (!string.IsNullOrEmpty(value))
            {
                TextList.Add(value);
            }
        }
    }

    public void Massage_Private(string value)
    {

        if (TextList != null)
        {
            if (!string.IsNullOrEmpty(value))
            {
                TextList.Add(value);
            }
        }

    }

    public void Welcome_Massage()
    {
        // The bracketed prefix is an NGUI color tag that UITextList renders as text color.
        Massage_Private("[00ff00]Welcome to Zombie Town!! enjoy better with your frineds");
    }

    /// <summary>
    /// Posts a one-line guide for the room's mode to the chat; any other mode value posts nothing.
    /// </summary>
    public void Enter_Massage()
    {
        if(Room_Property.Instance.r_mode == "defence")
        {
            Massage_Private("[00ff00]Enter defece mode. defece tent at the center");
        }
        else if (Room_Property.Instance.r_mode == "teambattle")
        {
            Massage_Private("[00ff00]Enter teambattle. kill opponent team");
        }
        else if (Room_Property.Instance.r_mode == "zombie")
        {
            Massage_Private("[00ff00]Enter zombie mode. if you zombie, plague all human. if you human, survive");
        }
        else if (Room_Property.Instance.r_mode == "zombieio")
        {
            Massage_Private("[00ff00]Enter zombieio. kill other zombie! and bigger, bigger");
        }
    }

    /// <summary>
    /// Sends chat only when the input still has text after StripSymbols removes NGUI markup, and
    /// then clears and deselects the input; empty input is left as it is.
    /// </summary>
    public void OnSubmit()
    {
        if (TextList != null)
        {
            string text = NGUIText.StripSymbols(mInput.value);
            if (!string.IsNullOrEmpty(text))
            {
                PlayerController_Z.Instance.Button_Chat(text);
                mInput.value = string.Empty;
                mInput.isSelected = false;
            }
        }
    }

    /// <summary>
    /// The window follows a flag kept on UserSingleton, so the button flips both together.
    /// </summary>
    public void Button_ChatWindow()
    {
        if(UserSingleton.Instance.ChatWindow_On)
        {
            UserSingleton.Instance.ChatWindow_On = false;
            ChatWindow.SetActive(false);
        }
        else
        {
            UserSingleton.Instance.ChatWindow_On = true;
            ChatWindow.SetActive(true);
        }
    }

    public void Button_DebugWindow()
    {
        if (UserSingleton.Instance.DebugWindowOn)
        {
            UserSingleton.Instance.DebugWindowOn = false;
            DebugWindow.SetActive(false);
        }
        else
        {
            UserSingleton.Instance.DebugWindowOn = true;
            DebugWindow.SetActive(true);
        }
    }

    /// <summary>
    /// When this runs, the find-room button becomes visible.
    /// </summary>
    private void OnReceivedRoomListUpdate()
    {
        FindRoomButton.SetActive(true);
    }

    /// <summary>
    /// Resets both player steps to 0, marks the lobby trip in Room_Property, clears player custom
    /// properties and pending property collections, then leaves the room and joins the default
    /// lobby.
    /// </summary>
    public void Open_FindRoomWindow()
    {
        PlayerController_Z.Instance.Step_InPlayer = 0;
        PlayerController_Z.Instance.Step_InRoom = 0;
        // Close_FindRoomWindow clears this flag again before rejoining the stored room.
        Room_Property.Instance.Lobby_Immediate = true;
        PhotonNetwork.RemovePlayerCustomProperties(null);
        Room_Property.Instance.propsToSet.Clear();
        Room_Property.Instance.someCustomPropertiesToSet.Clear();
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.JoinLobby(TypedLobby.Default);
    }

    /// <summary>
    /// Hides the window and rejoins the room named in Room_Property.RoomName.
    /// </summary>
    public void Close_FindRoomWindow()
    {
        FindRoomWindow.SetActive(false);
        Room_Property.Instance.Lobby_Immediate = false;
        PhotonNetwork.JoinRoom(Room_Property.Instance.RoomName);
    }

    /// <summary>
    /// Leaves the current room and reloads the combat scene after clearing the player custom
    /// properties and both pending property collections in Room_Property.
    /// </summary>
    public void Join_Fast_Room()
    {
        ES2.Save("", "GameMode");
        PhotonNetwork.RemovePlayerCustomProperties(null);
        Room_Property.Instance.propsToSet.Clear();
        Room_Property.Instance.someCustomPropertiesToSet.Clear();
        PhotonNetwork.LeaveRoom();
        SceneManager.LoadScene("combat");
    }

    /// <summary>
    /// Same as Join_Fast_Room, but it first closes the current room so it cannot be joined after
    /// this player leaves.
    /// </summary>
    public void Join_Fast_Room_GameOver()
    {
        ES2.Save("", "GameMode");
        PhotonNetwork.RemovePlayerCustomProperties(null);
        Room_Property.Instance.propsToSet.Clear();
        Room_Property.Instance.someCustomPropertiesToSet.Clear();
        PhotonNetwork.room.IsOpen = false;
        PhotonNetwork.LeaveRoom();
        SceneManager.LoadScene("combat");
    }

    /// <summary>
    /// Each Create_*_Room builds a room whose r_mode property is listed to the lobby, so lobby room
    /// lists carry the mode, and uses the matching maximum player count from Room_Property.
    /// </summary>
    public void Create_HvsH_Room()
    {
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.CustomRoomPropertiesForLobby = new string[1] { "r_mode" };
        // Casting to byte wraps any count above 255 in the default unchecked context; for example,
        // 260 becomes 4.
        roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_TeamBattle;

        ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable() { { "r_mode", "teambattle" } };
        roomOptions.CustomRoomProperties = roomProps;
        PhotonNetwork.CreateRoom(string.Empty, roomOptions, TypedLobby.Default);
    }

    /// <summary>
    /// Each Join_*_Room saves its mode under GameMode, clears player and pending properties, leaves
    /// the room and reloads the combat scene, where the saved mode is read back.
    /// </summary>
    public void Join_HvsH_Room()
    {
        PhotonNetwork.RemovePlayerCustomProperties(null);
        Room_Property.Instance.propsToSet.Clear();
        Room_Property.Instance.someCustomPropertiesToSet.Clear();
        PhotonNetwork.LeaveRoom();
        ES2.Save("teambattle", "GameMode");
        SceneManager.LoadScene("combat");
    }

    public void Create_Defence_Room()
    {
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.CustomRoomPropertiesForLobby = new string[1] { "r_mode" };
        roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_Defence;

        ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable() { { "r_mode", "defence" } };
        roomOptions.CustomRoomProperties = roomProps;
        PhotonNetwork.CreateRoom(string.Empty, roomOptions, TypedLobby.Default);
    }

    public void Join_Defence_Room()
    {
        ES2.Save("defence", "GameMode");
        PhotonNetwork.RemovePlayerCustomProperties(null);
        Room_Property.Instance.propsToSet.Clear();
        Room_Property.Instance.someCustomPropertiesToSet.Clear();
        PhotonNetwork.LeaveRoom();
        SceneManager.LoadScene("combat");
    }

    public void Create_HvsZ_Room()
    {
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.CustomRoomPropertiesForLobby = new string[1] { "r_mode" };
        roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_Zombie;

        ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable() { { "r_mode", "zombie" } };
        roomOptions.CustomRoomProperties = roomProps;
        PhotonNetwork.CreateRoom(string.Empty, roomOptions, TypedLobby.Default);
    }

    public void Join_HvsZ_Room()
    {

        ES2.Save("zombie", "GameMode");
        PhotonNetwork.RemovePlayerCustomProperties(null);
        Room_Property.Instance.propsToSet.Clear();
        Room_Property.Instance.someCustomPropertiesToSet.Clear();
        PhotonNetwork.LeaveRoom();
        SceneManager.LoadScene("combat");
    }

    public void Create_ZvsZ_Room()
    {
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.CustomRoomPropertiesForLobby = new string[1] { "r_mode" };
        roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_ZombieIO;

        ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable() { { "r_mode", "zombieio" } };
        roomOptions.CustomRoomProperties = roomProps;
        PhotonNetwork.CreateRoom(string.Empty, roomOptions, TypedLobby.Default);
    }

    public void Join_ZvsZ_Room()
    {
        ES2.Save("zombieio", "GameMode");
        PhotonNetwork.RemovePlayerCustomProperties(null);
        Room_Property.Instance.propsToSet.Clear();
        Room_Property.Instance.someCustomPropertiesToSet.Clear();
        PhotonNetwork.LeaveRoom();
        SceneManager.LoadScene("combat");
    }

    /// <summary>
    /// Run as a coroutine: shows the mode's goal in the red label for five seconds, then hides it.
    /// An unknown mode shows whatever text the label already had.
    /// </summary>
    public IEnumerator GameStart_text()
    {
        if (Room_Property.Instance.r_mode == "defence")
        {
            RedText.text = "Defece a tent at the center";
        }
        else if (Room_Property.Instance.r_mode == "teambattle")
        {
            RedText.text = "Kill opponent team";
        }
        else if (Room_Property.Instance.r_mode == "zombie")
        {
            RedText.text = "If you zombie, plague all human. if you human, survive";
        }
        else if (Room_Property.Instance.r_mode == "zombieio")
        {
            RedText.text = "Kill other zombie! and bigger, bigger";
        }

        RedText.gameObject.SetActive(true);
        yield return new WaitForSeconds(5.0f);
        RedText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Outside defence mode, one or fewer combat players shows the waiting label and skips the
    /// countdowns.
    /// </summary>
    public void Time_DisPlay()
    {
        if (Room_Property.Instance.r_mode != "defence")
        {
            if (Room_Property.Instance.CombatPlayerCount <= 1)
            {
                WaitingNewPlayer.gameObject.SetActive(true);
                return;
            }
            else
            {
                WaitingNewPlayer.gameObject.SetActive(false);
            }
        }

        // Before combat starts the pre-game countdown is shown. "#,#" groups thousands, so 1234
        // prints as "1,234", and a value that rounds to 0 prints as an empty string.
        if (Room_Property.Instance.StartLeaveTime > 0 && !Room_Property.Instance.r_oncombat)
        {
            WaitingTime_Comment.gameObject.SetActive(true);
            WaitingTime_Value.gameObject.SetActive(true);
            WaitingTime_Value.text = string.Format("{0}", Room_Property.Instance.StartLeaveTime.ToString("#,#"));
            if (Room_Property.Instance.r_mode == "zombie")
            {
                TimeToEnd.gameObject.SetActive(false);
            }
        }
        else if (Room_Property.Instance.GamePlayTime > 0)
        {
            WaitingTime_Comment.gameObject.SetActive(false);
            WaitingTime_Value.gameObject.SetActive(false);
            if (Room_Property.Instance.r_mode == "zombie" && !Room_Property.Instance.GameEnd_Did)
            {
                TimeToEnd.gameObject.SetActive(true);
                // Zombie mode shows the time left as the set play time minus GamePlayTime; for
                // example, 300 and 120 show "180".
                TimeToEnd.text = string.Format("{0}", (Room_Property.Instance.GamePlayTime_Set - Room_Property.Instance.GamePlayTime).ToString("#,#"));
            }
        }
    }

    public void Open_Confirm_GameEnd()
    {
        Confirm_GameEnd.SetActive(true);
    }

    /// <summary>
    /// Opens room creation with defence preselected and saved as GameMode. The secret flag and icon
    /// are reset here but not saved; only Button_SecretRoom saves that flag.
    /// </summary>
    public void Open_ManualRoom()
    {
        ManualRoom.SetActive(true);
        SecretRoomIcon.SetActive(false);
        SecretRoom_B = false;
        ES2.Save("defence", "GameMode");
        ButtonBackGroundDefence.SetActive(true);
        ButtonBackGroundHvsH.SetActive(false);
        ButtonBackGroundHvsZ.SetActive(false);
        ButtonBackGroundZvsZ.SetActive(false);
    }

    public void Close_ManualRoom()
    {
        ManualRoom.SetActive(false);
    }

    /// <summary>
    /// Flips the secret-room flag and its icon together and saves the new value under SecretRoom_B.
    /// </summary>
    public void Button_SecretRoom()
    {
        if(SecretRoom_B)
        {
            SecretRoom_B = false;
            SecretRoomIcon.SetActive(false);
            ES2.Save(false, "SecretRoom_B");
        }
        else
        {
            SecretRoom_B = true;
            SecretRoomIcon.SetActive(true);
            ES2.Save(true, "SecretRoom_B");
        }
    }

    /// <summary>
    /// Saves the creation type and typed room ID, then loads the combat scene, which reads those
    /// keys back.
    /// </summary>
    public void Confirm_CreateManualRoom()
    {
        ES2.Save("ManualCreate", "RoomMakingType");
        ES2.Save(ManualRoomID.text, "ManualRoomID");
        SceneManager.LoadScene("combat");
    }

    /// <summary>
    /// The four mode buttons each save their mode under GameMode and highlight only their own
    /// background.
    /// </summary>
    public void Button_Defence()
    {
        ES2.Save("defence", "GameMode");
        ButtonBackGroundDefence.SetActive(true);
        ButtonBackGroundHvsH.SetActive(false);
        ButtonBackGroundHvsZ.SetActive(false);
        ButtonBackGroundZvsZ.SetActive(false);
    }

    public void Button_HvsH()
    {
        ES2.Save("teambattle", "GameMode");
        ButtonBackGroundDefence.SetActive(false);
        ButtonBackGroundHvsH.SetActive(true);
        ButtonBackGroundHvsZ.SetActive(false);
        ButtonBackGroundZvsZ.SetActive(false);
    }

    public void Button_HvsZ()
    {
        ES2.Save("zombie", "GameMode");
        ButtonBackGroundDefence.SetActive(false);
        ButtonBackGroundHvsH.SetActive(false);
        ButtonBackGroundHvsZ.SetActive(true);
        ButtonBackGroundZvsZ.SetActive(false);
    }

    public void Button_ZvsZ()
    {
        ES2.Save("zombieio", "GameMode");
        ButtonBackGroundDefence.SetActive(false);
        ButtonBackGroundHvsH.SetActive(false);
        ButtonBackGroundHvsZ.SetActive(false);
        ButtonBackGroundZvsZ.SetActive(true);
    }

    public void Open_JoinManualRoom()
    {
        JoinManualRoom.SetActive(true);
    }

    /// <summary>
    /// Like Confirm_CreateManualRoom, but it marks the request as a join and takes the ID from the
    /// join label.
    /// </summary>
    public void Confirm_JoinManualRoom()
    {
        ES2.Save("ManualJoin", "RoomMakingType");
        ES2.Save(ManualRoomID_Join.text, "ManualRoomID");
        SceneManager.LoadScene("combat");
    }

    public void Close_JoinManualRoom()
    {
        JoinManualRoom.SetActive(false);
    }


    /// <summary>
    /// Restarts the rising message at the label's origin; Check_Massage then moves it up while more
    /// than one second remains.
    /// </summary>
    public void Do_CenterMassage_Up(string massage)
    {
        Centermassage_Up.text = massage;
        CenterMassageTime = CenterMassageTime_Set;
        Centermassage_Up.gameObject.transform.localPosition = new Vector3(0, 0, 0);
    }

    public void Do_CenterMassage_Up_Small(string massage)
    {
        Centermassage_Up_Small.text = massage;
        // The small label uses its own duration setting.
        CenterMassageTime_Small = CenterMassageTime_Set_Small;
        Centermassage_Up_Small.gameObject.transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// The given time replaces the stored duration, and the label keeps the given color until the
    /// next call.
    /// </summary>
    public void Do_CenterMassage_Normal(string massage, float time, Color color)
    {
        CenterMassage_Normal.text = massage;
        CenterMassage_Normal.color = color;
        CenterMassageTime_Normal_Set = time;
        CenterMassageTime_Normal = CenterMassageTime_Normal_Set;
    }

    /// <summary>
    /// Runs every frame before Started is checked. With CenterMassageTime_Set 3, the upper message
    /// rises 1 unit per frame for about two seconds, holds still for the last second, then hides.
    /// </summary>
    public void Check_Massage()
    {
        CenterMassageTime -= Time.deltaTime;
        CenterMassageTime_Small -= Time.deltaTime;
        CenterMassageTime_Normal -= Time.deltaTime;

        if (CenterMassageTime > 1)
        {
            Centermassage_Up.gameObject.SetActive(true);
            Centermassage_Up.gameObject.transform.localPosition += new Vector3(0, 1f, 0);
        }
        else if (CenterMassageTime > 0)
        {
            Centermassage_Up.gameObject.SetActive(true);
        }
        else
        {
            Centermassage_Up.gameObject.SetActive(false);
        }

        if (CenterMassageTime_Small > 1)
        {
            Centermassage_Up_Small.gameObject.SetActive(true);
            Centermassage_Up_Small.gameObject.transform.localPosition += new Vector3(0, 1f, 0);
        }
        else if (CenterMassageTime_Small > 0)
        {
            Centermassage_Up_Small.gameObject.SetActive(true);
        }
        else
        {
            Centermassage_Up_Small.gameObject.SetActive(false);
        }

        // The normal message does not move; it only shows while its timer is positive.
        if (CenterMassageTime_Normal > 0)
        {
            CenterMassage_Normal.gameObject.SetActive(true);
        }
        else
        {
            CenterMassage_Normal.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each press starts a new coroutine; Zoom_b decides whether it zooms in or out.
    /// </summary>
    public void ZoomInOut()
    {
        StartCoroutine(ZoomInOut_C());
    }

    /// <summary>
    /// Zooming in narrows the field of view by 2 per step down to 10, then shows the scope and cuts
    /// rotation speed to 0.2; zooming out widens it back to 60 and restores rotation speed 1.
    /// </summary>
    IEnumerator ZoomInOut_C()
    {
        if (!Zoom_b)
        {
            Zoom_b = true;
            float fieldOfView = PlayerController_Z.Instance.MainCamera.GetComponent<Camera>().fieldOfView;
            do
            {

                // When a toggle or a weapon change clears Zoom_b in the middle of a step, this
                // zoom-in stops.
                if (!Zoom_b)
                {
                    yield break;
                }

                // From 60 the loop takes 25 steps: 58, 56 and so on down to 10.
                fieldOfView -= 2;
                PlayerController_Z.Instance.MainCamera.GetComponent<Camera>().fieldOfView = fieldOfView;
                // A wait this short still resumes on a later frame, so in practice the view
                // changes about once per frame.
                yield return new WaitForSeconds(Time.deltaTime / 2);
            }
            while (fieldOfView > 10);

            // The field of view is set to exactly 10 afterwards, so a start that is not a multiple
            // of 2 from 10 still ends there.
            PlayerController_Z.Instance.MainCamera.GetComponent<Camera>().fieldOfView = 10;
            Scope.SetActive(true);
            RoundAim.SetActive(false);
            Point.SetActive(false);
            UserSingleton.Instance.RotationSpeed_Option_Zoom = 0.2f;
        }
        else
        {
            // Clearing the flag first lets a zoom-in coroutine still running see the change and
            // stop.
            Zoom_b = false;
            Scope.SetActive(false);
            float fieldOfView = PlayerController_Z.Instance.MainCamera.GetComponent<Camera>().fieldOfView;
            do
            {
                if (Zoom_b)
                {
                    yield break;
                }
                fieldOfView += 2;
                PlayerController_Z.Instance.MainCamera.GetComponent<Camera>().fieldOfView = fieldOfView;
                yield return new WaitForSeconds(Time.deltaTime / 2);
            }
            while (fieldOfView < 60);
            PlayerController_Z.Instance.MainCamera.GetComponent<Camera>().fieldOfView = 60;
            RoundAim.SetActive(true);
            Point.SetActive(true);
            UserSingleton.Instance.RotationSpeed_Option_Zoom = 1f;
        }

    }

    /// <summary>
    /// Used by every Equip_n; it snaps the view back to 60 at once and clears Zoom_b, which also
    /// stops any zoom-in coroutine on its next step.
    /// </summary>
    public void Default_Zoom()
    {
        Zoom_b = false;
        Scope.SetActive(false);
        PlayerController_Z.Instance.MainCamera.GetComponent<Camera>().fieldOfView = 60;
    }

    /// <summary>
    /// Room step 1 or below (lobby) offers to quit the app; inside a room, non-master players see
    /// an ad and then the leave-game dialog.
    /// </summary>
    public void Button_Quit()
    {
        if (PlayerController_Z.Instance.Step_InRoom <= 1)
        {
            AppQuit.SetActive(true);
        }
        else
        {
            if (!Room_Property.Instance.isMaster)
            {
                Admop_Ads.Instance.ShowInterstitialAd();
            }
            GameQuit.SetActive(true);
        }
    }

    public void Button_AppQuit()
    {
        ExitGame.Instance.Exit_Game();
    }

    /// <summary>
    /// While the room step stays 2, this coroutine flips the viewing message pair on and off once a
    /// second; it ends on its next check after the step changes, leaving the pair as last set.
    /// </summary>
    public IEnumerator Display_ViewingMode()
    {
        while (PlayerController_Z.Instance.Step_InRoom == 2)
        {
            if (ViewingModeMassage.activeSelf)
            {
                ViewingModeMassage_Des.SetActive(false);
                ViewingModeMassage.SetActive(false);
            }
            else
            {
                ViewingModeMassage.SetActive(true);
                ViewingModeMassage_Des.SetActive(true);
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Hides the pair at once, though a running Display_ViewingMode shows it again on its next
    /// one-second toggle.
    /// </summary>
    public void Close_ViewingModeMassage()
    {
        ViewingModeMassage.SetActive(false);
        ViewingModeMassage_Des.SetActive(false);
    }

    /// <summary>
    /// Confirming game over leaves through Join_Fast_Room_GameOver, so the finished room is closed
    /// first.
    /// </summary>
    public void Confirm_GameOver()
    {
        Join_Fast_Room_GameOver();
    }

    /// <summary>
    /// Shows the interstitial to non-master players, then waits two seconds; nothing follows the
    /// wait.
    /// </summary>
    public IEnumerator Confirm_GameOver_C()
    {
        if (!Room_Property.Instance.isMaster)
        {
            Admop_Ads.Instance.ShowInterstitialAd();
        }
        yield return new WaitForSeconds(2);
    }
}
