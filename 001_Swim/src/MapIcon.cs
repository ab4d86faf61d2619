/*
 * Holds the background, the icon image and the text of one map icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapIcon : MonoBehaviour
{
    public Image iconBg;
    public Image iconImg;
    public Text text;
}
