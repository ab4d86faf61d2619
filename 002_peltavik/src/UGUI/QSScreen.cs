/*
 * MonoBehaviour whose only state is a ScreenName string set per instance.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace peltavik.UGUI
{
    public class QSScreen : MonoBehaviour
    {
        public string ScreenName;
    }
}
