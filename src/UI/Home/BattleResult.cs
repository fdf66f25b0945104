/*
 * Runs the post-battle result page: a title built from the current story card, its position in its
 * group, the mission number and the enemy level, a win or lose banner, animated count-ups of
 * score, coins and shopping points, and then the story card and mission progress. Start takes the
 * coin and point gains back out of the player data and pushes those lowered totals to the header.
 * playerResult then adds each gain back as its counter runs. missionResult works out the next card
 * and mission, and clearMission shows them in a StoryCardWindow. IsReady turns true only after all
 * of this, and until then OnClicked ignores input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace UI.Home
{
    // バトル結果
    public class BattleResult : PageBase
    {
        public Transform root;
        public Transform missionRoot;
        public GameObject winObj;
        public GameObject loseObj;
        public TextMeshProUGUI missionText;
        public TextMeshProUGUI missionProgress;
        public TextMeshProUGUI titleText;
        public Text scoreText;
        public Text coinGainText;
        public Text poinGainTex;
        public Transform coinUp;
        public Transform pointUp;
        public TextMeshProUGUI[] coinUpText;
        public TextMeshProUGUI[] pointUpText;

        private PlayerData playerData;
        private BattleResultData battleResult;
        private EnemyData enemyData;
        private bool isVictory;
        /// <summary>
        /// For score, coinGain and pointGain, index 0 is the value a count-up starts from and index
        /// 1 is its target. Start sets index 0 to zero, so a count-up runs only when the battle's
        /// value is positive.
        /// </summary>
        private float[] score;
        private float[] coinGain;
        private float[] pointGain;
        private bool levelUp;
        /// <summary>
        /// Count-up helpers in the fixed order score, coins, points; playerResult reaches them by
        /// index 0, 1 and 2.
        /// </summary>
        private UIDigits[] digits;
        /// <summary>
        /// Set by updateMissions when CheckCurrentMission reports a clear. It makes Start show the
        /// cleared text, and missionResult puts this card first in the list it displays.
        /// </summary>
        private StoryCardInfo missionCleared;
        /// <summary>
        /// Read from the server progress before updateMissions runs, so it reflects whether the
        /// enemy was already beaten before this battle.
        /// </summary>
        private bool enemyCleared;
        private UITutorial tutorial;

        private IEnumerator Start()
        {
            tutorial = HomeScene.Instance.Tutorial;
            playerData = ResourceManager.PlayerData;
            battleResult = playerData.LastBattleResult;

            // ストーリーカードと進行中のミッションを取得
            var card = ResourceManager.StoryCardDatabase.GetCurrentCard();
            var mission = ResourceManager.StoryCardDatabase.GetCurrentMission();

            // バトル相手の情報を取得
            var enemyId = playerData.EnemyID;
            var enemyLevel = playerData.EnemyLevel;
            enemyData = ResourceManager.CharacterDatabase.GetEnemyData(enemyId);

            // タイトルを更新
            var fmt = ResourceManager.TextDatabase.GetCommonText("ResultTitleFormat");
            var groupCards = ResourceManager.StoryCardDatabase.GetCardAllByGroupId(card.GroupId, null);
            // Zero-based position of the current card within its group; the title shows it
            // one-based, so the third card in the group gives idx 2 and displays 3.
            var idx = System.Array.FindIndex(groupCards, c => c.Id == card.Id);
            // Format arguments are {0} card text, {1} card position in the group, {2} one-based
            // mission index, {3} enemy level.
            titleText.text = string.Format(fmt, card.Text, idx + 1, card.progress.mission_idx + 1, enemyLevel);

            // 結果データがある。
            if (battleResult != null)
            {
                // ゲーム結果を表示
                isVictory = battleResult.IsVictory;
                winObj.SetActive(isVictory);
                loseObj.SetActive(!isVictory);

                // プレイヤーの初期パラメータ(結果前)を設定　プレーヤの獲得情報をプレイヤーデータに反映
                score = new float[2] { 0, battleResult.Score };
                coinGain = new float[2] { 0, battleResult.CoinGain };
                // Takes the gain out again so that the AddCoins in playerResult restores the total
                // while the counter animates. For example, with 1500 coins and a gain of 200, the
                // header is set to 1300, and playerResult brings it back to 1500.
                playerData.AddCoins(-(int)coinGain[1]);     // 差し引く
                // The header may still be inactive here, so a coroutine applies the value once it
                // becomes active.
                StartCoroutine(resetHeaderCoins(playerData.Coins));   // 画面が表示中になるまで待って値を設定する
                pointGain = new float[2] { 0, battleResult.PointGain };
                playerData.AddShoppingPoint(-(int)pointGain[1]);    // 差し引く
                StartCoroutine(resetHeaderPoints(playerData.ShoppingPoint));  // 画面が表示中になるまで待って値を設定する

                levelUp = false;
            }
            else
            {
                winObj.SetActive(false);
                loseObj.SetActive(true);
                // With no result data the page shows a loss and every value is zero, so
                // playerResult skips all count-ups.
                score = new float[3];
                coinGain = new float[2];
                pointGain = new float[2];
                levelUp = false;
            }

            // アニメーション設定
            digits = new UIDigits[]
            {
                new UIDigits(scoreText, score[0], "N0"),
                new UIDigits(coinGainText, coinGain[0], "N0"),
                new UIDigits(poinGainTex, pointGain[0], "N0"),
            };

            // エネミー撃破情報から未クリアを設定
            var progress = AppClient.GetMissionProgress(card.Id, card.MissionIds[card.progress.mission_idx].Id);
            enemyCleared = (progress != null && progress.EnemyClear);

            // Must run before the progress text is chosen, because it may set missionCleared.
            updateMissions(battleResult);
            missionText.text = mission.Desc;
            if (mission.progress.mission_clear || missionCleared != null)
            {
                missionProgress.text = ResourceManager.TextDatabase.GetCommonText("MissionProgressCleared");
            }
            else
            {
                missionProgress.text = mission.ProgressText;
            }

            // Waits for the screen fade to finish so that the count-ups and effects are visible.
            yield return new WaitUntil(() => UIManager.FadeController.CurrentState == FadeController.EState.None);
            yield return new WaitForSeconds(0.1f);

            // リザルト表示
            yield return playerResult();
            yield return missionResult();
            HomeScene.Instance.PlayAnimIn("Result", false);

            // チュートリアル
            if (tutorial != null)
            {
                yield return new WaitForSeconds(0.5f);
                // In the tutorial, the page waits for this popup to close before highlighting the
                // Next button; OnClicked switches that highlight off.
                yield return tutorial.PopupAndWait(400110);
                tutorial.ActivateFxNextButton(true);
            }

            // Opens OnClicked to input only after all result coroutines, including the tutorial
            // popup, have finished.
            IsReady = true;
        }

        // ヘッダーの コイン を、表示中になるまで待ってから値を再設定する
        private IEnumerator resetHeaderCoins(int val)
        {
            // Polls each frame until the header coin object is active, then sets its value
            // directly.
            yield return new WaitUntil(() => HomeScene.Instance.UIHeaderCoin.gameObject.activeSelf);
            HomeScene.Instance.UIHeaderCoin.SetDirect(val);
        }

        // ヘッダーの ポイント を、表示中になるまで待ってから値を再設定する
        private IEnumerator resetHeaderPoints(int val)
        {
            // Same as the coin version, but for the point header.
            yield return new WaitUntil(() => HomeScene.Instance.UIHeaderPoint.gameObject.activeSelf);
            HomeScene.Instance.UIHeaderPoint.SetDirect(val);
        }

        // 進行中ミッションを更新する
        private void updateMissions(BattleResultData battleResult)
        {
            // ミッションを更新する
            var card = ResourceManager.StoryCardDatabase.GetCurrentCard();
            // Refreshes the current mission before the clear check reads it.
            ResourceManager.StoryCardDatabase.UpdateCurrentMission(card);

            if (card != null)
            {
                // A positive result means a mission was cleared and is recorded in missionCleared.
                // Zero calls UpdateMission with false. A negative result changes nothing.
                var clearMissioIdx = ResourceManager.StoryCardDatabase.CheckCurrentMission(card);
                if (clearMissioIdx > 0)
                {
                    // ミッションクリアがあった。
                    missionCleared = card;
                    // Marks the clear locally so that Start shows the cleared progress text.
                    card.progress.mission_clear = true;
                }
                else if (clearMissioIdx == 0)
                {
                    ResourceManager.StoryCardDatabase.UpdateMission(card, false);
                }
            }
        }

        // プレイヤー結果表示
        private IEnumerator playerResult()
        {
            // スコアの表示
            if (score[1] > score[0])
            {
                // The count-up sound loops and is stopped once SetValue's coroutine ends.
                var sid = HomeScene.PlaySound(SoundId.SE_0120_CountUp_1, true);
                yield return digits[0].SetValue(score[1]);
                HomeScene.StopLoopSound(sid);
            }

            // 獲得コインのカウントアップ
            if (coinGain[1] > coinGain[0])
            {
                var sid = HomeScene.PlaySound(SoundId.SE_0120_CountUp_1, true);
                // Restores the coins subtracted in Start at the moment the counter starts.
                playerData.AddCoins((int)coinGain[1]);  // コインを増やす
                yield return digits[1].SetValue(coinGain[1]);
                HomeScene.StopLoopSound(sid);
            }
            else if (coinGain[1] > 0)
            {
                playerData.AddCoins((int)coinGain[1]);  // コインを増やす
            }

            // コイン増加のエフェクト
            if (isVictory)
            {
                // ラッシュ
                coinUpText[1].text = battleResult.RushCoin.ToString();
                // マンション
                coinUpText[3].text = ResourceManager.MansionDatabase
                    .GetMansionExpDataByLevel(AppClient.GetMansionLevel()).Coin + "%";
                // ブースト
                if (playerData.BoostStat2 > 0)
                {
                    coinUpText[5].text = "x" + ResourceManager.GlobalDatabase.GetGlobalSettings().fCoinBoost;
                }
                else
                {
                    coinUpText[4].gameObject.SetActive(false);
                    coinUpText[5].gameObject.SetActive(false);
                }
            }
            else
            {
                // On a loss every bonus text is hidden, but the coinUp panel is still shown.
                for (var i = 0; i < coinUpText.Length; i++) { coinUpText[i].gameObject.SetActive(false); }
            }
            coinUp.gameObject.SetActive(true);
            // Waits one frame so the Animator enters its state before its normalized time is read.
            yield return null;

            // Moves on to points once the coin effect is halfway through its first layer state.
            yield return new WaitUntil(() => (coinUp.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f));

            // 獲得ポイントのカウントアップ
            if (pointGain[1] > pointGain[0])
            {
                var sid = HomeScene.PlaySound(SoundId.SE_0120_CountUp_1, true);
                // Restores the points subtracted in Start as the counter starts.
                playerData.AddShoppingPoint((int)pointGain[1]);  // ポイントを増やす
                yield return digits[2].SetValue(pointGain[1]);
                HomeScene.StopLoopSound(sid);
            }
            else if (pointGain[1] > 0)
            {
                playerData.AddShoppingPoint((int)pointGain[1]);  // ポイントを増やす
            }

            // ポイント増加表示
            if (isVictory)
            {
                // The point bonus multiplier comes from the global settings and is shown only on a
                // win.
                pointUpText[1].text = "x" + ResourceManager.GlobalDatabase.GetGlobalSettings().fPointBonus;
            }
            else
            {
                for (var i = 0; i < pointUpText.Length; i++) { pointUpText[i].gameObject.SetActive(false); }
            }
            pointUp.gameObject.SetActive(true);
            yield return null;

            // Like the coin effect, the method ends once the point effect is halfway through.
            yield return new WaitUntil(() => (pointUp.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.5f));
        }

        // クリア表示
        private IEnumerator missionResult()
        {
            // 余韻
            yield return new WaitForSeconds(0.5f);

            var card = ResourceManager.StoryCardDatabase.GetCurrentCard();
            var mission = ResourceManager.StoryCardDatabase.GetCurrentMission(card);
            // nextCard holds a story card id in index 0 and a mission id in index 1. It starts as
            // the client's current values, and both set to 0 marks the end of the story.
            var nextCard = new int[]
            {
                AppClient.GetCurrentStoryCardId(),
                AppClient.GetCurrentStoryCardMissionId()
            };

            if (isVictory)
            {
                // バトル終了処理(ミッション進行APIの結果内容により状態を更新する。)
                var puzzleResult = WebApiManager.GetPuzzleResultResponse();
                // Next-card data from the server response takes priority over the local
                // calculation.
                if (puzzleResult != null && puzzleResult.u_story_card_set != null)
                {
                    nextCard[0] = puzzleResult.u_story_card_set.story_card_id;
                    nextCard[1] = puzzleResult.u_story_card_set.mission_id;
                }
                else if (card.progress.mission_idx == card.progress.mission_unlock_count - 1)
                {
                    // ミッション全クリアまたはミッション不足
                    if (card.progress.mission_unlock_count < card.GetMissionCount())
                    {
                        // 現在のカードのミッション終了
                        nextCard[1] = card.MissionIds[card.progress.mission_idx + 1].Id;
                    }
                    else
                    {
                        // カードクリア
                        var now = AppClient.CurrentUnixSeconds;
                        // Looks for a follow-up card whose PrevId is this card and that is not
                        // fully cleared and is open at the current time. If several cards match,
                        // the last one enumerated wins.
                        foreach (var c in ResourceManager.StoryCardDatabase.GetCardAll())
                        {
                            if (c == card) { continue; }
                            if (c.progress.mission_clear_count >= c.GetMissionCount()) { continue; }
                            if (c.StartTime > now || c.EndTime < now) { continue; }
                            if (c.PrevId == card.Id)
                            {
                                nextCard[0] = c.Id;
                                nextCard[1] = c.MissionIds[0].Id;
                            }
                        }
                        // nextCard[0] still equals card.Id here only when no follow-up card was
                        // found.
                        if (nextCard[0] == card.Id)
                        {
                            // 次のカードがない
                            if (card.progress.mission_idx == card.GetMissionCount() - 1 && !mission.progress.enemy_clear && isVictory)
                            {
                                // ミッションの最後まで来ていて、エネミー撃破でない戦闘で、買ったときは終端
                                nextCard[0] = 0;
                                // Zeroed ids make missionResult call SetCurrentStoryCard(0, 0) at
                                // its end.
                                nextCard[1] = 0;
                            }
                        }
                    }
                }
            }

            // クリア進行に仮セット(予定データ) ※APIのextraでゲームサーバ側から返される。
            if (isVictory) { mission.progress.enemy_clear = true; }

            // 表示データを作る
            var cardList = new List<StoryCardInfo>();
            if (missionCleared != null)
            {
                cardList.Add(missionCleared);
            }
            else if (isVictory && !enemyCleared)
            {
                // On a win, the current card is shown only if its enemy was not already cleared
                // before this battle.
                cardList.Add(card);
            }
            if (nextCard[0] > 0 && nextCard[0] != AppClient.GetCurrentStoryCardId())
            {
                cardList.Add(ResourceManager.StoryCardDatabase.GetCardById(nextCard[0]));
            }
            // If nothing was added yet but the mission id is changing, one card is still shown so
            // that the change is visible.
            if (cardList.Count == 0 && card.MissionIds[card.progress.mission_idx].Id != nextCard[1])
            {
                if (nextCard[0] > 0)
                {
                    // クリアと別の次のカードがあればそのカードを表示
                    cardList.Add(ResourceManager.StoryCardDatabase.GetCardById(nextCard[0]));
                }
                else
                {
                    // 同じカード
                    cardList.Add(card);
                }
            }

            if (cardList.Count > 0)
            {
                // The page's flow waits until the StoryCardWindow finishes its ClearMission
                // sequence.
                yield return clearMission(cardList.ToArray(), nextCard);
            }

            // ゲームサーバー側でここに入るとストーリーが完了になって行けるところがなくなっているので
            if (nextCard[0] == 0 && nextCard[1] == 0) { AppClient.SetCurrentStoryCard(nextCard[0], nextCard[1]); }
        }

        private IEnumerator clearMission(StoryCardInfo[] cards, int[] nextCard)
        {
            // Loads the window prefab asynchronously, polling until it is done, then creates it
            // under this page.
            var res = ResourceManager.LoadAssetAsync<GameObject>("StoryCardWindow");
            yield return new WaitUntil(() => res.IsDone);

            var obj = Instantiate(res.GetAsset<GameObject>(), transform, false);
            StoryCardWindow storyCardWindow = obj.GetComponent<StoryCardWindow>();
            yield return storyCardWindow.ClearMission(cards, isVictory, nextCard);
        }


        public override void OnClicked(HomeScene.ButtonId id)
        {
            // Input is ignored until Start sets IsReady.
            if (!IsReady) { return; }
            switch (id)
            {
                case HomeScene.ButtonId.BattleNext:
                    if (tutorial != null)
                    {
                        tutorial.ActivateFxNextButton(false);
                    }

                    // Setting Selected moves the page to BattleResultUnit.
                    Selected = PageId.BattleResultUnit;
                    break;
            }
        }
    }
}
