/*
 * Provides a paged picker for choosing which character owns a room. Start takes the header name
 * text, wires the arrow buttons' long-press, loads the list panel prefab asynchronously, and only
 * then creates listPages. Setup waits on listPages before continuing. Setup splits unitIds into
 * pages of ten, keeps the first existing panel and destroys the rest, instantiates any extra
 * panels, and hands each one its slice. It then creates a FlickCtl and jumps to the page holding
 * the current owner. Update follows the flick offset and shows the neighbouring page being dragged
 * in. SetSelected changes the owner, and ChangeOwner saves it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using Mansion3d;

namespace UI.Home
{
    /// <summary>かんたん着替えページ.</summary>
    public class CharacterChange : PageBase
    {
        /// <summary>リスト表示領域.</summary>
        public Transform listRoot;
        /// <summary>
        /// Index 0 steps to the previous page and index 1 to the next, through onLongPress.
        /// </summary>
        public ButtonEx[] arrowButton;
        public Sprite[] colorSprite;

        /// <summary>
        /// This is the async handle for the list panel prefab. Setup instantiates new pages from
        /// it.
        /// </summary>
        private ResourceWrapper listRes;
        private List<CharacterListPanel> listPages;

        /// <summary>
        /// Stays null while Setup rebuilds pages. Update does nothing while it is null.
        /// </summary>
        private FlickCtl flickCtl;
        private int page;
        private int maxpages;

        private TextMeshProUGUI name;
        private MansionRoom room;
        private CharacterRoom[] chrRooms;

        /// <summary>
        /// Holds the index into unitIds of the chosen unit, or -1 when FindIndex finds none.
        /// ChangeOwner uses it to decide whether to save.
        /// </summary>
        private int selected;
        private ulong[] unitIds;
        /// <summary>
        /// Each unit id is wrapped as a one-element array. Each panel receives a slice of these
        /// rows.
        /// </summary>
        private ulong[][] unitIdTable;

        /// <summary>初期化.</summary>
        private IEnumerator Start()
        {
            name = HomeScene.Instance.headerCharaName;
            name.text = string.Empty;
            arrowButton[0].onLongPress.AddListener(() => { onClickedArrow(0); });
            arrowButton[1].onLongPress.AddListener(() => { onClickedArrow(1); });
            listRes = ResourceManager.LoadAssetAsync<GameObject>("CharacterListArea");
            yield return new WaitUntil(() => listRes.IsDone);
            listPages = new List<CharacterListPanel>();
        }

        /// <summary>セットアップ.</summary>
        public IEnumerator Setup(MansionRoom room, ulong[] unitIds)
        {
            this.room = room;
            // listPages is the last thing Start sets, after the prefab has loaded, so a non-null
            // value means Start is done.
            yield return new WaitUntil(() => { return (listPages != null); });
            // The header name is written only for a positive OwnerId. Otherwise it keeps its
            // current text.
            if (0 < room.OwnerId)
            {
                name.text = ResourceManager.CharacterDatabase.GetCharacterName(room.OwnerId);
            }

            flickCtl = null;
            listRoot.localPosition = Vector3.zero;

            this.unitIds = unitIds;
            int len = unitIds.Length;
            unitIdTable = new ulong[len][];
            for(int i = 0; i < len; i++)
            {
                unitIdTable[i] = new ulong[1];
                unitIdTable[i][0] = unitIds[i];
            }

            len = listPages.Count;
            if (0 < len)
            {
                for (int i = 1; i < len; i++)
                {
                    Destroy(listPages[i].gameObject);
                }
                // The first panel is reused across calls, so one page remains even when the list
                // is empty.
                listPages.RemoveRange(1, len - 1);
                listPages[0].SetActive(true);
            }

            // This is a ceiling division by ten. For example, 23 ids give 2 + 1 = 3 pages, 20 give
            // 2, and 0 give 0.
            int pages = (unitIds.Length / 10) + (0 < (unitIds.Length % 10) ? 1 : 0);
            for(int i = listPages.Count; i < pages; i++)
            {
                GameObject obj = Instantiate(listRes.GetAsset<GameObject>(), listRoot, false);
                obj.transform.localPosition = new Vector3(i * PAGE_WIDTH, 0f, 0f);
                CharacterListPanel panel = obj.GetComponent<CharacterListPanel>();
                listPages.Add(panel);
            }

            chrRooms = AppClient.GetCharacterRooms();
            // maxpages follows listPages.Count, which can exceed pages. With no ids, the retained
            // panel makes maxpages 1, count becomes 0 - 0 = 0, and that panel gets an empty list.
            maxpages = listPages.Count;
            for (int i = 0; i < maxpages; i++)
            {
                int start = (i * 10);
                int count = 10;
                // This trims the last page. For example, with 23 ids, page 2 starts at 20 and
                // count becomes 3.
                if(unitIdTable.Length < start + count)
                {
                    count = unitIdTable.Length - start;
                }
                ulong[][] list = new ulong[count][];
                System.Array.Copy(unitIdTable, start, list, 0, count);
                listPages[i].Setup(this, list, "CharacterListIcon", room, chrRooms);
            }

            flickCtl = new FlickCtl(Engine.UiCamera, pages, listPages);
            // FindIndex returns -1 when the owner is not listed. Integer division truncates toward
            // zero, so -1 / 10 gives page 0, while an index of 14 gives page 1.
            selected = System.Array.FindIndex(unitIds, c => c == room.OwnerId);
            page = selected / 10;
            flickCtl.ChangeCurrentPage(page, true);
            // Places the list at the flick controller's offset for the chosen page.
            listRoot.localPosition = flickCtl.Offset;

            // page is never negative here; when that page exists, this block leaves only the
            // selected page active.
            if (0 <= page && page < listPages.Count)
            {
                len = listPages.Count;
                for (int i = 0; i < maxpages; i++)
                {
                    listPages[i].SetActive(false);
                }
                listPages[page].SetActive(true);
            }
            
            setArrowButton();

            // The room-character tutorial opens only when the check returns false, and only after
            // the shown page reports IsReady.
            if (!AppClient.SpotTutorial.CheckRoomCharaSellect())
            {
                // 部屋のキャラのセットアップが終わったら(バウンド演出に入れる範囲になったら)
		        yield return new WaitUntil(() => listPages[page].IsReady);
                AppClient.SpotTutorial.OpenRoomCharaSellect(this.transform);
            }
        }

        /// <summary>矢印ボタンの表示切替.</summary>
        private void setArrowButton()
        {
            // The arrows hide at the ends. For example, with 3 pages on page 2, only the left
            // arrow shows.
            arrowButton[0].gameObject.SetActive((0 < page));
            arrowButton[1].gameObject.SetActive((page < maxpages - 1));
        }

        /// <summary>再描画.</summary>
        private void Update()
        {
            // Flicking is paused while a dialog is open.
            if (AppClient.Instance.IsDialogActive) return;

            if (flickCtl == null)
                return;

            if (!flickCtl.Update())
                return;

            listRoot.localPosition = flickCtl.Offset;

            // When the flick lands on a new page, that page is activated and the method returns.
            // The visibility pass below runs on a later frame.
            if (this.page != flickCtl.CurrentPage)
            {
                this.page = flickCtl.CurrentPage;

                //ページ切り替え
                listPages[this.page].SetActive(true);
                setArrowButton();

                // ページ切り替
                HomeScene.PlaySound(SoundId.SE_0090_SlideUI);
                return;
            }

            //リストの表示チェック
            int count = listPages.Count;
            // The local page shadows the field; this.page is the current page. Besides the current
            // page, only the neighbour on the drag side stays active: a positive CurrentXOdd shows
            // the previous page, and a negative one shows the next.
            for(int page = 0; page < count; page++)
            {
                bool enable = false;

                if (page == this.page)
                {
                    enable = true;
                }
                else if (page == this.page - 1 && 0 < flickCtl.CurrentXOdd)
                {
                    enable = true;
                }
                else if (page == this.page + 1 && flickCtl.CurrentXOdd < 0)
                {
                    enable = true;
                }

                if (enable)
                {
                    listPages[page].SetActive(true);
                }
                else
                {
                    listPages[page].SetActive(false);
                }
            }
        }

        /// <summary>ページ送りボタンが押された時.</summary>
        /// <param name="n">ナンバー.</param>
        private void onClickedArrow(int n)
        {
            switch (n)
            {
                case 0:
                    // Page bounds are checked here, so a press at either end does nothing.
                    if (0 < page)
                    {
                        page--;
                        flickCtl.ChangeCurrentPage(page, false);
                        setArrowButton();
                        // ページ切り替
                        HomeScene.PlaySound(SoundId.SE_0090_SlideUI);
                    }
                    break;
                case 1:
                    if (page < maxpages - 1)
                    {
                        page++;
                        flickCtl.ChangeCurrentPage(page, false);
                        setArrowButton();
                        // ページ切り替
                        HomeScene.PlaySound(SoundId.SE_0090_SlideUI);
                    }
                    break;
            }
        }

        public void OnPointerDown(BaseEventData eventData)
        {
            flickCtl.OnPointerDown(eventData);
        }

        public void OnPointerUp(BaseEventData eventData)
        {
        }

        /// <summary>リスト内のキャラクター選択.</summary>
        /// <param name="unit_id">ユニットＩＤ.</param>
        public void SetSelected(ulong unit_id)
        {
            // Ignores taps that were part of a drag and taps made while a dialog is open.
            if (flickCtl.IsMoved || AppClient.Instance.IsDialogActive)
                return;

            selected = System.Array.FindIndex(this.unitIds, c => c == unit_id);
            // An id not found in unitIds gives -1, so no request is made.
            if (0 <= selected && selected < unitIds.Length)
            {
                StartCoroutine(changeOwner(unitIds[this.selected]));
                HomeScene.Instance.DisableRoomInfo();
            }
        }

        /// <summary>キャラ変更リクエスト発行.</summary>
        private IEnumerator changeOwner(ulong id)
        {
            // Tapping the current owner passes 0 to clear the panel's highlight. Any other id
            // highlights that unit.
            listPages[page].SetSelected(room.OwnerId == id ? 0 : id);
            yield return room.ChangeOwner(id);
            HomeScene.PlaySound(SoundId.SE_0080_Swap);

            // After the change, the header shows the new owner's name, or empty when OwnerId is
            // not positive.
            if (name != null)
            {
                if (0 < room.OwnerId)
                {
                    name.text = ResourceManager.CharacterDatabase.GetCharacterName(room.OwnerId);
                }
                else
                {
                    name.text = string.Empty;
                }
            }
        }

        /// <summary>選択解除.</summary>
        public void ResetSelected()
        {
            listPages[page].SetSelected(0);
        }

        /// <summary>変更されていたら保存する.</summary>
        public bool ChangeOwner()
        {
            // Setup also sets selected to the current owner's index, so this saves whenever that
            // owner was found in unitIds or any unit was picked.
            if (0 <= selected && selected < unitIds.Length)
            {
                room.SaveOwner();
                return true;
            }
            return false;
        }
    }
}
