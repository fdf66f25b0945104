// Stand-in for the Adjust attribution SDK: it accepts events and keeps the ones tracked.
using System.Collections.Generic;

namespace com.adjust.sdk
{
	public class Adjust
	{
		public static readonly List<AdjustEvent> Tracked = new List<AdjustEvent>();

		public static void trackEvent(AdjustEvent adjustEvent) { Tracked.Add(adjustEvent); }
	}

	public class AdjustEvent
	{
		public readonly string EventToken;
		public readonly Dictionary<string, string> CallbackParameters = new Dictionary<string, string>();
		public double Revenue;
		public string Currency;

		public AdjustEvent(string eventToken) { EventToken = eventToken; }
		public void addCallbackParameter(string key, string value) { CallbackParameters[key] = value; }
		public void setRevenue(double amount, string currency) { Revenue = amount; Currency = currency; }
	}
}
