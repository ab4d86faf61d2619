/*
 * Scrolls a ScrollRect down at scrollSpeed fractions of its height per second. It stops short of
 * the bottom and jumps back to the top each time it is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectAutoScroll : MonoBehaviour {

    [Tooltip("Fraction of whole rect per second")]
	public float scrollSpeed;
    ScrollRect _scrollRect;
    
    void Start()
    {
        _scrollRect = GetComponent<ScrollRect>();
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (_scrollRect.verticalNormalizedPosition - scrollSpeed * Time.deltaTime > 0f)
        {
            _scrollRect.verticalNormalizedPosition -= scrollSpeed * Time.deltaTime;
        }
	}

    void OnEnable()
    {
        // On the first enable, OnEnable runs before Start, so _scrollRect is still null and the
        // reset is skipped.
        if (_scrollRect)
        {
            _scrollRect.verticalNormalizedPosition = 1f;
        }
    }
}
