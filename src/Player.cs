/*
 * Runs the player's assembled unit during a battle. Start builds the unit from the part IDs in
 * Assemble.ID: it spawns the arm and leg models, loads their data from Resources, and derives the
 * stats in SetParameter. While Playing is true, Update counts down the timer, keeps or picks a
 * locked target, turns the camera, and moves the unit. Movement goes through Walk when the
 * CharacterController is grounded and through JumpBurst in the air. Both share the persistent Vel
 * and the stamina bar. The run ends in the Score scene when the timer runs out, when HP drops
 * below zero, or after the boss fight that starts once EnemyList is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class Player : MonoBehaviour
{
	private LegsData _LegsData;
	private Weapon0 LeftData;
	private Weapon0 RightData;
	private Armor armor;
	[SerializeField]
	private Transform Maincamera;
	private Transform Root;
	private int HP;
	private int Defence;
	private int Weight;
	private float Jump;
	private float Gspeed;
	private float Fspeed;
	private bool Jumping;
	private bool AutoLock;
	private Animator Anim;
	private LegInterface Inter;
	private WeaponInterface RightInter;
	private WeaponInterface LeftInter;
	private GameObject Right;
	private GameObject Left;
	private GameObject Leg;
	private bool walkable = true;
	private bool Alive = true;
	private Vector3 Vel = Vector3.zero;
	[SerializeField]
	private GameObject[] WeaponPrefab;
	[SerializeField]
	private GameObject[] LegPrefab;
	private List<int[]> ModelID;
	private int brake = 0;
	private bool JumpFleez = false;
	private bool HasEnemy = false;
	private int Range = 0;

	public List<GameObject> EnemyList;
	public List<GameObject> InsightEnemy;
	private GameObject CurrentEnemy = null;
	private CharacterController cc;
	public S Leader = null;
	[SerializeField]
	private RectTransform Targetrect;
	[SerializeField]
	private HP HPBar;

	private bool ST = true;
	private bool Bossemergent = false;
	private bool M_isRight = false;

	private Rigidbody Rig;
	[SerializeField]
	private GameObject GameoverPanel;
	[SerializeField]
	private Text Timer;
	/// <summary>
	/// Collider presets indexed by the folded leg ID in Start; each ColliderScale entry supplies
	/// radius in x and height in y.
	/// </summary>
	Vector3[] ColliderPos = {
		new Vector3(0,0.5f,-1),
		new Vector3(0,0.5f,-1),
		new Vector3(0,0.5f,-1),
		new Vector3(0,2.5f,-2),
		new Vector3(0,1.2f,-1),
	};
	Vector2[] ColliderScale = {
		new Vector2(2,12),
		new Vector2(2,11),
		new Vector2(2,12),
		new Vector2(4,0),
		new Vector2(3,10),
	};
	/// <summary>
	/// Seconds until the next automatic target scan in Update; a scan that finds nothing resets it
	/// to 1.
	/// </summary>
	private float RockCooltime = 0;
	private bool Playing = false;
	[SerializeField]
	private AudioClip BossBGM;
	[SerializeField]
	private GameObject Boss;
	[SerializeField]
	private UnityEngine.Video.VideoPlayer video;
	[SerializeField]
	private Slider Bar;
	[SerializeField]
	private Text[] text;
	[SerializeField]
	private Destroyer destroyer;
	void Start()
	{
		// Folds leg IDs 0-9 pairwise onto collider presets 0-4, so leg ID 7 uses ColliderPos[3]
		// and ColliderScale[3].
		int[] ModelID_Array = new int[10] { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4 };
		Debug.Log(Assemble.ID[0] + ";" + Assemble.ID[1] + ";" + Assemble.ID[2] + ";" + Assemble.ID[3] + ";" + Assemble.ID[4] + ";" + Assemble.ID[5]);
		// The timer is in seconds, so 900 gives a 15:00 match that Update decrements by deltaTime.
		ScoreManager.timer = 900;
		ScoreManager.score = 0;
		ScoreManager.defeatedEnemy = 0;
		ScoreManager.hitRate = 0;
		Playing = true;
		Bossemergent = false;
		cc = GetComponent<CharacterController>();
		cc.center = ColliderPos[ModelID_Array[Assemble.ID[2]]];
		cc.radius = ColliderScale[ModelID_Array[Assemble.ID[2]]][0];
		cc.height = ColliderScale[ModelID_Array[Assemble.ID[2]]][1];
		ModelID = new List<int[]>();
		ModelID.Add(new int[10] { 0, 0, 1, 1, 2, 2, 3, 3, 4, 4 });
		ModelID.Add(new int[9] { 0, 0, 1, 1, 2, 3, 3, 4, 5 });

		Right = ArmInstantiate(true);
		Left = ArmInstantiate(false);
		// Legs take their prefab index from row 0 of ModelID, so part IDs 0-9 fold onto prefabs
		// 0-4; both arms take theirs from row 1, as the Assembly screen's weapon models do.
		Leg = Instantiate(LegPrefab[ModelID[0][Assemble.ID[2]]], transform);
		Leg.SetActive(true);
		Inter = Leg.GetComponent<LegInterface>();

		_LegsData = Resources.Load<LegsData>("unitdata/Leg" + Assemble.ID[2]);
		LeftData = Resources.Load<Weapon0>("unitdata/weapon" + Assemble.ID[1]);
		RightData = Resources.Load<Weapon0>("unitdata/weapon" + Assemble.ID[0]);
		armor = Resources.Load<Armor>("unitdata/Armor" + Assemble.ID[3]);
		// The lock range is the longer of the two weapons' ranges; with ranges 80 and 120, targets
		// up to 120 units away can be locked.
		Range = LeftData.range;
		if (Range < RightData.range)
		{
			Range = RightData.range;
		}
		RightInter = Right.GetComponent<WeaponInterface>();
		RightInter.Setparameter(RightData, "1pFireR", text[1]);
		text[3].text = RightData.Name;
		LeftInter = Left.GetComponent<WeaponInterface>();
		LeftInter.Setparameter(LeftData, "1pFireL", text[2]);
		text[4].text = LeftData.Name;
		Root = transform;
		Anim = Maincamera.GetComponent<Animator>();
		SetParameter();
		Inter.Setparameter(this);
		EnemyList = new List<GameObject>();
		foreach (var obj in GameObject.FindGameObjectsWithTag("Enemy"))
		{
			EnemyInsight EI = obj.GetComponent<EnemyInsight>();
			if (EI)
			{
				EnemyList.Add(obj);
			}
		}
		Leader.Starter(EnemyList);
		HasEnemy = false;
		ST = true;
		Playing = true;
	}

	private void SetParameter()
	{
		// Every speed below is divided by Weight, so heavier builds move and jump slower. For
		// example, part weights summing to 1000 with xWeight 1.0 give Weight 3000, and GSpeed 6000
		// then yields Gspeed 20.
		Weight = (int)((_LegsData.Weight + LeftData.Weight + RightData.Weight + 2000) * armor.xWeight);
		HP = (int)((_LegsData.HP + 2000) * armor.xHP);
		Defence = (int)(_LegsData.Defence * armor.xDif);
		Gspeed = _LegsData.GSpeed * 10 / (float)Weight;
		Jump = _LegsData.Jump * 10 / (float)Weight;
		Fspeed = _LegsData.ASpeed * 10 / (float)Weight;
		Debug.Log(Weight + ":Weight" +
			"+" + Gspeed + ":Gspeed" +
			"+" + HP + ":HP" +
			"+" + Defence + ":Defence " +
			"+" + Jump + ":Jump" +
			"+" + Fspeed + ":Fsp");
		HPBar.MaxHP = HP;
	}

	private GameObject ArmInstantiate(bool right)
	{
		int index;
		if (right)
		{
			index = 0;
		}
		else
		{
			index = 1;
		}
		// Right arm uses part ID[0], left uses ID[1], each mapped through ModelID row 1 to a
		// prefab index.
		var Arm = Instantiate(WeaponPrefab[ModelID[1][Assemble.ID[index]]], transform, false);
		if (!right)
		{
			// The left arm reuses the right-arm model, mirrored by negating its local x scale and
			// x position.
			Vector3 localScale = Arm.transform.localScale;
			localScale.x *= -1;
			Arm.transform.localScale = localScale;
			localScale = Arm.transform.localPosition;
			localScale.x *= -1;
			Arm.transform.localPosition = localScale;
		}
		Arm.SetActive(true);
		return Arm;
	}

	public void JumpBurst(bool _jump)
	{
		// The airborne target velocity is the stick input rotated into the unit's facing, at half
		// of Fspeed.
		Vector3 Newvel = Root.rotation * (new Vector3(-Input.GetAxis("1pHorizontal"), 0, Input.GetAxis("1pVertical")) * Fspeed / 2);
		float Gravity = 0.00001f;
		float X, Z;

		// When the current speed on an axis exceeds the target, it decays only by Gravity per
		// second, keeping momentum. Math.Sign of a zero input returns 0, though, so releasing the
		// stick on that axis stops it at once.
		float t1 = Mathf.Abs(Vel.x);
		if (t1 > System.Math.Abs(Newvel.x))
		{
			if (t1 - Gravity > 0)
			{
				X = System.Math.Sign(Newvel.x) * (t1 - Gravity * Time.deltaTime);
			}
			else
			{
				X = 0f;
			}
		}
		else
		{

			// Inputs whose scaled target is under 0.2 zero the axis; otherwise speed grows by half
			// the target per second, capped at Fspeed.
			if (System.Math.Abs(Newvel.x) < 0.2)
			{
				X = 0;
			}
			else
			{
				X = Vel.x + (Newvel.x * Time.deltaTime / 2);
				if (Math.Abs(X) > Fspeed)
				{
					X = Fspeed * Math.Sign(X);
				}
			}
		}
		float t2 = Mathf.Abs(Vel.z);
		if (t2 > System.Math.Abs(Newvel.z))
		{
			if (t2 - Gravity > 0)
			{
				Z = System.Math.Sign(Newvel.z) * (t2 - Gravity * Time.deltaTime);
			}
			else
			{
				Z = 0f;
			}
		}
		else
		{
			if (Math.Abs(Newvel.z) < 0.2)
			{
				Z = 0;
			}
			else
			{
				Z = Vel.z + (Newvel.z * Time.deltaTime / 2);
				if (Math.Abs(Z) > Fspeed)
				{
					Z = Fspeed * Math.Sign(Z);
				}
			}
		}
		float Y2 = -10;
		if (_jump)
		{
			Y2 = Jump;
		}
		// Vertical speed rises by Jump*10 per second while jump is held and falls by 100 per
		// second otherwise, clamped to [-10, Jump]. For example, Jump 2 at deltaTime 0.02 adds 0.4
		// per frame until it reaches 2.
		Vel.y += Y2 * 10 * Time.deltaTime;
		if (Vel.y > Jump)
		{
			Vel.y = Jump;
		}
		else if (Vel.y < -10f)
		{
			Vel.y = -10f;
		}
		Vel = new Vector3(X, Vel.y, Z);
		cc.Move(Vel * Time.deltaTime);
		if (_jump)
		{
			// Holding jump drains the bar at 0.4 per second; emptying it disables stamina for 10
			// seconds via ChargeST.
			Bar.value -= 0.4f * Time.deltaTime;
			if (Bar.value <= 0f)
			{
				ST = false;
				Bar.fillRect.GetComponent<Image>().color = Color.red;
				Invoke("ChargeST", 10f);
			}
		}
	}

	IEnumerator GameOver()
	{
		Alive = false;
		GameoverPanel.SetActive(true);
		Image Panel = GameoverPanel.GetComponent<Image>();
		// Fades the panel's alpha from 0 to 0.8 over 120 steps of 0.025 s (about 3 seconds), then
		// shows its first child before returning to Title.
		for (var i = 0; i < 120; i++)
		{
			Panel.color = new Color(0, 0, 0, 0.8f * i / 120);
			yield return new WaitForSeconds(0.025f);
		}
		yield return new WaitForSeconds(0.5f);
		GameoverPanel.transform.GetChild(0).gameObject.SetActive(true);
		yield return new WaitForSeconds(3);
		SceneManager.LoadScene("Title");
	}

	IEnumerator GameClear()
	{
		Alive = false;
		GameoverPanel.SetActive(true);
		Image Panel = GameoverPanel.GetComponent<Image>();
		for (var i = 0; i < 120; i++)
		{
			Panel.color = new Color(0, 0, 0, 0.8f * i / 120);
			yield return new WaitForSeconds(0.025f);
		}
		yield return new WaitForSeconds(0.5f);
		GameoverPanel.transform.GetChild(0).gameObject.SetActive(true);
		yield return new WaitForSeconds(3);
		SceneManager.LoadScene("Title");
	}

	public void SetWalkPram(int _brake, bool _4wd)
	{
		JumpFleez = !_4wd;
		brake = _brake;
	}

	/// <summary>
	/// Locks onto the nearest non-null in-sight enemy strictly inside Range, comparing squared
	/// distances to avoid square roots. If none qualifies, the current lock state is left
	/// unchanged.
	/// </summary>
	private void ChangeTarget()
	{
		if (InsightEnemy.Count > 0)
		{
			float nearDistance = Range * Range;
			bool TargetAvailable = false;
			foreach (var e in InsightEnemy)
			{
				if (e != null)
				{
					float EnemyDistance = (e.transform.position - transform.position).sqrMagnitude;
					if (EnemyDistance < nearDistance)
					{
						TargetAvailable = true;
						nearDistance = EnemyDistance;
						CurrentEnemy = e;
					}
				}
			}
			if (TargetAvailable)
			{
				HasEnemy = true;
				RightInter.SetEnemy(CurrentEnemy);
				LeftInter.SetEnemy(CurrentEnemy);
				Debug.Log(Targetrect);
				Targetrect.gameObject.SetActive(true);
			}
		}
	}

	void Update()
	{

		if (Playing)
		{
			ScoreManager.timer -= Time.deltaTime;
			// Shown as minutes:seconds without zero padding, so 125.7 seconds displays as "2:5".
			Timer.text = (int)(ScoreManager.timer / 60) + ":" + (int)(ScoreManager.timer % 60);
			if (ScoreManager.timer < 0)
			{
				ScoreManager.timer = 0;
				SceneLoad();
			}
			if (HasEnemy)
			{
				// A locked target that moves beyond Range is dropped, which may also trigger the
				// boss or the end of the match through LostEnemy.
				if ((CurrentEnemy.transform.position - transform.position).sqrMagnitude > (Range * Range))
				{
					LostEnemy();
				}
				else
				{
					Targetrect.position = RectTransformUtility.WorldToScreenPoint(Camera.main, CurrentEnemy.transform.position);
				}
			}
			// Automatic lock scans run only while unlocked, at most once per second after a failed
			// scan.
			if (!HasEnemy && InsightEnemy.Count > 0)
			{
				if (RockCooltime < 0)
				{
					float nearDistance = Range * Range;
					bool TargetAvailable = false;
					foreach (var e in InsightEnemy)
					{
						if (e != null)
						{
							float EnemyDistance = (e.transform.position - transform.position).sqrMagnitude;
							if (EnemyDistance < nearDistance)
							{
								TargetAvailable = true;
								nearDistance = EnemyDistance;
								CurrentEnemy = e;
							}
						}
					}
					if (TargetAvailable)
					{
						HasEnemy = true;
						RightInter.SetEnemy(CurrentEnemy);
						LeftInter.SetEnemy(CurrentEnemy);
						Debug.Log(Targetrect);
						Targetrect.gameObject.SetActive(true);
					}
					else
					{
						RockCooltime = 1;
					}
				}
				else
				{
					RockCooltime -= Time.deltaTime;
				}
			}
			CameraRot();

			// Ground and air movement are exclusive per frame: grounded frames use Walk, and
			// airborne frames use JumpBurst with or without jump input.
			if (cc.isGrounded)
			{
				Inter.Walk(new Vector2(-Input.GetAxis("1pHorizontal"), Input.GetAxis("1pVertical")));
				Walk();
			}
			else
			{
				Inter.Walk(new Vector2(0, 0));
			}
			if (Input.GetButton("Change"))
			{
				ChangeTarget();
			}

			if (Input.GetButton("1pJump") && ST)
			{
				if (cc.isGrounded)
				{
					Jumping = true;
				}
				JumpBurst(true);
			}
			else
			{
				if (ST)
				{
					// Stamina refills at 0.2 per second normally and at half that rate while
					// exhausted.
					Bar.value += Time.deltaTime / 5;
				}
				else
				{
					Bar.value += Time.deltaTime / 10;
				}
				if (!cc.isGrounded)
				{
					JumpBurst(false);
				}
			}
		}
	}







	public void LostEnemy()
	{
		HasEnemy = false;
		LeftInter.LostEnemy();
		RightInter.LostEnemy();
		Targetrect.gameObject.SetActive(false);
		// An empty EnemyList starts the boss sequence the first time, and ends the match 1.4
		// seconds later once the boss has appeared.
		if (EnemyList.Count == 0)
		{
			if (Bossemergent == false)
			{
				StartCoroutine("BossEmergent");
			}
			else
			{
				Playing = false;
				Invoke("SceneLoad", 1.4f);
			}

		}
	}
	/// <summary>
	/// Pauses play and hides the UI root holding Targetrect while the intro video and boss music
	/// play for the clip's length. It then activates the boss, adds it to EnemyList, and hands the
	/// list to Leader.Starter again before resuming.
	/// </summary>
	IEnumerator BossEmergent()
	{
		Playing = false;
		Targetrect.root.gameObject.SetActive(false);
		video.enabled = true;
		GetComponent<AudioSource>().clip = BossBGM;
		GetComponent<AudioSource>().Play();
		yield return new WaitForSeconds((float)video.clip.length);
		Boss.SetActive(true);
		Targetrect.root.gameObject.SetActive(true);
		EnemyList.Add(Boss);
		Leader.Starter(EnemyList);
		video.enabled = false;
		Bossemergent = true;
		Playing = true;
	}

	private void SceneLoad()
	{
		Playing = false;
		// Records remaining HP as a fraction of MaxHP for the Score scene.
		ScoreManager.hitRate = HPBar.NowHP / HPBar.MaxHP;
		SceneManager.LoadScene("Score");
	}

	void Walk()
	{
		// brake is reset to 10 on every call, so the value passed to SetWalkPram is overwritten
		// before it is used here.
		brake = 10;
		Vector3 Newvel = Root.rotation * (new Vector3(-Input.GetAxis("1pHorizontal"), 0, Input.GetAxis("1pVertical")) * Gspeed);
		float X, Z;
		float t1 = Mathf.Abs(Vel.x);
		if (t1 > System.Math.Abs(Newvel.x))
		{
			// The snap-to-zero check compares speed with brake itself, not brake*deltaTime. A
			// speed of 10 or less that exceeds the target therefore drops to 0 at once, while
			// faster speeds decay by 10 per second.
			if (t1 - brake > 0)
			{
				X = System.Math.Sign(Newvel.x) * (t1 - brake * Time.deltaTime);
			}
			else
			{
				X = 0f;
			}
		}
		else
		{

			if (System.Math.Abs(Newvel.x) < 0.2)
			{
				X = 0;
			}
			else
			{
				X = Vel.x + (Newvel.x * Time.deltaTime);
				if (Math.Abs(X) > Gspeed)
				{
					X = Gspeed * Math.Sign(X);
				}
			}
		}
		float t2 = Mathf.Abs(Vel.z);
		if (t2 > System.Math.Abs(Newvel.z))
		{
			if (t2 - brake > 0)
			{
				Z = System.Math.Sign(Newvel.z) * (t2 - brake * Time.deltaTime);
			}
			else
			{
				Z = 0f;
			}
		}
		else
		{
			if (Math.Abs(Newvel.z) < 0.2)
			{
				Z = 0;
			}
			else
			{
				Z = Vel.z + (Newvel.z * Time.deltaTime);
				if (Math.Abs(Z) > Gspeed)
				{
					Z = Gspeed * Math.Sign(Z);
				}
			}
		}
		// Vertical speed is zeroed because SimpleMove ignores y and applies gravity itself. This
		// also means JumpBurst starts from zero vertical speed after leaving the ground.
		Vel = new Vector3(X, 0, Z);
		if (Input.GetButtonDown("1pBoost"))
		{
			if (ST)
			{
				// Boost sets the current direction to speed 20 for a 0.3 stamina cost; with zero
				// velocity, normalized stays zero and the boost only spends stamina.
				Vel = Vel.normalized * 20;
				Bar.value -= 0.3f;
				if (Bar.value <= 0)
				{
					ST = false;
					Bar.fillRect.GetComponent<Image>().color = Color.red;
					Invoke("ChargeST", 10f);
				}
			}
		}
		cc.SimpleMove(Vel);

	}

	void ChargeST()
	{
		ST = true;
		Bar.fillRect.GetComponent<Image>().color = Color.white;
	}

	public void Damaged(int d)
	{
		// Integer arithmetic truncates: d=10, Defence=6, Difficulty=2 gives 120/30 = 4. Death
		// triggers only when HP goes strictly below zero.
		int damege = d * Defence * Title.Difficulty / 30;
		HP -= damege;
		HPBar.NowHP = HP;
		HPBar.Damaged();
		text[0].text = HP.ToString();
		if (HP < 0)
		{
			StartCoroutine(Destoryed());
		}
	}
	/// <summary>
	/// Plays the large destruction effect at the unit's position and waits 1.4 s before loading the
	/// Score scene.
	/// </summary>
	IEnumerator Destoryed()
	{
		Playing = false;
		HPBar.NowHP = 0;
		destroyer.BigDestroyed(transform.position);
		yield return new WaitForSeconds(1.4f);
		SceneLoad();
	}
	void CameraRot()
	{
		// Vertical input pitches the camera and horizontal input yaws the whole unit, at up to 30
		// degrees per second.
		Maincamera.Rotate(Input.GetAxis("1pCameraV") * Time.deltaTime * 30, 0, 0);
		Root.Rotate(0, Input.GetAxis("1pCameraH") * Time.deltaTime * 30, 0);
		// eulerAngles.x lies in [0,360), so 40-150 is clamped to 40 and 150-300 to 300 (that is,
		// -60). For example, 320 stays, and the rotation is rebuilt with fixed yaw 180 and no
		// roll.
		float X = Maincamera.localRotation.eulerAngles.x;
		if (X > 40 && X < 150)
		{
			X = 40;
		}
		if (X > 150 && X < 300)
		{
			X = 300;
		}
		Maincamera.localRotation = Quaternion.Euler(X, 180, 0);
	}
}
