/// <summary>
/// Kinds of spawn point; SPAWN_PLAYER is the only member.
/// </summary>
public enum SpawnType
{
    SPAWN_PLAYER
}
