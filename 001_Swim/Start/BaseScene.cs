// The "BaseBuilding" scene as the start plays it: the space base. In Unity the scene file holds these objects and
// sets their fields; this class creates them and sets the fields the base's code reads.
using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// Holds no state of its own. Create builds the whole base in one pass, and each private helper
/// returns the component it attaches so that Create can hand it to the controller, the tutorial or
/// the other panels.
/// </summary>
public static class BaseScene
{
    /// <summary>
    /// The base: its config (the shipped BaseBuildingConfig), the "BaseController" in game mode with its canvas,
    /// texts, cameras, building list, upgrade, max, repair and complete-now panels, popups, currencies panel, gem
    /// shop, crate crafting button and popup, the buttons and name typewriter that follow the selected slot, the
    /// first-visit tutorial and the back key.
    /// </summary>
    public static void Create()
    {
        // The copy is made before any base object exists, so it is already in the scene when the
        // controller first wakes at the end of Create. The returned copy is not stored here.
        Object.Instantiate(Resources.Load("Config/BaseBuildingConfig"));
        // A Pathfinder is created only when none is found, so a scene that already has one keeps
        // exactly one.
        if (Object.FindObjectOfType<Pathfinder>() == null)
        {
            new GameObject("Pathfinder").AddComponent<Pathfinder>();
        }

        GameObject go = new GameObject("BaseController");
        // Unity defers Awake and OnEnable on an inactive object's components until it is
        // activated. The controller therefore sleeps until the final line of Create, after every
        // field below has been set.
        go.SetActive(false);
        BaseController controller = go.AddComponent<BaseController>();
        // The mode is set while the controller is still asleep, so it is in place by the time the
        // controller's own startup code runs.
        controller.ControllerMode = BaseControllerMode.MODE_GAME;

        // The tutorial looks the level up by this name; the base holds no level of its own.
        new GameObject("LevelController");

        // Inactive until every field is set, as a loading scene wakes its objects.
        GameObject ui = new GameObject("MainCanvas");
        ui.SetActive(false);
        ui.AddComponent<RectTransform>();
        // MainCanvas and BaseCanvas are one Canvas, so anything the controller does to either acts
        // on the same object.
        Canvas canvas = ui.AddComponent<Canvas>();
        controller.MainCanvas = canvas;
        controller.BaseCanvas = canvas;
        // This must be set before the transport below reads ResourceAmountText's gameObject as its
        // fly target.
        controller.ResourceAmountText = UI<Text>("CrystalsAmount", ui);
        controller.CoinAmountText = UI<Text>("CoinsAmount", ui);
        controller.GemsAmountText = UI<Text>("GemsAmount", ui);
        controller.PlayerLevelText = UI<Text>("PlayerLevel", ui);

        // All four cameras are new root objects, not children of the canvas. The tutorial hand
        // camera gets no further setup here.
        controller.MainCamera = new GameObject("MainCamera").AddComponent<Camera>();
        controller.BaseCamera = new GameObject("BaseCamera").AddComponent<Camera>();
        controller.UiCamera = new GameObject("UiCamera").AddComponent<Camera>();
        controller.TutorialHandCamera = new GameObject("TutorialHandCamera").AddComponent<Camera>();
        BaseBuildingPinchToZoomAndSlideToMove zoom = new GameObject("CameraZoomAndSlide").AddComponent<BaseBuildingPinchToZoomAndSlideToMove>();
        zoom.BaseController = controller;
        zoom.MainCamera = controller.MainCamera;
        // Only the main and base cameras follow the pinch and slide. The UI and tutorial hand
        // cameras are left out, so the interface does not zoom with the base.
        zoom.CamerasToAffect = new[] { controller.MainCamera, controller.BaseCamera };
        // Unset in the scene: no slide bounds.
        zoom.SlideRangeX = new float[0];
        zoom.SlideRangeY = new float[0];
        // The zoom and the controller now hold each other, and the tutorial receives the same zoom
        // further down.
        controller.BaseBuildingPinchToZoomAndSlideToMove = zoom;

        GameObject transport = Child("ResourceTransport", ui);
        // The flying currency ends on the topbar crystals text. The transport's own Amount text is
        // a separate child.
        BaseBuildingFlyToTopbarHandler fly = transport.AddComponent<BaseBuildingFlyToTopbarHandler>();
        fly.ResourceAmountText = UI<Text>("Amount", transport);
        fly.CurrencyFlyTarget = controller.ResourceAmountText.gameObject;
        controller.ResourceTransportObject = transport;

        GameObject objective = Child("BaseBuildingObjectivePopup", ui);
        // The popup object is switched off before its component is added. The controller keeps the
        // GameObject rather than the popup component.
        objective.SetActive(false);
        BaseBuildingObjectivePopup objectivePopup = objective.AddComponent<BaseBuildingObjectivePopup>();
        objectivePopup.TitleText = UI<Text>("Title", objective);
        objectivePopup.ContentsText = UI<Text>("Contents", objective);
        controller.BaseBuildingObjectivePopup = objective;

        // Both effect handlers must exist before CreateGemsShop, which hands them to the exchange
        // tile and the free gems tile.
        controller.CrystalsCurrencyEffectsHandler = CreateCurrencyEffects("CrystalsEffects", ui);
        controller.GemsCurrencyEffectsHandler = CreateCurrencyEffects("GemsEffects", ui);
        controller.CurrenciesPanelCrystalsImage = UI<Image>("CrystalsImage", ui);
        controller.BaseBuildingPopup = CreatePopup<BaseBuildingPopupHandler>("BaseBuildingPopup", ui);
        // ResourcesInTheMiddle is looked up under the popup's own object, so it can only be built
        // after the popup line above.
        controller.BaseBuildingPopup.ResourcesInTheMiddle = Child("ResourcesInTheMiddle", controller.BaseBuildingPopup.gameObject);
        controller.BaseBuildingPopup.ResourcesInTheMiddleText = UI<Text>("Amount", controller.BaseBuildingPopup.ResourcesInTheMiddle);
        // This is the popup the exit button and the back key open. It uses the plain PopupHandler,
        // unlike the base popup above.
        controller.ExitToMenuPopupScreen = CreatePopup<PopupHandler>("ExitToMenuPopup", ui);

        // The tutorial first, as the panels and the buttons name it.
        GameObject tutorialObject = Child("InGameTutorial", ui);
        // Its own active flag stays off until the end of Create, where it is switched on just
        // before the canvas.
        tutorialObject.SetActive(false);
        BaseBuildingInGameTutorial tutorial = tutorialObject.AddComponent<BaseBuildingInGameTutorial>();
        controller.TutorialHandler = tutorial;

        // The building list: one tile per building the selected empty slot can take.
        GameObject list = Child("BuildingsScroll", ui);
        list.SetActive(false);
        // The ScrollRect is added alongside the handler on the same object, which is also the
        // object the tutorial receives as the list root.
        list.AddComponent<ScrollRect>();
        BaseBuildingBuildingScrollHandler listHandler = list.AddComponent<BaseBuildingBuildingScrollHandler>();
        listHandler.BaseController = controller;
        listHandler.TutorialHandler = tutorial;
        // Both tutorial fields get the same object, so whichever one the list's code reads, it
        // reaches the one tutorial.
        listHandler.BaseBuildingInGameTutorialRef = tutorial;
        listHandler.BuildingsScroll = list;
        listHandler.BuildingsContainer = Child("BuildingsContainer", list);
        listHandler.BuildingsContainerNoElementsText = UI<Text>("NoElements", list);
        listHandler.CloseButton = UI<Button>("CloseButton", list).gameObject;
        // The tile prefab; a tile's build button calls its BuildPressed.
        listHandler.BuildingsContainerElementPrefab = EngineHost.CreatePrefab("BuildingTile");
        // The panel is built onto the prefab itself, so every tile instantiated from it carries
        // its own panel with the same child layout.
        BaseBuildingPanel tile = CreateBuildingPanel(listHandler.BuildingsContainerElementPrefab);
        // Listeners added with AddListener live only on the object they were added to and are not
        // carried into copies. A persistent listener is stored with the prefab, so each
        // instantiated tile still calls its own BuildPressed.
        EngineHost.AddPersistentListener(tile.BuildUpgradeButton.onClick, tile.BuildPressed);
        // The Close button ends on the controller rather than on the list handler, so closing goes
        // through the same path as a tap outside the list.
        listHandler.CloseButton.GetComponent<Button>().onClick.AddListener(controller.HideBuildingListByClickingOutside);
        // The seven standard types, A to G, in this order.
        listHandler.BuildingsOrder = new System.Collections.Generic.List<BaseBuildingType>
        {
            BaseBuildingType.BUILDING_STANDARD_A, BaseBuildingType.BUILDING_STANDARD_B, BaseBuildingType.BUILDING_STANDARD_C,
            BaseBuildingType.BUILDING_STANDARD_D, BaseBuildingType.BUILDING_STANDARD_E, BaseBuildingType.BUILDING_STANDARD_F,
            BaseBuildingType.BUILDING_STANDARD_G
        };
        // The enable animation moves the container of tiles, not the list root it sits on.
        list.AddComponent<BaseBuildingEnableAnimation>().ObjectToAnimate = listHandler.BuildingsContainer;
        controller.BuildingsScroll = list;

        GameObject upgrade = Child("UpgradeBuildingPanel", ui);
        upgrade.SetActive(false);
        // Unlike the tile prefab, this panel is never copied, so plain AddListener calls below are
        // enough to wire its buttons.
        BaseBuildingPanel upgradePanel = CreateBuildingPanel(upgrade);
        upgrade.AddComponent<BaseBuildingUpgradePanelHandler>().BaseController = controller;
        upgradePanel.BuildUpgradeButton.onClick.AddListener(upgradePanel.UpgradePressed);
        upgradePanel.InstantUpgradeButton.onClick.AddListener(upgradePanel.InstantUpgradePressed);
        // The close button calls the controller's hide method rather than a method on the panel.
        upgradePanel.CloseButton.onClick.AddListener(controller.HideUpgradePanelByClickingOutside);
        controller.UpgradeBuildingPanel = upgrade;

        GameObject max = Child("MaxBuildingPanel", ui);
        max.SetActive(false);
        // Only the close button is wired here; the max panel's build and instant buttons get no
        // listener.
        CreateBuildingPanel(max).CloseButton.onClick.AddListener(controller.HideMaxPanel);
        max.AddComponent<BaseBuildingMaxLevelPanelHandler>().BaseController = controller;
        controller.MaxBuildingPanel = max;

        GameObject repair = Child("RepairBuildingPanel", ui);
        repair.SetActive(false);
        // The repair panel is not a BaseBuildingPanel. It has its own smaller set of fields: one
        // resource, one button and no time elements.
        BaseBuildingRepairPanel repairPanel = repair.AddComponent<BaseBuildingRepairPanel>();
        repairPanel.BaseController = controller;
        repairPanel.MainPanel = repair;
        repairPanel.BuildingIcon = UI<RawImage>("Icon", repair);
        repairPanel.BuildingName = UI<Text>("Name", repair);
        repairPanel.BuildingDescription = UI<Text>("Description", repair);
        repairPanel.UpgradeDescription = UI<Text>("UpgradeDescription", repair);
        repairPanel.Resource1Image = UI<Image>("CrystalsImage", repair);
        repairPanel.Resource1Amount = UI<Text>("CrystalsAmount", repair);
        repairPanel.BuildUpgradeButton = UI<Button>("RepairButton", repair);
        UI<Text>("Text", repairPanel.BuildUpgradeButton.gameObject);
        repairPanel.BuildUpgradeButton.onClick.AddListener(repairPanel.RepairPressed);
        // Closing goes to the repair panel's own hide method, not the controller's.
        UI<Button>("CloseButton", repair).onClick.AddListener(repairPanel.HideRepairSlotBuildingPanel);
        controller.RepairBuildingPanel = repair;

        GameObject inProgress = Child("UpgradeInProgressPanel", ui);
        inProgress.SetActive(false);
        // The same layout as the crate complete-now panel built in CreateCratePopup: icon, name,
        // main text, amount and a button that calls CompleteForHcButtonPressed.
        BaseBuildingCompleteNowPanel completeNow = inProgress.AddComponent<BaseBuildingCompleteNowPanel>();
        completeNow.BaseController = controller;
        completeNow.BuildingIcon = UI<RawImage>("Icon", inProgress);
        completeNow.BuildingName = UI<Text>("Name", inProgress);
        completeNow.MainText = UI<Text>("MainText", inProgress);
        completeNow.AmountText = UI<Text>("Amount", inProgress);
        completeNow.Button = UI<Button>("CompleteNowButton", inProgress);
        completeNow.ButtonText = UI<Text>("Text", completeNow.Button.gameObject);
        completeNow.Button.onClick.AddListener(completeNow.CompleteForHcButtonPressed);
        controller.UpgradeInProgressPanel = inProgress;

        // The currencies panel and the gem shop with its crystals-for-gems tile.
        GameObject currencies = Child("CurrenciesPanel", ui);
        currencies.AddComponent<CanvasGroup>();
        BaseBuildingCurrenciesPanelHandler currenciesHandler = currencies.AddComponent<BaseBuildingCurrenciesPanelHandler>();
        currenciesHandler.BaseBuildingInGameTutorialRef = tutorial;
        currenciesHandler.CrystalsButtonTapArea = UI<Button>("CrystalsTapArea", currencies).gameObject;
        // A tap on either topbar tap area opens the gem shop through the controller. The crystals
        // area uses the crystals entry point, the gems area the gems one.
        currenciesHandler.CrystalsButtonTapArea.GetComponent<Button>().onClick.AddListener(controller.ShowShopForCrystalsFromTopbar);
        currenciesHandler.GemsButtonTapArea = UI<Button>("GemsTapArea", currencies).gameObject;
        currenciesHandler.GemsButtonTapArea.GetComponent<Button>().onClick.AddListener(controller.ShowShopForGemsFromTopbar);
        controller.CurrenciesPanel = currencies;
        // This must come after the effect handlers at the top, which the shop's tiles read.
        controller.GemsShopPanel = CreateGemsShop(controller, ui);

        // The popup is built before the button, and the button opens it through the controller.
        controller.BaseBuildingCrateCraftingPopup = CreateCratePopup(controller, ui);
        // The base's crate crafting button (shown once the tutorial is seen, with the craft's state) and its hint.
        CrateCraftingButtonHandler crateButton = Child("CrateCrafting", ui).AddComponent<CrateCraftingButtonHandler>();
        crateButton.BaseControllerRef = controller;
        Button craft = UI<Button>("CrateCraftingButton", crateButton.gameObject);
        craft.onClick.AddListener(controller.OpenBaseBuildingCrateCraftingPopupFromButton);
        crateButton.CraftingButton = craft.gameObject;
        // The state text is a child of the button itself, so it shows and hides with the button.
        crateButton.CraftingStateTextRef = UI<Text>("State", craft.gameObject);
        controller.CrateCraftingButtonHint = Child("CrateCraftingHint", ui);
        UI<Text>("Text", controller.CrateCraftingButtonHint).gameObject.AddComponent<Typewriter>();

        // The set of buttons that follows the selected slot, and the building's name above it.
        GameObject buttons = Child("SlotButtons", ui);
        BaseBuildingButtonsHandler buttonsHandler = buttons.AddComponent<BaseBuildingButtonsHandler>();
        buttonsHandler.BaseController = controller;
        buttonsHandler.TutorialHandler = tutorial;
        // Each slot button is stored as its GameObject, so the click listener is reached again
        // through GetComponent<Button>.
        buttonsHandler.BButton = UI<Button>("BuildButton", buttons).gameObject;
        buttonsHandler.BButton.GetComponent<Button>().onClick.AddListener(controller.ShowBuildingsList);
        buttonsHandler.UButton = UI<Button>("UpgradeButton", buttons).gameObject;
        buttonsHandler.UButton.GetComponent<Button>().onClick.AddListener(controller.ShowUpgradePanel);
        buttonsHandler.CNButton = UI<Button>("CompleteNowButton", buttons).gameObject;
        UI<Text>("Price", buttonsHandler.CNButton);
        buttonsHandler.CNButton.GetComponent<Button>().onClick.AddListener(controller.CompleteBuildingNowFromButton);
        buttonsHandler.CButton = UI<Button>("CancelButton", buttons).gameObject;
        buttonsHandler.CButton.GetComponent<Button>().onClick.AddListener(controller.CancelBuilding);
        Button repairButton = UI<Button>("RepairButton", buttons);
        // This button is kept only in a local and in the handler added to
        // OnSlotIndexSelectedByPlayerChangedAction. With slot -1 (nothing selected), the && stops
        // before SlotList is indexed and the button hides. With slot 2 and SlotList[2].IsDisabled
        // true, it shows.
        repairButton.onClick.AddListener(repairPanel.ShowRepairSlotBuildingPanel);
        // Shown only on a disabled building, where the upgrade panel does not open.
        controller.OnSlotIndexSelectedByPlayerChangedAction += slot => repairButton.gameObject.SetActive(slot > -1 && controller.SlotList[slot].IsDisabled);

        // The name is a root object, not under the canvas. The typewriter under the canvas reaches
        // it only through BuildingTypewriter.
        GameObject nameObject = new GameObject("BuildingName");
        IngameTextHandler nameText = nameObject.AddComponent<IngameTextHandler>();
        nameText.textBase = UI<Text>("Text", nameObject);
        BaseBuildingNameTypewriterHandler typewriter = Child("BuildingNameTypewriter", ui).AddComponent<BaseBuildingNameTypewriterHandler>();
        typewriter.BaseController = controller;
        typewriter.BuildingTypewriter = nameText;

        // The tutorial's hand, portrait, bar and the objects it points at.
        tutorial.handIndicator = Child("HandIndicator", ui);
        TutorialHandHandler hand = tutorial.handIndicator.AddComponent<TutorialHandHandler>();
        // HandRoot is a child of the indicator, so it moves and hides with it.
        hand.handRoot = Child("HandRoot", tutorial.handIndicator);
        tutorial.talkingPortraits = Child("TalkingPortraits", ui).AddComponent<TalkingPortraitsHandler>();
        tutorial.talkingPortraits.TalkingHead = Child("TalkingHead", tutorial.talkingPortraits.gameObject);
        tutorial.talkingPortraits.SpeechText = UI<Text>("Speech", tutorial.talkingPortraits.gameObject);
        // The fade group sits on the portraits' own object, so fading it dims the head and the
        // speech text together.
        tutorial.talkingPortraits.FadeGroup = tutorial.talkingPortraits.gameObject.AddComponent<CanvasGroup>();
        tutorial.tutorialBar = Child("TutorialBar", ui);
        // The tutorial points at the very objects the buttons handler holds, so highlighting and
        // the real taps act on one button.
        tutorial.TapBuildButton = buttonsHandler.BButton;
        tutorial.TapCompleteNowButton = buttonsHandler.CNButton;
        tutorial.BaseBuildingPinchToZoomAndSlideToMove = zoom;
        tutorial.BaseBuildingScrollistRoot = list;
        tutorial.BaseBuildingScrollistContent = listHandler.BuildingsContainer;
        // This gives the tutorial the BaseBuildingPanel of the upgrade panel, not its GameObject
        // or its upgrade handler.
        tutorial.BuildingUpgradePanel = upgradePanel;
        GameObject complete = Child("TutorialCompleteScreen", ui);
        complete.SetActive(false);
        BaseBuildingTutorialCompleteScreenHandler completeScreen = complete.AddComponent<BaseBuildingTutorialCompleteScreenHandler>();
        // The screen keeps only its Elements child, so hiding the elements leaves any particles on
        // the screen's other children running.
        completeScreen.AllElementsButParticles = Child("Elements", complete);
        tutorial.TutorialCompleteScreenHandler = completeScreen;
        tutorial.SlideMarker0 = Child("SlideMarker0", ui).transform;
        tutorial.SlideMarker1 = Child("SlideMarker1", ui).transform;
        tutorial.SlideMarker2 = Child("SlideMarker2", ui).transform;
        tutorial.BaseBuildingExitButton = UI<Button>("ExitButton", ui).gameObject;
        // This opens ExitToMenuPopupScreen, built earlier with CreatePopup.
        tutorial.BaseBuildingExitButton.GetComponent<Button>().onClick.AddListener(controller.ShowExitToMenuPopup);

        // The building-upgrade offer's popup.
        controller.OfferPopup = CreateOfferPopup(ui);
        // The back key (Escape): the open panel's back action, else the exit popup.
        new GameObject("BackButton").AddComponent<BaseBuildingBackButtonHandler>();

        // The order is tutorial, then canvas, then controller. Switching on the canvas wakes the
        // components beneath it that are active, while the panels and popups switched off above
        // stay asleep until shown. The controller wakes last, after every UI component it reads.
        tutorialObject.SetActive(true);
        ui.SetActive(true);
        go.SetActive(true);
    }

