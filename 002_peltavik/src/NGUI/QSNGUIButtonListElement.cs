using UnityEngine;

namespace peltavik.NGUI
{
    /// <summary>
    /// A class that uniquely identifies a button in a button list.
    /// </summary>
    public class QSNGUIButtonListElement : MonoBehaviour
    {
    }
}
