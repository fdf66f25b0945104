// Stand-in for the Growth Push SDK: it accepts calls; no device token is ever issued.
public class GrowthPush
{
	static readonly GrowthPush instance = new GrowthPush();

	public static GrowthPush GetInstance() { return instance; }
	public void Initialize(string applicationId, string credentialId, GrowthPush.Environment environment) { }
	public void RequestDeviceToken(string senderId) { }
	public string GetDeviceToken() { return null; }
	public void TrackEvent(string name) { }

	public enum Environment
	{
		Production,
	}
}
