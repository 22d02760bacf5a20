// The scene `combat` and the prefab `Character`, as the editor would hold them: one object a script, named after it,
// the settings a scene holds, and for every serialized GameObject, label, sprite or other engine part a child object
// named after its field (blank placeholders; GameObjects start hidden, components shown).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;

public static class Scene
{
    /// <summary>
    /// The length Fill gives an empty array field, chosen by field name alone, so any script with a
    /// field of that name gets it. For example, WeaponSlot gets four children, WeaponSlot_0 to
    /// WeaponSlot_3.
    /// </summary>
    static readonly Dictionary<string, int> ArrayLengths = new Dictionary<string, int>
    {
        { "WeaponSlot", 4 }, { "WeaponSlot_Image", 4 }, { "WeaponImageBackGround_ShouldbeEquip", 4 },
        { "Rank_Ateam", 8 }, { "Name_Ateam", 8 }, { "Kill_Ateam", 8 }, { "Rank_Bteam", 8 }, { "Name_Bteam", 8 }, { "Kill_Bteam", 8 },
        { "Viewing_UIButton", 9 }, { "Human_UIButton", 9 }, { "Zombie_UIButton", 9 },
        { "RoomDataName", 9 }, { "RoomData", 9 }, { "PersonalDataName", 8 }, { "PersonalData", 8 },
        { "DisPlayDataName", 16 }, { "DisPlayData", 16 }, { "PopUpWindow_ConditionEvent", 1 },
    };

    // Set while the game runs, never in the scene.
    static readonly HashSet<string> RunTimeFields = new HashSet<string> { "Player_Ob" };

    /// <summary>
    /// Shared by every UISprite that Part or the coupon slots make. It is set at the start of
    /// Build_Combat, so Build_Character placeholders get whatever atlas was built last, or null if
    /// the scene has not been built.
    /// </summary>
    static UIAtlas Atlas;

