using UnityEngine;

namespace peltavik.UGUI
{
    /// <summary>
    /// A class that provides a list of buttons from a uGUI.
    /// </summary>

    public class QSButtonListProvider : MonoBehaviour
    {
        /// <summary>
        /// Name under which this list of buttons can be looked up.
        /// </summary>
        public string ListName;
    }
}
