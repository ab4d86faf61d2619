/*
 * Resizes a GridLayoutGroup's cells so the set number of rows or columns fills the RectTransform.
 * The cell size, spacing and padding present at Start are cached and used for every later
 * calculation. Each axis is recalculated only if it is marked adjustable and otherwise keeps its
 * cached cell size. Sizes are applied once at Start and again every frame when dynamic is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridLayoutSizeAdjustor : MonoBehaviour
{
    public bool dynamic = false;
    public bool adjustableX = false;
    public bool adjustableY = false;
    public int rows = 0;
    public int columns = 0;

    private float width = 0;
    private float height = 0;
    private GridLayoutGroup gridLayoutGroup = null;
    private RectTransform rectTransform = null;
    private Vector2 cachedCellSize;
    private Vector2 cachedSpacing;
    private RectOffset cachedPadding;

    void Start()
    {
        gridLayoutGroup = gameObject.GetComponent<GridLayoutGroup>();
        rectTransform = gameObject.GetComponent<RectTransform>();
        // Cached once, so spacing or padding changed on the group after Start is not reflected in
        // the computed sizes.
        cachedCellSize = gridLayoutGroup.cellSize;
        cachedSpacing = gridLayoutGroup.spacing;
        cachedPadding = gridLayoutGroup.padding;
        if (adjustableX || adjustableY)
            UpdateGridSizes();
    }

    void Update()
    {
        if (dynamic)
        {
            if (adjustableX || adjustableY)
                UpdateGridSizes();
        }

    }

    void UpdateGridSizes()
    {
        float x = 0;
        float y = 0;
        width = rectTransform.rect.width;
        height = rectTransform.rect.height;

        if (adjustableX)
        {
            // Fills the inner width, e.g. width 500, padding 10+10, 4 columns, spacing 5:
            // (480 - 3*5)/4 = 116.25. Columns must be non-zero here.
            x = (width - cachedPadding.left - cachedPadding.right - (columns - 1) * cachedSpacing.x) / columns;
        }
        else
            x = cachedCellSize.x;

        if (adjustableY)
        {
            // Same calculation as for X, e.g. height 300, no padding, 3 rows and spacing 10 give
            // (300 - 20) / 3 ≈ 93.33; rows must be non-zero.
            y = (height - cachedPadding.top - cachedPadding.bottom - (rows - 1) * cachedSpacing.y) / rows;
        }
        else
            y = cachedCellSize.y;

        Vector2 cellSize = new Vector2(x, y);
        // Assigned every time, even when unchanged, so with dynamic set the group receives a new
        // cell size each frame.
        gridLayoutGroup.cellSize = cellSize;

    }
}
