// Stand-in for the Photon network service (PUN): the server's part in process, plain. It keeps the rooms and
// players (static, so it outlives scene loads), answers the local client's operations one at a time, and
// delivers the callbacks as messages to every script on the next frame. Other clients are simulated by the
// host through PhotonServer. Only what the game's scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    /// <summary>A missing key reads null; the setter adds or replaces.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }
    }
}

public enum ClientState
{
    PeerCreated,
    ConnectingToMasterserver,
    ConnectedToMaster,
    JoiningLobby,
    JoinedLobby,
    Joining,
    Joined,
    Leaving,
    Disconnected
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    OthersBuffered
}

public enum ViewSynchronization
{
    Off,
    UnreliableOnChange
}

public class PunRPC : Attribute
{
}

public class PunTeams
{
    public enum Team : byte
    {
        none,
        red,
        blue
    }
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public bool IsOpen = true;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal PhotonPlayer master;
    protected bool open = true;
    private readonly Hashtable properties = new Hashtable();

    public string Name { get; internal set; }
    public bool IsOpen { get { return open; } }
    public bool IsVisible { get; internal set; }
    public byte MaxPlayers { get; internal set; }
    public int playerCount { get { return players.Count; } }
    public Hashtable CustomProperties { get { return properties; } }
    public Hashtable customProperties { get { return properties; } }

    internal bool HasFreePlace()
    {
        return MaxPlayers == 0 || players.Count < MaxPlayers;
    }
}

public class Room : RoomInfo
{
    public new bool IsOpen
    {
        get { return open; }
        set { open = value; }
    }

    /// <summary>Compare-and-set: refused when an expected key's current value differs.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (!PhotonNetwork.ApplyProperties(CustomProperties, propertiesToSet, expectedValues, "room " + Name))
        {
            return;
        }
        if (this == PhotonNetwork.room)
        {
            Hashtable changed = Copy(propertiesToSet);
            PhotonNetwork.PostCallback(() => EngineHost.Broadcast("OnPhotonCustomRoomPropertiesChanged", changed));
        }
    }

    internal static Hashtable Copy(Hashtable source)
    {
        Hashtable copy = new Hashtable();
        if (source != null)
        {
            foreach (KeyValuePair<object, object> pair in source)
            {
                copy[pair.Key] = pair.Value;
            }
        }
        return copy;
    }
}

public class PhotonPlayer
{
    private readonly Hashtable properties = new Hashtable();
    internal readonly List<GameObject> objects = new List<GameObject>();
    internal Room inRoom;

    internal PhotonPlayer(bool isLocal, string nickName)
    {
        IsLocal = isLocal;
        NickName = nickName;
    }

    public string NickName { get; set; }
    public bool IsLocal { get; private set; }
    public Hashtable CustomProperties { get { return properties; } }
    public Hashtable customProperties { get { return properties; } }

    /// <summary>Compare-and-set: refused when an expected key's current value differs.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        // Unlike PUN, this stub broadcasts no OnPhotonPlayerPropertiesChanged; PUN sends that
        // callback to the room's clients when a player's properties change in a room.
        PhotonNetwork.ApplyProperties(CustomProperties, propertiesToSet, expectedValues, "player " + NickName);
    }

    // PUN keeps team and score as player properties ("team", "score"); so does this stand-in.
    public PunTeams.Team GetTeam()
    {
        object team = CustomProperties["team"];
        return team is byte ? (PunTeams.Team)(byte)team : PunTeams.Team.none;
    }

    public void SetTeam(PunTeams.Team team)
    {
        SetCustomProperties(new Hashtable() { { "team", (byte)team } });
    }

    public int GetScore()
    {
        object score = CustomProperties["score"];
        return score is int ? (int)score : 0;
    }

    public override string ToString()
    {
        return NickName;
    }
}

/// <summary>
/// This class is empty in the stub; PUN's PhotonMessageInfo carries the sender, the sending view
/// and a timestamp.
/// </summary>
public class PhotonMessageInfo
{
}

public class PhotonStream
{
    private readonly List<object> data = new List<object>();
    private int readIndex;

    public PhotonStream(bool write, object[] incoming)
    {
        isWriting = write;
        if (incoming != null)
        {
            data.AddRange(incoming);
        }
    }

    public bool isWriting { get; private set; }

    public void SendNext(object value)
    {
        data.Add(value);
    }

    public object ReceiveNext()
    {
        return data[readIndex++];
    }

    public object[] ToArray()
    {
        return data.ToArray();
    }
}

