using UnityEngine;

/// <summary>
/// A scene's handler of the back key (Escape, the Android back button): each scene's subclass says
/// in Update what the key does there.
/// </summary>
public abstract class BackButtonHandler : MonoBehaviour
{
	protected abstract void Update();
}
