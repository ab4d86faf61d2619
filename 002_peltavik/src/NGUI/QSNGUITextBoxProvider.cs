/*
 * Empty sealed MonoBehaviour with no fields or methods of its own.
 */
using UnityEngine;

namespace peltavik.NGUI
{
    public sealed class QSNGUITextBoxProvider : MonoBehaviour
    {
    }
}
