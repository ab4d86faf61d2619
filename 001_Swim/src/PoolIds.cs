/// <summary>
/// Pooled effects and objects. The values are continuous from 0: each one is the index of its entry
/// in the pool list (Resources/Config/Lists/PoolSpecs.json).
/// </summary>
public enum PoolIds
{
    POOLED_UNNASSIGNED,
    POOLED_CANVAS_FLOATER_TEXT,
    POOLED_ELECTRIC_BULLET,
    POOLED_ITEM_BEACON,
    POOLED_ITEM_DAMAGE_EFFECT,
    POOLED_ITEM_SPEED_EFFECT,
    POOLED_SPIDER_XPLO,
    POOLED_GROUND_EXPLOSION,
    POOLED_COLLECTIBLE_COIN_SMALL,
    POOLED_COLLECTIBLE_COIN_MEDIUM,
    POOLED_COLLECTIBLE_COIN_LARGE,
    POOLED_COLLECTIBLE_GEM
}
