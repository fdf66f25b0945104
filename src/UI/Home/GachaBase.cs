using UnityEngine;

namespace UI.Home
{
	/// <summary>
	/// A gacha page. Its banners (UIGachaBanner) and buttons (UIGachaButton) ask the page to confirm
	/// a draw or to show a gacha's contents.
	/// </summary>
	public abstract class GachaBase : PageBase
	{
		/// <summary>Price icons: coin, diamond, ticket.</summary>
		public Sprite[] priceIcon;

		/// <summary>True while a draw or a window is in progress; the banners ignore taps then.</summary>
		public bool IsBusy { get; protected set; }

		public abstract void OpenConfirm(GachaInfo info, GachaKindInfo kind);
		public abstract void OpenDetail(GachaInfo info);
	}
}
