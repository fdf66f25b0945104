/*
 * Shows the player's follow and follower lists as banners under one root, switches tabs from
 * header button ids, and opens search or invite from its own buttons. Each list loads in two
 * requests: first a count and ids, then the full entries for those ids. The footer count is drawn
 * before and after the load. Three coroutine fields double as busy flags, and both click handlers
 * return early while any of them is set. Follower ids are fetched at start whatever the tab, so
 * CheckFollowerList can answer for profile windows opened from banners or search.
 */
using Mansion3d;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UI;

namespace UI.Home
{
    /// <summary>
    /// フレンド一覧.
    /// </summary>
    public class FriendList : PageBase
    {
        /// <summary>
        /// Indexed by ButtonTabId in onClicked, so the order in the inspector must match that
        /// enum's values.
        /// </summary>
        [SerializeField] public Button[] buttons;

        [SerializeField] public TextMeshProUGUI textCenter;
        [SerializeField] public GameObject listRoot;
        [SerializeField] public GameObject searchRoot;
        [SerializeField] public Transform bannerRoot;
        [SerializeField] public GameObject friendBannerPrefab;
        [SerializeField] public GameObject friendSearchPrefab;
        [SerializeField] public GameObject friendProfilePrefab;

        /// <summary>
        /// Set when the search panel opens and tested by the Back handler; once the panel destroys
        /// itself, Unity's overloaded null check makes this compare equal to null again.
        /// </summary>
        public FriendSearch friendSearch;

        //--------------------------------------------------------

        int follow_count;
        /// <summary>
        /// Filled by CoGetFollowIds and passed to the follow list request; after a failed request
        /// it stays null and the count stays zero.
        /// </summary>
        long[] follow_ids;
        int follower_count;
        /// <summary>
        /// Read by CheckFollowerList; null until a follower id request succeeds.
        /// </summary>
        long[] follower_ids;
        /// <summary>
        /// Current tab as a listKindId value; it is compared before switching, so pressing the
        /// active tab does not reload it.
        /// </summary>
        int tabId;

        IEnumerator coGetFollowerIds;
        IEnumerator coSetupFollowBanners;
        IEnumerator coSetupFollowerBanners;
        /// <summary>
        /// Each field holds a running coroutine, and that coroutine sets it back to null as its
        /// last step, even when a request fails. This stays true until all tracked loads end.
        /// CoGetFollowIds is not tracked.
        /// </summary>
        bool isBusy => coGetFollowerIds != null || coSetupFollowBanners != null || coSetupFollowerBanners != null;

        //================================================================
        // <summary>
        /// 開始.
        /// </summary>
        void Awake()
        {
            DiscardCache = true;
        }

        /// <summary>
        /// Each index is copied into a local per iteration, so each listener captures its own index
        /// rather than the loop variable's final value.
        /// </summary>
        void Start()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                var id = i;
                buttons[i].onClick.AddListener(() => onClicked(id));
            }

            tabId = 0;
            HomeScene.Instance.uiHeader.ActivateFriendTab(tabId);