public class PhotonView : MonoBehaviour
{
    public PhotonPlayer owner;
    public ViewSynchronization synchronization;
    /// <summary>What the last OnPhotonSerializeView wrote (null until one ran).</summary>
    public PhotonStream LastSent;

    /// <summary>Owned by the local player; a scene view (no owner) is mine when I am the master client.</summary>
    public bool isMine
    {
        get { return owner != null ? owner.IsLocal : PhotonNetwork.isMasterClient; }
    }

    // Each frame a view of mine in a room sends its state: the scripts write it into a stream.
    private void Update()
    {
        if (!isMine || synchronization == ViewSynchronization.Off || PhotonNetwork.room == null)
        {
            return;
        }
        // Unlike PUN, this stub serializes every frame and sends the message to every script on
        // the object, and it keeps the stream only in LastSent. PUN calls OnPhotonSerializeView at
        // its serialize send rate, only on the view's observed components, and sends the stream to
        // the other clients.
        PhotonStream stream = new PhotonStream(true, null);
        EngineHost.SendMessage(gameObject, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
        LastSent = stream;
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        bool local;
        string to;
        switch (target)
        {
            // Unlike PUN, this stub only logs calls for Others, for OthersBuffered, and for a
            // master client that is not the local one. PUN sends them to those clients, and for
            // OthersBuffered it also stores the call for players who join later.
            case PhotonTargets.Others:
            case PhotonTargets.OthersBuffered:
                local = false;
                to = "Others";
                break;
            case PhotonTargets.MasterClient:
                local = PhotonNetwork.isMasterClient;
                PhotonPlayer master = PhotonNetwork.room != null ? PhotonNetwork.room.master : null;
                to = master != null ? master.NickName : "MasterClient";
                break;
            default:
                local = true;
                to = null;
                break;
        }
        if (local)
        {
            Invoke(methodName, parameters);
        }
        else
        {
            Debug.Log("RPC " + methodName + " to " + to);
        }
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        // Unlike PUN, this stub only logs a call whose target is not the local player; PUN sends
        // it to that player's client.
        if (targetPlayer != null && targetPlayer.IsLocal)
        {
            Invoke(methodName, parameters);
        }
        else
        {
            Debug.Log("RPC " + methodName + " to " + (targetPlayer != null ? targetPlayer.NickName : "nobody"));
        }
    }

    // Runs the RPC on this object's scripts, as the engine sends a message.
    private void Invoke(string methodName, object[] parameters)
    {
        // A client sends no RPC outside a room.
        if (PhotonNetwork.room == null)
        {
            Debug.Log("RPC " + methodName + " dropped: not in a room");
            return;
        }
        EngineHost.SendMessage(gameObject, methodName, parameters);
    }
}

public static class PhotonNetwork
{
    // The server's state.
    internal static readonly List<Room> rooms = new List<Room>();
    internal static PhotonPlayer local = new PhotonPlayer(true, "");
    internal static Room current;
    internal static ClientState state = ClientState.PeerCreated;
    internal static string busy;
    internal static int epoch;
    internal static int nextRoomNumber = 1;
    private static bool listUpdatePending;

    public static bool connected
    {
        get { return state != ClientState.PeerCreated && state != ClientState.ConnectingToMasterserver && state != ClientState.Disconnected; }
    }

    public static ClientState connectionStateDetailed { get { return state; } }
    public static int countOfRooms { get { return rooms.Count; } }
    public static PhotonPlayer player { get { return local; } }
    public static Room room { get { return state == ClientState.Joined ? current : null; } }
    public static bool isMasterClient { get { return room != null && room.master == local; } }
    /// <summary>
    /// Unlike PUN, this stub returns the local Time.time; PUN's PhotonNetwork.time is the server's
    /// clock, shared by every client in the room.
    /// </summary>
    public static double time { get { return Time.time; } }

