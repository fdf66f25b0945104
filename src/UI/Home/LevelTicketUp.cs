/*
 * Plays the level-ticket result for one unit and then reports the ticket use to the server. Open
 * stores the unit and starts a coroutine that shows the current level, attack power and experience
 * gauge, plays the entry animation, then raises experience frame by frame toward the ticket total,
 * pausing on each level-up for an animation and the new stats. After the rise it sends the
 * level-ticket request, waits for it to finish, plays the exit animation and destroys the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UI.Home;

namespace UI.Home {
    public class LevelTicketUp : MonoBehaviour {
        public TextMeshProUGUI levelNum;
        public TextMeshProUGUI powerNum;
        public CommonGauge expGauge;
        public GameObject maxupRoot;
        public TextMeshProUGUI maxupText;
        public Animator anim;
        public Animator levelupAnim;

        private bool ready;
        private UnitInfo unitInfo;

        // Start is called before the first frame update
        void Start() {
            // Freezes the animator until open sets its speed to 1; ready lets open wait for this.
            anim.speed = 0f;
            ready = true;
        }

        public void Open(UnitInfo unitInfo, int useNum) {
            this.unitInfo = unitInfo;
            StartCoroutine(open(useNum));
        }

        private IEnumerator open(int useNum) {
            yield return new WaitUntil(() => ready);

            var data = ResourceManager.CharacterDatabase;

            // 視覚上の変化
            levelNum.text = string.Format(ResourceManager.TextDatabase.GetCommonText("LevelTicketLevelFormat"), unitInfo.variant.Level, unitInfo.variant.MaxLevel);
            powerNum.text = unitInfo.AttackPower.ToString();
            float rate = data.GetCharacterExpRate(unitInfo.variant.Exp);
            expGauge.SetGaugeRate(rate);

            HomeScene.PlaySound(SoundId.SE_0050_Open);

            anim.speed = 1f;
            anim.Play("IN");
            // One frame passes so Play has taken effect before normalizedTime is read.
            yield return null;
            yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);

            ulong expGain = (ulong)ResourceManager.GlobalDatabase.GetGlobalSettings().LevelTicketExp;
            double exp = (double)unitInfo.variant.Exp;
            // Target experience is current plus LevelTicketExp times useNum; with Exp 1000,
            // LevelTicketExp 500 and useNum 3 the target is 2500.
            double max = unitInfo.variant.Exp + expGain * (ulong)useNum;
            int level = data.GetCharacterLevelByExp((ulong)exp);
            int prev = level;

            // 経験値が上がっていく演出
            int sid = HomeScene.PlaySound(SoundId.SE_0130_GainExp, true);

            // Per-frame step: twice the current level's experience range times this frame's
            // deltaTime, so a level fills in about half a second at a steady frame rate. A range
            // of 400 at deltaTime 0.016 gives 12.8 per frame.
            double inc = data.GetCharacterExpRange(level) * 2f * Time.deltaTime;
            // Stops at the target or on reaching MaxLevel.
            while (exp < max && level < unitInfo.variant.MaxLevel) {
                exp += inc;
                if (exp >= max) {
                    exp = max;
                }

                level = data.GetCharacterLevelByExp((ulong)exp);
                if (level >= unitInfo.variant.MaxLevel) {
                    level = unitInfo.variant.MaxLevel;
                    // At MaxLevel, experience is pinned to the Next value of the level below, and
                    // the level check then ends the loop.
                    exp = data.GetCharacterExpDataByLevel(level - 1).Next;
                }
                rate = data.GetCharacterExpRate((ulong)exp);
                expGauge.SetGaugeRate(rate);

                // レベルアップ演出
                if (level > prev) {
                    HomeScene.StopLoopSound(sid);
                    HomeScene.PlaySound(SoundId.SE_0140_LvUp);

                    expGauge.SetGaugeRate(1f);
                    prev = level;
                    // The step is recomputed from the new level's range and the current frame
                    // time.
                    inc = data.GetCharacterExpRange(level) * 2f * Time.deltaTime;

                    levelNum.text = string.Format(ResourceManager.TextDatabase.GetCommonText("LevelTicketLevelFormat"), level, unitInfo.variant.MaxLevel);
                    powerNum.text = unitInfo.GetAttackPower(level).ToString();

                    HomeScene.PlaySound(SoundId.SE_0140_LvUp);
                    levelupAnim.gameObject.SetActive(true);
                    levelupAnim.Play("IN", -1, 0f);
                    yield return null;
                    yield return new WaitUntil(() => levelupAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);

                    // The max-level message depends on whether MaxLevel is below the database's
                    // final max level.
                    if (level >= unitInfo.variant.MaxLevel) {
                        maxupRoot.SetActive(true);
                        if (unitInfo.variant.MaxLevel < ResourceManager.CharacterDatabase.GetCharacterFinalMaxLevel()) {
                            maxupText.text = ResourceManager.TextDatabase.GetCommonText("ExpUseCoin");
                        } else {
                            maxupText.text = ResourceManager.TextDatabase.GetCommonText("ExpLevelMac");
                        }
                    }
                    levelupAnim.Play("OUT", -1, 0f);
                    expGauge.SetGaugeRate(rate);

                    sid = HomeScene.PlaySound(SoundId.SE_0130_GainExp, true);
                }
                yield return null;
            }
            HomeScene.StopLoopSound(sid);

            WebApiManager.ApiUnitLevelTicket webApi = WebApiManager.StartApiUnitLevelTicket(unitInfo.Id, useNum);
            // The panel waits for the request to complete and then closes whatever its status
            // code.
            yield return new WaitUntil(() => webApi.IsDone);
            if (webApi.StatusCode == WebApiStatus.OK) {
                WebApiManager.ApiUnitLevelTicket.Response data_res = webApi.ResponseData;
            }

            // A half-second pause comes before the exit sound and animation; the panel destroys
            // itself once that animation ends.
            yield return new WaitForSeconds(0.5f);

            HomeScene.PlaySound(SoundId.SE_0060_Close);

            anim.Play("OUT");
            yield return null;
            yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);

            Destroy(gameObject);
        }
    }
}
