/*
 * Shows one player's profile in a window and lets the user follow, unfollow or visit that player;
 * the same file holds the component that drives a friend's room visit. A banner, a search panel or
 * a room can open the window, and the caller decides the button layout and whether the follower
 * badge can be checked. Follow changes call the web API, flip the local is_follow flag and redraw
 * the labels. Closing plays an OUT animation and then destroys the window, which callers wait on
 * by polling for null. The room component must run Setup, then SetupCutIn, then CutIn, since each
 * reads what the one before stored.
 */
using Mansion3d;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UI;

namespace UI.Home
{
    /// <summary>
    /// フレンド情報.
    /// </summary>
    public class FriendProfileWindow : MonoBehaviour
    {
        [SerializeField] public TextMeshProUGUI nameText;
        [SerializeField] public TextMeshProUGUI levelText;
        [SerializeField] public TextMeshProUGUI beneText;
        [SerializeField] public TextMeshProUGUI scoreText;
        [SerializeField] public TextMeshProUGUI followText;
        [SerializeField] public Image charaIcon;
        /// <summary>
        /// Indexed by ProfileButtonId values, so the inspector order must match that enum.
        /// </summary>
        [SerializeField] public Button[] buttons;
        /// <summary>
        /// Label of whichever follow button is visible, chosen in setup.
        /// </summary>
        private TextMeshProUGUI buttonText;
        [SerializeField] public Animator anim;

        //--------------------------------------------------------

        FriendBanner friendBanner;
        /// <summary>
        /// Only the reference passed to the Open overload that was used is set; setup tells the
        /// caller apart by which one is non-null.
        /// </summary>
        FriendSearch friendSearch;
        FriendRoom friendRoom;
        /// <summary>
        /// The opened player's data; is_follow is changed in place after a follow or unfollow
        /// succeeds.
        /// </summary>
        WebApiManager.VisitPlayer friend;

        //================================================================

        /// <summary>
        /// 開始.
        /// </summary>
        void Start()
        {
            // Listeners pass the button index, which OnClicked casts to ProfileButtonId.
            for (int i = 0; i < buttons.Length; i++)
            {
                var id = i;
                buttons[i].onClick.AddListener(() => OnClicked(id));
            }

            var pos = transform.localPosition;
            pos.z += -20f;
            transform.localPosition = pos;
        }

        /// <summary>
        /// Open runs right after instantiation, so setup fills the texts before Start adds the
        /// button listeners.
        /// </summary>
        public void Open(FriendBanner friendBanner, WebApiManager.VisitPlayer friend)
        {
            this.friendBanner = friendBanner;
            this.friend = friend;
            StartCoroutine(open(friend));
        }
        public void Open(FriendSearch friendSearch, WebApiManager.VisitPlayer friend)
        {
            this.friendSearch = friendSearch;
            this.friend = friend;
            StartCoroutine(open(friend));
        }
        public void Open(FriendRoom friendRoom, WebApiManager.VisitPlayer friend)
        {
            this.friendRoom = friendRoom;
            this.friend = friend;
            StartCoroutine(open(friend));
        }

        /// <summary>
        /// setup runs before the icon load so the texts appear at once. The icon spins while its
        /// sprite loads and is then reset to no rotation. An unknown unit id leaves the icon as it
        /// is.
        /// </summary>
        IEnumerator open(WebApiManager.VisitPlayer friend)
        {
            HomeScene.PlaySound(SoundId.SE_0050_Open, false);
            setup();
            var uid = friend.unit_id;
            var globalDb = ResourceManager.CharacterDatabase;
            var unitInfo = globalDb.GetUnitData(uid);
            if (unitInfo != null)
            {

                // アイコン画像読み込み.
                var coRot = StartCoroutine(rot());
                var name = unitInfo.CharaIconNameC;
                var res = ResourceManager.LoadAssetAsync<Sprite>(name);
                yield return new WaitUntil(() => res.IsDone);
                StopCoroutine(coRot);
                charaIcon.transform.localRotation = Quaternion.identity;
                var sprite = res.GetAsset<Sprite>();
                charaIcon.sprite = sprite;
            }
        }

        // アイコンロード中回転.
        IEnumerator rot()
        {
            // Starts at a random whole angle from 0 to 359 and turns 300 degrees per second, e.g.
            // about 5 degrees a frame at 60 frames per second.
            float rz = UnityEngine.Random.Range(0, 360);
            while (true)
            {
                rz += 300f * Time.deltaTime;
                charaIcon.transform.localRotation = Quaternion.Euler(0, 0, rz);
                yield return null;
            }
        }