    // The panel the list's tiles, the upgrade panel and the max panel share, with its texts and buttons.
    static BaseBuildingPanel CreateBuildingPanel(GameObject panelObject)
    {
        // Used on three objects: the tile prefab, the upgrade panel and the max panel. The caller
        // wires the buttons, because each of the three calls different methods.
        BaseBuildingPanel panel = panelObject.AddComponent<BaseBuildingPanel>();
        panel.MainPanel = panelObject;
        // TimeElements and RotatedBuilding are created first, because the time text and the
        // building holder are looked up beneath them.
        panel.TimeElements = Child("TimeElements", panelObject);
        panel.RotatedBuildingObject = Child("RotatedBuilding", panelObject);
        panel.BuildingHolder = Child("BuildingHolder", panel.RotatedBuildingObject);
        panel.BuildingIcon = UI<RawImage>("Icon", panelObject);
        panel.BuildingTime = UI<Text>("Time", panel.TimeElements);
        panel.BuildingName = UI<Text>("Name", panelObject);
        panel.BuildingDescription = UI<Text>("Description", panelObject);
        panel.UpgradeToLevelText = UI<Text>("UpgradeToLevel", panelObject);
        panel.UnlockAtLevelText = UI<Text>("UnlockAtLevel", panelObject);
        panel.UpgradeDescription = UI<Text>("UpgradeDescription", panelObject);
        panel.UpgradeToDescription = UI<Text>("UpgradeToDescription", panelObject);
        panel.Resource1Image = UI<Image>("CrystalsImage", panelObject);
        panel.Resource1Amount = UI<Text>("CrystalsAmount", panelObject);
        panel.Resource2Image = UI<Image>("CoinsImage", panelObject);
        panel.Resource2Amount = UI<Text>("CoinsAmount", panelObject);
        panel.GemsImage = UI<Image>("GemsImage", panelObject);
        panel.GemsAmount = UI<Text>("GemsAmount", panelObject);
        panel.BuildUpgradeButton = UI<Button>("BuildUpgradeButton", panelObject);
        // Each button's header is its own Text child, so the standard and instant buttons can be
        // labelled separately.
        panel.StandardUpgradeButtonTextHeader = UI<Text>("Text", panel.BuildUpgradeButton.gameObject);
        panel.InstantUpgradeButton = UI<Button>("InstantUpgradeButton", panelObject);
        panel.InstantUpgradeButtonTextHeader = UI<Text>("Text", panel.InstantUpgradeButton.gameObject);
        panel.CloseButton = UI<Button>("CloseButton", panelObject);
        panel.FakeButton = UI<Button>("FakeButton", panelObject);
        // The hint's text gets a Typewriter, as the crate crafting hint does in Create.
        panel.ButtonHint = Child("ButtonHint", panelObject);
        UI<Text>("Text", panel.ButtonHint).gameObject.AddComponent<Typewriter>();
        // Unset in the scene: empty.
        panel.RobotLevels2And3 = new GameObject[0];
        panel.ArmourLevels2And3 = new GameObject[0];
        return panel;
    }

