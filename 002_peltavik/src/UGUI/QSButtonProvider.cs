using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace peltavik.UGUI
{
    /// <summary>
    /// A class that provides a button from a uGUI.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class QSButtonProvider : MonoBehaviour
    {
    }
}
