using System;

/// <summary>A set of actions a boss or elite enemy performs.</summary>
[Serializable]
public class BossActionContainer
{
}