    /// <summary>
    /// Called twice, for crystals and gems. Each call gives the named object four particle systems
    /// (gained, spent, not enough and fly end), each on its own child.
    /// </summary>
    static BaseCurrencyEffectsHandler CreateCurrencyEffects(string name, GameObject parent)
    {
        BaseCurrencyEffectsHandler effects = Child(name, parent).AddComponent<BaseCurrencyEffectsHandler>();
        effects.CurrencyGainedParticles = Child("Gained", effects.gameObject).AddComponent<ParticleSystem>();
        effects.CurrencySpentParticles = Child("Spent", effects.gameObject).AddComponent<ParticleSystem>();
        effects.NotEnoughCurrencyParticles = Child("NotEnough", effects.gameObject).AddComponent<ParticleSystem>();
        effects.CurrencyFlyEndSpecialParticles = Child("FlyEnd", effects.gameObject).AddComponent<ParticleSystem>();
        return effects;
    }

    /// <summary>
    /// The PopupHandler constraint is what lets the title, message and button fields below be set
    /// on any T. It is used with BaseBuildingPopupHandler and plain PopupHandler.
    /// </summary>
    static T CreatePopup<T>(string name, GameObject parent) where T : PopupHandler
    {
        GameObject popupObject = Child(name, parent);
        // The popup starts hidden, so its handler wakes only when something first shows it.
        popupObject.SetActive(false);
        T popup = popupObject.AddComponent<T>();
        popup.titleText = UI<Text>("Title", popupObject);
        popup.messageText = UI<Text>("Message", popupObject);
        Button first = UI<Button>("FirstButton", popupObject);
        first.onClick.AddListener(popup.FirstButtonPressed);
        popup.firstButtonText = UI<Text>("Text", first.gameObject);
        Button second = UI<Button>("SecondButton", popupObject);
        second.onClick.AddListener(popup.SecondButtonPressed);
        popup.secondButtonText = UI<Text>("Text", second.gameObject);
        return popup;
    }

