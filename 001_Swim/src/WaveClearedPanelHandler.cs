using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The small panel that shows the reward of a cleared wave or a kill during a live event: the
/// amount won and, for a kill, who was killed. It hides itself after showTime seconds.
/// </summary>
public class WaveClearedPanelHandler : MonoBehaviour
{
    public Text rewardAmountText;
    public Text killedPlayerText;
    public float showTime = 2f;

    private Coroutine _hideRoutine;

    public void SetReward(RewardType rewardType, int amount, TokenCurrencyChest chest, bool option, string killedName)
    {
        rewardAmountText.text = "+" + amount;
        killedPlayerText.text = killedName;
        killedPlayerText.gameObject.SetActive(!string.IsNullOrEmpty(killedName));
        gameObject.SetActive(true);
        // A new reward restarts the time the panel stays up.
        if (_hideRoutine != null)
        {
            StopCoroutine(_hideRoutine);
        }
        _hideRoutine = StartCoroutine(hideAfterShowTime());
    }

    private IEnumerator hideAfterShowTime()
    {
        yield return new WaitForSeconds(showTime);
        _hideRoutine = null;
        gameObject.SetActive(false);
    }
}
