/*
 * Runs a reward panel in which a chest is tapped open to reveal a skill. baseOnEnable returns
 * every part of the panel to its closed state and wires the two buttons. TapToOpenClicked plays
 * the chest animation and passes a delay to Delayed3DReward. ContinueClicked forwards to
 * ContinueClickedAction. Awake creates the 3D skill preview once under RewardParent.
 * ResetPioneerModels hides all of its models, and SetPioneerSkillModel shows only the model that
 * matches the skill's class. The Android back button action is saved and disabled on reset, then
 * put back in OnDisable.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RewardPanelHandler : MonoBehaviour
{

    [Header("REWARD same")]
    public GameObject Rewards;

	public GameObject ContinueButton;
	public GameObject TapToOpenButton;
	public GameObject ChestParent;
	public GameObject ExplosionParticles;
	public ParticleSystem RewardParticles;
	public GameObject Chest;
	public RectTransform InfoParent;
	public GameObject Skills3DPrefab;
	public GameObject RewardParent;
	public Text RewardHeaderText;
	public Text DescriptionText;
	public Button FadeButton;
	public Image FadeBackground;
	public SoundIds ChestOpeningSound;
	public float ShowDelay;
    public Text HeaderUpText;
    public Image RankIcon;
    public Text FlagHeaderText;

    /// <summary>
    /// Only the x component is read, and baseOnEnable applies it to all three axes, so the chest is
    /// treated as uniformly scaled.
    /// </summary>
    private float initialChestScale;
	private Vector3 initialInfoPosition;
	private Vector3 initialRewardPosition;

	[HideInInspector]
	public Skills3DPreview skills3DPreview;

	/// <summary>
	/// Filled by baseOnEnable. OnDisable passes back whatever this holds, and it starts as null if
	/// baseOnEnable never ran.
	/// </summary>
	private Action _androidBackButtonPrevAction;
	/// <summary>
	/// TapToOpenClicked invokes this without a null check, so it must be assigned before the chest
	/// can be tapped. Otherwise invoking it throws a NullReferenceException.
	/// </summary>
	public DelayedReward Delayed3DReward;

	public Action ContinueClickedAction;

	private GameObject skills;

	public delegate void DelayedReward( float delay );

	/// <summary>
	/// Captures the chest scale and the info and reward positions that baseOnEnable and
	/// visualMoveInfo restore later. It must therefore run before either of them.
	/// </summary>
	public void Awake()
	{
		ExplosionParticles.SetActive( false );
		RewardParticles.gameObject.SetActive( false );
		initialChestScale = Chest.transform.localScale.x;
		initialInfoPosition = InfoParent.localPosition;
		initialRewardPosition = Rewards.transform.localPosition;

		skills = Instantiate( Skills3DPrefab, RewardParent.transform );
		skills3DPreview = skills.GetComponent<Skills3DPreview>();

        skills.SetLayerRecursively(LayerMask.NameToLayer("UI"));
		// The preview is a 3D model placed inside a UI hierarchy, so it is scaled up 220 times and
		// centred on RewardParent.
		skills.transform.localScale = new Vector3( 220, 220, 220 );
		skills.transform.localPosition = new Vector3( 0, 0, 0 );
        ResetPioneerModels();
	}

	/// <summary>
	/// For every model: hides the animator, recentres the parent and turns it to pitch -18 and yaw
	/// -180, resets the first material's colour to white, and hides the robot object.
	/// </summary>
	private void ResetPioneerModels()
	{
		Skills3DPreview skills3DPreview = skills.GetComponent<Skills3DPreview>();
		for(int i=0; i<skills3DPreview.PioneerModels.Length; i++)
		{
			skills3DPreview.PioneerModels[i].Animator.gameObject.SetActive (false);
			skills3DPreview.PioneerModels[i].Animator.transform.parent.localPosition = Vector3.zero;
			skills3DPreview.PioneerModels[i].Animator.transform.parent.localEulerAngles = new Vector3(-18f, -180f, 0f);

			Material[] materials = skills3DPreview.GetPioneerModelSkinnedMeshRenderersMaterials( i );
			materials[0].color = Color.white;

			if(skills3DPreview.PioneerModels[i].RobotObject != null)
			{
				skills3DPreview.PioneerModels[i].RobotObject.SetActive(false);
			}

		}
	}

	/// <summary>
	/// Unity does not call this method automatically, so the owner must call it each time the panel
	/// opens. The current back button action is read before the button is disabled so that
	/// OnDisable can restore it.
	/// </summary>
	public void baseOnEnable()
	{
		_androidBackButtonPrevAction = GameData.Instance.getAndroidBackButton();
		GameData.Instance.disableAndroidBackButton();

		ExplosionParticles.gameObject.SetActive( false );
		RewardParticles.gameObject.SetActive( false );
		ContinueButton.SetActive( false );
		TapToOpenButton.SetActive( false );
		RewardParent.SetActive( false );
		RewardHeaderText.gameObject.SetActive( false );
		DescriptionText.gameObject.SetActive( false );
		ChestParent.SetActive( false );
		FadeButton.enabled = false;
		FadeButton.gameObject.SetActive( true );
		InfoParent.gameObject.SetActive( false );
		InfoParent.localPosition = Vector3.zero;
		Chest.GetComponent<SineMovement>().enabled = true;
		var anim = Chest.GetComponent<Animation>();
		// Samples the opening clip at time 0, which rewinds the chest to its closed pose after an
		// earlier opening.
		anim.clip.SampleAnimation( Chest, 0 );
		RewardParent.transform.localScale = Vector3.one;
		Chest.transform.localScale = new Vector3( initialChestScale, initialChestScale, initialChestScale );
		// Clears old listeners before adding new ones, so calling this again does not make one
		// click fire twice.
		ContinueButton.GetComponent<Button>().onClick.RemoveAllListeners();
		TapToOpenButton.GetComponent<Button>().onClick.RemoveAllListeners();
		ContinueButton.GetComponent<Button>().onClick.AddListener( ContinueClicked );
		TapToOpenButton.GetComponent<Button>().onClick.AddListener( TapToOpenClicked );
		Rewards.transform.localPosition = initialRewardPosition;
	}

	private void OnDisable()
	{
		GameData.Instance.setAndroidBackButtonAction( _androidBackButtonPrevAction );
	}

	/// <summary>
	/// iTween calls this by name through the "onupdate" key in scalePanelAndBg. It receives alpha
	/// values rising from 0 to 0.75.
	/// </summary>
	private void updateFadeColor( float alpha )
	{
		FadeBackground.color = new Color( 0, 0, 0, alpha );
	}

	// fading of the reward panel
	public void scalePanelAndBg()
	{
		// Stops every tween running on this object first, so an earlier fade cannot overwrite the
		// new one.
		iTween.Stop( gameObject );
		iTween.ValueTo( gameObject, iTween.Hash( "from", 0f, "to", 0.75f, "time", 0.75f, "onupdate", "updateFadeColor" ) );
	}

	// box animation when opened
	public void visualScaleAndPunch( GameObject objectToScale )
	{
		// ScaleFrom starts the object at 2.5 times its scale and springs back to its current scale
		// over 0.45 s.
		iTween.ScaleFrom( objectToScale, iTween.Hash( "easeType", iTween.EaseType.spring, "scale", new Vector3( 2.5f, 2.5f, 2.5f ), "time", 0.45f, "islocal", true ) );
		iTween.PunchScale( InfoParent.gameObject, new Vector3( 2.5f, 2.5f, 2.5f ), 0.25f );
		ExplosionParticles.gameObject.SetActive( true );
	}

	// visual smooth move of the skill info in the center
	public void visualMoveInfo()
	{
		// Moves InfoParent from zero, where baseOnEnable put it, back to the position recorded in
		// Awake.
		iTween.MoveTo( InfoParent.gameObject, iTween.Hash( "position", initialInfoPosition, "easetype", iTween.EaseType.easeOutCubic, "time", 0.75f, "islocal", true ) );
	}

	public void SetPioneerSkillModel( bool isSkillAwarded, Skill rewardedSkill )
	{
		PioneerSkills availableSkills = GameData.Instance.getSkills();

		// Hides every model first, so at most the models that match the class stay visible.
		ResetPioneerModels();

		if(isSkillAwarded && rewardedSkill.LimitedToClass != EPlayerClassType.PLAYER_CLASS_UNASSIGNED)
		{
			// Only the first three entries of PioneerModels are checked here, while
			// ResetPioneerModels walks all of them.
			for(int i=0; i<3; i++)
			{
				skills3DPreview.PioneerModels[i].Animator.gameObject.transform.localRotation = Quaternion.Euler( 0, 0, 0);
				if(skills3DPreview.PioneerModels[i].Type == rewardedSkill.LimitedToClass)
				{
					skills3DPreview.PioneerModels[i].Animator.gameObject.SetActive (true);
					// The animator trigger name is the skill's Id, so each class skill needs a
					// trigger with that exact name.
					skills3DPreview.PioneerModels[i].Animator.SetTrigger(rewardedSkill.Id);
					
					if(skills3DPreview.PioneerModels[i].RobotObject != null)
					{
						skills3DPreview.PioneerModels[i].RobotObject.SetActive(false);
						// The robot object is shown only when the skill is one of the three robot
						// skills in GameData, compared by reference.
						if(rewardedSkill == availableSkills.RobotSkillLight || rewardedSkill == availableSkills.RobotSkillStandard || rewardedSkill == availableSkills.RobotSkillHeavy)
						{
							skills3DPreview.PioneerModels[i].RobotObject.SetActive(true);
						}
					}
				}					
			}
			
			skills3DPreview.SetRobotMaterialsActive();
		}
	}

	public void setDescription( bool isSkillAwarded, Skill rewardedSkill )
	{
		// When nothing is awarded, both texts are hidden and their old strings are left in place.
		RewardHeaderText.gameObject.SetActive( isSkillAwarded );
		DescriptionText.gameObject.SetActive( isSkillAwarded );
		if(isSkillAwarded)
		{
			RewardHeaderText.text = rewardedSkill.GetName();
			DescriptionText.text = rewardedSkill.GetDescription();
		}
	}

	public void showContinueButtonAndEnableFadeButton()
	{
		ContinueButton.SetActive( true );
		FadeButton.enabled = true;
	}

	public void visualScaleAndMoveChest()
	{
		// Shrinks the chest to zero after a 0.02 s delay while a second tween moves it down to
		// local y -140. Both tweens take 0.8 s.
		iTween.ScaleTo( Chest, new Hashtable {{"scale", Vector3.zero}, {"time", 0.8f}, {"islocal", true},
			{"easetype", iTween.EaseType.easeInOutSine}, {"delay", 0.02f}} );
		iTween.MoveTo( Chest, iTween.Hash( "y", -140f, "easetype", iTween.EaseType.easeInOutSine, "time", 0.8f, "islocal", true ) );
	}

	public virtual void ContinueClicked()
	{
		if(ContinueClickedAction != null)
		{
			ContinueClickedAction();
		}
	}

	public void TapToOpenClicked()
	{
		TapToOpenButton.SetActive( false );
		RewardHeaderText.gameObject.SetActive( false );

		var anim = Chest.GetComponent<Animation>();
		anim.Play();
		Chest.GetComponent<SineMovement>().enabled = false;
		// The delay is the clip length plus 0.25 s; for example, a 1 s clip gives 1.25 s. The same
		// value times both the delayed reward and the chest's move below.
		var reward3dDelaySeconds = anim.clip.length + 0.25f;
		
		Delayed3DReward(reward3dDelaySeconds);

		// Collapses the reward to zero scale; baseOnEnable sets it back to one.
		RewardParent.transform.localScale = Vector3.zero;
		iTween.MoveTo( Chest, iTween.Hash( "y", -320f, "easetype", iTween.EaseType.easeOutBack, "time", reward3dDelaySeconds, "islocal", true ) );

		// play chest opening sound
		if(ChestOpeningSound != SoundIds.SOUND_NONE)
		{
			AudioManager.Instance.playSound(ChestOpeningSound);
		}
	}

	public void Show( GameObject gameObjectToShow )
	{
		gameObject.SetActive(true);
		gameObjectToShow.SetActive(true);
		// Models are reset after activation here, and before deactivation in Hide.
		ResetPioneerModels();
	}

	public void Hide( GameObject gameObjectToHide )
	{
		ResetPioneerModels();
		gameObject.SetActive(false);
		gameObjectToHide.SetActive(false);
	}
}
