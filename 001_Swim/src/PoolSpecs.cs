using System;

/// <summary>
/// A pooled effect or object (see PoolIds).
/// </summary>
[Serializable]
public class PoolSpecs : PooledSpecs
{
}
