/*
 * Tints the required Image once in Awake with the value of the assigned color asset, if one is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class BaseBuildingTappableBackgroundColorSetter : MonoBehaviour
{
    public ScriptableObjectColorVariable ColorToSet;

    void Awake()
    {
        if (ColorToSet != null)
        {
            GetComponent<Image>().color = ColorToSet.Value;
        }
    }
}
