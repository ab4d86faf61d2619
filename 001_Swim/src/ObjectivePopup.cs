using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup that announces an objective: a heading and the objective's name.
/// </summary>
public class ObjectivePopup : MonoBehaviour
{
    public Text textHead;
    public Text objectiveName;
}
