// Stand-in for Unity's Physics API (Physics, Ray, RaycastHit, Collision), written from this project's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		internal readonly Vector3 m_Origin;
		internal readonly Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		private Collider m_Collider;
		private Vector3 m_Point;
		internal float m_Distance;

		internal RaycastHit(Collider collider, Vector3 point, float distance)
		{
			m_Collider = collider;
			m_Point = point;
			m_Distance = distance;
		}

		public Collider collider
		{
			get { return m_Collider; }
		}

		public Vector3 point
		{
			get { return m_Point; }
			set { m_Point = value; }
		}

		public Transform transform
		{
			// Here this is always the collider's own transform; Unity's RaycastHit.transform gives
			// the transform of the attached Rigidbody when the collider has one.
			get { return m_Collider != null ? m_Collider.transform : null; }
		}

		public float distance
		{
			get { return m_Distance; }
		}
	}

	// What OnCollisionEnter/Stay/Exit receive: the other side of the contact.
	public class Collision
	{
		private readonly GameObject m_GameObject;

		internal Collision(GameObject other)
		{
			m_GameObject = other;
		}

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}
	}

	// No simulation: queries and contact messages are answered from where the live colliders are.
	// Contacts are checked at each fixed step of EngineHost.Step; any two live colliders on different
	// objects may touch (no Rigidbody needed), unless their layers ignore each other.
	public static class Physics
	{
		private const int DefaultRaycastLayers = ~(1 << 2);
		private const float Far = 1e7f;

		private sealed class Contact
		{
			public Collider A;
			public Collider B;
			public bool Trigger;
		}

		private static readonly List<Collider> s_Colliders = new List<Collider>();
		private static Dictionary<long, Contact> s_Contacts = new Dictionary<long, Contact>();
		private static readonly HashSet<int> s_IgnoredLayerPairs = new HashSet<int>();

		internal static void Register(Collider collider)
		{
			s_Colliders.Add(collider);
		}

		internal static void Clear()
		{
			s_Colliders.Clear();
			s_Contacts.Clear();
			s_IgnoredLayerPairs.Clear();
		}

		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			IgnoreLayerCollision(layer1, layer2, true);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			int key = LayerPair(layer1, layer2);
			if (ignore)
			{
				s_IgnoredLayerPairs.Add(key);
			}
			else
			{
				s_IgnoredLayerPairs.Remove(key);
			}
		}

		private static int LayerPair(int a, int b)
		{
			return a < b ? a * 32 + b : b * 32 + a;
		}

		// ---- queries ----

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in LiveColliders())
			{
				Vector3 a, b;
				float r;
				float distance;
				if (c.GetWorldCapsule(out a, out b, out r))
				{
					distance = (position - ClosestOnSegment(position, a, b)).magnitude - r;
				}
				else
				{
					Vector3 min, max;
					c.GetWorldBox(out min, out max);
					distance = (position - Clamp(position, min, max)).magnitude;
				}
				if (distance <= radius)
				{
					result.Add(c);
				}
			}
			return result.ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return CastNearest(origin, 0f, direction, maxDistance, DefaultRaycastLayers, out hitInfo);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
		{
			return CastAll(origin, 0f, direction, maxDistance, DefaultRaycastLayers);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo)
		{
			return CastNearest(origin, radius, direction, float.PositiveInfinity, DefaultRaycastLayers, out hitInfo);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return CastNearest(origin, radius, direction, maxDistance, layerMask, out hitInfo);
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
		{
			return CastAll(ray.m_Origin, radius, ray.m_Direction, maxDistance, layerMask);
		}

		private static bool CastNearest(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			RaycastHit[] hits = CastAll(origin, radius, direction, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		// Every collider the moving sphere (a ray when radius is 0) meets, nearest first. Colliders
		// that already hold the start point are not reported, like Unity.
		private static RaycastHit[] CastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (direction.sqrMagnitude == 0f)
			{
				return hits.ToArray();
			}
			Vector3 dir = direction.normalized;
			float length = float.IsInfinity(maxDistance) || maxDistance > Far ? Far : maxDistance;
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				float t;
				Vector3 point;
				if (Cast(c, origin, radius, dir, length, out t, out point))
				{
					hits.Add(new RaycastHit(c, point, t));
				}
			}
			hits.Sort((x, y) => x.m_Distance.CompareTo(y.m_Distance));
			return hits.ToArray();
		}

		private static bool Cast(Collider c, Vector3 origin, float radius, Vector3 dir, float length, out float t, out Vector3 point)
		{
			Vector3 a, b;
			float r;
			if (c.GetWorldCapsule(out a, out b, out r))
			{
				return CastCapsule(origin, radius, dir, length, a, b, r, out t, out point);
			}
			Vector3 min, max;
			c.GetWorldBox(out min, out max);
			Vector3 grow = new Vector3(radius, radius, radius);
			if (!RayBox(origin, dir, min - grow, max + grow, out t) || t > length)
			{
				point = default(Vector3);
				return false;
			}
			point = Clamp(origin + dir * t, min, max);
			return true;
		}

		// The first distance along the ray inside the box; false if the ray starts inside or misses.
		private static bool RayBox(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float t)
		{
			float tMin = 0f;
			float tMax = float.PositiveInfinity;
			bool inside = true;
			float[] o = { origin.x, origin.y, origin.z };
			float[] d = { dir.x, dir.y, dir.z };
			float[] lo = { min.x, min.y, min.z };
			float[] hi = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++)
			{
				if (o[i] < lo[i] || o[i] > hi[i])
				{
					inside = false;
				}
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
					{
						t = 0f;
						return false;
					}
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i];
				float t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				tMin = Math.Max(tMin, t1);
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax)
				{
					t = 0f;
					return false;
				}
			}
			t = tMin;
			return !inside;
		}

		private static bool CastCapsule(Vector3 origin, float radius, Vector3 dir, float length, Vector3 a, Vector3 b, float r, out float t, out Vector3 point)
		{
			float reach = r + radius;
			t = 0f;
			point = default(Vector3);
			if ((origin - ClosestOnSegment(origin, a, b)).magnitude <= reach)
			{
				return false;
			}
			Vector3 end = origin + dir * length;
			float s, u;
			float distance = (float)Math.Sqrt(SegmentSegment(origin, end, a, b, out s, out u));
			if (distance > reach)
			{
				return false;
			}
			// Back from the closest approach to where the distance first equals reach, treating the
			// capsule near that point as a sphere.
			Vector3 axisPoint = a + (b - a) * u;
			Vector3 toCenter = axisPoint - origin;
			float along = toCenter.x * dir.x + toCenter.y * dir.y + toCenter.z * dir.z;
			float off2 = toCenter.sqrMagnitude - along * along;
			float back = (float)Math.Sqrt(Math.Max(0f, reach * reach - off2));
			t = Math.Max(0f, along - back);
			if (t > length)
			{
				return false;
			}
			Vector3 center = origin + dir * t;
			Vector3 toAxis = ClosestOnSegment(center, a, b) - center;
			point = toAxis.sqrMagnitude > 0f ? center + toAxis.normalized * radius : center;
			return true;
		}

		// ---- contacts ----

		private static List<Collider> LiveColliders()
		{
			s_Colliders.RemoveAll(c => c.m_Destroyed);
			List<Collider> live = new List<Collider>();
			foreach (Collider c in s_Colliders)
			{
				if (c.IsLive)
				{
					live.Add(c);
				}
			}
			return live;
		}

		// One fixed step: OnTriggerEnter/Stay/Exit and OnCollisionEnter/Stay/Exit for the pairs of
		// live colliders that began, went on or stopped touching. A pair that stops because one
		// side was disabled or destroyed gets no Exit, like Unity.
		internal static void Simulate()
		{
			List<Collider> live = LiveColliders();
			int n = live.Count;
			Vector3[] mins = new Vector3[n];
			Vector3[] maxs = new Vector3[n];
			for (int i = 0; i < n; i++)
			{
				live[i].GetWorldBox(out mins[i], out maxs[i]);
			}
			Dictionary<long, Contact> current = new Dictionary<long, Contact>();
			for (int i = 0; i < n; i++)
			{
				for (int j = i + 1; j < n; j++)
				{
					Collider a = live[i];
					Collider b = live[j];
					if (a.m_GameObject == b.m_GameObject || !BoxesTouch(mins[i], maxs[i], mins[j], maxs[j]))
					{
						continue;
					}
					if (s_IgnoredLayerPairs.Contains(LayerPair(a.m_GameObject.layer, b.m_GameObject.layer)))
					{
						continue;
					}
					// Apart from skipping two colliders on one shared Rigidbody, a pair gets
					// contact messages here with no Rigidbody on either side, unlike Unity, which
					// sends trigger and collision messages only when at least one of the two has a
					// Rigidbody.
					Rigidbody bodyA = a.AttachedRigidbody;
					if (bodyA != null && bodyA == b.AttachedRigidbody)
					{
						continue;
					}
					if (!Touch(a, b))
					{
						continue;
					}
					Contact contact = new Contact();
					contact.A = a;
					contact.B = b;
					contact.Trigger = a.isTrigger || b.isTrigger;
					current[Key(a, b)] = contact;
				}
			}

			Dictionary<long, Contact> previous = s_Contacts;
			s_Contacts = current;
			foreach (KeyValuePair<long, Contact> entry in current)
			{
				bool stay = previous.ContainsKey(entry.Key);
				Notify(entry.Value, stay ? "Stay" : "Enter");
			}
			foreach (KeyValuePair<long, Contact> entry in previous)
			{
				if (!current.ContainsKey(entry.Key) && entry.Value.A.IsLive && entry.Value.B.IsLive)
				{
					Notify(entry.Value, "Exit");
				}
			}
		}

		private static long Key(Collider a, Collider b)
		{
			long x = a.GetInstanceID();
			long y = b.GetInstanceID();
			return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
		}

		private static void Notify(Contact contact, string phase)
		{
			if (contact.Trigger)
			{
				SendTrigger(contact.A, contact.B, "OnTrigger" + phase);
				SendTrigger(contact.B, contact.A, "OnTrigger" + phase);
			}
			else
			{
				SendCollision(contact.A, contact.B, "OnCollision" + phase);
				SendCollision(contact.B, contact.A, "OnCollision" + phase);
			}
		}

		// To the collider's object and, when its Rigidbody sits on a parent, to that object too.
		private static void SendTrigger(Collider self, Collider other, string message)
		{
			foreach (GameObject target in Receivers(self))
			{
				Messages.SendToGameObject(target, message, other, typeof(Collider));
			}
		}

		private static void SendCollision(Collider self, Collider other, string message)
		{
			Collision collision = new Collision(other.m_GameObject);
			foreach (GameObject target in Receivers(self))
			{
				Messages.SendToGameObject(target, message, collision, typeof(Collision));
			}
		}

		private static List<GameObject> Receivers(Collider self)
		{
			List<GameObject> receivers = new List<GameObject>();
			if (self.m_GameObject.IsLive)
			{
				receivers.Add(self.m_GameObject);
			}
			Rigidbody body = self.AttachedRigidbody;
			if (body != null && body.m_GameObject != self.m_GameObject && body.m_GameObject.IsLive)
			{
				receivers.Add(body.m_GameObject);
			}
			return receivers;
		}

		private static bool Touch(Collider x, Collider y)
		{
			Vector3 xa, xb, ya, yb;
			float xr, yr;
			bool xCapsule = x.GetWorldCapsule(out xa, out xb, out xr);
			bool yCapsule = y.GetWorldCapsule(out ya, out yb, out yr);
			if (xCapsule && yCapsule)
			{
				float s, u;
				return SegmentSegment(xa, xb, ya, yb, out s, out u) <= (xr + yr) * (xr + yr);
			}
			if (xCapsule || yCapsule)
			{
				Collider box = xCapsule ? y : x;
				Vector3 min, max;
				box.GetWorldBox(out min, out max);
				return xCapsule ? SegmentBoxDistance(xa, xb, min, max) <= xr : SegmentBoxDistance(ya, yb, min, max) <= yr;
			}
			return true;
		}

		// ---- geometry ----

		private static bool BoxesTouch(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB)
		{
			return minA.x <= maxB.x && maxA.x >= minB.x && minA.y <= maxB.y && maxA.y >= minB.y && minA.z <= maxB.z && maxA.z >= minB.z;
		}

		private static Vector3 Clamp(Vector3 p, Vector3 min, Vector3 max)
		{
			return new Vector3(Math.Min(Math.Max(p.x, min.x), max.x), Math.Min(Math.Max(p.y, min.y), max.y), Math.Min(Math.Max(p.z, min.z), max.z));
		}

		private static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		private static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float lengthSquared = Dot(ab, ab);
			if (lengthSquared == 0f)
			{
				return a;
			}
			float t = Math.Min(Math.Max(Dot(p - a, ab) / lengthSquared, 0f), 1f);
			return a + ab * t;
		}

		// Squared distance between segments p1q1 and p2q2; s and u are where the closest points lie.
		private static float SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out float s, out float u)
		{
			Vector3 d1 = q1 - p1;
			Vector3 d2 = q2 - p2;
			Vector3 r = p1 - p2;
			float a = Dot(d1, d1);
			float e = Dot(d2, d2);
			float f = Dot(d2, r);
			if (a <= 1e-12f && e <= 1e-12f)
			{
				s = u = 0f;
				return Dot(r, r);
			}
			if (a <= 1e-12f)
			{
				s = 0f;
				u = Math.Min(Math.Max(f / e, 0f), 1f);
			}
			else
			{
				float c = Dot(d1, r);
				if (e <= 1e-12f)
				{
					u = 0f;
					s = Math.Min(Math.Max(-c / a, 0f), 1f);
				}
				else
				{
					float b = Dot(d1, d2);
					float denominator = a * e - b * b;
					s = denominator != 0f ? Math.Min(Math.Max((b * f - c * e) / denominator, 0f), 1f) : 0f;
					u = (b * s + f) / e;
					if (u < 0f)
					{
						u = 0f;
						s = Math.Min(Math.Max(-c / a, 0f), 1f);
					}
					else if (u > 1f)
					{
						u = 1f;
						s = Math.Min(Math.Max((b - c) / a, 0f), 1f);
					}
				}
			}
			Vector3 closest1 = p1 + d1 * s;
			Vector3 closest2 = p2 + d2 * u;
			Vector3 between = closest1 - closest2;
			return Dot(between, between);
		}

		// Distance from a segment to a box, by alternating closest points (close enough here).
		private static float SegmentBoxDistance(Vector3 a, Vector3 b, Vector3 min, Vector3 max)
		{
			Vector3 p = ClosestOnSegment((min + max) * 0.5f, a, b);
			Vector3 q = Clamp(p, min, max);
			for (int i = 0; i < 4; i++)
			{
				p = ClosestOnSegment(q, a, b);
				q = Clamp(p, min, max);
			}
			return (p - q).magnitude;
		}
	}
}
