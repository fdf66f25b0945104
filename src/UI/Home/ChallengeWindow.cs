/*
 * Runs a three-tab challenge window (daily, overall, event). Start wires the tab buttons, hides
 * the badges, and activates the default tab. It then fetches the challenge list from the server,
 * loads it into ChallengeDatabase, caches each tab's challenges, and sets IsReady. Open waits for
 * IsReady before building the current tab's banners. A badge is lit for each tab that has
 * challenges cleared but not yet received. ReceiveChallenge, started by a banner, requests the
 * reward, shows a dialog, marks the challenge received and rebuilds the list. Close plays the out
 * animation and then destroys the window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UI.Home {
    /// <summary>チャレンジウインドウ.</summary>
    public class ChallengeWindow : MonoBehaviour {

        // 定数.
        /// <summary>デフォルトのタブ.</summary>
        private const int DEFAULT_TAB = 0;
        /// <summary>ダイアログ表示Z座標相対値.</summary>
        private const float DIALOG_OZ = -20f;

        /// <summary>目的コンテナ.</summary>
        public Transform contentRoot;
        /// <summary>目的.</summary>
        public GameObject bannerObj;
        /// <summary>目的アイコン.</summary>
        public Sprite[] bannerIcons;
        /// <summary>ボタン.</summary>
        public Button[] buttons;
        /// <summary>タブアニメ.</summary>
        public Animator[] tabAnim;
        /// <summary>リードマーク.</summary>
        public GameObject[] badges;

        /// <summary>ウインドウアニメ.</summary>
        public Animator[] anim;
        /// <summary>空白テキスト.</summary>
        public TextMeshProUGUI emptyText;

        /// <summary>アニメ名.</summary>
        private static string[] animNames = new string[] { "daily", "overall", "event" };
        /// <summary>空白時テキストラベル.</summary>
        private static string[] textLabels = new string[] {
            "ChallengeDailyEmpty",
            "ChallengeAllEmpty",
            "ChallengeEventEmpty",
        };

        /// <summary>バナー.</summary>
        private ChallengeBanner[][] banners;
        /// <summary>チャレンジ.</summary>
        private ChallengeInfo[][] challenges;

        /// <summary>準備完了.</summary>
        public bool IsReady { get; private set; }
        /// <summary>リクエスト中.</summary>
        public bool IsBusy { get; private set; }

        /// <summary>現在のタブ.</summary>
        private int current;

        /// <summary>Start.</summary>
        private IEnumerator Start() {
            // タブボタン.
            for (int i = 0, n = buttons.Length; i < n; i++) {
                // Copying the loop variable gives each closure its own index. onClicked casts that
                // index to ButtonType and, for the tab buttons, uses it to index banners and
                // challenges, so the order of the buttons array decides both.
                int id = i;
                buttons[i].onClick.AddListener(() => { onClicked(id); });
            }

            // バッジ.
            for (int i = 0, n = badges.Length; i < n; i++) {
                badges[i].SetActive(false);
            }

            // タブ.
            activateTab(DEFAULT_TAB);

            // WEB通信で更新情報取得.
            WebApiManager.ApiChallengeList webApi = WebApiManager.StartApiChallengeList();
            yield return new WaitUntil(() => webApi.IsDone);
            if (webApi.StatusCode != WebApiStatus.OK) {
                // On a failed request, Start stops before setting IsReady, so Open's wait on
                // IsReady does not complete.
                yield break;
            }
            // レスポンス.
            WebApiManager.ApiChallengeList.Response responseChallengeList = webApi.ResponseData;
            // The database must be filled before SetupChallengeList reads from it.
            ResourceManager.ChallengeDatabase.SetupChallenge(responseChallengeList.m_challenge);
            ResourceManager.ChallengeDatabase.SetupEvent(responseChallengeList.m_challenge_event);
            // 初期化.
            banners = new ChallengeBanner[3][];
            // チャレンジセットアップ.
            SetupChallengeList();

            // 完了.
            IsReady = true;
        }

        /// <summary>リソース解放.</summary>
        private void OnDestroy() {

        }

        /// <summary>開く.</summary>
        public IEnumerator Open() {
            // オープンSE.
            HomeScene.PlaySound(SoundId.SE_0050_Open);

            // アニメ開始.
            anim[0].Play("IN");
            // データ受信待ち.
            yield return new WaitUntil(() => IsReady);

            // Every Open starts on the default tab, whichever tab was shown before.
            current = DEFAULT_TAB;
            // 描画リセット.
            ResetList(true);
            // アクティブに.
            activateTab(current);

            // The challenge tutorial opens whenever CheckChallenge returns false.
            if (!AppClient.SpotTutorial.CheckChallenge()) {
                AppClient.SpotTutorial.OpenChallenge(this.transform);
            }
        }

        /// <summary>チャレンジセットアップ.</summary>
        public void SetupChallengeList() {
            // チャレンジ用のデータベース.
            ChallengeDatabase db = ResourceManager.ChallengeDatabase;
            
            // 初期化.
            if(challenges == null) {
                // The outer array is allocated once. Each call replaces its three rows, indexed by
                // TabType.
                challenges = new ChallengeInfo[3][];
            }
            challenges[(int)TabType.DAILY] = db.GetDailyChallenges(true);
            challenges[(int)TabType.OVERALL] = db.GetPermanentChallenges();
            challenges[(int)TabType.EVENT] = db.GetEventChallenges(true);
        }

        /// <summary>再描画.</summary>
        public void ResetList(bool build = false) {
            // バッジ状態.
            badges[0].SetActive(getClearedCount(challenges[0]) > 0);
            // Badges are computed for all three tabs, not just the visible one.
            badges[1].SetActive(getClearedCount(challenges[1]) > 0);
            badges[2].SetActive(getClearedCount(challenges[2]) > 0);

            // 一通り構築するとき.
            if (build) {
                // A full rebuild covers only the current tab. Other tabs rebuild from challenges
                // when their button is pressed.
                banners[current] = setupBanner(challenges[current]);
                // テキスト制御.
                activateText(current);
            }
            // 一部を再構築する時.
            else {
                // The partial path only removes banners whose challenge is received; it creates
                // none. Destroy takes effect at the end of the frame, so childCount and the child
                // indices stay stable during this loop.
                for(int i = 0, n = contentRoot.childCount; i < n; i++) {
                    GameObject obj = contentRoot.GetChild(i).gameObject;
                    ChallengeBanner banner = obj.GetComponent<ChallengeBanner>();
                    // 受け取り済みなら消す.
                    if(banner.IsReceived) {
                        Destroy(obj);
                    }
                }
            }
        }

        /// <summary>バナー設定.</summary>
        /// <param name="info">情報.</param>
        private ChallengeBanner[] setupBanner(ChallengeInfo[] info) {
            // 一度消す.
            for (int i = 0, n = contentRoot.childCount; i < n; i++) {
                GameObject obj = contentRoot.GetChild(i).gameObject;
                // Old children stay in the hierarchy until the end of the frame, alongside the new
                // instances created below.
                Destroy(obj);
            }

            // 保有リスト.
            List<ChallengeBanner> list = new List<ChallengeBanner>();
            // インスタンス生成.
            for (int i = 0, n = info.Length; i < n; i++) {
                // 受け取っていなければ生成.
                if(!info[i].progress.received) {
                    GameObject obj = Instantiate(bannerObj, contentRoot, false);
                    ChallengeBanner banner = obj.GetComponent<ChallengeBanner>();
                    // A banner that lacks the component is still added as null, so the list length
                    // always equals the number of unreceived challenges. activateText uses that
                    // length to decide whether to show the empty text.
                    if(banner != null) {
                        banner.Setup(this, info[i]);
                    }
                    // バナー情報.
                    list.Add(banner);
                }
            }
            return list.ToArray();
        }

        /// <summary>クリアした数算出.</summary>
        private int getClearedCount(ChallengeInfo[] info) {
            // Counts rewards waiting to be collected. For example, three cleared challenges with
            // one already received gives 2, which lights the badge.
            int count = 0;
            for (int i = 0, n = info.Length; i < n; i++) {
                // クリア済みで未受け取りなら追加.
                if(info[i].progress.clear && !info[i].progress.received) {
                    count += 1;
                }
            }
            return count;
        }

        /// <summary>閉じる.</summary>
        public IEnumerator Close() {
            // クローズSE.
            HomeScene.PlaySound(SoundId.SE_0060_Close);

            anim[0].Play("OUT");
            // アニメ終了待ち.
            while (true) {
                yield return null;
                AnimatorStateInfo state = anim[0].GetCurrentAnimatorStateInfo(0);
                // The first check happens one frame after Play. The loop exits once the "OUT"
                // state has run through one full length.
                if(1.0f <= state.normalizedTime) {
                    break;
                }
            }

            // リソース開放.
            Destroy(gameObject);
        }

        /// <summary>タブの切り替え.</summary>
        /// <param name="idx">インデックス.</param>
        private void activateTab(int idx) {
            current = idx;
            for(int i = 0; i < tabAnim.Length; i++) {
                // tabAnim is indexed by tab, so its order must match the buttons array.
                tabAnim[i].Play((i == idx) ? "ON" : "OFF");
            }
            // テキスト制御.
            activateText(idx);
        }

        /// <summary>テキストの表示.</summary>
        /// <param name="idx">インデックス.</param>
        private void activateText(int idx) {
            // アニメ.
            anim[1].Play(animNames[current]);

            // 表示.
            if(banners != null) {
                // A tab with no unreceived challenges shows that tab's empty-state label from
                // textLabels.
                if(banners[idx] != null && 0 < banners[idx].Length) {
                    emptyText.gameObject.SetActive(false);
                } else {
                    emptyText.gameObject.SetActive(true);
                    emptyText.text = ResourceManager.TextDatabase.GetCommonText(textLabels[idx]);
                }
            } else {
                // banners is null only before Start finishes loading.
                emptyText.gameObject.SetActive(false);
            }
        }

        /// <summary>ボタンが押下されたとき.</summary>
        /// <param name="id">識別.</param>
        private void onClicked(int id) {
            switch ((ButtonType)id) {
            case ButtonType.DAILY:
            case ButtonType.OVERALL:
            case ButtonType.EVENT:
                // 決定SE.
                HomeScene.PlaySound(SoundId.SE_0010_OK);

                // Switching tabs rebuilds from the cached challenges without a new server request.
                banners[id] = setupBanner(challenges[id]);
                // アクティブに.
                activateTab(id);
                break;
            case ButtonType.CLOSE:
                // キャンセルSE.
                HomeScene.PlaySound(SoundId.SE_0030_Cancel);

                // ウインドウを閉じる.
                HomeScene.Instance.CloseChallenge();
                break;
            case ButtonType.HELP:
                {
                    // 決定SE.
                    HomeScene.PlaySound(SoundId.SE_0010_OK);
                    // Help reopens the same tutorial that Open shows on first use.
                    AppClient.SpotTutorial.OpenChallenge(this.transform);
                }
                break;
            default:
                break;
            }
        }

        /// <summary>チャレンジ報酬受け取りリクエスト.</summary>
        public IEnumerator ReceiveChallenge(ChallengeInfo info) {
            // リクエスト中なら抜ける.
            if (IsBusy) {
                // IsBusy is shared by all banners, so only one receive request runs at a time.
                yield break;
            }
            IsBusy = true;

            // 受け取り完了SE.
            HomeScene.PlaySound(SoundId.SE_0160_ReceivePresent);
            // WEB通信で更新情報取得.
            WebApiManager.ApiChallengeGet webApi = WebApiManager.StartApiChallengeGet(info);
            // The receive sound plays before the request result is known.
            yield return new WaitUntil(() => webApi.IsDone);
            if (webApi.StatusCode != WebApiStatus.OK) {
                // リクエスト解除.
                IsBusy = false;
                // On failure, info stays unreceived and the guard is cleared so the player can
                // press again.
                yield break;
            }
            // レスポンス.
            WebApiManager.ApiChallengeGet.Response responseChallengeGet = webApi.ResponseData;

            // ダイアログ.
            string desc = ResourceManager.TextDatabase.GetCommonText("ChallenegRewardSuccess");
            DialogInfo dialogInfo = new DialogInfo(desc, DialogInfo.ButtonPattern.OK);
            // The dialog is placed at DIALOG_OZ, relative to the window.
            AppClient.Instance.OpenDialog(dialogInfo, DIALOG_OZ);

            // ダイアログが閉じるまで待つ.
            yield return new WaitUntil(() => { return !AppClient.Instance.IsDialogActive; });

            // 受け取り済み.
            info.progress.received = true;

            // データ再構築.
            SetupChallengeList();
            // 描画リセット.
            ResetList(true);

            // リクエスト解除.
            IsBusy = false;
        }
    }
}
