/*
 * Serializable per-level row of minimum and maximum SC and resource bounds.
 */
using System;
using UnityEngine;

[Serializable]
public struct BaseAttackRewardTableElement
{
	public int Level;
	public float SCMin;
	public float SCMax;
	public float ResMin;
	public float ResMax;
}
