using UnityEngine;

/// <summary>
/// The circle on the ground that a player stands in to work an objective. Once a player has
/// entered it, it stays activated until it can be deactivated (canBeDeactivated); from then on it is
/// activated only while a living player stands within Radius of its centre.
/// </summary>
public class ObjectiveCircle : MonoBehaviour
{
    public float Radius;
    public bool canBeDeactivated = true;

    private bool _enabled = true;
    private bool _activated;
    private GameObject _player;

    public bool isActivated()
    {
        if (_activated && !canBeDeactivated)
        {
            return true;
        }
        _activated = false;
        if (!_enabled || !gameObject.activeInHierarchy)
        {
            return false;
        }
        foreach (PlayerHealthHandler player in FindObjectsOfType<PlayerHealthHandler>())
        {
            if (!player.isDead() && isInside(player.transform.position))
            {
                _player = player.gameObject;
                _activated = true;
                break;
            }
        }
        return _activated;
    }

    private bool isInside(Vector3 position)
    {
        Vector3 offset = position - transform.position;
        // Measured on the ground plane.
        offset.y = 0f;
        return offset.sqrMagnitude < Radius * Radius;
    }

    /// <summary>The player that last activated the circle.</summary>
    public GameObject GetPlayer()
    {
        return _player;
    }

    public void ChangeToCanBeDeactivate()
    {
        canBeDeactivated = true;
    }

    public void SetEnableCircle(bool enable)
    {
        _enabled = enable;
    }

    public void SetActiveColor(Color color)
    {
        foreach (Renderer circleRenderer in GetComponentsInChildren<Renderer>())
        {
            circleRenderer.material.color = color;
        }
    }

    /// <summary>Shrinks the circle away: no player can activate it any more.</summary>
    public void Shrink()
    {
        Shrink(0f);
    }

    /// <summary>Shrinks the circle to the given radius; the circle's scale follows it.</summary>
    public void Shrink(float radius)
    {
        if (Radius > 0f)
        {
            transform.localScale = transform.localScale * (radius / Radius);
        }
        Radius = radius;
        _activated = false;
    }
}
