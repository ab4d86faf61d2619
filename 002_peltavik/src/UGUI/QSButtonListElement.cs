using UnityEngine;

namespace peltavik.UGUI
{
    /// <summary>
    /// A class that uniquely identifies a button in a button list.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class QSButtonListElement : MonoBehaviour
    {
    }
}
