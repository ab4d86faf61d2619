using System;
using UnityEngine;

public class BaseBuildingPinchToZoomAndSlideToMove : MonoBehaviour
{
    public BaseController BaseController;
    public Camera MainCamera;

    [Tooltip("All the Cameras Affected by the Pinch To Zoom")]
    public Camera[] CamerasToAffect;
    [Tooltip("Default Camera FOV")]
    public float DefaultZoom;
    private float TargetZoom;
    public float CameraSlideSpeed = 0.5f;
    public float InertiaSpeed = 1.0f;
    public float InertiaDamp = 8.0f;
    public float InertiaTime = 1.0f;
    public float TouchZoomSpeed = 0.3f;
    public float ScrollWheelZoomSpeed = 0.3f;
    private float CurrentZoom;

    [Tooltip("Fov Min and Max of the Cameras")]
    public float [] ZoomRange = new float [] { -15.0f, 12.0f };

    private bool ZoomAndSlideIsActive = true;

    public int MinimumPixelsToRegisterSlide;
    public float[] SlideRangeX;
    public float[] SlideRangeY;

    private bool SlideRangeBoundsAreActive;
    private bool ZoomedInPreviousFrame;
    private bool IsSliding;
    private bool IsPanning;
    private bool WasPanning;
    private bool IsZooming;
    private Vector2[] PreviousZoomPositions;
    private Vector3 StartMovePosition;
    private Vector3 LastMovePosition;
    private int MoveFingerId; //In case of two fingers slide this will define the finger that the action is being tracked
    private Vector3 InertiaStartPoint = Vector3.zero;
    private Vector3 InertiaEndPoint = Vector3.zero;
    private Vector3 InertiaVector = Vector3.zero;
    private bool TouchCameraResetPerformed;
    private bool ProperlyInitialized;
    private Vector3 PreviousPressPosition;
    private Vector3 LastPressPosition;
    private float LastPress = -1.0f;

    [SerializeField]
    public Vector2 CameraSlidePosition;
    private float InertiaValue;
    public float InertiaLength;

    public Action OnCameraDragAction;
    public Action<float> OnCameraZoomAction;

    public GameObject ZoomMinMaxRoot;
    public GameObject ZoomMinimum;
    public GameObject ZoomCurrent;
    public GameObject ZoomMaximum;

    private void Start()
    {
        TargetZoom = DefaultZoom;
        ProperlyInitialized = false;

        if (CamerasToAffect.Length > 0 && ZoomRange.Length == 2  && ZoomRange[0] < ZoomRange[1])
        {
            ProperlyInitialized = true;

            if (SlideRangeX.Length == 2 && SlideRangeY.Length == 2 &&
                SlideRangeX[0] < SlideRangeX[1] && SlideRangeY[0] < SlideRangeY[1])
            {
                SlideRangeBoundsAreActive = true;
            }
        }

        if (!ProperlyInitialized)
        {
#if UNITY_EDITOR
            Debug.LogError("The Base building Zoom and Slide script has not been properly configured.");
#endif
        }
        else
        {
            BaseController.OnUiPanelIsShownAction += OnUiPanelIsShown;
        }

        CameraSlidePosition = Vector2.zero; 
    }

    private void OnUiPanelIsShown(bool Active)
    {
        ZoomAndSlideIsActive = !Active;
        IsPanning = false;
        IsSliding = false;
    }

    public void ClearSLideAction()
    {
        IsPanning = false;
        IsSliding = false;
        InertiaValue = 0.0f;
    }

    private void Update()
    {
        if (!ProperlyInitialized || !ZoomAndSlideIsActive)
        {
            return;
        }

        UpdateTouch();
    }