    /// <summary>
    /// Builds the scene in dependency order. Each script gets explicit values first, then Fill,
    /// which only fills fields still null or empty, so assigned values survive. Scripts that read
    /// another's filled fields come after that script's Fill.
    /// </summary>
    public static void Build_Combat()
    {
        Atlas = new UIAtlas();
        // The width and height casts work because CSVReader turns whole-number cells into int; a
        // missing asset gives no rows and an empty atlas.
        foreach (Dictionary<string, object> row in CSVReader.Read("Atlas"))
            Atlas.spriteList.Add(new UISpriteData { name = (string)row["name"], width = (int)row["width"], height = (int)row["height"] });

        GameObject light = new GameObject("Directional Light");
        light.AddComponent<Light>();
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();

        // Script names each object after its type, so commands can reach it by the type's name.
        Photon_Z photon = Script<Photon_Z>();
        photon.Version = "1.0";
        UserSingleton user = Script<UserSingleton>();
        user.ChatWindow_On = true;
        ModuleMaster module = Script<ModuleMaster>();
        PlayerLevel level = Script<PlayerLevel>();
        level.RewardPerLevel = 100;
        Script<Player_Property>();
        Script<Rewards>();
        Script<ExitGame>();
        Script<Admop_Ads>();
        GamebalanceManager balance = Script<GamebalanceManager>();
        balance.TeamBattleWinCount = 10;
        balance.Reward_TeamBattle_Win = 100;
        balance.Reward_Teambattle_Lost = 30;
        balance.Reward_Zombie_Win = 100;
        balance.Reward_Zombie_Lost = 30;
        balance.GameEndTime_Zombie = 300;

        UI_HUDCombat hud = Script<UI_HUDCombat>();
        hud.RoomData_String = new[] { "r_mode", "r_oncombat", "r_gameend", "r_initime", "r_blueteamkill", "r_redteamkill", "r_peoplecount", "r_zombiecount" };
        hud.PersonalData_String = new[] { "p_gamestep", "p_kill", "p_dead", "p_assist", "p_exp", "p_deadonce", "team", "score" };
        hud.CenterMassageTime_Set = 3;
        hud.CenterMassageTime_Set_Small = 2;
        hud.DeadDisplayTime_Set = 1;
        hud.DamagedDirectionDisplayTime_Set = 1;
        hud.DamagedDisplayTime_Set = 1.2f;
        GameObject movePad = Child("MovePad", hud.transform, true);
        movePad.AddComponent<UIJoystick>().radius = 50;
        hud.MovePad = movePad;
        hud.UICamera = Child("UICamera", hud.transform, true).AddComponent<Camera>();
        // RotationArea is a root object, not under the HUD. Its box spans x 960 to 1920 and y 0 to
        // 1080.
        GameObject rotationArea = new GameObject("RotationArea");
        rotationArea.tag = "Rotation";
        BoxCollider area = rotationArea.AddComponent<BoxCollider>();
        area.center = new Vector3(1440, 540, 10);
        area.size = new Vector3(960, 1080, 1);
        // MovePad and UICamera are set before Fill so it leaves them. Fill creates GameObject
        // fields hidden, so the three HUD parts that must show are switched on after it.
        Fill(hud);
        hud.PopUp_HUD.SetActive(true);
        hud.RoundAim.SetActive(true);
        hud.Point.SetActive(true);
        user.UI_HUDCombat = hud;

        Room_Property room = Script<Room_Property>();
        room.gameObject.AddComponent<PhotonView>().synchronization = ViewSynchronization.UnreliableOnChange;
        room.MaxPlayer_Defence = 4;
        room.MaxPlayer_TeamBattle = 8;
        room.MaxPlayer_Zombie = 8;
        room.MaxPlayer_ZombieIO = 10;
        room.AfterGameEndTime = 5;
        room.GamePlayTime_Set = 300;
        room.WaitingTimeToStart = 10;
        // One hundred slots, all null until the game fills them.
        room.Player = new GameObject[100];
        room.PlayerRespone_A = Child("PlayerRespone_A", room.transform, true).transform;
        // The two spawn points sit 16 units apart along z, one on each side of the origin.
        room.PlayerRespone_A.position = new Vector3(0, 1, -8);
        room.PlayerRespone_B = Child("PlayerRespone_B", room.transform, true).transform;
        room.PlayerRespone_B.position = new Vector3(0, 1, 8);

        SoundManager sound = Script<SoundManager>();
        StageObjectManager stage = Script<StageObjectManager>();
        stage.gameObject.AddComponent<PhotonView>();
        stage.StageObjectCount = 10;
        stage.StageSize = 40;
        stage.ResponLeaveTime_Set_Value = 10;

        DefenceMode defence = Script<DefenceMode>();
        defence.gameObject.AddComponent<PhotonView>().synchronization = ViewSynchronization.UnreliableOnChange;
        // Both mode objects start inactive, and the room keeps them as DefenceMode_Ob and
        // DayNight_Ob.
        defence.gameObject.SetActive(false);
        defence.Destination = new GameObject("Tent").transform;
        defence.dist_des = 3;
        defence.AttackDistance = 2;
        defence.WeaponType = 4;
        defence.DayTime = 60;
        defence.NightTime = 30;
        defence.TentHP_Set = 300;
        defence.RespawnTime = 5;
        DayNight dayNight = Script<DayNight>();
        dayNight.gameObject.SetActive(false);
        dayNight.MainLight = light;
        dayNight.MainCamera = camera;
        room.DefenceMode_Ob = defence.gameObject;
        room.DayNight_Ob = dayNight.gameObject;

        stage.Map_Defence = new GameObject("Map_Defence");
        stage.Map_Defence.SetActive(false);
        Vector3[] spawns = { new Vector3(20, 0, 20), new Vector3(-20, 0, 20), new Vector3(20, 0, -20), new Vector3(-20, 0, -20) };
        // Select supplies each spawn's position in the array as the index, giving Monster_0 to
        // Monster_3 at the corners of a 40 by 40 square under the hidden Map_Defence.
        defence.Monsters = spawns.Select((spawn, i) => Build_Monster(i, spawn, stage.Map_Defence.transform)).ToArray();
        Fill(stage);
        // Monsters is already non-empty, so this Fill leaves it alone.
        Fill(defence);

        GameObject floor = new GameObject("DeadFloor");
        floor.transform.position = new Vector3(0, -20, 0);
        BoxCollider floorBox = floor.AddComponent<BoxCollider>();
        floorBox.isTrigger = true;
        // A 1000 by 1000 trigger sheet 20 units below the origin.
        floorBox.size = new Vector3(1000, 1, 1000);
        floor.AddComponent<DeadFloor>();

        UI_OutGame outGame = Script<UI_OutGame>();
        outGame.IntroTime = 2;
        outGame.Inven_Icons = Enumerable.Range(0, 4).Select(i => Build_Icon(i)).ToArray();
        Fill(outGame);
        // Intro_Ob comes from Fill, hidden, and is shown here.
        outGame.Intro_Ob.SetActive(true);

        CashShop shop = Script<CashShop>();
        // This shares outGame's filled CashShop_Ob, so outGame must be filled first.
        shop.CashShop_Window = outGame.CashShop_Ob;
        Fill(shop);
        Coupon coupon = Script<Coupon>();
        coupon.Reward_1_Amount_Ob = Child("Reward_1_Amount_Ob", coupon.transform, false);
        coupon.Reward_2_Amount_Ob = Child("Reward_2_Amount_Ob", coupon.transform, false);
        coupon.Reward_3_Amount_Ob = Child("Reward_3_Amount_Ob", coupon.transform, false);
        foreach (GameObject slot in new[] { coupon.Reward_1_Amount_Ob, coupon.Reward_2_Amount_Ob, coupon.Reward_3_Amount_Ob })
            slot.AddComponent<UISprite>().atlas = Atlas;
        Fill(coupon);
        Review review = Script<Review>();
        review.Rewards = 100;
        review.ReviewURL_Android = "market://details?id=example.review";
        review.ReviewURL_Steam = "steam://store/example.review";
        Fill(review);
        ConditionPopUp condition = Script<ConditionPopUp>();
        condition.EventName_ConditionEvent = new[] { "LevelUp" };
        Fill(condition);
        Fill(Script<OtherGame>());

        module.BackGroundButton = outGame.BackGroundButton_Popup;
        // Every entry comes from an earlier Fill. The last one exists only because ArrayLengths
        // gives PopUpWindow_ConditionEvent one element.
        module.Windows = new[] { shop.CashShop_Window, review.Review_Window, review.Reward_Window, condition.PopUpWindow_ConditionEvent[0] };
        outGame.PopUps = new[] { coupon.CouponInput_Pop, coupon.CouponReward_Display };

        // These scripts only need their own placeholders, so they are filled last.
        Fill(photon);
        Fill(room);
        Fill(sound);
        Fill(level);
        Fill(dayNight);
    }

