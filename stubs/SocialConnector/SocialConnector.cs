// Stand-in for the SocialConnector plugin (the native share sheet): it keeps what it was asked to share.
namespace SocialConnector
{
	public class SocialConnector
	{
		public static string LastText, LastUrl, LastTextureUrl;

		public static void Share(string text, string url, string textureUrl)
		{
			LastText = text;
			LastUrl = url;
			LastTextureUrl = textureUrl;
		}
	}
}
