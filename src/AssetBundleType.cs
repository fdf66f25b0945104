/// <summary>
/// Texture format family of the bundles; its name is the platform folder on the server.
/// </summary>
public enum AssetBundleType
{
	AndroidAtc,
	AndroidDxt,
	AndroidPvr,
}
