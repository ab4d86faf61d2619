using System;
using SafeAreaHelper;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiHelpersTests
{
    static RectTransform Rect(string name, Vector2 size, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        var rt = go.AddComponent<RectTransform>();
        if (parent != null) rt.SetParent(parent);
        rt.sizeDelta = size;
        return rt;
    }

    // Safe area: the inset query reports no notch, so the safe area is the whole screen and an
    // adjustor leaves its element as authored.
    [Fact]
    public void SafeArea_WithoutInsets_LeavesElementsAlone()
    {
        TestScene.Fresh();
        Assert.Equal(new UnityEngine.Rect(0, 0, Screen.width, Screen.height), ScreenHelper.SafeArea);
        Assert.False(ScreenHelper.IsAnyAdjustmentNeeded);

        var rt = Rect("topBar", new Vector2(0, 200), active: false);
        rt.anchoredPosition = new Vector2(0, -100);
        var adjustor = rt.gameObject.AddComponent<SafeAreaAdjustor>();
        TestScene.Set(adjustor, "VerticalAdjustment", SafeAreaAdjustor.AdjustmentType.ShrinkBothSides);
        TestScene.Set(adjustor, "HorizontalAdjustment", SafeAreaAdjustor.AdjustmentType.Move);
        rt.gameObject.SetActive(true);

        Assert.Equal(new Vector2(0, 200), rt.sizeDelta);
        Assert.Equal(new Vector2(0, -100), rt.anchoredPosition);
    }

    // ScrollToObjectHandler: centres an item (x + Offset/2 - viewport/2) / (content - viewport),
    // clamped to 0..1, by tweening the scroll position and then calling onCompleteScrolling;
    // content narrower than the viewport does not scroll.
    [Theory]
    [InlineData(1400f, 600f, 0.45f, true)]
    [InlineData(1400f, 50f, 0f, true)]
    [InlineData(1400f, 2000f, 1f, true)]
    [InlineData(300f, 600f, 0.3f, false)]
    public void ScrollToObject_CentresItemThenReports(float contentWidth, float itemX, float expected, bool scrolls)
    {
        TestScene.Fresh();
        var viewport = Rect("viewport", new Vector2(400, 200));
        var scroll = viewport.gameObject.AddComponent<ScrollRect>();
        var handler = viewport.gameObject.AddComponent<ScrollToObjectHandler>();
        handler.Offset = new Vector2(100, 0);
        scroll.content = Rect("content", new Vector2(contentWidth, 200), viewport);
        scroll.horizontalNormalizedPosition = 0.3f;
        var item = Rect("item", new Vector2(100, 100), scroll.content);
        item.anchoredPosition = new Vector2(itemX, 0);
        int completed = 0;
        handler.onCompleteScrolling = () => completed++;

        handler.ScrollHorizontally(item);
        TestScene.Run(0.7f);

        Assert.Equal(expected, scroll.horizontalNormalizedPosition, 4);
        Assert.Equal(scrolls ? 1 : 0, completed);
    }

    // ScrollRectAutoScroll: moves down scrollSpeed per second, stops short of the bottom rather
    // than going below 0, and restarts from the top on a later enable.
    [Fact]
    public void AutoScroll_ScrollsDownStopsAboveZeroAndResetsOnReenable()
    {
        TestScene.Fresh();
        var go = Rect("credits", new Vector2(400, 800)).gameObject;
        var scroll = go.AddComponent<ScrollRect>();
        scroll.verticalNormalizedPosition = 1f;
        go.AddComponent<ScrollRectAutoScroll>().scrollSpeed = 0.5f;

        TestScene.Run(1.5f, 0.5f);
        Assert.Equal(0.25f, scroll.verticalNormalizedPosition, 4);
        TestScene.Run(1f, 0.5f);
        Assert.Equal(0.25f, scroll.verticalNormalizedPosition, 4);

        go.SetActive(false);
        go.SetActive(true);
        Assert.Equal(1f, scroll.verticalNormalizedPosition);
    }

    // GridLayoutSizeAdjustor: an adjustable axis takes its cell size from the rect minus padding
    // (following resizes in dynamic mode only); a fixed axis keeps the authored size.
    [Theory]
    [InlineData(true, 230f)]
    [InlineData(false, 130f)]
    public void GridAdjustor_FillsAdjustableAxis(bool dynamic, float heightAfterResize)
    {
        TestScene.Fresh();
        var rt = Rect("grid", new Vector2(500, 300), active: false);
        var grid = rt.gameObject.AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(80, 60);
        grid.spacing = new Vector2(5, 10);
        grid.padding = new RectOffset { top = 10, bottom = 20 };
        var adjustor = rt.gameObject.AddComponent<GridLayoutSizeAdjustor>();
        adjustor.adjustableY = true;
        adjustor.rows = 2;
        adjustor.dynamic = dynamic;
        rt.gameObject.SetActive(true);

        EngineHost.Step(0.1f);
        Assert.Equal(new Vector2(80, 130), grid.cellSize);
        rt.sizeDelta = new Vector2(500, 500);
        EngineHost.Step(0.1f);
        Assert.Equal(new Vector2(80, heightAfterResize), grid.cellSize);
    }

    // ScrollViewNotification: a badge whose item is scrolled out of view sticks 70 px inside
    // that edge and grows the arrow on that side; in view it sits on its item.
    [Theory]
    [InlineData(0f, 100f, 0f, 0f)]
    [InlineData(400f, -70f, 1f, 0f)]
    [InlineData(-200f, 270f, 0f, 1f)]
    public void ScrollNotification_PinsToVisibleEdge(float contentX, float badgeX, float rightArrow, float leftArrow)
    {
        TestScene.Fresh();
        var viewport = Rect("viewport", new Vector2(400, 100));
        var content = Rect("content", new Vector2(1600, 100), viewport);
        var badge = Rect("badge", new Vector2(40, 40), content, active: false);
        badge.localPosition = new Vector3(100, -55, 0);
        var left = new GameObject("left");
        var right = new GameObject("right");
        var notification = badge.gameObject.AddComponent<ScrollViewNotification>();
        notification.ScrollViewContent = content;
        notification.LeftArrow = left;
        notification.RightArrow = right;
        badge.gameObject.SetActive(true);

        content.localPosition = new Vector3(contentX, 0, 0);
        TestScene.Run(1.2f);

        Assert.Equal(badgeX, badge.localPosition.x, 3);
        Assert.Equal(-55f, badge.localPosition.y, 3);
        Assert.Equal(rightArrow, right.transform.localScale.y, 3);
        Assert.Equal(leftArrow, left.transform.localScale.y, 3);
    }

    // NavigationDot: active dots go to full alpha and scale, inactive ones to half alpha and 0.7;
    // asking for the state it already has does nothing.
    [Fact]
    public void NavigationDot_AnimatesBetweenStatesOnlyOnChange()
    {
        TestScene.Fresh();
        var go = new GameObject("dot");
        var dot = go.AddComponent<NavigationDot>();
        dot.CircleIcon = go.AddComponent<Image>();

        dot.SetActive(false);
        TestScene.Run(0.3f);
        Assert.Equal(1f, go.transform.localScale.x);

        dot.SetActive(true);
        TestScene.Run(0.3f);
        Assert.Equal(1f, go.transform.localScale.x, 3);
        Assert.Equal(1f, dot.CircleIcon.color.a, 3);

        dot.SetActive(false);
        TestScene.Run(0.3f);
        Assert.Equal(0.7f, go.transform.localScale.x, 3);
        Assert.Equal(0.5f, dot.CircleIcon.color.a, 3);
    }

    // LinkActiveState: the linked objects follow this object's activity.
    [Fact]
    public void LinkActiveState_LinkedObjectsFollowOwner()
    {
        TestScene.Fresh();
        var linked = new GameObject("linked");
        linked.SetActive(false);
        var owner = new GameObject("owner");
        owner.SetActive(false);
        owner.AddComponent<LinkActiveState>().linkedObjects = new[] { linked };
        owner.SetActive(true);
        EngineHost.Step(0.1f);
        Assert.True(linked.activeSelf);

        owner.SetActive(false);
        Assert.False(linked.activeSelf);
        owner.SetActive(true);
        Assert.True(linked.activeSelf);
    }

    // Leaderboard header: the "inactive" overlay shows exactly when the header is not active.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LeaderboardHeader_ShowsInactiveOverlayWhenInactive(bool isActive)
    {
        TestScene.Fresh();
        var header = new GameObject("header").AddComponent<LeaderboardHeaderHandler>();
        header.background = header.gameObject.AddComponent<Image>();
        header.inActiveEffect = new GameObject("overlay");
        header.inActiveEffect.SetActive(isActive);

        header.SetActive(isActive, Color.red);

        Assert.Equal(!isActive, header.inActiveEffect.activeSelf);
        Assert.Equal(Color.red, header.background.color);
    }

    // InitOrtographicSize: orthographic size = 10 x width / height.
    [Theory]
    [InlineData(1080, 1920, 5.625f)]
    [InlineData(1920, 1080, 17.7778f)]
    public void OrthographicSize_FollowsAspect(int width, int height, float expected)
    {
        TestScene.Fresh();
        EngineHost.SetScreenSize(width, height);
        var go = new GameObject("camera");
        var camera = go.AddComponent<Camera>();
        go.AddComponent<InitOrtographicSize>();
        EngineHost.Step(0.1f);
        Assert.Equal(expected, camera.orthographicSize, 3);
    }

    // Galaxy map ship: a zero position means "no planet" and hides the ship; otherwise it is
    // shown there.
    [Theory]
    [InlineData(0f, 0f, 0f, false)]
    [InlineData(3f, -2f, 1f, true)]
    public void GalaxyShip_ForceSetPosition_HidesOnZero(float x, float y, float z, bool shown)
    {
        TestScene.Fresh();
        var go = new GameObject("ship");
        go.SetActive(false);
        var ship = go.AddComponent<GalaxySpaceshipUIHandler>();
        ship.ShipContainer = new GameObject("container").transform;
        ship.RotationArm = new GameObject("arm").transform;
        go.SetActive(!shown);

        ship.ForceSetPosition(new Vector3(x, y, z));
        EngineHost.Step(0.1f);

        Assert.Equal(shown, go.activeSelf);
        if (shown) Assert.Equal(new Vector3(x, y, z), go.transform.position);
    }

    // Live event chests: a case-insensitive substring match picks the first chest whose id
    // contains the name (-1 when none); all chests start hidden and hide again on disable.
    [Theory]
    [InlineData("gold", 0)]
    [InlineData("BRONZE", 3)]
    [InlineData("diamond", -1)]
    public void ChestSwitch_FindsChestByName(string name, int expected)
    {
        TestScene.Fresh();
        var go = new GameObject("chests");
        go.SetActive(false);
        var handler = go.AddComponent<LiveEventChestSwitchHandler>();
        handler.Ids = new[] { "Gold_Chest", "silver_chest", "GOLD_big", "bronze" };
        handler.Chests = new GameObject[4];
        handler.ChestsOpened = new GameObject[2];
        for (int i = 0; i < 4; i++) handler.Chests[i] = new GameObject("chest" + i);
        for (int i = 0; i < 2; i++)
        {
            handler.ChestsOpened[i] = new GameObject("opened" + i);
            handler.ChestsOpened[i].AddComponent<UnityEngine.Animation>().clip = new AnimationClip { name = "open" };
        }
        handler.ChestsOpenedTimePoints = new[] { 0.5f, 0.8f };
        go.SetActive(true);
        EngineHost.Step(0.1f);
        Assert.All(handler.Chests, c => Assert.False(c.activeSelf));

        Assert.Equal(expected, handler.SetChestByName(name, true));
        for (int i = 0; i < 4; i++) Assert.Equal(i == expected, handler.Chests[i].activeSelf);

        go.SetActive(false);
        Assert.All(handler.Chests, c => Assert.False(c.activeSelf));
    }

    // Live event background: Start hides the no-leaderboards camera; unassigned objects are
    // tolerated.
    [Fact]
    public void LiveEventBackground_HidesCameraOnStartAndToleratesNull()
    {
        TestScene.Fresh();
        var handler = new GameObject("bg").AddComponent<LiveEventsBackgroundHandler>();
        handler.NoLeaderboardsCameraObject = new GameObject("camera");
        EngineHost.Step(0.1f);
        Assert.False(handler.NoLeaderboardsCameraObject.activeSelf);
        handler.SetObjectActive(null, true);
    }

    // peltavik example: the screen built from the marker components reads back its name, its list
    // with its items, its button with top-left screen rects and centres, and the text box's key.
    [Fact]
    public void PeltavikExample_ReadsScreenListsButtonsAndTextKey()
    {
        TestScene.Fresh();
        Assert.Equal(new[]
        {
            "screen MainMenu",
            "list GameModes",
            "  Campaign at (240, 1085) size 600x150 centre (0.5, 0.604)",
            "  Horde at (240, 1285) size 600x150 centre (0.5, 0.708)",
            "button Settings at (920, 40) size 120x120 centre (0.907, 0.052)",
            "text box Title key MAIN_MENU_TITLE",
        }, peltavik.Example.ScreenExample.Read(peltavik.Example.ScreenExample.BuildScreen()));
    }
}

