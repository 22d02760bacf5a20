/*
 * Gives its monster a target: the first collider tagged Team A, Team B or None to enter becomes
 * Player_Ob, except head and body hitboxes.
 */
using UnityEngine;

public class NPC_Recognition : MonoBehaviour {
	public GameObject NPC;

	void OnTriggerEnter(Collider other){
		if (other.tag == "Team A" || other.tag == "Team B" || other.tag == "None") {
			if (NPC.GetComponent<Monster>().Player_Ob == null && other.gameObject.name != "HeadCollider" && other.gameObject.name != "BodyCollider") {
				NPC.GetComponent<Monster> ().Player_Ob = other.gameObject;
			}
		}
	}

	void OnTriggerExit(Collider other){
	}
}
