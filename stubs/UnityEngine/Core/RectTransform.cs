// Stand-in for Unity's RectTransform and RectTransformUtility API, written from this project's calls.
using System;

namespace UnityEngine
{
	// A Transform for UI: a rectangle placed by anchors (fractions of the parent's rectangle),
	// a pivot and a size. Its local x/y follow from the anchored position and the parent's rect.
	public sealed class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		private Vector2 m_SizeDelta = new Vector2(100f, 100f);
		private Vector2 m_AnchoredPosition = new Vector2(0f, 0f);
		private float m_PositionZ;

		public Vector2 anchorMin
		{
			get { return m_AnchorMin; }
			set { m_AnchorMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { m_AnchorMax = value; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; }
		}

		// The size minus the part that the anchors take from the parent.
		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		// The pivot's position relative to the anchors' reference point.
		public Vector2 anchoredPosition
		{
			get { return m_AnchoredPosition; }
			set { m_AnchoredPosition = value; }
		}

		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_PositionZ); }
			set
			{
				m_AnchoredPosition = new Vector2(value.x, value.y);
				m_PositionZ = value.z;
			}
		}

		// The rectangle in local space, around the pivot.
		public Rect rect
		{
			get
			{
				Vector2 size = Size;
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 parentSize = ParentSize;
			if (axis == Axis.Horizontal)
			{
				m_SizeDelta.x = size - parentSize.x * (m_AnchorMax.x - m_AnchorMin.x);
			}
			else
			{
				m_SizeDelta.y = size - parentSize.y * (m_AnchorMax.y - m_AnchorMin.y);
			}
		}

		// Bottom left, top left, top right, bottom right, in world space.
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
				return;
			}
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
		}

		private Vector2 Size
		{
			get
			{
				Vector2 parentSize = ParentSize;
				return new Vector2(parentSize.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x,
					parentSize.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
			}
		}

		// The parent's rect size; a root (or a child of a plain Transform) has none.
		private Vector2 ParentSize
		{
			get
			{
				RectTransform parentRect = m_Parent as RectTransform;
				return parentRect != null ? parentRect.Size : new Vector2(0f, 0f);
			}
		}

		// Where the anchored position is measured from, in the parent's local space.
		private Vector2 AnchorReference
		{
			get
			{
				RectTransform parentRect = m_Parent as RectTransform;
				if (parentRect == null)
				{
					return new Vector2(0f, 0f);
				}
				Rect p = parentRect.rect;
				float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
				float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
				return new Vector2(p.x + p.width * ax, p.y + p.height * ay);
			}
		}

		internal override Vector3 GetLocalPosition()
		{
			Vector2 reference = AnchorReference;
			return new Vector3(reference.x + m_AnchoredPosition.x, reference.y + m_AnchoredPosition.y, m_PositionZ);
		}

		internal override void SetLocalPosition(Vector3 value)
		{
			Vector2 reference = AnchorReference;
			m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
			m_PositionZ = value.z;
		}
	}

	public static class RectTransformUtility
	{
		// Without a camera (an overlay canvas) world space is screen space.
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
			{
				return new Vector2(worldPoint.x, worldPoint.y);
			}
			Vector3 screen = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(screen.x, screen.y);
		}
	}
}
