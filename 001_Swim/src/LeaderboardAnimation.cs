/*
 * Uses iTween to animate a leaderboard row climbing from one rank to a higher one. The row is
 * picked up and scaled up, and each row it overtakes shifts down one slot on a staggered delay and
 * gets its rank bumped. The rising row then moves into the target slot while the scroll view
 * follows, is put down, and finally shows its new rank. Ranks are 1-based and are turned into
 * indices into the caller's players list, which is ordered by rank.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LeaderboardAnimation : MonoBehaviour 
{
	public ScrollRect ScrollRect;
	public RectTransform ScrollContent;

	/// <summary>
	/// Expects startPosition to be a larger rank number than endPosition, since the row moves up,
	/// and both must be valid 1-based ranks within players.
	/// </summary>
	public void AnimatePlayerAdvancement(List<RectTransform> players, List<float> positions, int startPosition, int endPosition)
	{
		StartCoroutine( animationCoroutine(players, positions, startPosition, endPosition));
	}

	private IEnumerator animationCoroutine(List<RectTransform> players, List<float> positions, int startPosition, int endPosition)
	{
		int startPositionIndex = startPosition -1;
		int endPositionIndex = endPosition-1;	

		// Read before anything moves, because the row currently in the target slot is shifted down
		// later.
		float targetPositionEnd = getCenterPosition(players[endPositionIndex]);	

		yield return CoroutineUtils.General.WaitFor1000Ms;

		animatePlayerPickup(players [startPositionIndex], 1f);

		yield return CoroutineUtils.General.WaitFor1000Ms;

		// Putting it last in sibling order draws the rising row on top of the rows it passes.
		players[startPositionIndex].SetAsLastSibling();	
	
		// Spreads 2.5 seconds of delay over the overtaken rows. For example, going from rank 5 to
		// rank 2 passes 3 rows, so each step is about 0.83 s.
		float delay = 2.5f / (startPositionIndex-endPositionIndex);

		int passedPlayers = startPositionIndex - endPositionIndex;

		for(int i = endPositionIndex; i < startPositionIndex; i++)
		{		
			// Rows nearest the rising row move first. For rank 5 to 2, index 3 has no delay, index
			// 2 waits about 0.83 s and index 1 about 1.67 s. Each row takes the y of the row just
			// below it, and its rank i+1 becomes i+2.
			passedPlayers--;

			animatePlayerMovement(players[i], -getCenterPosition(players[i+1]), 1f, delay*passedPlayers);	

			players[i].GetComponent<LeaderboardPlayerHandler>().ChangeRank(i+2);		
		}

		animatePlayerMovement(players[startPositionIndex], -targetPositionEnd, 3f);

		AnimateScrollToPosition(targetPositionEnd, 30f);

		yield return CoroutineUtils.General.WaitFor3000Ms;

		animatePlayerPutDown(players [startPositionIndex], 1f);

		yield return CoroutineUtils.General.WaitFor3000Ms;

		// The rising row shows its new rank only after the pickup, move and put-down, which take
		// about eight seconds of waits in total.
		players[startPositionIndex].GetComponent<LeaderboardPlayerHandler>().ChangeRankAnim(endPositionIndex+1);
	}

	private void animatePlayerPutDown(RectTransform player, float animTime)
	{
		GameObject target = player.gameObject;
		
		Hashtable args = new Hashtable();
		args.Add("scale", new Vector3(1f, 1f, 1f));
		args.Add("time", animTime);
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.easeOutBounce);
		
		iTween.ScaleTo(target, args); 
	}

	private void animatePlayerPickup(RectTransform player, float animTime)
	{
		GameObject target = player.gameObject;
		
		Hashtable args = new Hashtable();
		args.Add("scale", new Vector3(1.2f, 1.2f, 1.2f));
		args.Add("time", animTime);
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.easeInBack);

		iTween.ScaleTo(target, args); 
	}

	private void animatePlayerMovement(RectTransform player, float targetPosition, float animTime, float delay = 0)
	{
		GameObject target = player.gameObject; 
		
		Hashtable args = new Hashtable();
		args.Add("position", new Vector3(0, targetPosition, 0));
		args.Add("time", animTime);
		args.Add("delay", delay);
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.easeInOutBack);

		iTween.MoveTo(target, args); 
	}

	/// <summary>
	/// Negates y to give a distance down the content. Move callers negate it again to get back a
	/// localPosition.y.
	/// </summary>
	private float getCenterPosition(RectTransform targetTransform)
	{	
		return -targetTransform.localPosition.y;
	}

	/// <summary>
	/// Subtracting half the viewport height centres the target, and clamping to 0..(content minus
	/// viewport height) stops the scroll at either end. For example, with content 1000, viewport
	/// 400 and target 150, the result is 150 - 200 = -50, which clamps to 0.
	/// </summary>
	public void AnimateScrollToPosition(float targetPosition, float animTime)
	{
		float lower = 0;
		float upper = ScrollContent.rect.height - ScrollRect.GetComponent<RectTransform>().rect.height;	

		targetPosition -= ScrollRect.GetComponent<RectTransform>().rect.height*0.5f;
		
		targetPosition = Mathf.Clamp(targetPosition, lower, upper);

		Vector3 toPosition = ScrollContent.localPosition;	

		toPosition.y = targetPosition;

		GameObject target = ScrollContent.gameObject; 
		
		Hashtable args = new Hashtable();
		args.Add("position", toPosition);
		args.Add("time", animTime);
		args.Add("islocal", true);
		args.Add("easetype", iTween.EaseType.easeOutExpo);
		
		iTween.MoveTo(target, args); 
	}
}
