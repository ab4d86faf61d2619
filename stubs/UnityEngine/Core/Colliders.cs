// Stand-in for Unity's Collider, BoxCollider, CapsuleCollider and Rigidbody API, written from this project's calls.
using System;

namespace UnityEngine
{
	// A shape in world space for Physics: boxes are taken axis aligned (the world box around the
	// turned box), capsules as a segment with a radius.
	public class Collider : Component
	{
		private bool m_Enabled = true;
		private bool m_IsTrigger;

		// A disabled collider neither touches nor is hit.
		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		// Touching a trigger sends OnTriggerEnter/Stay/Exit; touching between two solid colliders
		// sends OnCollisionEnter/Stay/Exit.
		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		// The world-space box around the shape.
		public Bounds bounds
		{
			get
			{
				Vector3 min, max;
				GetWorldBox(out min, out max);
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		internal bool IsLive
		{
			get { return m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.IsLive; }
		}

		public Rigidbody attachedRigidbody
		{
			get { return AttachedRigidbody; }
		}

		// The nearest Rigidbody on this object or above it.
		internal Rigidbody AttachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_Parent)
				{
					Rigidbody body = t.m_GameObject.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		// A collider of no shape of its own is a point at its position.
		internal virtual void GetWorldBox(out Vector3 min, out Vector3 max)
		{
			min = transform.position;
			max = min;
		}

		// Capsules answer with their segment and radius; boxes answer false.
		internal virtual bool GetWorldCapsule(out Vector3 a, out Vector3 b, out float radius)
		{
			a = b = default(Vector3);
			radius = 0f;
			return false;
		}

		// The world box around a local box (center and size in the object's space).
		internal void WorldBoxOf(Vector3 center, Vector3 size, out Vector3 min, out Vector3 max)
		{
			Transform t = transform;
			Vector3 worldCenter = t.TransformPoint(center);
			Vector3 half = Vector3.Scale(size, t.lossyScale) * 0.5f;
			Quaternion r = t.rotation;
			Vector3 ax = r * new Vector3(half.x, 0f, 0f);
			Vector3 ay = r * new Vector3(0f, half.y, 0f);
			Vector3 az = r * new Vector3(0f, 0f, half.z);
			Vector3 extents = new Vector3(
				Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
				Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
				Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			min = worldCenter - extents;
			max = worldCenter + extents;
		}
	}

	public class BoxCollider : Collider
	{
		private Vector3 m_Center = new Vector3(0f, 0f, 0f);
		private Vector3 m_Size = new Vector3(1f, 1f, 1f);

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override void GetWorldBox(out Vector3 min, out Vector3 max)
		{
			WorldBoxOf(m_Center, m_Size, out min, out max);
		}
	}

	// Upright (along the object's y axis), 2 high, around the object's position.
	public class CapsuleCollider : Collider
	{
		private float m_Radius = 0.5f;
		private float m_Height = 2f;

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		internal override bool GetWorldCapsule(out Vector3 a, out Vector3 b, out float radius)
		{
			Transform t = transform;
			Vector3 scale = t.lossyScale;
			radius = m_Radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.z));
			float half = Math.Max(0f, m_Height * 0.5f * Math.Abs(scale.y) - radius);
			Vector3 center = t.position;
			Vector3 axis = t.rotation * new Vector3(0f, half, 0f);
			a = center - axis;
			b = center + axis;
			return true;
		}

		internal override void GetWorldBox(out Vector3 min, out Vector3 max)
		{
			Vector3 a, b;
			float r;
			GetWorldCapsule(out a, out b, out r);
			min = new Vector3(Math.Min(a.x, b.x) - r, Math.Min(a.y, b.y) - r, Math.Min(a.z, b.z) - r);
			max = new Vector3(Math.Max(a.x, b.x) + r, Math.Max(a.y, b.y) + r, Math.Max(a.z, b.z) + r);
		}
	}

	public enum ForceMode
	{
		Impulse = 1
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		FreezePositionY = 4
	}

	// Keeps what is set on it; there is no simulation, so nothing moves by itself.
	public class Rigidbody : Component
	{
		private Vector3 m_Velocity = new Vector3(0f, 0f, 0f);
		private RigidbodyConstraints m_Constraints;
		private float m_Mass = 1f;

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public RigidbodyConstraints constraints
		{
			get { return m_Constraints; }
			set { m_Constraints = value; }
		}

		// An impulse changes the velocity by force / mass.
		public void AddForce(Vector3 force, ForceMode mode)
		{
			Vector3 change = force * (1f / m_Mass);
			if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0)
			{
				change.y = 0f;
			}
			m_Velocity = m_Velocity + change;
		}

		// A push away from the explosion, weaker with distance, none beyond the radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 position = transform.position;
			Vector3 from = explosionPosition - new Vector3(0f, upwardsModifier, 0f);
			Vector3 direction = position - from;
			float distance = (position - explosionPosition).magnitude;
			if (explosionRadius > 0f && distance > explosionRadius)
			{
				return;
			}
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			if (direction.sqrMagnitude == 0f)
			{
				direction = new Vector3(0f, 1f, 0f);
			}
			AddForce(direction.normalized * (explosionForce * falloff), mode);
		}
	}
}