    private void UpdateTouch()
    {
        if (!BaseController.GetIsTutorialSwipeLocked())
        {
            if (!BaseController.GetBaseIsUnderRealtimeAttack())
            {
                if (Input.touchCount == 1 && !IsZooming)
                {
                    Touch TouchInfo = Input.GetTouch(0);
                    if (TouchInfo.phase == TouchPhase.Began)
                    {
                        if (!IsSliding)
                        {
                            InertiaValue = 0;
                            IsSliding = true;
                            IsPanning = false;
                            WasPanning = false;
                            StartMovePosition = TouchInfo.position;
                        }
                        LastMovePosition = TouchInfo.position;
                        MoveFingerId = TouchInfo.fingerId;
                        LastPressPosition = TouchInfo.position;
                    }
                    else if (TouchInfo.phase == TouchPhase.Moved)
                    {
                        PreviousPressPosition = LastMovePosition;
                        LastPressPosition = TouchInfo.position;

                        if (TouchInfo.fingerId == MoveFingerId)
                        {
                            Move(TouchInfo.position);
                        }
                        else
                        {
                            IsSliding = true;
                            StartMovePosition = TouchInfo.position;
                            MoveFingerId = TouchInfo.fingerId;
                        }
                    }
                }
                else if (Input.touchCount == 2 && BaseController.GetTutorialSeen())
                {
                    MoveFingerId = -999;
                    IsZooming = true;
                    IsSliding = false;
                    IsPanning = false;
                    float Difference = GetTwoFingersTouchFrameDifference();
                    TargetZoom += (Difference * TouchZoomSpeed * -1.0f);
                    TargetZoom = Mathf.Clamp(TargetZoom, ZoomRange[0], ZoomRange[1]);
                }
                else if (Input.touchCount == 0 && IsZooming)
                {
                    ZoomedInPreviousFrame = false;
                    IsZooming = false;
                    MoveFingerId = -999;
                    IsPanning = false;
                }
                else if (Input.touchCount == 0 && IsSliding && WasPanning)
                {
                    InertiaStartPoint = PreviousPressPosition;
                    InertiaEndPoint = LastPressPosition;
                    InertiaVector = InertiaEndPoint - InertiaStartPoint;
                    InertiaLength = Mathf.Min(Vector3.Magnitude(InertiaVector), 30);
                    InertiaValue = InertiaTime;
                    IsSliding = false;
                    IsPanning = false;
                    MoveFingerId = -999;
                }
                else
                {
                    IsPanning = false;
                    if (Input.touchCount == 0)
                    {
                        IsSliding = false;
                    }
                }
            }
            else
            {
                ResetCamera();
            }

            if (InertiaValue > 0.0f)
            {
                Vector3 NewPosition = LastPressPosition + InertiaVector * InertiaSpeed * InertiaValue * (InertiaLength / InertiaDamp);
                CameraPosition(LastPressPosition, NewPosition, true);
                LastPressPosition = NewPosition;
                InertiaValue -= Time.deltaTime;
            }
        }
        ZoomTo(TargetZoom);
    }