    // The gem shop: its crystals section (a crystals-for-gems tile) and gems section.
    static GameObject CreateGemsShop(BaseController controller, GameObject parent)
    {
        GameObject shop = Child("GemsShopPanel", parent);
        shop.SetActive(false);
        BaseShpPanelSnapHandler snap = shop.AddComponent<BaseShpPanelSnapHandler>();
        snap.BaseController = controller;
        snap.scrollRect = UI<ScrollRect>("Scroll", shop);
        // The content and both section anchors are RectTransforms beneath the scroll. Crystals and
        // Gems are the two points the snap handler can scroll to.
        snap.contentPanel = Child("Content", snap.scrollRect.gameObject).AddComponent<RectTransform>();
        snap.CrystalsFirstElement = Child("Crystals", snap.contentPanel.gameObject).AddComponent<RectTransform>();
        snap.GemsFirstElement = Child("Gems", snap.contentPanel.gameObject).AddComponent<RectTransform>();
        snap.BlackBackgroundClickable = UI<Image>("Background", shop).gameObject;
        // A Button is added to the background image, so a tap anywhere outside the shop's content
        // hides the shop.
        snap.BlackBackgroundClickable.AddComponent<Button>().onClick.AddListener(controller.HideGemsShop);

        GameObject tileObject = Child("CrystalsForGemsTile", snap.CrystalsFirstElement.gameObject);
        BaseShopCrystalsForGemsTileHandler tile = tileObject.AddComponent<BaseShopCrystalsForGemsTileHandler>();
        // Resources.Load returns null when nothing is found at that path, and the tile would then
        // hold no ShopItem.
        tile.ShopItem = Resources.Load<ShopItem>("Config/Shop/BaseCrystalsForGems");
        tile.CrystalsText = UI<Text>("Crystals", tileObject);
        tile.GemsText = UI<Text>("Gems", tileObject);
        tile.NameText = UI<Text>("Name", tileObject);
        tile.BaseController = controller;
        tile.ShopSnapHandler = snap;
        // These are the same two handlers the controller holds, so the exchange plays the topbar's
        // gain and spend effects.
        tile.GemsCurrencyEffectsHandler = controller.GemsCurrencyEffectsHandler;
        tile.CrystalsCurrencyEffectsHandler = controller.CrystalsCurrencyEffectsHandler;
        tile.SwrvePurchaseItemName = "Base_GemsToCrystals";
        UI<Button>("ExchangeButton", tileObject).onClick.AddListener(tile.ExchangeCurrency);

        // The free gems tile: 5 gems free once an hour, else for a rewarded video.
        GameObject freeObject = Child("FreeGemsTile", snap.GemsFirstElement.gameObject);
        BaseBuildingShopRewardedVideoTileHandler free = freeObject.AddComponent<BaseBuildingShopRewardedVideoTileHandler>();
        free.TileFade = Child("Fade", freeObject);
        // The fade overlay starts off.
        free.TileFade.SetActive(false);
        free.AddCurrencyEffectsHandler = controller.GemsCurrencyEffectsHandler;
        free.IsFreeGems = true;
        free.currencyAmount = 5;
        free.FreeCurrencyInterval = 3600;
        UI<Button>("ClaimButton", freeObject).onClick.AddListener(free.ClaimButtonClicked);
        return shop;
    }

