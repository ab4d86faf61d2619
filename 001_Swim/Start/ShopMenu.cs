// The main menu's shop as the start plays it. In Unity the main menu scene holds these objects and sets their
// fields; this class creates them and sets the fields the shop's code reads.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

public static class ShopMenu
{
    /// <summary>
    /// The shop panel (closed until the menu's shop button opens it) on the menu's canvas: a buy button for each
    /// gem pack, whose Purchaser buys its product and shows its store price, a restore button, a close button;
    /// and the shop's message popup. ShopManager is given the popup and the panel it opens when currency is short.
    /// </summary>
    public static void Create()
    {
        GameObject canvas = GameObject.Find("MenuCanvas");
        if (canvas == null)
        {
            canvas = new GameObject("MenuCanvas");
            canvas.AddComponent<RectTransform>();
            canvas.AddComponent<Canvas>();
        }

        GameObject panel = Child("ShopPanel", canvas);
        panel.SetActive(false);
        panel.AddComponent<RectTransform>();
        panel.AddComponent<MenuPanel>();
        foreach (Purchaser.ProductList pack in new[] { Purchaser.ProductList.SMALL_HC, Purchaser.ProductList.MEDIUM_HC, Purchaser.ProductList.LARGE_HC, Purchaser.ProductList.HUGE_HC, Purchaser.ProductList.COLLOSAL_HC })
        {
            // Inactive while its fields are set, as a loading scene wakes its objects: the purchaser reads its
            // package when it wakes.
            GameObject tile = Child(pack + "_Tile", panel);
            tile.SetActive(false);
            Button buy = UI<Button>("BuyButton", tile);
            Purchaser purchaser = buy.gameObject.AddComponent<Purchaser>();
            purchaser.Package = pack;
            purchaser.typeOfProduct = UnityEngine.Purchasing.ProductType.Consumable;
            typeof(Purchaser).GetField("priceText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(purchaser, UI<Text>("Price", buy.gameObject));
            buy.onClick.AddListener(purchaser.BuyProduct);
            tile.SetActive(true);
        }
        Button restore = UI<Button>("RestoreButton", panel);
        restore.onClick.AddListener(restore.gameObject.AddComponent<Purchaser>().RestorePurchases);
        UI<Button>("CloseButton", panel).onClick.AddListener(() => panel.SetActive(false));
        UI<Button>("ShopButton", canvas).onClick.AddListener(() => panel.SetActive(true));

        GameObject popupObject = Child("ShopPopup", canvas);
        popupObject.SetActive(false);
        PopupHandler popup = popupObject.AddComponent<PopupHandler>();
        popup.titleText = UI<Text>("Title", popupObject);
        popup.messageText = UI<Text>("Message", popupObject);
        Button first = UI<Button>("FirstButton", popupObject);
        first.onClick.AddListener(popup.FirstButtonPressed);
        popup.firstButtonText = UI<Text>("Text", first.gameObject);
        Button second = UI<Button>("SecondButton", popupObject);
        second.onClick.AddListener(popup.SecondButtonPressed);
        popup.secondButtonText = UI<Text>("Text", second.gameObject);

        ShopManager.Instance.Popup = popup;
        ShopManager.Instance.ShopPanel = panel;
    }
}
