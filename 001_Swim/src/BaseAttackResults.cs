/*
 * Serializable tally of wins and losses, an int list of damaged slots, and two integer totals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct BaseAttackResults
{
	public int Won;
	public int Lost;
	public List<int> DamagedSlots;
	public int TotalSC;
	public int TotalResource;
}
