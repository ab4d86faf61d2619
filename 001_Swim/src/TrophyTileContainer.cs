using Coffee.UIExtensions;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace

/// <summary>
/// Tile container that acts as a placeholder in the layout group while
/// the trophy tile prefab is pushed to a separate location.  This helps fix
/// visual lag with the trophy rearrangement as the panel is opened.
/// </summary>
public class TrophyTileContainer : MonoBehaviour
{
    public Trophy Trophy;

    public TrophyRoomPanelHandler TrophyRoomPanelHandler;

    private RectTransform rectTransform;

    private TrophyTileHandler trophyTile;

    public void Awake() { rectTransform = GetComponent<RectTransform>(); }

    public void OnEnable()
    {
        trophyTile = TrophyRoomPanelHandler.GetTrophyTileHandlerFromPool();

        trophyTile.SetTrophy(Trophy);
        // Copied once on enable; the tile does not follow later layout moves.
        trophyTile.SetLocalPosition(rectTransform.localPosition);
        trophyTile.Refresh();
    }

    public void OnDisable()
    {
        TrophyRoomPanelHandler.ReturnTrophyTileToPool(trophyTile);
        // Parks the returned tile far off-screen until a container takes it again.
        trophyTile.SetLocalPosition(new Vector2(-10000f, -10000f));
        trophyTile = null;
    }

    /// <summary>
    /// Null while this container is disabled.
    /// </summary>
    public TrophyTileHandler GetTrophyTile() { return trophyTile; }
}
