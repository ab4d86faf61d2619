/*
 * Moves a marker between two points to show the camera zoom level on each zoom event.
 */
using UnityEngine;

public class BaseBuildingCurrentZoomPositionHandler : MonoBehaviour {

    public Transform ZoomMinimum;
    public Transform ZoomMaximum;
    public GameObject ZoomCurrent;
    public BaseBuildingPinchToZoomAndSlideToMove ZoomAndSlideToMoveHandler;

    private void Start() {
        if (ZoomAndSlideToMoveHandler != null) {
            ZoomAndSlideToMoveHandler.OnCameraZoomAction += UpdatePosition;
        }
    }

    private void OnDestroy() {
        if (ZoomAndSlideToMoveHandler != null) {
            ZoomAndSlideToMoveHandler.OnCameraZoomAction -= UpdatePosition;
        }
    }

    void UpdatePosition(float Value) {
        // A value of 0 puts the marker at ZoomMaximum and 1 puts it at ZoomMinimum; 0.5 lands
        // halfway between them.
        ZoomCurrent.transform.position = Vector3.Lerp(ZoomMaximum.position, ZoomMinimum.position, Value);
    }
}
