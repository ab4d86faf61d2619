using System;
using UnityEngine;

/// <summary>
/// A trophy's tier: its name key, the emblem shown once claimed and the colour of its texts.
/// </summary>
[Serializable]
public class TrophyTier
{
    public string NameId;
    public Sprite ClaimedEmblemSprite;
    public Color TextColor;
}
