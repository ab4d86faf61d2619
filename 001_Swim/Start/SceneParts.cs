// The start's scene builders make their objects with these, as a scene file would hold them.
using UnityEngine;
using UnityEngine.UI;

public static class SceneParts
{
    /// <summary>A new object under parent (at the root when parent is null).</summary>
    public static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        if (parent != null)
        {
            child.transform.SetParent(parent.transform, false);
        }
        return child;
    }

    /// <summary>A new UI object under parent, with its RectTransform and the component T.</summary>
    public static T UI<T>(string name, GameObject parent) where T : Component
    {
        GameObject child = Child(name, parent);
        RectTransform rect = child.AddComponent<RectTransform>();
        return typeof(T) == typeof(RectTransform) ? rect as T : child.AddComponent<T>();
    }

    /// <summary>
    /// A rank-up popup (a results screen's or the live events panel's), closed until a rank-up is due; its Continue
    /// closes it and goes on where the screen's button was going.
    /// </summary>
    public static GameObject CreateRankUpPopup(GameObject parent)
    {
        GameObject popup = Child("RankUpPopup", parent);
        UI<Button>("Continue", popup).onClick.AddListener(popup.AddComponent<RankUpRewardPanel>().Continue);
        popup.SetActive(false);
        return popup;
    }

    /// <summary>
    /// A rewards bar's three reward containers (one per reward), set before the bar wakes: each with its place (a
    /// RectTransform), background, icon, and the checkmark and achieved particles, both off.
    /// </summary>
    public static void RewardContainers(RewardProgressBar bar)
    {
        for (int i = 0; i < 3; i++)
        {
            RewardProgressBar.RewardContainer container = new RewardProgressBar.RewardContainer();
            container.rewardContainer = Child("Reward" + i, bar.gameObject);
            container.rewardContainer.AddComponent<RectTransform>().sizeDelta = new Vector2(60f, 60f);
            container.rewardBG = UI<Image>("Background", container.rewardContainer);
            container.rewardIcon = UI<Image>("Icon", container.rewardContainer);
            container.checkmark = Child("Checkmark", container.rewardContainer);
            container.checkmark.SetActive(false);
            container.archievedParticle = Child("Achieved", container.rewardContainer);
            container.archievedParticle.SetActive(false);
            bar.rewardContainers.Add(container);
        }
    }
}
