/*
 * Fades a CanvasGroup in while the player zooms and out once zooming stops, keeping it hidden
 * until the tutorial has been seen. Awake subscribes OnZoom to the swipe handler's zoom event and
 * starts fully transparent. OnZoom stamps the time of each zoom, and Update compares Time.time
 * with that stamp every frame.
 */
using UnityEngine;

public class BaseBuildingZoomParentHandler : MonoBehaviour
{
    public BaseBuildingPinchToZoomAndSlideToMove SwipeZoomHandler;

    private CanvasGroup CanvasGrp;
    private BaseController BC;

    private bool ShowingInProgress;

    /// <summary>
    /// float.MinValue makes the 0.3 second window closed until the first counted zoom.
    /// </summary>
    private float LastZoomActionTime = float.MinValue;
    private long TimeSinceSceneStart;

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        CanvasGrp = GetComponent<CanvasGroup>();
        // SwipeZoomHandler must be assigned before Awake; the controller comes from it.
        BC = SwipeZoomHandler.BaseController;

        SwipeZoomHandler.OnCameraZoomAction += OnZoom;

        UpdateAlphaValue(0);
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!BC.GetTutorialSeen())
        {
            if (CanvasGrp.alpha > 0)
            {
                CanvasGrp.alpha = 0;
            }
        }
        else if (BC.GetTutorialSeen())
        {
            if (Time.time - LastZoomActionTime > 0.3f && CanvasGrp.alpha > 0)
            {
                // Fades out at 1 alpha per second, so a full fade takes about one second after 0.3
                // seconds without zooming.
                CanvasGrp.alpha -= 1 * Time.deltaTime;
                if (CanvasGrp.alpha <= 0)
                {
                    CanvasGrp.alpha = 0;
                }
            }

            if (Time.time - LastZoomActionTime < 0.3f && CanvasGrp.alpha < 1.0f)
            {
                // Fades in twice as fast, reaching full alpha in about half a second.
                CanvasGrp.alpha += 2 * Time.deltaTime;
                if (CanvasGrp.alpha > 1)
                {
                    CanvasGrp.alpha = 1;
                }
            }
        }
    }

    private void UpdateAlphaValue(float Value)
    {
        CanvasGrp.alpha = Value;
    }

    private void ShowComplete()
    {
        ShowingInProgress = false;
    }

    private void OnZoom(float Value)
    {
        // Ignores zoom events in the first 3 seconds after load, such as the early easing toward
        // the default zoom.
        if (Time.timeSinceLevelLoad > 3)
        {
            LastZoomActionTime = Time.time;
        }
    }

    public void OnDisable()
    {
        if (SwipeZoomHandler != null)
        {
            SwipeZoomHandler.OnCameraZoomAction -= OnZoom;
        }
    }

}
