/*
 * Draws a scrollable debug list of every trophy from GameData, one row per trophy with its index,
 * shortened id, progress against target and the share of players holding it. Start sizes
 * everything once against a 2048-pixel-wide reference, and OnGUI rebuilds the rows on each GUI
 * event.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class DebugTrophyRoomDisplay : MonoBehaviour {
	private Vector2 padding;

	private Vector2 chartSize;
	private float screenScale;

	private GUIStyle textStyle;
	private Vector2 labelSize;


	private Rect chartRect;
	public Vector2 scrollPosition = Vector2.zero;

	private void Start() {
		// On a 1024-wide screen this is 0.5, so padding becomes 50x50 and the font size 15.
		screenScale = Screen.width / 2048f;
		padding = new Vector2(100f, 100f) * screenScale;
		chartSize = new Vector2(Screen.width, Screen.height) - padding * 2;
		labelSize = new Vector2(chartSize.x, 50 * screenScale);

		chartRect = new Rect(padding / 2, chartSize + padding);

		textStyle = new GUIStyle();
		textStyle.fontSize = Mathf.RoundToInt(30f * screenScale);
		textStyle.alignment = TextAnchor.MiddleLeft;
		textStyle.fontStyle = FontStyle.Bold;
		textStyle.fixedWidth = 4;
	}

	private void OnGUI() {
		GUI.color = Color.gray;
		GUI.DrawTexture(chartRect, Texture2D.whiteTexture);

		var trophiesCollection = GameData.Instance.getTrophies();
		var trophies = trophiesCollection.TrophiesDictionary.Keys.ToList();
		// Content height is one label per trophy plus padding above and below, so scrolling starts
		// once the rows outgrow the chart.
		scrollPosition = GUI.BeginScrollView(chartRect, scrollPosition, new Rect(0, 0, chartRect.x, trophies.Count * labelSize.y + padding.y * 2));
		for (var i = 0; i < trophies.Count; i++)
		{
			var trophy = trophiesCollection.TrophiesDictionary[trophies[i]];
			textStyle.normal.textColor = trophy.IsProgressCompleted() ? new Color(0, 0.7f, 0) : Color.black;

			var trophyText = new StringBuilder();
			trophyText.Append(string.Format("{0,-4}", i + 1));
			trophyText.Append(" ");
			// Drops the first seven characters of the id; an id shorter than seven throws
			// ArgumentOutOfRangeException.
			trophyText.Append(string.Format("{0,-40}", trophy.Id.Remove(0, 7)));
			GUI.Label(new Rect(new Vector2(0, labelSize.y * i) + padding, labelSize), trophyText.ToString(), textStyle);
			
			// Clears the builder so it can be reused for the second column.
			trophyText.Length = 0;
			trophyText.Append(GameData.Instance.GetTrophyProgress(trophy));
			trophyText.Append("/");
			trophyText.Append(string.Format("{0,-10}", trophy.TargetValueProgress));
			trophyText.Append(TrophiesManager.GetPercentageOfPlayersThatHaveTrophy(trophy.Id));
			trophyText.Append("% PLAYERS");
			GUI.Label(new Rect(new Vector2(900 * screenScale, labelSize.y * i) + padding, labelSize), trophyText.ToString(), textStyle);
		}

		GUI.EndScrollView();
	}
}
