// The main menu's galaxy map and trophy room as the start plays them. In Unity the main menu scene holds these
// objects and sets their fields; this class creates them and sets the fields the map's and the room's code reads.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

public static class GalaxyMenu
{
    /// <summary>Planet slots of a chapter page: the longest chapter has 8 missions.</summary>
    public const int PlanetSlots = 8;

    /// <summary>
    /// The galaxy map ("GalaxyMapPanel", closed until "GalaxyMapButton" opens it) and the trophy room
    /// ("TrophyRoomPanel", closed until "TrophyRoomButton" opens it), each with the objects its code reads.
    /// </summary>
    public static void Create()
    {
        GameObject canvas = new GameObject("GalaxyMenuCanvas");
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();

        GalaxyMapPanel map = CreateGalaxyMap(canvas);
        UI<Button>("GalaxyMapButton", canvas).onClick.AddListener(() => map.gameObject.SetActive(true));
        TrophyRoomPanelHandler room = CreateTrophyRoom(canvas);
        UI<Button>("TrophyRoomButton", canvas).onClick.AddListener(() => room.gameObject.SetActive(true));
    }

    /// <summary>
    /// The map: chapter header, the chapters' scroll view (planet slots whose taps select the planet, previous and
    /// next buttons, the locked-chapter info), navigation dots, the planet details popup (stars, hint preview,
    /// play and close buttons), the next-planet hint, the ship, the links, the background and the next locked
    /// chapter's counter.
    /// </summary>
    static GalaxyMapPanel CreateGalaxyMap(GameObject canvas)
    {
        GameObject panelObject = Child("GalaxyMapPanel", canvas);
        panelObject.SetActive(false);
        panelObject.AddComponent<RectTransform>();
        GalaxyMapPanel map = panelObject.AddComponent<GalaxyMapPanel>();
        map.ChapterHeaderText = UI<Text>("ChapterHeader", panelObject);

        ChaptersScrollView scroll = UI<ChaptersScrollView>("ChaptersScrollView", panelObject);
        scroll.MapElementsOffset = new Vector2(0f, -200f);
        scroll.MapSize = new Vector2(1080f, 1400f);
        scroll.PlanetSlots = new List<Transform>();
        scroll.DetailObjects = new List<GameObject>();
        for (int i = 0; i < PlanetSlots; i++)
        {
            Button planet = UI<Button>("Planet" + (i + 1), scroll.gameObject);
            // No slot at the map's origin: the ship reads a zero position as no planet.
            planet.transform.localPosition = new Vector3(120f * (i + 1), 150f * (i % 2), 0f);
            int slotIndex = i;
            planet.onClick.AddListener(() => scroll.SelectPlanet(slotIndex));
            scroll.PlanetSlots.Add(planet.transform);
        }
        UI<Button>("PreviousChapterButton", panelObject).onClick.AddListener(scroll.PreviousChapter);
        UI<Button>("NextChapterButton", panelObject).onClick.AddListener(scroll.NextChapter);
        GameObject lockedObject = Child("LockedChapterInfo", scroll.gameObject);
        LockedChapterInfo locked = lockedObject.AddComponent<LockedChapterInfo>();
        locked.LockedDescriptionText = UI<Text>("Description", lockedObject);
        locked.LockedStarsParent = Child("Stars", lockedObject);
        locked.LockedNeededStarsText = UI<Text>("Amount", locked.LockedStarsParent);
        scroll.LockedChapterInfo = locked;
        scroll.DetailObjects.Add(lockedObject);
        map.ChaptersScrollView = scroll;

        ChaptersNavigationDots dots = UI<ChaptersNavigationDots>("NavigationDots", panelObject);
        dots.Dots = new List<NavigationDot>();
        for (int i = 0; i < 5; i++)
        {
            NavigationDot dot = UI<NavigationDot>("Dot" + (i + 1), dots.gameObject);
            dot.CircleIcon = dot.gameObject.AddComponent<Image>();
            dots.Dots.Add(dot);
        }
        map.NavigationDots = dots;

        map.PlanetDetailsPopup = CreatePlanetDetailsPopup(panelObject);

        GameObject hintObject = Child("NextPlanetToPlayHint", panelObject);
        hintObject.SetActive(false);
        NextPlanetToPlayHint hint = hintObject.AddComponent<NextPlanetToPlayHint>();
        hint.HintText = UI<Text>("Text", hintObject);
        map.NextPlanetToPlayHint = hint;

        GameObject shipObject = Child("GalaxySpaceship", scroll.gameObject);
        shipObject.SetActive(false);
        GalaxySpaceshipUIHandler ship = shipObject.AddComponent<GalaxySpaceshipUIHandler>();
        ship.RotationArm = Child("RotationArm", shipObject).transform;
        ship.ShipContainer = Child("ShipContainer", ship.RotationArm.gameObject).transform;
        shipObject.SetActive(true);
        map.GalaxySpaceship = ship;

        ChaptersLinksUIHandler links = UI<ChaptersLinksUIHandler>("ChaptersLinks", panelObject);
        links.Links = new List<RectTransform>();
        for (int i = 0; i < PlanetSlots - 1; i++)
        {
            GameObject link = Child("Link" + (i + 1), links.gameObject);
            links.Links.Add(link.AddComponent<RectTransform>());
        }
        map.ChaptersLinks = links;

        GalaxyBackground background = Child("GalaxyBackground", panelObject).AddComponent<GalaxyBackground>();
        background.MeshRendererBack = Child("Back", background.gameObject).AddComponent<MeshRenderer>();
        background.MeshRendererFront = Child("Front", background.gameObject).AddComponent<MeshRenderer>();
        // The renderers' materials as the scene sets them; each chapter's backdrop replaces them.
        background.MeshRendererBack.material = new Material();
        background.MeshRendererFront.material = new Material();
        map.GalaxyBackground = background;

        GameObject nextLockedObject = Child("NextLockedChapter", panelObject);
        nextLockedObject.SetActive(false);
        NextLockedChapterUIHandler nextLocked = nextLockedObject.AddComponent<NextLockedChapterUIHandler>();
        nextLocked.ChapterLockedText = UI<Text>("Chapter", nextLockedObject);
        nextLocked.StarsAmountText = UI<Text>("Stars", nextLockedObject);
        nextLockedObject.SetActive(true);
        return map;
    }

