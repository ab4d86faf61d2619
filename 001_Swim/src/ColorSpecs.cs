using System;
using UnityEngine;

/// <summary>A named colour of the game's looks (e.g. a completed objective's progress bar).</summary>
[Serializable]
public class ColorSpecs
{
    public Color color;
}
