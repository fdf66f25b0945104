using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI.Home
{
	/// <summary>
	/// キャラクターガチャ. Lists the gachas on sale (the tutorial's own one during the tutorial),
	/// draws through the server after the player confirms, and shows the units drawn in the cut
	/// scene.
	/// </summary>
	public class CharacterGacha : GachaBase
	{
		/// <summary>A unit drawn, as the cut scene and the get panel show it.</summary>
		public class GachaUnitInfo
		{
			public ulong id;
			public bool isNew;
			/// <summary>Skill level and exp before and after, for a unit already owned.</summary>
			public WebApiManager.UnitGetInfo unit_get_info;

			public GachaUnitInfo(ulong id)
			{
				this.id = id;
			}
		}

		public Transform bannerRoot;
		public GameObject bannerPrefab;
		public GameObject confirmWindowPrefab;
		public GameObject detailWindowPrefab;

		const string CutSceneName = "GashaCutScene";

		/// <summary>True while the cut scene of a draw plays.</summary>
		public bool IsCutScene { get; private set; }
		/// <summary>In the tutorial, whether the player kept the unit drawn; set by the cut scene.</summary>
		public bool IsDecided { get; set; }

		UITutorial tutorial;
		WebApiManager.ApiGashaList.Response listResponse;
		List<UIGachaBanner> banners = new List<UIGachaBanner>();
		GachaCutScene cutScene;

		IEnumerator Start()
		{
			tutorial = HomeScene.Instance.Tutorial;
			yield return setupList();
			IsReady = true;
		}

		/// <summary>
		/// Reads the gachas from the server into GachaDatabase and makes a banner for each on sale.
		/// </summary>
		IEnumerator setupList()
		{
			var db = ResourceManager.GachaDatabase;
			GachaInfo[] infos;
			if (tutorial != null)
			{
				var webApi = WebApiManager.StartApiTutorialGashaList();
				yield return new WaitUntil(() => webApi.IsDone);
				if (webApi.StatusCode != WebApiStatus.OK)
				{
					yield break;
				}
				db.SetupGacha(webApi.ResponseData);
				db.SetupPrize(webApi.ResponseData);
				infos = db.GetActiveGachaByType(GachaType.Tutorial);
			}
			else
			{
				var webApi = WebApiManager.StartApiGashaList();
				yield return new WaitUntil(() => webApi.IsDone);
				if (webApi.StatusCode != WebApiStatus.OK)
				{
					yield break;
				}
				listResponse = webApi.ResponseData;
				db.SetupGacha(listResponse);
				db.SetupPrize(listResponse);
				infos = System.Array.FindAll(db.GetActiveGachaAll(), c => c.Type == GachaType.Normal || c.Type == GachaType.Premium || c.Type == GachaType.Box);
			}

			for (int i = 0; i < infos.Length; i++)
			{
				var banner = Instantiate(bannerPrefab, bannerRoot, false).GetComponent<UIGachaBanner>();
				banner.Setup(this, infos[i]);
				banners.Add(banner);
			}
		}

		void Update()
		{
			// The cut scene shows this page again before it ends itself.
			if (IsCutScene && cutScene == null)
			{
				IsCutScene = false;
				for (int i = 0; i < banners.Count; i++)
				{
					banners[i].Reset();
				}
				IsBusy = false;
			}
		}

		public override void OnClicked(HomeScene.ButtonId id)
		{
			if (IsBusy || IsCutScene || tutorial != null || EngineSingleton<AppClient>.Instance.IsDialogActive)
			{
				return;
			}
			switch (id)
			{
				case HomeScene.ButtonId.Back:
					Selected = PageId.Mansion;
					break;
				case HomeScene.ButtonId.FurnitureGacha:
					Selected = PageId.FurnitureGacha;
					break;
			}
		}

		public override void OpenConfirm(GachaInfo info, GachaKindInfo kind)
		{
			if (!IsBusy)
			{
				StartCoroutine(confirm(info, kind));
			}
		}

		public override void OpenDetail(GachaInfo info)
		{
			if (!IsBusy)
			{
				StartCoroutine(detail(info));
			}
		}

		IEnumerator detail(GachaInfo info)
		{
			IsBusy = true;
			var obj = Instantiate(detailWindowPrefab, transform, false);
			obj.GetComponent<GachaDetailWindow>().Open(info, listResponse);
			yield return null;
			yield return new WaitUntil(() => !obj.activeSelf);
			Destroy(obj);
			IsBusy = false;
		}

		IEnumerator confirm(GachaInfo info, GachaKindInfo kind)
		{
			IsBusy = true;

			// Too few diamonds leads to the shop instead.
			var playerData = ResourceManager.PlayerData;
			var have = kind.IsPaidDia ? playerData.PaidDiamonds : playerData.TotalDiamonds;
			bool dia = kind.kind == GachaKind.Dia || kind.kind == GachaKind.Dia10 || kind.IsPaidDia;
			if (dia && have < kind.num)
			{
				// The shop counts the shortfall against all diamonds.
				yield return HomeScene.Instance.OpenPurchaseWindow(kind.num - have + playerData.TotalDiamonds);
				IsBusy = false;
				yield break;
			}

			var obj = Instantiate(confirmWindowPrefab, transform, false);
			var window = obj.GetComponent<GachaConfirmWindow>();
			window.Open(info, kind);
			yield return null;
			yield return new WaitUntil(() => !window.IsActive);
			var ok = window.Result;
			Destroy(obj);

			if (ok)
			{
				yield return draw(info, kind);
			}
			else
			{
				IsBusy = false;
			}
		}

		/// <summary>
		/// Draws through the server, reloads the player's units and currencies, and starts the cut
		/// scene. IsBusy stays set until the cut scene is over.
		/// </summary>
		IEnumerator draw(GachaInfo info, GachaKindInfo kind)
		{
			var webApi = WebApiManager.StartApiGasha(info.Id, (int)kind.kind, kind.id);
			yield return new WaitUntil(() => webApi.IsDone);
			if (webApi.StatusCode != WebApiStatus.OK)
			{
				IsBusy = false;
				yield break;
			}
			var res = webApi.ResponseData;
			var db = ResourceManager.GachaDatabase;
			db.UpdateGacha(res.u_gasha);
			if (res.u_gasha_box != null)
			{
				db.UpdatePrize(res.u_gasha_box);
			}

			var units = new GachaUnitInfo[res.unit_get_info.Length];
			for (int i = 0; i < units.Length; i++)
			{
				var got = res.unit_get_info[i];
				units[i] = new GachaUnitInfo(got.unit_id);
				units[i].isNew = got.is_new;
				units[i].unit_get_info = got;
			}

			var webApiPlayer = WebApiManager.StartApiPlayer();
			yield return new WaitUntil(() => webApiPlayer.IsDone);
			if (webApiPlayer.StatusCode == WebApiStatus.OK)
			{
				AppClient.LoadUserData(webApiPlayer.ResponseData);
				AppClient.LoadPlayerData(ResourceManager.PlayerData);
				AppClient.LoadCharacterData(ResourceManager.CharacterDatabase);
			}

			var load = ResourceManager.LoadAssetAsync<GameObject>(CutSceneName);
			yield return new WaitUntil(() => load.IsDone);

			var home = HomeScene.Instance;
			home.PlayAnimOut();
			cutScene = Instantiate(load.GetAsset<GameObject>()).GetComponent<GachaCutScene>();
			cutScene.Setup(this, info, kind.Is10, units);
			IsCutScene = true;

			// The cut scene has the screen to itself; it shows all this again when it ends. Hiding
			// this page also ends this coroutine.
			home.fadeRoot.gameObject.SetActive(false);
			home.headerRoot.gameObject.SetActive(false);
			home.footerRoot.gameObject.SetActive(false);
			gameObject.SetActive(false);
		}
	}
}
