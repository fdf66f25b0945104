/*
 * Lists a room's owned furniture IDs on horizontally flicked pages, filtered by a category tab,
 * and applies a tapped item to the room. Setup waits until Start has created listPages, then
 * gather filters orgItems by the current tab, splits the result into ItemListPanel pages and
 * builds a FlickCtl. Update follows that FlickCtl to move listRoot, the scrollbar and the arrow
 * buttons. A tap reaches SetSelected, whose changeFurniture coroutine changes the room, refreshes
 * the header texts and detail panel, and renews an open FurnitureLayout. ChangeFurnitures then
 * saves the room if its furniture differs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MessagePack;
using TMPro;
using Mansion3d;

namespace UI.Home
{
	public class FurnitureChange : PageBase
	{
		public Transform listRoot;

		public Transform layoutRoot;
		public GameObject detailObj;
		public TextMeshProUGUI descText;
		public Image descImage;

		public Button[] tabButton;
		public TextMeshProUGUI[] tabText;
		public Animator[] tabAnim;
		public Button layoutButton;
		public TextMeshProUGUI groupText;
		public ButtonEx[] arrowButton;
		public Scrollbar scrollBar;

		public GameObject listAreaPrefab;
		public GameObject layoutPrefab;

		private FurnitureLayout furnitureLayout;

		private List<ItemListPanel> listPages;
		private FlickCtl flickCtl;
		/// <summary>
		/// Set by gather before anything reads it: 5 on the All tab, 10 on every other tab;
		/// adjustList pads groups to this size.
		/// </summary>
		private int ITEMS_PER_PAGE;
		private int page;
		private int maxpages;
		private TextMeshProUGUI name;
		private TextMeshProUGUI type;
		private TextMeshProUGUI side;
		private MansionRoom room;
		/// <summary>
		/// Despite the note, this holds the index in curItems found by SetSelected, or -1 after
		/// gather or a page change.
		/// </summary>
		private int selected;       // 現在整理中の家具ID
		private int[] orgItems;     // 全家具
		private int[] curItems;     // 現在表示中(分類でTop級以外は10個毎)家具(選択部の壁紙や床とは 違う)
		/// <summary>
		/// Indexed by category and in step with tabButton, tabText and tabAnim; index 0 is All,
		/// which is the only tab that groups and pads items.
		/// </summary>
		private static ItemCategory[] tabCategory = {
			ItemCategory.All,
			ItemCategory.Wallpaper,
			ItemCategory.Ceiling,
			ItemCategory.Wall,
			ItemCategory.FloorL,
			ItemCategory.FloorS,
		};
		private int category;

		// Use this for initialization
		IEnumerator Start()
		{
			HomeScene.Instance.DisableRoomInfo();
			for(int i = 0; i < tabButton.Length; ++i) {
				// Copies i so each listener captures its own tab index rather than the final loop
				// value.
				int id = i;
				tabButton[i].onClick.AddListener(() =>
					onClickedTab(id));
				tabText[i].text = ItemInfo.GetCategoryText((int)tabCategory[i]);
			}
			// category is still 0 here, so only the first tab starts in the ON state.
			for(int i = 0; i < tabAnim.Length; ++i) {
				tabAnim[i].Play(i == category ? "ON" : "OFF");
			}
			layoutButton.onClick.AddListener(() =>
				onClickedLayout());
			arrowButton[0].onLongPress.AddListener(() =>
				onClickedArrow(0));
			arrowButton[1].onLongPress.AddListener(() =>
				onClickedArrow(1));

			name = HomeScene.Instance.headerItemName;
			type = HomeScene.Instance.headerItemType;
			side = HomeScene.Instance.headerItemSide;
			name.text = type.text = side.text = string.Empty;
			side.transform.parent.gameObject.SetActive(false);

			detailObj.SetActive(false);

			yield return null;
			// Created only after one frame; Setup's wait on listPages keeps gather from running
			// before Start has finished.
			listPages = new List<ItemListPanel>();
		}

		void OnDestroy()
		{
			// Needs room from Setup; room info comes back only when the room's character has a
			// guest count above zero.
			var c = AppClient.GetCharacterRoom(room.Id);
			if(c.Guest > 0) {
				HomeScene.Instance.EnableRoomInfo();
			}
		}

		public IEnumerator Setup(MansionRoom room, int[] items)
		{
			this.room = room;

			yield return new WaitUntil(() =>
				listPages != null);

			orgItems = items;
			category = 0;
			yield return gather(orgItems);

			// On the first visit the tutorial opens, but only once the first page reports IsReady.
			if(!AppClient.SpotTutorial.CheckRoomDeco()) {
				yield return new WaitUntil(() =>
					listPages[page].IsReady);
				AppClient.SpotTutorial.OpenRoomDeco(transform);
			}
		}

		IEnumerator gather(int[] items)
		{
			// Cleared so Update stops driving the pages while they are rebuilt.
			flickCtl = null;
			listRoot.localPosition = Vector3.zero;

			var list = new List<int>();
			for(int i = 0; i < items.Length; i++) {
				if(tabCategory[category] == ItemCategory.All) {
					list.Add(items[i]);
				}
				else {
					var cate = ResourceManager.ItemDatabase.GetCategory(items[i]);
					if(tabCategory[category] == cate) {
						list.Add(items[i]);
					}
				}
			}

			// Example for the All tab: a group of 7 items and a group of 3, at 5 per page, pad to
			// 10 and 5 entries, so 3 pages, the last holding only the second group.
			if(category == 0) {
				ITEMS_PER_PAGE = 5;
				curItems = adjustList(list).ToArray();
			}
			else {
				ITEMS_PER_PAGE = 10;
				curItems = list.ToArray();
			}

			// 古いページを破棄
			int cur_pages = listPages.Count;
			if(cur_pages > 0) {
				// The first page object is kept and reused; every other page is destroyed.
				for(int i = 1; i < cur_pages; ++i) {
					Destroy(listPages[i].gameObject);
				}
				listPages.RemoveRange(1, cur_pages - 1);
				listPages[0].SetActive(true);
			}

			// 新規ページを必要なだけ生成
			int pages = (curItems.Length / ITEMS_PER_PAGE) +
				((curItems.Length % ITEMS_PER_PAGE > 0) ? 1 : 0);
			// Starts at the existing count, so the kept page counts toward the total. Example: 23
			// items at 10 per page gives 2 + 1 = 3 pages.
			for(int i = listPages.Count; i < pages; ++i) {
				var obj = GameObject.Instantiate(listAreaPrefab, listRoot, false);
				obj.transform.localPosition = new Vector3(i * PAGE_WIDTH, 0.0f, 0.0f);
				var itemList = obj.GetComponent<ItemListPanel>();
				listPages.Add(itemList);
			}

			// ページに家具セット
			maxpages = listPages.Count;
			for(int i = 0; i < maxpages; ++i) {
				int offset = i * ITEMS_PER_PAGE;
				int num = ITEMS_PER_PAGE;
				// The last page takes the remainder: for 23 items, page 2 has offset 20 and num 3.
				// With no items this yields an empty array for the kept page.
				if(offset + num > curItems.Length) {
					num = curItems.Length - offset;
				}
				var arr = new int[num];
				Array.Copy(curItems, offset, arr, 0, num);
				listPages[i].Setup(this, arr, room, ITEMS_PER_PAGE);
			}

			flickCtl = new FlickCtl(Engine.UiCamera, pages, listPages, PAGE_WIDTH);

			// スクロールバー初期化
			scrollBar.value = 0.0f;
			// One page in maxpages: 4 pages give a thumb of 0.25.
			scrollBar.size = (maxpages > 0) ? 1.0f / maxpages : 1.0f;

			// 先頭ページ飛ばす分
			page = 0;
			// Hides every page except the first; Update later shows neighbours only while
			// dragging.
			if(page >= 0 && maxpages > 0) {
				for(int i = 0; i < maxpages; ++i) {
					listPages[i].SetActive(false);
				}
				listPages[page].SetActive(true);
				if(category == 0) {
					groupText.text = listPages[page].GetSeriesText();
				}
			}
			// The series label and scrollbar appear only on the All tab, where each page holds one
			// group.
			groupText.transform.parent.gameObject.SetActive(category == 0);
			scrollBar.gameObject.SetActive(category == 0);

			selected = -1;

			setArrowButton();
			yield break;
		}

		// TOP級の家具をグループでカテゴライズする
		List<int> adjustList(List<int> list)
		{
			// Groups IDs by GroupId in order of first appearance, then pads each group with 0 IDs
			// up to a multiple of ITEMS_PER_PAGE so no page mixes two groups.
			var ret = new List<int>();

			int num = list.Count;
			if(num > 0) {
				var info = new ItemInfo[num];
				var groupList = new List<int>();
				for(int i = 0; i < num; ++i) {
					info[i] = ResourceManager.ItemDatabase.GetInfo(list[i]);
					if(!groupList.Contains(info[i].GroupId)) {
						groupList.Add(info[i].GroupId);
					}
				}

				// GroupId別に詰める
				int max = groupList.Count;
				var items = new List<int>[max];
				for(int i = 0; i < max; ++i) {
					var tmp = Array.FindAll(
						info, (ItemInfo c) => {
							return (c.GroupId == groupList[i]);
						});
					int tmplen = tmp.Length;
					for(int j = 0; j < tmplen; ++j) {
						ret.Add(tmp[j].Id);
					}

					// 割り切れない場合、0を代入
					tmplen %= ITEMS_PER_PAGE;
					if(tmplen > 0) {
						for(int j = tmplen; j < ITEMS_PER_PAGE; ++j) {
							ret.Add(0);
						}
					}
				}
			}
			return ret;
		}

		void setArrowButton()
		{
			// Left arrow is shown unless on the first page, right arrow unless on the last.
			arrowButton[0].gameObject.SetActive(page > 0);
			arrowButton[1].gameObject.SetActive(page < maxpages - 1);
		}

		// Update is called once per frame
		void Update()
		{
			// ダイアログ中はNG
			if(AppClient.Instance.IsDialogActive) {
				return;
			}

			if(flickCtl != null) {
				// The page state is refreshed only on updates where FlickCtl.Update returns true.
				if(flickCtl.Update()) {
					listRoot.localPosition = flickCtl.Offset;
					if(maxpages > 1) {
						// Offset.x runs from 0 to minus the full width, so with 3 pages an offset
						// of one page width gives 1/2 = 0.5.
						scrollBar.value = -flickCtl.Offset.x / ((maxpages - 1) * PAGE_WIDTH);
					}
					// Reaching a new page plays the slide sound and clears the selection, header
					// texts and detail panel.
					if(page != flickCtl.CurrentPage) {
						page = flickCtl.CurrentPage;
						listPages[page].SetActive(true);
						if(category == 0) {
							groupText.text = listPages[page].GetSeriesText();
						}
						setArrowButton();

						HomeScene.PlaySound(SoundId.SE_0090_SlideUI, false);

						// 説明片付け
						selected = -1;
						name.text = type.text = side.text = string.Empty;
						side.transform.parent.gameObject.SetActive(false);
						detailObj.SetActive(false);
					}
					else {
						// 前後のみ表示
						int num = listPages.Count;
						for(int i = 0; i < num; ++i) {
							bool active;
							if(i == page) {
								active = true;
							}
							else if((i == page - 1) && (flickCtl.CurrentXOdd > 0.0f)) {
								active = true;
							}
							else if((i == page + 1) && (flickCtl.CurrentXOdd < 0.0f)) {
								active = true;
							}
							else {
								active = false;
							}

							if(active) {
								listPages[i].SetActive(true);
							}
							else {
								listPages[i].SetActive(false);
							}
						}
					}
				}
			}
		}

		void onClickedTab(int id)
		{
			HomeScene.PlaySound(SoundId.SE_0010_OK, false);

			// カテゴリ変更実施
			if(id != category) {
				tabAnim[category].Play("OFF");
				tabAnim[id].Play("ON");
				StartCoroutine(changeCategory(id));
			}
		}

		void onClickedLayout()
		{
			StartCoroutine(openLayout());
		}

		IEnumerator openLayout()
		{
			var obj = GameObject.Instantiate(layoutPrefab, layoutRoot, false);
			furnitureLayout = obj.GetComponent<FurnitureLayout>();
			furnitureLayout.Setup(room);
			layoutButton.gameObject.SetActive(false);

			// A destroyed FurnitureLayout compares equal to null in Unity, so the button returns
			// once the panel destroys itself from its preview button.
			yield return new WaitUntil(() =>
				furnitureLayout == null);

			layoutButton.gameObject.SetActive(true);
		}

		private void onClickedArrow(int n)
		{
			switch(n) {
				case 0:
					if(page > 0) {
						--page;
						// Keeps FlickCtl in step with the page chosen by the arrow.
						flickCtl.ChangeCurrentPage(page);
						if(category == 0) {
							groupText.text = listPages[page].GetSeriesText();
						}
						setArrowButton();
						HomeScene.PlaySound(SoundId.SE_0090_SlideUI, false);
					}
					break;
				case 1:
					if(page < maxpages - 1) {
						++page;
						flickCtl.ChangeCurrentPage(page);
						if(category == 0) {
							groupText.text = listPages[page].GetSeriesText();
						}
						setArrowButton();
						HomeScene.PlaySound(SoundId.SE_0090_SlideUI, false);
					}
					break;
			}
		}

		public void OnPointerDown(UnityEngine.EventSystems.BaseEventData eventData)
		{
			flickCtl.OnPointerDown(eventData);
		}

		// 家具がタッチされた事を受信
		public void SetSelected(int item_id)
		{
			// Taps that ended a drag, or came while a dialog is open, are ignored.
			if(!flickCtl.IsMoved && !AppClient.Instance.IsDialogActive) {
				selected = Array.FindIndex(curItems, (int c) => {
					return c == item_id;
				});
				if(selected >= 0 && selected < curItems.Length) {
					StartCoroutine(changeFurniture(curItems[selected]));
				}
			}
		}

		// 家具切り替え
		IEnumerator changeFurniture(int id)
		{
			// Marks the item on the visible page, then waits for the room change before updating
			// the place tags.
			listPages[page].SetSelected(id);

			// 貼り付け処理(正確には家具群を部屋に反映)
			yield return room.ChangeFurniture(id);
			HomeScene.PlaySound(SoundId.SE_1250_Placement, false);
			listPages[page].UpdatePlaceTag();

			// 家具情報更新
			bool found = room.furnitureList.FindIndex(
				(MansionRoom.ObjInfo c) => {
					return (c.id == id);
				}) >= 0;
			if(found) {
				var info = ResourceManager.ItemDatabase.GetInfo(id);
				name.text = info.Name;
				type.text = info.CategoryText;
				side.text = info.PlaceSideText;
				// The side label's container is shown only when the item has side text.
				side.transform.parent.gameObject.SetActive(side.text.Length > 0);
				if(info.IsSpecial) {
					// Description and thumbnail follow each special item, also while the panel is
					// already shown.
					if(!detailObj.activeSelf) {
						detailObj.SetActive(true);
					}
					descText.text = info.Desc;
					StartCoroutine(changeThumbnail(id));
				}
				else {
					if(detailObj.activeSelf) {
						detailObj.SetActive(false);
					}
				}
			}
			else {
				name.text = type.text = side.text = string.Empty;
				side.transform.parent.gameObject.SetActive(false);
			}

			// Keeps an open layout panel in step with the room.
			if(furnitureLayout != null) {
				furnitureLayout.Renew(room);
			}
		}

		/// <summary>
		/// 家具配置の変更がされていたら変更を確定する
		/// </summary>
		public bool ChangeFurnitures()
		{
			// 変更があったら部屋に保存
			if(room.IsFurnitureChanged()) {
				// Returns true only when there were changes and they were saved.
				room.SaveFurnitures();
				return true;
			}
			return false;
		}

		// カテゴリ切り替え
		IEnumerator changeCategory(int cate)
		{
			category = cate;
			yield return gather(orgItems);
		}

		// 家具画像の切り替え
		public IEnumerator changeThumbnail(int item_id)
		{
			// This local name hides the header field of the same name; the sprite is assigned once
			// the async load reports IsDone.
			string name = ResourceManager.ItemDatabase.GetThumbnailName(item_id);
			var res = ResourceManager.LoadAssetAsync<Sprite>(name);
			yield return new WaitUntil(() =>
				res.IsDone);
			var spr = res.GetAsset<Sprite>();
			descImage.sprite = spr;
		}
	}
}
