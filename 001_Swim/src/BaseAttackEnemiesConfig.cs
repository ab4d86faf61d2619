/*
 * Serializable data: an override flag plus float limits, per-wave and per-group counts, a
 * threshold for triggering the next wave, and a wave interval.
 */
using System;
using UnityEngine;

[Serializable]
public struct BaseAttackEnemiesConfig
{
	public bool OverrideEnabled;
	public float enemiesLimit;
	public float capsulesDroppedAtOnce;
	public float smallEnemiesPerWave;
	public float largeEnemiesPerWave;
	public float smallEnemiesPerGroup;
	public float numberOfEnemiesLeftToTriggerNextWave;
	public float waveInterval;
}
