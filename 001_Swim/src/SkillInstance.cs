/*
 * Per-use record of an item skill's timing and spawned object.
 */
using UnityEngine;

public class SkillInstance
{
	public float timestamp;
	public float tempStamp = -1;
	public float ownCooldown = -1;
	public GameObject skillObject;
	public bool isDead;
}
