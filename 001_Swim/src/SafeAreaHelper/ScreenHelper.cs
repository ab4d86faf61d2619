/*
 * Holds the screen's safe-area rect and a flag for whether any inset is nonzero, computing both
 * lazily and recomputing them when Screen.orientation differs from the cached one. The insets come
 * from SafeAreaHelper_GetSafeAreaInsets, which sets all four to zero here. As a result,
 * NeedsToAdjust is false and the rect spans the whole screen.
 */
using UnityEngine;

namespace SafeAreaHelper {
	public static class ScreenHelper {
		private static bool IsCached;

		private static ScreenOrientation CachedSafeAreaOrientation;
		private static Rect CachedSafeArea;
		private static bool NeedsToAdjust;

		public static Rect SafeArea {
			get {
				if (!IsSafeAreaCached()) {
					CacheSafeArea();
				}

				return CachedSafeArea;
			}
		}

		public static bool IsAnyAdjustmentNeeded {
			get {
				if (!IsSafeAreaCached()) {
					CacheSafeArea();
				}

				return NeedsToAdjust;
			}
		}

		private static bool IsSafeAreaCached() {
			// Only an orientation change invalidates the cache; a change in screen size under the
			// same orientation keeps the old rect.
			return IsCached && CachedSafeAreaOrientation == Screen.orientation;
		}

		private static void CacheSafeArea() {
			int Left, Right, Top, Bottom;
			SafeAreaHelper_GetSafeAreaInsets(out Left, out Right, out Top, out Bottom);

			CachedSafeArea = new Rect(Left, Top, Screen.width - Left - Right,
				Screen.height - Top - Bottom);
			CachedSafeAreaOrientation = Screen.orientation;

			// One nonzero inset on any side is enough for adjustors to proceed.
			NeedsToAdjust = Left != 0 || Right != 0 || Top != 0 || Bottom != 0;

			// Set last, after every cached value is filled in.
			IsCached = true;
		}

		private static void SafeAreaHelper_GetSafeAreaInsets(out int left, out int right,
			out int top, out int bottom) {
			left = right = top = bottom = 0;
		}
	}
}
