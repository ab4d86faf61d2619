using System;

/// <summary>A skill a ghost carries, with its level.</summary>
[Serializable]
public class GhostSkill
{
    public string skillId;
    public int skillLevel;

    public GhostSkill(string id, int level)
    {
        skillId = id;
        skillLevel = level;
    }
}
