/*
 * Plays the reveal sequence for each drawn unit. Setup passes in the drawn units. The setup
 * coroutine shows the root and starts every animator, then for each unit it sets the rarity
 * background, loads the model and waits until the camera animation ends or the player taps. A tap
 * or an animation event starts changeAnim, which switches the model to its attack motion once
 * loadModel sets ready. The same triggers start dispGetInfo, which spawns the GachaGet panel and,
 * in the tutorial, asks the player to keep or redraw. Between units the models and panel are
 * destroyed and the animators are rewound. After the last unit the home UI and main camera come
 * back and the object destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI.Home
{
	/// <summary>ガチャシーン（記念コイン演出）</summary>
	public class GachaCutScene : MonoBehaviour
	{
		#region 変数:SerializeField

		/// <summary>親オブジェクト</summary>
		public Transform root;

		/// <summary>カメラ専用のトランスフォーム</summary>
		public Transform	camRoot;

		/// <summary>キャラクタ専用のルート</summary>
		public Transform	charaRoot;

		/// <summary>背景のRender</summary>
		public Renderer		bgRenderer;

		/// <summary>背景テクスチャ</summary>
		public Texture[]	bgTexture;

		#endregion
		#region 変数:プライベート

		/// <summary>
		/// Unit currently being revealed. setup sets it before starting loadModel for that unit,
		/// and loadModel and dispGetInfo read it, so a later unit overwrites it only after both
		/// have finished.
		/// </summary>
		private CharacterGacha.GachaUnitInfo gachaUnitInfo;
		/// <summary>
		/// Sized to the number of model names in loadModel, which is one here. A slot stays null
		/// when its asset fails to load, which is why both destroy loops check each entry.
		/// </summary>
		private CharaController[]			charaController;	// キャラクタオブジェクトのローダ
		private UIColoredCharacter[]		coloredCharacter;	// キャラクタの色変えをメッシュ分行うクラス
		private CharacterGacha				characterGacha;
		private GachaGet					gachaGet;
		/// <summary>
		/// Set by loadModel once the current model is shown, and cleared by setup before the next
		/// unit. changeAnim waits on it so it never acts on a model that is still loading.
		/// </summary>
		private bool						ready;				// 準備完了

		// チュートリアルデータ
		private UITutorial tutorial;

		/// <summary>ダイアログのオーバーゾーン</summary>
		private const float DIALOG_OZ = -20f;

		/// <summary>
		/// Handles to the per-unit model-swap and get-panel coroutines. Null means not started,
		/// which stops a tap and an animation event from starting either one twice for the same
		/// unit. setup resets both to null between units.
		/// </summary>
		private Coroutine coChangeAnim;
		private Coroutine coGachaGet;

		// ガチャ演出中にタップする事で変更されるキャラクターのアニメーション
		readonly float[] animLoopPosition		= { 0.4616891f, 0.6001957f, 0.0f, 0.0f, 0.4616891f, 0.4616891f, 0.4616891f, 0.4616891f };

		#endregion

		// 参照オブジェクトのキャッシュ
		private GameObject		mainCamObj;
		/// <summary>
		/// Animator on camRoot. Its layer-0 progress decides when a unit's reveal has played out
		/// without a tap.
		/// </summary>
		private Animator		anim;
		/// <summary>
		/// Every Animator on this object and its children. setup rewinds them by index into
		/// animLoopPosition, so that table needs at least as many entries as there are animators.
		/// </summary>
		private Animator[]		anims;

		#region 初期化

		//================================
		//初期化
		//================================
		private void Start()
		{
			// The main camera stays off while the cut scene plays and is switched back on just
			// before the object destroys itself.
			mainCamObj					= GameObject.FindWithTag("MainCamera");
			if (mainCamObj != null)
				mainCamObj.SetActive(false);

			//------------
			//チュートリアル用
			tutorial = HomeScene.Instance.Tutorial;
			//------------

			//------
			// アニメーター取得
			anim						= camRoot.GetComponent<Animator>();
			anims						= transform.GetComponentsInChildren<Animator>();

			// アニメーター開始
			anim.speed					= 0.0f;
			// Speed 0 freezes each animator until setup sets the speed back to 1.
			for(int i=0; i < anims.Length; i++)
				anims[i].speed			= 0.0f;
			// setup's first wait looks for this inactive root before it shows the scene.
			root.gameObject.SetActive(false);
		}

		/// <summary>
		/// タップを監視する
		/// </summary>
		/// <returns>真:タッチされた、偽:特にタッチされていない</returns>
		private bool isPointerDown()
		{
			// A touch in any phase counts. setup pairs this with a wait for touchCount to drop
			// back to zero, so one full press-and-release is consumed.
			if (Input.touchCount > 0)
			{
				return true;
			}
			return false;
		}

		//================================
		//破棄
		//================================
		void OnDestroy()
		{
			//--------
			// キャラクタオブジェクトを削除
			for(int i=0; i < charaController.Length; i++)
			{
				// A slot can be null when its model asset failed to load.
				if( charaController[i] != null )
				{
					Destroy(charaController[i].gameObject, 0.0f);
				}
			}

			// 獲得演出オブジェクトを削除
			if( gachaGet != null )
			{
				Destroy(gachaGet.gameObject, 0.0f);
			}
		}
		#endregion

		#region セットアップ

		/// <summary>
		/// セットアップ
		/// </summary>
		/// <param name="characterGacha"></param>
		/// <param name="gachaUnitInfo"></param>
		public void Setup(CharacterGacha characterGacha, GachaInfo info, bool isGasha10, CharacterGacha.GachaUnitInfo[] gachaUnitInfo)
		{
			// Kept for dispGetInfo and for restoring the gacha screen at the end.
			this.characterGacha = characterGacha;
			StartCoroutine(setup(info, isGasha10, gachaUnitInfo));
		}

		/// <summary>
		/// idx advances only after the unit's model-swap and get-panel coroutines have finished, so
		/// units are shown in order, one at a time.
		/// </summary>
		private System.Collections.IEnumerator setup(GachaInfo info, bool isGasha10, CharacterGacha.GachaUnitInfo[] gachaUnitInfo)
		{
			// 他画面との遷移中にタッチすると、ルートが非アクティブのままダメなのを対処
			// ゲームオブジェクトが表示されるまで監視
			yield return new WaitUntil( () => root.gameObject.activeSelf == false );
			
			root.gameObject.SetActive(true);
			anim.speed = 1.0f;
			for(int i=0; i < anims.Length; i++)
				anims[i].speed = 1.0f;

			HomeScene.PlaySound(SoundId.SE_0220_GashaDemoOpen);

			// Example: with three units idx runs 0, 1, 2. After the third unit's tap idx is 3,
			// equal to len, and the closing branch runs.
			var len = gachaUnitInfo.Length;
			for (var idx = 0; idx < len; )
			{
				// 引いたキャラクタの情報を取得
				this.gachaUnitInfo = gachaUnitInfo[idx];
				// The unit's Rarity, cast to int, indexes bgTexture, so the array needs an entry
				// for every rarity value used.
				UnitInfo unitInfo = ResourceManager.CharacterDatabase.GetUnitData(this.gachaUnitInfo.id);

				// OLDDBでは、もともと使われていたが、NEWデータでは使われていなかった為、不具合解消の為復帰
				bgRenderer.material.mainTexture = bgTexture[(int)unitInfo.Rarity];

				// モデルの読込開始
				StartCoroutine(loadModel());

				// アニメーション待ち
				while( true )
				{
					// アニメーション取得＆監視
					var state = anim.GetCurrentAnimatorStateInfo(0);
					// normalizedTime reaches 1 when the camera's current state has played through
					// once, which ends the wait without a tap.
					if (state.normalizedTime >= 1.0f)
						break;

					// Only a touch that ends this frame counts as a skip tap.
					var tapped = 0 < Input.touchCount && Input.touches[0].phase == TouchPhase.Ended;
					if (tapped)
					{
						// A tap starts the two coroutines that animation events 0 and 1 would
						// otherwise start. The null checks keep an event that already fired from
						// being repeated.
						if (coChangeAnim == null)
							coChangeAnim = StartCoroutine(changeAnim());
						if (coGachaGet == null)
							coGachaGet = StartCoroutine(dispGetInfo());
						for (var i=0; i < anims.Length; i++)
						{
							state = anims[i].GetCurrentAnimatorStateInfo(0);
							// Playing each animator's current state at normalized time 1 jumps it
							// to the end of that state.
							anims[i].Play(state.shortNameHash, -1, 1);
						}
						break;
					}

					yield return null;
				}
				// Yielding a Coroutine handle waits until that coroutine finishes. A null handle
				// only waits one frame.
				yield return coChangeAnim;
				yield return coGachaGet;
				++idx;

				//------------
				//チュートリアル用
				if (tutorial != null && tutorial.IsGacha)
				{
					// 除夜:フェードアウト
					yield return gachaGet.Fadeout();
					// 再表示
					HomeScene.Instance.fadeRoot.gameObject.SetActive(true);
					HomeScene.Instance.headerRoot.gameObject.SetActive(true);
					HomeScene.Instance.footerRoot.gameObject.SetActive(true);
					characterGacha.gameObject.SetActive(true);
					//暗転解除
					if(characterGacha.IsDecided) {
						// IsDecided is set by dispGetInfo when the player keeps the unit, and then
						// the closing animation plays. Otherwise the screen fades to black and the
						// gacha entry animation plays so the player can draw again.
						HomeScene.Instance.PlayAnim("CharacterGasyaOUT", 1.0f);
					}
					else {
						UIManager.FadeController.StartState( FadeController.EState.Black, false, 1.0f );
					}
					//ガチャ実行成功時のみフェード処理を行う
					if (!characterGacha.IsDecided) {
						HomeScene.Instance.PlayAnimIn("CharacterGasya");
					}
				}
				//------------
				else
				{

					// タップ待ち
					yield return new WaitUntil( () => isPointerDown() );

					// 指が離れるまで
					yield return new WaitUntil( () => isPointerDown() == false );

					// idx was already advanced, so this is true after the last unit.
					if( idx >= len )
					{
						// 10回ガチャボーナスがあれば演出出す
						if (isGasha10 && info.RewardId10 > 0) {
							// The bonus dialog shows only for a ten-draw with a nonzero reward id.
							// getReward returns when the dialog closes.
							yield return getReward(ResourceManager.RewardDatabase.GetReward(info.RewardId10), "GashaReward10");
						}

						// 除夜:フェードアウト
						yield return gachaGet.Fadeout();
						// 再表示
						HomeScene.Instance.fadeRoot.gameObject.SetActive(true);
						HomeScene.Instance.headerRoot.gameObject.SetActive(true);
						HomeScene.Instance.footerRoot.gameObject.SetActive(true);
						characterGacha.gameObject.SetActive(true);
						HomeScene.Instance.PlayAnim("CharacterGasyaOUT", 1.0f);
						HomeScene.Instance.PlayAnimIn("CharacterGasya");
					}
					else
					{
						// キャラクタオブジェクトを削除
						for (var i = 0; i < charaController.Length; i++)
						{
							// Clears the previous unit's model and panel before the next pass
							// loads new ones.
							if (charaController[i] != null)
							{
								Destroy(charaController[i].gameObject, 0.0f);
							}
						}

						// 獲得演出オブジェクトを削除
						if (gachaGet != null)
						{
							Destroy(gachaGet.gameObject, 0.0f);
						}

						// アニメーション再生位置を個別に設定し直す
						for (var i = 0; i < anims.Length; i++)
						{
							var state = anims[i].GetCurrentAnimatorStateInfo(0);
							// Each animator restarts its current state at its own entry in
							// animLoopPosition rather than at the start.
							anims[i].Play(state.shortNameHash, -1, animLoopPosition[i]);
						}
						coChangeAnim = null;
						coGachaGet = null;
						// Clearing the handles and ready lets the next unit's tap or events start
						// fresh coroutines, and makes changeAnim wait for the new model.
						ready = false;
						// 次へ
						yield return null;
					}
				}
			}

			//--------
			if (mainCamObj != null)
				mainCamObj.SetActive(true);

			// Destroying the object also runs OnDestroy, which removes the last unit's model and
			// panel.
			Destroy(gameObject, 0.0f);
		}

		#endregion

		#region モデルロード

		//================================
		//モデルロード
		//================================
		private System.Collections.IEnumerator loadModel()
		{
			// Starts one loader coroutine per model name and waits for them all. The name list
			// holds one model, so index 0 is the unit's model.
			List<Coroutine> coLoad = new List<Coroutine>();

			string[] names = new[] { ResourceManager.CharacterDatabase.GetCharaModelName(gachaUnitInfo.id) };

			{
				// New arrays replace the previous unit's, whose objects setup has already
				// destroyed.
				charaController			= new CharaController[names.Length];
				coloredCharacter		= new UIColoredCharacter[names.Length];

				for(int i=0; i < names.Length; i++)
				{
					coLoad.Add(StartCoroutine( loadModel(i, names[i]) ));
				}
			}
			// 読込待ち
			var len = coLoad.Count;
			for (var i = 0; i < len; i++)
			{
				yield return coLoad[i];
			}

			// モデルの中身ロード待ち
			for(var i=0; i<len ; i++)
			{
				if( coloredCharacter[i] != null )
				{
					// i is captured by the lambda, but each wait finishes before i changes, so it
					// reads the intended slot.
					yield return new WaitUntil( () => coloredCharacter[i].IsReady == true );
				}
			}

			// Starts the wait motion and makes the model fully opaque. ready then lets changeAnim
			// proceed.
			charaController[0].PlayMotion(ECharaMotion.Wait);

			coloredCharacter[0].SetColor(new Color(1.0f, 1.0f, 1.0f, 1.0f));

			ready = true;
		}

		//================================
		// モデルファイルを非同期に生成するコルーチン
		//================================
		private System.Collections.IEnumerator loadModel(int k, string name)
		{
			// ローディングリソースがあればここに入る
			ResourceWrapper res = ResourceManager.LoadAssetAsync<GameObject>(name);
			// Waits for the asynchronous load. If the asset comes back null, slot k stays empty
			// and the coroutine ends.
			yield return new WaitUntil( () => res.IsDone );

			// AssetBundleから取得
			var src = res.GetAsset<GameObject>();

			// リソースが読込できていれば生成処理を行う
			if (src != null)
			{
				// まずは実体を生成して
				GameObject obj			= Instantiate(src, charaRoot, false);

				// オブジェクトからキャラクタの情報が入ったスクリプトを取得して、情報を投入
				charaController[k]		= obj.GetComponent<CharaController>();
				// Both motions are requested here so changeAnim can switch to Atk later, but only
				// the wait motion's model is awaited.
				charaController[k].LoadModelForMotion( ECharaMotion.Wait );
				charaController[k].LoadModelForMotion( ECharaMotion.Atk );
				yield return new WaitUntil( () => charaController[k].GetModelData(ECharaMotion.Wait) != null );

				// 色変えコンポーネントを付加
				coloredCharacter[k]		= charaController[k].GetModelData(ECharaMotion.Wait).gameObject.AddComponent<UIColoredCharacter>();

				// ロードが完了したら
				yield return new WaitUntil( () => coloredCharacter[k].IsReady == true );
			}
		}
		#endregion


		/// <summary>アニメーションイベント</summary>
		public void OnAnimEvent(int n)
		{
			// Receives the int argument of animation events. 0 and 1 start the same coroutines a
			// skip tap does, and 101 plays the cut sound.
			switch(n)
			{
				case 0:
				{
					// 表示をアタック側のモーションに入れ替え
					if (coChangeAnim == null)
						coChangeAnim = StartCoroutine( changeAnim() );
					break;
				}

				case 1:
				{
					// ガチャ取得演出の開始
					if (coGachaGet == null)
						coGachaGet = StartCoroutine( dispGetInfo() );
					break;
				}
				case 2:
				{
					var str = string.Empty;
					for(int i=0; i < anims.Length; i++)
					{
						var state = anims[i].GetCurrentAnimatorStateInfo(0);
						str += i + " [" + anims[i].name + "] " + state.normalizedTime + "f\n";
					}
					break;
				}	
				case 100:  // リザルト画像変更
				{
					break;
				}	
				case 101:	// SE：記念コイン演出開始
				{
					HomeScene.PlaySound(SoundId.SE_0230_GashaDemoCut);
					break;
				}
			}
		}


		/// <summary>
		/// アタック側のモーションに切り替え
		/// </summary>
		/// <returns></returns>
		private System.Collections.IEnumerator changeAnim()
		{
			// Waits until loadModel has shown the current unit's model. It then swaps to the
			// attack motion and sets alpha 0 on the wait model.
			yield return new WaitUntil( () => ready == true );

			// 表示をアタック側に
			charaController[0].PlayMotion(ECharaMotion.Atk);

			// hide the mesh
			coloredCharacter[0].SetColor(new Color(1.0f, 1.0f, 1.0f, 0.0f));
		}


		/// <summary>
		/// 獲得情報の表示
		/// </summary>
		/// <returns></returns>
		private System.Collections.IEnumerator dispGetInfo()
		{
			// Spawns the GachaGet panel under this object and waits for its reveal. The reference
			// is kept for Fadeout and for destruction between units.
			ResourceWrapper		res = ResourceManager.LoadAssetAsync<GameObject>("GashaGet");
			yield return new WaitUntil( () => res.IsDone );

			GameObject			src = res.GetAsset<GameObject>();
			GameObject			obj = Instantiate(src, transform, false);
			gachaGet = obj.GetComponent<GachaGet>();
			gachaGet.Open(characterGacha, gachaUnitInfo);
			yield return new WaitUntil( () => gachaGet.IsDone == true );

			var unit_id = gachaUnitInfo.id;

			//------------
			//チュートリアル用
			if (tutorial != null && tutorial.IsGacha)
			{
				// タップ待ち
				yield return new WaitUntil( () => isPointerDown() );
				// 指が離れるまで
				yield return new WaitUntil( () => isPointerDown() == false );

				// Tutorial loop. Result 1 on the first dialog keeps the unit, reports the decision
				// and reloads player data. Otherwise a second dialog asks to redraw: result 1
				// leaves the loop with IsDecided unchanged, and any other result clears IsDecided
				// and asks again.
				while (true) {
					var textDb = ResourceManager.TextDatabase;
					var charaDb = ResourceManager.CharacterDatabase;

					var text = string.Format(textDb.GetCommonText("GachaConfirmCharacter"), charaDb.GetCharacterName(unit_id));
					var dialogInfo = new DialogInfo(text, 2);
					dialogInfo.SetButtonText(0, textDb.GetCommonText("GachaRetryButton"));
					dialogInfo.UnitIconId = unit_id;

					EngineSingleton<AppClient>.Instance.OpenDialog(dialogInfo, DIALOG_OZ);
					yield return new WaitUntil(() => !EngineSingleton<AppClient>.Instance.IsDialogActive);
					if (EngineSingleton<AppClient>.Instance.DialogResult == 1) {
						if (tutorial != null) {
							// ガチャ制決定をWebAPI側に送る
							var webApi = WebApiManager.StartApiTutorialGashaDecide();
							yield return new WaitUntil(() => webApi.IsDone);
							// A failed call ends the coroutine without setting IsDecided; setup
							// goes on once the handle finishes.
							if (webApi.StatusCode != WebApiStatus.OK)
							{
								yield break;
							}
							// ステップ更新
							yield return tutorial.CoSetStep(UITutorial.StepId.Battle3);
							var webApiPlayer = WebApiManager.StartApiPlayer();
							yield return new WaitUntil( () => webApiPlayer.IsDone );
							if(webApiPlayer.StatusCode != WebApiStatus.OK) {
								yield break;
							}
							// Loads the server's player response first, then refreshes the cached
							// player and character data.
							AppClient.LoadUserData(webApiPlayer.ResponseData);
							AppClient.LoadPlayerData(ResourceManager.PlayerData);
							AppClient.LoadCharacterData(ResourceManager.CharacterDatabase);
						}

						// 獲得したユニットを編成に入れとく
						AppClient.LoadPlayerUnitFavorite(unit_id);
						AppClient.LoadPlayerData(ResourceManager.PlayerData);

						// ポップアップ１枚目
						yield return tutorial.PopupAndWait(300020);
						yield return tutorial.PopupAndWait(300030);

						// IsDecided true makes setup's tutorial branch play the closing animation.
						characterGacha.IsDecided = true;
						break;
					}

					text = string.Format(textDb.GetCommonText("GachaRetryCharacter"), charaDb.GetCharacterName(unit_id));
					dialogInfo = new DialogInfo(text, 2);
					dialogInfo.UnitIconId = unit_id;
					EngineSingleton<AppClient>.Instance.OpenDialog(dialogInfo, DIALOG_OZ);

					yield return new WaitUntil(() => !EngineSingleton<AppClient>.Instance.IsDialogActive);
					if (EngineSingleton<AppClient>.Instance.DialogResult == 1) {
						break;
					}
					characterGacha.IsDecided = false;
				}
			}
			//------------
			else
			{
				// チュートリアル意外なら必ずチュートリアルが通過している
				characterGacha.IsDecided = true;
			}
		}

		/// <summary>
		/// Joins the header text with the common reward text, shows a one-button dialog and returns
		/// when it closes.
		/// </summary>
		private System.Collections.IEnumerator getReward(RewardInfo reward, string textHeader)
		{
			var textDatabase = ResourceManager.TextDatabase;
			var format = textDatabase.GetCommonText(textHeader) + textDatabase.GetCommonText("GashaRewardGet");
			var text = HomeScene.Instance.GetRewardText(format, reward, !HomeScene.IsWebApi);
			var dialogInfo = new DialogInfo(text, 1);
			EngineSingleton<AppClient>.Instance.OpenDialog(dialogInfo, 0.0f);
			yield return new WaitUntil(() => !EngineSingleton<AppClient>.Instance.IsDialogActive);
		}
	}
}
