/*
 * Runs the base-building tutorial as a numbered state machine that LateUpdate steps once per
 * frame, starting at 201 and ending idle at 243. Most action states do their work and then advance
 * at once into a waiting state, so the work is not repeated on the next frame. Each wait ends
 * through a delayed Invoke of AdvanceToNextState, a camera-drag callback, a slot-selection
 * callback from BaseController, or a time-gate check. The armour and crate sections are skipped
 * when those buildings already stand in the base. Each state sets the text, the hand pointer,
 * camera moves and the tap and swipe locks on BaseController, and each analytics event is sent at
 * most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BaseBuildingInGameTutorial : InGameTutorial
{
    [Header("Base Building Specific Objects")]
    public GameObject TapBuildButton;
    public GameObject TapCompleteNowButton;
    /// <summary>
    /// Looked up by name in Start. Most states drive locks, camera targets and slot data through
    /// it, and its slot-selection action feeds SwitchStateOnSlotFound.
    /// </summary>
    BaseController BaseController;
    public BaseBuildingPinchToZoomAndSlideToMove BaseBuildingPinchToZoomAndSlideToMove;
    public ObjectiveArrow ObjectiveArrow;
    public JoystickPlacer JoystickPlacer;
    public Color StandardSlotMarkerColor;
    public Color DefenceSlotMarkerColor;
    public GameObject BaseBuildingScrollistRoot;
    public GameObject BaseBuildingScrollistContent;
    public BaseBuildingPanel BuildingUpgradePanel;
    /// <summary>
    /// Captured from the hand handler in Start, so that states which point at buttons with
    /// ButtonHandOffset can restore the original offset afterwards.
    /// </summary>
    private Vector3 DefaultHandOffset;
    public Vector3 ButtonHandOffset;
    public Vector3 InstantCompleteHandOffset;
    public BaseBuildingTutorialCompleteScreenHandler TutorialCompleteScreenHandler;
    public Transform SlideMarker0;
    public Transform SlideMarker1;
    public Transform SlideMarker2;
    public GameObject BaseBuildingExitButton;
    public Action<bool> OnBaseBuildingTutorialStateChanged;
    string CurrentTutorialText = string.Empty;
    GameObject BuildButtonToUse;
    GameObject CompleteNowButtonToUse;
    /// <summary>
    /// Id of the first slot holding BUILDING_STANDARD_B. State 230 finds it and uses it to aim the
    /// camera; it stays -1 until then.
    /// </summary>
    int SlotBuildingIsAt = -1;
    /// <summary>
    /// Null means the build button for the highlighted building has not yet been found in the
    /// scroll list. States 210 and 222 search each frame until it is set, and states 209, 211, 221
    /// and 223 reset it.
    /// </summary>
    GameObject ScrollListHandTarget;
    /// <summary>
    /// Guards the one-time setup in LateUpdate, which can only run after BaseController reports
    /// that it has finished starting.
    /// </summary>
    bool BaseTutorialInitiated = false;
    bool Slot0Found = false;
    bool Slot1Found = false;
    /// <summary>
    /// Handle of the pending delayed hide, kept so that a new hide or StopHideText can cancel it.
    /// </summary>
    Coroutine HideTextCoroutine;
    /// <summary>
    /// Full names of the events already sent. It is created during the first setup in LateUpdate,
    /// so SendBaseTutorialEvent must not run before that.
    /// </summary>
    List<string> BaseTutorialSentEvents;
    /// <summary>
    /// Set in state 205 when an armour building is found, and state 217 sets the crate flag the
    /// same way. Once set, a flag stays true.
    /// </summary>
    bool ArmourBuildingIsAlreadyInBase;
    bool CrateBuildingIsAlreadyInBase;

    /// <summary>
    /// Resolves the level and base controllers by scene object name, so objects with exactly those
    /// names must exist. It subscribes to slot selection, which OnDestroy undoes, and records the
    /// hand's starting offset.
    /// </summary>
    protected override void Start()
    {
        _levelController = GameObject.Find("LevelController").GetComponent<LevelController>();
        BaseController = GameObject.Find("BaseController").GetComponent<BaseController>();
        BaseController.OnSlotIndexSelectedByPlayerChangedAction += ActiveSlotHaveChanged;
        DefaultHandOffset = handIndicator.GetComponent<TutorialHandHandler>().handOffset;
    }

    /// <summary>
    /// Converts the button's world position to canvas pixels using the base camera, the UI camera
    /// and the main canvas rect, and moves the point 44 pixels along x. It then places the hand
    /// root at that pixel position as seen by the tutorial hand camera.
    /// </summary>
    void SetHandToButton(GameObject Button)
    {
        var worldPosition = Button.transform.position;
        var screenPosition = worldPosition.WorldPositionToScreenPixels(BaseController.BaseCamera, BaseController.UiCamera, BaseController.MainCanvas.GetComponent<RectTransform>());
        screenPosition.x += 44f;
        handIndicator.GetComponent<TutorialHandHandler>().handRoot.transform.MoveToScreenPixelPosition(screenPosition, BaseController.TutorialHandCamera);
    }

    /// <summary>
    /// Toggles the TapHoldStateIsActive animator flag on the hand root and does nothing if the hand
    /// root has no Animator. State 204 sets the flag every frame while waiting for a drag, and
    /// states 207 and 219 clear it.
    /// </summary>
    public void SetCurrentHandRootSpecialSlideAnimationActive(bool Active)
    {
        Animator HandRootAnimator = handIndicator.GetComponent<TutorialHandHandler>().handRoot.GetComponent<Animator>();
        if (HandRootAnimator == null)
        {
            return;
        }

        if (!Active)
        {
            HandRootAnimator.SetBool("TapHoldStateIsActive", false);
        }
        else
        {
            HandRootAnimator.SetBool("TapHoldStateIsActive", true);
        }
    }

    /// <summary>
    /// Activates the indicator and moves it to a world position. hideHand turns off only the hand
    /// root, so the indicator itself stays active. Nothing happens when handIndicator is unset.
    /// </summary>
    protected void setHandIndicatorWorldPosition(Vector3 Position, bool hideHand = false, bool UseSpecialSlideAnimation = false)
    {
        if (handIndicator)
        {
            handIndicator.SetActive(true);
            handIndicator.GetComponent<TutorialHandHandler>().setWorldPosition(Position);
            handIndicator.GetComponent<TutorialHandHandler>().handRoot.SetActive(!hideHand);
        }
    }

    /// <summary>
    /// Removes the slot-selection handler so that BaseController does not keep calling into this
    /// component after it is destroyed. DestroyMe, scheduled at the end of the tutorial, leads
    /// here.
    /// </summary>
    public void OnDestroy()
    {
        if (BaseController != null)
        {
            BaseController.OnSlotIndexSelectedByPlayerChangedAction -= ActiveSlotHaveChanged;
        }
    }

    bool CheckIfBaseControllerIsReady()
    {
        return BaseController.ControllerFinishedStart;
    }

    /// <summary>
    /// Nothing happens until BaseController has finished its own start, because the setup reads its
    /// saved tutorial flag and the states read its slot list.
    /// </summary>
    protected override void LateUpdate()
    {
        if (!CheckIfBaseControllerIsReady())
        {
            return;
        }

        if (!BaseTutorialInitiated)
        {
            // On a first visit this hides the exit button so the player cannot leave mid-tutorial,
            // resets the sent-events list, stops the building scroll list from running its enable
            // animation, and starts at 201. Listeners receive true here and false from UnlockBase.
            if (!BaseController.GetTutorialSeen())
            {
                BaseBuildingExitButton.SetActive(false);
                BaseTutorialSentEvents = new List<string>();
                ScrollListHandTarget = null;
                BaseBuildingScrollistRoot.GetComponent<BaseBuildingEnableAnimation>().enabled = false;
                _tutorialState = 201;
                if (OnBaseBuildingTutorialStateChanged != null)
                {
                    OnBaseBuildingTutorialStateChanged(true);
                }
            }
            else
            {
                // When the tutorial was already seen, this restores the exit button and
                // deactivates this object, so Unity stops calling LateUpdate on it from the next
                // frame.
                BaseBuildingExitButton.SetActive(true);

                talkingPortraits.gameObject.SetActive(false);
                gameObject.SetActive(false);
            }

            BaseTutorialInitiated = true;
            BuildButtonToUse = TapBuildButton;
            CompleteNowButtonToUse = TapCompleteNowButton;
			if (PushNotificationsManager.Instance != null)
			{
				PushNotificationsManager.Instance.CancelNotification (LocalPushNotificationIds.NOTIFY_BASE_UNLOCKED);
			}
        }

        if (_player == null)
        {
            _player = GameObject.FindGameObjectWithTag("Player");
        }

        // States come in pairs: an action state does its work and advances at once into a waiting
        // state such as 202, 206 or 208. For example, 201 shows the welcome text and moves to 202
        // immediately, and an Invoke moves 202 to 203 after 3.5 seconds.
        switch (_tutorialState)
        {
            case 201:
                // Taps stay locked through the intro and the swipe lesson, and state 207 unlocks
                // them.
                BaseController.SetIsTutorialTapLocked(true);
                SendBaseTutorialEvent("start");
                ShowWelcomeToBaseTutorial();
                break;
            case 202:
                break;
            case 203:
                // ShowHoldAndSwipe moves the state to 204 at once, so the drag handler is added
                // only once. CameraDragDetected later takes 204 to 205.
                SendBaseTutorialEvent("showHoldAndSwipeToMove");
                ShowHoldAndSwipe();
                ShowSwipeAnimation();
                BaseBuildingPinchToZoomAndSlideToMove.OnCameraDragAction += CameraDragDetected;
                break;
            case 204:
                // Waiting for the first camera drag, and the flag is reapplied every frame until
                // then.
                SetCurrentHandRootSpecialSlideAnimationActive(true);
                break;
            case 205:
                // Skips the armour building steps if that building is already in the base.
                foreach (BaseSlot NewSlot in BaseController.SlotList)
                {
                    if (NewSlot.BuildingType == BaseBuildingType.BUILDING_STANDARD_A)
                    {
                        ArmourBuildingIsAlreadyInBase = true;
                        break;
                    }
                }

                // Limits taps to the armour building type, hides the hand, locks swiping and flies
                // the camera for 1.5 seconds to the configured tutorial slot. The state moves to
                // the 206 wait now and reaches 207 when the flight ends. If the building already
                // exists, the state jumps to 217, the crate section.
                if (!ArmourBuildingIsAlreadyInBase)
                {
                    BaseController.TypeToLimitTap = BaseBuildingType.BUILDING_STANDARD_A;
                    handIndicator.gameObject.SetActive(false);
                    BaseController.SetIsTutorialSwipeLocked(true);
                    BaseBuildingPinchToZoomAndSlideToMove.MoveTutorialCameraToPosition(BaseController.SlotList[BaseBuildingConfig.Instance.TutorialStandardSlotId].Position, 1.5f);
                    AdvanceToNextState();
                    Invoke("AdvanceToNextState", 1.5f);
                }
                else
                {
                    _tutorialState = 217;
                }
                break;
            case 206:
                // cutscene
                break;
            case 207:
                // Runs once the camera flight is over. It clears panning, points the hand at
                // SlideMarker0, shows the tap hint with auto-hide, and unlocks taps while keeping
                // swiping locked. It then waits in 208 for SwitchStateOnSlotFound.
                BaseBuildingPinchToZoomAndSlideToMove.ResetIsPanning();
                SendBaseTutorialEvent("tapTheBuildingSlot");
                SetTutorialHandOffset(DefaultHandOffset);
                setHandIndicatorUIPosition(SlideMarker0.gameObject);
                SetCurrentHandRootSpecialSlideAnimationActive(false);
                SetTutorialTextOnBarAndHideLater(Localizer.text("BASETUTORIAL_TAP_BUILDING_SLOT"));
                BaseController.SetIsTutorialSwipeLocked(true);
                BaseController.SetIsTutorialTapLocked(false);
                AdvanceToNextState();
                break;
            case 208:
                // Tap On The Standard Slot
                break;
            case 209:
                // Reached when the configured standard slot is tapped. It lifts the type limit,
                // hides the talking head and the hand, marks armour as the tutorial building,
                // opens the building list and moves on to 210.
                BaseController.TypeToLimitTap = BaseBuildingType.BUILDING_NONE;
                talkingPortraits.HideTalkingHead(0f);
                BaseController.SetIsTutorialSwipeLocked(false);
                handIndicator.gameObject.SetActive(false);
                BaseController.SetTutorialActiveBuilding(BaseBuildingType.BUILDING_STANDARD_A);
                BaseController.ShowBuildingsList();
                SendBaseTutorialEvent("clickBuildArmor");
                AdvanceToNextState();
                ScrollListHandTarget = null;
                break;
            case 210:
                // Each frame, swiping is locked while time gates are off. Once the armour panel
                // appears among the scroll list children, the hand is placed on its build button,
                // and every child must carry a BaseBuildingPanel. Nothing in this class moves the
                // state past 210; it waits for a call to the public AdvanceToNextState.
                if (!BaseController.GetTimeGatesEnabled())
                {
                    BaseController.SetIsTutorialSwipeLocked(true);
                }

                if (ScrollListHandTarget == null)
                {
                    foreach (Transform child in BaseBuildingScrollistContent.transform)
                    {
                        if (child.gameObject.GetComponent<BaseBuildingPanel>().GetAssignedBuildingType() == BaseBuildingType.BUILDING_STANDARD_A)
                        {
                            ScrollListHandTarget = child.gameObject.GetComponent<BaseBuildingPanel>().BuildUpgradeButton.gameObject;
                            SetTutorialHandOffset(ButtonHandOffset);
                            setHandIndicatorUIPosition(ScrollListHandTarget);
                            break;
                        }
                    }
                }
                break;
            case 211:
                // With time gates on, this points the hand at the complete-now button, locks taps
                // and swipes, and shows the armour text with its auto-hide cancelled so it stays
                // up, then moves to 212. With time gates off, the state stays 211 and this block
                // repeats each frame.
                ScrollListHandTarget = null;
                BaseController.ClearSLideAction();
                if (BaseController.GetTimeGatesEnabled())
                {
                    SendBaseTutorialEvent("clickCompleteNow1");
                    BaseController.SetIsTutorialSwipeLocked(true);
                    BaseController.SetIsTutorialTapLocked(true);
                    SetTutorialTextOnBarAndHideLater(Localizer.text("BASETUTORIAL_BUILDING_IMPROVES_ARMOR"));
                    StopHideText();
                    SetTutorialHandOffset(DefaultHandOffset);
                    SetHandToButton(TapCompleteNowButton);
                    AdvanceToNextState();
                }
                break;
            case 212:
                // Leaves 212 once time gates read disabled.
                if (!BaseController.GetTimeGatesEnabled())
                {
                    AdvanceToNextState();
                }
                break;
            case 213:
                // Deactivates every slot and parks the hidden hand at SlideMarker2.
                BaseController.DeactivateAllSlots();
                setHandIndicatorUIPosition(SlideMarker2.gameObject, true);
                AdvanceToNextState();
                break;
            case 214:
                // Cancels any pending hide and shows the info text without auto-hide. The state
                // then spends 4 seconds in 215 before the delayed advance reaches 216, which
                // passes straight on to 217.
                StopHideText();
                SetTutorialTextOnBar(Localizer.text("BASETUTORIAL_THIS_BUILDING_GIVES_YOU"));
                Invoke("AdvanceToNextState", 4.0f);
                AdvanceToNextState();
                break;
            case 215:
                // Building Info
                break;
            case 216:
                AdvanceToNextState();
                break;

            case 217:
                // Skips the crate building steps if that building is already in the base.
                foreach (BaseSlot NewSlot in BaseController.SlotList)
                {
                    if (NewSlot.BuildingType == BaseBuildingType.BUILDING_STANDARD_G)
                    {
                        CrateBuildingIsAlreadyInBase = true;
                        break;
                    }
                }

                // Follows the same flight pattern as 205 for the crate building, aimed at the
                // second configured slot. If a crate building already exists, the state jumps to
                // 230.
                if (!CrateBuildingIsAlreadyInBase)
                {
                    BaseController.TypeToLimitTap = BaseBuildingType.BUILDING_STANDARD_G;
                    handIndicator.gameObject.SetActive(false);
                    BaseController.SetIsTutorialSwipeLocked(true);
                    BaseBuildingPinchToZoomAndSlideToMove.MoveTutorialCameraToPosition(BaseController.SlotList[BaseBuildingConfig.Instance.TutorialSecondStandardSlotId].Position, 1.5f);
                    AdvanceToNextState();
                    Invoke("AdvanceToNextState", 1.5f);
                }
                else
                {
                    _tutorialState = 230;
                }
                break;
            case 218:
                // cut scene
                break;
            case 219:
                // The same slot-tap prompt as 207. tapTheBuildingSlot was already recorded there,
                // so the event is not sent a second time when both sections run.
                BaseBuildingPinchToZoomAndSlideToMove.ResetIsPanning();
                SendBaseTutorialEvent("tapTheBuildingSlot");
                SetTutorialHandOffset(DefaultHandOffset);
                setHandIndicatorUIPosition(SlideMarker0.gameObject);
                SetCurrentHandRootSpecialSlideAnimationActive(false);
                SetTutorialTextOnBarAndHideLater(Localizer.text("BASETUTORIAL_TAP_BUILDING_SLOT"));
                BaseController.SetIsTutorialSwipeLocked(true);
                BaseController.SetIsTutorialTapLocked(false);
                AdvanceToNextState();
                break;
            case 220:
                // tap on the standard slot again
                break;
            case 221:
                // The same as 209 for the crate building, moving on to 222.
                BaseController.TypeToLimitTap = BaseBuildingType.BUILDING_NONE;
                talkingPortraits.HideTalkingHead(0f);
                BaseController.SetIsTutorialSwipeLocked(false);
                handIndicator.gameObject.SetActive(false);
                BaseController.SetTutorialActiveBuilding(BaseBuildingType.BUILDING_STANDARD_G);
                BaseController.ShowBuildingsList();
                SendBaseTutorialEvent("clickBuildCrate");
                AdvanceToNextState();
                ScrollListHandTarget = null;
                break;
            case 222:
                // Mirrors 210, looking for the crate panel's build button.
                if (!BaseController.GetTimeGatesEnabled())
                {
                    BaseController.SetIsTutorialSwipeLocked(true);
                }

                if (ScrollListHandTarget == null)
                {
                    foreach (Transform child in BaseBuildingScrollistContent.transform)
                    {
                        if (child.gameObject.GetComponent<BaseBuildingPanel>().GetAssignedBuildingType() == BaseBuildingType.BUILDING_STANDARD_G)
                        {
                            ScrollListHandTarget = child.gameObject.GetComponent<BaseBuildingPanel>().BuildUpgradeButton.gameObject;
                            SetTutorialHandOffset(ButtonHandOffset);
                            setHandIndicatorUIPosition(ScrollListHandTarget);
                            break;
                        }
                    }
                }
                break;
            case 223:
                // The same as 211 with the crate text. clickCompleteNow1 is sent only once across
                // both sections.
                ScrollListHandTarget = null;
                BaseController.ClearSLideAction();
                if (BaseController.GetTimeGatesEnabled())
                {
                    SendBaseTutorialEvent("clickCompleteNow1");
                    BaseController.SetIsTutorialSwipeLocked(true);
                    BaseController.SetIsTutorialTapLocked(true);
                    SetTutorialTextOnBarAndHideLater(Localizer.text("BASE_BUILDING_CRATE_DESC"));
                    StopHideText();
                    SetTutorialHandOffset(DefaultHandOffset);
                    SetHandToButton(TapCompleteNowButton);
                    AdvanceToNextState();
                }
                break;
            case 224:
                if (!BaseController.GetTimeGatesEnabled())
                {
                    AdvanceToNextState();
                }
                break;
            case 225:
                BaseController.DeactivateAllSlots();
                setHandIndicatorUIPosition(SlideMarker2.gameObject, true);
                AdvanceToNextState();
                break;
            // States 226 to 229 each pass through in a single frame, so 230 starts four frames
            // after 225.
            case 226:
                AdvanceToNextState();
                break;
            case 227:
                AdvanceToNextState();
                break;
            case 228:
                AdvanceToNextState();
                break;
            case 229:
                AdvanceToNextState();
                break;
            case 230:
                // Flies the camera to the first slot holding BUILDING_STANDARD_B, waits 1.5
                // seconds in 231, and then arrives at 232.
                talkingPortraits.HideTalkingHead(0f);
                foreach (BaseSlot NewSlot in BaseController.SlotList)
                {
                    if (NewSlot.BuildingType == BaseBuildingType.BUILDING_STANDARD_B)
                    {
                        SlotBuildingIsAt = NewSlot.Id;
                        break;
                    }
                }

                BaseController.SetIsTutorialSwipeLocked(true);
                BaseBuildingPinchToZoomAndSlideToMove.MoveTutorialCameraToPosition(BaseController.SlotList[SlotBuildingIsAt].Position, 1.5f);
                AdvanceToNextState();
                Invoke("AdvanceToNextState", 1.5f);
                break;
            case 231:
                // Cutscene
                break;
            case 232:
                // Allows taps only on the BUILDING_STANDARD_B type and prompts for one. Nothing in
                // this class leaves 233, so the next state comes from a call to
                // AdvanceToNextState.
                BaseBuildingPinchToZoomAndSlideToMove.ResetIsPanning();
                BaseController.TypeToLimitTap = BaseBuildingType.BUILDING_STANDARD_B;
                SendBaseTutorialEvent("tapToSeeMoreInfo");
                SetTutorialHandOffset(DefaultHandOffset);
                setHandIndicatorUIPosition(SlideMarker0.gameObject);
                SetTutorialTextOnBarAndHideLater(Localizer.text("BASETUTORIAL_TAP_TO_SEE_MORE"));
                BaseController.SetIsTutorialSwipeLocked(true);
                BaseController.SetIsTutorialTapLocked(false);
                AdvanceToNextState();
                break;
            case 233:
                // tap on building.
                break;
            case 234:
                // Shows the crystals text with its auto-hide cancelled and points at the upgrade
                // panel's button. With time gates off, the x offset is mirrored and halved, so a
                // ButtonHandOffset of (80, 20, 0) becomes (-40, 20, 0).
                StopHideText();
                SendBaseTutorialEvent("clickUpgrade");
                SetTutorialTextOnBarAndHideLater(Localizer.text("BASETUTORIAL_THIS_GENERATES_CRYSTALS"));
                StopHideText();

                if (!BaseController.GetTimeGatesEnabled())
                {
                    Vector3 NewOffset = ButtonHandOffset;
                    NewOffset.x *= -0.5f;
                    SetTutorialHandOffset(NewOffset);
                }
                else
                {
                    SetTutorialHandOffset(ButtonHandOffset);
                }
                setHandIndicatorUIPosition(BuildingUpgradePanel.BuildUpgradeButton.gameObject);
                AdvanceToNextState();
                break;
            case 235:
                // Choose Upgrade
                break;
            case 236:
                // Points at the complete-now button and locks taps again. State 237 then waits
                // until time gates read disabled.
                SendBaseTutorialEvent("clickCompleteNow2");
                SetTutorialHandOffset(DefaultHandOffset);
                SetHandToButton(TapCompleteNowButton);
                talkingPortraits.HideTalkingHead(0f);
                SetTutorialTextOnBarAndHideLater(Localizer.text("BASETUTORIAL_CRYSTALS_ARE_NEEDED"));
                StopHideText();
                BaseController.SetIsTutorialTapLocked(true);
                AdvanceToNextState();
                break;
            case 237:
                if (!BaseController.GetTimeGatesEnabled())
                {
                    AdvanceToNextState();
                }
                break;
            case 238:
                // Lifts the tap type limit, deactivates the slots and parks the hidden hand before
                // the finale.
                BaseController.TypeToLimitTap = BaseBuildingType.BUILDING_NONE;
                BaseController.DeactivateAllSlots();
                setHandIndicatorUIPosition(SlideMarker2.gameObject, true);
                AdvanceToNextState();
                break;
            case 239:
                StopHideText();
                // Returns the camera to the base centre over 2 seconds, resets the slide position
                // and shows the completion screen for 4.5 seconds.
                BaseBuildingPinchToZoomAndSlideToMove.MoveTutorialCameraToPosition(BaseBuildingConfig.Instance.BaseCenter, 2f);
                BaseBuildingPinchToZoomAndSlideToMove.ResetCameraSlidePosition();
                TutorialCompleteScreenHandler.Show(4.5f);
                SetTutorialTextOnBarAndHideLater(Localizer.text("BASETUTORIAL_YOU_FINISHED_TUTORIAL"));
                AdvanceToNextState();
                break;
            case 240:
                // Unlock Base and delete UI and Tutorial
                SendBaseTutorialEvent("complete");
                // Releases all tutorial locks and turns the scroll list enable animation back on.
                // The timeline from here is 241 at once, UnlockBase at 6 seconds, 242 at 8
                // seconds, and destruction 5 seconds after that, 13 seconds in all.
                BaseController.ClearSLideAction();
                BaseController.SetIsTutorialTapLocked(false);
                BaseController.SetIsTutorialSwipeLocked(false);
                BaseBuildingScrollistRoot.GetComponent<BaseBuildingEnableAnimation>().enabled = true;
                AdvanceToNextState();
                Invoke("AdvanceToNextState", 8.0f);
                Invoke("UnlockBase", 6f);
                break;
            case 241:
                // Waiting for Unlock
                break;
            case 242:
                // Hides the tutorial bar and schedules destruction; 243 is the idle end state.
                hideTutorialBar(false);
                ShutMeDown();
                AdvanceToNextState();
                break;
            case 243:
                //Complete
                break;
        }
    }

    /// <summary>
    /// Runs by Invoke 6 seconds into state 240. It tells listeners the tutorial has finished,
    /// restores the exit button and unlocks the base.
    /// </summary>
    void UnlockBase()
    {
        if (OnBaseBuildingTutorialStateChanged != null)
        {
            OnBaseBuildingTutorialStateChanged(false);
        }
        BaseBuildingExitButton.SetActive(true);
        BaseController.UnlockBase();
    }

    void DestroyMe()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Destroys this object after 5 seconds, and OnDestroy then drops the slot-selection handler.
    /// </summary>
    public void ShutMeDown()
    {
        Invoke("DestroyMe", 5.0f);
    }

    void SetTutorialHandOffset(Vector3 Offset)
    {
        handIndicator.GetComponent<TutorialHandHandler>().handOffset = Offset;
    }

    public void SetTutorialHand(GameObject uiItem, bool hideHand = false)
    {
        setHandIndicatorUIPosition(uiItem, hideHand);
    }

    public int GetTutorialState()
    {
        return _tutorialState;
    }

    /// <summary>
    /// The only step that moves the state forward by one. Several Invoke calls refer to it by name
    /// as a string, so renaming it silently breaks those delayed advances, as it would for
    /// UnlockBase and DestroyMe.
    /// </summary>
    public void AdvanceToNextState()
    {
        _tutorialState++;
    }

    /// <summary>
    /// Slot-selection handler. Negative ids such as -1 are ignored; otherwise the slot's type is
    /// read from SlotList and passed on with the id.
    /// </summary>
    public void ActiveSlotHaveChanged(int Id)
    {
        if (Id > -1)
            SwitchStateOnSlotFound(BaseController.SlotList[Id].Type, Id);
    }

    /// <summary>
    /// Advances only while waiting in 208 or 220, and only for a TYPE_STANDARD slot. A configured
    /// slot id of -1 accepts any such slot; otherwise only the configured slot counts. Returns
    /// whether the state advanced.
    /// </summary>
    public bool SwitchStateOnSlotFound(BaseSlotType SlotType, int SlotId)
    {
        // With TutorialStandardSlotId 3, tapping standard slot 5 in state 208 returns false and
        // the state stays 208, while tapping slot 3 moves it to 209.
        if (_tutorialState == 208 && SlotType == BaseSlotType.TYPE_STANDARD)
        {
            if (BaseBuildingConfig.Instance.TutorialStandardSlotId == -1 || SlotId == BaseBuildingConfig.Instance.TutorialStandardSlotId)
            {
                AdvanceToNextState();
                return true;
            }
        }

        if (_tutorialState == 220 && SlotType == BaseSlotType.TYPE_STANDARD)
        {
            if (BaseBuildingConfig.Instance.TutorialSecondStandardSlotId == -1 || SlotId == BaseBuildingConfig.Instance.TutorialSecondStandardSlotId)
            {
                AdvanceToNextState();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Shows the welcome text, moves to the 202 wait at once, and moves on to 203 after 3.5
    /// seconds.
    /// </summary>
    void ShowWelcomeToBaseTutorial()
    {
        SetTutorialTextOnBar(Localizer.text("BASETUTORIAL_WELCOME"));
        AdvanceToNextState();
        Invoke("AdvanceToNextState", 3.5f);
    }

    void ShowHoldAndSwipe()
    {
        SetTutorialTextOnBar(Localizer.text("BASETUTORIAL_HOLD_AND_SWIPE"));
        AdvanceToNextState();
    }

    /// <summary>
    /// Places SlideMarker0 on the line from SlideMarker1 to SlideMarker2 at fraction Value, so 0.5
    /// puts it at the midpoint. It then zeroes the marker's local z and moves the hand there;
    /// iTween calls this on each update.
    /// </summary>
    void UpdateMarkerPosition(float Value)
    {
        SlideMarker0.transform.position = SlideMarker1.transform.position + (SlideMarker2.transform.position - SlideMarker1.transform.position) * Value;
        Vector3 HandPosition = SlideMarker0.transform.localPosition;
        HandPosition.z = 0.0f;
        SlideMarker0.transform.localPosition = HandPosition;
        setHandIndicatorUIPosition(SlideMarker0.gameObject);
    }

    /// <summary>
    /// Tweens a value from 0 to 1 over 2.35 seconds with sine easing and restarts each loop. The
    /// hand therefore slides from SlideMarker1 to SlideMarker2 again and again until
    /// HideSwipeAnimation stops it.
    /// </summary>
    void ShowSwipeAnimation()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 2.35f, "easetype", iTween.EaseType.easeInOutSine, "onupdate", "UpdateMarkerPosition", "looptype", iTween.LoopType.loop));
    }

    /// <summary>
    /// Stops every iTween on this object, returns SlideMarker0 to its local origin and moves the
    /// hand back to it.
    /// </summary>
    void HideSwipeAnimation()
    {
        iTween.Stop(gameObject);
        SlideMarker0.transform.localPosition = Vector3.zero;
        setHandIndicatorUIPosition(SlideMarker0.gameObject);
    }

    /// <summary>
    /// Waits the shared 3000 ms delay, then hides the talking head, passing 1.0.
    /// </summary>
    IEnumerator HideTextDelayed()
    {
        yield return CoroutineUtils.General.WaitFor3000Ms;
        talkingPortraits.HideTalkingHead(1.0f);
    }

    /// <summary>
    /// Cancels a pending hide so that the current text stays on screen.
    /// </summary>
    void StopHideText()
    {
        if (HideTextCoroutine != null)
        {
            StopCoroutine(HideTextCoroutine);
        }
    }

    /// <summary>
    /// Restarts the delayed hide, so only the timer for the most recent text is running.
    /// </summary>
    void HideText()
    {
        if (HideTextCoroutine != null)
        {
            StopCoroutine(HideTextCoroutine);
        }

        HideTextCoroutine = StartCoroutine(HideTextDelayed());
    }

    /// <summary>
    /// Shows the talking head and sets the text unless Text equals CurrentTutorialText.
    /// </summary>
    void SetTutorialTextOnBar(string Text, bool Animate = true)
    {
        if (!CurrentTutorialText.Equals(Text))
        {
            talkingPortraits.ShowTalkingHead();
            talkingPortraits.SetText(Text);
        }
    }

    /// <summary>
    /// Used wherever text should vanish after three seconds. Callers that follow it with
    /// StopHideText get the text shown without the timer.
    /// </summary>
    void SetTutorialTextOnBarAndHideLater(string TextToShow)
    {
        SetTutorialTextOnBar(TextToShow);
        HideText();
    }

    void TurnOffTalkingPortraits()
    {
        talkingPortraits.gameObject.SetActive(false);
    }

    /// <summary>
    /// Passes through to the base class's stopGame with 0, and Resume passes through to startGame.
    /// </summary>
    public void Stop()
    {
        stopGame(0.0f);
    }

    public void Resume()
    {
        startGame();
    }
    /// <summary>
    /// Prefixes the name with basetutorial., sends it along with the user attributes, and records
    /// it so that repeats are dropped. For example, clickCompleteNow1 from states 211 and 223 is
    /// sent only the first time.
    /// </summary>
    void SendBaseTutorialEvent(string EventPostFixName)
    {
        string FullEventName = "basetutorial." + EventPostFixName;

        if (!BaseTutorialSentEvents.Contains(FullEventName))
        {
            SWRVE.SendEvent(FullEventName, null);
            SWRVE.SendUserAttributes(false);
            BaseTutorialSentEvents.Add(FullEventName);
        }
    }

    /// <summary>
    /// Handles the first camera drag in the swipe lesson. It unsubscribes at once so later drags
    /// are ignored, stops the swipe animation, hides the hand and the talking head, and moves 204
    /// to 205 after 1.5 seconds.
    /// </summary>
    void CameraDragDetected()
    {
        BaseBuildingPinchToZoomAndSlideToMove.OnCameraDragAction -= CameraDragDetected;
        HideSwipeAnimation();
        handIndicator.SetActive(false);
        talkingPortraits.HideTalkingHead(0f);
        Invoke("AdvanceToNextState", 1.5f);
    }
}
