/*
 * Keeps a self-reference and two panel objects. It can show the popup panel and open an external
 * store page in the browser.
 */
using UnityEngine;
using UnityEngine.UI;

public class OtherGame : MonoBehaviour {
	public OtherGame Instance;

	public GameObject OtherGame_HUD, OtherGame_PopUp;

	void Awake(){	
		Instance = this;
	}

	void Start () {
		Check_Mobile ();
	}

	public void Go_RaisingHeroes(){
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.ZenvoLin.Clicker");
	}

	void Check_Mobile(){
	}

	public void Open_OtherGame_PopUp(){
		OtherGame_PopUp.SetActive (true);
	}
}
