// Stand-in for the Adjust attribution SDK: it accepts events.
namespace com.adjust.sdk
{
	public class Adjust
	{
		public static void trackEvent(AdjustEvent adjustEvent) { }
	}

	public class AdjustEvent
	{
		public AdjustEvent(string eventToken) { }
		public void addCallbackParameter(string key, string value) { }
		public void setRevenue(double amount, string currency) { }
	}
}
