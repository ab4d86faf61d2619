using System;

[Serializable]
public class EnemySpecs : PooledSpecs
{
    // The planet the enemy belongs to; its bullets take that planet's look.
    public PlanetIds planet;
}
