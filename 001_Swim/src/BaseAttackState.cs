/*
 * Four sequential states numbered 0 to 3, from not played to finished.
 */
using UnityEngine;

public enum BaseAttackState
{
	ATTACK_NOTPLAYED = 0,
	ATTACK_PLAYING = 1,
	ATTACK_FINISHEDPLAYING = 2,
	ATTACK_FINISHED = 3
}
