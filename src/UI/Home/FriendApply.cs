/*
 * A page whose only handled button is Back, which returns to the previous page.
 */
namespace UI.Home
{
	/// <summary>
	/// フレンド申請承認ページ.
	/// </summary>
	public class FriendApply : PageBase
	{
		public override void OnClicked(HomeScene.ButtonId id)
		{
			if(id == HomeScene.ButtonId.Back)
			{
				Selected = Previous;
			}
		}
	}
}
