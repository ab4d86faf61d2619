using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Persistent owner of the store: the purchase buttons register with it while enabled. The store
/// itself (products, prices, purchases) comes with the shop's own issue.
/// </summary>
public class ShopManager : MonoBehaviour
{
    private static ShopManager instance = null;

    public static ShopManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>The chest opening panel that rewards paid as chests are shown on, set by the scene.</summary>
    public ChestOpeningPanelHandler ChestOpeningPanel;

    /// <summary>Set while a purchase started from a store button is going on.</summary>
    public bool IsNormalPurchase;

    /// <summary>Set while purchases are being restored.</summary>
    public bool isRestore;

    /// <summary>Whether the store has finished initializing.</summary>
    public bool IsShopInitialized { get; private set; }

    private List<Purchaser> purchasers = new List<Purchaser>();

    private void Awake()
    {
        // The first instance wins and survives scene loads; any later copy destroys itself.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void AddPurchaserToList(Purchaser purchaser)
    {
        if (!purchasers.Contains(purchaser))
        {
            purchasers.Add(purchaser);
        }
    }

    public void RemovePurchaserFromList(Purchaser purchaser)
    {
        purchasers.Remove(purchaser);
    }

    public static string GetProductIdPrefix()
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public void ForceShopInitialize(bool force)
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public Product GetProduct(string productId)
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public void InitiatePurchaseOnShopManager(Product product)
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public void ShowNoInternetPopup()
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public void ShowPopupShopIsNotInitialized(Purchaser purchaser)
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public float GetAverageDollarPurchaseCost()
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public float GetLocalCurrencyToDollarConversionRate()
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }

    public float GetProductLocalizedPrice(string transactionIdSuffix)
    {
        throw new NotImplementedException("shop: comes with its own issue");
    }
}
