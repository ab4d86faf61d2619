/*
 * Delegate type for handlers that receive the attacking GameObject as their only argument.
 */
using UnityEngine;

public delegate void AttackedCallback(GameObject attacker);
