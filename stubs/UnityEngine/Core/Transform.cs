// Stand-in for Unity's Transform API, written from this project's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// Position, rotation and scale of a GameObject, relative to its parent, and the hierarchy.
	public class Transform : Component
	{
		private Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
		private Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
		private Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);
		[NonSerialized] internal Transform m_Parent;
		[NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();

		protected Transform()
		{
		}

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		internal Transform Root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null)
				{
					t = t.m_Parent;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count)
			{
				throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
			}
			return m_Children[index];
		}

		// Goes by index like Unity, so children moved away during the loop are skipped, not an error.
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < m_Children.Count; i++)
			{
				yield return m_Children[i];
			}
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		// worldPositionStays keeps the world position, rotation and scale; otherwise the local
		// values are kept. Moving under an inactive parent disables the object, and back.
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_Parent)
			{
				return;
			}
			if (ReferenceEquals(parent, null) == false && parent.m_Destroyed)
			{
				parent = null;
			}
			for (Transform t = parent; t != null; t = t.m_Parent)
			{
				if (t == this)
				{
					Debug.LogError("Cannot make a GameObject a child of itself or of its own children: " + name);
					return;
				}
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			GameObject go = m_GameObject;
			bool wasLive = go.IsLive;
			int scene = Root.m_GameObject.m_Scene;

			if (m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			else
			{
				EngineHost.RemoveRoot(go);
			}
			m_Parent = parent;
			if (parent != null)
			{
				parent.m_Children.Add(this);
			}
			else
			{
				go.m_Scene = scene;
				if (scene != 0)
				{
					EngineHost.AddRoot(go);
				}
			}

			if (worldPositionStays)
			{
				rotation = worldRotation;
				Vector3 parentScale = parent != null ? parent.lossyScale : new Vector3(1f, 1f, 1f);
				m_LocalScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
				position = worldPosition;
			}

			bool isLive = go.IsLive;
			if (!wasLive && isLive)
			{
				EngineHost.Activate(go);
			}
			else if (wasLive && !isLive)
			{
				EngineHost.Deactivate(go);
			}
		}

		public int GetSiblingIndex()
		{
			List<Transform> siblings = Siblings();
			// A root transform gets 0 here, and SetSiblingIndex below does nothing for it, because
			// only children of a parent are ordered in this stub; in Unity, root objects have
			// their own order among the scene's roots, which these methods read and change.
			return siblings == null ? 0 : siblings.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> siblings = Siblings();
			if (siblings == null)
			{
				return;
			}
			siblings.Remove(this);
			if (index < 0)
			{
				index = 0;
			}
			if (index > siblings.Count)
			{
				index = siblings.Count;
			}
			siblings.Insert(index, this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		private List<Transform> Siblings()
		{
			return m_Parent != null ? m_Parent.m_Children : null;
		}

		// A descendant by path of child names ("A/B/C").
		internal Transform FindPath(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.m_Children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		// ---- local values ----

		public Vector3 localPosition
		{
			get { return GetLocalPosition(); }
			set { SetLocalPosition(value); }
		}

		internal virtual Vector3 GetLocalPosition()
		{
			return m_LocalPosition;
		}

		internal virtual void SetLocalPosition(Vector3 value)
		{
			m_LocalPosition = value;
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = Normalize(value); }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		// ---- world values ----

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = Normalize(m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		// The world scale, ignoring the skew that rotated parents would add.
		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward
		{
			get { return rotation * new Vector3(0f, 0f, 1f); }
		}

		public Vector3 right
		{
			get { return rotation * new Vector3(1f, 0f, 0f); }
		}

		public Vector3 up
		{
			get { return rotation * new Vector3(0f, 1f, 0f); }
		}

		// ---- conversions and moves ----

		// A point in this transform's local space to world space.
		internal Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = m_LocalRotation * Vector3.Scale(m_LocalScale, point) + localPosition;
			return m_Parent == null ? p : m_Parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(m_LocalRotation) * (p - localPosition);
			return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		// Turns the forward axis towards the point, keeping world up as up.
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(direction);
			}
		}

		// Rotates around the local axes (degrees).
		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		private static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		private static Quaternion Normalize(Quaternion q)
		{
			float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return n > 0f ? new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n) : new Quaternion(0f, 0f, 0f, 1f);
		}
	}
}