    /// <summary>
    /// The planet's card: name, number, boss, three stars, the hint preview (one model per hint id of the
    /// campaign and per enemy kind, named after it), and the play and close buttons.
    /// </summary>
    static PlanetDetailsPopup CreatePlanetDetailsPopup(GameObject panel)
    {
        GameObject popupObject = Child("PlanetDetailsPopup", panel);
        popupObject.SetActive(false);
        popupObject.AddComponent<RectTransform>();
        PlanetDetailsPopup popup = popupObject.AddComponent<PlanetDetailsPopup>();
        popup.PlanetNameText = UI<Text>("PlanetName", popupObject);
        popup.MissionNumberText = UI<Text>("MissionNumber", popupObject);
        popup.BossWrapper = Child("Boss", popupObject);
        popup.BossNameText = UI<Text>("Name", popup.BossWrapper);
        popup.Stars = new List<MissionStarUIHandler>();
        for (int i = 0; i < 3; i++)
        {
            MissionStarUIHandler star = UI<MissionStarUIHandler>("Star" + (i + 1), popupObject);
            star.StarIndex = i;
            star.StarConditionText = UI<Text>("Condition", star.gameObject);
            star.CompletedStar = Child("Completed", star.gameObject);
            star.EmptyStar = Child("Empty", star.gameObject);
            popup.Stars.Add(star);
        }
        Hints3DPreview preview = Child("HintsPreview", popupObject).AddComponent<Hints3DPreview>();
        preview.ObjectsParent = Child("Objects", preview.gameObject).transform;
        foreach (string hintId in GameData.Instance.getCampaign().MissionsGenerator.HintsIds)
        {
            Child(hintId, preview.ObjectsParent.gameObject);
        }
        foreach (EnemyIds enemy in System.Enum.GetValues(typeof(EnemyIds)))
        {
            Child(enemy.ToString(), preview.ObjectsParent.gameObject);
        }
        popup.HintsPreview = preview;
        UI<Button>("PlayButton", popupObject).onClick.AddListener(popup.PlayClicked);
        UI<Button>("CloseButton", popupObject).onClick.AddListener(popup.CloseClicked);
        return popup;
    }

