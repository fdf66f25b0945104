/*
 * Drives one character slot on the unit result page, picked by its index into the last battle's
 * character list. It shows the character icon with its pop count. For an owned character it
 * animates experience from the previous value up to previous plus gain, playing a level-up effect
 * at each new level. If the variant's MaxLevel is below the final maximum it stops there and shows
 * an unlock button that opens an UnlockWindow. Setup may be called before Start, so the setup
 * coroutine waits for IsReady. Every path ends with IsDone set, which the parent page waits on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace UI.Home
{
    public class BattleResultUnitOne : MonoBehaviour
    {
        private int id;
        private Transform parent;
        private ulong unitId;
        private UnitInfo unitInfo;
        public Transform unitRoot;
        public Transform iconRoot;
        private CharacterIcon icon;
        /// <summary>
        /// Indices 0 to 4 are the owned-character display and are hidden for unowned characters,
        /// while index 5 holds the unowned message.
        /// </summary>
        public GameObject[] objs;
        public TextMeshProUGUI levelText;
        public TextMeshProUGUI[] powerText;
        public TextMeshProUGUI unownedText;
        public TextMeshProUGUI expText;

        // レベル表示
        public CommonGauge expBar;
        /// <summary>
        /// Final level reached by the experience animation; unlockMaxLevel compares it with the
        /// possibly raised MaxLevel.
        /// </summary>
        private int currentLevel;

        // 0:Level 1:UP 2:button
        public Animator[] anim;
        public Button unlockButton;
        private bool IsReady;
        public bool IsDone { get; private set; }

        private void Start()
        {
            expBar.SetGaugeRate(0f);
            unlockButton.onClick.AddListener(() => onClickedUnlock());
            IsReady = true;
        }

        // 各キャラを表示
        public void Setup(int id, Transform parent)
        {
            this.id = id;
            this.parent = parent;
            StartCoroutine(setup());
        }

        private IEnumerator setup()
        {
            // Waits for Start to register the unlock listener and reset the gauge.
            yield return new WaitUntil(() => IsReady);

            // バトル情報を取得
            var playerData = ResourceManager.PlayerData;
            var battleResult = playerData.LastBattleResult;

            // アイコン設定
            if (battleResult != null && battleResult.CharaIds != null && id < battleResult.CharaIds.Length)
            {
                unitId = battleResult.CharaIds[id];
                unitInfo = ResourceManager.CharacterDatabase.GetUnitData(unitId);

                var text = ResourceManager.TextDatabase.GetCommonText("TimesPrefix");
                StartCoroutine(setupIcon(unitId, text + battleResult.CharaPopList[id].ToString()));

                // 所持キャラ
                if (AppClient.GetPlayerUnit(unitId) == unitId)
                {
                    StartCoroutine(setupExpBar(battleResult));
                }
                // 未所持キャラ
                else
                {
                    for (var i = 0; i < 5; i++) { objs[i].SetActive(false); }
                    objs[5].SetActive(true);
                    anim[0].enabled = false;
                    unownedText.text = ResourceManager.TextDatabase.GetCommonText("ResultUnownedChara");
                    IsDone = true;
                }
            }
            else
            {
                unitRoot.gameObject.SetActive(false);
                IsDone = true;
            }
        }


        private IEnumerator setupIcon(ulong unit_id, string text)
        {
            var iconObj = HomeScene.Instance.GetCharacterIconObj("CharacterIconS");
            var obj = Instantiate(iconObj, iconRoot, false);
            icon = obj.GetComponent<CharacterIcon>();
            yield return icon.Setup(unit_id, false, 0ul, null);
            icon.SetNumText(text);
        }

        private IEnumerator setupExpBar(BattleResultData battleResult)
        {
            var data = ResourceManager.CharacterDatabase;

            // データ取得
            double exp = battleResult.CharaExpPrev[id];
            double gain = battleResult.CharaExpGain[id];
            double max = exp + gain;
            var level = data.GetCharacterLevelByExp((ulong)exp);
            var prev = level;

            // UI表示
            expText.text = gain.ToString("+0");
            // The gauge starts at the pre-battle fill within the current level.
            var rate = data.GetCharacterExpRate((ulong)exp);
            expBar.SetGaugeRate(rate);
            setLevelText(level);
            setPowerText(level, prev);

            // カウントが始まるまで待つ
            yield return new WaitUntil(() => HomeScene.TransitionCtl.IsNone);

            // Each frame adds twice the current level's range times the frame time, so one level
            // takes about half a second. For example, a range of 1000 at 0.016 s per frame adds 32
            // per frame, which fills the level in about 31 frames.
            var inc = data.GetCharacterExpRange(level) * (2f * Time.deltaTime);
            var done = false;
            var sid = HomeScene.PlaySound(SoundId.SE_0130_GainExp, true);
            while (!done)
            {
                // 増分を足す
                exp += inc;
                if (exp >= max)
                {
                    exp = max;
                    done = true;
                }
                level = data.GetCharacterLevelByExp((ulong)exp);
                // When the variant cap is below the final maximum level, the animation stops at
                // the cap, shows the gauge full at that level's Next threshold and shows the
                // unlock button.
                if (level >= unitInfo.variant.MaxLevel && unitInfo.variant.MaxLevel < ResourceManager.CharacterDatabase.GetCharacterFinalMaxLevel())
                {
                    level = unitInfo.variant.MaxLevel;
                    exp = data.GetCharacterExpDataByLevel(level - 1).Next;
                    anim[2].Play("UnLock");
                    unlockButton.gameObject.SetActive(true);
                    done = true;
                }
                rate = data.GetCharacterExpRate((ulong)exp);
                expBar.SetGaugeRate(rate);
                setLevelText(level);

                // レベルアップ演出
                setPowerText(level, prev);
                // The level-up effect is skipped on the final step, so that step only updates the
                // text.
                if (!done && level > prev)
                {
                    HomeScene.StopLoopSound(sid);
                    HomeScene.PlaySound(SoundId.SE_0140_LvUp);
                    anim[0].Play("LevelUP");
                    anim[1].gameObject.SetActive(true);
                    anim[1].Play("IN");

                    // 演出が終わるまで待つ
                    while (true)
                    {
                        // Waits a frame at a time until the LevelUP state has played through once.
                        yield return null;
                        var state = anim[0].GetCurrentAnimatorStateInfo(0);
                        if (state.normalizedTime >= 1.0f) { break; }
                    }

                    // UIを元に戻す
                    sid = HomeScene.PlaySound(SoundId.SE_0130_GainExp, true);
                    anim[1].Play("OUT");
                    prev = level;
                    // The increment is recomputed because the new level can have a different
                    // experience range.
                    inc = data.GetCharacterExpRange(level) * (2f * Time.deltaTime);
                }

                yield return null;
            }
            HomeScene.StopLoopSound(sid);

            // The value is stored before IsDone so that it is set before the parent page moves on.
            currentLevel = level;
            IsDone = true;
        }

        // レベルを設定
        private void setLevelText(int level)
        {
            // For example, level 12 with cap 50 shows "12/50", and reaching the cap shows
            // "MAX/50".
            levelText.text = (level < unitInfo.variant.MaxLevel) ? level.ToString() : "MAX";
            levelText.text += "/" + unitInfo.variant.MaxLevel;    // 重ねて足す
        }

        // 攻撃力を設定
        private void setPowerText(int level, int prev)
        {
            // 攻撃力変化
            powerText[0].text = unitInfo.GetAttackPower(level).ToString();
            // Slots 0 and 1 show the power at the new level, and slot 2 shows the previous power
            // only after a level-up.
            powerText[1].text = unitInfo.GetAttackPower(level).ToString();
            if (prev < level)
            {
                // レベルアップが起きた時のみ
                powerText[2].text = unitInfo.GetAttackPower(prev).ToString();
            }
        }

        // 限界突破ボタンが押された
        private void onClickedUnlock()
        {
            StartCoroutine(unlockMaxLevel());
        }

        // 限界突破ウインドゥを開く
        private IEnumerator unlockMaxLevel()
        {
            var res = ResourceManager.LoadAssetAsync<GameObject>("UnitUnLockWindow");
            yield return new WaitUntil(() => res.IsDone);

            var obj = Instantiate(res.GetAsset<GameObject>(), parent, false);
            var unlockWindow = obj.GetComponent<UnlockWindow>();
            unlockWindow.Setup(unitId, parent);
            // Polls until the window leaves the PENDING state.
            yield return new WaitUntil(() => unlockWindow.Result != UnlockWindow.WindowResult.PENDING);

            // UI更新
            if (currentLevel < unitInfo.variant.MaxLevel)
            {
                setLevelText(currentLevel);
                anim[2].Play("Normal");
                unlockButton.gameObject.SetActive(false);
            }

            // ゲームオブジェクトを削除
            Destroy(obj, 0);
        }
    }
}
