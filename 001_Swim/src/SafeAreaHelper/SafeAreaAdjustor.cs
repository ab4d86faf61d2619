/*
 * Moves or resizes this object's RectTransform once, in Awake, so it keeps clear of the screen
 * insets that ScreenHelper reports. Awake first asks ScreenHelper whether any inset is nonzero. It
 * then turns the safe-area rect into one inset size for each side and hands each pair to the
 * routine for its axis. Each routine applies the AdjustmentType chosen for that axis in the
 * Inspector. Nothing reruns after Awake, so a later orientation change leaves the transform as it
 * was first adjusted.
 */
using UnityEngine;

namespace SafeAreaHelper {
	[RequireComponent(typeof(RectTransform))]
	public class SafeAreaAdjustor : MonoBehaviour {
		/// <summary>
		/// Chosen separately for each axis; None skips that axis entirely, and every other value
		/// selects one branch in the matching Perform method.
		/// </summary>
		public enum AdjustmentType {
			None,
			Strech,
			ShrinkOneSide,
			ShrinkBothSides,
			Move
		}

		/// <summary>
		/// When set, both vertical insets are replaced by the larger one before adjusting, e.g. Top
		/// 44 and Bottom 34 both become 44.
		/// </summary>
		[SerializeField] private bool ForceYSymetricalAdjustment;
		[SerializeField] private AdjustmentType VerticalAdjustment;

		[SerializeField] private bool ForceXSymetricalAdjustment;
		[SerializeField] private AdjustmentType HorizontalAdjustment;

		/// <summary>
		/// Assigned only in Awake after the early-return check, and the Perform methods read it
		/// unguarded, so they must only be called after that assignment.
		/// </summary>
		private RectTransform MyTransform;

		private void Awake() {
			// When every inset is zero, Awake returns before touching the transform, leaving its
			// layout exactly as authored.
			if (!ScreenHelper.IsAnyAdjustmentNeeded) {
				return;
			}

			MyTransform = GetComponent<RectTransform>();

			var SafeArea = ScreenHelper.SafeArea;
			if (VerticalAdjustment != AdjustmentType.None) {
				// An axis is adjusted only if the safe area stops short of at least one screen
				// edge on that axis.
				if (SafeArea.yMin > 0.0f || SafeArea.yMax < Screen.height) {
					// The bottom-side value is the gap between the safe area's yMax and the screen
					// height, e.g. height 2436 and yMax 2402 give 34.
					PerformVerticalAdjustment(SafeArea.yMin, Screen.height - SafeArea.yMax);
				}
			}

			if (HorizontalAdjustment != AdjustmentType.None) {
				if (SafeArea.xMin > 0.0f || SafeArea.xMax < Screen.width) {
				PerformHorizontalAdjustment(SafeArea.xMin, Screen.width - SafeArea.xMax);
				}
			}
		}

