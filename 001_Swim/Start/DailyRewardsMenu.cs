// The main menu's daily rewards as the start plays them: the daily login panel, the event calendar panel, the chest
// reveal they share for skill rewards, the calendar announcement popup and the deeplink that opens the calendar.
// In Unity the menu scene holds these objects and their prefabs; this class creates them and sets the fields the
// scene sets.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

public static class DailyRewardsMenu
{
    /// <summary>
    /// GameData's daily rewards and task calendars (the assets the first scene sets on it, here set when the menu
    /// first opens) with the rewards and calendars of remote config; the menu's buttons "DailyRewardsButton" and
    /// "EventRewardsButton" that open the panels "DailyRewardsPanel" and "EventRewardsPanel"; the popup
    /// "DailyCalendarPopup" with its OK and close buttons, open while a calendar runs whose popup the player has not
    /// seen; and the deeplink menudailyrewards to the calendar panel.
    /// </summary>
    public static void Create()
    {
        GameData gameData = GameData.Instance;
        if (gameData.dailyRewardsDatabase == null)
        {
            gameData.dailyRewardsDatabase = Resources.Load<DailyRewards>("Config/DailyRewards/DailyRewards");
            gameData.dailyTasksDatabase = Resources.Load<DailyTasks>("Config/DailyTasks");
            // Remote config has arrived: its rewards and calendars replace the asset's.
            gameData.dailyRewardsDatabase.UpdateVariables();
        }
        DailyRewards database = gameData.dailyRewardsDatabase;

        GameObject menu = new GameObject("DailyRewardsCanvas");
        menu.AddComponent<RectTransform>();
        menu.AddComponent<Canvas>();
        Child("3DObjects", null);

        // The chest reveal of skill rewards, shared by both panels.
        DailyRewardContent content = CreateRewardContent(menu);

        DailyRewardPanel dailyPanel = CreatePanel("DailyRewardsPanel", false, database, content, menu);
        DailyRewardPanel eventPanel = CreatePanel("EventRewardsPanel", true, database, content, menu);
        Button dailyButton = UI<Button>("DailyRewardsButton", menu);
        dailyButton.onClick.AddListener(() => dailyPanel.gameObject.SetActive(true));
        Button eventButton = UI<Button>("EventRewardsButton", menu);
        eventButton.onClick.AddListener(() => eventPanel.gameObject.SetActive(true));

        // A reward calendar's popup links to menudailyrewards: the calendar's rewards. Task calendars (whose link is
        // menueventrewards) have no screen in this build.
        Deeplink deeplink = Child("Deeplink", menu).AddComponent<Deeplink>();
        deeplink.targets.Add(new Deeplink.Target { link = "menudailyrewards", panel = eventPanel.gameObject });

        CreateCalendarPopup(menu);
    }

