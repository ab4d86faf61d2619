using UnityEngine.UI;

/// <summary>
/// A button of the live event panels.
/// </summary>
public class DelayedButton : Button
{
}