// ClassSlideToucherHandler on the main menu's pioneer panel: a drag more than 30 px left pages the panel (from the
// equipped class) to the next class once per drag, a drag right to the previous one, round past the first.
public class PioneerSlideTests : GameDataTest
{
    [Fact]
    public void ClassSlide_PagesPioneerOncePerDrag()
    {
        TestScene.OpenMainMenu();
        var slide = GameObject.Find("PassiveSkillsPanel").GetComponent<ClassSlideToucherHandler>();
        var panel = slide.PassiveSkillsPanelHandlerRef;

        Drag(slide, 500, 480);
        Assert.Equal(EPlayerClassType.PLAYER_CLASS_STANDARD, panel.ShownPioneer);
        Drag(slide, 500, 480, 460, 380);
        Assert.Equal(EPlayerClassType.PLAYER_CLASS_LIGHT, panel.ShownPioneer);
        Drag(slide, 500, 540);
        Assert.Equal(EPlayerClassType.PLAYER_CLASS_STANDARD, panel.ShownPioneer);
        Drag(slide, 500, 540);
        Assert.Equal(EPlayerClassType.PLAYER_CLASS_HEAVY, panel.ShownPioneer);
    }

    static void Drag(ClassSlideToucherHandler slide, float from, params float[] moves)
    {
        slide.OnBeginDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(from, 300) });
        foreach (float x in moves) slide.OnDrag(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(x, 300) });
        slide.OnEndDrag(null);
    }
}
