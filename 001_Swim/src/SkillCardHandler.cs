using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A skill card shown in a reward panel: the skill's icon and name and how many of its cards are
/// given.
/// </summary>
public class SkillCardHandler : MonoBehaviour
{
    public Image Icon;
    public Text NameText;
    public Text AmountText;

    private Skill _skill;
    private int _amount;

    public void setSkill(Skill skill)
    {
        _skill = skill;
    }

    public void SetMultipleAmount(int amount)
    {
        _amount = amount;
    }

    /// <summary>
    /// Shows the skill and amount set, e.g. "x 3".
    /// </summary>
    public void Refresh()
    {
        Icon.sprite = _skill.Icon;
        NameText.text = _skill.GetName();
        AmountText.text = "x " + _amount;
    }
}
