/*
 * Holds the name and points text fields of one top-player row.
 */
using UnityEngine;
using UnityEngine.UI;

public class HordeTopPlayerObject : MonoBehaviour
{
    public Text Name;
    public Text Points;
}
