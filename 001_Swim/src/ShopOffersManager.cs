/*
 * Builds and persists the ShopOffer instances shown in shop popups, as a singleton that survives
 * scene loads. Fixed offers from ShopOffersList are returned in a set order until each has been
 * seen or bought, as recorded in GameData. After that, special offers are drawn at random from
 * every coins, gems and chest combination, grouped into price tiers by total item value and
 * filtered by the player's average purchase cost. Custom offers fall back from fixed offers to
 * saved or generated card bundles and then to config-defined item sets. The chosen special offer
 * and card bundle are saved in GameData so they reappear until bought or expired, and
 * DiscardOldShopOffers rotates both on a timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShopOffersManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and cleared in OnDestroy; null before that Awake or after the
    /// singleton is destroyed.
    /// </summary>
    private static ShopOffersManager instance;
    public static ShopOffersManager Instance
    {
        get
        {
            return instance;
        }
    }

    [Header("Shop items")]
    [Space(4)]
    public List<ShopItem> CoinsItems;
    public List<ShopItem> GemsItems;
    public List<ShopItem> ChestsItems;

    [Header("Shop offers")]
    [Space(4)]
    public ShopOffer[] ShopOffersList;

    /// <summary>
    /// Created once in Awake; generating, saving and loading cards bundles are all delegated to it.
    /// </summary>
    private ShopCardsBundleOfferGenerator shopCardsBundleOfferGenerator;

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this;

            // Queue the object to stay alive when loading another scenes
            // Useful for globally used objects like player or music
            DontDestroyOnLoad(gameObject);

            for (int i = 0; i < ShopOffersList.Length; ++i)
            {
                // Store product ids and seen or bought records compare TransactionIdSuffix, so
                // each listed offer gets its enum name as suffix before any lookup.
                ShopOffersList[i].TransactionIdSuffix = ShopOffersList[i].ProductSuffix.ToString();
            }

            shopCardsBundleOfferGenerator = new ShopCardsBundleOfferGenerator();

            // Because this object outlives scene loads, the generator is refreshed on every
            // active-scene change.
            SceneManager.activeSceneChanged += (arg0, scene) => { shopCardsBundleOfferGenerator.UpdateVariables(); };
        }
        else
        {
            // Destroy if there is already an instance of this object on the scene
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The welcome offer (wel_off_1 or wel_off_3) of ShopOffersList whose store product the last
    /// purchase bought; null when the last purchase was no welcome offer.
    /// </summary>
    public ShopOffer GetWelcomeOffer()
    {
        UnityEngine.Purchasing.PurchaseEventArgs purchase = ShopManager.Instance.GetPurchaseArgs();
        // With no stored purchase the id stays null; prefix plus suffix concatenation never yields
        // null, so nothing matches and the result is null.
        string boughtProductId = purchase != null ? purchase.purchasedProduct.definition.id : null;
        return ShopOffersList.FirstOrDefault(x => (x.ProductSuffix == suffix.wel_off_1 || x.ProductSuffix == suffix.wel_off_3)
            && ShopManager.GetProductIdPrefix() + x.TransactionIdSuffix == boughtProductId);
    }

    public ShopOffer GenerateCardsBundleOffer()
    {
        return shopCardsBundleOfferGenerator.GenerateCardsBundleOffer();
    }

    /// <summary>
    /// Returns the first unseen and unbought fixed offer, else a valid saved cards bundle, else a
    /// newly generated bundle, else an offer built from the rotating config section.
    /// </summary>
    public ShopOffer GenerateCustomOffer()
    {
        List<string> seenSpecialOffers = GameData.Instance.GetSeenSpecialOfferIds();
        List<string> verifiedPurchasesIds = GameData.Instance.GetVerifiedPurchasesIds();
        List<string> restoredPurchasesIds = GameData.Instance.GetRestoredPurchasesIds();
        // Restored purchases are merged in, so a restored offer counts as bought and is skipped
        // like a verified one.
        verifiedPurchasesIds.AddRange(restoredPurchasesIds);

        // Fixed offers are tried in the order wel_off_3, cards_off_2, cards_off_3. First throws if
        // ShopOffersList has no entry with that suffix.
        if (!seenSpecialOffers.Contains(suffix.wel_off_3.ToString()) && !verifiedPurchasesIds.Contains(suffix.wel_off_3.ToString()))
        {
            return ShopOffersList.First(x => x.ProductSuffix == suffix.wel_off_3);
        }

        if (!seenSpecialOffers.Contains(suffix.cards_off_2.ToString()) && !verifiedPurchasesIds.Contains(suffix.cards_off_2.ToString()))
        {
            return ShopOffersList.First(x => x.ProductSuffix == suffix.cards_off_2);
        }

        if (!seenSpecialOffers.Contains(suffix.cards_off_3.ToString()) && !verifiedPurchasesIds.Contains(suffix.cards_off_3.ToString()))
        {
            return ShopOffersList.First(x => x.ProductSuffix == suffix.cards_off_3);
        }

        // A saved bundle is reused only when it has a suffix and at least three cards.
        if (!string.IsNullOrEmpty(GameData.Instance.SavedCardsBundleOfferIdSuffix) && GameData.Instance.SavedCardsBundleOfferCards != null && GameData.Instance.SavedCardsBundleOfferCards.Count >= 3)
        {
            // A saved offer holding one of these cards is dropped and a new one is generated
            string[] discardedCardNames = new string[] { "INCREASED_HEALTH", "FASTER_MOVEMENT", "DECREASE_ITEMS_COOLDOWN" };
            bool containsDiscardedCard = false;
            for (int i = 0; i < GameData.Instance.SavedCardsBundleOfferCards.Count; ++i)
            {
                // Only the text before the first space is compared, so an entry like
                // "FASTER_MOVEMENT 2" counts as that card.
                string cardName = GameData.Instance.SavedCardsBundleOfferCards[i].Split(' ')[0];
                if (discardedCardNames.Contains(cardName))
                {
                    containsDiscardedCard = true;
                    break;
                }
            }

            if (containsDiscardedCard)
            {
                // The cleared fields make the saved-bundle check fail, so the generation below
                // runs instead.
                GameData.Instance.SavedCardsBundleOfferName = string.Empty;
                GameData.Instance.SavedCardsBundleOfferIdSuffix = string.Empty;
                GameData.Instance.SavedCardsBundleOfferCards = new List<string>();
            }
            else
            {
                return LoadCardsBundleOffer();
            }
        }

        // A fresh bundle is saved at once so later calls can reload it through the branch above
        // instead of drawing a new one.
        ShopOffer generatedOffer = GenerateCardsBundleOffer();
        if (generatedOffer != null)
        {
            SaveCardsBundleOffer(generatedOffer);
            return generatedOffer;
        }

        // If no offer was generated - there are no free cards left or something failed - use current rotation

        // Generate a shop offer from config
        ShopOffer customOffer = new ShopOffer();

        // Config lists the rotating CustomShopOffer sections, and DisplayedCustomOfferIndex,
        // advanced by discardOldCustomOffer, picks one modulo the count. With index 5 and ["01",
        // "02"], 5 % 2 = 1 selects "02", read from section CustomShopOffer02.
        string[] displayedOffersIndexes = SWRVE.GetResourceAttributeArray<string>("CustomShopOffers", "DisplayedOffers", new string[] { "01" });
        string activeDisplayedOffer = displayedOffersIndexes[GameData.Instance.DisplayedCustomOfferIndex % displayedOffersIndexes.Length];

        // A missing or non-ShopItem asset loads as null through the as cast, leaving a null entry
        // in ShopItems.
        string shopItemsPath = "Config/ShopItems/"; // + ItemName from Swrve config
        string customOfferSectionName = "CustomShopOffer" + activeDisplayedOffer; // CustomShopOffer01

        // Get offer id
        customOffer.TransactionIdSuffix = SWRVE.GetResourceAttribute<string>(customOfferSectionName, "OfferId", suffix.spe_off_s.ToString());

        // Generate shop items
        customOffer.ShopItems = new List<ShopItem>
        {
            Resources.Load(shopItemsPath + SWRVE.GetResourceAttribute<string>(customOfferSectionName, "Item1", "CoinsL")) as ShopItem,
            Resources.Load(shopItemsPath + SWRVE.GetResourceAttribute<string>(customOfferSectionName, "Item2", "CoinsL")) as ShopItem,
            Resources.Load(shopItemsPath + SWRVE.GetResourceAttribute<string>(customOfferSectionName, "Item3", "CoinsL")) as ShopItem
        };

        // Set discount percentage based on item value in cents
        customOffer.DiscountPercentage = SWRVE.GetResourceAttribute<int>(customOfferSectionName, "DiscountPercentage", 50);

        customOffer.Name = "GALACTIC_OFFER";
        customOffer.Rendered3DPrefabName = "3dAchievementOffer";

        return customOffer;
    }

    /// <summary>
    /// Tries wel_off_1, ext_off_11, cards_off_01 and ext_off_4 in that order, then the persisted
    /// special offer, then a new random one. A fixed offer stays the answer until its suffix is
    /// seen or bought; discardOldSpecialOffer marks it seen once its day expires, moving on to the
    /// next.
    /// </summary>
    public ShopOffer GenerateSpecialOffer()
    {
        // Check if any welcome offer has not yet been seen or verified

        List<string> seenSpecialOffers = GameData.Instance.GetSeenSpecialOfferIds();
        List<string> verifiedPurchasesIds = GameData.Instance.GetVerifiedPurchasesIds();
        List<string> restoredPurchasesIds = GameData.Instance.GetRestoredPurchasesIds();
        verifiedPurchasesIds.AddRange(restoredPurchasesIds);

        if (!seenSpecialOffers.Contains(suffix.wel_off_1.ToString()) && !verifiedPurchasesIds.Contains(suffix.wel_off_1.ToString()))
        {
            return ShopOffersList.First(x => x.ProductSuffix == suffix.wel_off_1);
        }

        if (!seenSpecialOffers.Contains(suffix.ext_off_11.ToString()) && !verifiedPurchasesIds.Contains(suffix.ext_off_11.ToString()))
        {
            return ShopOffersList.First(x => x.ProductSuffix == suffix.ext_off_11);
        }

        // Check if any first cards bundle offer has not yet been seen or verified

        if (!seenSpecialOffers.Contains(suffix.cards_off_01.ToString()) && !verifiedPurchasesIds.Contains(suffix.cards_off_01.ToString()))
        {
            return ShopOffersList.First(x => x.ProductSuffix == suffix.cards_off_01);
        }

        // Check if any extended offer has not yet been seen or verified

        if (!seenSpecialOffers.Contains(suffix.ext_off_4.ToString()) && !verifiedPurchasesIds.Contains(suffix.ext_off_4.ToString()))
        {
            return ShopOffersList.First(x => x.ProductSuffix == suffix.ext_off_4);
        }

        // Check if there is a special offer in Game Data saved - no purchase operation finished
        if (GameData.Instance.SpecialOfferIdSuffix != null &&
            GameData.Instance.SpecialOfferIdSuffix != string.Empty &&
            GameData.Instance.SpecialOfferItems != null)
        {
            // A saved suffix means a special offer was drawn but not yet bought;
            // RemovePurhcasedDisplayedOffer empties it after a purchase or expiry.
            return LoadLastSpecialOffer();
        }

        // The cast truncates to whole cents; for example, 12.345 becomes 1234.
        int averagePurchaseCostCents = (int)(ShopManager.Instance.GetAverageDollarPurchaseCost() * 100);

        // Generate a special offer
        ShopOffer newRandomSpecialOffer = getRandomSpecialOffer(averagePurchaseCostCents);

        // The drawn offer is persisted by item asset names, which LoadLastSpecialOffer later loads
        // back from Config/ShopItems.
        List<string> itemsNames = new List<string>();

        foreach (ShopItem item in newRandomSpecialOffer.ShopItems)
        {
            itemsNames.Add(item.name);
        }

        newRandomSpecialOffer.Name = "SPECIAL_OFFER";

        GameData.Instance.SpecialOfferIdSuffix = newRandomSpecialOffer.TransactionIdSuffix;
        GameData.Instance.SpecialOfferItems = itemsNames;
        GameData.Instance.SpecialOfferName = newRandomSpecialOffer.Name;
        // Saved immediately, so the saved-offer branch above returns this same offer on later
        // calls.
        GameData.Instance.savePlayerData();

        return newRandomSpecialOffer;
    }

    /// <summary>
    /// Builds an offer wholly from the config section named by achievementOfferId, with the given
    /// defaults: spe_off_s, three CoinsL items, no prefab and 50 percent.
    /// </summary>
    public ShopOffer GenerateAchievementOffer(string achievementOfferId)
    {
        ShopOffer achievementOffer = new ShopOffer();

        string shopItemsPath = "Config/ShopItems/"; // + ItemName from Swrve config

        // Get offer id
        achievementOffer.TransactionIdSuffix = SWRVE.GetResourceAttribute<string>(
            achievementOfferId,
            "OfferId",
            suffix.spe_off_s.ToString());

        // Generate shop items
        achievementOffer.ShopItems = new List<ShopItem>
        {
            Resources.Load(shopItemsPath + SWRVE.GetResourceAttribute<string>(achievementOfferId, "Item1", "CoinsL")) as ShopItem,
            Resources.Load(shopItemsPath + SWRVE.GetResourceAttribute<string>(achievementOfferId, "Item2", "CoinsL")) as ShopItem,
            Resources.Load(shopItemsPath + SWRVE.GetResourceAttribute<string>(achievementOfferId, "Item3", "CoinsL")) as ShopItem
        };

        achievementOffer.Rendered3DPrefabName = SWRVE.GetResourceAttribute<string>(
            achievementOfferId,
            "Prefab3dName",
            string.Empty);

        // Set discount percentage based on item value in cents
        achievementOffer.DiscountPercentage = SWRVE.GetResourceAttribute<int>(
            achievementOfferId,
            "DiscountPercentage",
            50);

        // Set UI name
        // Get lockit text, try to localize it and add it as a parameter to offer name (e.g. asteroid arm)
        string lockitId = SWRVE.GetResourceAttribute<string>(achievementOfferId, "LockitId", "SPECIAL_OFFER");
        string lockitParameter = SWRVE.GetResourceAttribute<string>(achievementOfferId, "LockitParam", string.Empty);

        // The header text is localized, and when it holds a {0} placeholder the parameter is
        // inserted, first localized when LocalizeParam is set; without a placeholder the parameter
        // is ignored.
        bool shouldLocalizeParameter = SWRVE.GetResourceAttribute<bool>(achievementOfferId, "LocalizeParam", false);
        if (shouldLocalizeParameter)
        {
            lockitParameter = Localizer.text(lockitParameter);
        }

        string offerHeader = Localizer.text(lockitId);
        if (offerHeader.Contains("{0}"))
        {
            offerHeader = string.Format(offerHeader, lockitParameter);
        }

        achievementOffer.Name = offerHeader;

        // Set tracking id
        achievementOffer.AchievementOfferId = achievementOfferId;

        // PurchaseCompleted marks AchievementOfferId as seen alongside the transaction suffix.
        return achievementOffer;
    }

    /// <summary>
    /// Rebuilds the offer saved by GenerateSpecialOffer, restoring only the suffix, items and name.
    /// Enum.Parse throws if the saved suffix is not a suffix member name, and fewer than three
    /// saved item names throw on indexing.
    /// </summary>
    public ShopOffer LoadLastSpecialOffer()
    {
        ShopOffer newPurchaseOffer = new ShopOffer();

        string shopItemsPath = "Config/ShopItems/"; // + ItemName from Swrve config

        // Get offer id
        newPurchaseOffer.TransactionIdSuffix = GameData.Instance.SpecialOfferIdSuffix;
        newPurchaseOffer.ProductSuffix = (suffix)Enum.Parse(typeof(suffix), newPurchaseOffer.TransactionIdSuffix);

        // Generate shop items
        List<string> offerItemsNames = GameData.Instance.SpecialOfferItems;
        newPurchaseOffer.ShopItems = new List<ShopItem>
        {
            Resources.Load(shopItemsPath + offerItemsNames[0]) as ShopItem,
            Resources.Load(shopItemsPath + offerItemsNames[1]) as ShopItem,
            Resources.Load(shopItemsPath + offerItemsNames[2]) as ShopItem
        };

        newPurchaseOffer.Name = GameData.Instance.SpecialOfferName;

        return newPurchaseOffer;
    }

    /// <summary>
    /// Emptying the suffix makes GenerateSpecialOffer skip its saved-offer branch and draw a new
    /// offer.
    /// </summary>
    public void RemovePurhcasedDisplayedOffer()
    {
        GameData.Instance.SpecialOfferName = string.Empty;
        GameData.Instance.SpecialOfferIdSuffix = string.Empty;
        GameData.Instance.SpecialOfferItems = new List<string>();
    }

    /// <summary>
    /// Clearing only the suffix is enough for GenerateCustomOffer to treat the saved bundle as
    /// absent and generate a new one; the change is saved at once.
    /// </summary>
    public void ClearShopCardsOffer()
    {
        GameData.Instance.SavedCardsBundleOfferIdSuffix = string.Empty;
        GameData.Instance.savePlayerData();
    }

    public void SaveCardsBundleOffer(ShopOffer offerToSave)
    {
        shopCardsBundleOfferGenerator.SaveCardsBundleOffer(offerToSave);
    }

    public ShopOffer LoadCardsBundleOffer()
    {
        return shopCardsBundleOfferGenerator.LoadSavedCardsBundleOffer();
    }

    /// <summary>
    /// Gathers the offers of every tier allowed for the average cost, picks one with a time-seeded
    /// draw and records the average and index through SaveDisplayedSpecialOffer. Tiers and offers
    /// are rebuilt on every call.
    /// </summary>
    private ShopOffer getRandomSpecialOffer(int averagePurchaseCostCents)
    {                
        List<ShopSpecialOfferGroup> offerGroules = getSpecialOfferGroups();
        List<string> possibleOffersGroups = getPossibleOfferGroupsIds(averagePurchaseCostCents);

        List<ShopOffer> specialOffers = new List<ShopOffer>();
                
        for (int i = 0; i < possibleOffersGroups.Count; i++)
        {
            // Every id from getPossibleOfferGroupsIds is one of the six tiers built in
            // getSpecialOfferGroups, so First finds a match.
            ShopSpecialOfferGroup offerGroupWithPossibleOffer = offerGroules.First(x => x.TransactionIdSuffix == possibleOffersGroups[i]);
            specialOffers.AddRange(offerGroupWithPossibleOffer.AvailableSpecialOffers);
        }
                        
        ShopOffer randomSpecialOffer;

        // Initialize random numbers generator with a seed that is same for all clients
        int seed = (int)Utils.getSystemTimestamp();
        // InitState reseeds Unity's global generator, so later Random calls elsewhere continue
        // from this seed.
        UnityEngine.Random.InitState(seed);

        // Draw random number
        int randomIndex = UnityEngine.Random.Range(0, specialOffers.Count);

        // Return specialOffer according to random number
        randomSpecialOffer = specialOffers[randomIndex];

        // This overwrites the prefab name on the offer object stored in its tier.
        randomSpecialOffer.Rendered3DPrefabName = "3dAchievementOffer";

        // Save information about last displayed offer - it should reappear until player purchase it
        GameData.Instance.SaveDisplayedSpecialOffer(averagePurchaseCostCents, randomIndex);

        return randomSpecialOffer;
    }

    /// <summary>
    /// Maps the average cost to two adjacent tiers, taking the last entry whose threshold is at or
    /// below the cost. With default thresholds, 1200 cents skips 2999 and 1999 and stops at 999,
    /// giving spe_off_l and spe_off_xl; costs under 499 fall to spe_off_s and spe_off_m.
    /// </summary>
    private List<string> getPossibleOfferGroupsIds(int averagePurchaseCostCents)
    {
        rz<int, List<string>>[] averagePurchaseToTransactionIds = new rz<int, List<string>>[]
        {
            new rz<int, List<string>>(0, new List<string> { suffix.spe_off_s.ToString(), suffix.spe_off_m.ToString() }),
            new rz<int, List<string>>(SWRVE.GetPlatformSpecificResourceAttribute<int>("SpecialOffer", "AvgPurchaseThresholdCents1", 499), new List<string> { suffix.spe_off_m.ToString(), suffix.spe_off_l.ToString() }),
            new rz<int, List<string>>(SWRVE.GetPlatformSpecificResourceAttribute<int>("SpecialOffer", "AvgPurchaseThresholdCents2", 999), new List<string> { suffix.spe_off_l.ToString(), suffix.spe_off_xl.ToString() }),
            new rz<int, List<string>>(SWRVE.GetPlatformSpecificResourceAttribute<int>("SpecialOffer", "AvgPurchaseThresholdCents3", 1999), new List<string> { suffix.spe_off_xl.ToString(), suffix.spe_off_xxl.ToString() }),
            new rz<int, List<string>>(SWRVE.GetPlatformSpecificResourceAttribute<int>("SpecialOffer", "AvgPurchaseThresholdCents4", 2999), new List<string> { suffix.spe_off_xxl.ToString(), suffix.spe_off_xxxl.ToString() })
        };

        // Entry 0 is the fallback when no threshold matches, such as for a negative cost.
        rz<int, List<string>> threeBiggestOfferGroupIds = averagePurchaseToTransactionIds[0];
        for (int i = averagePurchaseToTransactionIds.Length - 1; i >= 0; i--)
        {
            if (averagePurchaseToTransactionIds[i].averagePurchase <= averagePurchaseCostCents)
            {
                threeBiggestOfferGroupIds = averagePurchaseToTransactionIds[i];
                break;
            }
        }

        return threeBiggestOfferGroupIds.possibleOffers;
    }

    /// <summary>
    /// Creates six tiers with minimum values in cents and puts each possible offer into the highest
    /// tier whose minimum its summed ValueInCents reaches, also giving it that tier's suffix.
    /// </summary>
    private List<ShopSpecialOfferGroup> getSpecialOfferGroups()
    {
        List<ShopSpecialOfferGroup> offerGroups = new List<ShopSpecialOfferGroup>()
        {
            new ShopSpecialOfferGroup()
            {
                TransactionIdSuffix = suffix.spe_off_s.ToString(),
                ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute<int>("SpecialOffer", "S_OfferThresholdCents", 600)
            },
            new ShopSpecialOfferGroup()
            {
                TransactionIdSuffix = suffix.spe_off_m.ToString(),
                ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute<int>("SpecialOffer", "M_OfferThresholdCents", 1000)
            },
            new ShopSpecialOfferGroup()
            {
                TransactionIdSuffix = suffix.spe_off_l.ToString(),
                ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute<int>("SpecialOffer", "L_OfferThresholdCents", 1700)
            },
            new ShopSpecialOfferGroup()
            {
                TransactionIdSuffix = suffix.spe_off_xl.ToString(),
                ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute<int>("SpecialOffer", "XL_OfferThresholdCents", 3200)
            },
            new ShopSpecialOfferGroup()
            {
                TransactionIdSuffix = suffix.spe_off_xxl.ToString(),
                ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute<int>("SpecialOffer", "XXL_OfferThresholdCents", 6000)
            },
            new ShopSpecialOfferGroup()
            {
                TransactionIdSuffix = suffix.spe_off_xxxl.ToString(),
                ThresholdValue = SWRVE.GetPlatformSpecificResourceAttribute<int>("SpecialOffer", "XXXL_OfferThresholdCents", 7600)
            }
        };

        List<ShopOffer> allPossibleSpecialOffers = getAllPossibleSpecialOffers();

        for(int i = 0; i < allPossibleSpecialOffers.Count; ++i)
        {
            int offerValue = allPossibleSpecialOffers[i].ShopItems.Sum(x => x.ValueInCents);
            // Scanning from the top tier down, the first threshold at or below the value wins:
            // with defaults, 1800 cents passes 7600, 6000 and 3200 and lands in spe_off_l at 1700.
            // Offers under 600 join no tier and keep an unset suffix and name.
            for(int j = offerGroups.Count - 1; j >= 0; --j)
            {
                if(offerGroups[j].ThresholdValue <= offerValue)
                {
                    offerGroups[j].AvailableSpecialOffers.Add(allPossibleSpecialOffers[i]);

                    // Assign transaction id and UI name for the offer
                    allPossibleSpecialOffers[i].TransactionIdSuffix = offerGroups[j].TransactionIdSuffix;
                    allPossibleSpecialOffers[i].Name = "SPECIAL_OFFER";

                    // Assign purchase source to all shop items in the offer
                    for (int itemIndex = 0; itemIndex < allPossibleSpecialOffers[i].ShopItems.Count; ++itemIndex)
                    {
                        // These flags are set on the ShopItem objects themselves, the same objects
                        // held in CoinsItems, GemsItems and ChestsItems, so they stay set wherever
                        // those items are used.
                        allPossibleSpecialOffers[i].ShopItems[itemIndex].PurchaseSource = "SpecialOffer";
                        allPossibleSpecialOffers[i].ShopItems[itemIndex].SendCurrencyGivenEvent = true;
                    }
                    break;
                }
            }
        }

        return offerGroups;
    }

    /// <summary>
    /// Forms one offer per combination of a coins, a gems and a chest item, always in that order.
    /// With 3 coins, 3 gems and 2 chest items this yields 3 × 3 × 2 = 18 offers; any empty list
    /// yields none.
    /// </summary>
    private List<ShopOffer> getAllPossibleSpecialOffers()
    {
        List<ShopOffer> offers = new List<ShopOffer>();

        for (int coinsItemId = 0; coinsItemId < CoinsItems.Count; ++coinsItemId)
        {
            for (int gemsItemId = 0; gemsItemId < GemsItems.Count; ++gemsItemId)
            {
                for (int chestItemId = 0; chestItemId < ChestsItems.Count; ++chestItemId)
                {
                    ShopOffer newOffer = new ShopOffer();

                    newOffer.ShopItems.Add(CoinsItems[coinsItemId]);
                    newOffer.ShopItems.Add(GemsItems[gemsItemId]);
                    newOffer.ShopItems.Add(ChestsItems[chestItemId]);

                    offers.Add(newOffer);
                }
            }
        }

        return offers;
    }
    
    /// <summary>
    /// Compares the items' dollar value, converted with ShopManager's rate, to the store's
    /// localized price. Items worth 2000 cents make 20 dollars; at rate 0.5 that is 40 local units,
    /// and a price of 10 gives 1 - 10/40 = 0.75, floored to "75%". A price above the value gives a
    /// negative percentage.
    /// </summary>
    public string GetOfferPercentageDiscount(ShopOffer shopOffer)
    {
        float offerValueInDolars = (shopOffer.ShopItems.Sum(x => x.ValueInCents) / 100f);
        float offerValueInLocalCurrency = offerValueInDolars / ShopManager.Instance.GetLocalCurrencyToDollarConversionRate();
        
        // Calculate discount
        float offerValueInUserCurrency = ShopManager.Instance.GetProductLocalizedPrice(shopOffer.TransactionIdSuffix);
        float percentageDiscount = 1f - (offerValueInUserCurrency / offerValueInLocalCurrency);

        percentageDiscount *= 100;
        percentageDiscount = Mathf.Floor(percentageDiscount);
    
        return percentageDiscount + "%";
    }

    /// <summary>
    /// True when at least one item is non-consumable; an empty item list gives false.
    /// </summary>
    public bool IsOfferNonConsumable(ShopOffer shopOffer)
    {
        return shopOffer.ShopItems.Find(x => x.IsNonConsumable) != null;
    }

    /// <summary>
    /// The custom offer runs first, then the special offer; each also generates the current offer,
    /// which may draw and save a new special offer or bundle.
    /// </summary>
    public void DiscardOldShopOffers()
    {
        discardOldCustomOffer();
        discardOldSpecialOffer();
    }

    private void discardOldSpecialOffer()
    {
        // A zero timestamp means none was set yet, so the expiry window starts now.
        if (GameData.Instance.SpecialOfferTimestamp == 0)
        {
            GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp();
        }

        ShopOffer specialOffer = instance.GenerateSpecialOffer();

        long elapsedTimeSinceGeneratingSpecialOffer = Utils.getSystemTimestamp() - GameData.Instance.SpecialOfferTimestamp;
        
        // After offer expiration we generate new one
        long offerExpirationTimeSeconds = new TimeSpan(1, 0, 0, 0).Ticks / TimeSpan.TicksPerSecond;
        
        long timeRemainingSeconds = offerExpirationTimeSeconds - elapsedTimeSinceGeneratingSpecialOffer; 
        if (timeRemainingSeconds <= 0)
        {
            // Negative values
            long currentOvertime = (Utils.getSystemTimestamp() - GameData.Instance.SpecialOfferTimestamp) % offerExpirationTimeSeconds;

            GameData.Instance.SpecialOfferTimestamp = Utils.getSystemTimestamp() - currentOvertime;
            // Marking the expired offer as seen moves GenerateSpecialOffer past a fixed offer, and
            // clearing the saved one forces a fresh random draw next time.
            GameData.Instance.AddSeenSpecialOfferId(specialOffer.TransactionIdSuffix);
            instance.RemovePurhcasedDisplayedOffer();
        }
    }

    private void discardOldCustomOffer()
    {
        if (GameData.Instance.CustomOfferTimestamp == 0)
        {
            GameData.Instance.CustomOfferTimestamp = Utils.getSystemTimestamp();
        }

        ShopOffer customOffer = instance.GenerateCustomOffer();

        long timeElapsedSinceOfferGenerated = Utils.getSystemTimestamp() - GameData.Instance.CustomOfferTimestamp;
        // The period comes from config and defaults to one day, 86400 seconds.
        long offerExpirationTimeSeconds = SWRVE.GetResourceAttribute<int>("CustomShopOffers", "OfferTimeSeconds", (int)new TimeSpan(1, 0, 0, 0).TotalSeconds);
        long timeRemainingSeconds  = offerExpirationTimeSeconds - timeElapsedSinceOfferGenerated;
        if (timeRemainingSeconds <= 0)
        {
            // Negative values
            long currentOvertime = (Utils.getSystemTimestamp() - GameData.Instance.CustomOfferTimestamp) % offerExpirationTimeSeconds;

            GameData.Instance.CustomOfferTimestamp = Utils.getSystemTimestamp() - currentOvertime;
            GameData.Instance.AddSeenSpecialOfferId(customOffer.TransactionIdSuffix);

            //Manage offers cards relocation
            GameData.Instance.DisplayedCustomOfferIndex++;
            // Advancing the index moves GenerateCustomOffer to the next configured section, and
            // clearing the bundle makes it generate a new one.
            instance.ClearShopCardsOffer();
        }
    }

    protected virtual void OnDestroy()
    {
        // Allow to destroy instance of this object when we change or run the game
        if (instance == this)
        {
            // Only the registered singleton clears the field, so destroying a duplicate in Awake
            // leaves the live instance set.
            instance = null;
        }
    }
}

[Serializable]
public class FreeCoinsRewardScalling
{
    public int PioneerLevel;
    public int CoinsAmount;
}
