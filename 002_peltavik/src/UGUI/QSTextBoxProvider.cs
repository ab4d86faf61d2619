/*
 * Caches its own RectTransform and any ILocalizationIDProvider on the same GameObject during
 * Awake, then exposes that provider's text ID through LocID.
 */
using UnityEngine;
using UnityEngine.UI;

namespace peltavik.UGUI
{
    [RequireComponent(typeof(RectTransform))]
    public class QSTextBoxProvider : MonoBehaviour
    {
        private RectTransform MyRectTransform;
        private ILocalizationIDProvider LocIDProvider;
        private string LocID
        {
            get
            {
                if (LocIDProvider != null)
                {
                    return LocIDProvider.GetTextID();
                }
                else
                {
                    // With no provider attached, LocID yields an empty string rather than null.
                    return "";
                }
            }
        }
        private void Awake()
        {
            // The RequireComponent attribute on the class guarantees this lookup finds a
            // RectTransform.
            MyRectTransform = GetComponent<RectTransform>();
            LocIDProvider = GetComponent<ILocalizationIDProvider>();
        }
    }
}
