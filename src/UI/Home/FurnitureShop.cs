/*
 * Shows a paged furniture shop for a mansion room. Setup collects the priced items in the order
 * point, silver, then gold. gather filters them for the active tab, pads each group to whole pages
 * of five and builds one ItemListPanel per page. Paging runs through FlickCtl, driven by drags in
 * Update and by the long-press arrows, and each page change keeps page, the group text, the arrows
 * and the room's displayed furniture in step. Selecting an unowned item starts buy, which checks
 * funds, opens a FurnitureShopDetail confirmation, saves through the web API and then grants
 * mansion experience.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;

namespace UI.Home
{
    public class FurnitureShop : PageBase
    {
        /// <summary>
        /// Parent of the page panels; Update sets its local position to the flick offset to scroll
        /// between pages.
        /// </summary>
        public Transform listRoot;
        public Transform tabRoot;
        public Button[] shopButton;
        public Animator[] tabAnim;
        public TextMeshProUGUI groupText;
        public ButtonEx[] arrowButton;
        public Scrollbar scrollBar;
        public GameObject listAreaPrefab;
        public GameObject layoutPrefab;

        /// <summary>
        /// Page panels in page order. Start creates the list empty, and gather keeps the first
        /// panel and rebuilds the rest. It stays null until Start has yielded once.
        /// </summary>
        List<ItemListPanel> listPages;
        /// <summary>
        /// Null until gather has built pages, and cleared at the start of each gather so Update
        /// stops moving pages during the rebuild.
        /// </summary>
        FlickCtl flickCtl;

        /// <summary>
        /// Also the padding unit in adjustList, so each page holds items of a single group.
        /// </summary>
        const int ITEMS_PER_PAGE = 5;

        /// <summary>
        /// Index into listPages of the page now shown; maxpages is the page count after the last
        /// gather.
        /// </summary>
        int page;
        int maxpages;

        //button types
        enum ShopType
        {
            Point = 0,
            Silver,
            Gold,
        }
        /// <summary>
        /// Tab now shown; its value also indexes tabAnim.
        /// </summary>
        ShopType shopType;

        int[] pageType;
        Mansion3d.MansionRoom room;
        public Mansion3d.MansionRoom Room
        {
            get { return room; }
        }
        /// <summary>
        /// Reset to -1 after each gather and after a successful purchase.
        /// </summary>
        int selected;

        /// <summary>
        /// orgItems holds every priced item from Setup and is kept for regathering when the tab
        /// changes. curItems is the padded list for the current tab, where 0 marks an empty slot.
        /// </summary>
        int[] orgItems = null;
        int[] curItems = null;

        /// <summary>
        /// True while a purchase is being checked, confirmed and saved, so SetSelected ignores taps
        /// meanwhile.
        /// </summary>
        public bool IsOpenDialog { get; private set; }

        /// <summary>
        /// Unity runs this as a coroutine. listPages is created only after one frame, and Setup
        /// waits for that, so Setup may be started before Start has finished.
        /// </summary>
        IEnumerator Start()
        {
            // tab buttons
            shopButton[0].onClick.AddListener(() => { onClickedTab(ShopType.Point); });
            shopButton[1].onClick.AddListener(() => { onClickedTab(ShopType.Silver); });

            // arrow buttons
            arrowButton[0].onLongPress.AddListener(() => { onClickedArrow(0); });
            // The arrows respond to long press, not click; index 0 goes back and index 1 goes
            // forward.
            arrowButton[1].onLongPress.AddListener(() => { onClickedArrow(1); });

            // opening animation
            for(int i = 0; i < tabAnim.Length; ++i)
            {
                tabAnim[i].Play("OFF");
            }

            yield return null;

            listPages = new List<ItemListPanel>();
        }

        /// <summary>
        /// Stores the room first, because the page panels and changeFurnitures use it. It then
        /// waits for Start to create listPages, builds orgItems from the priced items, lights the
        /// Point tab and gathers it.
        /// </summary>
        public IEnumerator Setup(Mansion3d.MansionRoom room, ItemInfo[] _items)
        {
            this.room = room;

            yield return new WaitUntil(() => listPages != null);

            // gather furnitures from item infos
            var tmpList = new List<int>();
            // Copy the ids so the classification below works on plain item ids.
            for (int i = 0; i < _items.Length; ++i)
            { // <<< all items in the mansion <<<
                tmpList.Add(_items[i].Id);
            }
            var items = tmpList.ToArray();
            tmpList.Clear();

            List<int> silverList = new List<int>(); 
            List<int> goldList = new List<int>();
            // collect and start at point tab
            for (int i = 0; i < items.Length; ++i)
            {
                ItemInfo iteminfo = ResourceManager.ItemDatabase.GetInfo(items[i]);
                // Price is read as index 0 point, 1 silver, 2 gold. Items with a null Price, or
                // with all three at zero, are dropped.
                if (iteminfo.Price != null)
                {
                    if ((iteminfo.Price[2] == 0 && iteminfo.Price[1] == 0) && iteminfo.Price[0] == 0)
                    {
                        continue;       // no price
                    }
                    // Example: price {100,0,0} goes to point, {0,3,0} to silver and {0,0,1} to
                    // gold. Any nonzero gold price wins over point or silver.
                    if (iteminfo.Price[2] == 0 && iteminfo.Price[1] == 0)
                    {
                        tmpList.Add(items[i]);  // point
                    }
                    else if (iteminfo.Price[2] == 0 && iteminfo.Price[1] != 0)
                    {
                        silverList.Add(items[i]);   // silver
                    }
                    else if (iteminfo.Price[2] != 0)
                    {
                        goldList.Add(items[i]);     // gold
                    }
                }
            }
            // tmpList now holds the point items followed by silver and then gold, so orgItems
            // keeps that order.
            tmpList.AddRange(silverList);
            tmpList.AddRange(goldList);
            silverList = null;
            goldList = null;

            orgItems = tmpList.ToArray();

            // opening animation
            shopType = ShopType.Point;
            tabAnim[(int)shopType].Play("ON");  //<<<<<Point
            // make a item layout for the Tab
            yield return gather(orgItems, shopType);
        }

        /// <summary>
        /// Rebuilds the pages for one tab. It filters the items, pads the groups, reuses the first
        /// panel and creates the rest, then fills each panel with up to five ids. Finally it
        /// recreates FlickCtl and shows page 0, all within a single step.
        /// </summary>
        IEnumerator gather(int[] items, ShopType type)
        {
            // Nulling flickCtl keeps Update from moving pages while they are rebuilt.
            flickCtl = null;
            listRoot.localPosition = Vector3.zero;

            // seperate items
            List<int> Pitems = new List<int>();     // point
            List<int> Sitems = new List<int>();     // silver
            List<int> Gitems = new List<int>();     // gold

            for (int i = 0; i < items.Length; ++i)
            {
                ItemInfo iteminfo = ResourceManager.ItemDatabase.GetInfo(items[i]);
                int id = items[i];
                if (iteminfo.Price == null)
                {
                    continue;       // no price
                }

                switch (type)       // shoptype
                {
                    // The point tab takes items with a point price and no silver price; the silver
                    // tab takes any item with a silver price. No case adds to Gitems, so it stays
                    // empty.
                    case ShopType.Point:      // point
                        if (iteminfo.Price[0] > 0 && iteminfo.Price[1] == 0)
                        {
                            Pitems.Add(id);             // point item
                        }
                        break;
                    case ShopType.Silver:     //silver
                        if (iteminfo.Price[1] > 0)
                        {
                            Sitems.Add(id);             // silver item
                        }
                        break;
                    default:
                        break;
                }
            }

            // adjust items amount
            List<int> tmp1 = new List<int>();                           // <<<<<< srcitems
            // Each currency list is padded on its own, so groups from different currencies never
            // share a page.
            tmp1.AddRange(adjustList(Pitems));
            tmp1.AddRange(adjustList(Sitems));
            tmp1.AddRange(adjustList(Gitems));
            curItems = tmp1.ToArray();

            // delete list pages
            int pageCount = listPages.Count;
            // The first panel is kept and reused. It is reactivated because earlier paging may
            // have hidden it.
            if (pageCount > 0)
            {
                for (int i = 1; i < pageCount; ++i)         // delete except one
                {
                    UnityEngine.Object.Destroy(listPages[i].gameObject);
                }
                listPages.RemoveRange(1, pageCount - 1);
                listPages[0].SetActive(true);
            }

            // Ceiling division: 12 items give 12/5 = 2, plus 1 for the remainder, so 3 pages; 10
            // items give exactly 2.
            int maxCount = curItems.Length / ITEMS_PER_PAGE + (curItems.Length % ITEMS_PER_PAGE > 0 ? 1 : 0);
            for (int j = listPages.Count; j < maxCount; ++j)
            {
                var obj = Instantiate(listAreaPrefab, listRoot, false);
                // Each new page sits one PAGE_WIDTH to the right of the previous one.
                obj.transform.localPosition = new Vector3(j * PAGE_WIDTH, 0, 0);
                var page = obj.GetComponent<ItemListPanel>();
                listPages.Add(page);
            }

            // set items
            maxpages = listPages.Count;
            for (int i = 0; i < maxpages; ++i)
            {
                int idx = i * ITEMS_PER_PAGE;
                int count = ITEMS_PER_PAGE;
                // The last page can be short: with 12 items, page 2 starts at 10 and gets count 2.
                // With no items, a kept panel gets count 0.
                if (idx + count > curItems.Length)
                {
                    count = curItems.Length - idx;
                }

                // set items
                var list = new int[count];
                Array.Copy(curItems, idx, list, 0, count);
                listPages[i].Setup(this, list, room);
            }

            //flicker control
            flickCtl = new FlickCtl(Engine.UiCamera, maxCount, listPages, PAGE_WIDTH);
            scrollBar.value = 0;
            // The scroll thumb covers one page of the whole, so 4 pages give size 0.25.
            scrollBar.size = maxpages > 0 ? 1.0f / maxpages : 1.0f;

            // first page
            page = 0;

            if (page >= 0 && maxpages > 0)
            {
                // Hide every page, then show only the first.
                for (int j = 0; j < maxpages; ++j)
                {
                    listPages[j].SetActive(false);
                }
                listPages[page].SetActive(true);
                groupText.text = listPages[page].GetSeriesText();

                // Loads the first page's furniture into the room.
                StartCoroutine(changeFurnitures());
            }

            //no item selected currently
            selected = -1;

            // arrow buttons
            setArrowButton();

            yield break;
        }

        /// <summary>
        /// Reorders ids by GroupId, in order of first appearance, and pads each group with 0 ids up
        /// to a multiple of five, so a new group always starts a new page. Example: group A with 7
        /// ids and group B with 2 gives A's 7, three 0s, B's 2 and three 0s, 15 entries. An empty
        /// list is returned unchanged.
        /// </summary>
        private List<int> adjustList(List<int> list)
        {
            if (list.Count <= 0)
            {
                return list;
            }
            List<int> result = new List<int>();
            ItemInfo[] info = new ItemInfo[list.Count];
            List<int> groupList = new List<int>();                  // add group list
            for (int i = 0; i < list.Count; ++i)
            {
                info[i] = ResourceManager.ItemDatabase.GetInfo(list[i]);
                if (!groupList.Contains(info[i].GroupId))
                {
                    groupList.Add(info[i].GroupId);                 // <<<<<<< group list
                }
            }
            int groupMax = groupList.Count;
            List<int>[] grouped = new List<int>[groupMax];

            // group item amount
            for (int i = 0; i < groupMax; ++i)
            {
                // FindAll keeps the original order of the items within each group.
                ItemInfo[] tmpInfoList = Array.FindAll<ItemInfo>(info, c => c.GroupId == groupList[i]);
                int count = tmpInfoList.Length;
                for (int j = 0; j < count; ++j)
                {
                    result.Add(tmpInfoList[j].Id);
                }
                count = count % ITEMS_PER_PAGE;
                if (count > 0)
                {
                    for (int j = count; j < ITEMS_PER_PAGE; ++j)    // make empty furniture
                    {
                        result.Add(0);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The arrows hide at the ends: back on page 0, next on the last page. With a single page,
        /// both hide.
        /// </summary>
        void setArrowButton()
        {
            // back
            arrowButton[0].gameObject.SetActive(page > 0);
            // next
            arrowButton[1].gameObject.SetActive(page < (maxpages - 1));
        }

        void Update()
        {
            // While any app dialog is open, flicking and paging are frozen.
            if (EngineSingleton<AppClient>.Instance.IsDialogActive)
            {
                return;     // "select" is locked
            }

            // Update flick behaviour
            if (flickCtl != null && flickCtl.Update())     //flicking
            {
                // The list is moved only on frames where FlickCtl.Update returns true.
                listRoot.localPosition = flickCtl.Offset;
                if (maxpages > 1)
                {
                    // Maps the offset to 0..1. With 3 pages, an offset of -PAGE_WIDTH gives 1/2 =
                    // 0.5. The guard avoids dividing by zero when there is one page.
                    scrollBar.value = -flickCtl.Offset.x / ((maxpages - 1) * PAGE_WIDTH);
                }

                // When FlickCtl reports a different page, adopt it and refresh the group text, the
                // room furniture and the arrows, the same steps the arrow buttons take.
                if (page != flickCtl.CurrentPage && listPages[page] != null)    //set new Page
                {
                    // show the current page
                    page = flickCtl.CurrentPage;
                    listPages[page].SetActive(true);

                    // update the text of scroll bar
                    groupText.text = listPages[page].GetSeriesText();

                    // change furniture dual coroutine
                    StartCoroutine(changeFurnitures());

                    // arrow button
                    setArrowButton();

                    HomeScene.PlaySound(SoundId.SE_0090_SlideUI);
                }
                else
                {
                    // While still on the same page, only the current page and the neighbour it is
                    // being dragged toward stay visible. A positive CurrentXOdd reveals the
                    // previous page and a negative one reveals the next.
                    var pageNum = listPages.Count;
                    for(int i = 0; i < pageNum; i++)
                    {
                        bool enable;
                        if (i == page)
                        {
                            enable = true;
                        }
                        else if (i == (page - 1) && flickCtl.CurrentXOdd > 0.0f)
                        {
                            enable = true;
                        }
                        else if (i == (page + 1) && flickCtl.CurrentXOdd < 0.0f)
                        {
                            enable = true;
                        }
                        else
                        {
                            enable = false;
                        }
                        if (enable)
                        {
                            listPages[i].SetActive(true);
                        }
                        else
                        {
                            listPages[i].SetActive(false);
                        }
                    }
                }
            }
        }

        // called by Unity
        public void OnPointerDown(BaseEventData eventData)
        {
            // Forwards the press to FlickCtl, so this relies on gather having created it.
            flickCtl.OnPointerDown(eventData);
        }

        /// <summary>
        /// Takes an item id. It is ignored during a flick drag, an app dialog or a running
        /// purchase, and also when the player already holds at least one of the item.
        /// </summary>
        public void SetSelected(int item_id)
        {
            if (flickCtl.IsMoved || EngineSingleton<AppClient>.Instance.IsDialogActive || IsOpenDialog)
            {
                return;
            }

            if (AppClient.GetPlayerItem(item_id) > 0)
            {
                return;
            }

            HomeScene.PlaySound(SoundId.SE_0010_OK);

            StartCoroutine(buy(new int[] { item_id }));
        }

        /// <summary>
        /// Starts ChangeFurniture for every id on the current page at once, then waits on each in
        /// turn, so it ends when the slowest load ends.
        /// </summary>
        IEnumerator changeFurnitures()
        {
            var items = listPages[page].GetItems();
            List<Coroutine> coLoad = new List<Coroutine>();
            for (int i = 0; i < items.Length; ++i)
            {
                coLoad.Add(StartCoroutine(room.ChangeFurniture(items[i])));
            }

            // wait
            int len = coLoad.Count;
            for (int i = 0; i < len; ++i)
            {
                yield return coLoad[i];
            }
        }

        /// <summary>
        /// Choosing the current tab only plays the sound. A different tab swaps the tab animations
        /// and regathers from orgItems.
        /// </summary>
        void onClickedTab(ShopType nextType)
        {
            HomeScene.PlaySound(SoundId.SE_0010_OK);

            // tab shop
            if (nextType != shopType)
            { // tab animation <<<<<
                tabAnim[(int)shopType].Play("OFF");
                tabAnim[(int)nextType].Play("ON");
                shopType = nextType;

                StartCoroutine(gather(orgItems, shopType));
            }
        }

        /// <summary>
        /// Both directions move the page by one and tell FlickCtl the new page so the drag logic
        /// follows. They then refresh the text, furniture and arrows just as a flick would.
        /// </summary>
        void onClickedArrow(int n)
        {
            switch (n)
            {
                case 0:     // back
                    if (page > 0)
                    {
                        // set current page to flicker logic
                        --page;
                        flickCtl.ChangeCurrentPage(page);

                        // update the text of scroll bar
                        groupText.text = listPages[page].GetSeriesText();

                        // change furniture dual coroutine
                        StartCoroutine(changeFurnitures());

                        // arrow button
                        setArrowButton();

                        HomeScene.PlaySound(SoundId.SE_0090_SlideUI);
                    }
                    break;
                case 1:     //next
                    if (page < (maxpages - 1))
                    {
                        // set current page to flicker logic

                        ++page;
                        flickCtl.ChangeCurrentPage(page);

                        // update the text of scroll bar
                        groupText.text = listPages[page].GetSeriesText();

                        // change furniture dual coroutine
                        StartCoroutine(changeFurnitures());

                        // arrow button
                        setArrowButton();

                        HomeScene.PlaySound(SoundId.SE_0090_SlideUI);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sums the prices and experience over the priced ids, checks the balance, asks for
        /// confirmation, saves, then applies the result.
        /// </summary>
        IEnumerator buy(int[] items)
        {
            // Stops any running flick before dialogs open.
            flickCtl.Cancel();

            List<int> temp = new List<int>();
            int gold = 0;
            int silver = 0;
            int point = 0;
            int count = 0;
            int exp = 0;

            for (int i = 0; i < items.Length; ++i)
            {
                var info = ResourceManager.ItemDatabase.GetInfo(items[i]);
                if (info.Price[0] == 0 && info.Price[1] == 0 && info.Price[2] == 0)
                {
                    continue;   // no price
                }

                temp.Add(items[i]);
                gold += info.Price[2];
                silver += info.Price[1];
                point += info.Price[0];
                exp += info.MansionExp;
            }

            if (temp.Count > 0)
            {
                IsOpenDialog = true;

                // check possession
                var playerData = ResourceManager.PlayerData;
                var textDatabase = ResourceManager.TextDatabase;
                bool payOk;
                string warningText;

                // Only one currency is checked, chosen in the order gold, silver, point. For
                // example, gold 1 with point 50 checks only the gold tickets.
                if (gold > 0)
                {
                    payOk = playerData.GoldTicket >= gold;
                    warningText = payOk ? null : string.Format(textDatabase.GetCommonText("DecoCantPay"), textDatabase.GetCommonText("RewardGoldTicket"));
                }
                else if (silver > 0)
                {
                    payOk = playerData.SilverTicket >= silver;
                    warningText = payOk ? null : string.Format(textDatabase.GetCommonText("DecoCantPay"), textDatabase.GetCommonText("RewardSilverTicket"));
                }
                else if (point > 0)
                {
                    payOk = playerData.ShoppingPoint >= point;
                    warningText = payOk ? null : string.Format(textDatabase.GetCommonText("DecoCantPay"), textDatabase.GetCommonText("RewardPoint"));
                }
                else
                {
                    payOk = false;
                    warningText = null;
                }

                // On a shortage the warning is shown, and IsOpenDialog is released only after it
                // closes. With nothing to pay, the coroutine exits without a dialog.
                if (!payOk)
                {
                    if (warningText != null)
                    {
                        DialogInfo dialogInfo = new DialogInfo(warningText);
                        EngineSingleton<AppClient>.Instance.OpenDialog(dialogInfo);

                        // wait close
                        yield return new WaitUntil(() =>
                        {
                            return !EngineSingleton<AppClient>.Instance.IsDialogActive;
                        });
                    }

                    IsOpenDialog = false;
                    yield break;    // pay is not OK
                }

                items = temp.ToArray();

                // show confirm dialog
                var res = ResourceManager.LoadAssetAsync<GameObject>("FurnitureShopDetail");
                // The confirmation prefab is loaded by name, placed under this shop and opened
                // with the totals. Its IsActive turns false when it closes, which happens after
                // Result is set.
                yield return new WaitUntil(() => res.IsDone);
                var obj = Instantiate(res.GetAsset<GameObject>(), transform, false);
                var confirm = obj.GetComponent<FurnitureShopDetail>();
                confirm.Open(items, gold, silver, point);
                yield return new WaitUntil(() => confirm.IsActive == false);
                var cfResult = confirm.Result;
                Destroy(obj, 0);
                res = null;

                if (cfResult == true)
                {
                    //save to server api
                    int level = AppClient.GetMansionLevel();

                    int save_stat = 0;
                    // The callback sets save_stat to 1 on success or -1 on an API error.
                    yield return saveItemPurchase(items, (int stat) => { save_stat = stat; });

                    // Only a successful save refreshes the purchased tags on the current page and
                    // adds experience. A failed save just releases the dialog lock.
                    if (save_stat > 0)
                    {
                        HomeScene.PlaySound(SoundId.SE_1260_Buy);

                        selected = -1;
                        listPages[page].UpdatePurchasedTag();

                        if (exp > 0)
                        {
                            yield return HomeScene.Instance.MansionUI.SetMansionExp(exp);
                        }
                    }
                }

                IsOpenDialog = false;
            }
        }

        /// <summary>
        /// Starts the purchase API call, waits for it and reports 1 for an OK status, otherwise -1.
        /// </summary>
        IEnumerator saveItemPurchase(int[] items, System.Action<int> callback)
        {
            // write to web DB
            var webApi = WebApiManager.StartApiItemPurchase(items);
            yield return new WaitUntil(() => webApi.IsDone);

            if (webApi.StatusCode != WebApiStatus.OK)
            {
                callback(-1);
            }
            else
            {
                var res = webApi.ResponseData;
                callback(1);
            }
        }
    }
}
