/*
 * Runs one networked zombie. Every 0.2 seconds, Check_Master lets the master client choose a
 * state: idle, trace, attack, attack_des or dead. It bases this on the target's distance, the
 * tower's distance and CurHP. Then Summit_MonsterAI acts on that state on every client. State,
 * CurHP, Destination and Alive are streamed in OnPhotonSerializeView, so the other clients mirror
 * the master. CheckAlive turns each change of Alive into showing the model or running the death
 * sequence. Hits are sent by RPC to the master client, which alone lowers CurHP. Hit tint and
 * outline both go through one MaterialPropertyBlock.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.AI;
using System.Collections.Generic;

public class Monster : MonoBehaviour {
	public int Index;
	
	public PhotonView PV;
	public NavMeshAgent nvAgent;
	/// <summary>
	/// Shared by the tint and the outline methods. Each SetPropertyBlock pushes every value set on
	/// it so far, so a red hit tint and the outline colour are applied together.
	/// </summary>
	private MaterialPropertyBlock mpb;

	public GameObject CharacterPreFabs;
	public CharacterAssetPrefabs CharacterAssetPrefabs_Script;
	public GameObject Character_Model;
	public Animator Animator;
	public GameObject SponeFX;
	public GameObject BoxCollider;
	public GameObject HeadCollider;
	public GameObject RecommandCollider;

	//MonsterStatus//
		public MonsterState monsterstate;
		/// <summary>
		/// Streamed as an object and cast back on receive, so every client must use the same enum.
		/// </summary>
		public enum MonsterState { idle, trace, attack,  attack_des, dead};
		public int CurHP;
		public int MaxHP;
		public int MaxHP_Set;
		public int DamagetoHuman;
		public int DamagetoTower;
		public Vector3 Destination;
		public bool Alive;
		/// <summary>
		/// Last Alive value that CheckAlive acted on, so the show and death handling runs once per
		/// change, not every frame.
		/// </summary>
		public bool Alive_before;
		public bool Master;
		/// <summary>
		/// Check_Master keeps looping until this becomes true.
		/// </summary>
		public bool infinityend;
		public Vector3 MonsterSponePosition;
		public GameObject Player_Ob;
		public Vector3 beforePosition;
		public bool OnDestinationAttack;
		/// <summary>
		/// Seconds left on the red hit tint. OnDamage sets it and CheckLeaveTime counts it down
		/// each frame.
		/// </summary>
		public float DamageColorChangeTime;
		public bool CharacterColorDefault;
		public float HeadShotDefence_Rate;
		public bool AttackEnd_b;
		public float dist_des_show;
		public bool Only_Tower;

	//Outline
		public int Step_OuLine;
		public bool OutLine_On_Before;

	void Start () {
		// Hidden until Alive turns true and CheckAlive shows it.
		CharacterPreFabs.SetActive (false);

		// Starting value that CheckOutLine compares against to notice a changed outline setting.
		OutLine_On_Before = ES2.Load<bool> ("OutLine_On");
		
		Photon_ini ();

		gameObject.tag = "Monster";
		Animator.SetBool ("Zombie_b", true);
		Animator.SetInteger ("WeaponType_int", 0);
		Animator.SetFloat ("Head_Horizontal_f", 0);
		Animator.SetFloat ("Body_Horizontal_f", 0);

		CharacterAssetPrefabs_Script = CharacterPreFabs.GetComponent<CharacterAssetPrefabs> ();

		// Every tint and outline method writes into this one block.
		mpb = new MaterialPropertyBlock ();

		StartCoroutine (Check_Master ());
	}

	void Update(){		
		CheckLeaveTime ();
		CheckAttackEnd ();

		CheckAlive ();
		CheckOutLine();
	}
	#region ReadyMonster
	void Photon_ini(){
		PV = GetComponent<PhotonView> ();
		// Serialization sends only when the observed values change, and without guaranteed
		// delivery.
		PV.synchronization = ViewSynchronization.UnreliableOnChange;
	}
		
	void CheckAlive(){
		// Acts only on a change. For example, Alive going true→false starts AfterDead once;
		// false→true re-enables the model and colliders.
		if (Alive != Alive_before) {
			Alive_before = Alive;

			if (!Alive) {
				StartCoroutine (AfterDead ());
			} else {
				CharacterPreFabs.SetActive (true);
				BoxCollider.SetActive (true);
				HeadCollider.SetActive (true);
				RecommandCollider.SetActive (true);
				GetComponent<CharacterController> ().enabled = true;
			}
		}
	}


	/// <summary>
	/// Each pass waits 0.1s, decides the state (master only), waits another 0.1s, then acts. One
	/// cycle is therefore about 0.2s.
	/// </summary>
	public IEnumerator Check_Master() {
		while (!infinityend) {
			yield return new WaitForSeconds (0.1f);
			if (Room_Property.Instance.isMaster) {
				DO_MonsterAI ();
			} else {
				Master = false;
				// Non-master clients switch off their agent, so only the master paths the monster.
				Close_DO_MonsterAI ();
			}
			yield return new WaitForSeconds (0.1f);
			Summit_MonsterAI ();
		}
	}

	void Close_DO_MonsterAI(){
		nvAgent.enabled = false;
	}

	void DO_MonsterAI(){	
		// On the first pass as master, the agent is enabled and the state restarts at idle.
		if (!Master) {
			Master = true;
			nvAgent.enabled = true;
			monsterstate = MonsterState.idle;
		}
		

		if (Player_Ob != null) {
			float dist_p = Vector3.Distance (Player_Ob.transform.position, transform.position);

			if (Player_Ob.GetComponent<PlayerController_Z> ().Dead) {
				Player_Ob = null;
				monsterstate = MonsterState.idle;
			} else if (dist_p <= DefenceMode.Instance.AttackDistance) {
				// With Only_Tower set, a target in range changes nothing here, and the state keeps
				// its previous value.
				if (!Only_Tower) {
					monsterstate = MonsterState.attack;
				}
			} else {
				if (!Only_Tower) {
					monsterstate = MonsterState.trace;
				}
			}

		} else {
			monsterstate = MonsterState.idle;
		}

		dist_des_show = Vector3.Distance (DefenceMode.Instance.Destination.position, transform.position);
		// Tower proximity overrides any player state. For example, with dist_des 3 and the monster
		// 2.5 away, the state is attack_des even with a player in range.
		if (dist_des_show <= DefenceMode.Instance.dist_des) {
			monsterstate = MonsterState.attack_des;
		}

		// Checked last, so zero or negative HP wins over every other state.
		if (monsterstate != MonsterState.dead && CurHP <= 0) {
			monsterstate = MonsterState.dead;
		}
	}

	public void Summit_MonsterAI(){
		// Speed_int is 0 when the monster has not moved since the previous call, otherwise 1.
		if (beforePosition == transform.position) {
			Animator.SetInteger ("Speed_int", 0);
		} else {
			Animator.SetInteger ("Speed_int", 1);
			beforePosition = transform.position;
		}

		switch (monsterstate) {
		case MonsterState.attack:
			if (Player_Ob != null) {
				// Shoot_b works as a latch. Damage lands once, then not again until CheckAttackEnd
				// or a trace or idle pass clears Shoot_b.
				if (!Animator.GetBool ("Shoot_b")) {
					Animator.SetBool ("Shoot_b", true);
					Player_Ob.GetComponent<PlayerController_Z> ().Damaged_fromMonster (transform, DamagetoHuman);
				}
			} else {
				monsterstate = MonsterState.idle;
			}
			break;
		case MonsterState.attack_des:
			if (!Animator.GetBool ("Shoot_b")) {
				Animator.SetBool ("Shoot_b", true);
				DefenceMode.Instance.Damaged_fromMonster (DamagetoTower);
				gameObject.transform.LookAt (Destination);
			}
			break;

		case MonsterState.trace:
			Animator.SetBool ("Shoot_b", false);

			// Only the master steers the agent. Other clients just update the animation flag.
			if (Master) {
				if (!Player_Ob.GetComponent<PlayerController_Z> ().Dead) {
					Destination = Player_Ob.transform.position;
					nvAgent.destination = Destination;
				} else {
					Player_Ob = null;
					monsterstate = MonsterState.idle;
				}
			}
			break;

		case MonsterState.idle:
			Animator.SetBool ("Shoot_b", false);

			if (Master) {
				Destination = DefenceMode.Instance.Destination.position;
				nvAgent.destination = Destination;
			}
			break;

		case MonsterState.dead:
			// CheckAlive sees this change on the next frame and runs AfterDead.
			Alive = false;
			break;
		}
	}

	/// <summary>
	/// Plays the death animation, waits 2 seconds, then hides colliders and model. It resets
	/// Death_b so the monster can be revived by Alive turning true again.
	/// </summary>
	IEnumerator AfterDead(){
		Animator.SetBool ("Shoot_b", false);

		Alive = false;
		Animator.SetBool ("Death_b", true);
		Player_Ob = null;
		SoundManager.Instance.ZombieDead ();

		yield return new WaitForSeconds (2);
		BoxCollider.SetActive (false);
		HeadCollider.SetActive (false);
		RecommandCollider.SetActive (false);
		GetComponent<CharacterController> ().enabled = false;
		CharacterPreFabs.SetActive (false);
		Animator.SetBool ("Death_b", false);
	}
	#endregion

	#region Outline
	void CheckOutLine() {
		// Stage 0 waits for Step_InRoom 1 and clears the outline. Stage 1 waits for Step_InRoom 3
		// to apply the saved setting. Stage 2 reapplies it whenever it differs from
		// OutLine_On_Before while Step_InRoom is 3.
		if (Step_OuLine < 1) {
			if (PlayerController_Z.Instance.Step_InRoom == 1) {
				Make_Outline_Empty ();
				Step_OuLine = 1;
			}
		} else if(Step_OuLine == 1) {
			if (PlayerController_Z.Instance.Step_InRoom == 3) {
				if (ES2.Load<bool> ("OutLine_On")) {
					Make_Outline_Red ();
				} else {
					Make_Outline_Empty ();
				}
				Step_OuLine = 2;
			}
		} else {
			if (OutLine_On_Before != ES2.Load<bool> ("OutLine_On"))      {
				if (PlayerController_Z.Instance.Step_InRoom == 3) {
					if (ES2.Load<bool> ("OutLine_On")) {
						Make_Outline_Red ();
					} else {
						Make_Outline_Empty ();
					}
					OutLine_On_Before = ES2.Load<bool> ("OutLine_On");
					Step_OuLine = 2;
				}
			}
		}
	}


	void Make_Outline_Empty(){
		// The same body colour is used in all three places; CheckLeaveTime restores it after a
		// hit.
		mpb.SetColor("_Color", new Color32(144, 204, 120, 255));
		mpb.SetColor ("_OutlineColor", new Color32(0, 0, 0, 255));
		mpb.SetFloat ("_Outline", 0.002f);
		Character_Model.GetComponent<SkinnedMeshRenderer> ().SetPropertyBlock (mpb);	
	}

	void Make_Outline_Red(){
		mpb.SetColor("_Color", new Color32(144, 204, 120, 255));
		mpb.SetColor ("_OutlineColor", new Color32(255, 0, 0, 255));
		// A thicker outline than the 0.002 width used by Make_Outline_Empty.
		mpb.SetFloat ("_Outline", 0.005f);
		Character_Model.GetComponent<SkinnedMeshRenderer> ().SetPropertyBlock (mpb);	
	}
	#endregion

	#region OnDamage
	public void OnDamage(bool HeadShot, int AttackPower){
		// Multipliers stack. For example, a base of 10 becomes 40 in defence mode with the
		// matching weapon, and 80 on a headshot.
		if (Room_Property.Instance.r_mode == "defence" && UserSingleton.Instance.WeaponType == DefenceMode.Instance.WeaponType) {
			AttackPower = AttackPower * 4;
		}

		if (HeadShot) {
			AttackPower = AttackPower * 2;
			CharacterColorDefault = false;
			mpb.SetColor ("_Color", Color.red);
			UI_HUDCombat.Instance.Hit_Text_T.text = "[FFE016]HIT";
			SoundManager.Instance.HeadShot.Stop ();
			SoundManager.Instance.HeadShot.Play ();
		} else {
			CharacterColorDefault = false;
			mpb.SetColor ("_Color", Color.red);
			UI_HUDCombat.Instance.Hit_Text_T.text = "[FF1A1A]HIT";
		}

		// Only the master client applies damage. This client sees the new CurHP through the
		// stream.
		PV.RPC ("SendDamaged", PhotonTargets.MasterClient, AttackPower);

		Character_Model.GetComponent<SkinnedMeshRenderer> ().SetPropertyBlock (mpb);

		// The red tint lasts this many seconds before CheckLeaveTime restores the body colour.
		DamageColorChangeTime = PlayerController_Z.Instance.DamageColorChangeTime_Set;
	}

	[PunRPC]
	void SendDamaged(int damage){
		// Negative damage is ignored, so a hit can never raise HP.
		if (damage < 0) {
			return;
		}
		// Clamps instead of wrapping. For example, CurHP of int.MinValue+5 with damage 10 becomes
		// int.MinValue.
		CurHP = (CurHP < int.MinValue + damage) ? int.MinValue : CurHP - damage;
	}

	public void Impack(int value) {
	}

	#endregion

	public void AttackEnd (int value) {
		
	}

	public void AttackStart(int value) {
	}

	/// <summary>
	/// The read order must match the write order exactly: state, HP, destination, alive.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream Stream, PhotonMessageInfo Info){
		if (Stream.isWriting) {
			Stream.SendNext (monsterstate);
			Stream.SendNext (CurHP);
			Stream.SendNext (Destination);
			Stream.SendNext (Alive);
		} else {
			monsterstate = (MonsterState) Stream.ReceiveNext ();
			CurHP = (int) Stream.ReceiveNext ();
			Destination = (Vector3) Stream.ReceiveNext ();
			Alive = (bool) Stream.ReceiveNext ();
		}
	}

	void CheckLeaveTime(){
		DamageColorChangeTime -= Time.deltaTime;

		// The counter keeps falling after the tint ends; only its first drop below zero restores
		// the colour.
		if (DamageColorChangeTime < 0 && CharacterColorDefault == false) {
			CharacterColorDefault = true;
			mpb.SetColor ("_Color", new Color32(144, 204, 120, 255));
			Character_Model.GetComponent<SkinnedMeshRenderer> ().SetPropertyBlock (mpb);
		}
	}


	void CheckAttackEnd(){
		// CharacterAssetPrefabs raises AttackEnd_b. It is consumed here once and clears Shoot_b,
		// so the next attack can deal damage.
		if (CharacterAssetPrefabs_Script.AttackEnd_b) {
			CharacterAssetPrefabs_Script.AttackEnd_b = false;
			Animator.SetBool ("Shoot_b", false);
		}
	}
}