    public static string playerName
    {
        get { return local.NickName; }
        set { local.NickName = value; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return room != null ? room.players.ToArray() : new PhotonPlayer[] { local }; }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (!Begin("ConnectUsingSettings", !connected && state != ClientState.ConnectingToMasterserver))
        {
            return false;
        }
        state = ClientState.ConnectingToMasterserver;
        // The connection is made on the next frame; with no network reachable by then it fails.
        Deliver(() =>
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                state = ClientState.Disconnected;
                Debug.Log("ConnectUsingSettings failed: network not reachable");
                return;
            }
            state = ClientState.ConnectedToMaster;
            EngineHost.Broadcast("OnConnectedToMaster");
        });
        return true;
    }

    public static bool JoinLobby()
    {
        return JoinLobby(TypedLobby.Default);
    }

    public static bool JoinLobby(TypedLobby lobby)
    {
        if (!Begin("JoinLobby", state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby))
        {
            return false;
        }
        state = ClientState.JoiningLobby;
        Deliver(() =>
        {
            state = ClientState.JoinedLobby;
            EngineHost.Broadcast("OnJoinedLobby");
            EngineHost.Broadcast("OnReceivedRoomListUpdate");
        });
        return true;
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!Begin("JoinRandomRoom", CanJoin()))
        {
            return false;
        }
        foreach (Room candidate in rooms)
        {
            if (candidate.IsOpen && candidate.IsVisible && candidate.HasFreePlace()
                && (expectedMaxPlayers == 0 || candidate.MaxPlayers == expectedMaxPlayers)
                && Matches(candidate.CustomProperties, expectedCustomRoomProperties))
            {
                Enter(candidate);
                return true;
            }
        }
        Fail("OnPhotonRandomJoinFailed");
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!Begin("JoinRoom", CanJoin()))
        {
            return false;
        }
        Room found = FindRoom(roomName);
        if (found == null || !found.IsOpen || !found.HasFreePlace())
        {
            Fail("OnPhotonJoinRoomFailed");
            return true;
        }
        Enter(found);
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!Begin("CreateRoom", CanJoin()))
        {
            return false;
        }
        if (!string.IsNullOrEmpty(roomName) && FindRoom(roomName) != null)
        {
            Fail("OnPhotonCreateRoomFailed");
            return true;
        }
        RoomOptions options = roomOptions ?? new RoomOptions();
        Room created = NewRoom(roomName, options.MaxPlayers, options.IsOpen, options.IsVisible, options.CustomRoomProperties);
        Enter(created);
        return true;
    }

    public static bool LeaveRoom()
    {
        if (!Begin("LeaveRoom", state == ClientState.Joined))
        {
            return false;
        }
        state = ClientState.Leaving;
        LeaveCurrentRoom();
        // This stub broadcasts only OnConnectedToMaster; PUN also calls OnLeftRoom when the room
        // is left.
        Deliver(() =>
        {
            state = ClientState.ConnectedToMaster;
            EngineHost.Broadcast("OnConnectedToMaster");
        });
        return true;
    }

    public static void Disconnect()
    {
        // This stub sends no callback here; PUN calls OnDisconnectedFromPhoton once the connection
        // is closed.
        Drop(ClientState.Disconnected);
    }

    /// <summary>Removes the local player's properties of those keys; null removes all of them.</summary>
    public static void RemovePlayerCustomProperties(string[] customPropertiesToDelete)
    {
        if (customPropertiesToDelete == null)
        {
            local.CustomProperties.Clear();
            return;
        }
        foreach (string key in customPropertiesToDelete)
        {
            local.CustomProperties.Remove(key);
        }
    }

    public static RoomInfo[] GetRoomList()
    {
        return rooms.FindAll(listed => listed.IsVisible).ToArray();
    }

    /// <summary>Makes the registered prefab; its PhotonView belongs to the local player before Awake.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        // This stub makes the object only on the local client; PUN instantiates it on every client
        // in the room.
        GameObject made = EngineHost.Instantiate(prefabName, position, rotation, go => Own(go, local));
        if (made != null && current != null)
        {
            local.objects.Add(made);
        }
        return made;
    }

    // ---- the server's rules (internal) ----

    internal static void Own(GameObject go, PhotonPlayer owner)
    {
        PhotonView view = go.GetComponent<PhotonView>();
        if (view != null)
        {
            view.owner = owner;
        }
    }

    /// <summary>Posts a callback for the next frame; dropped when the connection was reset or lost meanwhile.</summary>
    internal static void PostCallback(Action action)
    {
        int postedIn = epoch;
        EngineHost.Post(() =>
        {
            if (postedIn == epoch)
            {
                action();
            }
        });
    }

    /// <summary>An operation is under way until its callback is delivered; another asked meanwhile is refused.</summary>
    private static bool Begin(string operation, bool allowed)
    {
        if (busy != null || !allowed)
        {
            Debug.Log("Operation refused: " + operation + " while " + state);
            return false;
        }
        busy = operation;
        return true;
    }

    private static void Deliver(Action action)
    {
        PostCallback(() =>
        {
            busy = null;
            action();
        });
    }

    private static bool CanJoin()
    {
        return state == ClientState.ConnectedToMaster || state == ClientState.JoinedLobby;
    }

    private static void Fail(string callback)
    {
        ClientState before = state;
        state = ClientState.Joining;
        Deliver(() =>
        {
            state = before;
            EngineHost.Broadcast(callback);
        });
    }

    private static void Enter(Room joined)
    {
        state = ClientState.Joining;
        AddToRoom(joined, local);
        current = joined;
        Deliver(() =>
        {
            state = ClientState.Joined;
            foreach (PhotonPlayer other in joined.players.ToArray())
            {
                if (!other.IsLocal)
                {
                    MakeCharacter(other);
                }
            }
            EngineHost.Broadcast("OnJoinedRoom");
        });
    }

    internal static void AddToRoom(Room target, PhotonPlayer joining)
    {
        joining.inRoom = target;
        target.players.Add(joining);
        if (target.master == null)
        {
            target.master = joining;
        }
    }

    /// <summary>Takes a player out of its room: its objects go, the next player becomes master, an empty room is removed.</summary>
    internal static PhotonPlayer RemoveFromRoom(PhotonPlayer leaving)
    {
        Room left = leaving.inRoom;
        PhotonPlayer newMaster = null;
        if (left == null)
        {
            return null;
        }
        left.players.Remove(leaving);
        leaving.inRoom = null;
        DestroyObjects(leaving);
        if (left.master == leaving)
        {
            left.master = left.players.Count > 0 ? left.players[0] : null;
            newMaster = left.master;
        }
        if (left.players.Count == 0)
        {
            rooms.Remove(left);
            RoomsChanged();
        }
        return newMaster;
    }

    private static void LeaveCurrentRoom()
    {
        if (current == null)
        {
            return;
        }
        foreach (PhotonPlayer other in current.players)
        {
            if (!other.IsLocal)
            {
                DestroyObjects(other);
            }
        }
        RemoveFromRoom(local);
        current = null;
    }

    /// <summary>The connection ends at once: out of the room and the lobby, pending callbacks dropped.</summary>
    internal static void Drop(ClientState after)
    {
        LeaveCurrentRoom();
        busy = null;
        listUpdatePending = false;
        epoch++;
        state = after;
    }

    private static void DestroyObjects(PhotonPlayer owner)
    {
        foreach (GameObject go in owner.objects)
        {
            UnityEngine.Object.Destroy(go);
        }
        owner.objects.Clear();
    }

    internal static void MakeCharacter(PhotonPlayer owner)
    {
        GameObject made = EngineHost.Instantiate("Character", new Vector3(0, 1, 0), Quaternion.identity, go => Own(go, owner));
        if (made != null)
        {
            owner.objects.Add(made);
        }
    }

    internal static Room NewRoom(string roomName, byte maxPlayers, bool open, bool visible, Hashtable properties)
    {
        Room made = new Room();
        made.Name = string.IsNullOrEmpty(roomName) ? "Room_" + nextRoomNumber++ : roomName;
        made.MaxPlayers = maxPlayers;
        made.IsOpen = open;
        made.IsVisible = visible;
        ApplyProperties(made.CustomProperties, properties, null, "room " + made.Name);
        rooms.Add(made);
        RoomsChanged();
        return made;
    }

    /// <summary>While I am in the lobby, a change of the rooms sends a room list update.</summary>
    internal static void RoomsChanged()
    {
        if (state != ClientState.JoinedLobby || listUpdatePending)
        {
            return;
        }
        listUpdatePending = true;
        PostCallback(() =>
        {
            listUpdatePending = false;
            if (state == ClientState.JoinedLobby)
            {
                EngineHost.Broadcast("OnReceivedRoomListUpdate");
            }
        });
    }

    internal static Room FindRoom(string roomName)
    {
        return rooms.Find(candidate => candidate.Name == roomName);
    }

    private static bool Matches(Hashtable properties, Hashtable expected)
    {
        if (expected == null)
        {
            return true;
        }
        foreach (KeyValuePair<object, object> pair in expected)
        {
            if (!Equals(properties[pair.Key], pair.Value))
            {
                return false;
            }
        }
        return true;
    }

    internal static bool ApplyProperties(Hashtable target, Hashtable set, Hashtable expected, string what)
    {
        if (!Matches(target, expected))
        {
            Debug.Log("SetCustomProperties refused (" + what + "): a value is not the expected one");
            return false;
        }
        if (set != null)
        {
            foreach (KeyValuePair<object, object> pair in set)
            {
                target[pair.Key] = pair.Value;
            }
        }
        return true;
    }
}