		private void PerformVerticalAdjustment(float Top, float Bottom) {
			if (ForceYSymetricalAdjustment) {
				Top = Bottom = Mathf.Max(Top, Bottom);
			}

			// Rough screen-pixel estimates built from anchors plus offsets; the comparison below
			// uses them only to pick which branch runs.
			var OwnPosY = MyTransform.anchorMin.y * Screen.height + MyTransform.anchoredPosition.y;
			var OwnHeight = MyTransform.anchorMax.y * Screen.height + MyTransform.sizeDelta.y;
			var PivotY = MyTransform.pivot.y;

			if (VerticalAdjustment == AdjustmentType.Move) {
				// If the estimated position lies below the screen height minus the estimated
				// height, the first branch runs; Move then shifts up by Bottom, otherwise it
				// shifts down by Top.
				if (OwnPosY < Screen.height - OwnHeight) {
					MyTransform.anchoredPosition += new Vector2(0, Bottom);
				} else {
					MyTransform.anchoredPosition += new Vector2(0, -Top);
				}
			} else if (VerticalAdjustment == AdjustmentType.Strech) {
				var Size = MyTransform.sizeDelta;

				if (OwnPosY < Screen.height - OwnHeight) {
					Size.y += Top;
					// The position shift is scaled by the pivot so the size change lands on the
					// intended edge; with pivot 0.5 and Top 44 the object moves 22 down while
					// growing 44.
					MyTransform.anchoredPosition += new Vector2(0, -Top * PivotY);
				} else {
					Size.y -= Bottom;
					MyTransform.anchoredPosition += new Vector2(0, Bottom * PivotY);
				}

				MyTransform.sizeDelta = Size;
			} else if (VerticalAdjustment == AdjustmentType.ShrinkOneSide) {
				var Size = MyTransform.sizeDelta;

				if (OwnPosY < Screen.height - OwnHeight) {
					Size.y -= Bottom;
					MyTransform.anchoredPosition += new Vector2(0, Top * (1.0f - PivotY));
				} else {
					Size.y -= Top;
					MyTransform.anchoredPosition += new Vector2(0, -Top * PivotY);
				}

				MyTransform.sizeDelta = Size;
			} else if (VerticalAdjustment == AdjustmentType.ShrinkBothSides) {
				var Size = MyTransform.sizeDelta;
				// Both insets come off the size at once; with Top 44, Bottom 34 and pivot 0.5 the
				// height drops by 78 and the position moves by (34 - 44) * 0.5 = -5.
				Size.y -= Top + Bottom;
				MyTransform.sizeDelta = Size;
				MyTransform.anchoredPosition += new Vector2(0, (Bottom - Top) * PivotY);
			}
		}

		private void PerformHorizontalAdjustment(float Left, float Right) {
			if (ForceXSymetricalAdjustment) {
				Left = Right = Mathf.Max(Left, Right);
			}

			// Difference between local and world x, added to both the position and width estimates
			// below.
			var PivotXOffset = MyTransform.localPosition.x - MyTransform.position.x;
			var OwnPosX = MyTransform.anchorMin.x * Screen.width +
			              MyTransform.anchoredPosition.x + PivotXOffset;
			var OwnWidth =
				MyTransform.anchorMax.x * Screen.width + MyTransform.sizeDelta.x + PivotXOffset;
			var PivotX = MyTransform.pivot.x;

			if (HorizontalAdjustment == AdjustmentType.Move) {
				// Same branch test as the vertical case, using the horizontal estimates; Move
				// shifts right by Left or left by Right.
				if (OwnPosX < Screen.width - OwnWidth) {
					MyTransform.anchoredPosition += new Vector2(Left, 0);
				} else {
					MyTransform.anchoredPosition += new Vector2(-Right, 0);
				}
			} else if (HorizontalAdjustment == AdjustmentType.Strech) {
				var Size = MyTransform.sizeDelta;

				if (OwnPosX < Screen.width - OwnWidth) {
					Size.x += Left;
					MyTransform.anchoredPosition += new Vector2(Left * PivotX, 0);
				} else {
					Size.x += Right;
					MyTransform.anchoredPosition += new Vector2(-Right * PivotX, 0);
				}

				MyTransform.sizeDelta = Size;
			} else if (HorizontalAdjustment == AdjustmentType.ShrinkOneSide) {
				var Size = MyTransform.sizeDelta;

				if (OwnPosX < Screen.width - OwnWidth) {
					Size.x -= Left;
					MyTransform.anchoredPosition += new Vector2(Left * PivotX, 0);
				} else {
					Size.x -= Right;
					MyTransform.anchoredPosition += new Vector2(-Right * PivotX, 0);
				}

				MyTransform.sizeDelta = Size;
			} else if (HorizontalAdjustment == AdjustmentType.ShrinkBothSides) {
				var Size = MyTransform.sizeDelta;
				Size.x -= Left + Right;
				// Example: Left 44, Right 0 and pivot 0.5 shrink the width by 44 and move the
				// object 22 right.
				MyTransform.anchoredPosition += new Vector2((Left - Right) * PivotX, 0);
				MyTransform.sizeDelta = Size;
			}
		}
	}
}
