/*
 * Shows a single challenge row. Setup fills in the description, the category label, the remaining
 * time, the reward icon and count, and either a progress gauge or the clear marker, then plays the
 * "Clear" or "Normal" animation. Setup must run before the first Update, because Update reads
 * challengeInfo and textDb. After that, Update refreshes the time text each frame, but only for
 * event challenges. Pressing the receive button on a cleared challenge starts the owning window's
 * ReceiveChallenge coroutine, which makes the actual request.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UI.Home {
    /// <summary>チャレンジ（１品）.</summary>
    public class ChallengeBanner : MonoBehaviour {
        /// <summary>チャレンジ表示領域.</summary>
        public TextMeshProUGUI descText;
        /// <summary>種別.</summary>
        public TextMeshProUGUI typeText;
        /// <summary>残り時間.</summary>
        public TextMeshProUGUI timeText;
        /// <summary>アイテム枚数.</summary>
        public TextMeshProUGUI itemText;
        /// <summary>クリアテキスト</summary>
        public TextMeshProUGUI clearText;
        /// <summary>進捗テキスト</summary>
        public TextMeshProUGUI progressText;
        /// <summary>プログレスバー</summary>
        public CommonGauge progressBar;
        /// <summary>アイテムアイコン.</summary>
        public Image itemIcon;
        /// <summary>受け取りボタン.</summary>
        public Button recvButton;
        /// <summary>演出加減用.</summary>
        public Animator anim;

        /// <summary>ウインドウ.</summary>
        private ChallengeWindow challengeWindow;
        /// <summary>チャレンジ情報.</summary>
        private ChallengeInfo challengeInfo;
        /// <summary>テキストデータベース.</summary>
        private TextDatabase textDb;

        /// <summary>残り日数.</summary>
        private int remainDays;
        /// <summary>残り時間.</summary>
        private int remainHours; 
        /// <summary>残り分.</summary>
        private int remainMinutes;
        /// <summary>残り秒.</summary>
        private int remainSeconds;

        /// <summary>受け取り済みの有無取得.</summary>
        public bool IsReceived { get { return challengeInfo.progress.received; } }

        /// <summary>Start.</summary>
        private void Start() {

        }

        /// <summary>初期化.</summary>
        /// <param name="challengeWindow">ウインドウ.</param>
        /// <param name="info">情報.</param>
        public void Setup(ChallengeWindow challengeWindow, ChallengeInfo info) {
            this.challengeWindow = challengeWindow;
            this.challengeInfo = info;
            // -1 never equals a positive day, hour or minute count, so the first updateTimeText
            // call always writes the text.
            remainDays = remainHours = remainMinutes = remainSeconds = -1;
            textDb = ResourceManager.TextDatabase;

            // 説明.
            descText.text = info.Desc;
            // UI側の時刻計算を行わないためAppClientの値を取得.
            // チャレンジの種類.
            switch (info.Category) {
            case ChallengeCategory.Event:
                typeText.text = textDb.GetCommonText("ChallengeTypeEvent");
                // For events, the remaining time is EndTime minus the client clock. Update
                // recomputes it every frame.
                updateTimeText(info.EndTime - AppClient.CurrentDateTime);
                break;
            case ChallengeCategory.Daily:
                typeText.text = textDb.GetCommonText("ChallengeTypeDaily");
                // Daily challenges end at the next midnight of the client clock. For example, at
                // 18:30 this gives 5h30m, which updateTimeText shows as 5 hours. Update does not
                // refresh this value.
                updateTimeText(AppClient.CurrentDateTime.Date.Add(new System.TimeSpan(24, 0, 0)) - AppClient.CurrentDateTime);
                break;
            case ChallengeCategory.Permanent:
                typeText.text = textDb.GetCommonText("ChallengeTypePermanent");
                // Hiding the parent of timeText also stops Update, because Update checks that
                // parent's activeSelf before recomputing.
                timeText.transform.parent.gameObject.SetActive(false);
                break;
            default:
                typeText.text = string.Empty;
                timeText.transform.parent.gameObject.SetActive(false);
                break;
            }

            // 報酬.
            RewardInfo rewardInfo = ResourceManager.RewardDatabase.GetManagementReward(info.RewardId[0]);
            // アイコン.
            HomeScene.Instance.SetRewardIcon(itemIcon, rewardInfo, null);
            // 報酬数.
            itemText.text = string.Format(textDb.GetCommonText("ChallenegRewardCount"), rewardInfo.Num);
            
            // クリアしている場合.
            clearText.gameObject.SetActive(info.progress.clear);
            // クリアしていなければ進捗状況.
            progressText.gameObject.SetActive(!info.progress.clear);
            // Progress only matters while the challenge is uncleared. A cleared challenge shows
            // clearText instead.
            if (!info.progress.clear) {
                // テキスト.
                progressText.text = info.progress.param[0] + "/" + info.Param[0];
                // Float division keeps the fraction. For example, 7 done of a goal of 5 gives 1.4,
                // which the next check clamps to 1 so the gauge never overfills.
                float progressRate = (float)info.progress.param[0] / (float)info.Param[0];
                // １を超えていたら.
                if (1f < progressRate) {
                    progressRate = 1f;
                }
                // ゲージ.
                progressBar.SetGaugeRate(progressRate);
            }

            // クリアしていればアニメ開始.
            if (info.progress.clear) {
                // ボタンを有効に.
                recvButton.onClick.AddListener(() => { this.onClicked(info); });
                // 演出開始
                anim.Play("Clear");
            } else {
                // ボタンを無効に.
                recvButton.enabled = false;
                // 演出開始
                anim.Play("Normal");
            }
        }

        /// <summary>再描画.</summary>
        private void Update() {
            // 残り時間表示中.
            if (timeText.transform.parent.gameObject.activeSelf) {
                // Only event challenges tick down live. Daily text stays as Setup computed it.
                switch (challengeInfo.Category) {
                    case ChallengeCategory.Event:
                        updateTimeText(challengeInfo.EndTime - AppClient.CurrentDateTime);
                        break;
                }
            }
        }

        /// <summary>残り時間.</summary>
        /// <param name="remain">時間.</param>
        private void updateTimeText(System.TimeSpan remain) {
            // 日を跨いでいる.
            if (0 < remain.Days) {
                // Each branch rewrites the text only when its own unit changes, so the string is
                // not formatted every frame. For example, going from 1 day to 23 hours falls into
                // the hours branch, where the cached -1 differs from 23, so the text is written.
                if (remainDays != remain.Days) {
                    remainDays = remain.Days;
                    timeText.text = string.Format(textDb.GetCommonText("ChallengeRemainDays"), remainDays);
                }
            } else if (0 < remain.Hours) {
                if (remainHours != remain.Hours) {
                    remainHours = remain.Hours;
                    timeText.text = string.Format(textDb.GetCommonText("ChallengeRemainHours"), remainHours);
                }
            } else if (0 < remain.Minutes) {
                if (remainMinutes != remain.Minutes) {
                    remainMinutes = remain.Minutes;
                    timeText.text = string.Format(textDb.GetCommonText("ChallengeRemainMinutes"), remainMinutes);
                }
            } else {
                // Under one minute, or once the end time has passed and the span is negative, this
                // shows 0 minutes. This branch writes on every call.
                timeText.text = string.Format(textDb.GetCommonText("ChallengeRemainMinutes"), 0);
            }
        }

        /// <summary>ボタンが押下されたとき.</summary>
        /// <param name="info">チャレンジ情報.</param>
        private void onClicked(ChallengeInfo info) {
            // 押せるとき.
            if (info.progress.clear) {
                // リクエスト送信.
                StartCoroutine(challengeWindow.ReceiveChallenge(info));
            }
        }
    }
}
