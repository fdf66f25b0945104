namespace UI.Home
{
	/// <summary>
	/// その他ページ. Its legal-notice buttons are scene buttons that HomeScene opens in the web view
	/// from the game server's pages.
	/// </summary>
	public class Other : PageBase
	{
		public static string PaymentServicesActURL { get { return WebApiManager.BaseURL + "webview/law/payment.html"; } }
		public static string SpecifiedCommercialTransactionsActURL { get { return WebApiManager.BaseURL + "webview/law/commercial.html"; } }

		public override void OnClicked(HomeScene.ButtonId id)
		{
			// Back is ignored while a web view is open.
			if(HomeScene.Instance.IsWebViewOpened)
			{
				return;
			}
			if(id == HomeScene.ButtonId.Back)
			{
				Selected = Previous;
			}
		}
	}
}
