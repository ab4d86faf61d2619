/*
 * Drives the panel that shows a base building's details and lets the player build or upgrade it.
 * Outside code fills the panel through the Set… methods, which cache costs, type and level in
 * fields and update the labels. The button handlers later read those cached values to check funds,
 * spend coins and crystals, tell BaseController to build or upgrade, and send SWRVE events. Every
 * frame, and on enable and disable, the panel also asks BaseController whether the tutorial has
 * been seen and uses the answer to lock buttons and show or hide a tutorial cover. Most methods
 * look up BaseController lazily by name before using it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// MonoBehaviour for one building panel. It expects an active scene object named BaseController,
/// and the tutorial buttons assume InstantUpgradeButton is assigned whenever CloseButton is.
/// </summary>
public class BaseBuildingPanel : MonoBehaviour 
{
    public GameObject                   MainPanel;
    public GameObject                   TimeElements;
    public GameObject                   RotatedBuildingObject;
    public RawImage                     BuildingIcon;
    public Text                         BuildingTime;
    public Text                         BuildingName;
    public Text                         BuildingDescription;
    public Text                         UpgradeToLevelText;
    public Text                         UnlockAtLevelText;
    public Text                         UpgradeDescription;
    public Text                         UpgradeToDescription;

    public Image               		    Resource1Image;
    public Text                		    Resource1Amount;

    public Image               		    Resource2Image;
    public Text                         Resource2Amount;

	public Image               		    GemsImage;
    public Text                		    GemsAmount;

    public Button                       BuildUpgradeButton;
    public Button						InstantUpgradeButton;
    public Text 					    InstantUpgradeButtonTextHeader;
    public Text 					    StandardUpgradeButtonTextHeader;

    public Button                       CloseButton;

    public GameObject                   TutorialCover;

    BaseBuildingInGameTutorial          Tutorial;

    /// <summary>
    /// Crystal cost cached by SetCrystalsAmount and read by the press handlers. The -1 default
    /// means no cost has been set yet; SpendCoinsAndCrystals ignores values that are not positive,
    /// so an unset cost is never spent.
    /// </summary>
    private int                         CrystalsAmount          = -1;
    /// <summary>
    /// Coin cost cached by SetCoinsAmount. The -1 default means unset and is skipped when spending,
    /// like the crystal cost.
    /// </summary>
    private int                         CoinsAmount             = -1;
    /// <summary>
    /// Gem price for an instant upgrade, cached by SetInstantGemsAmount and compared against the
    /// player's gems in InstantUpgradePressed.
    /// </summary>
    private int							InstantGemsAmount		= -1;
    public GameObject                   Object3DRoot;
    public GameObject[]					RobotLevels2And3;
    public GameObject[]					ArmourLevels2And3;
    public GameObject					BuildingHolder;
    BaseController                      BaseController;
    bool                                FirstBuild              = false;
    int                                 TargetPlayerLevel       = -1;
    bool                                NotEnoughResources      = false;

    /// <summary>
    /// Building type set by SetBuildingType. It is passed to BaseController on build, picks the
    /// analytics item name, and is compared with the tutorial's active building in Update.
    /// </summary>
    BaseBuildingType                    AssignedBuildingType    = BaseBuildingType.BUILDING_NONE;
    /// <summary>
    /// True while the CheckForTutorialToEnd coroutine should keep polling; the coroutine clears it
    /// itself once the tutorial is seen.
    /// </summary>
    bool                                CheckIfTutorialHasEnded = false;
    /// <summary>
    /// When true, Update keeps the tutorial cover on even after the tutorial is seen.
    /// SetTutorialCover sets it and OnDisable resets it, so it lasts only while the panel stays
    /// enabled.
    /// </summary>
    bool                                PermamentTutorialCover  = false;

    public Button						FakeButton;
    public GameObject					ButtonHint;
    /// <summary>
    /// Hides the time elements when BaseController reports time gates off. It also finds a scene
    /// object named InGameTutorial and stores its tutorial component if that object exists.
    /// </summary>
    void Start()
    {
        BaseControllerFetch();

        if (this.BaseController.GetTimeGatesEnabled() == false && TimeElements != null)
            TimeElements.SetActive(false);

        GameObject _t = GameObject.Find("InGameTutorial");
        if (_t != null)
        {
            Tutorial = _t.GetComponent<BaseBuildingInGameTutorial>();
        }
    }

    /// <summary>
    /// Polls the tutorial state and waits CoroutineUtils.General.WaitFor500Ms between checks. Once
    /// the tutorial is seen, it unlocks the close and instant-upgrade buttons and clears the flag,
    /// which ends the loop. Unity stops coroutines when the object is deactivated, so OnDisable
    /// handles the unlock in that case.
    /// </summary>
    private IEnumerator CheckForTutorialToEnd()
    {
        while(CheckIfTutorialHasEnded == true)
        {
            yield return CoroutineUtils.General.WaitFor500Ms;

            if ( BaseController.GetTutorialSeen() == true && CloseButton != null)
            {
                CloseButton.interactable = true;
                InstantUpgradeButton.interactable = true;
                CheckIfTutorialHasEnded = false;
            }
        }
    }

    /// <summary>
    /// OnEnable runs before Start, so the controller must be fetched here before it is used.
    /// </summary>
    void OnEnable()
    {
        // The unlock hint starts hidden on every enable; only a later SetUnlockAtLevel call with a
        // positive target shows it again.
        if (UnlockAtLevelText != null)
            UnlockAtLevelText.gameObject.SetActive(false);

        BaseControllerFetch();

        if (CloseButton != null)
        {
            // While the tutorial is unseen, the player cannot close the panel or buy an instant
            // upgrade. A polling coroutine unlocks both buttons once the tutorial is seen.
            if (this.BaseController.GetTutorialSeen() == false)
            {
                CloseButton.interactable = false;
                InstantUpgradeButton.interactable = false;
                CheckIfTutorialHasEnded = true;
                StartCoroutine(CheckForTutorialToEnd());
            }
            else
            {
                CloseButton.interactable = true;
                InstantUpgradeButton.interactable = true;
            }
        }
    }

    /// <summary>
    /// Gives the buttons back their interactable state because the polling coroutine stops when the
    /// panel is disabled. It also destroys the spawned building preview and drops the permanent
    /// cover request.
    /// </summary>
    void OnDisable()
    {
        if (this.BaseController.GetTutorialSeen() == false && CloseButton != null)
        {
            CloseButton.interactable = true;
            InstantUpgradeButton.interactable = true;
        }

        HideAllTextureRendered();
        PermamentTutorialCover = false;
    }

    /// <summary>
    /// Turns the rotating building object on or off. For the seven standard types it also creates a
    /// preview model under BuildingHolder. The prefab path is picked by the index
    /// BaseController.GetBuildingPrefabIndex returns for CurrentLevel. Each call adds a new
    /// instance; HideAllTextureRendered removes them. Other types only toggle the rotating object.
    /// </summary>
    public void ShowBuildingIcon(bool Active, BaseBuildingType BuildingType = BaseBuildingType.BUILDING_NONE, int CurrentLevel = -1)
    {
        BaseControllerFetch();
        RotatedBuildingObject.SetActive(Active);

        switch (BuildingType)
        {
            case BaseBuildingType.BUILDING_STANDARD_A:
            case BaseBuildingType.BUILDING_STANDARD_B:
            case BaseBuildingType.BUILDING_STANDARD_C:
            case BaseBuildingType.BUILDING_STANDARD_D:
            case BaseBuildingType.BUILDING_STANDARD_E:
            case BaseBuildingType.BUILDING_STANDARD_F:
            case BaseBuildingType.BUILDING_STANDARD_G:
                {
                    BuildingConfig Building = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary[BuildingType];
					// Resources.Load needs the prefab under a Resources folder. If the path does
					// not resolve, the cast and instantiate fail before anything is parented.
					GameObject obj = (GameObject)Instantiate(Resources.Load(Building.BuildingPrefabsPaths[BaseController.GetBuildingPrefabIndex(CurrentLevel)]));
					obj.transform.SetParent(BuildingHolder.transform);
					obj.transform.localPosition = Vector3.zero;
					
                    //SET ANIMATION
                    BuildingHolder.SetActive(true);
                    // The prefab must carry an Animator on its root with an integer parameter
                    // named "state"; the holder is activated first so the animator runs.
                    obj.GetComponent<Animator>().SetInteger("state", 2);

                    //SET MATERIAL
                    if (BaseController.BaseUpgradePanelBuildingOverrideMaterial != null)
                    {
                        // Only the first SkinnedMeshRenderer found in the preview's children gets
                        // the override material; other renderers keep their own.
                        SkinnedMeshRenderer _smr = obj.GetComponentInChildren<SkinnedMeshRenderer>();
                        if (_smr != null)
                        {
                            _smr.material = BaseController.BaseUpgradePanelBuildingOverrideMaterial;
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// A null RenderTexture hides the icon instead of clearing its texture; a missing BuildingIcon
    /// reference makes the call do nothing.
    /// </summary>
    public void SetBuildingIcon(RenderTexture RT)
    {
        if (BuildingIcon != null)
        {
            if (RT != null)
            {
                BuildingIcon.texture = RT;
                BuildingIcon.gameObject.SetActive(true);
            }
            else
            {
                BuildingIcon.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Name and description labels are always shown in upper case; the string passed in must not be
    /// null.
    /// </summary>
    public void SetName(string Name)
    {
        BuildingName.text = Name.ToUpper();
    }

    public void SetUpgradeToLevel(int level)
    {
        if (UpgradeToLevelText != null)
        {    
            // The localized format string takes the level as argument {0}.
            UpgradeToLevelText.text = string.Format(Localizer.text("BASE_BUILD_UPGRADE_TO_LEVEL"), level);
        }
    }

    public void SetDescription(string Desc)
    {
        BuildingDescription.text = Desc.ToUpper();
    }

    public void SetUpgradeDescription(string Desc)
    {
        UpgradeDescription.text = Desc.ToUpper();
    }

    public void SetUpgradeToDescription(string Desc)
    {
        if (UpgradeToDescription != null)
        {
            UpgradeToDescription.text = Desc.ToUpper();
        }
    }

    /// <summary>
    /// Maps the given level to the level that unlocks it: 1 or 2 gives 3, 3 or 4 gives 5, and
    /// anything else gives 0, which hides the hint. For example, SetUnlockAtLevel(4) shows the hint
    /// with 5 wrapped in the highlight color tags.
    /// </summary>
    public void SetUnlockAtLevel(int CurrentLevel)
    {
        int UnlockAtLevel = -1;
        switch (CurrentLevel)
        {
            case 1: // For Armor
            case 2:
                UnlockAtLevel = 3;
                break;

            case 3: // For Robot
            case 4:
                UnlockAtLevel = 5;
                break;

            default: // for al other buildings, the upgrade level is always the one you need for that next building
                UnlockAtLevel = 0;
                break;
        }

        if (UnlockAtLevelText != null)
        { 
            if (UnlockAtLevel > 0)
            {
                UnlockAtLevelText.gameObject.SetActive(true);
                // The localized format receives the opening color tag, the level and the closing
                // tag as {0}, {1} and {2}, so the translation decides where the colored number
                // goes.
                UnlockAtLevelText.text = string.Format(Localizer.text("BASE_BUILD_UNLOCK_AT_LEVEL"), "<color=#11ff44>", UnlockAtLevel, "</color>");
            }
            else
            {
                UnlockAtLevelText.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Deactivates the robot and armour tier objects and destroys every preview instance that
    /// ShowBuildingIcon created. Unity's Destroy is deferred to the end of the frame, so iterating
    /// the holder's transform while destroying its children is safe.
    /// </summary>
    public void HideAllTextureRendered()
    {
		foreach(GameObject _d in RobotLevels2And3)
		{
			if(_d != null)
				_d.SetActive(false);
		}

		foreach(GameObject _d in ArmourLevels2And3)
		{
			if(_d != null)
				_d.SetActive(false);
		}

        if (BuildingHolder != null)
        {
            foreach (Transform child in BuildingHolder.transform)
            {
                Destroy(child.gameObject);
            }
            BuildingHolder.SetActive(false);
        }
    }

    /// <summary>
    /// Stores the crystal cost even when the UI references are missing, because the press handlers
    /// rely on the stored value. A cost of zero or less hides the crystal icon and number.
    /// </summary>
    public void SetCrystalsAmount(int Amount)
    {
        CrystalsAmount = Amount;

        if (Resource1Image != null && Resource1Amount != null)
        {
            if (CrystalsAmount > 0)
            {
                Resource1Image.gameObject.SetActive(true);
                Resource1Amount.gameObject.SetActive(true);
                Resource1Amount.text = CrystalsAmount.ToString();
            }
            else
            {
                Resource1Image.gameObject.SetActive(false);
                Resource1Amount.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same pattern as SetCrystalsAmount, but for the coin cost shown in the second resource slot.
    /// </summary>
    public void SetCoinsAmount(int Amount)
    {
        CoinsAmount = Amount;

        if (Resource2Image != null && Resource2Amount != null)
        {
            if (CoinsAmount > 0)
            {
                Resource2Image.gameObject.SetActive(true);
                Resource2Amount.gameObject.SetActive(true);
                Resource2Amount.text = CoinsAmount.ToString();
            }
            else
            {
                Resource2Image.gameObject.SetActive(false);
                Resource2Amount.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows the gem price only when it is positive and time gates are enabled. Otherwise it hides
    /// the whole instant-upgrade button with its header and price. The positive branch does not
    /// reactivate the button, so a panel that was hidden by an earlier call stays hidden here.
    /// </summary>
    public void SetInstantGemsAmount(int Amount)
    {
        BaseControllerFetch();

        InstantGemsAmount = Amount;
        if (InstantGemsAmount > 0 && BaseController.GetTimeGatesEnabled() == true)
        {
            GemsImage.gameObject.SetActive(true);
            GemsAmount.gameObject.SetActive(true);
            GemsAmount.text = InstantGemsAmount.ToString();
        }
        else
        {
            InstantUpgradeButton.gameObject.SetActive(false);
            InstantUpgradeButtonTextHeader.gameObject.SetActive(false);
			GemsImage.gameObject.SetActive(false);
			GemsAmount.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Appends an upper-cased unit letter to the amount; for example, 30 minutes gives "30M". A
    /// unit other than seconds, minutes or hours leaves the previous text unchanged.
    /// </summary>
    public void SetBuildTime(TimeUnit TimeUnit, int TimeUnitAmount)
    {
        switch (TimeUnit)
        {
            case TimeUnit.TIMEUNIT_SECOND:
                BuildingTime.text = TimeUnitAmount.ToString() + "s".ToUpper();
                break;
            case TimeUnit.TIMEUNIT_MINUTE:
                BuildingTime.text = TimeUnitAmount.ToString() + "m".ToUpper();
                break;
            case TimeUnit.TIMEUNIT_HOUR:
                BuildingTime.text = TimeUnitAmount.ToString() + "h".ToUpper();
                break;
        }

        // A zero amount hides the time label; this method never turns it back on for later
        // non-zero amounts.
        if (TimeUnitAmount == 0)
            BuildingTime.gameObject.SetActive(false);
    }
    
    public void SetBuildingType(BaseBuildingType BuildingType)
    {
        AssignedBuildingType = BuildingType;
    }


    public void SetFirstBuild(bool InFirstBuild)
    {
        FirstBuild = InFirstBuild;
    }

    /// <summary>
    /// Has an empty body, so calling it changes nothing.
    /// </summary>
    public void RefreshCoinAndResourceBuildingAvailability()
    {
    }
    /// <summary>
    /// Reads the target player level as follows. A positive value means the building is
    /// level-locked, so the build button is disabled. The value -1 sets the NotEnoughResources flag
    /// but leaves the button usable so the press handler can show the popup. Zero or any other
    /// negative value enables the button. For example, 7 disables it, while 0 enables it.
    /// </summary>
    public void SetBuildingAvailability(int InTargetPlayerLevel)
    {
        NotEnoughResources = false;
        TargetPlayerLevel = InTargetPlayerLevel;

        if (TargetPlayerLevel > 0)
        {
            BuildUpgradeButton.interactable = false;
        }
        else if ( TargetPlayerLevel == -1)
        {
            NotEnoughResources = true;
            BuildUpgradeButton.interactable = true;
            // Do nothing here, we don't actually do anything with the resources here yet
        }
        else
        {
            BuildUpgradeButton.interactable = true;
        }
    }

    void BaseControllerFetch()
    {
        // We can't initialize our BaseControlelr in Start, because Start won't get called
        // on an inactive GameObject. It's possible that our BuildingPanel is initially
        // hidden, causing us to miss the initial chance to get the BaseController.
        if (this.BaseController == null)
            this.BaseController = GameObject.Find("BaseController").GetComponent<BaseController>();
    }

    /// <summary>
    /// Keeps the tutorial cover in sync every frame. Before the tutorial is seen, the cover is
    /// shown on every panel except the one for the tutorial's active building; on that panel it is
    /// left as it is.
    /// </summary>
    void Update()
    {
        BaseControllerFetch();
        if (TutorialCover != null)
        {
            if (this.BaseController.GetTutorialSeen() == false && AssignedBuildingType != BaseController.GetTutorialActiveBuilding() && TutorialCover.activeInHierarchy == false)
            {
                TutorialCover.SetActive(true);
            }
            else if (this.BaseController.GetTutorialSeen() == true && TutorialCover.activeInHierarchy == true)
            {
                TutorialCover.SetActive(false);
            }

            if (this.BaseController.GetTutorialSeen() == true && PermamentTutorialCover == true && TutorialCover.activeInHierarchy == false)
            {
                TutorialCover.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Spends only positive amounts, so -1 or 0 costs are skipped. The crystal effect plays before
    /// the crystals are deducted and the counters refresh afterwards. Player data is saved on every
    /// call, even when nothing was spent.
    /// </summary>
    private void SpendCoinsAndCrystals(int Coins = 0, int Crystals = 0)
    {
        BaseControllerFetch();

        if (Coins > 0)
        {
            GameData.Instance.spendCoins(Coins);
            BaseController.CoinAmountTextUpdate();
        }

        if (Crystals > 0)
        {
            BaseController.CrystalsAmountDecreesedFX();
            GameData.Instance.spendCrystals(Crystals);
            BaseController.ResourceAmountTextUpdate();
        }

        GameData.Instance.savePlayerData();
    }

    /// <summary>
    /// Builds without the crystal check that BuildPressed does, spending the cached coin and
    /// crystal costs directly before starting construction.
    /// </summary>
    public void AutoBuildPress()
    {
        SpendCoinsAndCrystals(CoinsAmount, CrystalsAmount);
        BaseController.StartBuilding(AssignedBuildingType);
        SendBuildingAnalytics(AssignedBuildingType, CrystalsAmount, "build");
    }

    /// <summary>
    /// Sends a "base.build" or "base.upgrade" event with the item, the currency "Crystals", the
    /// amount and the player level. It also records a purchase of quantity 1 and pushes user
    /// attributes. The CrystalsAmount parameter shadows the field of the same name.
    /// </summary>
    void SendBuildEvents(string Item, int CrystalsAmount, string buildOrUpgrade)
    {
        SWRVE.EventBuilder BuildItem = new SWRVE.EventBuilder();
        BuildItem.AddParam("item", Item);
        BuildItem.AddParam("currency", "Crystals");
        BuildItem.AddParam("amount", CrystalsAmount);
        BuildItem.AddParam("user_level", GameData.Instance.getPlayerLevel());
        SWRVE.SendEvent("base." + buildOrUpgrade, BuildItem);
        SWRVE.SendPurchase(Item, "Crystals", CrystalsAmount, 1);
        SWRVE.SendUserAttributes();
    }

    /// <summary>
    /// Maps each of the seven standard building types to its analytics item name; any other type
    /// sends nothing.
    /// </summary>
    void SendBuildingAnalytics(BaseBuildingType BuildingType, int CrystalsAmount, string buildOrUpgrade)
    {
        switch (BuildingType)
        {
            case BaseBuildingType.BUILDING_STANDARD_A:
                SendBuildEvents("Base_Armory", CrystalsAmount, buildOrUpgrade);
                break;
            case BaseBuildingType.BUILDING_STANDARD_B:
                SendBuildEvents("Base_ResourceGenerator", CrystalsAmount, buildOrUpgrade);
                break;
            case BaseBuildingType.BUILDING_STANDARD_C:
                SendBuildEvents("Base_CoinMint", CrystalsAmount, buildOrUpgrade);
                break;
            case BaseBuildingType.BUILDING_STANDARD_D:
                SendBuildEvents("Base_ResearchLab", CrystalsAmount, buildOrUpgrade);
                break;
            case BaseBuildingType.BUILDING_STANDARD_E:
                SendBuildEvents("Base_RobotWorkshop", CrystalsAmount, buildOrUpgrade);
                break;
            case BaseBuildingType.BUILDING_STANDARD_F:
                SendBuildEvents("Base_Storage", CrystalsAmount, buildOrUpgrade);
                break;
            case BaseBuildingType.BUILDING_STANDARD_G:
                SendBuildEvents("Base_Crate", CrystalsAmount, buildOrUpgrade);
                break;
        }
    }

    /// <summary>
    /// Before the tutorial is seen, building is started for free with no cost check and no
    /// analytics. After that, the missing amount is cost minus held crystals. For example, a cost
    /// of 120 with 100 held gives 20 and opens the not-enough-resources popup with 20; with 150
    /// held it gives -30 and the build goes ahead.
    /// </summary>
    public void BuildPressed()
    {
        if (this.BaseController.GetTutorialSeen() == false)
        {
            BaseController.StartBuilding(AssignedBuildingType);
        }
        else
        {
            int MissingCrystals = CrystalsAmount - GameData.Instance.getCrystals();
            if (MissingCrystals > 0)
            {
                BaseController.ShowNotEnoughResourcesPopup(MissingCrystals, AssignedBuildingType);
            }
            else
            {
                // The Android back-button handler is cleared before spending and starting the
                // build.
                AndroidBackButtonManager.Instance.SetAndroidBackButton(null);

                SpendCoinsAndCrystals(CoinsAmount, CrystalsAmount);
                BaseController.StartBuilding(AssignedBuildingType);
                SendBuildingAnalytics(AssignedBuildingType, CrystalsAmount, "build");
            }
        }
    }

    /// <summary>
    /// Upgrades without the crystal check, spending the cached costs, then asking BaseController to
    /// upgrade and logging an "upgrade" event.
    /// </summary>
    public void AutoUpgradePress()
    {
        SpendCoinsAndCrystals(CoinsAmount, CrystalsAmount);
        BaseController.UpgradeBuilding();
        SendBuildingAnalytics(AssignedBuildingType, CrystalsAmount, "upgrade");
    }

    /// <summary>
    /// Follows the same cost rule as BuildPressed, but uses the upgrade popup and
    /// BaseController.UpgradeBuilding. Here spending happens before the back-button handler is
    /// cleared. During the tutorial the upgrade is free and sends no analytics.
    /// </summary>
    public void UpgradePressed()
    {
        if (this.BaseController.GetTutorialSeen() == true)
        {

            int MissingCrystals = CrystalsAmount - GameData.Instance.getCrystals();
            if (MissingCrystals > 0)
            {
                BaseController.ShowNotEnoughResourcesForUpgradePopup(MissingCrystals, AssignedBuildingType);
            }
            else
            {
                SpendCoinsAndCrystals(CoinsAmount, CrystalsAmount);
                AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
                BaseController.UpgradeBuilding();
                SendBuildingAnalytics(AssignedBuildingType, CrystalsAmount, "upgrade");
            }
        }
        else
        {
            AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
            BaseController.UpgradeBuilding();
        }
    }

    /// <summary>
    /// Lets the instant upgrade go ahead when the cached gem price is at most the player's gem
    /// balance. No gems are deducted in this method itself. If the player has too few gems, the gem
    /// shop is opened on a fully black background instead.
    /// </summary>
    public void InstantUpgradePressed()
    {
        if (InstantGemsAmount <= GameData.Instance.getGems())
        {
            BaseController.InstantUpgradeBuilding();
            SWRVE.SendUserAttributes();
            SWRVE.SendPurchase("Base_InstantUpgrade", "HC", InstantGemsAmount, 1);
        }
        else
        {
            BaseController.SetGemsShopBackgroundFullBlack();
            BaseController.ShowGemsShop(2);
        }
    }


    public BaseBuildingType GetAssignedBuildingType()
    {
        return AssignedBuildingType;
    }

    /// <summary>
    /// Fills the header, description and the two upgrade columns for a building at CurrentLevel.
    /// UpgradeDescription gets the current bonus and UpgradeToDescription gets the gain at
    /// CurrentLevel + 1, highlighted. Types without a case, including BUILDING_STANDARD_D, end up
    /// with both columns empty.
    /// </summary>
    public void SetUpgradeBuildingInformation(BuildingConfig BuildingCfg, int CurrentLevel)
    {
        BaseControllerFetch();
        // The title reads as the localized name, a dash, and the localized level text with
        // CurrentLevel as {0}.
        SetName(Localizer.text(BuildingCfg.Name) + " - " + string.Format(Localizer.text("BASE_BUILD_LEVEL"), CurrentLevel));
        SetDescription(Localizer.text(BuildingCfg.Description));
        SetUpgradeToLevel(CurrentLevel + 1);

        string _UpgradeDescription = string.Empty;
        string _UpgradeToDescription = string.Empty;
        switch (BuildingCfg.Type)
        {
            case BaseBuildingType.BUILDING_STANDARD_A:
                if (BuildingCfg.BuildLevels != null)
                {
                    float XPBoostLevelOld = 0.0f, HPBoostLevelOld = 0.0f,
                          XPBoostLevelNew = 0.0f, HPBoostLevelNew = 0.0f;
                    int _VisualTierLevelOld = 0, _VisualTierLevelNew = 0;
                    // Takes the rows whose Level equals the current and the next level; a missing
                    // row leaves 0, and if several rows match, the last one wins. For example, an
                    // XP boost of 0.10 going to 0.15 shows the current bonus as 10 and the gain as
                    // "+5%".
                    foreach (BaseBuildingConfigArmoryBuildingParams _b in BaseBuildingConfig.Instance.ArmoryIngameParams)
                    {
                        if (_b.Level == CurrentLevel) {
                            XPBoostLevelOld = _b.XPBoost;
                            HPBoostLevelOld = _b.HPBoost;
                            _VisualTierLevelOld = _b.VisualTier;
                        }
                        if (_b.Level == CurrentLevel + 1) {
                            XPBoostLevelNew = _b.XPBoost;
                            HPBoostLevelNew = _b.HPBoost;
                            _VisualTierLevelNew = _b.VisualTier;
                        }
                    }

                    _UpgradeDescription += string.Format(Localizer.text("BASE_BUILD_XPBONUS"), (int)(XPBoostLevelOld * 100));
                    // Casting to int truncates toward zero, so fractional percentages are cut off,
                    // not rounded.
                    _UpgradeToDescription += "<color=#11ff44>+" + (int)((XPBoostLevelNew - XPBoostLevelOld) * 100) + "%</color>";
                    
                    _UpgradeDescription += "\n" + string.Format(Localizer.text("BASE_BUILD_HPBONUS"), (int)(HPBoostLevelOld * 100));
                    _UpgradeToDescription += "\n<color=#11ff44>+" + (int)((HPBoostLevelNew - HPBoostLevelOld) * 100) + "%</color>";
                }

                break;
            case BaseBuildingType.BUILDING_STANDARD_B:
                float GrindingPerHour = 0.0f, GrindingPerHourNew = 0.0f;
                if (BuildingCfg.GrindLevels != null)
                {
                    if (BuildingCfg.GrindLevels.Count > 0)
                    {
                        // Grind levels are 1-based, so level N reads array index N - 1. The rate
                        // per second is multiplied by 3600 to get an hourly figure; for example,
                        // 0.5 per second shows as 1800 per hour.
                        if (BuildingCfg.GrindLevelsAsArray.Length > 0 && CurrentLevel <= BuildingCfg.GrindLevelsAsArray.Length)
                        {
                            GrindingPerHour = BaseController.GrindAmountPerSecond(BuildingCfg.GrindLevelsAsArray[CurrentLevel - 1].TimeUnit,
                                                                                                      BuildingCfg.GrindLevelsAsArray[CurrentLevel - 1].TimeUnitsAmount,
                                                                                                      BuildingCfg.GrindLevelsAsArray[CurrentLevel - 1].AmountPerTime) * 60 * 60;
                        }
                        else
                        {
                            Debug.LogError("Wrong Configuration of GrindLevels...");
                        }
                    
                        // At the last configured level there is no next entry, so the gain stays 0
                        // and nothing is added to the second column.
                        if (CurrentLevel < BuildingCfg.GrindLevelsAsArray.Length)
                        {
                            if (BuildingCfg.GrindLevelsAsArray.Length > 0 && CurrentLevel + 1 <= BuildingCfg.GrindLevelsAsArray.Length)
                            {
                                // The gain is the next level's hourly rate minus the current one,
                                // each truncated to int first; for example, 2700 - 1800 shows
                                // "+900".
                                GrindingPerHourNew = (int)(BaseController.GrindAmountPerSecond(BuildingCfg.GrindLevelsAsArray[CurrentLevel].TimeUnit,
                                                                                                               BuildingCfg.GrindLevelsAsArray[CurrentLevel].TimeUnitsAmount,
                                                                                                               BuildingCfg.GrindLevelsAsArray[CurrentLevel].AmountPerTime) * 60 * 60) - (int)GrindingPerHour;
                            }
                            else
                            {
                                Debug.LogError("Wrong Configuration of GrindLevels...");
                            }
                        }

                        _UpgradeDescription += string.Format(Localizer.text("BASE_BUILD_CRYSTALS_PER_HOUR"), (int)GrindingPerHour);
                    
                        if (GrindingPerHourNew > 0)
                            _UpgradeToDescription += "<color=#11ff44>+" + (int)GrindingPerHourNew + "</color>";
                    }
                }
 
                break;
            case BaseBuildingType.BUILDING_STANDARD_C:
                if (BuildingCfg.BuildLevels != null)
                {
                    float CoinDropBonusOld = 0.0f, CoinDropBonusNew = 0.0f;
                    // Coin drop bonus follows the armory pattern: rows are matched by level, and
                    // both the bonus and its gain are shown as truncated percentages.
                    foreach (BaseBuildingConfigCoinDropBonusParams _b in BaseBuildingConfig.Instance.CoinDropBonusIngameParams)
                    {
                        if (_b.Level == CurrentLevel)
                        {
                            CoinDropBonusOld = _b.CoinDropBonus;
                        }
                        if (_b.Level == CurrentLevel + 1)
                        {
                            CoinDropBonusNew = _b.CoinDropBonus;
                        }
                    }

                    _UpgradeDescription += string.Format(Localizer.text("BASE_BUILD_COIN_DROPRATE_BONUS"), (int)(CoinDropBonusOld * 100));
                    _UpgradeToDescription += "<color=#11ff44>+" + (int)((CoinDropBonusNew - CoinDropBonusOld) * 100) + "%</color>";
                }
                
                break;
            case BaseBuildingType.BUILDING_STANDARD_E:
                if (BuildingCfg.BuildLevels != null)
                {
                    float DamageBoostLevelOld = 0.0f, HPBoostLevelOld = 0.0f,
                          DamageBoostLevelNew = 0.0f, HPBoostLevelNew = 0.0f;
                    int _VisualTierLevelOld = 0, _VisualTierLevelNew = 0;
                    // Robot workshop rows are matched by level like the armory. The damage gain
                    // goes to the second column, while the HP bonus line is added only to the
                    // current description.
                    foreach (BaseBuildingConfigRobotWorkshopParams _b in BaseBuildingConfig.Instance.RobotWorkshopIngameParams)
                    {
                        if (_b.Level == CurrentLevel)
                        {
                            DamageBoostLevelOld = _b.DamageBoost;
                            HPBoostLevelOld = _b.HPBoost;
                            _VisualTierLevelOld = _b.VisualTier;
                        }
                        if (_b.Level == CurrentLevel + 1)
                        {
                            DamageBoostLevelNew = _b.DamageBoost;
                            HPBoostLevelNew = _b.HPBoost;
                            _VisualTierLevelNew = _b.VisualTier;
                        }
                    }

                    _UpgradeDescription += string.Format(Localizer.text("BASE_BUILD_DMGBONUS"), (int)(DamageBoostLevelOld * 100));
                    _UpgradeToDescription += "<color=#11ff44>+" + (int)((DamageBoostLevelNew - DamageBoostLevelOld) * 100) + "%</color>";

                    _UpgradeDescription += "\n" + string.Format(Localizer.text("BASE_BUILD_HPBONUS"), (int)(HPBoostLevelOld * 100));
                }

                break;
            case BaseBuildingType.BUILDING_STANDARD_F:
                if (BuildingCfg.StorageLevels != null)
                {
                    // The current capacity comes from BaseController's maximum crystal storage
                    // rather than from this building's level table.
                    int CrystalCapacityLevelOld = BaseController.GetMaximumStorageCapacity(BuildingResourceType.RESOURCE_CRYSTAL);
                    _UpgradeDescription += string.Format(Localizer.text("BASE_BUILD_CRYSTALS_CAPBONUS"), CrystalCapacityLevelOld);

                    int CrystalCapacityLevelNew = 0;
                    // The next level's capacity is read at index CurrentLevel, which is the
                    // 1-based level CurrentLevel + 1. It is shown as "+N" using the stored
                    // capacity value itself, not a difference.
                    if (BuildingCfg.StorageLevels.Count > 0 && CurrentLevel < BuildingCfg.StorageLevelsAsArray.Length)
                    {
                        if (BuildingCfg.StorageLevelsAsArray.Length > 0 && CurrentLevel + 1 <= BuildingCfg.StorageLevelsAsArray.Length)
                        {
                            CrystalCapacityLevelNew = BuildingCfg.StorageLevelsAsArray[CurrentLevel].GrindStorageCapacity;
                        }
                        else
                        {
                            Debug.LogError("Wrong Configuration of Storage Levels...");
                        }
                    }

                    if (CrystalCapacityLevelNew > 0)
                        _UpgradeToDescription += "<color=#11ff44>+" + CrystalCapacityLevelNew + "</color>";
                }

                break;
            case BaseBuildingType.BUILDING_STANDARD_G:
                if (BuildingCfg.BuildLevels != null)
                {
                    // Both factors default to 1, which reads as a 0% reduction when no craft level
                    // data applies.
                    float CraftingTimeDecreaseFactorAmount = 1;
                    float CraftingTimeDecreaseFactorAmountNew = 1;

                    if (BuildingCfg.CraftLevels.Count > 0)
                    {
                        if (BuildingCfg.CraftLevelsAsArray.Length > 0 && CurrentLevel <= BuildingCfg.CraftLevelsAsArray.Length)
                        {

                            CraftingTimeDecreaseFactorAmount = BuildingCfg.CraftLevelsAsArray[CurrentLevel - 1].CraftingTimeDecreseFactorAmount;
                        }
                        else
                        {
                            Debug.LogError("Wrong Configuration of Craft Levels...");
                        }

                        if (CurrentLevel + 1 <= BuildingCfg.CraftLevelsAsArray.Length)
                        {
                            if (BuildingCfg.CraftLevelsAsArray.Length > 0 && CurrentLevel + 1 <= BuildingCfg.CraftLevelsAsArray.Length)
                            {
                                CraftingTimeDecreaseFactorAmountNew = BuildingCfg.CraftLevelsAsArray[CurrentLevel].CraftingTimeDecreseFactorAmount;
                            }
                            else
                            {
                                Debug.LogError("Wrong Configuration of Craft Levels...");
                            }
                        }
                    
                        // The factor multiplies crafting time, so the reduction shown is 100 minus
                        // the factor as a percentage; for example, 0.8 displays as 20%.
                        _UpgradeDescription += string.Format(Localizer.text("BASE_CRAFT_TIME"), 100 - (int)(CraftingTimeDecreaseFactorAmount * 100)) + "%";
                    
                        // The second column appears only when the next factor is smaller; for
                        // example, going from 0.8 to 0.7 adds "+10%".
                        if (CraftingTimeDecreaseFactorAmount - CraftingTimeDecreaseFactorAmountNew > 0)
                            _UpgradeToDescription += "<color=#11ff44>+" + (int)((CraftingTimeDecreaseFactorAmount - CraftingTimeDecreaseFactorAmountNew) * 100) + "%</color>";
                    }
                }
   
                break;
        }
        SetUpgradeDescription(_UpgradeDescription);
        SetUpgradeToDescription(_UpgradeToDescription);
    }

	/// <summary>
	/// Renames the fake button's GameObject; a missing FakeButton reference is ignored.
	/// </summary>
	public void SetFakeButtonName(string NewName)
	{
		if (FakeButton != null)
		{
			FakeButton.gameObject.name = NewName;
		}
	}

	/// <summary>
	/// Writes the text into the first Text under ButtonHint and restarts its Typewriter before the
	/// hint is activated. ButtonHint must have both components in its children.
	/// </summary>
	public void ShowHint(string text)
	{
		ButtonHint.GetComponentInChildren<Text>().text = text;
		ButtonHint.GetComponentInChildren<Typewriter>().reset();
		ButtonHint.SetActive(true);
	}

    /// <summary>
    /// Sets the flag that Update reads to force the tutorial cover on after the tutorial is seen;
    /// OnDisable resets it.
    /// </summary>
    public void SetTutorialCover(bool state)
    {
        PermamentTutorialCover = state;
    }
}
