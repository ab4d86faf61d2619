using UnityEngine;

namespace peltavik.NGUI
{
    /// <summary>
    /// A class that provides a button from a NGUI.
    /// </summary>
    public sealed class QSNGUIButtonProvider : MonoBehaviour
    {
        /// <summary>
        /// Flag that asks tools to take on-screen visibility into account.
        /// </summary>
        public bool CheckVisibility;
    }
}
