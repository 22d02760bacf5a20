/*
 * Connects to Photon on Awake and handles matchmaking. After the lobby is joined, it creates or
 * joins a named room, joins a random room filtered by mode, or shows the room finder. The choice
 * depends on the stored RoomMakingType and GameMode. Failed joins fall back to CreateRoom, which
 * picks a mode and the room properties the lobby can see. A successful join resets the stored
 * matchmaking values and spawns the character; a failed create resets them and reloads the combat
 * scene. Each step is appended to ServerLog.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class Photon_Z : MonoBehaviour {	
	public static Photon_Z Instance;
	/// <summary>
	/// Passed to ConnectUsingSettings as the game version, which separates clients by version.
	/// </summary>
	public string Version;
	public bool OnPhotonConnect;
	public GameObject DisConnect_Ob;
	public bool IniLobby;
	public bool Ini_Check_Impotant;

	void Awake(){
		Instance = this;

		PhotonNetwork.ConnectUsingSettings (Version);
		PhotonNetwork.JoinLobby (TypedLobby.Default);
	}

	public void Start(){
		// The intro starts before the reachability check, so it plays even when offline.
		StartCoroutine (UI_OutGame.Instance.Intro ());

		if (!Check_Network_Once ()) {
			return;
		}

		if (!UserSingleton.Instance.Check_PlayerName_Exist ()) {
			return;
		}
	}

	void Update(){
		// The once-per-second disconnect watch starts only after the first lobby join, and only
		// once.
		if (IniLobby && !Ini_Check_Impotant) {
			Ini_Check_Impotant = true;
			StartCoroutine (Check_Network ());
		}
	}

	void OnConnectedToMaster () {
		UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nOnConnectedToMaster(40)";
		PhotonNetwork.JoinLobby ();
	}

	void OnJoinedLobby () {
		UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nOnJoinedLobby(46)";
		if (!IniLobby) {
			IniLobby = true;
		}


		// Branch order sets priority: manual create, manual join, first run with no GameMode, then
		// the lobby finder or a mode-filtered join.
		if (ES2.Load<string> ("RoomMakingType") == "ManualCreate") {
			UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nManualCreate : ManualRoomID " + ES2.Load<string>("ManualRoomID") + "(50)";
			CreateRoom (ES2.Load<string>("ManualRoomID"));
		} else if (ES2.Load<string> ("RoomMakingType") == "ManualJoin") {
			UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nManualJoin : ManualRoomID " + ES2.Load<string>("ManualRoomID") + "(55)";
			PhotonNetwork.JoinRoom (ES2.Load<string>("ManualRoomID"));
		} else if (!ES2.Exists ("GameMode")) {
			UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nGameModeNotExist(62)";
			// Saving an empty GameMode sends a later CreateRoom down the mode-rotation path.
			ES2.Save<string> (string.Empty, "GameMode");
			JoinRandomRoom_Z ();
		} else {
			if (Room_Property.Instance.Lobby_Immediate) {
				UI_HUDCombat.Instance.EnterButton.SetActive (false);
				UI_HUDCombat.Instance.FindRoomWindow.SetActive (true);
			} else {
				Room_Property.Instance.propsToSet.Clear();

				// If GameMode matches none of these values, nothing is joined.
				if (ES2.Load<string> ("GameMode") == string.Empty) {
					UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nGameMode : empty(77)";
					JoinRandomRoom_Z ();
				} else if (ES2.Load<string> ("GameMode") == "defence") {
					UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nGameMode : defence(84)";
					JoinRoom_Z ("defence", Room_Property.Instance.MaxPlayer_Defence);				
				} else if (ES2.Load<string> ("GameMode") == "teambattle") {
					UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nGameMode : teambattle(89)";
					JoinRoom_Z ("teambattle", Room_Property.Instance.MaxPlayer_TeamBattle);
				} else if (ES2.Load<string> ("GameMode") == "zombie") {
					UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nGameMode : zombie(94)";
					JoinRoom_Z ("zombie", Room_Property.Instance.MaxPlayer_Zombie);
				} else if (ES2.Load<string> ("GameMode") == "zombieio") {
					UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nGameMode : zombieio(99)";
					JoinRoom_Z ("zombieio", Room_Property.Instance.MaxPlayer_ZombieIO);
				}
			}
		}
	}
	void JoinRandomRoom_Z(){
		UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nJoinRandomRoom(112)";
		// Matches any mode whose game has not ended, using the team battle player limit as the
		// size filter.
		ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "r_gameend", false } };
		PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, (byte)Room_Property.Instance.MaxPlayer_TeamBattle);
	}

	void JoinRoom_Z(string value, int maxplayer){
		UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nJoinRoom_" + value + "_" + string.Format("{0}", maxplayer) + "(143)";
		// Recorded so that, if this join fails, CreateRoom creates a room of the same mode.
		ES2.Save<string> (value, "GameMode");

		ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "r_mode", value }, { "r_gameend", false } };
		PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, (byte)maxplayer);
	}

	void OnReceivedRoomListUpdate(){
		Room_Property.Instance.Defence_RoomCount = 0;
		Room_Property.Instance.TeamBattle_RoomCount = 0;
		Room_Property.Instance.Zombie_RoomCount = 0;
		Room_Property.Instance.ZombieIO_RoomCount = 0;

		if (Room_Property.Instance.Lobby_Immediate) {
			// Rooms are counted only in lobby-finder mode; otherwise all four counters stay at
			// zero.
			foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList()) {
				// A room without r_mode yields null and adds to no counter.
				string roomMode = roomInfo.CustomProperties["r_mode"] as string;
				if (roomMode == "defence") {
					Room_Property.Instance.Defence_RoomCount++;
				} else if (roomMode == "teambattle") {
					Room_Property.Instance.TeamBattle_RoomCount++;
				} else if (roomMode == "zombie") {
					Room_Property.Instance.Zombie_RoomCount++;
				} else if (roomMode == "zombieio") {
					Room_Property.Instance.ZombieIO_RoomCount++;
				}
				
			}

		}

		UI_HUDCombat.Instance.Defence_RoomCount_T.text = string.Format("{0}", Room_Property.Instance.Defence_RoomCount);
		UI_HUDCombat.Instance.HvsH_RoomCount.text = string.Format("{0}", Room_Property.Instance.TeamBattle_RoomCount);
		UI_HUDCombat.Instance.HvsZ_RoomCount.text = string.Format("{0}", Room_Property.Instance.Zombie_RoomCount);
		UI_HUDCombat.Instance.ZvsZ_RoomCount.text = string.Format("{0}", Room_Property.Instance.ZombieIO_RoomCount);
	}

	void OnPhotonRandomJoinFailed () {
		UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\n" + PhotonNetwork.connectionStateDetailed.ToString () + "(212)";
		UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nOnPhotonRandomJoinFailed(188)";
		CreateRoom (string.Empty);
	} 

	void OnPhotonJoinRoomFailed(){
		UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\n" + PhotonNetwork.connectionStateDetailed.ToString () + "(21)";

		if (ES2.Load<string> ("RoomMakingType") == "ManualJoin") {
			UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nOnPhotonJoinRoomFailed_ManualJoin(196)";
		} else {
			UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nOnPhotonRandomJoinFailed_else(200)";
		}		
		CreateRoom (string.Empty);
	}

	void CreateRoom(string value){
		UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nCreateRoom_1_" + ES2.Load<string> ("GameMode") + "_" + ES2.Load<int> ("RoomTypeOrder") + value + "(208)";

		RoomOptions roomOptions = new RoomOptions ();
		// These two keys are exposed to the lobby so room counting and random-join filters can
		// read them.
		roomOptions.CustomRoomPropertiesForLobby = new string[] { "r_mode", "r_gameend" };
		
		if (ES2.Load<string> ("GameMode") == string.Empty) {
			// Rotation example: RoomTypeOrder 2 gives zombie and saves 3; the next call gives
			// zombieio and saves 0.
			if (PhotonNetwork.countOfRooms > 0) {//이미 방이 개설되어 있다면
				int order = ES2.Load<int>("RoomTypeOrder");

				string GameModeValue;

				if (order == 0) {
					order++;
					ES2.Save<int> (order, "RoomTypeOrder");
					GameModeValue = "defence";
				} else if (order == 1) {
					order++;
					ES2.Save<int> (order, "RoomTypeOrder");
					GameModeValue = "teambattle";
				} else if (order == 2) {
					order++;
					ES2.Save<int> (order, "RoomTypeOrder");
					GameModeValue = "zombie";
				} else {
					ES2.Save<int> (0, "RoomTypeOrder");
					GameModeValue = "zombieio";
				}

				ES2.Save<string> (GameModeValue, "GameMode");
			} else {
				// With no open rooms the mode is defence and RoomTypeOrder is left as it was.
				ES2.Save<string> ("defence", "GameMode");
			}		
		}

		// If GameMode is still none of the four values, the room gets no player limit or custom
		// properties.
		if (ES2.Load<string> ("GameMode") == "defence") {
			roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_Defence;
			ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable() { { "r_mode", "defence" }, { "r_gameend", false } };
			roomOptions.CustomRoomProperties = roomProps;
		} else if (ES2.Load<string> ("GameMode") == "teambattle") {
			roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_TeamBattle;
			ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable() { { "r_mode", "teambattle" }, { "r_gameend", false } };
			roomOptions.CustomRoomProperties = roomProps;
		} else if (ES2.Load<string> ("GameMode") == "zombie") {
			roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_Zombie;
			ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable() { { "r_mode", "zombie" }, { "r_gameend", false } };
			roomOptions.CustomRoomProperties = roomProps;
		} else if (ES2.Load<string> ("GameMode") == "zombieio") {
			roomOptions.MaxPlayers = (byte)Room_Property.Instance.MaxPlayer_ZombieIO;
			ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable() { { "r_mode", "zombieio" }, { "r_gameend", false } };
			roomOptions.CustomRoomProperties = roomProps;
		}


		if (ES2.Load<bool > ("SecretRoom_B")) {
			// A secret room is left out of the lobby list and random joins, and can be reached
			// only by its name.
			roomOptions.IsVisible = false;
		}

		UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nCreateRoom_2_" + ES2.Load<string> ("GameMode") + "_" + ES2.Load<int> ("RoomTypeOrder") + value + "(283)";
		PhotonNetwork.CreateRoom (value, roomOptions, TypedLobby.Default);
	}

	void OnJoinedRoom() {
		UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nOnJoinedRoom";
		UI_OutGame.Instance.JoinRoom = true;

		Room_Property.Instance.RoomName = PhotonNetwork.room.Name;

		UI_HUDCombat.Instance.EnterButton.SetActive (true);
		UI_HUDCombat.Instance.PlayDirect.SetActive (true);
		// Stored matchmaking values go back to random defaults, so the next session starts from
		// scratch.
		MatchMaking_Ini ();
		CreateCharacter ();
	}

	void OnGUI(){
		// Draws the detailed connection state on every GUI pass.
		GUILayout.Label (PhotonNetwork.connectionStateDetailed.ToString ());
	}

	void CreateCharacter(){
		// Gives -1, 0 or 1, used for both x and z, so spawns fall on a short diagonal.
		int range = Random.RandomRange (-1, 2);
		PhotonNetwork.Instantiate ("Character", new Vector3(range, 1, range), Quaternion.identity, 0);
	}

	void OnPhotonCreateRoomFailed(){
		if (ES2.Load<string> ("RoomMakingType") == "ManualCreate") {
			UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nOnPhotonCreateRoomFailed_ManualCreate(315)";
		} else {
			UI_OutGame.Instance.ServerLog.text = UI_OutGame.Instance.ServerLog.text + "\nOnPhotonCreateRoomFailed_NoneManualCreate(319)";
		}

		MatchMaking_Ini ();

		// Starts over from the combat scene with the reset matchmaking values.
		SceneManager.LoadScene ("combat");
	}


	public void MatchMaking_Ini(){
		ES2.Save<string> ("Random", "RoomMakingType");
		ES2.Save<string> (string.Empty, "GameMode");
		ES2.Save<bool> (false, "SecretRoom_B");
		ES2.Save<string> (string.Empty, "ManualRoomID");
	}

	public void Button_ConfirmDisConnect(){
		PhotonNetwork.Disconnect ();
		SceneManager.LoadScene ("combat");
	}

	public IEnumerator Check_Network(){
		// Checks every second for the whole session. It only shows the disconnect panel and never
		// hides it.
		while (true) {
			if (!PhotonNetwork.connected) {
				UI_OutGame.Instance.Intro_Ob.SetActive (false);
				DisConnect_Ob.SetActive (true);
			}

			yield return new WaitForSeconds (1f);
		}
	}

	public bool Check_Network_Once(){
		// Tests device reachability only, not the Photon connection itself.
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			UI_OutGame.Instance.Intro_Ob.SetActive (false);
			DisConnect_Ob.SetActive (true);
			return false;
		}

		return true;
	}
}
