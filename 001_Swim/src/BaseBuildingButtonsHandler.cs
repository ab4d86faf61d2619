/*
 * Places and configures the per-slot action buttons whenever the base controller reports a
 * selection change, an active-slot change or a change in realtime-attack status. All three events
 * lead to one refresh. It moves this object under the selected slot, hides all four buttons, then
 * turns on only the ones that the slot's level, state, pause and tutorial progress allow. Empty
 * and built slots may open the building list or the upgrade or max panel instead of showing a
 * button. A level that isn't running hides every button at the end, and with no selection this
 * object and the upgrade panel are hidden.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class BaseBuildingButtonsHandler : MonoBehaviour {

    /// <summary>
    /// Must be assigned: Start subscribes to its events without a null check, and every refresh
    /// reads from it.
    /// </summary>
    public BaseController BaseController;
    public BaseBuildingInGameTutorial TutorialHandler;
    [HideInInspector]
    public LevelController LevelController;

    [Tooltip("Build Button")]
    public GameObject BButton;
    [Tooltip("Upgrade Button")]
    public GameObject UButton;
    [Tooltip("Complete Now for HC Button")]
    public GameObject CNButton;
    [Tooltip("Cancel Building Button")]
    public GameObject CButton;

    void Start() {
        BaseController.OnSlotIndexSelectedByPlayerChangedAction +=
            UpdateButtonsOnSlotIndexSelectedByPlayerChangedAction;
        BaseController.OnBaseIsUnderRealtimeAttackChangedAction +=
            UpdateButtonsOnBaseIsUnderRealtimeAttackChangedAction;
        // The active-slot event reuses the selection handler, which ignores its int argument
        // anyway.
        BaseController.OnActiveSlotHaveChangedAction +=
            UpdateButtonsOnSlotIndexSelectedByPlayerChangedAction;
        GameObject LC = GameObject.Find("LevelController");
        if (LC != null) {
            LevelController = LC.GetComponent<LevelController>();
        }
    }

    /// <summary>
    /// Removes the same three handlers that Start added, so the controller no longer calls into
    /// this destroyed object.
    /// </summary>
    public void OnDestroy() {
        if (BaseController != null) {
            BaseController.OnSlotIndexSelectedByPlayerChangedAction -=
                UpdateButtonsOnSlotIndexSelectedByPlayerChangedAction;
            BaseController.OnBaseIsUnderRealtimeAttackChangedAction -=
                UpdateButtonsOnBaseIsUnderRealtimeAttackChangedAction;
            BaseController.OnActiveSlotHaveChangedAction -=
                UpdateButtonsOnSlotIndexSelectedByPlayerChangedAction;
        }
    }

    /// <summary>
    /// Both event handlers discard their argument and re-read the whole state from the controller.
    /// </summary>
    void UpdateButtonsOnSlotIndexSelectedByPlayerChangedAction(int SlotIndexSelectedByPlayer) {
        UpdateButtons();
    }

    void UpdateButtonsOnBaseIsUnderRealtimeAttackChangedAction(bool BaseIsUnderRealtimeAttack) {
        UpdateButtons();
    }

    void UpdateButtons() {
        int SlotIndexSelectedByPlayer = BaseController.GetSlotIndexSelectedByPlayer();
        Boolean BaseIsUnderRealtimeAttack = BaseController.GetBaseIsUnderRealtimeAttack();
        // A negative index means nothing is selected and falls through to the else branch.
        if (SlotIndexSelectedByPlayer > -1) {
            BaseSlot TargetedSlot = BaseController.SlotList[SlotIndexSelectedByPlayer];

            Boolean PlayerIsFreezed = BaseController.GetPlayerIsFreezed();
            Boolean TurnOnSlotColliders = BaseController.GetTurnOnSlotColliders();

            gameObject.SetActive(true);
            // Reparenting and then zeroing localPosition puts the buttons at the selected slot's
            // origin.
            gameObject.transform.SetParent(TargetedSlot.Object.transform);
            gameObject.transform.localPosition = Vector3.zero;

            // Every button starts hidden, so each block below only has to turn on what applies.
            ButtonSetActive(BButton, false);
            ButtonSetActive(UButton, false);
            ButtonSetActive(CButton, false);
            ButtonSetActive(CNButton, false);


            // Empty slot (level 0) that isn't under construction, while base building isn't paused
            // (PauseStart of -1 is the unpaused value).
            if ((TargetedSlot.Level == 0)
                && (TargetedSlot.State != BaseSlotState.STATE_BUILDING)
                && (BaseController.PauseStart == -1)
                ) {

                if (!BaseController.GetBuildingListPanelIsActive()
                    && !BaseController.GetUpgradeInProgressPanelIsActive()) {

                    // Before the tutorial is seen, the build button shows only at four specific
                    // tutorial states and only if the player isn't frozen; after that the building
                    // list opens directly.
                    if (!BaseController.GetTutorialSeen()) {
                        if ((TutorialHandler.GetTutorialState() == 204)
                            || (TutorialHandler.GetTutorialState() == 205)
                            || (TutorialHandler.GetTutorialState() == 212)
                            || (TutorialHandler.GetTutorialState() == 213)
                            ) {

                            if (!PlayerIsFreezed) {
                                ButtonSetActive(BButton, true);
                            }
                        }
                    }
                    else {
                        if (!PlayerIsFreezed && !TurnOnSlotColliders) {
                            BaseController.ShowBuildingsList();
                        }
                    }
                }
                else {
                    ButtonSetActive(BButton, false);
                }
            }

            // A built slot that is within its max level, not paused, not under construction and
            // not disabled opens the upgrade panel below max or the max panel at max, unless one
            // of those panels is already up.
            if ((TargetedSlot.Level >= 1)
                && (TargetedSlot.Level <= TargetedSlot.MaxLevel)
                && (BaseController.PauseStart == -1)
                && (TargetedSlot.State != BaseSlotState.STATE_BUILDING)
                && (!TargetedSlot.IsDisabled)
                ) {

                if (!BaseController.GetUpgradeInProgressPanelIsActive()
                    && !BaseController.GetMaxPanelIsActive()) {

                    if (TargetedSlot.Level < TargetedSlot.MaxLevel) {
                        BaseController.ShowUpgradePanel();
                    }
                    else {
                        BaseController.ShowMaxPanel();
                    }
                }
                else {
                    ButtonSetActive(UButton, false);
                }
            }

            // During construction Complete Now is offered, and Cancel is added only once the
            // tutorial has been seen.
            if ((TargetedSlot.State == BaseSlotState.STATE_BUILDING)
                && (BaseController.PauseStart == -1)
                && !PlayerIsFreezed
                ) {

                ButtonSetActive(CNButton, true);

                if (BaseController.GetTutorialSeen()) {
                    ButtonSetActive(CButton, true);
                }

                if (CNButton != null) {
                    Text ChildText = CNButton.transform.GetComponentInChildren<Text>();
                    if (ChildText != null) {
                        BaseSlotActivityHandler TargetedSlotActivity = TargetedSlot.Object.gameObject.GetComponentInChildren<BaseSlotActivityHandler>();
                        if (TargetedSlotActivity != null) {
                            // The cast truncates the remaining seconds before pricing, so 12.9
                            // seconds is priced as 12.
                            int BuildTimeRemaining = (int)TargetedSlotActivity.GetBuildSecondsRemaining();
                            ChildText.text = BaseController.GetHCAmountFromSeconds(BuildTimeRemaining).ToString();
                        }
                        else {
                            // With no activity handler on the slot, the price text is blanked.
                            ChildText.text = string.Empty;
                        }
                    }
                }
            }

            // Runs last so that it overrides any button turned on above while the level isn't
            // running.
            if (LevelController != null && !LevelController.gameRunning) {
                ButtonSetActive(BButton, false);
                ButtonSetActive(UButton, false);
                ButtonSetActive(CButton, false);
                ButtonSetActive(CNButton, false);
            }
        }
        else {
            gameObject.SetActive(false);

            // hide panel with all parameters of the upgrade to its level
            BaseController.HideUpgradePanel();
        }
    }

    /// <summary>
    /// Skips button fields that were never assigned.
    /// </summary>
    void ButtonSetActive(GameObject Button, Boolean Active) {
        if (Button != null) {
            Button.SetActive(Active);
        }
    }
}
