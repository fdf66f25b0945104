/*
 * Shows a gacha's prize list. Open starts a coroutine that sets the title from the gacha type,
 * plays the IN animation, loads one icon prefab and creates a GachaItemIcon for each prize. For a
 * normal or premium gacha opened with a server list response, each category's weight is split
 * evenly among its prizes and each prize gets a sort key. Prizes are then sorted by that key
 * before display. The close button or the back key plays OUT and deactivates the object when it
 * ends.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>ガチャ詳細ウィンドウ</summary>
	public class GachaDetailWindow : MonoBehaviour
	{
		#region 変数:SerializeField

		/// <summary>親オブジェクト</summary>
		public Transform root;

		/// <summary>アニメーター</summary>
		public Animator					anim;

		/// <summary>コンテンツのルート</summary>
		public Transform				contentsRoot;

		public TextMeshProUGUI			title;

		#endregion
		#region 変数:プライベート

		/// <summary> ボタンの命名規則 </summary>
		private string[] buttonNames = { "CloseButton" };

		/// <summary>
		/// Values match indexes in buttonNames, which is what GetButtonId returns.
		/// </summary>
		private enum ButtonId
		{
			Close,
		}

		#endregion

		/// <summary>
		/// Indexed by (int)GachaType; slot 0 is blank, and values past the end, such as
		/// Tutorial, use the blank slot.
		/// </summary>
		static string[] titles = { string.Empty, "GachaNormal", "GachaPremium", "GachaBox"};
		//================================
		//ボタンIDの変換
		//================================
		private int GetButtonId(string[] names, string name)
		{
			// Linear search that returns -1 when the name is not listed.
			for(int i = names.Length, index = 0; index < i; index++)
			{
				if(names[index] == name)
				{
					return index;
				}
			}
			return -1;
		}

		//================================
		//有効判定
		//has: gameObject active in self.
		//================================
		public bool IsActive
		{
			get
			{
				return gameObject.activeSelf;
			}
		}

		#region 初期化

		//================================
		//初期化
		//================================
		private void Start()
		{
			// ボタンハンドラ登録
			Button[] scripts = GetComponentsInChildren<Button>();
			for(int i = 0, i_max = scripts.Length; i < i_max; i++)
			{
				if(scripts[i] != null)
				{
					ButtonId id = (ButtonId)GetButtonId(buttonNames, scripts[i].name);
					// A -1 from GetButtonId casts to a negative ButtonId, so only buttons whose
					// names are listed get a listener.
					if(id >= 0)
					{
						// id is a fresh local on each pass, so each listener keeps its own value.
						scripts[i].onClick.AddListener(() => onClicked(id));
					}
				}
			}

			// 自動再生を止める
			anim.speed = 0.0f;
		}

		//================================
		//	ボタン
		//================================
		private void onClicked(ButtonId id)
		{
			switch(id)
			{
				case ButtonId.Close:
				{
					HomeScene.PlaySound(SoundId.SE_0030_Cancel);
					break;
				}
			}
			// Every id closes the window; Close also plays the cancel sound.
			StartCoroutine(close());
		}

		public void OnClickedBack()  // 端末の戻るボタンから呼ばれる
		{
			onClicked(ButtonId.Close);
		}
		#endregion

		#region オープン

		/// <summary>
		/// リソースの読込を開始
		/// </summary>
		public void Open(GachaInfo info, WebApiManager.ApiGashaList.Response response=null)
		{
			StartCoroutine(open(info, response));
		}

		/// <summary>
		/// オープン
		/// </summary>
		/// <returns></returns>
		private IEnumerator open(GachaInfo info, WebApiManager.ApiGashaList.Response response)
		{
			yield return new WaitUntil( () => anim != null );

			// タイトルを設定
			int titleIndex = (int)info.Type < titles.Length ? (int)info.Type : 0;
			// Types at or beyond titles.Length fall back to the blank slot 0.
			title.text = ResourceManager.TextDatabase.GetCommonText(titles[titleIndex]);

			// SE
			HomeScene.PlaySound(SoundId.SE_0050_Open);

			// オープンアニメを再生
			anim.Play("IN");
			anim.speed = 1.0f;

			// ガチャアイテム情報を取得
			string		name = info.Type == GachaType.Box ? "GashaItemCharacterIcon" : "GashaItemNameIcon";
			ResourceWrapper	res = ResourceManager.LoadAssetAsync<GameObject>(name);
			yield return new WaitUntil( () => res.IsDone );

			// AssetBundleから取得
			GameObject		src = res.GetAsset<GameObject>();

			// プライズを設定
			PrizeInfo[]		prize = ResourceManager.GachaDatabase.GetPrizeAll(info.Id);
			int len = prize.Length;

			//------
			// プライズの正しい情報をWebAPIから取得
			if(response != null)
			{
				switch(info.Type)
				{
				case GachaType.Normal:
				case GachaType.Premium:
					WebApiManager.M_GashaCategory[]	categorys = response.m_gasha_category;
					for(int j = 0; j < categorys.Length; j++)
					{
						var list = System.Array.FindAll(prize, c => (int)c.Group == categorys[j].gasha_category_id);
						if(list != null)
						{
							// Example: a category weight of 30 shared by 4 prizes gives each a
							// rate of 30 / 100 / 4 = 0.075.
							float	rate = categorys[j].weight / 100f / list.Length;
							for(int k = 0; k < list.Length; k++)
							{
								list[k].rate	= rate;
								// Multiplying sort_no by 100000000 and adding the unit id orders
								// prizes by category sort number first, then by unit id.
								list[k].order	= (categorys[j].sort_no * 100000000) + list[k].UnitId;
							}
						}
					}
					break;
				case GachaType.Box:
					// WebAPIには BOX は入らないので（キー指定は取得出来る）ここには来ない
					break;
				case GachaType.Tutorial:
					// チュートリアル１回引きガチャは必ずすり抜けるアイテムを１つ取得、残り２つから３つをランダムで取得
					// という途中仕様のため表示しない。
					break;
				}
			}
			System.Array.Sort(prize, new System.Comparison<PrizeInfo>((a,b) => {return (a.order >= b.order) ? 1 : -1;}));
			//------

			for(int i = 0; i < len; i++)
			{
				// 確率、データ取れてません〜
				if(prize[i].rate == 0.0f)
				{
					// Prizes still at rate 0 get an even share; with 5 prizes each shows 20.
					prize[i].rate = 100.0f / len;		
				}
				
				// 詳細のファミリアに与えられたBOX賞品のデータ。
				// 詳細で与えられたデータは全て獲得済みとなっているので、獲得済みである事を渡す。
				prize[i].boxget = (prize[i].Remain == 0);

				// Every prize uses the same prefab, chosen above by whether the gacha is a Box.
				GameObject	obj = Instantiate(src, contentsRoot, false);
				GachaItemIcon gachaItemIcon = obj.GetComponent<GachaItemIcon>();
				gachaItemIcon.Setup(prize[i]);
			}
		}
		#endregion

		#region クローズ

		//================================
		//	クローズ
		//================================
		private IEnumerator close()
		{
			// SE
			HomeScene.PlaySound(SoundId.SE_0060_Close);		

			// クローズアニメが設定されてたら再生
			anim.Play("OUT");

			// アニメーション監視
			while( true )
			{
				yield return null;
				var state = anim.GetCurrentAnimatorStateInfo(0);
				if (state.normalizedTime >= 1.0f)
					break;
			}
			// The window is only deactivated, so Open can show it again.
			gameObject.SetActive(false);
		}
		#endregion
	}
}