    /// <summary>
    /// The room: a container per trophy of the shipped trophies (Config/Trophies) whose tile is borrowed from the
    /// room's pool, the tile prefab (icon, progress, claim button, claimed mark), the cards giving panel that shows
    /// a claimed reward, and the developer overview of every trophy.
    /// </summary>
    static TrophyRoomPanelHandler CreateTrophyRoom(GameObject canvas)
    {
        GameObject roomObject = Child("TrophyRoomPanel", canvas);
        roomObject.SetActive(false);
        roomObject.AddComponent<RectTransform>();
        TrophyRoomPanelHandler room = roomObject.AddComponent<TrophyRoomPanelHandler>();
        room.TilesParent = Child("Tiles", roomObject).transform;

        GameObject tileObject = EngineHost.CreatePrefab("TrophyTile");
        tileObject.AddComponent<RectTransform>();
        TrophyTileHandler tile = tileObject.AddComponent<TrophyTileHandler>();
        tile.IconImage = UI<Image>("Icon", tileObject);
        tile.ProgressText = UI<Text>("Progress", tileObject);
        tile.ProgressFillImage = UI<Image>("ProgressFill", tileObject);
        tile.ClaimButton = UI<Button>("ClaimButton", tileObject);
        tile.ClaimedObject = Child("Claimed", tileObject);
        room.TrophyTilePrefab = tile;

        GameObject layout = Child("Layout", roomObject);
        layout.AddComponent<RectTransform>();
        TrophiesConfig trophies = Resources.Load<TrophiesConfig>("Config/Trophies");
        int index = 0;
        foreach (Trophy trophy in trophies.Trophies.TrophiesDictionary.Values)
        {
            GameObject containerObject = Child(trophy.Id, layout);
            containerObject.SetActive(false);
            containerObject.AddComponent<RectTransform>().localPosition = new Vector3(0f, -200f * index++, 0f);
            TrophyTileContainer container = containerObject.AddComponent<TrophyTileContainer>();
            container.Trophy = trophy;
            container.TrophyRoomPanelHandler = room;
            containerObject.SetActive(true);
        }

        room.CardsGivingPanel = CreateCardsGivingPanel(canvas);
        roomObject.AddComponent<DebugTrophyRoomDisplay>();
        return room;
    }

    /// <summary>
    /// The reward panel of a claimed trophy: the cards grid and its card prefab, coins, bonus gems, the trophy's
    /// emblem and icon, the header and its flag, and the continue button.
    /// </summary>
    static CardsGivingPanelHandler CreateCardsGivingPanel(GameObject canvas)
    {
        GameObject panelObject = Child("CardsGivingPanel", canvas);
        panelObject.SetActive(false);
        panelObject.AddComponent<RectTransform>();
        CardsGivingPanelHandler panel = panelObject.AddComponent<CardsGivingPanelHandler>();
        panel.CardsGrid = Child("CardsGrid", panelObject);
        panel.CardsGrid.AddComponent<RectTransform>();
        panel.TokensGridLayoutGroup = panel.CardsGrid.AddComponent<GridLayoutGroup>();
        GameObject card = EngineHost.CreatePrefab("SkillCard");
        card.AddComponent<RectTransform>();
        SkillCardHandler cardHandler = card.AddComponent<SkillCardHandler>();
        cardHandler.Icon = UI<Image>("Icon", card);
        cardHandler.NameText = UI<Text>("Name", card);
        cardHandler.AmountText = UI<Text>("Amount", card);
        panel.SkillCardPrefab = card;
        panel.CurrencyObject = Child("Coins", panel.CardsGrid);
        panel.CurrencyText = UI<Text>("Amount", panel.CurrencyObject);
        panel.BonusGemsParent = Child("BonusGems", panelObject);
        panel.BonusGemsAmountText = UI<Text>("Amount", panel.BonusGemsParent);
        panel.RewardInformation = UI<Text>("RewardInformation", panelObject);
        panel.TrophyEmblem = UI<Image>("TrophyEmblem", panelObject);
        panel.TrophyIcon = UI<Image>("TrophyIcon", panelObject);
        panel.headerFlag = Child("HeaderFlag", panelObject);
        panel.HeaderUpText = UI<Text>("HeaderUp", panel.headerFlag);
        Button continueButton = UI<Button>("ContinueButton", panelObject);
        continueButton.onClick.AddListener(panel.OnContinueClicked);
        panel.ContinueButton = continueButton.gameObject;
        return panel;
    }
}
