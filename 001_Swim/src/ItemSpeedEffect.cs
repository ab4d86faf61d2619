/*
 * Raises the owner's movement speed modifier for the effect's duration and divides it back out on
 * removal.
 */
using UnityEngine;

public class ItemSpeedEffect : ItemEffect
{
    private TapToMove _movementHandler;
    public float speedModifier = 1.33f;

    protected override void startEffect()
    {
        //get and change movement speed value
        _movementHandler = GetComponent<TapToMove>();
        float movementSpeed = _movementHandler.getMovementSpeedModifier();
        _movementHandler.setMovementSpeedModifier(movementSpeed * speedModifier);

        //activate a power up effect object
        effectPoolId = PoolIds.POOLED_ITEM_SPEED_EFFECT;
    }

    protected override void removeEffect()
    {
        // Dividing instead of restoring a saved value keeps stacked boosts consistent: 1.0 × 1.33
        // × 1.33, then ÷ 1.33, leaves 1.33.
        float movementSpeed = _movementHandler.getMovementSpeedModifier();
        _movementHandler.setMovementSpeedModifier(movementSpeed / speedModifier);
    }
}
