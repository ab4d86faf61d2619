/*
 * Converts a UI RectTransform into a screen-space rect with its origin at the top-left and y
 * growing downward. Button and TextBox build their records from it, and Button also keeps a center
 * normalized by screen size. ExecCommandResult places its message in Response or ErrorMessage
 * depending on whether the code is zero.
 */
using System;
using UnityEngine;

namespace peltavik {
	internal static class UIUtils {
		internal static Rect GetScreenSpaceRect(RectTransform Transform, out float ScreenWidth,
			out float ScreenHeight) {
			// The transform must sit under a Canvas, whose render mode picks the branch below.
			var Canvas = Transform.GetComponentInParent<Canvas>();
			if (Canvas.renderMode == RenderMode.ScreenSpaceCamera ||
			    Canvas.renderMode == RenderMode.WorldSpace) {
				var Cam = Canvas.worldCamera;

				ScreenWidth = Cam.pixelWidth;
				ScreenHeight = Cam.pixelHeight;

				// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so index 1
				// is top-left and index 3 is bottom-right.
				var corners = new Vector3[4];
				var screenPoints = new Vector3[2];

				Transform.GetWorldCorners(corners);

				screenPoints[0] = RectTransformUtility.WorldToScreenPoint(Cam, corners[1]);
				screenPoints[1] = RectTransformUtility.WorldToScreenPoint(Cam, corners[3]);

				// Flips y to a top-left origin, e.g. pixelHeight 1080 and a corner at y 900 become
				// 180.
				screenPoints[0].y = Cam.pixelHeight - screenPoints[0].y;
				screenPoints[1].y = Cam.pixelHeight - screenPoints[1].y;

				// Size is bottom-right minus top-left, positive on both axes after the flip.
				return new Rect(screenPoints[0], screenPoints[1] - screenPoints[0]);
			} else {
				// In overlay mode the world position is already in screen pixels; size is scaled
				// by lossyScale and the top-left is found from the pivot. Example: pivot (0.5,
				// 0.5), size 200x100, position (400, 300), screen height 1000 gives x 300, y 650.
				var Size = Vector2.Scale(Transform.rect.size, Transform.lossyScale);
				var Position = new Vector2(
					Transform.position.x - Transform.pivot.x * Size.x,
					Screen.height - Transform.position.y - (1f - Transform.pivot.y) * Size.y);

				ScreenWidth = Screen.width;
				ScreenHeight = Screen.height;

				return new Rect(Position, Size);
			}
		}
	}

	[Serializable]
	public struct Button {
		public string Name;
		public string Id;

		public Vector2 Center;
		public Rect PositionRect;

		public static Button FromTransform(RectTransform Transform, string Name = null,
			string ID = "") {
			float Width;
			float Height;
			var Space = UIUtils.GetScreenSpaceRect(Transform, out Width, out Height);

			// Center is divided by the screen size, e.g. (960, 540) on 1920x1080 becomes (0.5,
			// 0.5); a null Name falls back to the transform's name, while an empty one is kept.
			return new Button {
				Name = Name == null ? Transform.name : Name,
				Id = ID,
				Center = new Vector2(Space.center.x / Width, Space.center.y / Height),
				PositionRect = Space
			};
		}
	}

	[Serializable]
	public struct TextBox {
		public string Name;
		public string Id;

		public Rect PositionRect;

		public static TextBox FromTransform(RectTransform Transform, string Name = null,
			string ID = "") {
			float Width;
			float Height;
			var Space = UIUtils.GetScreenSpaceRect(Transform, out Width, out Height);

			return new TextBox {
				Name = Name == null ? Transform.name : Name,
				Id = ID,
				PositionRect = Space
			};
		}
	}

	public abstract class GenericUIList<T> {
		protected GenericUIList() {
		}

		public GenericUIList<T> AddItem(T Item) {
			return this;
		}
	}

	public abstract class ScreenInfo {
		protected ScreenInfo() {
		}

		public void AddScreen(string Name, bool IsCompleted) {
		}

		/// <summary>
		/// Returns null, so callers cannot chain AddItem on the result.
		/// </summary>
		public GenericUIList<Button> AddButtonList(string Name, int Count) {
			return null;
		}

		public void AddButton(Button Btn) {
		}

		public GenericUIList<TextBox> AddTextBoxList(string Name, int Count) {
			return null;
		}

		public void AddTextBox(TextBox TxtBox) {
		}

		public void MarkAsFailed(string FailReason) {
		}

		internal bool IsMarkedAsFailure() {
			return false;
		}

		internal string GetFailureReason() {
			return string.Empty;
		}
	}

	public struct ExecCommandResult {
		public string Response;
		public string ErrorMessage;
		public int ErrorCode;

		/// <summary>
		/// Code 0 means success and the message becomes Response; any other code puts the message
		/// in ErrorMessage and leaves Response empty.
		/// </summary>
		public ExecCommandResult(int ErrorCode, string Message = "") {
			this.ErrorCode = ErrorCode;

			if (ErrorCode == 0) {
				Response = Message;
				ErrorMessage = string.Empty;
			} else {
				Response = string.Empty;
				ErrorMessage = Message;
			}
		}

		/// <summary>
		/// Each access builds a new value rather than returning a shared one.
		/// </summary>
		public static ExecCommandResult Success => new ExecCommandResult(0, "Success");
		/// <summary>
		/// Negative codes with an empty message, so ErrorMessage is empty for both.
		/// </summary>
		public static ExecCommandResult NotSupported => new ExecCommandResult(-12);
		public static ExecCommandResult WrongParameters => new ExecCommandResult(-13);
	}
}
