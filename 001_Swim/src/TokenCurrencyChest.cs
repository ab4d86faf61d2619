using UnityEngine;

/// <summary>A chest given as a reward; its asset's name is the chest's id.</summary>
public class TokenCurrencyChest : ScriptableObject
{
    public string ChestName;
    public Sprite ChestIcon;
}
