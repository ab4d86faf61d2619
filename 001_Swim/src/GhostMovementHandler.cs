/*
 * Steers a ghost toward its target by extending TapToMove. Update does nothing while the ghost is
 * dead; otherwise it moves and then faces the nearest target. findMovementDirection re-plans at
 * most five times a second. When a sphere cast to the destination is clear, the ghost heads
 * straight there. When it is blocked, the ghost follows cached Pathfinder waypoints and probes
 * rotated directions to slide around nearby obstacles, remembering which side worked. Between
 * checks the last chosen direction is reused.
 */
using System.Collections.Generic;
using UnityEngine;

public class GhostMovementHandler : TapToMove
{
	public int maxPathFindIterations = 1200;

	private PlayerHealthHandler _healthHandlerPlayer;

	//PathFinding
	private Vector3 _lastDestination;
	/// <summary>
	/// Earliest time of the next line-of-sight check; 0 initially, so the first call checks
	/// immediately.
	/// </summary>
	private float _losCheckNextTime;
	private Collider _collider;
	private float _sphereCastRadius;
	private List<Vector3> _path;
	/// <summary>
	/// Signed angle of the last successful detour; 0 means no detour is active, and its sign keeps
	/// later probes turning to the same side.
	/// </summary>
	private float _freeRouteAngle;
	private Vector3 _movementDirection;
	private int _raycastMask;

	protected override void Start ()
	{
		base.Start ();

        // Sets the bits for both named layers and then inverts them, so casts hit every layer
        // except these two.
        _raycastMask = 1 << LayerMask.NameToLayer ("ONLY ENEMY COLLIDER");
		_raycastMask |= 1 << LayerMask.NameToLayer ("ColliderPlayerOnly");
		_raycastMask = ~_raycastMask;
		_collider = GetComponent<Collider> ();
		// One quarter of the collider's width times the X scale, e.g. width 2 at scale 1 gives
		// radius 0.5.
		_sphereCastRadius = _collider.bounds.size.x / 4 * transform.localScale.x;

        _healthHandlerPlayer = GetComponent<PlayerHealthHandler>();
		ConsoleCommandManager.RegisterConsoleCommand ("gmov", moveCmd, string.Empty);
	}

	/// <summary>
	/// Console input "x z" sets a target at y 0; anything with fewer than two space-separated
	/// tokens clears the target.
	/// </summary>
	void moveCmd (string arg)
	{
		string [] strTemp = arg.Split (' ');
		if (strTemp.Length >= 2) {
			float valueX = this.transform.position.x; float.TryParse (strTemp [0], out valueX);
			float valueZ = this.transform.position.z; float.TryParse (strTemp [1], out valueZ);
			setTarget (new Vector3 (valueX, 0, valueZ));
		} else {
			setTarget (null);
		}
	}

	protected override void Update ()
	{
		if (_healthHandlerPlayer.isDead())
			return;
		
		moveTowardsTarget ();

		lookAtTheNearestTarget ();
	}

    protected override void moveTowardsTarget()
    {
        if (movementVector != null)
        {
            Vector3 direction = findMovementDirection(movementVector.Value);
            // A zero direction means the ghost is within about 0.32 units of the target, so the
            // target is dropped and the next frame takes the stop branch.
            if (direction == Vector3.zero)
            {
                movementVector = null;
                return;
            }
                
            Move(direction, true);
        }
        else
        {
            // With no target, the controller is stopped, dragging time is reset and the ghost
            // keeps its current facing.
            _controller.Stop();
            _draggingTime = 0;
            _facingDirection = transform.forward;
            movementVector = null;
        }
    }