        /// <summary>
        /// Called again after each follow change, so it must also work on a window that is already
        /// open.
        /// </summary>
        void setup()
        {
            nameText.text = friend.player_name;
            levelText.text = friend.mansion_level.ToString();
            beneText.text = friend.bene.ToString();
            scoreText.text = friend.highest_score.ToString();
            bool is_follower;
            // Only lists know follower ids; a room, or no caller at all, shows no follower badge.
            if (friendBanner != null)
            {
                is_follower = friendBanner.friendList.CheckFollowerList(friend.public_id);
            }
            else if (friendSearch != null)
            {
                is_follower = friendSearch.friendList.CheckFollowerList(friend.public_id);
            }
            else if (friendRoom != null)
            {
                is_follower = false;
            }
            else
            {
                is_follower = false;
            }
            followText.gameObject.SetActive(is_follower);    // フォロワー表示.
            // From a banner, the room and follow buttons show. Otherwise only the search button
            // shows, and OnClicked gives it the same follow toggle.
            if (friendBanner != null)
            {
                buttons[(int)ProfileButtonId.friendRoom].gameObject.SetActive(true);
                buttons[(int)ProfileButtonId.setDelFollow].gameObject.SetActive(true);
                buttons[(int)ProfileButtonId.search].gameObject.SetActive(false);
                buttonText = buttons[(int)ProfileButtonId.setDelFollow].GetComponentInChildren<TextMeshProUGUI>();
            }
            else
            {
                buttons[(int)ProfileButtonId.friendRoom].gameObject.SetActive(false);
                buttons[(int)ProfileButtonId.setDelFollow].gameObject.SetActive(false);
                buttons[(int)ProfileButtonId.search].gameObject.SetActive(true);
                buttonText = buttons[(int)ProfileButtonId.search].GetComponentInChildren<TextMeshProUGUI>();
            }
            var textDb = ResourceManager.TextDatabase;
            // The label names the action: clear when already following, set when not.
            var text = textDb.GetCommonText(friend.is_follow ? "FriendFollowClear" : "FriendFollowSet");
            // Also updates the follow button's label while it is hidden, since inactive children
            // are included here.
            buttons[(int)ProfileButtonId.setDelFollow].GetComponentInChildren<TextMeshProUGUI>(true).text = text;
            buttonText.text = text;
        }

        /// <summary>
        /// ボタンクリック時.
        /// </summary>
        public void OnClicked(int id)
        {
            switch ((ProfileButtonId)id)
            {
                case ProfileButtonId.friendRoom:
                    HomeScene.PlaySound(SoundId.SE_0010_OK, false);
                    StartCoroutine(openFriendRoom());
                    break;

                case ProfileButtonId.setDelFollow:
                    HomeScene.PlaySound(SoundId.SE_0010_OK, false);
                    if (!friend.is_follow)
                    {
                        StartCoroutine(follow());
                    }
                    else
                    {
                        StartCoroutine(unfollow());
                    }
                    break;

                case ProfileButtonId.search:
                    HomeScene.PlaySound(SoundId.SE_0010_OK, false);
                    if (!friend.is_follow)
                    {
                        StartCoroutine(follow());
                    }
                    else
                    {
                        StartCoroutine(unfollow());
                    }
                    break;

                // Back plays the cancel sound and closes with the OUT animation.
                case ProfileButtonId.back:
                    HomeScene.PlaySound(SoundId.SE_0030_Cancel, false);
                    StartCoroutine(close());
                    break;
            }
        }

        /// <summary>
        /// On a failed request the window stays open. On success it closes first, then hands the
        /// friend and room data to HomeScene and registers the mansion page.
        /// </summary>
        IEnumerator openFriendRoom()
        {
            // FrinedRoom のAPIリクエスト.
            var webApi = WebApiManager.StartApiFriendRoom(friend.public_id);
            yield return new WaitUntil(() => webApi.IsDone);
            if (webApi.StatusCode != WebApiStatus.OK)
            {
            }
            else
            {
                yield return close();
                HomeScene.Instance.visitPlayer = friend;
                HomeScene.Instance.visitPlayerRoom = webApi.ResponseData.player_room;
                HomeScene.Instance.RegisterNextPage(PageId.Mansion, false);
            }
        }

        /// <summary>
        /// A failed request leaves is_follow and the labels as they were.
        /// </summary>
        IEnumerator follow()
        {
            var webApi = WebApiManager.StartApiFriendFollow(friend.public_id);
            yield return new WaitUntil(() => webApi.IsDone);
            if (webApi.StatusCode != WebApiStatus.OK)
            {
            }
            else
            {
                friend.is_follow = true;
                setup();
            }
        }

