using UnityEngine;

/// <summary>The in-mission counter of hard currency collected.</summary>
public class CurrencyGameplayHandler : MonoBehaviour
{
}