    //PathFinding
    Vector3 findMovementDirection(Vector3 destination)
	{
		// Raises the cast origin so the sphere's lowest point sits 0.1 above y 0; direction
		// vectors stay flat on XZ.
		Vector3 playerCenter = new Vector3 (_collider.bounds.center.x, _sphereCastRadius + 0.1f, _collider.bounds.center.z);
		Vector3 destinationDirection = new Vector3 (destination.x - playerCenter.x, 0, destination.z - playerCenter.z);

		if (destinationDirection.sqrMagnitude < 0.1f)
			return Vector3.zero;

		//target position changed
		float destinationChange = (_lastDestination - destination).sqrMagnitude;
		// A squared change over 1 means the target moved more than one unit, so the cached
		// direction, detour side and path are discarded.
		if (destinationChange > 1f) {
			_movementDirection = destinationDirection;
			_freeRouteAngle = 0;
			_path = null;
		}

		// Checks are throttled to one every 0.2 seconds; between checks the method falls through
		// and returns the previous direction.
		if (Time.time >= _losCheckNextTime) {
			_losCheckNextTime = Time.time + 0.2f;

			float distance = destinationDirection.magnitude;
			RaycastHit hit = new RaycastHit ();
			// The cast stops one unit short of the destination, so obstacles within that last unit
			// do not count as blocking.
			if (Physics.SphereCast (playerCenter, _sphereCastRadius, destinationDirection, out hit, distance - 1f, _raycastMask)) {
				//line of sight is broken
				if (_path == null || _path.Count == 0 || destinationChange > 1) {
					//create new path and cache path waypoints
					_path = Pathfinder.Instance.findPath (playerCenter, destination, maxPathFindIterations);
					_lastDestination = destination;
				}
				if (_path != null && _path.Count > 0) {
					// A waypoint within one unit of the ghost counts as reached and is removed.
					if ((_path [0] - transform.position).sqrMagnitude < 1f)
						_path.RemoveAt (0);
				}
				if (_path != null && _path.Count >= 2) {
					// d1 is the route length through the first waypoint and d2 through the second;
					// the first waypoint is removed when d1 is the smaller.
					float d1 = (transform.position - _path [0]).magnitude + (_path [0] - destination).magnitude;
					float d2 = (transform.position - _path [1]).magnitude + (_path [1] - destination).magnitude;
					if (d1 < d2)
						_path.RemoveAt (0);
				}

				if (_path != null && _path.Count > 0) {
					//move towards the next path waypoint
					destinationDirection = new Vector3 (_path [0].x - playerCenter.x, 0, _path [0].z - playerCenter.z);
					Pathfinder.Instance.drawPath (_path);
				}
				// SphereCast returns true on a hit within one unit; when nothing is hit, the
				// stored detour angle is cleared and the plain heading is used.
				bool freeRouteExists = Physics.SphereCast (playerCenter, _sphereCastRadius, destinationDirection, out hit, 1f, _raycastMask);
				_freeRouteAngle = freeRouteExists ? _freeRouteAngle : 0;
				destinationDirection = _freeRouteAngle != 0 ? _movementDirection : destinationDirection;
				//check if free route exists
				Vector3 testDirection = destinationDirection;
				float angle = 0;
				// With no detour active, the probe angle alternates and widens: 0, -20, 40, -60
				// and so on, because Mathf.Sign(0) is 1. With an active detour, it grows on that
				// detour's side: 20, 40, 60 times its sign.
				for (int i = 0; i < 18; i++) {
					if (Physics.SphereCast (playerCenter, _sphereCastRadius, testDirection, out hit, 1f, _raycastMask)) {
						//no free route in testDirection
						if (_freeRouteAngle == 0) {
							angle = (Mathf.Abs(angle) + 20f) * -Mathf.Sign (angle);
						} else {
							angle = (Mathf.Abs(angle) + 20f) * Mathf.Sign (_freeRouteAngle);
						}

						testDirection = Quaternion.AngleAxis (angle, Vector3.up) * destinationDirection;
					} else {
						//found free route
						_movementDirection = testDirection;
						// A hit-free first probe leaves angle at 0, so an existing detour angle is
						// kept rather than cleared.
						_freeRouteAngle = angle != 0 ? angle : _freeRouteAngle;
						return _movementDirection;
					}
				}
			} else {
				//line of sight is not broken
				_movementDirection = destinationDirection;
				_freeRouteAngle = 0;
				return _movementDirection;
			}
		}

		// Reached when the check is throttled or all 18 probes hit something; either way the last
		// direction is kept.
		return _movementDirection;
	}
}
