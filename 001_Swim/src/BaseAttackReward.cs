/*
 * Serializable reward data: an active flag plus integer SC and Resource amounts.
 */
using System;
using UnityEngine;

[Serializable]
public struct BaseAttackReward
{
    public bool IsActive;
    public int SC;
    public int Resource;
}