    // The crate crafting popup with its three slots (the CratePanelSlots of the remote config).
    static BaseBuildingCrateCraftingPopupHandler CreateCratePopup(BaseController controller, GameObject parent)
    {
        GameObject popupObject = Child("CrateCraftingPopup", parent);
        popupObject.SetActive(false);
        BaseBuildingCrateCraftingPopupHandler popup = popupObject.AddComponent<BaseBuildingCrateCraftingPopupHandler>();
        popup.BaseControllerRef = controller;
        UI<Button>("CloseButton", popupObject).onClick.AddListener(popup.Close);

        // The complete-now, details and opening panels are children of the canvas, not of the
        // popup. They stay siblings of it and are shared by all three slots.
        GameObject completeObject = Child("CrateCompleteNowPanel", parent);
        completeObject.SetActive(false);
        CrateCraftingCompleteNowPanel completeNow = completeObject.AddComponent<CrateCraftingCompleteNowPanel>();
        completeNow.BaseController = controller;
        completeNow.BaseBuildingCrateCraftingPopupHandlerRef = popup;
        completeNow.CrateIcon = UI<RawImage>("Icon", completeObject);
        completeNow.CrateName = UI<Text>("Name", completeObject);
        completeNow.MainText = UI<Text>("MainText", completeObject);
        completeNow.AmountText = UI<Text>("Amount", completeObject);
        completeNow.Button = UI<Button>("CompleteNowButton", completeObject);
        completeNow.ButtonText = UI<Text>("Text", completeNow.Button.gameObject);
        completeNow.Button.onClick.AddListener(completeNow.CompleteForHcButtonPressed);

        GameObject detailsObject = Child("ChestDetailsPanel", parent);
        detailsObject.SetActive(false);
        CrateCraftingChestDetailsPanelHandler details = detailsObject.AddComponent<CrateCraftingChestDetailsPanelHandler>();
        details.Chest3DImage = UI<RawImage>("Chest", detailsObject);
        details.HeaderText = UI<Text>("Header", detailsObject);
        // With this set, the details panel offers crafting for resources as well as the buy
        // button.
        details.ShowCraftForResourceButton = true;
        details.BuyButton = UI<Button>("BuyButton", detailsObject).gameObject;
        details.CraftingForResourceButtonWrapper = Child("CraftWrapper", detailsObject);
        details.CraftingForResourceButton = UI<Button>("CraftButton", details.CraftingForResourceButtonWrapper);
        details.CraftingTimeTextRef = UI<Text>("Time", detailsObject);
        details.ResourceCostTextRef = UI<Text>("Cost", detailsObject);
        details.CraftingForResourceButton.onClick.AddListener(details.StartCraftingClicked);
        details.ClaimButtonWrapper = Child("ClaimWrapper", detailsObject);
        UI<Button>("ClaimButton", details.ClaimButtonWrapper).onClick.AddListener(details.ClaimClicked);

        GameObject openingObject = Child("ChestOpeningPanel", parent);
        openingObject.SetActive(false);
        ChestOpeningPanelHandler opening = openingObject.AddComponent<ChestOpeningPanelHandler>();
        UI<Button>("ContinueButton", openingObject).onClick.AddListener(opening.ContinueClicked);

        // The array length and the loop bound are both 3. Slots get SlotId 0, 1 and 2 and the
        // names CrateSlot0 to CrateSlot2, with SlotId equal to the array index.
        popup.CrateSlots = new BaseBuildingCrateSlotHandler[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject slotObject = Child("CrateSlot" + i, popupObject);
            BaseBuildingCrateSlotHandler slot = slotObject.AddComponent<BaseBuildingCrateSlotHandler>();
            slot.BaseControllerRef = controller;
            slot.SlotId = i;
            slot.CraftButton = UI<Button>("CraftButton", slotObject);
            slot.CraftButton.onClick.AddListener(slot.StartCrafting);
            // The CanvasGroup is added onto the craft button's own object.
            slot.CraftButtonCanvasGroup = slot.CraftButton.gameObject.AddComponent<CanvasGroup>();
            slot.CraftNowSectionRef = Child("CraftNow", slotObject);
            // A slot starts with only its craft button showing; the craft-now section and the
            // claim button are hidden.
            slot.CraftNowSectionRef.SetActive(false);
            slot.CratfNowTimerImage = UI<Image>("Timer", slot.CraftNowSectionRef);
            slot.CratfNowTimerSecondsHandleImage = UI<Image>("SecondsHandle", slot.CraftNowSectionRef);
            slot.CraftNowSectionInstantCostTextRef = UI<Text>("InstantCost", slot.CraftNowSectionRef);
            Button craftNow = UI<Button>("CraftNowButton", slot.CraftNowSectionRef);
            craftNow.onClick.AddListener(slot.CraftNowClicked);
            slot.ClaimButton = UI<Button>("ClaimButton", slotObject).gameObject;
            slot.ClaimButton.SetActive(false);
            slot.ClaimButton.GetComponent<Button>().onClick.AddListener(slot.ClaimClicked);
            UI<Button>("InfoButton", slotObject).onClick.AddListener(slot.ShowChestInfoPanel);
            slot.NameTextRef = UI<Text>("Name", slotObject);
            slot.BuildCostTextRef = UI<Text>("Cost", slotObject);
            slot.BuildTimeTextRef = UI<Text>("Time", slotObject);
            slot.TimeLeftTextRef = UI<Text>("TimeLeft", slotObject);
            slot.ChestRenderTargetImageRef = UI<RawImage>("Chest", slotObject);
            // Each slot gets its own ChestCamera under its object, while the three slots share the
            // opening, complete-now and details panels set just below.
            slot.ChestCamera = Child("ChestCamera", slotObject).AddComponent<Camera>();
            slot.ChestOpeningPanel = opening;
            slot.BaseBuildingCrateCraftingPopupHandlerRef = popup;
            slot.CrateCraftingCompleteNowPanelRef = completeNow;
            slot.CrateCraftingChestDetailsPanelHandlerRef = details;
            popup.CrateSlots[i] = slot;
        }
        return popup;
    }