    /// <summary>
    /// Builds one monster under the map with its own view, controller, nav agent, animator model
    /// and three colliders; Fill then supplies any remaining engine fields.
    /// </summary>
    static Monster Build_Monster(int index, Vector3 spawn, Transform map)
    {
        GameObject root = new GameObject("Monster_" + index);
        root.transform.SetParent(map);
        root.transform.position = spawn;
        Monster monster = root.AddComponent<Monster>();
        root.AddComponent<PhotonView>();
        root.AddComponent<CharacterController>();
        monster.nvAgent = root.AddComponent<NavMeshAgent>();
        monster.Index = index;
        monster.MonsterSponePosition = spawn;
        monster.MaxHP_Set = 100;
        monster.DamagetoHuman = 10;
        monster.DamagetoTower = 5;

        monster.CharacterPreFabs = Child("CharacterPreFabs", root.transform, true);
        monster.CharacterPreFabs.AddComponent<CharacterAssetPrefabs>().isMonster = true;
        monster.Animator = Attack_Animator(monster.CharacterPreFabs);
        monster.Character_Model = Child("Character_Model", monster.CharacterPreFabs.transform, true);
        monster.Character_Model.AddComponent<SkinnedMeshRenderer>();

        // The body box is centred at 0.8 with height 1.6, so it runs from 0 to 1.6; the head box
        // covers 1.6 to 2.1.
        monster.BoxCollider = Box("BoxCollider", root.transform, new Vector3(0, 0.8f, 0), new Vector3(0.8f, 1.6f, 0.8f));
        monster.HeadCollider = Box("HeadCollider", root.transform, new Vector3(0, 1.85f, 0), new Vector3(0.5f, 0.5f, 0.5f));
        // The 12 by 4 by 12 trigger on its own layer points back at the monster root through
        // NPC_Recognition.
        monster.RecommandCollider = Box("RecommandCollider", root.transform, Vector3.zero, new Vector3(12, 4, 12));
        monster.RecommandCollider.layer = LayerMask.NameToLayer("RecongnintionCollider");
        monster.RecommandCollider.GetComponent<BoxCollider>().isTrigger = true;
        monster.RecommandCollider.AddComponent<NPC_Recognition>().NPC = root;
        Fill(monster);
        return monster;
    }

    static CharacterInven_Icon Build_Icon(int index)
    {
        CharacterInven_Icon icon = new GameObject("CharacterInven_Icon_" + index).AddComponent<CharacterInven_Icon>();
        icon.CharacterIndex = index;
        Fill(icon);
        return icon;
    }

