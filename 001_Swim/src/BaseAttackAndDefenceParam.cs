/*
 * Serializable data pairing a level with minimum and maximum float bounds.
 */
using System;
using UnityEngine;

[Serializable]
public struct BaseAttackAndDefenceParam
{
	public int Level;
	public float MinRandom;
	public float MaxRandom;
}
