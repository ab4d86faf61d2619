using System;
using System.Collections.Generic;

/// <summary>A set of actions a boss or elite enemy performs, one after another.</summary>
[Serializable]
public class BossActionContainer
{
    public List<BossAction> Actions = new List<BossAction>();
}