    static DailyRewardPanel CreatePanel(string name, bool isCalendar, DailyRewards database, DailyRewardContent content, GameObject menu)
    {
        GameObject root = Child(name, menu);
        root.AddComponent<RectTransform>();
        root.SetActive(false);
        DailyRewardPanel panel = root.AddComponent<DailyRewardPanel>();
        panel.isCalendar = isCalendar;
        panel.dailyRewardsDatabase = database;
        panel.bottomText = UI<Text>("BottomText", root);
        panel.topText = UI<Text>("TopText", root);
        panel.ribbon = Child("Ribbon", root);
        panel.rewardsPanels = UI<GridLayoutGroup>("Rewards", root).transform;
        panel.rewardPrefab = CreateTilePrefab();

        GameObject chest = Child("Chest", root);
        DailyRewardChestTile chestTile = chest.AddComponent<DailyRewardChestTile>();
        chestTile.isCalendar = isCalendar;
        chestTile.dailyRewardsDatabase = database;
        chestTile.progressText = UI<Text>("Progress", chest);
        chestTile.progressFill = UI<Image>("Fill", chest);
        panel.chestPanel = chestTile;

        GameObject claim = Child("ClaimTile", root);
        DailyRewardClaimTile claimTile = claim.AddComponent<DailyRewardClaimTile>();
        claimTile.dailyRewardsDatabase = database;
        claimTile.ribbonText = UI<Text>("Ribbon", claim);
        claimTile.focusObject = Child("Focus", claim);
        claimTile.amountText = UI<Text>("Amount", claim);
        claimTile.rewardImage = UI<Image>("Icon", claim);
        claimTile.rewardRawImage = UI<RawImage>("Preview", claim);
        claimTile.rewardRawImage.texture = new RenderTexture(256, 256, 16, RenderTextureFormat.ARGB32);
        claimTile.claimPanel = Child("Claim", claim);
        Button claimButton = UI<Button>("ClaimButton", claimTile.claimPanel);
        claimButton.onClick.AddListener(claimTile.ClaimReward);
        claimTile.nextRewardPanel = Child("NextReward", claim);
        claimTile.nextRewardText = UI<Text>("Text", claimTile.nextRewardPanel);
        Button videoButton = UI<Button>("VideoButton", claimTile.claimPanel);
        videoButton.onClick.AddListener(claimTile.ShowVideo);
        claimTile.rewardedVideoButton = videoButton.gameObject;
        claimTile.gemsGO = Child("Gems", claimTile.claimPanel);
        claimTile.gemsAmount = UI<Text>("Amount", claimTile.gemsGO);
        claimTile.rewardPanel = content;
        claimTile.questionMark = new Sprite();
        claimTile.checkMark = new Sprite();
        // The claim tile's 3D preview: a skill preview and the camera that renders it into the preview image.
        GameObject previewScene = new GameObject(name + "SkillPreview");
        Skills3DPreviewManager preview = previewScene.AddComponent<Skills3DPreviewManager>();
        preview.myCamera = Child("Camera", previewScene).AddComponent<Camera>();
        preview.Skills3DPreview = CreateSkillsPreview(Child("Skills", previewScene));
        claimTile.Skills3dManager = preview;
        panel.rewardClaimTile = claimTile;
        return panel;
    }

    // A day's tile: its state marks, icon, day and amount, focus frame and tinted back panel. A tap on a tile calls its
    // Select (the prefab's button event, a persistent listener that each copy keeps).
    static GameObject CreateTilePrefab()
    {
        GameObject prefab = EngineHost.CreatePrefab("DailyRewardTile");
        prefab.AddComponent<RectTransform>();
        prefab.AddComponent<Canvas>();
        DailyRewardTile tile = prefab.AddComponent<DailyRewardTile>();
        tile.stateColors = new[] { Color.white, new Color(1f, 0.92f, 0.016f, 1f), new Color(0f, 1f, 0f, 1f), Color.red };
        tile.holderPanel = Child("Holder", prefab);
        tile.checkmark = Child("Checkmark", tile.holderPanel);
        tile.questionmark = Child("Questionmark", tile.holderPanel);
        tile.failmark = Child("Failmark", tile.holderPanel);
        tile.rewardImage = UI<Image>("Icon", tile.holderPanel);
        tile.dayText = UI<Text>("Day", tile.holderPanel);
        tile.amountText = UI<Text>("Amount", tile.holderPanel);
        tile.focusPanel = Child("Focus", tile.holderPanel);
        tile.focusPanel.SetActive(false);
        tile.colorPanel = UI<Image>("Back", tile.holderPanel);
        EngineHost.AddPersistentListener(prefab.AddComponent<Button>().onClick, tile.Select);
        return prefab;
    }

