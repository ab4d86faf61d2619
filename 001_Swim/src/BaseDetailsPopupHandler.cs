/*
 * Shows the base details popup. It has a 3D building rendered into raw images, a play area that
 * stays locked below the unlock level, and a panel that either offers crystals to claim or points
 * to crate crafting. OnEnable works out the crate state from the remote "CratePanelSlots" array
 * and starts UpdateBuildingInfo. That loop opens the popup once, then refreshes everything every
 * 250 ms, spawning either the building under construction or a random preset. OnDisable destroys
 * the spawned model and the render texture, resets the flags and stops the loop, so each opening
 * starts from scratch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BaseDetailsPopupHandler : MonoBehaviour {

	//UI structures root
	public GameObject PopupRoot;

	//Highlight Random building images
	public RawImage BaseModePreviewRawImage;
	public RawImage BaseBuildingRawImage;

	//Enter button
	public Button EnterBaseButton;


	//Random Buildings Wrapper
	public GameObject RandomBuildingWrapper;

	//Specific images
	public RawImage RandomBuildingRawImage;

	//Text
	public Text RandomBuildingNameText;
	public Text RandomBuildingDescriptionText;

	//Building Specific Wrapper
	public GameObject BuildingWrapper;

	//Specific images
	public RawImage BuildingRawImage;

	//Texts
	public Text BuildingNameText;
	public Text BuildingLevelText;
	public Text BuildingDescriptionText;
	public Text BuildingTimerText;

	//CStreaming random buildings
	public string RandomBuildingsPrefabPath;
	/// <summary>
	/// Presets that hold a prefab path, a building type and a transform. They are used for random
	/// picks and, matched by type, to place a building under construction.
	/// </summary>
	public List<BaseDetails3dRandomBuilding> RandomBuildings;

	//3d scene for random building
	public GameObject RandomBuilding3dSceneWrapper;
	public GameObject RandomBuilding3dSceneRoot;
	public Material BuildingObjectOverrideMaterial;

	//BuildingInProgressWrapper
	public GameObject BuildingInProgressWrapper;
	private float BuildingInProgressWrapperTopYPosition = 85;
	private float BuildingInProgressWrapperCenterYPosition = -85;
	public Text BuildingInProgressName;
	public Text BuildingInProgressLevel;
	public Text BuildingInProgressTimeLeft;

	//Resources state
	public GameObject ResourcesWrapper;
	public Text ResourceAmountToClaim;
	public DelayedButton ClaimButton;

	//Claim button colors
	public Image ClaimButtonBackgroundImage;
	public Image ClaimButtonTopImage;
	public Color ClaimButtonActiveBackgroundColor;
	public Color ClaimButtonActiveTopColor;
	public Color ClaimButtonDisabledBackgroundColor;
	public Color ClaimButtonDisabledTopColor;


	//Play button
	public GameObject PlayButtonWrapper;
	public Button PlayButton;
	public GameObject PlayButtonSprite;
	public GameObject LockIcon;

	//Hints
	public GameObject HintWrapper;
	public Text HintText;

	//CheckInternet cnnetion module
	public CheckInternetConnection checkInternetConnection; 

	//Data pullers
	private bool BaseIsLocked = false;
	public BaseController BaseControllerRef;

	//BuildingInfo
	private bool BuildingPresent;

	//Random building info
	private bool RandomBuildingPresent;
	/// <summary>
	/// Starts at -1 so the first pick can be any index. Each later pick must differ from the
	/// previous one, so reopening the popup shows a different building.
	/// </summary>
	private int LastRandomBuildingIndex = -1;

	//Spawned Building
	private GameObject Building;
	private GameObject CurrentRandomBuilding;
	private RenderTexture RT;

	//Anim
	private bool IsBuildingInProgressWrapperCenterPosition;
	private bool IsMoving;

	/// <summary>
	/// Cleared in OnDisable so that the first-pass setup in UpdateBuildingInfo runs again on every
	/// opening.
	/// </summary>
	private bool oneTimeProcessingIsDone = false;
	private WaitForSeconds WFS = CoroutineUtils.General.WaitFor250Ms;

	/// <summary>
	/// The popup starts hidden; UpdateBuildingInfo activates it at the end of the first frame after
	/// the component is enabled.
	/// </summary>
	void Start () {
		PopupRoot.SetActive (false);
	}

	public Text ResourceWrapperTitleTextRef;
	public Text ResourceWrapperClaimButtonTextRef;
	public Image ResourcesAndChestImageRef;
	public Sprite ResourcesIcon;
	public Sprite[] ChestIcons;


	private string ResourcesTitle = "BASEMENU_RESOURCES_TO_CLAIM";
	private string CraftingTitle = "CHESTS_YOU_CAN_CRAFT";

	private string ResourcesClaimButtonText = "BASEMENU_CLAIM";
	private string CraftingPossibleClaimButtonText = "GO_TO_CRAFTING";
	private string CraftingClaimButtonText = "BASEMENU_GO_CLAIM";

	private bool	CratesActive = false;
	private int	CurrentCrystalsAmount = 0;
	/// <summary>
	/// The craftable count is computed only in OnEnable. The refresh loop and ClaimResourcesClicked
	/// reuse it, so a change in crystals while the popup is open does not change it.
	/// </summary>
	private int	CratesPossibleToCraft = 0;
	void OnEnable(){
		GameData.Instance.setAndroidBackButtonAction(CloseClicked);
		//Check what's in the first button
		string[] AllCrateSlots = SWRVE.GetResourceAttributeArray<string>("BaseBuilding", "CratePanelSlots", new string[0]);
		CurrentCrystalsAmount = GameData.Instance.getCrystals();
		CratesPossibleToCraft = 0;
		if(AllCrateSlots.Length > 0){
			CratesActive = true;
			for(int i = 0; i < AllCrateSlots.Length; i++){
				string[] CrateComponents = AllCrateSlots [i].Split(':');
				int CrateCrystalPrice = int.Parse (CrateComponents [1]);
				if(CrateCrystalPrice <= CurrentCrystalsAmount){
					CratesPossibleToCraft++;
				}
			}
		}
		//If the is a crate in progess, the last one shouldn't be counted to allow an option to go to crafting machine
		if (BaseControllerRef.GetCrateCraftingSlotIndex () >= 0) {
			CratesPossibleToCraft--;
		}

		// A chest is claimable when a claim slot is set and its crafting end time has passed on
		// the system clock.
		bool ChestReadyToClaim = BaseControllerRef.GetCrateClaimSlotIndex () > -1 && BaseControllerRef.GetCrateCraftingEndTime () <= Utils.getSystemTimestamp();

		if (CratesPossibleToCraft > 0 || ChestReadyToClaim) {
			if (CratesPossibleToCraft > 0) {
				// The icon index is the craftable count minus one, so one craftable crate shows
				// ChestIcons[0].
				ResourcesAndChestImageRef.sprite = ChestIcons [CratesPossibleToCraft - 1];
			}
			ResourceWrapperTitleTextRef.text = Localizer.text (CraftingTitle);
			if (ChestReadyToClaim) {
				string[] CrateSlots = SWRVE.GetResourceAttributeArray<string>("BaseBuilding", "CratePanelSlots", new string[]{""});
				// The claim slot index selects both the slot entry, whose chest id gives the
				// displayed name, and the icon.
				string[] CrateComponents = CrateSlots [BaseControllerRef.GetCrateClaimSlotIndex ()].Split(':');
				ResourceWrapperTitleTextRef.text = Localizer.text (ChestsConfig.Instance.GetChest (CrateComponents [0]).ChestName);
				ResourcesAndChestImageRef.sprite = ChestIcons [BaseControllerRef.GetCrateClaimSlotIndex ()];
				ResourceWrapperClaimButtonTextRef.text =  Localizer.text (CraftingClaimButtonText);
			} else {
				ResourceWrapperClaimButtonTextRef.text =  Localizer.text (CraftingPossibleClaimButtonText);
			}
		} else {
			ResourceWrapperTitleTextRef.text = Localizer.text (ResourcesTitle);
			ResourceWrapperClaimButtonTextRef.text = Localizer.text (ResourcesClaimButtonText);
			ResourcesAndChestImageRef.sprite = ResourcesIcon;
		}


		StartCoroutine (UpdateBuildingInfo ());
	}

	void OnDisable(){
		oneTimeProcessingIsDone = false;

		// Destroys the render texture created in DoMaterialTextureAndOtherStuff and clears the
		// reference, so the next opening builds a new one.
		if (RT != null) { Destroy (RT); }
		RT = null;

		DestroyCurrentBuilding();
		if (RandomBuildingWrapper != null) {
			RandomBuildingWrapper.SetActive (false);
		}

		if (BaseBuildingRawImage != null) {
			BaseBuildingRawImage.gameObject.SetActive (false);
		}
		if (BuildingRawImage != null) {
			BuildingRawImage.gameObject.SetActive (false);
		}


		if (RandomBuilding3dSceneWrapper != null) {
			RandomBuilding3dSceneWrapper.SetActive (false);
		}
		// Resetting both flags lets the next opening spawn a model again.
		RandomBuildingPresent = false;
		BuildingPresent = false;

		if (GameData.Instance != null) {
			GameData.Instance.setAndroidBackButtonAction(null);
		}

		// Ends the refresh loop and any pending connection retry.
		StopAllCoroutines ();

		clearNotifications ();
	}

	private void DestroyCurrentBuilding(){
		if (CurrentRandomBuilding != null) {
			Destroy (CurrentRandomBuilding);
		}
	}

	/// <summary>
	/// Spawns the model of the building under construction once per opening, guarded by
	/// BuildingPresent. The prefab index is the level capped at 5: level 2 loads index 2, and level
	/// 7 loads index 5. The label shows Level+1, so level 0 reads as 1. A type of BUILDING_NONE
	/// falls back to an empty BuildingConfig.
	/// </summary>
	private void ShowBuildingBeingBuilt(BuildingBeingBuilt buildInfo){
		if (BuildingPresent == false) {
			BuildingConfig Config = new BuildingConfig ();
			if (buildInfo.BuildingType != BaseBuildingType.BUILDING_NONE) {
				BuildingConfig tmp = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary [buildInfo.BuildingType];
				Config = tmp;
			}

			RandomBuilding3dSceneWrapper.SetActive (true);

			DestroyCurrentBuilding ();

			CurrentRandomBuilding = GameObject.Instantiate (Resources.Load<GameObject> (Config.BuildingPrefabsPaths [Mathf.Min(buildInfo.Level, 5)]), RandomBuilding3dSceneRoot.transform);


			//Find Correct Preset
			BaseDetails3dRandomBuilding BuildRotation = new BaseDetails3dRandomBuilding ();
			// The last matching entry in RandomBuildings supplies the transform. If no entry
			// matches, a default-constructed preset is used. The position is lowered by 1.5 units
			// before it is applied.
			for (int i = 0; i < RandomBuildings.Count; i++) {
				if (RandomBuildings [i].BuildingType == buildInfo.BuildingType) {
					BuildRotation = RandomBuildings [i];
				}
			}
			BuildRotation.Position.y -= 1.5f;
			CurrentRandomBuilding.transform.localPosition = BuildRotation.Position;
			CurrentRandomBuilding.transform.eulerAngles = BuildRotation.Rotation;
			CurrentRandomBuilding.transform.localScale = BuildRotation.Scale;


			BuildingNameText.text = Localizer.text (Config.Name);
			BuildingDescriptionText.text = Localizer.text (Config.Description);
			BuildingLevelText.text = Localizer.text ("LEVEL_PREFIX") + " " + (buildInfo.Level+1);

			// Passes the in-progress material as an override, so this model gets no floating
			// motion.
			DoMaterialTextureAndOtherStuff (Config.BuildingInProgressMaterial);

			BuildingPresent = true;

			BuildingRawImage.gameObject.SetActive (true);
			RandomBuildingWrapper.SetActive (false);
			BuildingWrapper.SetActive (true);
		}
	}

	/// <summary>
	/// Spawns a random preset once per opening, guarded by RandomBuildingPresent. The loop keeps
	/// drawing until the index differs from the previous pick.
	/// </summary>
	private void ShowRandomBuilding(){

		// Only toggle on
		if(RandomBuildingPresent == false){
			BaseBuildingRawImage.gameObject.SetActive(true);

			//Show UI
			RandomBuilding3dSceneWrapper.SetActive (true);
			RandomBuildingWrapper.SetActive (true);
			BuildingWrapper.SetActive (false);

			RandomBuildingPresent = true;

			DestroyCurrentBuilding ();

			int Index = -1;
			do{
				Index = Random.Range (0, RandomBuildings.Count);
			}while(LastRandomBuildingIndex == Index);
			LastRandomBuildingIndex = Index;
			//Name
			BaseDetails3dRandomBuilding RandomBuilding = RandomBuildings[Index];
			CurrentRandomBuilding = GameObject.Instantiate (Resources.Load<GameObject>(RandomBuildingsPrefabPath + RandomBuilding.PrefabPath), RandomBuilding3dSceneRoot.transform);
			CurrentRandomBuilding.transform.localPosition = RandomBuilding.Position;
			CurrentRandomBuilding.transform.eulerAngles = RandomBuilding.Rotation;
			CurrentRandomBuilding.transform.localScale = RandomBuilding.Scale;

			// Presets of type BUILDING_NONE leave the name and description texts as they already
			// are.
			if (RandomBuilding.BuildingType != BaseBuildingType.BUILDING_NONE) {
				BuildingConfig Config = BaseBuildingConfig.Instance.BuildingsConfigurationDictionary [RandomBuilding.BuildingType];
				RandomBuildingNameText.text = Localizer.text (Config.Name);
				RandomBuildingDescriptionText.text = Localizer.text (Config.Description);
			}


			DoMaterialTextureAndOtherStuff ();

		}
	}


	/// <summary>
	/// Sets the materials and idle animation on CurrentRandomBuilding, so the model must be spawned
	/// before this call. It builds a square render texture of 512 px, or 256 px at quality 0, in
	/// half-float ARGB when supported or else ARGB32, with 16-bit depth and 2x antialiasing. The
	/// scene camera targets it and both raw images display it. Without an override,
	/// BuildingObjectOverrideMaterial is applied and a SineMovement bobs the model 0.25 units over
	/// a 5 s period.
	/// </summary>
	private void DoMaterialTextureAndOtherStuff(Material MaterialOverride = null){

		if (MaterialOverride != null) {
			BaseControllerRef.SetSkinnedMeshRendererMaterials(CurrentRandomBuilding.gameObject, MaterialOverride);
		} else {
			BaseControllerRef.SetSkinnedMeshRendererMaterials(CurrentRandomBuilding.gameObject, BuildingObjectOverrideMaterial);
		}

		Animator anim = CurrentRandomBuilding.GetComponent<Animator>();
		anim.SetInteger("state", 2);//Idle2

		RenderTextureFormat format = RenderTextureFormat.ARGBHalf;
		if (!SystemInfo.SupportsRenderTextureFormat (format)) {
			format = RenderTextureFormat.ARGB32;
		}

		int size = 512;
		if (QualityManager.GetSelectedQuality () == 0) {
			size = 256;
		}
		// Destroys any earlier texture first, because a second call in the same opening would
		// otherwise leave the old one allocated.
		if (RT != null) { Destroy (RT); }
		RT = new RenderTexture (size, size, 16, format);
		RT.antiAliasing = 2;
		RT.Create();

		Camera BuildingCamera = RandomBuilding3dSceneWrapper.GetComponentInChildren<Camera> ();
		BuildingCamera.targetTexture = RT;

		BaseBuildingRawImage.texture = RT;
		BuildingRawImage.texture = RT;
		BuildingCamera.Render ();

		if (MaterialOverride == null) {
			SineMovement SineMove = CurrentRandomBuilding.gameObject.AddComponent<SineMovement> ();
			SineMove.MaxPositionOffset = new Vector3 (0, 0.25f, 0);
			SineMove.SinePeroid = 5;
			SineMove.TimeOffset = 0;
		}
	}

	/// <summary>
	/// Runs until OnDisable stops it; each pass waits for the end of the frame and then 250 ms. The
	/// first pass opens the popup and starts a looping ping-pong pulse of the play button to 0.95
	/// scale. It also clears notifications, sends the click event and records whether the player
	/// level is below the unlock level. The lock state is not checked again while the popup stays
	/// open.
	/// </summary>
	private IEnumerator UpdateBuildingInfo(){

		while (true) {

			yield return CoroutineUtils.General.WaitForEndOfFrame;

			if (!oneTimeProcessingIsDone) {
				PopupRoot.SetActive (true);


				iTween.ScaleTo (PlayButtonSprite, new Hashtable {
					{"scale", new Vector3 (0.95f, 0.95f, 0.95f)},
					{"time", 0.4f},
					{"islocal", true},
					{"easetype", iTween.EaseType.easeInOutCubic},
					{"looptype", iTween.LoopType.pingPong}
				});

				clearNotifications ();
				sendSWRVEEvent ();

				//Check if base is locked
				BaseIsLocked = GameData.Instance.getPlayerLevel () < BaseBuildingConfig.Instance.BaseBuildingUnlockLevel;

				oneTimeProcessingIsDone = true;
			}


			// Reads the crystals collected while away and the storage cap.
			int CurrentResourceAmount = BaseControllerRef.GetGrindedOffline(BuildingResourceType.RESOURCE_CRYSTAL);
			int MaxResourceAmount = BaseControllerRef.GetMaximumStorageCapacity (BuildingResourceType.RESOURCE_CRYSTAL);

			if (!BaseIsLocked) {
				PlayButtonWrapper.SetActive (true);
				BuildingInProgressWrapper.SetActive (false);

				BuildingBeingBuilt BuildInConstruction = BaseControllerRef.GetBuildingBeingBuilt();
				// A building under construction takes priority over the random preview, and its
				// remaining time is formatted by timeInSecondsToDHMS.
				if(BuildInConstruction.BuildingType != BaseBuildingType.BUILDING_NONE){
					BuildingTimerText.text = string.Format(Localizer.text("BASE_BUILDING_TIME_LEFT"),
						Utils.timeInSecondsToDHMS(BuildInConstruction.TimeLeft, 3, false));
					BaseBuildingRawImage.gameObject.SetActive(false);
					RandomBuildingWrapper.SetActive (false);
					ShowBuildingBeingBuilt(BuildInConstruction);
					RandomBuildingWrapper.SetActive (false);
					BuildingWrapper.SetActive (true);
				}else{
					RandomBuildingWrapper.SetActive (true);
					BuildingWrapper.SetActive (false);
					ShowRandomBuilding ();
				}

				LockIcon.SetActive (false);
				HintWrapper.SetActive (false);
			} else {
				// A locked base hides the play button and shows a random building with an
				// unlock-level hint.
				PlayButtonWrapper.SetActive (false);
				IsBuildingInProgressWrapperCenterPosition = true;
				ShowRandomBuilding();
				LockIcon.SetActive (true);
				HintWrapper.SetActive (true);
				HintText.text = Localizer.text ("UNLOCKED_AT_LEVEL_X").Replace ("{0}", BaseBuildingConfig.Instance.BaseBuildingUnlockLevel.ToString ());
				BuildingInProgressWrapper.SetActive (false);
				RandomBuildingWrapper.SetActive (true);
				BuildingWrapper.SetActive (false);
			}

			ResourcesWrapper.SetActive (true);
			bool ChestReadyToClaim = BaseControllerRef.GetCrateClaimSlotIndex () > -1 && BaseControllerRef.GetCrateCraftingEndTime () <= Utils.getSystemTimestamp();
			// The panel switches to crate mode when a crate can be crafted or a chest is ready. In
			// that mode the claim button is always enabled, because it leads to crafting.
			if (CratesPossibleToCraft > 0 || ChestReadyToClaim) {
				ResourceWrapperTitleTextRef.text = Localizer.text (CraftingTitle);
				if (ChestReadyToClaim) {
					ResourceAmountToClaim.text = Localizer.text ("READY_!");
					ResourceWrapperClaimButtonTextRef.text =  Localizer.text (CraftingClaimButtonText);
					string[] AllCrateSlots = SWRVE.GetResourceAttributeArray<string>("BaseBuilding", "CratePanelSlots", new string[]{""});
					string[] CrateComponents = AllCrateSlots [BaseControllerRef.GetCrateClaimSlotIndex ()].Split(':');
					ResourceWrapperTitleTextRef.text = Localizer.text (ChestsConfig.Instance.GetChest (CrateComponents[0]).ChestName);
					ResourcesAndChestImageRef.sprite = ChestIcons [BaseControllerRef.GetCrateClaimSlotIndex ()];
				} else {
					ResourcesAndChestImageRef.sprite = ChestIcons [CratesPossibleToCraft - 1];
					// For example, two craftable crates show "2 / 3" and ChestIcons[1].
					ResourceAmountToClaim.text = "" + CratesPossibleToCraft + " / 3";
					ResourceWrapperClaimButtonTextRef.text = Localizer.text (CraftingPossibleClaimButtonText);
				}
				ClaimButton.interactable = true;
				ClaimButtonBackgroundImage.color = ClaimButtonActiveBackgroundColor;
				ClaimButtonTopImage.color = ClaimButtonActiveTopColor;
			} else {
				ResourcesAndChestImageRef.sprite = ResourcesIcon;
				ResourceWrapperTitleTextRef.text = Localizer.text (ResourcesTitle);
				ResourceWrapperClaimButtonTextRef.text = Localizer.text (ResourcesClaimButtonText);
				// The amount is capped at storage, so 1200 collected with a cap of 1000 reads
				// "1000 / 1000".
				ResourceAmountToClaim.text = Mathf.Min (CurrentResourceAmount, MaxResourceAmount) + " / " + MaxResourceAmount;
				// The claim button is enabled only when some crystals have been collected.
				if (BaseControllerRef.GetGrindedOffline (BuildingResourceType.RESOURCE_CRYSTAL) > 0) {
					ClaimButton.interactable = true;
					ClaimButtonBackgroundImage.color = ClaimButtonActiveBackgroundColor;
					ClaimButtonTopImage.color = ClaimButtonActiveTopColor;
				} else {
					ClaimButton.interactable = false;
					ClaimButtonBackgroundImage.color = ClaimButtonDisabledBackgroundColor;
					ClaimButtonTopImage.color = ClaimButtonDisabledTopColor;
				}

			}




			yield return WFS;
		}
	}


	public void EnterBaseClicked(){
		AudioManager.Instance.playSound (SoundIds.SOUND_BUTTONS);
		startBaseBuildingMode ();
	}

	public void CloseClicked(){
		PopupRoot.SetActive (false);
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Moves to the "BaseBuilding" scene unless a transition is already running. When offline after
	/// the tutorial, it shows a connection popup with RetryCheckConnection as the callback. Entry
	/// stops only if showPopup returns true; otherwise it goes ahead.
	/// </summary>
	public void startBaseBuildingMode(){

		if (TransitionManager.Instance.isTransitioning ()) {
			return;
		}
		
		if (!InternetConnectionManager.Instance.isConnected () && GameData.Instance.isTutorialCompleted ()) {
			if (checkInternetConnection.showPopup (RetryCheckConnection)) {
				return;
			}
		}

		SWRVE.SendEvent ("menu.enterSpaceBase");

		//Transition to base
		TransitionManager.Instance.transitionTo ("BaseBuilding");

	}

	private void RetryCheckConnection()
	{
		StartCoroutine (RetryCheckConnectionRoutine ());
	}

	/// <summary>
	/// Waits 100 ms from the CoroutineUtils.Realtime set, then calls startBaseBuildingMode again,
	/// so every check repeats.
	/// </summary>
	IEnumerator RetryCheckConnectionRoutine()
	{
		yield return CoroutineUtils.Realtime.WaitFor100Ms;
		startBaseBuildingMode ();
	}

	/// <summary>
	/// Resets the saved completed-building notification id, and saves, only when an id is set
	/// (&gt;= 0). It then hides the menu hint and refreshes the menu notification.
	/// </summary>
	private void clearNotifications(){
		if (GameData.Instance && GameData.Instance.GetBaseBuilderData ().BuildingCompletedSlotIdForNotification >= 0) {
			GameData.Instance.GetBaseBuilderData ().BuildingCompletedSlotIdForNotification = -1;
			GameData.Instance.savePlayerData ();
		}
		BaseControllerRef.MenuSpaceBaseNotificationHint.SetActive (false);
		BaseControllerRef.UpdateMenuNotification ();
	}

	public void sendSWRVEEvent(){
		SWRVE.SendEvent ("menu.clickSpaceBase");
	}

	/// <summary>
	/// Combines the count from OnEnable with a live chest check. In crate mode it opens the base
	/// with the crafting menu flag set; otherwise it claims crystals if any have been collected.
	/// </summary>
	public void ClaimResourcesClicked(){
		bool ChestReadyToClaim = BaseControllerRef.GetCrateClaimSlotIndex () > -1 && BaseControllerRef.GetCrateCraftingEndTime () <= Utils.getSystemTimestamp();
		if (CratesPossibleToCraft > 0 || ChestReadyToClaim) {
			GameData.Instance.ShowCraftingMenuOnBaseEnter = true;
			startBaseBuildingMode ();
		}else{
			if (BaseControllerRef.GetGrindedOffline (BuildingResourceType.RESOURCE_CRYSTAL) > 0) {
				BaseControllerRef.ClaimCurrentlyGrindedCrystals ();
			}
		}
	}
}
