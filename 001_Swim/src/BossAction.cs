using System;
using UnityEngine;

/// <summary>
/// One thing a boss does (move, idle, charge, breathe...), kept as an asset. Its BossBehaviour starts
/// it against a target and is told through ActionEnded when it has finished.
/// </summary>
public abstract class BossAction : ScriptableObject
{
    public Action<BossAction> ActionEnded;

    public abstract void Initialize();

    public abstract void StartAction(GameObject parent, GameObject target = null);

    public abstract void StopAction();

    public abstract void AnimationEvent(string param);

    protected void callActionEnded()
    {
        if (ActionEnded != null)
        {
            ActionEnded(this);
        }
    }
}
