/*
 * Serializable value record holding a button's name, id, center point and position rectangle.
 */
using System;
using UnityEngine;

namespace peltavik
{
    [Serializable]
    public struct Button
    {
        public string Name;
        public string Id;
        public Vector2 Center;
        public Rect PositionRect;
    }
}
