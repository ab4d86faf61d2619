/*
 * Serializable value record of a text box's name, id and position rectangle.
 */
using System;
using UnityEngine;

namespace peltavik
{
    [Serializable]
    public struct TextBox
    {
        public string Name;
        public string Id;
        public Rect PositionRect;
    }
}
