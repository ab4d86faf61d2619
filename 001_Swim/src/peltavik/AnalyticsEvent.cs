/*
 * Abstract event with a lazily created shared null instance; AddParam returns the same object, so
 * calls can be chained without storing anything.
 */
namespace peltavik {
	public abstract class AnalyticsEvent {
		private static AnalyticsEventNull _NullEvent;

		protected AnalyticsEvent() {
		}

		/// <summary>
		/// Created on first access and then reused for every later read.
		/// </summary>
		public static AnalyticsEvent NullEvent =>
			_NullEvent ?? (_NullEvent = new AnalyticsEventNull());

		public AnalyticsEvent AddParam(string Key, string Value) {
			return this;
		}

		private sealed class AnalyticsEventNull : AnalyticsEvent {
			public AnalyticsEventNull() {
			}
		}
	}
}