    /// <summary>
    /// Returns the character prefab's root, registered under "Character". Its body box runs from
    /// -1.0 to 0.6 and its head box from 0.6 to 1.1, with the camera at 0.5.
    /// </summary>
    public static GameObject Build_Character()
    {
        GameObject root = new GameObject("Character");
        root.AddComponent<PhotonView>();
        root.AddComponent<CharacterController>();
        PlayerController_Z player = root.AddComponent<PlayerController_Z>();
        player.Model = Child("Model", root.transform, true);
        player.Model.AddComponent<CharacterAssetPrefabs>();
        player.Model.AddComponent<CharacterSettingManager>();
        player.Animator = Attack_Animator(player.Model);
        player.MainCamera = Child("MainCamera", root.transform, true);
        player.MainCamera.AddComponent<Camera>();
        player.MainCamera.transform.localPosition = new Vector3(0, 0.5f, 0);
        player.WeaponCamera = Child("WeaponCamera", player.MainCamera.transform, true);
        player.WeaponCamera.AddComponent<Camera>();
        player.HeadCollider = Box("HeadCollider", root.transform, new Vector3(0, 0.85f, 0), new Vector3(0.5f, 0.5f, 0.5f));
        player.BodyCollider = Box("BodyCollider", root.transform, new Vector3(0, -0.2f, 0), new Vector3(0.8f, 1.6f, 0.8f));
        player.PointLight_Weapon = Child("PointLight_Weapon", root.transform, false);
        player.PointLight_Weapon.AddComponent<Light>();
        player.PointLight_Character = Child("PointLight_Character", root.transform, false);
        player.PointLight_Character.AddComponent<Light>();
        player.RunSpeedSetting = 1;
        player.MoveSpeed = 1.5f;
        player.DamageColorChangeTime_Set = 0.3f;
        Fill(player);
        return root;
    }

    // The placeholder attack clip: while Shoot_b is on it sends its three events to the scripts beside the Animator.
    static Animator Attack_Animator(GameObject model)
    {
        Animator animator = model.AddComponent<Animator>();
        // The clip lasts 0.5 s, and all three event times fall inside it.
        animator.AddClip("Shoot_b", 0.5f,
            new AnimationEvent { time = 0f, functionName = "AttackStart" },
            new AnimationEvent { time = 0.2f, functionName = "Impack" },
            new AnimationEvent { time = 0.45f, functionName = "AttackEnd" });
        return animator;
    }

    static T Script<T>() where T : Component, new()
    {
        // The object takes the type's name, which Root in Commands relies on.
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    static GameObject Child(string name, Transform parent, bool active)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent);
        // Local position is reset after parenting, so the child sits on its parent.
        child.transform.localPosition = Vector3.zero;
        child.SetActive(active);
        return child;
    }

    static GameObject Box(string name, Transform parent, Vector3 center, Vector3 size)
    {
        GameObject child = Child(name, parent, true);
        BoxCollider box = child.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        return child;
    }

    // Every serialized engine or UI field the scene left empty gets a blank child of its own.
    static void Fill(Component script)
    {
        // Only public instance fields are considered; non-public serialized fields are never
        // filled.
        foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = field.FieldType;
            if (RunTimeFields.Contains(field.Name))
                continue;
            if (type.IsArray)
            {
                int length;
                Array array = (Array)field.GetValue(script);
                // An array is filled only when it is null or empty, its name has a length in
                // ArrayLengths, and its element type is fillable; its elements are named Field_0,
                // Field_1 and so on.
                if ((array != null && array.Length > 0) || !ArrayLengths.TryGetValue(field.Name, out length) || !Fillable(type.GetElementType()))
                    continue;
                array = Array.CreateInstance(type.GetElementType(), length);
                for (int i = 0; i < length; i++)
                    array.SetValue(Part(field.Name + "_" + i, type.GetElementType(), script.transform), i);
                field.SetValue(script, array);
            }
            else if (field.GetValue(script) == null && Fillable(type))
                field.SetValue(script, Part(field.Name, type, script.transform));
        }
    }

    static bool Fillable(Type type)
    {
        // Game script types are never created here, only GameObject, Transform and component types
        // from the same assembly as GameObject, PhotonView excepted.
        return type == typeof(GameObject) || type == typeof(Transform)
            || (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(GameObject).Assembly && type != typeof(PhotonView));
    }

    static object Part(string name, Type type, Transform parent)
    {
        // GameObject placeholders start hidden and all others active.
        GameObject child = Child(name, parent, type != typeof(GameObject));
        if (type == typeof(GameObject))
            return child;
        if (type == typeof(Transform))
            return child.transform;
        // AddComponent<T> is called by reflection because the component type is known only at run
        // time.
        Component part = (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(child, null);
        if (part is UISprite)
            ((UISprite)part).atlas = Atlas;
        return part;
    }
}
