/*
 * Builds the scrollable list of buildings that can be placed in the base slot the player selected.
 * ShowBuildingList reads the slot from BaseController and clears old entries. It then walks
 * BuildingsOrder and creates one BaseBuildingPanel per building that fits the slot type and
 * instance limit, filling in icon, texts, first build time, first price and availability. A hint
 * stored earlier by SetBuildingListHintOnBuilding goes to one building type, the other panels get
 * a tutorial cover, and the hint is cleared once the list is built. HideBuildingList reverses the
 * panel and window-stack state, while RefreshBuildingsList and AutoBuyBuildingClick act on panels
 * that already exist.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class BaseBuildingBuildingScrollHandler : MonoBehaviour
{
    public BaseController BaseController;
    public BaseBuildingInGameTutorial TutorialHandler;

    public GameObject BuildingsScroll;
    public GameObject BuildingsContainer;
    public Text BuildingsContainerNoElementsText;
    public GameObject BuildingsContainerElementPrefab;
    public List<BaseBuildingType> BuildingsOrder;

    public BaseBuildingInGameTutorial BaseBuildingInGameTutorialRef;
    public GameObject CloseButton;

    /// <summary>
    /// Holds the slot index only while ShowBuildingList runs and is reset to -1 at its end.
    /// </summary>
    private int SlotIndexSelectedByPlayer = -1;
    /// <summary>
    /// Hint request consumed by the next ShowBuildingList, which resets this flag afterwards.
    /// </summary>
    private bool ShowHintOnBuilding = false;
    private BaseBuildingType ShowHintOnBuildingType;
    private string HintTextToShow;

    private void OnEnable()
    {
        // The close button is active exactly when BaseController.GetTutorialSeen returns true.
        CloseButton.SetActive(this.BaseController.GetTutorialSeen());
    }

    public void SetBuildingListHintOnBuilding(BaseBuildingType showHintOnBuildingType, string hintTextToShow)
    {
        ShowHintOnBuilding = true;
        ShowHintOnBuildingType = showHintOnBuildingType;
        HintTextToShow = hintTextToShow;
    }

    public void ShowBuildingList()
    {
        bool InTutorial = this.BaseController.GetTutorialSeen();
        SlotIndexSelectedByPlayer = this.BaseController.GetSlotIndexSelectedByPlayer();
        int tempSlotBuildingIndex = this.BaseController.SlotBeingBuiltIndex;
        // ShowBuildingList expects BaseController to report a selected slot, since the index goes
        // straight into SlotList.
        BaseSlot SlotReference = this.BaseController.SlotList[SlotIndexSelectedByPlayer];

        // Horizontal scrolling, and the back-button binding further down, both follow the
        // GetTutorialSeen value held in InTutorial.
        BuildingsScroll.GetComponent<ScrollRect>().horizontal = InTutorial;

        if (this.BaseController.GetBuildingListPanelIsActive())
        {
            //means that the menu is visible at moment so we have to clear it to create new elements
            foreach (Transform child in BuildingsContainer.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
        }

        this.BaseController.SetBuildingListPanelIsActive(true);

        // If another slot is currently being built (SlotBeingBuiltIndex not -1 and not the
        // selected slot), only the upgrade-in-progress panel is shown and no list is built.
        if (SlotIndexSelectedByPlayer != tempSlotBuildingIndex && tempSlotBuildingIndex != -1)
        {
            this.BaseController.ShowUpgradeInProgressPanel();
        }
        else
        {
            if (InTutorial)
            {
                AndroidBackButtonManager.Instance.SetAndroidBackButton(this.BaseController.HideBuildingListByClickingOutside);
            }

            BuildingsContainerNoElementsText.gameObject.SetActive(false);

            BuildingsScroll.SetActive(true);

            foreach (Transform child in BuildingsContainer.transform)
            {
                GameObject.Destroy(child.gameObject);
            }

            Vector3 tempStartLocation = BuildingsContainer.transform.position;
            // The first element is centred 2.5 units right of the container and each later one is
            // magicOffset (5) units further, so the third shown element sits at +12.5.
            tempStartLocation.x = tempStartLocation.x + 2.5f; //first element center

            int validElementIndex = 0;
            int magicOffset = 5;
            int configurationElementIndex = -1;
            // Visits every index of BuildingsOrder. Skipped entries don't advance
            // validElementIndex, so the shown panels stay evenly spaced without gaps.
            while (configurationElementIndex < BuildingsOrder.Count - 1)
            {
                configurationElementIndex++;

                // Every type in BuildingsOrder must be a key of BuildingsConfigurationDictionary,
                // or the indexer throws KeyNotFoundException.
                BuildingConfig TempConfigObject = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary[BuildingsOrder[configurationElementIndex]];

                // A building is listed only if its MaximumBuildLevel equals its BuildLevels count
                // and its SlotType matches the selected slot.
                if (TempConfigObject.MaximumBuildLevel == TempConfigObject.BuildLevels.Count && TempConfigObject.SlotType == SlotReference.Type)
                {
                    // A limit below 1 means no cap. Otherwise a type that is already built that
                    // many times is left out.
                    if (TempConfigObject.MaximumNumberOfInstances >= 1)
                    {
                        int AlreadyBuildThisTypeNumber = this.BaseController.GetAlreadyBuiltNumber(TempConfigObject.Type);
                        if (AlreadyBuildThisTypeNumber >= TempConfigObject.MaximumNumberOfInstances) continue; // go to next entry, do not display this option
                    }

                    //prefab construction
                    int TempBuildTimeNumberInSeconds = 3600;
                    TimeUnit DisplayTimeUnit = TimeUnit.TIMEUNIT_HOUR;
                    int DisplayBuildTimeUnitNumber = 1;

                    // Index 0 of the build times and prices describes the first build, which is
                    // what a new building shows.
                    TempBuildTimeNumberInSeconds = BaseController.TimeUnitToSeconds(
                                 TempConfigObject.BuildTimesAsArray[0].TimeUnit,
                                 TempConfigObject.BuildTimesAsArray[0].TimeUnitsAmount);

                    DisplayTimeUnit = TempConfigObject.BuildTimesAsArray[0].TimeUnit;
                    DisplayBuildTimeUnitNumber = TempConfigObject.BuildTimesAsArray[0].TimeUnitsAmount;

                    // With time gates off, the panel shows a build time of 0.
                    if(!BaseController.GetTimeGatesEnabled())
                        DisplayBuildTimeUnitNumber = 0;

                    int BuildingCrystalCost = TempConfigObject.BuildPricesAsArray[0].CrystalAmount;
                    int BuildingCoinCost = TempConfigObject.BuildPricesAsArray[0].CoinAmount;

                    GameObject tempBuildingPanelPrefab = (GameObject)Instantiate(BuildingsContainerElementPrefab);

                    tempBuildingPanelPrefab.transform.SetParent(BuildingsContainer.transform, false);
                    Vector3 finalPosition = tempStartLocation + new Vector3(magicOffset * validElementIndex, 0, 0);
                    tempBuildingPanelPrefab.transform.position = finalPosition;
                    validElementIndex++;

                    BaseBuildingPanel BuildingBaseElementScript = tempBuildingPanelPrefab.GetComponent<BaseBuildingPanel>();

                    // building rendered icon
                    RenderTexture RenderedIcon = null;
                    if(BaseBuildingRenderedTextures.Instance != null)
                    {
                        RenderedIcon = BaseBuildingRenderedTextures.Instance.GetBuildingIconTexture(TempConfigObject.Type, 1);
                    }

                    BuildingBaseElementScript.SetBuildingIcon(RenderedIcon);
                    BuildingBaseElementScript.SetName(Localizer.text(TempConfigObject.Name));
                    BuildingBaseElementScript.SetDescription(Localizer.text(TempConfigObject.Description));
                    BuildingBaseElementScript.SetBuildTime(DisplayTimeUnit, DisplayBuildTimeUnitNumber);
                    BuildingBaseElementScript.SetCrystalsAmount(BuildingCrystalCost);
                    BuildingBaseElementScript.SetCoinsAmount(BuildingCoinCost);
                    BuildingBaseElementScript.SetBuildingType(TempConfigObject.Type);
                    BuildingBaseElementScript.SetFirstBuild(true);
                    // Names follow display position (BuildButton_0, BuildButton_1, ...), so 1 is
                    // subtracted because the index was already advanced.
                    BuildingBaseElementScript.SetFakeButtonName("BuildButton_" + (validElementIndex - 1));

                    // A return of 0 means the player level allows building at SlotReference.Level
                    // + 1; any other value is passed to the panel unchanged.
                    int req = this.BaseController.CheckBuildingUpgradeByPlayerLevelAvailability(TempConfigObject, SlotReference.Level + 1);
                    if (req == 0)
                    {
                        BuildingBaseElementScript.SetBuildingAvailability(0);
                    }
                    else
                    {
                        BuildingBaseElementScript.SetBuildingAvailability(req);
                    }

                    // For a building the player level allows, missing coins or resources mark it
                    // -1.
                    if (req == 0)
                    {
                        bool IsAvailableNow = this.BaseController.CheckBuildingUpgradeByCoinsAndResourcesAvailability(TempConfigObject, SlotReference.Level);
                        if (IsAvailableNow == false)
                        {
                            BuildingBaseElementScript.SetBuildingAvailability(-1);
                        }
                    }

                    // Only while a hint is pending: the matching type shows the hint text and
                    // every other panel gets a tutorial cover.
                    if(ShowHintOnBuilding)
                    {
                        if(ShowHintOnBuildingType == TempConfigObject.Type)
                        {
                            BuildingBaseElementScript.ShowHint(HintTextToShow);
                        }
                        else
                        {
                            BuildingBaseElementScript.SetTutorialCover(true);
                        }
                    }
                }
                // Activation happens inside the loop, so an empty BuildingsOrder never reaches
                // this line.
                gameObject.SetActive(true);
            }
            // If nothing passed the filters, the no-elements text is shown instead of an empty
            // list.
            if (validElementIndex == 0)
            {
                BuildingsContainerNoElementsText.gameObject.SetActive(true);
            }

            this.BaseController.SetBuildingListPanelIsActive(true);
            this.BaseController.SetOnUiPanelIsShownAction(true);
            // Pushed onto the GameData window stack; HideBuildingList pops it, so each show needs
            // a matching hide.
            GameData.Instance.pushWindowOnStack(gameObject);
            ShowHintOnBuilding = false;
            SlotIndexSelectedByPlayer = -1;
        }
    }

    public void HideBuildingList()
    {
        foreach (Transform child in BuildingsContainer.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        gameObject.SetActive(false);

        this.BaseController.SetBuildingListPanelIsActive(false);
        this.BaseController.SetOnUiPanelIsShownAction(false);
        AndroidBackButtonManager.Instance.ClearAndroidBackButton();
        this.BaseController.ResetNumberOfUiPanelIsShownAtTheMoment();
        GameData.Instance.popLastWindowFromStack();
    }

    /// <summary>
    /// Only re-checks coin and resource availability on existing panels without rebuilding them. It
    /// does nothing while the panel is flagged inactive.
    /// </summary>
    public void RefreshBuildingsList()
    {
        if (this.BaseController.GetBuildingListPanelIsActive())
        {
            foreach (Transform child in BuildingsContainer.transform)
            {
                BaseBuildingPanel tempBuildingPanel = child.gameObject.GetComponent<BaseBuildingPanel>();
                if (tempBuildingPanel != null)
                {
                    tempBuildingPanel.RefreshCoinAndResourceBuildingAvailability();
                }
            }
        }
    }

    /// <summary>
    /// Presses auto-build on every listed panel of the given type; if the type isn't listed,
    /// nothing happens.
    /// </summary>
    public void AutoBuyBuildingClick(BaseBuildingType BuildingType)
    {
        foreach (Transform child in BuildingsContainer.transform)
        {
            BaseBuildingPanel tempBuildingPanel = child.gameObject.GetComponent<BaseBuildingPanel>();
            if (tempBuildingPanel != null && tempBuildingPanel.GetAssignedBuildingType() == BuildingType)
            {
                tempBuildingPanel.AutoBuildPress();
            }
        }
    }

}
