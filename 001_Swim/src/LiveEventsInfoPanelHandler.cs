/*
 * Base info panel for a live event: SetEvent stores the event, owning panel, tile and chest, then
 * calls the overridable SetUpInfo that subclasses extend. While it is enabled, the Android back
 * button closes the panel. Closing also clears the owner's CurrentInfoPanel before the panel
 * destroys itself.
 */
using UnityEngine.UI;
using UnityEngine;

public class LiveEventsInfoPanelHandler : MonoBehaviour
{
    [Header("Text Elements Settings")]
    public Text PanelTitleText;
    public Text ModeRulesText;
    public Text TokensAmountText;
    public Text BonusAmountText;
    public GameObject TokensContainer;
    public LiveEventTokenHandler TokenPrefab;
    public RawImage ChestRenderTextureImage;

    protected LiveEvent _liveEvent;
    protected LiveEventsPanelHandler LiveEventsPanelHandlerReference;
    protected LiveEventsTileHandler LiveEventsTileHandlerReference;
    protected TokenCurrencyChest RewardChest;

    private int ChestIndex;

    public virtual void SetEvent(LiveEvent liveEvent, LiveEventsPanelHandler LiveEventsPanelHandler, LiveEventsTileHandler LiveEventsTileHandler, TokenCurrencyChest Chest, int ChestIdx)
    {
        _liveEvent = liveEvent;
        LiveEventsPanelHandlerReference = LiveEventsPanelHandler;
        LiveEventsTileHandlerReference = LiveEventsTileHandler;
        RewardChest = Chest;
        ChestIndex = ChestIdx;

        SetUpInfo();
    }

    private void CreateToken(PriceListIds TypeId, float FreqValue, float Sum, ref int PercentageSet)
    {
        // A frequency of zero or less creates no token.
        if (FreqValue > 0)
        {
            // Each share is rounded on its own, so the total can miss 100. With frequencies 1, 1
            // and 1, each rounds to 33; the running sum reaches 99 on the third token, and that
            // token shows 34.
            int Percentage = Mathf.RoundToInt(((FreqValue / Sum) * 100.0f));
            PercentageSet += Percentage;
            LiveEventTokenHandler ElementInstantiated = Instantiate(TokenPrefab, TokensContainer.transform, false);

            if(PercentageSet == 99)
            {
                Percentage += 1;
            }

            ElementInstantiated.SetUp(TypeId, Percentage);
        }
    }

    protected virtual void SetUpInfo()
    {
        PanelTitleText.text = string.Format(Localizer.text("LIVE_EVENTS_INFO_TITLE"), string.Empty);
    }

    void OnEnable()
    {
        GameData.Instance.setAndroidBackButtonAction(ClosePanel);
    }

    public virtual void ClosePanel()
    {
        GameData.Instance.setAndroidBackButtonAction(null);
        // Cleared so the owner's OnDisable does not try to destroy this panel a second time.
        LiveEventsPanelHandlerReference.CurrentInfoPanel = null;
        Destroy(gameObject);
    }

    public void SetRulesText(string NewRulesText)
    {
        ModeRulesText.text = NewRulesText;
    }
}
