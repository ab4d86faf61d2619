using UnityEngine;

/// <summary>
/// A tutorial run in a game scene as numbered states (_tutorialState) that a subclass steps
/// through in LateUpdate, with a pointing hand, a talking portrait and a tutorial bar.
/// </summary>
public abstract class InGameTutorial : MonoBehaviour
{
	public GameObject handIndicator;
	public TalkingPortraitsHandler talkingPortraits;
	public GameObject tutorialBar;

	protected int _tutorialState;
	protected LevelController _levelController;
	protected GameObject _player;

	protected abstract void Start();

	protected abstract void LateUpdate();

	/// <summary>
	/// Shows the hand over a UI element, or only places it there when hideHand is set.
	/// </summary>
	protected void setHandIndicatorUIPosition(GameObject uiItem, bool hideHand = false)
	{
		if (handIndicator == null || uiItem == null)
		{
			return;
		}
		handIndicator.SetActive(true);
		TutorialHandHandler hand = handIndicator.GetComponent<TutorialHandHandler>();
		hand.handRoot.transform.position = uiItem.transform.position + hand.handOffset;
		hand.handRoot.SetActive(!hideHand);
	}

	protected void hideTutorialBar(bool visible)
	{
		if (tutorialBar != null)
		{
			tutorialBar.SetActive(visible);
		}
	}

	/// <summary>
	/// Stops the level after delay seconds, so the player reads the tutorial.
	/// </summary>
	protected void stopGame(float delay)
	{
		if (delay > 0f)
		{
			Invoke("stopGameNow", delay);
		}
		else
		{
			stopGameNow();
		}
	}

	protected void startGame()
	{
		if (_levelController != null)
		{
			_levelController.resumeGame();
		}
	}

	private void stopGameNow()
	{
		if (_levelController != null)
		{
			_levelController.pauseGame();
		}
	}
}
