/*
 * Serializable outcome of one attack: win flag, damaged slots and reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct BaseSingleAttackResult
{
	public bool IsWin;
	public List<int> DamagedSlots;
	public BaseAttackReward Reward;
}
