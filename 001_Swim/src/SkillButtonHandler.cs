/*
 * Displays one skill card. SetSkill stores a skill, and Refresh fills in the name, icon, level,
 * token progress, lock state and upgrade badge from GameData and the skill's upgrade price list.
 * Selection runs through a SelectionCircle and raises SkillSelected. A second circle shows whether
 * the skill is equipped.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SkillButtonHandler : MonoBehaviour
{
	public Text NameText;
	public Text ProgressText;
	public Text EquippedText;
	public Text LevelText;
	public Text LockedText;
    
	public Image IconImage;
	public Image ProgressBarFill;
	public Image BackgroundImage;
    
	public GameObject UpgradeNotification;
    public GameObject ProgressBar;

    public GameObject LockParent;

    public SelectionCircle EquippedCircle;
	public SelectionCircle SelectionCircle;

	private Skill skill;
	
	private bool isSelected;
    private int maxLockedTextDEltaSizeY = 160;

    private ContentSizeFitter lockedTextContentSizeFitter;
    private Color grayedOutColor = new Color(0.7f, 0.7f, 0.7f);

    public event Action<Skill> SkillSelected;

	/// <summary>
	/// Static, so the grey material is loaded once and shared by every card.
	/// </summary>
	private static Material grayedOutMaterial;

	protected virtual void Awake()
	{
		if(grayedOutMaterial == null)
		{
			grayedOutMaterial = (Resources.Load("Materials/UI/UIBlackAndWhiteMaterial") as Material);
		}
        this.lockedTextContentSizeFitter = this.LockedText.GetComponent<ContentSizeFitter>();
    }
	
	public void Select()
	{
		if(!isSelected)
		{
			ForceSelect();
		}
	}
	
	/// <summary>
	/// Unlike Select, this raises SkillSelected even when the card is already selected.
	/// </summary>
	public void ForceSelect()
	{
		SelectionCircle.Select();
		isSelected = true;
		
		if(SkillSelected != null)
		{
			SkillSelected(skill);
		}
	}
	
	public void Deselect()
	{
		if(isSelected)
		{
            SelectionCircle.Deselect();
			isSelected = false;
		}
	}

	public void SetSkill(Skill skill)
	{
		// Refresh runs only when a different skill object is passed in. After a GameData change
		// for the same skill, Refresh must be called directly.
		if(this.skill != skill)
		{
			this.skill = skill;
			Refresh();
		}
	}

	public Skill GetSkill()
	{
		return this.skill;
	}

	/// <summary>
	/// The next Refresh undoes these changes, because it resets the material, colours and progress
	/// fill.
	/// </summary>
	public void SetButtonGrey()
	{
		IconImage.material = grayedOutMaterial;
        IconImage.color = grayedOutColor;
        ProgressText.color = grayedOutColor;
        ProgressBarFill.gameObject.SetActive(false);
        UpgradeNotification.GetComponentInChildren<Image>().color = grayedOutColor;
    }

	public void Refresh()
	{
        UpgradeNotification.GetComponentInChildren<Image>().color = Color.white;

        NameText.text = skill.GetName();

		IconImage.sprite = skill.Icon;

		PriceListSpecs skillUpgradePrices = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices);
		int skillLevel = GameData.Instance.getSkillLevel(skill.Id);
		// Levels are zero-based: the last one is Levels − 1, and the label shows skillLevel + 1.
		int maxSkillLevel = skill.Levels - 1;
		int tokens = GameData.Instance.getTokenCount(skill.Id);
		int requiredTokens = skillUpgradePrices.getRequiredTokensAtLevel(skillLevel);

        int currentToken = tokens;
        int maxTokensRequiredToUpgrade = requiredTokens;

		PioneerSkills availableSkills = GameData.Instance.getSkills();

		// At the last level, the card shows VALUE_MAX and a full bar. Otherwise, for example, 3 of
		// 10 tokens gives "3 / 10" and a fill of 0.3.
		if(skillLevel == maxSkillLevel)
		{
			ProgressText.text = Localizer.text("VALUE_MAX");
			ProgressBarFill.fillAmount = 1;
		}
		else
		{
			ProgressText.text = currentToken + " / " + maxTokensRequiredToUpgrade;
			ProgressBarFill.fillAmount = ((float)currentToken) / ((float)maxTokensRequiredToUpgrade);
		}

        bool isLocked = skill.IsLocked();
        LockParent.SetActive(isLocked);
        ProgressText.gameObject.SetActive(!isLocked);

        if (isLocked)
        {
            if (skill.IsUnlockedByLevel)
            {
                LockedText.text = String.Format("{0} {1}", Localizer.text("LEVEL_PREFIX"), skill.LevelRequirement);
            }
            else
            {
                LockedText.text = String.Format(Localizer.text(skill.UnlockConditionStringId));
            }

            // Waits until the end of the frame so the ContentSizeFitter has sized the text. If the
            // text is wider than 150, the fitter is turned off and the width is fixed at 160.
            StartCoroutine(ChangeLockedText());
        }

        IconImage.material = isLocked ? grayedOutMaterial : null;
        IconImage.color = isLocked ? grayedOutColor : Color.white;
        
        ProgressBarFill.gameObject.SetActive(true);

        if(!isLocked)
        {
            LevelText.text = string.Format("{0} {1}", Localizer.text("LVL"), skillLevel + 1);
        }
		LevelText.enabled = !isLocked;
		
		// The badge appears when the card has enough tokens and is below the last level. The bar
		// then turns green instead of blue.
		bool skillLevelUpNotation = currentToken >= maxTokensRequiredToUpgrade && skillLevel < maxSkillLevel;
		
		UpgradeNotification.SetActive(skillLevelUpNotation);

        ProgressBarFill.color = skillLevelUpNotation ? new Color(0.2f, 0.67f, 0.06f) : new Color(0.1f, 0.5f, 0.8f);
        ProgressText.color = isLocked ? grayedOutColor : Color.white;
        ProgressBar.SetActive(!isLocked);
    }

    private IEnumerator ChangeLockedText()
    {
        yield return CoroutineUtils.General.WaitForEndOfFrame;

        if(LockedText.rectTransform.sizeDelta.x > 150)
        {
            this.lockedTextContentSizeFitter.enabled = false;
            // The value stored in maxLockedTextDEltaSizeY is applied to the x size here, not the y
            // size.
            LockedText.rectTransform.sizeDelta = new Vector2(this.maxLockedTextDEltaSizeY, LockedText.rectTransform.sizeDelta.y);
        }
    }

	public void SetEquipped( bool equipped )
	{
		if( equipped )
		{
			EquippedCircle.Select();
		}
		else
		{
			EquippedCircle.Deselect();
		}
    }
}