/// <summary>
/// The host's calls for other clients (not Photon's): their rooms and players, their property changes, and a
/// dropped connection.
/// </summary>
public static class PhotonServer
{
    private static int nextPlayerNumber = 1;

    /// <summary>No rooms, no players, not connected; callbacks not yet delivered are dropped.</summary>
    public static void Reset()
    {
        PhotonNetwork.Drop(ClientState.PeerCreated);
        PhotonNetwork.rooms.Clear();
        PhotonNetwork.local = new PhotonPlayer(true, "");
        PhotonNetwork.nextRoomNumber = 1;
        nextPlayerNumber = 1;
    }

    /// <summary>
    /// Another client's room of that mode, with `players` players (the first is its master, who has set the room's
    /// starting properties, as Room_Property.RoomProperty_ini does); returns its name.
    /// </summary>
    public static string AddRoom(string mode, int maxPlayers, int players = 1, bool open = true)
    {
        Hashtable properties = new Hashtable() { { "r_mode", mode }, { "r_oncombat", false }, { "r_gameend", false },
            { "r_initime", 0.0 }, { "r_blueteamkill", 0 }, { "r_redteamkill", 0 }, { "r_peoplecount", 0 }, { "r_zombiecount", 0 } };
        Room made = PhotonNetwork.NewRoom(null, (byte)maxPlayers, open, true, properties);
        for (int i = 0; i < players; i++)
        {
            PhotonNetwork.AddToRoom(made, NewPlayer());
        }
        return made.Name;
    }

