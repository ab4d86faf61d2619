// Stand-in for Unity's Bounds API, written from this project's calls.
using System;
using System.Globalization;

namespace UnityEngine
{
    // An axis-aligned box.
    [Serializable]
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        // Half the size.
        public Vector3 extents
        {
            get { return m_Extents; }
            set { m_Extents = value; }
        }

        public Vector3 size
        {
            get { return m_Extents * 2f; }
            set { m_Extents = value * 0.5f; }
        }

        // Whether the point is inside the box or on its surface.
        public bool Contains(Vector3 point)
        {
            return Math.Abs(point.x - m_Center.x) <= m_Extents.x && Math.Abs(point.y - m_Center.y) <= m_Extents.y && Math.Abs(point.z - m_Center.z) <= m_Extents.z;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
        }
    }
}
