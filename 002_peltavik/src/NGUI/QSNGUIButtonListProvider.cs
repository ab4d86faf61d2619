using UnityEngine;

namespace peltavik.NGUI
{
    /// <summary>
    /// A class that provides a list of buttons from a NGUI.
    /// </summary>

    public class QSNGUIButtonListProvider : MonoBehaviour
    {
        /// <summary>
        /// Name under which this list of NGUI buttons can be looked up.
        /// </summary>
        public string ListName;
        public bool CheckVisibility;
    }
}
