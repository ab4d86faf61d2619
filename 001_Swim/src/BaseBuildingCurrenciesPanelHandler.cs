/*
 * Fades the currencies panel in or out over half a second by tweening its CanvasGroup alpha. It
 * also disables the crystals and gems tap areas while the tutorial reports a true state. Restore
 * and Hide stop any running tween first, so a new fade replaces one that is in progress.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class BaseBuildingCurrenciesPanelHandler : MonoBehaviour {

    public BaseBuildingInGameTutorial BaseBuildingInGameTutorialRef;

    public GameObject CrystalsButtonTapArea;
    public GameObject GemsButtonTapArea;

    private void Awake() {
        // Subscribed in Awake and removed in OnDestroy, so the tutorial reference must be assigned
        // before either runs.
        BaseBuildingInGameTutorialRef.OnBaseBuildingTutorialStateChanged += BaseBuildingTutorialStateChanged;
    }

    public void Restore() {
        iTween.Stop(gameObject);
        iTween.ValueTo(
            gameObject,
            iTween.Hash(
                "from", 0,
                "to", 1,
                "time", 0.5f,
                "onupdatetarget", gameObject,
                "onupdate", "CurrenciesPanelAlpha"));
    }

    public void Hide() {
        iTween.Stop(gameObject);
        iTween.ValueTo(
            gameObject,
            iTween.Hash(
                "from", 1,
                "to", 0,
                "time", 0.5f,
                "onupdatetarget", gameObject,
                "onupdate", "CurrenciesPanelAlpha"));
    }

    /// <summary>
    /// The tween calls this by name on every update with the current alpha, from 0 to 1.
    /// </summary>
    void CurrenciesPanelAlpha(float TweenValue) {
        GetComponent<CanvasGroup>().alpha = TweenValue;
    }

    private void BaseBuildingTutorialStateChanged(bool state) {
        CrystalsButtonTapArea.SetActive(!state);
        GemsButtonTapArea.SetActive(!state);
    }

    private void OnDestroy() {
        BaseBuildingInGameTutorialRef.OnBaseBuildingTutorialStateChanged -= BaseBuildingTutorialStateChanged;
    }
}
