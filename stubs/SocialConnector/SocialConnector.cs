// Stand-in for the SocialConnector plugin (the native share sheet): it accepts calls.
namespace SocialConnector
{
	public class SocialConnector
	{
		public static void Share(string text, string url, string textureUrl) { }
	}
}