    private void UpdateMouse()
    {
        if (!BaseController.GetIsTutorialSwipeLocked())
        {
            float Scroll = Input.GetAxis("Mouse ScrollWheel");
            if (Scroll != 0.0f && BaseController.GetTutorialSeen())
            {
                TargetZoom += (Scroll * ScrollWheelZoomSpeed * -1.0f);
                TargetZoom = Mathf.Clamp(TargetZoom, ZoomRange[0], ZoomRange[1]);
            }
            else if (Input.touchCount == 2)
            {
                MoveFingerId = -999;
                IsZooming = true;
                IsSliding = false;
                IsPanning = false;
                float Difference = GetTwoFingersTouchFrameDifference();
                TargetZoom += (Difference * TouchZoomSpeed * -1.0f);
                TargetZoom = Mathf.Clamp(TargetZoom, ZoomRange[0], ZoomRange[1]);
            }

            if (Input.GetMouseButtonDown(0) && !IsZooming)
            {
                if (!IsSliding)
                {
                    InertiaValue = 0;
                    IsSliding = true;
                    IsPanning = false;
                    WasPanning = false;
                    StartMovePosition = Input.mousePosition;
                }
                LastMovePosition = Input.mousePosition;
            }
            else if (Input.GetMouseButton(0))
            {
                Move(Input.mousePosition);
            }
            else
            {
                IsSliding = false;
                IsPanning = false;

                if (BaseController.GetBaseIsUnderRealtimeAttack())
                {
                    ResetCamera();
                }
            }

            if (Input.GetMouseButtonUp(0) && !BaseController.GetBaseIsUnderRealtimeAttack())
            {
                if (WasPanning)
                {
                    PreviousPressPosition = LastMovePosition;
                    LastPressPosition = Input.mousePosition;
                    InertiaStartPoint = PreviousPressPosition;
                    InertiaEndPoint = LastPressPosition;
                    InertiaVector = InertiaEndPoint - InertiaStartPoint;
                    InertiaLength = Mathf.Min(Vector3.Magnitude(InertiaVector), 30);
                    InertiaValue = InertiaTime;
                }
            }

            if(InertiaValue > 0.0f)
            {
                Vector3 NewPosition = LastPressPosition + InertiaVector * InertiaSpeed * InertiaValue * (InertiaLength / InertiaDamp);
                CameraPosition(LastPressPosition, NewPosition, true);
                LastPressPosition = NewPosition;
                InertiaValue -= Time.deltaTime;
            }
        }
        else
        {
            IsPanning = false;
            IsSliding = false;
        }

        ZoomTo(TargetZoom);

    }

    private float GetTwoFingersTouchFrameDifference()
    {
        float ToReturn = 0.0f;
        Vector2[] CurrentPositions = new Vector2[2] { Input.GetTouch(0).position, Input.GetTouch(1).position };
        if (ZoomedInPreviousFrame)
        {
            ToReturn = Vector2.Distance(CurrentPositions[0], CurrentPositions[1]) - Vector2.Distance(PreviousZoomPositions[0], PreviousZoomPositions[1]);
        }
        else
        {
            ZoomedInPreviousFrame = true;
        }

        PreviousZoomPositions = CurrentPositions;

        if (Mathf.Abs(ToReturn) > 0.0f && Mathf.Abs(ToReturn) < 1.0f)
        {
            ToReturn = 0.0f;
        }

        return ToReturn;
    }

    private void ZoomTo(float TargetZoom)
    {
        if (Mathf.Abs(TargetZoom - CurrentZoom) > 0.01)
        {
            float Change = (TargetZoom - CurrentZoom) * TouchZoomSpeed;

            if (CurrentZoom + Change >= ZoomRange[0] && CurrentZoom + Change <= ZoomRange[1])
            {
                foreach (Camera CameraItem in CamerasToAffect)
                {
                    Vector3 NewPosition = CameraItem.transform.position;
                    NewPosition = NewPosition - CameraItem.transform.forward * Change;
                    CameraItem.transform.position = NewPosition;
                }

                CurrentZoom += Change;
                if (OnCameraZoomAction != null)
                {
                    float MaxRange = ZoomRange[1] - ZoomRange[0];
                    float Zoom = CurrentZoom - ZoomRange[0];
                    OnCameraZoomAction(Zoom / MaxRange);
                }
            }
        }
        else
        {
            CurrentZoom = TargetZoom;
        }
    }

    private void Move(Vector3 NewPosition)
    {
        if (!BaseController.GetBaseIsUnderRealtimeAttack())
        {
            CameraPosition(LastMovePosition, NewPosition);
            LastMovePosition = NewPosition;
        }
    }