        IEnumerator unfollow()
        {
            // 解除ダイアログ.
            var textDb = ResourceManager.TextDatabase;
            var text = String.Format(textDb.GetCommonText("FriendFollowClearConfirm"), friend.player_name);
            var dialogInfo = new DialogInfo(text);
            EngineSingleton<AppClient>.Instance.OpenDialog(dialogInfo);

            // Waits for the dialog to close. A result of 1 is taken as confirming the unfollow;
            // any other result leaves the follow in place.
            yield return new WaitUntil(() => EngineSingleton<AppClient>.Instance.IsDialogActive == false);

            if (EngineSingleton<AppClient>.Instance.DialogResult == 1)
            {
                var webApi = WebApiManager.StartApiFriendUnfollow(friend.public_id);
                yield return new WaitUntil(() => webApi.IsDone);
                if (webApi.StatusCode != WebApiStatus.OK)
                {
                    // A failed unfollow keeps is_follow true and skips the redraw.
                    yield break;
                }
                friend.is_follow = false;
                setup();
            }
        }

        /// <summary>
        /// Callers such as FriendSearch and FriendRoom poll the window reference for null, which
        /// Unity reports once this object is destroyed.
        /// </summary>
        IEnumerator close()
        {
            anim.Play("OUT");
            // The extra frame lets the animator switch to the OUT state before its normalized time
            // is read. Waiting until that time reaches 1 lets one pass of the animation finish
            // before the window is destroyed.
            yield return null;
            yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// フレンドお部屋画面.
    /// </summary>
    public class FriendRoom : MonoBehaviour
    {
        Mansion3d.MansionRoom room;
        WebApiManager.VisitPlayer visitPlayer;
        WebApiManager.VisitPlayerRoom visitPlayerRoom;
        /// <summary>
        /// Null when the visit gives no reward; CutIn then skips the reward dialog.
        /// </summary>
        RewardInfo visitReward;

        [SerializeField] public GameObject friendProfilePrefab;   // フレンド情報の前.
        [SerializeField] public Transform[] CutinRoots;
        [SerializeField] public TextMeshProUGUI nameText;

        /// <summary>
        /// Two entries made by SetupCutIn: index 0 for the owner, index 1 for the guest.
        /// </summary>
        UICutIn[] uiCutIn;
        /// <summary>
        /// Guards OpenProfileWindow against a second window while one is loading or open.
        /// </summary>
        bool isProfileWindow;

        void Start()
        {

        }

        /// <summary>
        /// 訪問先の部屋とキャラをセットアップ.
        /// </summary>
        /// <param name="room"></param>
        /// <param name="visitPlayer"></param>
        /// <param name="visitPlayerRoom"></param>
        /// <returns></returns>
        public IEnumerator Setup(
            MansionRoom room,
            WebApiManager.VisitPlayer visitPlayer,
            WebApiManager.VisitPlayerRoom visitPlayerRoom,
            RewardInfo visitReward,
            UInt64 guest_id)
        {
            // Stores the visit data that SetupCutIn, CutIn, OpenProfileWindow and Bene read later.
            this.room = room;
            this.visitPlayer = visitPlayer;
            this.visitPlayerRoom = visitPlayerRoom;
            this.visitReward = visitReward;
            nameText.text = visitPlayer.player_name;

            // The character and every furniture item load concurrently, and waiting on each in
            // turn ends when the slowest is done; e.g. three items start four coroutines. An empty
            // item list loads only the character.
            var coLoad = new List<Coroutine>();
            coLoad.Add(StartCoroutine(room.ChangeCharacter(visitPlayerRoom.unit_id, guest_id)));
            for (var i = 0; i < visitPlayerRoom.item_id_list.Length; i++)
            {
                coLoad.Add(StartCoroutine(room.ChangeFurniture(visitPlayerRoom.item_id_list[i], false)));
            }
            foreach (var a in coLoad)
            {
                yield return a;
            }
        }

        /// <summary>
        /// カットインセットアップと部屋に入った時のアニメ..
        /// </summary>
        /// <returns></returns>
        public IEnumerator SetupCutIn()
        {
            // Needs at least two CutinRoots. Both cut-ins load one after the other and stay hidden
            // until CutIn activates them.
            uiCutIn = new UICutIn[2];

            ResourceWrapper res;
            GameObject obj;

            res = ResourceManager.LoadAssetAsync<GameObject>("CutIn_FriendRoom");
            yield return new WaitUntil(() => res.IsDone);
            obj = Instantiate(res.GetAsset<GameObject>(), CutinRoots[0], false);
            uiCutIn[0] = obj.GetComponent<UICutIn>();
            uiCutIn[0].gameObject.SetActive(false);
            // Only the owner cut-in gets the visited player's name.
            uiCutIn[0].SetName(visitPlayer.player_name);

            res = ResourceManager.LoadAssetAsync<GameObject>("CutIn_Right");
            yield return new WaitUntil(() => res.IsDone);
            obj = Instantiate(res.GetAsset<GameObject>(), CutinRoots[1], false);
            uiCutIn[1] = obj.GetComponent<UICutIn>();
            uiCutIn[1].gameObject.SetActive(false);
        }

        /// <summary>
        /// カットイン再生.
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        public IEnumerator CutIn(Mansion3d.MansionRoom room)
        {
            var db = ResourceManager.CharacterDatabase;
            var owner = db.GetUnitData(room.Owner.Id);
            var guest = room.Guest != null ? db.GetUnitData(room.Guest.Id) : null;
            var guestTalk = guest != null ? db.GetCharacterBondsTalk(guest.Id) : null;

            // Each cut-in is handed a check on the other one's IsInCompleted, so the two are
            // linked while they run. A visit without a guest shows the owner's cut-in alone.
            uiCutIn[0].Activate(room.Owner.MainController, visitPlayer.greetings, ECharaMotion.Wait, "Neutral", 0.2f, 0f, () => guest == null || uiCutIn[1].IsInCompleted);
            if (guest != null)
                uiCutIn[1].Activate(room.Guest.MainController, guestTalk, 0.6f, 0f, () => uiCutIn[0].IsInCompleted);
            // The owner motion starts once the owner cut-in reports IsIn. The guest motion is
            // played only when bonds talk data was found, and it uses that talk's animation.
            StartCoroutine(playOwnerAnimIn(room.Owner, ECharaMotion.Wait));
            if (guestTalk != null)
            {
                StartCoroutine(playGuestAnimIn(room.Guest, guestTalk.Anim));
            }
            // Continues only after both cut-ins stop playing. Any reward dialog must then be
            // closed before the FriendRoom animation starts.
            yield return new WaitUntil(() => uiCutIn[0].IsPlaying == false && uiCutIn[1].IsPlaying == false);

            if (visitReward != null)
            {
                yield return GetReward();
            }
            HomeScene.Instance.PlayAnimIn("FriendRoom", false);
        }

        IEnumerator playOwnerAnimIn(Mansion3d.Character chara, ECharaMotion motion)
        {
            yield return new WaitUntil(() => uiCutIn[0].IsIn);
            chara.PlayAnim(motion);
        }
        IEnumerator playGuestAnimIn(Mansion3d.Character chara, ECharaMotion motion)
        {
            yield return new WaitUntil(() => uiCutIn[1].IsIn);
            chara.PlayAnim(motion);
        }

        /// <summary>
        /// フレンドルーム報酬演出.
        /// </summary>
        public IEnumerator GetReward()
        {
            var textDatabase = ResourceManager.TextDatabase;
            var format = textDatabase.GetCommonText("FriendEvent") + textDatabase.GetCommonText("RewardGet");
            var text = HomeScene.Instance.GetRewardText(format, visitReward, !HomeScene.IsWebApi);
            // A one-button dialog; the coroutine ends when the user closes it.
            var dialogInfo = new DialogInfo(text, (int)DialogInfo.DialogType.OneButton);
            EngineSingleton<AppClient>.Instance.OpenDialog(dialogInfo);
            yield return new WaitUntil(() => EngineSingleton<AppClient>.Instance.IsDialogActive == false);
        }

        /// <summary>
        /// フレンドプロフィールを開く.
        /// </summary>
        public IEnumerator OpenProfileWindow()
        {
            // Returning early on a second call means repeated taps open only one window.
            if (isProfileWindow) { yield break; }
            isProfileWindow = true;
            HomeScene.PlaySound(SoundId.SE_0010_OK, false);

            WebApiManager.VisitPlayer friend = null;

            // フレンドルーム情報取得.
            var webApi = WebApiManager.StartApiFriendSearch(visitPlayer.public_id);
            yield return new WaitUntil(() => webApi.IsDone);
            if (webApi.StatusCode != WebApiStatus.OK)
            {
            }
            else
            {
                var res = webApi.ResponseData;
                friend = res.search_player;
            }
            if (friend != null)
            {
                // The window is parented under this room and opened with the room as caller, so it
                // shows no follower badge and only the search button for following.
                var obj = Instantiate(friendProfilePrefab, transform, false);
                var friendProfileWindow = obj.GetComponent<FriendProfileWindow>();
                friendProfileWindow.Open(this, friend);
                // Waits until the window destroys itself on close.
                yield return new WaitUntil(() => friendProfileWindow == null);
            }
            // Cleared whether or not the lookup succeeded, so a failed lookup can be retried.
            isProfileWindow = false;

        }

		public IEnumerator Bene()
		{
			// Sends the bene request for the visited player and finishes once it completes,
			// whatever status it returns.
			var webApi = WebApiManager.StartApiFriendBene(visitPlayer.public_id);
			yield return new WaitUntil(() => webApi.IsDone);
			if (webApi.StatusCode != WebApiStatus.OK)
			{
			}
		}

    }
}
