/*
 * Shows one live event's entrance fee and, when start is pressed, charges that fee in coins or
 * gems before asking the tile to play the event. Setup must run first, because it stores the event
 * and tile that startClicked later uses. While the popup is enabled, the Android back button just
 * hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveEventsEntrancePopupHandler : MonoBehaviour
{
   public Text Title;
   public Text entranceFeeValue;
   public Image entranceFeeCurrencyIcon;
   public Sprite currencyCoinIcon;
   public Sprite currencyGemIcon;

   private LiveEvent _liveEvent;
   private LiveEventsTileHandler _liveEventsTileHandler;

   /// <summary>
   /// The back action only deactivates the popup, and OnDisable clears it again, so every way of
   /// closing removes the handler.
   /// </summary>
   void OnEnable()
   {
      GameData.Instance.setAndroidBackButtonAction(() =>
      {
         gameObject.SetActive(false);
      });
   }

   private void OnDisable()
   {
      GameData.Instance.setAndroidBackButtonAction(null);
   }

   public void Setup(LiveEvent Event, LiveEventsTileHandler liveEventsTileHandler)
   {
      _liveEvent = Event;
      _liveEventsTileHandler = liveEventsTileHandler;

      Title.text = Localizer.text(_liveEvent.eventType);
      entranceFeeValue.text = _liveEvent.entranceFeeCost.ToString();
      // Any currency other than GEMS shows the coin icon.
      entranceFeeCurrencyIcon.sprite = _liveEvent.entranceFeeCurrency == GameCurrency.GEMS?currencyGemIcon:currencyCoinIcon;
   }

   public void startClicked()
   {
      StartLiveEventMode();
   }

   private void StartLiveEventMode()
   {
      // playLiveEvent starts no match while a transition runs or while offline with the retry popup shown: the fee
      // is not spent then (the popup's retry comes back here).
      CheckInternetConnection checkInternetConnection = FindObjectOfType<CheckInternetConnection>();
      if (TransitionManager.Instance.isTransitioning() || (!InternetConnectionManager.Instance.isConnected() && checkInternetConnection && checkInternetConnection.showPopup(startClicked)))
         return;
      // A fee of 0 or less skips charging, saving and the purchase report and goes straight to
      // play.
      if (_liveEvent.entranceFeeCost > 0)
      {
         if (_liveEvent.entranceFeeCurrency ==   GameCurrency.COINS)
         {
            if(GameData.Instance.getCoins() >= _liveEvent.entranceFeeCost)
               GameData.Instance.spendCoins(_liveEvent.entranceFeeCost);
            else
            {
               // The shortfall is passed on: a fee of 50 with 30 coins held reports 20 missing,
               // and the popup stays open because play is never reached.
               GameData.Instance.notEnoughCoinsForPurchase(_liveEvent.entranceFeeCost - GameData.Instance.getCoins());
               return;
            }
         }
         else if (_liveEvent.entranceFeeCurrency == GameCurrency.GEMS)
         {
            if (GameData.Instance.getGems() >= _liveEvent.entranceFeeCost)
               GameData.Instance.spendGems(_liveEvent.entranceFeeCost);
            else
            {
               GameData.Instance.notEnoughGemsForPurchase(_liveEvent.entranceFeeCost - GameData.Instance.getGems());
               return;
            }
         }
         // Saving and reporting happen only after the fee is spent; the report tags gem fees "HC"
         // and all other fees "SC".
         GameData.Instance.savePlayerData();
         SWRVE.SendPurchase("LiveEvent_EntranceFee", _liveEvent.entranceFeeCurrency == GameCurrency.GEMS ? "HC" : "SC", _liveEvent.entranceFeeCost, 1);
      }

      _liveEventsTileHandler.PlayLiveEvent();
      gameObject.SetActive(false);
   }
}
