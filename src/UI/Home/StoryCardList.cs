/*
 * Shows a scrollable list of story-card banners and runs it as one coroutine. Open waits for Start
 * to set ready, builds the rows in open, then polls done until a banner click, Close or the
 * card-clear sequence sets it, and finally plays the close animation. Rows are built from the last
 * card to the first, with a separator row placed before the first event card (type 100 or more)
 * and before the first permanent card met on that pass. The scroll position comes from the summed
 * preferred heights of the rows, so the current card's row is in view. IsCancel is static, is
 * reset in Awake and is set only by Close, so a caller can still read it after the window is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;

namespace UI.Home
{
	public class StoryCardList : MonoBehaviour
	{
		public Transform contentRoot;
		/// <summary>
		/// Index 0 is the card banner prefab (it must carry StoryCardBanner to count as a row) and
		/// index 1 is the separator prefab.
		/// </summary>
		public GameObject[] bannerObj;

		/// <summary>
		/// Holds only the card banners built in open, not the separators; onBannerClicked refreshes
		/// every entry.
		/// </summary>
		private StoryCardBanner[] banners;

		public UIButton closeButton;
		public UnityEngine.UI.Button helpButton;

		public Animator anim;
		public UnityEngine.UI.ScrollRect scrollRect;
		public GameObject storyCardClearPrefab;

		private StoryCardBanner currentBanner;
		/// <summary>
		/// ready is set in Start so Open cannot build rows before the listeners exist; done ends
		/// Open's wait loop.
		/// </summary>
		private bool ready, done;
		public static bool IsCancel { get; private set; }

		//===============================
		// Initialize.
		//===============================
		void Awake ()
		{
			IsCancel = false;
		}

		// Use this for initialization
		void Start ()
		{
			closeButton.onClick.AddListener (() => Close ());
			helpButton.onClick.AddListener (() => onClickedHelp (true));
			// The animator stays frozen until open plays "IN" and sets the speed back to 1.
			anim.speed = 0;
			ready = true;
		}

		//===============================
		// Other methods.
		//===============================
		public IEnumerator Open (StoryCardInfo[] cards, bool isCardClear, bool isEnableClose = true)
		{
			yield return new WaitUntil (() => ready);
			// During the card-clear sequence, or when the caller forbids closing, the close button
			// is disabled so the user must pick a card.
			closeButton.SetEnabled (!isCardClear && isEnableClose);
			yield return open (cards, isCardClear);
			while (!done) yield return null;
			yield return close ();
		}

		private IEnumerator open (StoryCardInfo[] cards, bool isCardClear)
		{
			HomeScene.PlaySound (SoundId.SE_0050_Open);
			anim.Play ("IN");
			anim.speed = 1;

			GameObject obj;
			var sepEvent = false;
			var sepPermanent = false;
			// ids and ofs run in parallel with one entry per row, separators included with id 0;
			// ofs is the top offset of the row, the sum of the heights of the rows before it.
			List<int> ids = new List<int> ();
			List<float> ofs = new List<float> ();
			var height = 0f;
			var total = 0f;
			var list = new List<StoryCardBanner> ();
			// Each separator flag flips once, so each separator appears at most once, before the
			// first card of its kind in this reversed order.
			for (var n = cards.Length - 1; n >= 0; n--) {
				var card = cards [n];
				if (!sepEvent && (int)card.CardType >= 100) {
					obj = Instantiate (bannerObj [1], contentRoot, false);
					var text = obj.GetComponentInChildren<TextMeshProUGUI> ();
					if (text != null) text.text = ResourceManager.TextDatabase.GetCommonText ("StoryCardSeparetorEvent");
					sepEvent = true;
					ids.Add (0);
					ofs.Add (total);
					height = obj.GetComponent<LayoutElement> ().preferredHeight;
					total += height;
				}
				if (!sepPermanent && (int)card.CardType < 100) {
					obj = Instantiate (bannerObj [1], contentRoot, false);
					var text = obj.GetComponentInChildren<TextMeshProUGUI> ();
					if (text != null) text.text = ResourceManager.TextDatabase.GetCommonText ("StoryCardSeparetorMission");
					sepPermanent = true;
					ids.Add (0);
					ofs.Add (total);
					height = obj.GetComponent<LayoutElement> ().preferredHeight;
					total += height;
				}
				obj = Instantiate (bannerObj [0], contentRoot, false);
				var b = obj.GetComponent<StoryCardBanner> ();
				if (b != null) {
					b.Setup (card, true);
					b.SetLevelTag (true);
					if (!isCardClear) {
						b.SetClickedEvent (onBannerClicked);
					}
					if (card.Id == AppClient.GetCurrentStoryCardId ()) {
						currentBanner = b;
					}
					var worldCards = ResourceManager.StoryCardDatabase.GetCardAllByGroupId (card.GroupId);
					b.SetClearTag (worldCards.Length > 0 && worldCards [worldCards.Length - 1].progress.card_clear);
					list.Add (b);
					ids.Add (card.Id);
					ofs.Add (total);
					height = obj.GetComponent<LayoutElement> ().preferredHeight;
					total += height;
				}
			}
			banners = list.ToArray ();
			// Heights 50, 100, 100 give offsets 0, 50, 150 and a total of 250. Subtracting the
			// last row's 100 leaves 150, so the current row at index 2 maps to 1 - 150/150 = 0
			// (the bottom) and index 1 maps to 1 - 50/150 ≈ 0.67.
			var idx = ids.FindIndex (c => c == AppClient.GetCurrentStoryCardId ());
			if (idx >= 0) {
				total -= height;
				if (total > 0) {
					// Lets one frame pass so the new rows are laid out before the normalized
					// position is applied.
					yield return null;
					scrollRect.verticalNormalizedPosition = 1f - ofs [idx] / total;
				}
			}

			// The card-clear sequence marks the current banner as cleared, then waits for the
			// clear prefab to destroy itself; Unity reports a destroyed object as null, which ends
			// the wait and sets done.
			if (isCardClear) {
				yield return new WaitForSeconds (0.5f);
				if (currentBanner != null) {
					currentBanner.SetClearTag (true);
					yield return new WaitForSeconds (0.5f);
				}
				obj = Instantiate (storyCardClearPrefab, transform, false);
				yield return new WaitUntil (() => obj == null);
				done = true;
			} else {
				// Opens the help automatically, without its click sound, when no tutorial is
				// running and the mission-card help check returns false. It first waits for the
				// "IN" animation to finish.
				if (HomeScene.Instance.Tutorial == null && !AppClient.SpotTutorial.CheckMissionCardSellect ()) {
					yield return null;
					yield return new WaitUntil (() => anim.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1f);
					onClickedHelp (false);
				}
			}
		}

		/// <summary>
		/// Stores and saves the clicked card as the current card, refreshes the selected tag on
		/// every banner, then lets Open finish.
		/// </summary>
		private void onBannerClicked (StoryCardInfo card)
		{
			HomeScene.PlaySound (SoundId.SE_0010_OK);
			AppClient.SetCurrentStoryCard (card);
			AppClient.SaveOptions ();
			for (var n = 0; n < banners.Length; n++) {
				banners [n].SetSelectedTag ();
			}
			done = true;
		}

		public void Close ()
		{
			IsCancel = true;
			done = true;
		}

		/// <summary>
		/// Polls the animator one frame at a time until "OUT" reaches its end.
		/// </summary>
		private IEnumerator close ()
		{
			HomeScene.PlaySound (SoundId.SE_0060_Close);
			anim.Play ("OUT");
			while (true) {
				yield return null;
				var state = anim.GetCurrentAnimatorStateInfo (0);
				if (state.normalizedTime >= 1f)
					break;
			}
		}

		public void onClickedHelp(bool sfx)
		{
			if (sfx) HomeScene.PlaySound (SoundId.SE_0010_OK);
			AppClient.SpotTutorial.OpenMissionCardSellect (transform);
		}
	}
}