    // The chest that opens on a tap and reveals the rewarded skill's card, then a continue button.
    static DailyRewardContent CreateRewardContent(GameObject menu)
    {
        GameObject root = Child("RewardPanel", menu);
        root.SetActive(false);
        GameObject contentObject = Child("DailyRewardContent", root);
        contentObject.SetActive(false);
        RewardPanelHandler handler = root.AddComponent<RewardPanelHandler>();
        handler.Rewards = Child("Rewards", root);
        handler.ContinueButton = UI<Button>("ContinueButton", root).gameObject;
        handler.TapToOpenButton = UI<Button>("TapToOpenButton", root).gameObject;
        handler.ChestParent = Child("ChestParent", handler.Rewards);
        handler.ExplosionParticles = Child("Explosion", handler.ChestParent);
        handler.RewardParticles = Child("RewardParticles", handler.Rewards).AddComponent<ParticleSystem>();
        handler.Chest = Child("Chest", handler.ChestParent);
        handler.Chest.AddComponent<SineMovement>();
        handler.Chest.AddComponent<Animation>().clip = new AnimationClip { name = "ChestOpen" };
        handler.InfoParent = UI<RectTransform>("Info", handler.Rewards);
        handler.RewardParent = Child("RewardParent", handler.Rewards);
        handler.RewardHeaderText = UI<Text>("Header", handler.InfoParent.gameObject);
        handler.DescriptionText = UI<Text>("Description", handler.InfoParent.gameObject);
        handler.FadeButton = UI<Button>("Fade", root);
        handler.FadeBackground = handler.FadeButton.gameObject.AddComponent<Image>();
        handler.HeaderUpText = UI<Text>("HeaderUp", root);
        handler.RankIcon = UI<Image>("RankIcon", root);
        handler.FlagHeaderText = UI<Text>("FlagHeader", root);
        GameObject skillsPrefab = EngineHost.CreatePrefab("Skills3DPreview");
        CreateSkillsPreview(skillsPrefab);
        handler.Skills3DPrefab = skillsPrefab;

        DailyRewardContent content = contentObject.AddComponent<DailyRewardContent>();
        content.rewardPanel = handler;
        content.rewardDescriptionHeader = UI<Text>("ReasonHeader", contentObject);
        return content;
    }

    // A skill preview: each skill's model (named after the skill) and the three pioneers, each with a skinned mesh and robot.
    static Skills3DPreview CreateSkillsPreview(GameObject root)
    {
        Skills3DPreview preview = root.AddComponent<Skills3DPreview>();
        preview.SkillModelsParent = Child("SkillModels", root).transform;
        foreach (Skill skill in GameData.Instance.getSkills().Skills)
        {
            Child(skill.Id, preview.SkillModelsParent.gameObject).SetActive(false);
        }
        EPlayerClassType[] classes = { EPlayerClassType.PLAYER_CLASS_STANDARD, EPlayerClassType.PLAYER_CLASS_LIGHT, EPlayerClassType.PLAYER_CLASS_HEAVY };
        List<Skills3DPreview.PioneerModel> models = new List<Skills3DPreview.PioneerModel>();
        foreach (EPlayerClassType type in classes)
        {
            GameObject holder = Child(type.ToString(), root);
            Animator animator = Child("Model", holder).AddComponent<Animator>();
            Child("Mesh", animator.gameObject).AddComponent<SkinnedMeshRenderer>().material = new Material();
            models.Add(new Skills3DPreview.PioneerModel { Type = type, Animator = animator, RobotObject = Child("Robot", holder) });
        }
        preview.PioneerModels = models.ToArray();
        return preview;
    }

    // The calendar announcement: its 3D object rendered into the popup, loading indicator, title and text, OK and close.
    static void CreateCalendarPopup(GameObject menu)
    {
        GameObject popup = Child("DailyCalendarPopup", menu);
        popup.SetActive(false);
        DailyCalendarPopupUIHandler handler = popup.AddComponent<DailyCalendarPopupUIHandler>();
        handler.renderedTextureHandler = Child("RenderedObject", popup).AddComponent<RenderedToTextureObjectHandler>();
        handler.rendered3DObjectPrefabName = "CalendarEvent3DObject";
        handler.loadingIndicator = Child("Loading", popup);
        handler.titleText = UI<Text>("Title", popup);
        handler.descriptionText = UI<Text>("Description", popup);
        UI<Button>("OkButton", popup).onClick.AddListener(handler.buttonOkPressed);
        UI<Button>("CloseButton", popup).onClick.AddListener(handler.closePopup);

        // The calendar the popup announces, as it picks it: a task calendar first, else a reward calendar.
        DailyTaskCalendar tasks = GameData.Instance.dailyTasksDatabase.GetCurrentCalendar();
        DailyRewardCalendar rewards = GameData.Instance.dailyRewardsDatabase.GetCurrentCalendar();
        string running = string.Empty;
        if (tasks != null && !string.IsNullOrEmpty(tasks.calendarName) && !string.IsNullOrEmpty(tasks.lockitName))
        {
            running = tasks.calendarName;
        }
        else if (rewards != null && !string.IsNullOrEmpty(rewards.calendarName) && !string.IsNullOrEmpty(rewards.lockitName))
        {
            running = rewards.calendarName;
        }
        popup.SetActive(running != string.Empty && running != GameData.Instance.getLastSawCalendarPopup());
    }
}
