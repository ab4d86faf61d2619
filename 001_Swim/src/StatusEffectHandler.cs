using System;
using UnityEngine;

/// <summary>The status effects (frozen, stunned, ...) active on its object.</summary>
public class StatusEffectHandler : MonoBehaviour
{
    public void applyStatusEffect(StatusEffectIds effect, float duration)
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public void applyStatusEffect(StatusEffectIds effect, float duration, float dps, GameObject source)
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }

    public bool isEffectActive(StatusEffectIds effect)
    {
        throw new NotImplementedException("combat: comes with its own issue");
    }
}
