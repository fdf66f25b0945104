/*
 * Drives the home page's reaction to picking a room in the 3D mansion. Zoom toggles the camera
 * onto a room and, depending on the room's state, shows the lock text, the unlock button, or a
 * pair of cut-ins with cached or newly picked talk lines for the owner and guest. Zooming out
 * undoes this. SetupCutIn must finish, and ResetTalkPattern must create the static talk cache,
 * before Zoom runs. For guest rooms, playAnimIn reports the bonds event to the server and then
 * animates the exp and coin gain through setMansionExp.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UI;
using UI.Home;
using UnityEngine;
using UnityEngine.UI;
using Mansion3d;

namespace UI.Home
{
	/*
	 * Mansion
	 */
	public class Mansion : PageBase
	{
		// Inspector
		public Animator anim;
		public GameObject[] CutinRoots = null;
		public UIRoomInfo uiRoomInfo;
		public TextMeshProUGUI lockText;
		public Button unlockButton;
		public GameObject uiScreenshotObj;
		private UIScreenshot uiScreenshot = null;
		public GameObject roomUnlockPrefab;
		private UICutIn[] uiCutIn = null;
		public Transform expTagRoot;
		public TextMeshProUGUI expText;
		public TextMeshProUGUI coinText;
		public Animator expAnim;
		public Animator coinAnim;
		public GameObject expParticlePrefab;

		// Reference
		private MansionCamera cam3d = null;
		private UITutorial tutorial = null;

		// Variable
		private bool isReleaseRoom = false;

		/// <summary>
		/// Static, so the talk picks outlive this component and stay shared until ResetTalkPattern
		/// clears them. Keys combine the room id and the character id, as shown in Zoom.
		/// </summary>
		private static Dictionary<ulong, CharacterTalk> talkDic = null;


		// Properties
		public MansionRoom Current { get; private set; } = null;
		/// <summary>
		/// Set for the whole run of playAnimIn. Zoom ignores taps while it is set unless forceZoom
		/// is passed.
		/// </summary>
		public bool IsBusy { get; private set; } = false;
		/// <summary>
		/// Indexes uiCutIn, so it is only usable after SetupCutIn has filled the array.
		/// </summary>
		public bool IsPlayingCutIn
		{
			get { return (uiRoomInfo.IsPlaying || uiCutIn[0].IsPlaying || uiCutIn[1].IsPlaying ||
							HomeScene.Instance.IsSubWindow);
			}
		}

		// Methods
		public static void ResetTalkPattern()
		{
			if(talkDic == null)
			{
				talkDic = new Dictionary<ulong, CharacterTalk>();
			}
			else
			{
				talkDic.Clear();
			}
		}


		public void AbortCutIn()
		{
			uiCutIn[0].Deactivate();
			uiCutIn[1].Deactivate();
		}


		public void ActivateScreenshotButton(bool active)
		{
			uiScreenshot.Activate(active, this);
		}


		/*
		 * Start
		 */
		private void Start()
		{
			// With no MansionScene instance this stays null, and Zoom then does nothing.
			cam3d = (MansionScene.Instance != null) ? MansionScene.Instance.cam3d : null;
			unlockButton.onClick.AddListener(() => { onClickUnlock(); });

			// SS機能作る。UI DEPだと他のシーンが呼びにく
			uiScreenshot = uiScreenshotObj.AddComponent<UIScreenshot>();
			uiScreenshot.Setup(cam3d);

			// EXP・コインUI
			expAnim.speed = 0;
			// Both tag animators stay frozen until setExpIn and setCoinIn set their speed back to
			// 1.
			coinAnim.speed = 0;

			// チュートリアル
			tutorial = HomeScene.Instance.Tutorial;
		}
		

		/*
		 * SetupCutIn
		 */
		public IEnumerator SetupCutIn()
		{
			// Left CutIn
			uiCutIn = new UICutIn[2];
			// The two prefabs load one after the other, and each waits for its async load before
			// it is instantiated under its own root.
			var res = ResourceManager.LoadAssetAsync<GameObject>("CutIn_Left");
			yield return new WaitUntil(() => res.IsDone);
			var obj = EngineBehaviour.InstantiatePrefab(res.GetAsset<GameObject>(), CutinRoots[0]);
			uiCutIn[0] = obj.GetComponent<UICutIn>();
			uiCutIn[0].gameObject.SetActive(false);
			
			// Right CutIn
			res = ResourceManager.LoadAssetAsync<GameObject>("CutIn_Right");
			yield return new WaitUntil(() => res.IsDone);
			obj = EngineBehaviour.InstantiatePrefab(res.GetAsset<GameObject>(), CutinRoots[1]);
			uiCutIn[1] = obj.GetComponent<UICutIn>();
			uiCutIn[1].gameObject.SetActive(false);
		}


		/*
		 * Zoom
		 */
		public void Zoom(MansionRoom room, bool forceZoom = false)
		{
			if(cam3d != null)
			{
				if((uiRoomInfo.IsPlaying || uiCutIn[0].IsPlaying || uiCutIn[1].IsPlaying ||
					IsBusy || HomeScene.Instance.IsSubWindow || HomeScene.Instance.IsFrameAnimClosing) && !forceZoom)
				{
					return;
				}
				// While a room is current, only that same room gets through, so a second tap on it
				// zooms out and taps on other rooms are ignored.
				if(Current != null && Current.Id != room.Id)
				{
					return;
				}

				// A true result is handled as zooming into the room and a false result as leaving
				// it, in the else branch below.
				if(cam3d.Zoom(room))
				{
					Current = room;
					// In the shop or a friend's room, zooming in shows no panel, plays no sound
					// and starts no animation.
					if(HomeScene.Instance.IsShop || HomeScene.Instance.IsFriendRoom)
					{
					}
					else if(room.IsLock)
					{
						HomeScene.PlaySound(SoundId.SE_0010_OK);
						StartCoroutine(setLockText(room));
						StartCoroutine(playAnimIn(room));
						HomeScene.Instance.uiFooter.EnableCharaChangeButton(false);
						HomeScene.Instance.uiFooter.EnableFavoriteButton(false);
					}
					else if(room.IsUnlock)
					{
						HomeScene.PlaySound(SoundId.SE_0010_OK);
						StartCoroutine(setUnlockButton(room));
						StartCoroutine(playAnimIn(room));
						HomeScene.Instance.uiFooter.EnableCharaChangeButton(false);
						HomeScene.Instance.uiFooter.EnableFavoriteButton(false);
					}
					else
					{
						HomeScene.PlaySound(SoundId.SE_0010_OK);

						if(room.Guest != null)
						{
							var cdb = ResourceManager.CharacterDatabase;
							var ownerInfo = cdb.GetUnitData(room.Owner.Id);
							var guestInfo = cdb.GetUnitData(room.Guest.Id);
							CharacterTalk talk1, talk2;

							// Example: room 3 and character 1205 give the key 3 * 100000000 + 1205
							// = 300001205.
							ulong key1 = (ulong)room.Id * 100000000 + ownerInfo.Id;
							ulong key2 = (ulong)room.Id * 100000000 + guestInfo.Id;
							bool useNewCategory = true;
							if(useNewCategory)
							{
								// Cached picks are reused, so the same room and pair repeat their
								// lines until ResetTalkPattern runs.
								talkDic.TryGetValue(key1, out talk1);
								talkDic.TryGetValue(key2, out talk2);
								if(talk1 == null || talk2 == null)
								{
									int patternId = 0;
									CharacterTalkPattern[] patterns = cdb.GetTalkPattern(patternId);
									if(patterns != null && patterns.Length > 0)
									{
										int iMax = patterns.Length;
										// Patterns are walked in a circle from a random start. For
										// example, with 4 patterns and a start of 2, the order is
										// 2, 3, 0, 1.
										int iInit = UnityEngine.Random.Range(0, iMax);
										for(int i = 0; i < iMax; ++i)
										{
											int index = (iInit + i) % iMax;
											var pattern = patterns[index];
											var data = cdb.GetCharacterBondsTalkById(ownerInfo.Id);
											if(data != null)
											{
												CharacterTalk[] talks = null;
												// A category of 1 takes any of the owner's talk
												// lines. Any other value keeps only the lines of
												// that category.
												if(pattern.Category1 == 1)
												{
													talks = data.Talk;
												}
												else
												{
													// Category1 と一致するものを探す
													talks = System.Array.FindAll(data.Talk, c => c.Category == pattern.Category1);
												}
												if(talks.Length > 0)
												{
													int index2 = UnityEngine.Random.Range(0, talks.Length);
													talk1 = talks[index2];
												}
											}
											data = cdb.GetCharacterBondsTalkById(guestInfo.Id);
											if(data != null)
											{
												CharacterTalk[] talks = null;
												if(pattern.Category2 == 1)
												{
													talks = data.Talk;
												}
												else
												{
													// Category2 と一致するものを探す
													talks = System.Array.FindAll(data.Talk, c => c.Category == pattern.Category2);
												}
												if(talks.Length > 0)
												{
													int index2 = UnityEngine.Random.Range(0, talks.Length);
													talk2 = talks[index2];
												}
											}
											// A pattern is used only if it yields lines for both
											// characters. Otherwise both are reset, so a half pair
											// does not carry into the next pattern.
											if(talk1 != null && talk2 != null)
											{
												talkDic.Add(key1, talk1);
												talkDic.Add(key2, talk2);
												break;
											}
											talk1 = null;
											talk2 = null;
										}
									}
								}
								// Without a talk line, the cut-in still opens, with empty text and
								// the Wait motion. The 0.2 and 0.6 values stagger the two sides,
								// and each side is passed a check on the other's IsInCompleted.
								if(talk1 != null)
								{
									uiCutIn[0].Activate(room.Owner.MainController, talk1, 0.2f, 0,
										() => uiCutIn[1].IsInCompleted);
								}
								else
								{
									uiCutIn[0].Activate(room.Owner.MainController, string.Empty, ECharaMotion.Wait, null, 0.2f, 0,
										() => uiCutIn[1].IsInCompleted);
								}
								if(talk2 != null)
								{
									uiCutIn[1].Activate(room.Guest.MainController, talk2, 0.6f, 0,
										() => uiCutIn[0].IsInCompleted);
								}
								else
								{
									uiCutIn[1].Activate(room.Guest.MainController, string.Empty, ECharaMotion.Wait, null, 0.6f, 0,
										() => uiCutIn[0].IsInCompleted);
								}
							}
							else
							{
								// キャラ別絆会話テーブル
								talkDic.TryGetValue(key1, out talk1);
								talkDic.TryGetValue(key2, out talk2);
								if(talk1 == null || talk2 == null)
								{
									talk1 = cdb.GetCharacterBondsTalk(ownerInfo.Id);
									talk2 = cdb.GetCharacterBondsTalk(guestInfo.Id);
									talkDic.Add(key1, talk1);
									talkDic.Add(key2, talk2);
								}

								uiCutIn[0].Activate(room.Owner.MainController, talk1, 0.2f, 0,
									() => uiCutIn[1].IsInCompleted);
								uiCutIn[1].Activate(room.Guest.MainController, talk2, 0.6f, 0,
									() => uiCutIn[0].IsInCompleted);
							}
							// モーション
							if(talk1 != null)
							{
								// Each character's motion starts only once its own cut-in reports
								// IsIn.
								StartCoroutine(playOwnerAnimIn(room.Owner, talk1.Anim));
							}
							if(talk2 != null)
							{
								StartCoroutine(playGuestAnimIn(room.Guest, talk2.Anim));
							}
							// Marks the room as in a cut-in. On zoom out, this flag is what sends
							// both characters back to Wait.
							room.CutIn(true);
						}

						StartCoroutine(playAnimIn(room));
					}
					// The screenshot button appears only outside the tutorial, in occupied rooms,
					// and not in the shop.
					if(tutorial == null && room.Owner != null && !HomeScene.Instance.IsShop)
					{
						ActivateScreenshotButton(true);
					}
				}
				else
				{
					// Current is still the room here, because of the check above.
					if(Current != null && Current.IsCutIn)
					{
						if(Current.Owner != null)
						{
							Current.Owner.PlayAnim(ECharaMotion.Wait);
						}
						if(Current.Guest != null)
						{
							Current.Guest.PlayAnim(ECharaMotion.Wait);
						}
						Current.CutIn(false);
					}
					else if(room.IsLock)
					{
						lockText.gameObject.SetActive(false);
					}
					else if(room.IsUnlock)
					{
						unlockButton.gameObject.SetActive(false);
					}
					Current = null;
					// In a friend's room, zooming out plays no cancel sound and no out animation.
					if(!HomeScene.Instance.IsFriendRoom)
					{
						HomeScene.PlaySound(SoundId.SE_0030_Cancel);
						StartCoroutine(playAnimOut(room));
					}
					if(tutorial == null && room.Owner != null)
					{
						ActivateScreenshotButton(false);
					}
				}
			}
		}


		/*
		 * I N
		 */
		private IEnumerator playOwnerAnimIn(Mansion3d.Character chara, ECharaMotion motion)
		{
			yield return new WaitUntil(() => uiCutIn[0].IsIn);
			chara.PlayAnim(motion);
		}


		private IEnumerator playGuestAnimIn(Mansion3d.Character chara, ECharaMotion motion)
		{
			yield return new WaitUntil(() => uiCutIn[1].IsIn);
			chara.PlayAnim(motion);
		}


		/// <summary>
		/// For guest rooms, this waits for both cut-ins to finish. Then, if the character room
		/// record still has a guest pending, it calls the bonds event API. Exp and coin stay 0
		/// unless that call returns OK, so the gain animation runs only after a successful event.
		/// </summary>
		private IEnumerator playAnimIn(MansionRoom room)
		{
			IsBusy = true;
			int exp = 0;
			int coin = 0;
			bool success = true;
			if(room.Guest != null)
			{
				room.SetState(MansionRoom.RoomState.None);
				HomeScene.Instance.PlayAnimOut();

				yield return new WaitUntil(() => !(uiCutIn[0].IsPlaying || uiCutIn[1].IsPlaying));

				// Check
				var chrRoom = GetCharacterRoom(room);
				if(chrRoom != null && chrRoom.Guest > 0)
				{
					WebApiManager.ApiBondsEvent webApi = WebApiManager.StartApiBondsEvent(room.Id);
					yield return new WaitUntil(() => webApi.IsDone);
					if(webApi.StatusCode == WebApiStatus.OK)
					{
						var res = webApi.ResponseData;
						exp = res.mansion_exp;
						coin = res.coin;
					}
					else
					{
						success = false;			// キャラルームイベントは完了しなかったので記憶しない
					}

					// On failure the record is left as it is, so the event stays pending and can
					// run again on a later visit.
					if(success)
					{
						chrRoom.Guest = 0;
						chrRoom.Event = 0;
						AppClient.SaveCharacterRooms();
					}
				}
			}
			if(tutorial == null)
			{
				HomeScene.Instance.PlayAnimIn("MansionDetail", true);
			}

			if(exp > 0)
			{
				if(tutorial == null)
				{
					yield return setMansionExp(exp, coin);
				}
				else
				{
					// チュートリアル
					HomeScene.Instance.PlayAnimIn("MansionDetail", true);
					yield return setMansionExp(exp, coin);
					HomeScene.Instance.PlayAnimOut();
					yield return null;
					// The extra yield gives the out animation a frame to start before its
					// normalizedTime is read.
					yield return new WaitUntil(() => HomeScene.Instance.frameAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);
					HomeScene.Instance.PlayAnim("HomeOUT", 1);
				}
			}
			HomeScene.Instance.uiFooter.EnableFavoriteButton(room.OwnerId != 0);
			IsBusy = false;

			// チュートリアル
			if(tutorial == null && !AppClient.SpotTutorial.CheckMansionRoom())
			{
				// The tutorial spot waits until the camera has finished zooming.
				yield return new WaitUntil(() => cam3d.IsZoomed);
				AppClient.SpotTutorial.OpenMansionRoom(transform);
			}
		}


		private IEnumerator playAnimOut(MansionRoom room)
		{
			HomeScene.Instance.PlayAnimIn(HomeScene.HomeAnim, true);

			// The room panel is hidden when leaving a guest room, or when no room is given, but
			// not in the shop or a friend's room.
			if(!(HomeScene.Instance.IsShop || HomeScene.Instance.IsFriendRoom) && (room == null || room.Guest != null))
			{
				DisableRoomInfo();
			}

			yield return new WaitUntil(() => !HomeScene.Instance.IsFrameAnimClosing);
			HomeScene.Instance.uiFooter.EnableCharaChangeButton(true);
			HomeScene.Instance.uiFooter.EnableFavoriteButton(true);
		}


		/*
		 * EXP/コイン
		 */
		public IEnumerator SetMansionExp(int exp, int coin = 0)
		{
			yield return setMansionExp(exp, coin);
		}

		
		/// <summary>
		/// The tag is shown, then the stored exp counts up frame by frame, pausing for a dialog at
		/// each level up. After that the coins are added and the tags animate out.
		/// </summary>
		private IEnumerator setMansionExp(int exp, int coin)
		{
			// 出力
			expTagRoot.gameObject.SetActive(true);
			// The format puts a sign on nonzero values: 50 becomes "+50", -5 becomes "-5" and 0
			// becomes "0".
			expText.text = exp.ToString("+#;-#;0");
			coinText.text = coin.ToString();
			expAnim.speed = 0;
			coinAnim.speed = 0;
			yield return setExpIn();

			// 経験値加算
			int sid = HomeScene.PlaySound(SoundId.SE_0130_GainExp, true);
			int level = AppClient.GetMansionLevel();
			ulong cur = AppClient.GetMansionExp();
			ulong max = cur + (ulong)exp;
			// The step uses only the first frame's deltaTime. For example, exp 300 at deltaTime
			// 0.016 gives 9.6 per frame, which finishes in about 32 frames.
			float inc = (float)exp * (2 * Time.deltaTime);
			float val = (float)cur;
			while(AppClient.GetMansionExp() < max)
			{
				val += inc;
				// Clamps the value so the count never passes the target.
				if(val > (float)max)
				{
					val = (float)max;
				}
				AppClient.SetMansionExp((ulong)val);

				if(AppClient.GetMansionLevel() > level)
				{
					// レベルアップ
					HomeScene.StopLoopSound(sid);
					HomeScene.PlaySound(SoundId.SE_0180_MansionLvUp);
					yield return new WaitUntil(() => !AppClient.Instance.IsDialogActive);
					level = AppClient.GetMansionLevel();
					string text = string.Format(ResourceManager.TextDatabase.GetCommonText("MansionLevelUp"), level);
					var info = new DialogInfo(text);
					AppClient.Instance.OpenDialog(info);
					yield return new WaitUntil(() => !AppClient.Instance.IsDialogActive);
					sid = HomeScene.PlaySound(SoundId.SE_0130_GainExp, true);
				}
				yield return null;
			}
			HomeScene.StopLoopSound(sid);
			// Writes the exact target, because the float count can lose precision and is truncated
			// when cast to ulong.
			AppClient.SetMansionExp(max);
			AppClient.SaveMansionStatus();
			yield return new WaitForSeconds(0.5f);
			HomeScene.Instance.uiHeader.rank.ZoomOut(0.2f);

			// コイン加算
			if(coin > 0)
			{
				ResourceManager.PlayerData.AddCoins(coin);
				yield return setCoinIn();
			}

			// 退場
			yield return new WaitForSeconds(0.5f);
			// Both out animations run as separate coroutines while this one waits 0.5 seconds and
			// then hides the tag root.
			StartCoroutine(setExpOut());
			if(coin > 0)
			{
				StartCoroutine(setCoinOut());
			}
			yield return new WaitForSeconds(0.5f);
			expTagRoot.gameObject.SetActive(false);
		}


		/// <summary>
		/// After the IN animation starts, a particle flies from the exp text to the rank header.
		/// With t rising by 1.5 per second, the flight lasts about 0.67 seconds.
		/// </summary>
		private IEnumerator setExpIn()
		{
			expAnim.speed = 1;
			expAnim.Play("IN");
			HomeScene.Instance.uiHeader.rank.ZoomIn(0.2f);
			yield return new WaitForSeconds(0.25f);

			// パーティクル生成
			var obj = Instantiate(expParticlePrefab, transform, false);
			var particle = obj.GetComponentInChildren<ParticleSystem>();
			var src = expText.transform.position;
			var dst = HomeScene.Instance.uiHeader.rank.Center.position;
			float t = 0;
			while(t < 1)
			{
				t += 1.5f * Time.deltaTime;
				if(t > 1)
				{
					t = 1;
				}
				// The ease-in curve starts slow: t = 0.5 gives r ≈ 0.29, and t = 1 gives r = 1.
				float r = 1 - Mathf.Cos(t * Mathf.PI / 2);
				Vector3 pos;
				pos.x = src.x + (dst.x - src.x) * r;
				pos.y = src.y + (dst.y - src.y) * r;
				// Only x and y move. The particle keeps the text's z.
				pos.z = src.z;
				obj.transform.position = pos;
				yield return null;
			}
			yield return new WaitUntil(() => expAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);
			// Started as its own coroutine, so the particle object is destroyed once its particles
			// die out and the caller does not wait for that.
			StartCoroutine(killParticle(particle, () =>
			{
				Destroy(obj);
			}));
		}
		

		private IEnumerator setExpOut()
		{
			expAnim.Play("OUT");
			// The one-frame wait lets the Animator switch to OUT. Otherwise the finished IN state
			// could pass the check at once.
			yield return null;
			yield return new WaitUntil(() => expAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);
		}



		private IEnumerator setCoinIn()
		{
			coinAnim.speed = 1;
			coinAnim.Play("IN");
			yield return null;
			yield return new WaitUntil(() => coinAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);
		}


		private IEnumerator setCoinOut()
		{
			coinAnim.Play("OUT");
			yield return null;
			yield return new WaitUntil(() => coinAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1);
		}


		private IEnumerator killParticle(ParticleSystem particle, System.Action callback)
		{
			particle.Stop();
			// Waits until the system and its children have no live particles left before the
			// callback runs.
			yield return new WaitUntil(() => !particle.IsAlive(true));
			callback();
		}

		/*
		 * PANEL
		 */
		// Method
		private IEnumerator setLockText(MansionRoom room)
		{
			// The lock text appears only after the zoom finishes, and only if exp data exists for
			// the room.
			yield return new WaitUntil(() => cam3d.IsZoomed);

			var exp = ResourceManager.MansionDatabase.GetMansionExpDataByRoomId(room.Id);
			if(exp != null)
			{
				lockText.gameObject.SetActive(true);
				lockText.text = string.Format(ResourceManager.TextDatabase.GetCommonText("MansionLocked"), exp.Level);
			}
		}

		
		private IEnumerator setUnlockButton(MansionRoom room)
		{
			yield return new WaitUntil(() => cam3d.IsZoomed);
			unlockButton.gameObject.SetActive(true);
		}


		private CharacterRoom GetCharacterRoom(MansionRoom room)
		{
			return AppClient.GetCharacterRoom(room.Id);
		}
		
		/*
		 * WINDOW
		 */
		public void DisableRoomInfo()
		{
			// The transition plays only while the room info is active.
			if(uiRoomInfo.gameObject.activeSelf)
			{
				anim.Play("DetailFromHome");
			}
		}


		public void EnableRoomInfo()
		{
			anim.Play("HomeFromDetail");
		}


		public void SkipCutIn()
		{
			// Only cut-ins that are still playing get flagged to skip.
			for(int i = 0; i < uiCutIn.Length; ++i)
			{
				if(uiCutIn[i].IsPlaying)
				{
					uiCutIn[i].ForceSkip = true;
				}
			}
		}
		
		/*
		 * BUTTON
		 */
		public override void OnClicked(HomeScene.ButtonId id)
		{
			// Every button is ignored while a dialog is open.
			if(AppClient.Instance.IsDialogActive) return;	// ダイアログ出てるときは動かない

			switch(id)
			{
				case HomeScene.ButtonId.Gacha:
					Selected = PageId.CharacterGacha;
					break;

				case HomeScene.ButtonId.Battle:
					break;

				case HomeScene.ButtonId.Character:
					Selected = PageId.CharacterSelect;
					break;

				case HomeScene.ButtonId.FriendList:
					Selected = PageId.FriendList;
					break;

				case HomeScene.ButtonId.CharaChange:
					break;

				case HomeScene.ButtonId.Makeover:
					break;

				case HomeScene.ButtonId.Back:
					// Calling Zoom again with the current room zooms back out, because Zoom
					// toggles.
					if(!HomeScene.Instance.IsSubWindow && cam3d != null && cam3d.IsZoom)
					{
						Zoom(Current);
					}
					break;
			}
		}


		private void onClickUnlock()
		{
			if(Current != null)
			{
				StartCoroutine(releaseRoom(Current));
			}
		}


		private IEnumerator releaseRoom(MansionRoom room)
		{
			// The flag blocks a second release while the first request is still running.
			if(isReleaseRoom) yield break;
			isReleaseRoom = true;
			HomeScene.PlaySound(SoundId.SE_0010_OK);
			WebApiManager.ApiBase webApi = WebApiManager.StartApiRoomRelease(room.Id);
			yield return new WaitUntil(() => webApi.IsDone);
			// On an error, nothing changes here apart from clearing the flag.
			if(webApi.StatusCode != WebApiStatus.OK)
			{
				// エラー表示通知が来てる
			}
			else
			{
				// 開放
				room.SetState(MansionRoom.RoomState.None);
				AppClient.OpenMansionRoom(room.Id);
				AppClient.SaveMansionStatus();
				unlockButton.gameObject.SetActive(false);
				var obj = Instantiate(roomUnlockPrefab, transform, false);
				// Waits until the unlock effect object has been destroyed, which Unity's null
				// check reports as null.
				yield return new WaitUntil(() => obj == null);
				// If the two floor counts differ, the Mansion page is registered to open next.
				if(AppClient.AppOptions.FloorCount[0] != AppClient.AppOptions.FloorCount[1])
				{
					HomeScene.Instance.RegisterNextPage(PageId.Mansion);
				}

				HomeScene.Instance.uiFooter.EnableCharaChangeButton(true);
			}
			isReleaseRoom = false;
		}
	}
}