    // The offer popup: the offer's 3D model (shown by its own render rig), its header, and the buy button, whose
    // purchaser buys the offer's product and shows its price; a completed purchase reaches the popup.
    internal static ShopOfferPopupHandler CreateOfferPopup(GameObject parent)
    {
        GameObject popupObject = Child("OfferPopup", parent);
        popupObject.SetActive(false);
        ShopOfferPopupHandler popup = popupObject.AddComponent<ShopOfferPopupHandler>();
        popup.MainObject = popupObject;
        // The render rig is a root object, not a child of the popup, so it is not hidden when the
        // popup is hidden.
        popup.RenderedToTextureObjectHandler = new GameObject("OfferRenderRig").AddComponent<RenderedToTextureObjectHandler>();
        popup.Shop3DOfferUIHandler = Child("OfferTexts", popupObject).AddComponent<Shop3DOfferUIHandler>();
        popup.Shop3DOfferUIHandler.HeaderText = UI<Text>("Header", popup.Shop3DOfferUIHandler.gameObject);
        popup.LoadingIndicator = Child("LoadingIndicator", popupObject);
        Button buy = UI<Button>("BuyButton", popupObject);
        popup.BuyNowForText = UI<Text>("Text", buy.gameObject);
        // The Purchaser sits on the buy button itself.
        popup.ActivePurchaser = buy.gameObject.AddComponent<Purchaser>();
        buy.onClick.AddListener(popup.ButtonBuyClicked);
        // Two listeners sit on one click: the popup's ButtonBuyClicked is added first, then the
        // purchaser's BuyProduct.
        buy.onClick.AddListener(popup.ActivePurchaser.BuyProduct);
        // The lambda ignores the purchased product and only tells the popup that a purchase
        // completed.
        popup.ActivePurchaser.onPurchaseComplete.AddListener(product => popup.PurchaseCompleted());
        UI<Button>("CloseButton", popupObject).onClick.AddListener(popup.ClosePopup);
        return popup;
    }
}
