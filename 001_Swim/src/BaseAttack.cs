/*
 * Serializable base-attack record: two flags, a state, and start and end times that default to -1.
 */
using System;

[Serializable]
public class BaseAttack
{
    public bool Simulated;
    public bool Notified;
    public BaseAttackState State;
    public long Start = -1;
    public long End = -1;
}
