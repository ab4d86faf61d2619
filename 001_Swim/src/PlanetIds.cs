/// <summary>
/// Planet types. The real planets are continuous from 0; PLANET_RANDOM stands for "any planet".
/// </summary>
public enum PlanetIds
{
    PLANET_JUNGLE,
    PLANET_DESERT,
    PLANET_ICE,
    PLANET_RANDOM
}
