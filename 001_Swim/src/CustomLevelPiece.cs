using System;

/// <summary>A piece placed in a live event's level.</summary>
[Serializable]
public class CustomLevelPiece
{
}
