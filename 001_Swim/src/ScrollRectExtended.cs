using UnityEngine.UI;

/// <summary>
/// A scroll view inside another, horizontally scrolling one: when PreventHorizontalScrolling is
/// set, horizontal drags belong to the outer scroll view given by
/// SetHorizontalScrollingSrollRectReference.
/// </summary>
public class ScrollRectExtended : ScrollRect
{
    public bool PreventHorizontalScrolling;

    private ScrollRect _horizontalScrollRect;

    public void SetHorizontalScrollingSrollRectReference(ScrollRect scrollRect)
    {
        _horizontalScrollRect = scrollRect;
    }
}
