/*
 * Shows the story cards of one group as horizontally flickable pages, with a banner for the page
 * in view and buttons for closing, choosing the card, opening the group list and showing help.
 * Open waits for Start to find the card root. setup then picks the group, opening a StoryCardList
 * first when there is no valid current card, builds one page per card, and hands the pages to a
 * FlickCtl; Update mirrors the FlickCtl's current page into the banner, the arrows and the
 * challenge button. On the battle result page the buttons are hidden, flicking is disabled and
 * ClearMission steps through the pages. Start pauses the mansion, which is resumed on destroy and
 * at the end of Close and ClearMission.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using System;

namespace UI.Home
{
	public class StoryCardWindow: MonoBehaviour
	{
		public Transform bannerRoot;
		public GameObject bannerObj;
		private StoryCardBanner banner;
		private Vector3 bannerScale;

		/// <summary>
		/// Going by onClicked: 0 closes, 1 chooses the card in view, 2 opens the group list and 3
		/// shows help.
		/// </summary>
		public Button[] button;
		/// <summary>
		/// Index 0 moves to the previous page and index 1 to the next, both on long press.
		/// </summary>
		public ButtonEx[] arrowButton;
		public Animator rootAnim;
		/// <summary>
		/// Sprite 0 is used when the page's card is playable and sprite 1 when it is not.
		/// </summary>
		public Sprite[] challengeButtonSprite;
		public Image challengeButtonImage;

		private Transform cardParent;
		private StoryCardCard[] storyCard;
		private int cardPageId;
		private StoryCardInfo[] groupCards;
		private bool IsMissionClear;
		private Vector3 cardPos;
		private int prevFlickPage;

		/// <summary>
		/// One page is 740 wide, so before the FlickCtl exists page k is brought into view by
		/// placing the card root at x = -k * 740.
		/// </summary>
		public static float PAGE_WIDTH { get { return 740f; } }
		public bool IsReady { get; private set; }
		public bool IsListWindow { get { return listWindow != null; } }

		//===============================
		// Initialize.
		//===============================
		void Awake()
		{
			instance = this;
			IsMissionClear = HomeScene.Instance.CurrentId == PageId.BattleResult;
		}

		// Use this for initialization
		void Start ()
		{
			if (bannerRoot != null) {
				var obj = Instantiate (bannerObj, bannerRoot, false);
				banner = obj.GetComponent<StoryCardBanner> ();
				bannerScale = banner.transform.localScale;
				// The banner stays at zero scale until setBanner has filled it, then gets its
				// original scale back.
				banner.transform.localScale = Vector3.zero;
				if (IsMissionClear) banner.transform.localPosition += new Vector3 (-bannerRoot.transform.localPosition.x, 0, 0);
			}

			for (var n = 0; n < button.Length; n++) {
				var id = n;
				button [n].onClick.AddListener (() => onClicked (id));
				if (IsMissionClear) {
					button [n].gameObject.SetActive (false);
				}
			}
			arrowButton [0].onLongPress.AddListener (() => onClickedArrow(0));
			arrowButton [1].onLongPress.AddListener (() => onClickedArrow(1));
			setArrowButton ();

			// The mansion stays paused for the life of the window; OnDestroy resumes it.
			EngineSingleton<AppClient>.Instance.PauseMansion();
			cardParent = transform.Find ("Root/StoryCard/CardRoot");
			var p = this.transform.localPosition;
			p.z += -20;
			this.transform.localPosition = p;
		}

		void OnDestroy()
		{
			instance = null;
			EngineSingleton<AppClient>.Instance.ResumeMansion();
		}

		//===============================
		// Update.
		//===============================
		void Update () 
		{
			// flickCtl exists only once setup completes without closing. While its Update reports
			// true, the card root follows the flick offset, and a change of page refreshes the
			// banner, the arrows and the challenge sprite.
			if (flickCtl != null) {
				if (flickCtl.Update ()) {
					cardParent.localPosition = cardPos + flickCtl.Offset;
					if (prevFlickPage != flickCtl.CurrentPage) {
						prevFlickPage = flickCtl.CurrentPage;
						SetBanner (storyCard [flickCtl.CurrentPage].StoryCardInfo, false);
						cardPageId = flickCtl.CurrentPage;
						setArrowButton ();
						challengeButtonImage.sprite = challengeButtonSprite [storyCard [cardPageId].IsPlayable ? 0 : 1];
						HomeScene.PlaySound (SoundId.SE_0090_SlideUI);
					}
					storyCard [flickCtl.CurrentPage].IsMoved = true;
				}
			}
		}

		private void onClicked(int id)
		{
			// Clicks are ignored until the current page is ready and Open has finished, and after
			// a close has started.
			if (!IsReady || isClosing || !isOpened)
				return;

			// sfx is held as an int so that -1 can mean no sound; case 1 uses that because the
			// nested onClicked(0) already plays the OK sound.
			var sfx = (int)SoundId.SE_0010_OK;
			switch (id) {
			case 0:
				if (!IsMissionClear) {
					if (listWindow != null) {
						listWindow.Close ();
					} else {
						isClosing = true;
						HomeScene.Instance.CloseStoryCard ();
					}
				}
				break;
			case 1:
				// A card that is not playable only buzzes. A playable one becomes the saved
				// current card, outside mission clear, and then closes the window through case 0.
				if (!storyCard [cardPageId].IsPlayable) {
					sfx = (int)SoundId.SE_0040_Buzzer;
				} else {
					if (!IsMissionClear) {
						var oldCard = cardPageId;
						cardPageId = flickCtl.CurrentPage;
						AppClient.SetCurrentStoryCard (storyCard [cardPageId].StoryCardInfo);
						AppClient.SaveOptions ();

						storyCard [oldCard].ResetTags ();
						storyCard [cardPageId].ResetTags ();
						if (banner != null) banner.SetSelectedTag ();
					}
					onClicked (0);
					sfx = -1;
				}
				break;
			case 2:
				if (!IsMissionClear) {
					HomeScene.PlaySound (SoundId.SE_0010_OK);
					StartCoroutine (openListWindowEx (gather (true)));
				}
				break;
			case 3:
				HomeScene.PlaySound (SoundId.SE_0010_OK);
				AppClient.SpotTutorial.OpenMissionSelect (transform);
				break;
			}
			// Result is written for every click that passes the guard, even ones that do nothing
			// in mission clear. After the nested call in case 1, the outer write leaves it at 1.
			Result = id;
			if (sfx >= 0) {
				HomeScene.PlaySound ((SoundId)sfx);
			}
		}

		public void SetBanner(StoryCardInfo card, bool first)
		{
			StartCoroutine (setBanner (card, first));
		}

		private IEnumerator setBanner(StoryCardInfo card, bool first)
		{
			// When a banner root exists, this waits for Start to create the banner, because
			// SetBanner can be called before Start runs.
			if (bannerRoot != null) {
				yield return new WaitUntil(()=>banner != null);
			}
			if (banner != null) {
				yield return banner.CoSetup (card);
				banner.transform.localScale = bannerScale;
			}
		}

		public static FlickCtl FlickCtl
		{
			// Gives other code the live window's FlickCtl, or null when no window exists or setup
			// has not created one.
			get { return instance != null ? instance.flickCtl : null; }
		}

		//===============================
		// Other methods.
		//===============================
		public IEnumerator Open(StoryCardInfo[] cards)
		{
			yield return new WaitUntil(()=>cardParent != null);
			HomeScene.PlaySound (SoundId.SE_0050_Open);
			yield return setup (cards);
			// The first-time help appears only after every page reports IsOpened.
			if (HomeScene.Instance.Tutorial == null && !AppClient.SpotTutorial.CheckMissionSelect ()) {
				for (var n = 0; n < storyCard.Length; n++) {
					yield return new WaitUntil (() => storyCard [n].IsOpened);
				}
				AppClient.SpotTutorial.OpenMissionSelect (transform);
			}
			isOpened = true;
		}

		private IEnumerator setup(StoryCardInfo[] cards)
		{
			// In mission clear, the cards passed in become the pages as they are. Otherwise the
			// list is rebuilt from the database and this count is replaced.
			var n = cards.Length;
			if (IsMissionClear) {
				groupCards = cards;
				cardPageId = 0;
			} else {
				var card = ResourceManager.StoryCardDatabase.GetCurrentCard();
				// With no current card, or with one that gather filters out, the group list opens
				// with closing disabled and forces a choice before the group is read again.
				if (card == null) {
					yield return openListWindow (gather (true), false, false);
				}

				card = ResourceManager.StoryCardDatabase.GetCurrentCard();
				cards = gather (false);
				if (Array.FindIndex (cards, c => c.Id == card.Id) < 0) {
					yield return openListWindow (gather (true), false, false);
					card = ResourceManager.StoryCardDatabase.GetCurrentCard ();
					cards = gather (false);
				}

				groupCards = Array.FindAll (cards, c => c.GroupId == card.GroupId);
				n = groupCards.Length;

				// Get index for current card.
				cardPageId = 0;
				var cardId = AppClient.GetCurrentStoryCardId ();
				for (var i = 0; i < groupCards.Length; i++) {
					if (groupCards [i].Id == cardId) {
						cardPageId = i;
						break;
					}
				}
				// Shows the current page before the FlickCtl exists. Once it does, cardPos is
				// zeroed and Update places the root by the flick offset alone.
				cardPos.x = -cardPageId * PAGE_WIDTH;
				cardParent.localPosition = cardPos;
			}
			SetBanner (groupCards [cardPageId], first : true);

			var res = ResourceManager.LoadAssetAsync<GameObject> ("StoryCard");
			yield return new WaitUntil (()=>res.IsDone);

			// A rebuild from openListWindowEx destroys the old pages and waits one frame before
			// creating new ones.
			if (storyCard != null) {
				for (var i = 0; i < storyCard.Length; i++) {
					Destroy (storyCard [i].gameObject);
				}
				yield return null;
			}

			// Create card items.
			storyCard = new StoryCardCard[n];
			for (var i = 0; i < n; i++) {
				// Pages are created starting at the current one and wrapping: with n = 4 and
				// cardPageId = 2, the order is 2, 3, 0, 1. IsReady is set as soon as the current
				// page is set up, so input can start before the other pages exist.
				var j = (i + cardPageId) % n;
				var card = groupCards [j];
				// A close during creation stops the loop, and no FlickCtl is made.
				if (isClosing) break;
				var obj = Instantiate (res.GetAsset<GameObject> (), cardParent, false);
				storyCard [j] = obj.GetComponent<StoryCardCard> ();
				yield return storyCard [j].Setup (j, card, n);
				if (j == cardPageId) {
					IsReady = !IsMissionClear;
				}
				if (isClosing) break;
			}

			if (!isClosing) {
				var list = new List<GameObject> ();
				for (var i = 0; i < storyCard.Length; i++) {
					list.Add (storyCard [i].gameObject);
				}
				flickCtl = new FlickCtl (Engine.UiCamera, storyCard.Length, list, PAGE_WIDTH);
				flickCtl.ChangeCurrentPage (cardPageId, immediate: true);
				cardPos.x = 0f;
				flickCtl.DisableFlick = IsMissionClear;
				prevFlickPage = flickCtl.CurrentPage;
			}
			maxpages = storyCard.Length;
			setArrowButton ();
			challengeButtonImage.sprite = challengeButtonSprite [storyCard [cardPageId].IsPlayable ? 0 : 1];
		}

		/// <summary>
		/// An uncleared card is dropped when the current time is outside its start and end times,
		/// or when its PrevId is set but that card cannot be found; fully cleared cards are always
		/// kept. For group select, one card is kept per group: a later card replaces the kept one
		/// when the later card is cleared or the kept one is, and the group moves to the end of the
		/// list. For example, a cleared card A followed by an uncleared card B of the same group
		/// keeps B. The result lists permanent cards (type below 100) before event cards.
		/// </summary>
		private StoryCardInfo[] gather(bool forGroupSelect = false)
		{
			var cardmap = ResourceManager.StoryCardDatabase.GetCardAll();
			var n = cardmap.Length;

			var cards = new List<StoryCardInfo> ();
			var cards1 = new List<StoryCardInfo> ();
			var groupIds = new List<int> ();

			cards.AddRange (cardmap);
			for (var i = 0; i < n; i++) {
				var card = cards [i];
				if (card.progress.mission_clear_count < card.GetMissionCount ()) {
					var NowUTime = AppClient.CurrentUnixSeconds;
					if (card.StartTime > NowUTime || card.EndTime < NowUTime) continue;
					if (card.PrevId > 0) {
						var card1 = ResourceManager.StoryCardDatabase.GetCardById (card.PrevId);
						if (card1 == null)
							continue;
					}
				}

				if (forGroupSelect) {
					var idx = groupIds.FindIndex (c => c == card.GroupId);
					if (idx < 0) {
						cards1.Add(card);
						groupIds.Add (card.GroupId);
					} else if (card.progress.mission_clear_count >= card.GetMissionCount ()) {
						cards1.RemoveAt(idx);
						cards1.Add(card);
						groupIds.RemoveAt (idx);
						groupIds.Add (card.GroupId);
					} else if (cards1[idx].progress.mission_clear_count >= cards1[idx].GetMissionCount ()) {
						cards1.RemoveAt(idx);
						cards1.Add(card);
						groupIds.RemoveAt (idx);
						groupIds.Add (card.GroupId);
					}
				} else {
					cards1.Add (card);
				}
			}

			if (forGroupSelect) {
				cards1.Sort ((a, b) => ((int)a.CardMode) - ((int)b.CardMode));
			}

			cards.Clear ();
			cards.AddRange (cards1.FindAll (a => (int)a.CardType < 100));
			cards.AddRange (cards1.FindAll (a => (int)a.CardType >= 100));
			return cards.ToArray ();
		}

		//===============================
		// Arrow button.
		//===============================
		private int maxpages;
		/// <summary>
		/// With fewer than two pages, both arrows are hidden.
		/// </summary>
		private void setArrowButton()
		{
			arrowButton [0].gameObject.SetActive (cardPageId > 0);
			arrowButton [1].gameObject.SetActive (cardPageId < maxpages -1 );
		}

		/// <summary>
		/// Only cardPageId and the FlickCtl target change here; Update refreshes the banner and the
		/// challenge sprite once the FlickCtl reports the new page.
		/// </summary>
		private void onClickedArrow(int n)
		{
			switch (n) {
			case 0:
				if (cardPageId > 0) {
					cardPageId--;
					flickCtl.ChangeCurrentPage (cardPageId, immediate : false);
					setArrowButton ();
					HomeScene.PlaySound (SoundId.SE_0090_SlideUI);
				}
				break;
			case 1:
				if (cardPageId < maxpages -1) {
					cardPageId ++;
					flickCtl.ChangeCurrentPage (cardPageId, immediate : false);
					setArrowButton ();
					HomeScene.PlaySound (SoundId.SE_0090_SlideUI);
				}
				break;
			}
		}

		//===============================
		// Sub-window.
		//===============================
		private IEnumerator openListWindow(StoryCardInfo[] cards, bool isCardClear, bool isEnableClose = true)
		{
			var res = ResourceManager.LoadAssetAsync<GameObject> ("StoryCardListWindow");
			yield return new WaitUntil (()=>res.IsDone);
			var obj = Instantiate (res.GetAsset<GameObject> (), transform, false);
			listWindow = obj.GetComponent<StoryCardList> ();
			yield return listWindow.Open (cards, isCardClear, isEnableClose);
			Destroy (obj);
		}

		/// <summary>
		/// Rebuilds the pages only when the list was not cancelled and the chosen card belongs to a
		/// different group than before. In this mode setup gathers the cards again itself, so the
		/// group list passed in is not what the pages show.
		/// </summary>
		private IEnumerator openListWindowEx(StoryCardInfo[] cards)
		{
			var card = ResourceManager.StoryCardDatabase.GetCurrentCard();
			var group_id = card != null ? card.GroupId : 0;

			yield return openListWindow (cards, false, true);
			if (StoryCardList.IsCancel) yield break;

			card = ResourceManager.StoryCardDatabase.GetCurrentCard();
			if (card == null || group_id == card.GroupId) yield break;
		
			isOpened = false;
			HomeScene.PlaySound (SoundId.SE_0050_Open);
			rootAnim.Play ("IN", -1, 0);
			yield return setup (cards);

			for (var i = 0; i < groupCards.Length; i++) {
				if (groupCards [i].Id == AppClient.GetCurrentStoryCardId ()) {
					cardPageId = i;
					break;
				}
			}
			for (var n = 0; n < storyCard.Length; n++) {
				storyCard [n].ResetTags ();
			}

			if (banner != null) banner.SetSelectedTag ();
			isOpened = true;
		}

		private IEnumerator checkReady(int k)
		{
			// Sets IsReady once page k has opened, except in mission clear.
			yield return new WaitUntil (() => storyCard [k].IsOpened);
			IsReady = !IsMissionClear;
		}

		public IEnumerator Close()
		{
			// When the group list is open, Close only closes that list and leaves this window up.
			if (listWindow != null) {
				listWindow.Close ();
				yield break;
			}

			HomeScene.PlaySound (SoundId.SE_0060_Close);
			rootAnim.Play ("OUT", -1, 0);
			var page = flickCtl != null ? flickCtl.CurrentPage : cardPageId;
			yield return storyCard [page].Close ();
			Destroy (gameObject);
			EngineSingleton<AppClient>.Instance.ResumeMansion();
		}

		//===============================
		// Mission clear.
		//===============================
		public IEnumerator ClearMission(StoryCardInfo[] cards, bool isVictory, int[] nextCard)
		{
			yield return Open (cards);

			yield return clearMission (isVictory, nextCard);

			HomeScene.PlaySound (SoundId.SE_0060_Close);
			rootAnim.Play ("OUT", -1, 0);
			var page = flickCtl != null ? flickCtl.CurrentPage : cardPageId;
			yield return storyCard [page].Close ();
			if (nextCard [0] == 0) {
				rootAnim.gameObject.SetActive (false);
				yield return openListWindow (gather (true), true, false);
			}
			Destroy (gameObject);
			EngineSingleton<AppClient>.Instance.ResumeMansion();
		}

		/// <summary>
		/// Plays each page's clear effect in turn, starting from page 0, with isVictory passed as
		/// true only for the first. While pages remain, it waits 0.5 s, slides to the next page,
		/// waits for the slide to stop and makes that card current. After the last page, it waits
		/// 0.5 s when nextCard[0] == 0 and otherwise waits 3 s, which can be skipped after 1 s.
		/// </summary>
		private IEnumerator clearMission(bool isVictory, int[] nextCard)
		{
			for (var i = 0; i < storyCard.Length; i++) {
				yield return storyCard [i].ClearMission (isVictory, nextCard);
				if (++cardPageId < storyCard.Length) {
					yield return waitSec (0.5f, 0f);
					flickCtl.ChangeCurrentPage (cardPageId, immediate : false);
					yield return new WaitUntil (() => !flickCtl.IsMoved);
					AppClient.SetCurrentStoryCard (storyCard [cardPageId].StoryCardInfo);
				} else if (nextCard [0] == 0) {
					yield return waitSec (0.5f, 0f);
				} else {
					yield return waitSec (3f, 1f);
				}
				isVictory = false;
			}
			IsReady = true;
		}

		/// <summary>
		/// Skipping needs a touch that begins and then ends after secskip seconds have passed; with
		/// sec 3 and secskip 1, touches in the first second are ignored. A secskip of 0 turns
		/// skipping off.
		/// </summary>
		private IEnumerator waitSec(float sec, float secskip)
		{
			var waitSec = sec;
			var touchState = 0;
			while (waitSec > 0) {
				waitSec -= Time.deltaTime;
				if (waitSec < 0) waitSec = 0;
				if (secskip > 0 && sec - waitSec > secskip) {
					if (touchState == 0) {
						if (isTouchBegan ()) {
							touchState = 1;
						}
					} else {
						if (isTouchEnded ()) {
							break;
						}
					}
				}
				yield return null;
			}
		}
		private bool isTouchBegan()
		{
			return Input.touchCount == 0 ? false : (Input.touches [0].phase == TouchPhase.Began ? true : false);
		}
		private bool isTouchEnded()
		{
			return Input.touchCount == 0 ? false : (Input.touches [0].phase == TouchPhase.Ended ? true : false);
		}

		private bool isOpened;
		private bool isClosing;
		private StoryCardList listWindow;
		private static StoryCardWindow instance;
		private FlickCtl flickCtl;

		public static int Result { get; private set;}
	}
}
