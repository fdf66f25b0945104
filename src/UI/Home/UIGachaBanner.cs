using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace UI.Home
{
	public class UIGachaBanner : MonoBehaviour
	{
		public Button								btnAnnounce;
		public Button								btnContents;
		public UIGachaButton[]						btnBuy;
		public TMPro.TextMeshProUGUI				dateText;
		public RawImage								bannerImage;
		
		private GachaBase							gacha;
		private GachaInfo							info;
		
		private static Dictionary<string, Texture>	bannerTextures;

		private void Awake()
		{
			if (bannerTextures == null)
			{
				bannerTextures = new Dictionary<string, Texture>();
			}
		}

		private void Start()
		{
			if (btnAnnounce != null)
			{
				btnAnnounce.onClick.AddListener(() => { onClickedAnnounce(); });
			}

			if (btnContents != null)
			{
				btnContents.onClick.AddListener(() => { onClickedContents(); });
			}

			// 教育中はいくらか情報を隠す
			if (HomeScene.Instance.Tutorial != null)
			{
				var child = transform.Find("GachaTitle");
				if (child != null) {
					child.gameObject.SetActive(false);
				}

				child = transform.Find("GasyaDetail");
				if (child != null) {
					child.gameObject.SetActive(false);
				}

				child = transform.Find("Info");
				if (child != null) {
					child.gameObject.SetActive(false);
				}

				child = transform.Find("InfoBG");
				if (child != null) {
					child.gameObject.SetActive(false);
				}
			}
		}

		public void Setup(GachaBase gacha, GachaInfo info)
		{
			this.gacha = gacha;
			this.info = info;
			Reset();
		}

		public void Reset()
		{
			for (int i = 0; i < btnBuy.Length; ++i)
			{
				btnBuy[i].SetActive(false);
			}

			// チケットを持っている場合は優先使用（Ticket2 を先に確認）
			var playerTickets = new List<AppSettings.TicketList.Ticket>();
			var playerTicket = AppClient.GetPlayerTicket(info.Ticket2.Id);
			if (playerTicket != null && playerTicket.num > 0)
			{
				playerTickets.Add(playerTicket);
			}
			else
			{
				playerTicket = AppClient.GetPlayerTicket(info.Ticket1.Id);
				if (playerTicket != null && playerTicket.num > 0)
				{
					playerTickets.Add(playerTicket);
				}
			}
			var availableTickets = playerTickets.Count > 0 ? playerTickets.ToArray() : null;

			var kinds = new List<GachaKindInfo>();
			if (availableTickets != null && availableTickets[0].num > 0)
			{
				kinds.Add(new GachaKindInfo(GachaKind.Ticket, 1, availableTickets[0].id));
			}
			else
			{
				if (info.PaidDia10 > 0)
				{
					kinds.Add(new GachaKindInfo(GachaKind.PaidDia10, info.PaidDia10));
				}

				if (info.PaidDia > 0)
				{
					kinds.Add(new GachaKindInfo(GachaKind.PaidDia, info.PaidDia));
				}

				if (info.Dia10 > 0)
				{
					kinds.Add(new GachaKindInfo(GachaKind.Dia10, info.Dia10));
				}

				if (info.Dia > 0)
				{
					kinds.Add(new GachaKindInfo(GachaKind.Dia, info.Dia));
				}

				if (info.Coin10 > 0)
				{
					kinds.Add(new GachaKindInfo(GachaKind.Coin10, info.Coin10));
				}

				if (info.Coin > 0)
				{
					kinds.Add(new GachaKindInfo(GachaKind.Coin, info.Coin));
				}
			}

			int num = kinds.Count;
			if (kinds.Count == 1)
			{
				int i = 0;
				btnBuy[i].SetActive(true);
				btnBuy[i].Setup(gacha, info, kinds[i]);
			}
			else if (kinds.Count > 1)
			{
				if (num > 2)
				{
					num = 2;
				}

				for (int i = 0; i < num; ++i)
				{
					btnBuy[i + 1].SetActive(true);
					btnBuy[i + 1].Setup(gacha, info, kinds[i]);
				}
			}

			var start = AppClient.BaseUnixTime + System.TimeSpan.FromSeconds(info.StartTime);
			var end = AppClient.BaseUnixTime + System.TimeSpan.FromSeconds(info.EndTime);
			string format = ResourceManager.TextDatabase.GetCommonText("GachaDateFormat");
			if (dateText != null)
			{
				dateText.text = end.ToString(format);
			}

			info.BannerTexture = null;
			StartCoroutine(loadBanner());
		}

		private IEnumerator loadBanner()
		{
			if (info.BannerFile != null)
			{
				bannerImage.gameObject.SetActive(false);
				var url = info.BannerFile;
				Texture tex;
				if (!bannerTextures.TryGetValue(url, out tex))
				{
					while(true)
					{ 
						using (var www = UnityWebRequestTexture.GetTexture(url))
						{
							yield return www.SendWebRequest();

							if (www.isNetworkError || www.isHttpError)
							{
#if USE_DEBUG_STRING
								Debug.Log(www.error);
#endif
								continue;
							}
						
							tex = DownloadHandlerTexture.GetContent(www);

							bannerTextures[url] = tex;
							break;
						}
					}
				}
				info.BannerTexture = tex;
			}
			bannerImage.texture = info.BannerTexture;
			bannerImage.gameObject.SetActive(true);
		}

		public void EnableButton(bool enable)
		{
			for (int i = 0; i < btnBuy.Length; ++i)
			{
				btnBuy[i].EnableButton(enable);
			}
		}


		private void onClickedAnnounce()
		{
			if (EngineSingleton<AppClient>.Instance.IsDialogActive || gacha.IsBusy)
			{
				return;
			}

			HomeScene.PlaySound(SoundId.SE_0010_OK, false);

			if (!string.IsNullOrEmpty(info.NewsUrl))
			{
				HomeScene.Instance.OpenWebViewNews(info.NewsUrl, ResourceManager.TextDatabase.GetCommonText("MenuButtonAnnounce"));
			}
		}

		private void onClickedContents()
		{
			if (EngineSingleton<AppClient>.Instance.IsDialogActive || gacha.IsBusy)
			{
				return;
			}

			HomeScene.PlaySound(SoundId.SE_0010_OK, false);

			gacha.OpenDetail(info);
		}
	}
}