            // Follow banners and the follower id request run in parallel; both are tracked, so
            // clicks are ignored until both end.
            SetupFollowBanners();
            coGetFollowerIds = CoGetFollowerIds();
            StartCoroutine(coGetFollowerIds);
            searchRoot.SetActive(false);
            activateFriendNum(true);
        }

        public override void OpenSpotTutorial()
        {
            if (!AppClient.SpotTutorial.CheckFollowList())
            {
                AppClient.SpotTutorial.OpenFollowList(transform);
            }
        }

        /// <summary>
        /// Hides both the list and the empty-list text so neither shows stale content while the
        /// coroutine reloads.
        /// </summary>
        void SetupFollowBanners()
        {
            listRoot.SetActive(false);
            textCenter.gameObject.SetActive(false);
            coSetupFollowBanners = CoSetupFollowBanners();
            StartCoroutine(coSetupFollowBanners);
        }

        /// <summary>
        /// On a non-OK status the count stays 0 and the ids stay null, which CoSetupFollowBanners
        /// then treats as an empty list.
        /// </summary>
        IEnumerator CoGetFollowIds()
        {
            follow_count = 0;
            follow_ids = null;
            var webApi = WebApiManager.StartApiFriendFollowIds();
            yield return new WaitUntil(() => webApi.IsDone);
            if (webApi.StatusCode != WebApiStatus.OK)
            {
            }
            else
            {
                var res = webApi.ResponseData;
                follow_count = res.follow_count;
                follow_ids = res.follow_ids;
            }
        }

        /// <summary>
        /// Destroy is deferred to the end of the frame, so childCount does not shrink during this
        /// loop and every old banner is visited.
        /// </summary>
        IEnumerator CoSetupFollowBanners()
        {
            for (int i = 0; i < bannerRoot.childCount;i++)
            {
                var obj = bannerRoot.GetChild(i).gameObject;
                Destroy(obj);
            }

            var textDb = ResourceManager.TextDatabase;
            var friendNumFormat = textDb.GetCommonText("FriendNum");
            var globalDb = ResourceManager.GlobalDatabase;
            var settings = globalDb.GetGlobalSettings();
            // Shows 0 against the maximum while loading, then redraws once ids arrive; e.g. 7
            // follows gives the format arguments 7 and FollowCountMax.
            HomeScene.Instance.uiFooter.textFriendNum.text = String.Format(friendNumFormat, 0, settings.FollowCountMax);
            activateFriendNum(true);
            yield return CoGetFollowIds();
            HomeScene.Instance.uiFooter.textFriendNum.text = String.Format(friendNumFormat, follow_count, settings.FollowCountMax);
            // A zero count, including one left by a failed id request, shows the no-follow message
            // instead of requesting entries.
            if (follow_count > 0)
            {
                var webApi = WebApiManager.StartApiFriendFollowList(follow_ids);
                yield return new WaitUntil(() => webApi.IsDone);
                // If the list request fails, both the list root and the center text stay hidden.
                if (webApi.StatusCode != WebApiStatus.OK)
                {
                }
                else
                {
                    listRoot.SetActive(true);

                    var res = webApi.ResponseData;
                    // One banner is made per counted follow, so the list response must hold at
                    // least follow_count u_follow elements.
                    for (int i = 0; i < follow_count; i++)
                    {
                        GameObject obj = Instantiate(friendBannerPrefab, bannerRoot.transform, false);
                        var friendBanner = obj.GetComponent<FriendBanner>();
                        friendBanner.Setup(this, (res.u_follow[i]), (int)friendModeId.follow);
                    }
                }
            }
            else
            {
                textCenter.text = textDb.GetCommonText("FriendNoFollow");
                textCenter.gameObject.SetActive(true);
            }
            // Cleared last so isBusy covers the whole load.
            coSetupFollowBanners = null;
        }

        //--------------------------------------------------------

        void SetupFollowerBanners()
        {
            listRoot.SetActive(false);
            textCenter.gameObject.SetActive(false);
            coSetupFollowerBanners = CoSetupFollowerBanners();
            StartCoroutine(coSetupFollowerBanners);
        }

        /// <summary>
        /// Clears coGetFollowerIds on exit, whether it was started from Start or runs nested inside
        /// CoSetupFollowerBanners.
        /// </summary>
        IEnumerator CoGetFollowerIds()
        {
            follower_count = 0;
            follower_ids = null;
            var webApi = WebApiManager.StartApiFriendFollowerIds();
            yield return new WaitUntil(() => webApi.IsDone);
            if (webApi.StatusCode != WebApiStatus.OK)
            {
            }
            else
            {
                var res = webApi.ResponseData;
                follower_count = res.follower_count;
                follower_ids = res.follower_ids;
            }
            coGetFollowerIds = null;
        }

        /// <summary>
        /// Mirrors CoSetupFollowBanners using follower ids, the follower maximum and the follower
        /// list request. It also refreshes follower_ids, which CheckFollowerList reads.
        /// </summary>
        IEnumerator CoSetupFollowerBanners()
        {
            for (int i = 0; i < bannerRoot.childCount; i++)
            {
                var obj = bannerRoot.GetChild(i).gameObject;
                Destroy(obj);
            }

            var textDb = ResourceManager.TextDatabase;
            var friendNumFormat = textDb.GetCommonText("FriendNum");
            var globalDb = ResourceManager.GlobalDatabase;
            var settings = globalDb.GetGlobalSettings();
            HomeScene.Instance.uiFooter.textFriendNum.text = String.Format(friendNumFormat, 0, settings.FollowerCountMax);
            activateFriendNum(true);
            yield return CoGetFollowerIds();
            HomeScene.Instance.uiFooter.textFriendNum.text = String.Format(friendNumFormat, follower_count, settings.FollowerCountMax);
            if (follower_count > 0)
            {
                var webApi = WebApiManager.StartApiFriendFollowerList(follower_ids);
                yield return new WaitUntil(() => webApi.IsDone);
                if (webApi.StatusCode != WebApiStatus.OK)
                {
                }
                else
                {
                    listRoot.SetActive(true);

                    var res = webApi.ResponseData;
                    for (int i = 0; i < follower_count; i++)
                    {
                        GameObject obj = Instantiate(friendBannerPrefab, bannerRoot.transform, false);
                        var friendBanner = obj.GetComponent<FriendBanner>();
                        friendBanner.Setup(this, res.u_follower[i], (int)friendModeId.follower);
                    }
                }
            }
            else
            {
                textCenter.text = textDb.GetCommonText("FriendNoFollowers");
                textCenter.gameObject.SetActive(true);
            }
            coSetupFollowerBanners = null;
        }

        //--------------------------------------------------------



        /// <inheritdoc/>
        public override void OnClicked(HomeScene.ButtonId id)
        {
            // All header buttons are ignored while a list or id load is running.
            if (isBusy) { return; }
            switch (id)
            {
                // Back closes the innermost layer first: an open profile window, else the search
                // panel, else it leaves for the mansion page.
                case HomeScene.ButtonId.Back:
                    // Profile windows opened from search are also parented under this object, so
                    // this finds them; inactive windows are not searched.
                    var profileWindow = transform.GetComponentInChildren<FriendProfileWindow>();
                    if (profileWindow != null)
                    {
                        profileWindow.OnClicked((int)ProfileButtonId.back);
                    }
                    else if (friendSearch != null)
                    {
                        StartCoroutine(closeFriendSearch());
                    }
                    else
                    {
                        Selected = PageId.Mansion;
                    }
                    break;
                case HomeScene.ButtonId.FollowTab:
                    if (tabId != (int)listKindId.follow)
                    {
                        tabId = (int)listKindId.follow;
                        SetupFollowBanners();
                        searchRoot.SetActive(false);
                        HomeScene.Instance.uiHeader.ActivateFriendTab(tabId);
                    }
                    break;
                case HomeScene.ButtonId.FollowersTab:
                    if (tabId != (int)listKindId.follower)
                    {
                        tabId = (int)listKindId.follower;
                        SetupFollowerBanners();
                        searchRoot.SetActive(false);
                        HomeScene.Instance.uiHeader.ActivateFriendTab(tabId);
                    }
                    break;
                // The search tab has no list to load; it hides the list content and the footer
                // count and shows the search root.
                case HomeScene.ButtonId.SearchTab:
                    if (tabId != (int)listKindId.search)
                    {
                        tabId = (int)listKindId.search;
                        textCenter.gameObject.SetActive(false);
                        listRoot.SetActive(false);
                        searchRoot.SetActive(true);
                        activateFriendNum(false);
                        HomeScene.Instance.uiHeader.ActivateFriendTab(tabId);
                    }
                    break;
            }
        }

        /// <summary>
        /// Linear scan of the cached follower ids; e.g. ids {5, 9} with friend_id 9 give index 1
        /// and true. Returns false while the ids are not loaded or after a failed request.
        /// </summary>
        public bool CheckFollowerList(long friend_id)
        {
            if (follower_ids != null)
            {
                return Array.FindIndex(follower_ids, (c) => c == friend_id) >= 0;
            }
            return false;
        }
        #region インターナル関数

        /// <summary>
        /// フォロー数の表示切替.
        /// </summary>
        /// <param name="active"></param>
        void activateFriendNum(bool active)
        {
            // Toggles every sibling of the footer count text, and the text itself, as one group.
            var parent = HomeScene.Instance.uiFooter.textFriendNum.transform.parent;
            for (var i = 0; i < parent.childCount; i++)
            {
                var obj = parent.GetChild(i).gameObject;
                obj.SetActive(active);
            }
        }

        /// <summary>
        /// ボタンクリック.
        /// </summary>
        /// <param name="id"></param>
        void onClicked(int id)
        {
            // The click sound plays only when the press is accepted.
            if (isBusy) { return; }
            HomeScene.PlaySound(SoundId.SE_0010_OK, false);
            switch ((ButtonTabId)id)
            {
                case ButtonTabId.searchPlayer:
                    StartCoroutine(openFriendSearch());
                    break;

                case ButtonTabId.informFriend:
                    StartCoroutine(openFriendInvite());
                    break;
            }
        }

        /// <summary>
        /// The panel is parented under this page and kept in friendSearch for the Back handler.
        /// </summary>
        IEnumerator openFriendSearch()
        {
            var obj = Instantiate(friendSearchPrefab, transform, false);
            friendSearch = obj.GetComponent<FriendSearch>();
            friendSearch.Open(this);
            yield return null;
        }

        IEnumerator closeFriendSearch()
        {
            // Close destroys the panel and replays the list animation; the header is then
            // re-highlighted for the tab that was active before search.
            friendSearch.Close();
            HomeScene.Instance.uiHeader.ActivateFriendTab(tabId);
            yield return null;

        }

        /// <summary>
        /// On first use the bundled image is copied from streaming assets to persistent data. It is
        /// read through UnityWebRequest because streaming assets may not be plain files on every
        /// platform. Later calls reuse the copy.
        /// </summary>
        IEnumerator openFriendInvite()
        {
            string fileNameText = "/welcome_pitter_patter_pop.png";
            string fullname = Application.persistentDataPath + fileNameText;
            bool existFile = File.Exists(fullname);
            if (!existFile)
            {
                string url = Application.streamingAssetsPath + fileNameText;
                using (var www = UnityWebRequestTexture.GetTexture(url))
                {
                    yield return www.SendWebRequest();
                    if (www.isNetworkError || www.isHttpError)
                    {
                        // A failed read clears the path, so no share is attempted.
                        fullname = null;
                    }
                    else
                    {
                        File.WriteAllBytes(fullname, www.downloadHandler.data);
                    }
                }
            }
            if (fullname != null)
            {
                var shareText = ResourceManager.TextDatabase.GetCommonText("FriendInvitationShareText");
                var shareUrl = ResourceManager.TextDatabase.GetCommonText("FriendInvitationShareUrl");
                SocialConnector.SocialConnector.Share(shareText, shareUrl, fullname);
            }
        }
        #endregion
    }
}