    private void CameraPosition(Vector3 From, Vector3 To, bool Inertial = false)
    {
        Vector3 ViewportMoveVector = MainCamera.ScreenToViewportPoint(From - To);
        Vector3 CompleteVector = StartMovePosition - To;

        if (Mathf.Abs(CompleteVector.x) < MinimumPixelsToRegisterSlide && Mathf.Abs(CompleteVector.y) < MinimumPixelsToRegisterSlide)
        {
            IsPanning = false;
            return;
        }
        else if(!Inertial)
        {
            IsPanning = true;
            WasPanning = true;
            if (OnCameraDragAction != null)
            {
                OnCameraDragAction();
            }
        }
        else
        {
            IsPanning = false;
        }


        if (SlideRangeBoundsAreActive)
        {
            //X Manipulation
            if (CameraSlidePosition.x + ViewportMoveVector.x < SlideRangeX[0])
            {
                ViewportMoveVector.x = (SlideRangeX[0] - CameraSlidePosition.x);
            }

            if (CameraSlidePosition.x + ViewportMoveVector.x > SlideRangeX[1])
            {
                ViewportMoveVector.x = (SlideRangeX[1] - CameraSlidePosition.x);
            }

            //Y Manipulation
            if (CameraSlidePosition.y + ViewportMoveVector.y > SlideRangeY[1])
            {
                ViewportMoveVector.y = (SlideRangeY[1] - CameraSlidePosition.y);
            }

            if (CameraSlidePosition.y + ViewportMoveVector.y < SlideRangeY[0])
            {
                ViewportMoveVector.y = (SlideRangeY[0] - CameraSlidePosition.y);
            }
        }

        Vector3 Movement = (ViewportMoveVector.x * MainCamera.transform.right + ViewportMoveVector.y * MainCamera.transform.up) * CameraSlideSpeed;
        Movement = new Vector3(Movement.x, 0, Movement.z);

        CameraSlidePosition += new Vector2(ViewportMoveVector.x, ViewportMoveVector.y);

        foreach (Camera CameraItem in CamerasToAffect)
        {
            CameraItem.transform.position += Movement;
        }
    }

    public void ResetCameraSlidePosition()
    {
        CameraSlidePosition = Vector2.zero;
    }

    private void ResetCamera()
    {
        TargetZoom = DefaultZoom;
        IsZooming = false;
        CameraSlidePosition = Vector2.zero;
        Move(Vector3.zero);
        
        foreach (Camera CameraItem in CamerasToAffect)
        {
            if (CameraItem.transform.position != Vector3.zero)
            {
                CameraItem.transform.localPosition = Vector3.zero;
            }
        }

        TouchCameraResetPerformed = true;
    }

    public void OnDestroy()
    {
        if (BaseController != null)
        {
            BaseController.OnUiPanelIsShownAction -= OnUiPanelIsShown;
        }
    }

    public void PanToSelectedSlotPosition(Vector3 SlotPosition)
    {
        PanCameraToPosition(SlotPosition);

        if (CurrentZoom > DefaultZoom)
        {
            TargetZoom = DefaultZoom;
        }
    }

    private void PanCameraToPosition(Vector3 Position)
    {
        foreach (Camera CameraItem in CamerasToAffect)
        {
            Vector3 NextPosition = Position - CameraItem.transform.forward * 25.0f;
            CameraItem.transform.position = NextPosition;

            //This section converts the location of the camera on Viewport, in a range between -1 -> 1, with this number we just
            //multiply it for the size of the camera that we want to have, on this case, 10 will be the * in the range -10 -> 10.
            Vector3 ViewportMove = MainCamera.WorldToViewportPoint(NextPosition) * 10.0f;
            CameraSlidePosition = new Vector2(ViewportMove.x, ViewportMove.y);
        }
    }

    public void MoveTutorialCameraToPosition(Vector3 DestinationPosition, float Time = 1.0f)
    {
        Vector3 CameraPosition = DestinationPosition - CamerasToAffect[0].transform.forward * 40.0f;

        foreach (Camera CameraItem in CamerasToAffect)
        {
            iTween.MoveTo(CameraItem.gameObject, iTween.Hash("position", CameraPosition,
                "easetype", iTween.EaseType.linear,
                "time", Time,
                "looptype", iTween.LoopType.none));
        }
    }

    public bool GetIsPanning()
    {
        return IsPanning;
    }

    public void ResetIsPanning()
    {
        IsPanning = false;
    }
}
