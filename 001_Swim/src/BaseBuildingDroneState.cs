/*
 * Five drone states numbered 0 to 4, from none to destroyed.
 */
using UnityEngine;

public enum BaseBuildingDroneState
{
	STATE_NONE = 0,
	STATE_TAKEOFF = 1,
	STATE_MOVE = 2,
	STATE_FLYOFF = 3,
	STATE_DESTROYED = 4
}