    /// <summary>Another player joins my room; its Character is made here, owned by it.</summary>
    public static PhotonPlayer AddPlayer(string nick)
    {
        Room mine = PhotonNetwork.room;
        if (mine == null || !mine.HasFreePlace())
        {
            Debug.Log("AddPlayer " + nick + ": " + (mine == null ? "not in a room" : "the room is full"));
            return null;
        }
        PhotonPlayer joining = Joining(nick);
        PhotonNetwork.AddToRoom(mine, joining);
        PhotonNetwork.MakeCharacter(joining);
        PhotonNetwork.PostCallback(() => EngineHost.Broadcast("OnPhotonPlayerConnected", joining));
        return joining;
    }

    /// <summary>A player leaves my room: its objects go; if it was the master, the next player is.</summary>
    public static void RemovePlayer(string nick)
    {
        PhotonPlayer leaving = Find(nick);
        if (leaving == null || leaving.IsLocal)
        {
            Debug.Log("RemovePlayer " + nick + ": no such other player in my room");
            return;
        }
        PhotonPlayer newMaster = PhotonNetwork.RemoveFromRoom(leaving);
        PhotonNetwork.PostCallback(() => EngineHost.Broadcast("OnPhotonPlayerDisconnected", leaving));
        if (newMaster != null)
        {
            PhotonNetwork.PostCallback(() => EngineHost.Broadcast("OnMasterClientSwitched", newMaster));
        }
    }

    /// <summary>Another client sets a property of my room.</summary>
    public static void SetRoomProperty(string key, object value)
    {
        Room mine = PhotonNetwork.room;
        if (mine == null)
        {
            Debug.Log("SetRoomProperty " + key + ": not in a room");
            return;
        }
        mine.SetCustomProperties(new Hashtable() { { key, value } });
    }

    /// <summary>A property of a player of my room is set.</summary>
    public static void SetPlayerProperty(string nick, string key, object value)
    {
        PhotonPlayer target = Find(nick);
        if (target == null)
        {
            Debug.Log("SetPlayerProperty " + nick + ": no such player in my room");
            return;
        }
        target.SetCustomProperties(new Hashtable() { { key, value } });
    }

    /// <summary>The connection drops: out of the room and the lobby.</summary>
    public static void LoseConnection()
    {
        PhotonNetwork.Drop(ClientState.Disconnected);
    }

    private static PhotonPlayer NewPlayer()
    {
        return Joining("Player_" + nextPlayerNumber++);
    }

    // Another player comes with what its own client sets on joining (Room_Property.PlayerProperty_ini).
    private static PhotonPlayer Joining(string nick)
    {
        PhotonPlayer joining = new PhotonPlayer(false, nick);
        joining.SetCustomProperties(new Hashtable() { { "p_gamestep", 0 }, { "p_kill", 0 }, { "p_dead", 0 }, { "p_assist", 0 }, { "p_exp", 1 } });
        return joining;
    }

    private static PhotonPlayer Find(string nick)
    {
        Room mine = PhotonNetwork.room;
        return mine != null ? mine.players.Find(p => p.NickName == nick) : null;
    }
}
