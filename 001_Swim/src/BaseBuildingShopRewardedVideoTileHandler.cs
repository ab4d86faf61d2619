using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseBuildingShopRewardedVideoTileHandler : ShopRewardedVideoTileHandler {
    public BaseCurrencyEffectsHandler AddCurrencyEffectsHandler;
	
    public override void ClaimButtonClicked()
    {
        GameObject BaseControl = GameObject.Find("BaseController");
        BaseController BC = null;
        if (BaseControl != null)
        {
            BC = BaseControl.GetComponent<BaseController>();
        }

        if (this.TileFade.gameObject.activeSelf == false){
            if (Utils.getSystemTimestamp() > freeCurrencyClaimTimestamp + FreeCurrencyInterval)
            {
                if (this.IsFreeGems)
                {
                    if (BC != null)
                    {
                        BC.GemsAmountIncreesedFX();
                    }
                    GameData.Instance.addGems(this.currencyAmount, "Base", true);
                }
                else
                {
                    GameData.Instance.addCoins(this.currencyAmount, "Base", true);
                }
                if ((bool)(UnityEngine.Object)this.AddCurrencyEffectsHandler)
                    this.AddCurrencyEffectsHandler.CurrencyAmountIncreased();
                freeCurrencyClaimTimestamp = Utils.getSystemTimestamp();
                claimFreeRewardCount++;

                if (BC != null)
                {
                    BC.GemsAmountTextUpdate();
                }

                GameData.Instance.savePlayerData();
            }
            else if (freeCurrencyClaimTimestamp != rewardedVideoWatchTimestamp && AdvertisementManager.Instance.HasRewardedVideo())
            {
                SWRVE.EventBuilder eventBuilder = new SWRVE.EventBuilder();
                eventBuilder.AddParam("where", IsFreeGems ? "shopfreegems" : "shopfreecoins");
                SWRVE.SendEvent("ads.rewardedShow", eventBuilder);

                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("where", IsFreeGems ? "shopfreegems" : "shopfreecoins");
                VGAppsFlyer.AppsFlyerIntegration.TrackEvent("ad_reward", parameters);
                VGAppsFlyer.AppsFlyerIntegration.TrackEvent("ad_show", parameters);
                AdvertisementManager.Instance.ShowRewardedVideo(result =>
                {
                    SWRVE.EventBuilder eventBuilder2 = new SWRVE.EventBuilder();
                    eventBuilder2.AddParam("where", IsFreeGems ? "shopfreegems" : "shopfreecoins");
                    eventBuilder2.AddParam("rewarded", result ? 1 : 0);
                    SWRVE.SendEvent("ads.rewardedClose", eventBuilder2);

                    if (result)
                    {
                        if (this.IsFreeGems)
                        {
                            if (BC != null)
                            {
                                BC.GemsAmountIncreesedFX();
                            }
                            GameData.Instance.addGems(this.currencyAmount, "Base", true);
                        }
                        else
                        {
                            GameData.Instance.addCoins(this.currencyAmount, "Base", true);
                        }
                        if ((bool)(UnityEngine.Object)this.AddCurrencyEffectsHandler)
                            this.AddCurrencyEffectsHandler.CurrencyAmountIncreased();

                        freeCurrencyClaimTimestamp = Utils.getSystemTimestamp();
                        rewardedVideoWatchTimestamp = freeCurrencyClaimTimestamp;

                        if (BC != null)
                        {
                            BC.GemsAmountTextUpdate();
                        }

                        GameData.Instance.savePlayerData();
                    }
                });
            }
        }
    }
}
