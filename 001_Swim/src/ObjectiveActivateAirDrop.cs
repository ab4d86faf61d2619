/*
 * Runs an objective where the player stands inside a circle until a timer fills, then plays a
 * drop-pod landing and spawns helper robots. Awake shortens the required time by a skill
 * percentage and caches the squared circle radius, and SetActive shows the circle so Update starts
 * counting. Update adds time while the circle reports the player inside and drains it while the
 * player is outside. On completion it animates the pod and doors, and two coroutines follow on
 * timers: landDropPod shows the impact, then spawnRobots places robots on terrain points found by
 * getSpawns. MissionController is notified in the same frame the timer passes collectTime.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class ObjectiveActivateAirDrop : ObjectiveCommon, IObjectiveHandler {

	[Header("Unity prefabs setup")]
	public GameObject ProgressBar;
	public GameObject EscapePod;
	public GameObject[] Doors;
	public GameObject Beacon;
	public GameObject RoboBuddy;
	public GameObject SpawnEffect;
	public GameObject ExplosionEffect;
	public Image ProgressFill;
	public string NameText;
	public string ProgressText;
	public string DisplayText;
	public bool DisableColliderWhenCompleted = true;
	public int RobotsToSpawn = 3;

	[Header("Objective setup")]
	public int ObjectiveExp;
	public AnimationCurve ExpCurve;
	public float collectTime;

	ObjectiveCircle objectiveCircle;
	IngameTextHandler ingameText;
	bool collected;
	bool isActive;
	string textProgress;
	string textDisplay;
	Color indicatorColor;
	float currentCollectTime;
	float sqrRadius;

	void Awake() {
		collected = false;
		ProgressBar.SetActive(false);
		objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
		isActive = false;

		PioneerSkills skills = GameData.Instance.getSkills();
		float skillLvl = 0;
		if (skills.PassiveFasterObjectiveCompletion.IsUnlockedAndClassEquipped()) {
			// The skill value is divided by 100 and used as the fraction of time removed; a
			// fraction of 0.25 turns a collectTime of 10 into 7.5.
			skillLvl = GameData.Instance.getSkillValue(skills.PassiveFasterObjectiveCompletion.Id, 0, null) / 100;
		}
		if (skillLvl > 0) {
			collectTime *= (1.0f - skillLvl);
		}

		objectiveCircle.gameObject.SetActive(false);
		// Squared because ObjectiveTimeRobotCompletionBoost compares it against a squared
		// distance.
		sqrRadius = objectiveCircle.Radius * objectiveCircle.Radius;
		ingameText = GetComponent<IngameTextHandler>();
		textProgress = Localizer.text(ProgressText);
		textDisplay = Localizer.text(DisplayText);
		// Until both gameplay tutorials are completed, the prompt shown outside the circle is
		// replaced by the generic enter-circle hint.
		if (!(GameData.Instance.tutorialFirstGameplayCompleted && GameData.Instance.tutorialSecondGameplayCompleted)) {
			textDisplay = Localizer.text("OBJECTIVE_ENTER_CIRCLE");
		}
	}

	void Update() {
		if (isActive && !collected) {
			if (objectiveCircle.isActivated()) {
				// Progress grows by frame time, or by 1.2 times that when the robot boost applies,
				// so a 10 second goal can fill in about 8.3 seconds.
				currentCollectTime += Time.deltaTime * ObjectiveTimeRobotCompletionBoost(transform.position, sqrRadius);
				ingameText.showText(textProgress);
				ProgressBar.SetActive(true);
				ProgressFill.fillAmount = GetProgress();
				// The check is strictly greater, so the frame that reaches exactly collectTime
				// does not complete; once collected is set, Update does no further work.
				if (currentCollectTime > collectTime) {
					ProgressBar.SetActive(false);
					ingameText.showText(Localizer.text("OBJECTIVE_COMPLETE"), 2f);
					objectiveCircle.Shrink(0);
					collected = true;
					if (DisableColliderWhenCompleted) {
						GetComponent<Collider>().enabled = false;
					}

					EscapePod.SetActive(true);
					iTween.MoveTo(EscapePod, iTween.Hash("position", new Vector3(0, 0, 0), "islocal", true, "easetype", iTween.EaseType.easeOutExpo, "time", 2f, "oncompletetarget", gameObject));
					for (int i = 0; i < Doors.Length; i++) {
						iTween.RotateAdd(Doors[i], iTween.Hash("time", 2f, "easetype", iTween.EaseType.easeOutBounce, "x", 125, "delay", 1.25f));
					}

					// The 2 second delay matches the pod's 2 second move, so the impact effect and
					// camera shake appear where the pod lands; robots follow 0.75 seconds later.
					StartCoroutine(landDropPod(2f));
					
					StartCoroutine(spawnRobots(2.75f));
					MissionController.Instance.ObjectiveCompleted(this);
				}
			} else {
				ingameText.showText(textDisplay);
				if (currentCollectTime > 0) {
					// Outside the circle, progress drains at real time without the robot boost and
					// is clamped at zero.
					currentCollectTime -= Time.deltaTime;
					currentCollectTime = Mathf.Max(currentCollectTime, 0);
					ProgressFill.fillAmount = GetProgress();
				}
			}
		}
	}

	/// <summary>
	/// Sweeps 37 angles, 0 to 360 degrees in 10 degree steps, starting from the direction of the
	/// player, at 1.5 times the capsule radius and 20 units up. Each probe sphere-casts down using
	/// the robot's larger horizontal half-size, and only hits on the TerrainPlane layer are kept,
	/// so points blocked by other colliders are skipped.
	/// </summary>
	private List<Vector3> getSpawns()
	{
		List<Vector3> result = new List<Vector3>();
		int terrainLayer = LayerMask.NameToLayer("TerrainPlane");

		CapsuleCollider collider = GetComponent<CapsuleCollider>();
		float colliderRadius = collider.radius;

		Collider myCollider = RoboBuddy.GetComponent<Collider>();
		float checkRadius = Mathf.Max(myCollider.bounds.extents.x, myCollider.bounds.extents.z);
		Vector3 direction = Vector3.Normalize(LevelController.Instance.player.transform.position - transform.position) * colliderRadius;
		for (int i = 0; i <= 360; i += 10)
		{
			Vector3 spawnDir = transform.position + Quaternion.AngleAxis(i, Vector3.up) * direction * 1.5f + Vector3.up * 20.0f;
			RaycastHit hit;
			if (Physics.SphereCast(spawnDir, checkRadius, Vector3.down, out hit))
			{
				if(hit.collider.gameObject.layer == terrainLayer)
				{
					result.Add(hit.point);
				}
			}
		}
		return result;

	}

	IEnumerator landDropPod(float delay)
	{
		yield return new WaitForSeconds(delay);
		GameObject impactEffect = Instantiate(ExplosionEffect);
		impactEffect.transform.localScale = Vector3.one * 6;
		impactEffect.transform.position = EscapePod.transform.position;
		LevelController.Instance.mainCamera.GetComponent<CameraFollow>().shake(2.25f, 1);
	}

	IEnumerator spawnRobots(float delay)
	{
		yield return new WaitForSeconds(delay);

		List<Vector3> spawns = getSpawns();
		// With fewer terrain points than RobotsToSpawn, no robot is spawned at all.
		if(spawns.Count < RobotsToSpawn)
		{
			yield break;
		}

		for(int i = 0; i < RobotsToSpawn; i++)
		{
			GameObject robo = Instantiate(RoboBuddy);
			// The index steps by two through a list that shrinks after each spawn, which spreads
			// robots apart; with 10 points and 3 robots the picks are 0, then 2 of 9, then 4 of 8.
			robo.transform.position = spawns[i * 2 % spawns.Count];
			RobotFriendController ctrl = robo.GetComponent<RobotFriendController>();
			// The robot's own pooled spawn effect is turned off, and a separate SpawnEffect is
			// placed at the same point below.
			ctrl.spawnEffect = PoolIds.POOLED_UNNASSIGNED;
			GameObject spawnEffect = Instantiate(SpawnEffect);
			spawnEffect.transform.localScale = Vector3.one * 2;
			spawnEffect.transform.position = spawns[i * 2 % spawns.Count];
			robo.SetActive(true);
			spawns.RemoveAt(i * 2 % spawns.Count);
		}
	}

    IEnumerator activateRoboBuddy(GameObject go, float delay)
	{
		yield return new WaitForSeconds(delay);
	}

	public string GetName() {
		return NameText;
	}

	public string GetLocalizedName() {
		return Localizer.text(NameText);
	}

	public void SetActive() {
		objectiveCircle.gameObject.SetActive(true);
		isActive = true;
	}

	public bool IsFinished() {
		return collected;
	}

	public bool IsActive() {
		return isActive;
	}

	/// <summary>
	/// Fixed at 1 once collected; before that, the raw ratio of accrued time to required time.
	/// </summary>
	public float GetProgress() {
		if (collected) {
			return 1f;
		}
		return currentCollectTime / collectTime;
	}

	public bool IsTargetedByEnemies() {
		return false;
	}

	public bool HasSpawnPosition() {
		return true;
	}

	public Color GetColor() {
		return indicatorColor;
	}

	public void SetColor(Color color) {
		indicatorColor = color;
		objectiveCircle.SetActiveColor(color);
	}

	/// <summary>
	/// Marks the objective done without the pod animation or the robot spawn.
	/// </summary>
	public void DebugFinish() {
		collected = true;
		MissionController.Instance.ObjectiveCompleted(this, false);
	}

	public bool ShowIndicatorArrow() {
		return true;
	}

	public int GetObjectiveExp() {
		// Experience is the base amount plus the curve value at the player's level, rounded to an
		// integer.
		return ObjectiveExp + Mathf.RoundToInt(ExpCurve.Evaluate(GameData.Instance.getPlayerLevel()));
	}

	public float GetCaptureRange() {
		// One unit inside the visual radius.
		return objectiveCircle.Radius - 1f;
	}

	public Vector3 GetCapturePosition() {
		return objectiveCircle.transform.position;
	}
}
