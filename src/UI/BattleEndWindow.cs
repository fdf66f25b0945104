/*
 * Shows the battle result window for one or two characters and reports through IsDone when its
 * sequence ends. ShowWinWindow or ShowLossWindow stores the models and score, activates the
 * window, starts PlayShow, and swaps the music for a win or lose jingle followed by result BGM.
 * PlayShow loads a cut-in prefab, moves the models onto result roots, and shows each character's
 * talk cut-in in turn. Between and after the cut-ins it runs timed waits that input can shorten,
 * and then it sets IsDone. Each cut-in is given a callback that returns IsDone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BattleEndWindow : EngineBehaviour
    {
        public GameObject WinRoot;
        public GameObject LoseRoot;
        public Text ScoreText;

        public GameObject[] CharaModels;
        public GameObject[] StandModels;
        public GameObject CutinRootTop;
        public GameObject CutinRootBottom;
        private UICutIn cutinTop;
        private UICutIn cutinBottom;

        private ModelControl model1;
        private ModelControl model2;
        public bool IsVisible {  get { return gameObject.activeSelf; } }
        public bool IsDone { get; private set; }
        public bool IsWin { get; private set; }
        public bool IsRushTime { get; private set; }

        private void Awake()
        {
        }

        private IEnumerator PlayShow()
        {
            WinRoot.SetActive(IsWin);
            LoseRoot.SetActive(!IsWin);

            string cutinPrefab = IsWin ? "CutIn_Left" : "CutIn_Right";
            ResourceWrapper wrapper = ResourceManager.LoadAssetAsync<GameObject>(cutinPrefab, false);
            // Waits for the async load to finish; a null asset skips cut-in creation.
            yield return new WaitUntil(() => wrapper.IsDone);

            GameObject prefab = wrapper.GetAsset<GameObject>();
            if (prefab != null)
            {
                // One instance goes under each root. Both are unskippable, centered and hidden
                // until ShowTextTop or ShowTextBottom activates them.
                GameObject obj = EngineBehaviour.InstantiatePrefab(prefab, CutinRootTop, false);
                cutinTop = obj.GetComponent<UICutIn>();
                cutinTop.SetCanvasOverride(false);
                cutinTop.transform.localPosition = Vector3.zero;
                cutinTop.SetAllowSkip(false);
                cutinTop.gameObject.SetActive(false);

                obj = EngineBehaviour.InstantiatePrefab(prefab, CutinRootBottom, false);
                cutinBottom = obj.GetComponent<UICutIn>();
                cutinBottom.SetCanvasOverride(false);
                cutinBottom.transform.localPosition = Vector3.zero;
                cutinBottom.SetAllowSkip(false);
                cutinBottom.gameObject.SetActive(false);
            }
            yield return null;

            model1.SetCurrentAction(ModelControl.EMotion.Base, ModelControl.EMotion.None);
            if (model2 != null) model2.SetCurrentAction(ModelControl.EMotion.Base, ModelControl.EMotion.None);

            // On a win, model1 goes to slot 1 and model2 to slot 0. On a loss, a lone model1 goes
            // to slot 2, or a pair goes to slots 0 and 1, so a one-character loss needs three
            // entries in both root arrays. Rush time lowers the win move argument from 0.5 to
            // 0.01.
            if (IsWin)
            {
                model1.ChangeRoots(CharaModels[1], StandModels[1], IsRushTime ? 0.01f : 0.5f);
                if (model2 != null) model2.ChangeRoots(CharaModels[0], StandModels[0], IsRushTime ? 0.01f : 0.5f);
            }
            else
            {
                if (model2 == null)
                {
                    model1.ChangeRoots(CharaModels[2], StandModels[2], 0.5f);
                }
                else
                {
                    model1.ChangeRoots(CharaModels[0], StandModels[0], 0.5f);
                    model2.ChangeRoots(CharaModels[1], StandModels[1], 0.5f);
                }
            }
            // Only model1's placement is awaited before the first cut-in.
            yield return new WaitUntil(() => model1.MatchPosComplete);

            ShowTextTop(model1);
            yield return new WaitUntil(() => cutinTop.IsInCompleted);

            float timer = 1.0f; // Wait one seconds between each character.
            // Ends after one second or as soon as InputManager reports input for index 0.
            while (timer > 0 && InputManager.IsInputNone(0, true))
            {
                timer -= Engine.GameDeltaTime;
                yield return null;
            }

            if (model2 != null)
            {
                ShowTextBottom(model2);
                yield return new WaitUntil(() => cutinBottom.IsInCompleted);
            }
            timer = 5;
            // Lasts at most five seconds. Input is ignored while more than three remain, so the
            // first two seconds always play; input with 2.5 left ends the wait, but input with 4
            // left does not.
            while (timer > 0 && (timer > 3 || InputManager.IsInputNone(0, true)))
            {
                timer -= Engine.GameDeltaTime;
                yield return null;
            }

            IsDone = true;
        }

        /// <summary>
        /// Plays the Win motion on both outcomes. A win picks a random talk, which is null when the
        /// list is empty, and a loss uses the EnemyWin battle talk.
        /// </summary>
        private void ShowTextTop(ModelControl model)
        {
            CharacterDatabase characterData = ResourceManager.CharacterDatabase;
            model.SetCurrentAction(ModelControl.EMotion.Win, ModelControl.EMotion.None);
            if (IsWin)
            {
                List<CharacterTalk> winTalks = characterData.GetCharacterWinTalkList(model.CharaId);
                CharacterTalk talk = null;
                if (winTalks.Count > 0) talk = winTalks[UnityEngine.Random.Range(0, winTalks.Count)];
                cutinTop.Activate(model.BaseModel, talk, 0, 0, () => IsDone);
            }
            else
            {
                CharacterTalk loseTalk = characterData.GetCharacterBattleTalk(model.CharaId, EBattleTalkType.EnemyWin);
                cutinTop.Activate(model.BaseModel, loseTalk, 0, 0, () => IsDone);

            }
        }

        /// <summary>
        /// Works like ShowTextTop but drives the bottom cut-in.
        /// </summary>
        private void ShowTextBottom(ModelControl model)
        {
            CharacterDatabase characterData = ResourceManager.CharacterDatabase;
            model.SetCurrentAction(ModelControl.EMotion.Win, ModelControl.EMotion.None);
            if (IsWin)
            {
                List<CharacterTalk> winTalks = characterData.GetCharacterWinTalkList(model.CharaId);
                CharacterTalk talk = null;
                if (winTalks.Count > 0) talk = winTalks[UnityEngine.Random.Range(0, winTalks.Count)];
                cutinBottom.Activate(model.BaseModel, talk, 0, 0, () => IsDone);
            }
            else
            {
                CharacterTalk loseTalk = characterData.GetCharacterBattleTalk(model.CharaId, EBattleTalkType.EnemyWin);
                cutinBottom.Activate(model.BaseModel, loseTalk, 0, 0, () => IsDone);

            }
        }

        public void ShowWinWindow(float score, ModelControl model1, ModelControl model2, bool isRushTime)
        {
            IsWin = true;
            IsRushTime = isRushTime;
            this.model1 = model1;
            this.model2 = model2;
            // The n0 format adds group separators and drops decimals, so 12345.6 becomes 12,346
            // under an en-US culture.
            ScoreText.text = string.Format("{0:n0}", score);
            IsDone = false;

            // The window is activated first because Unity cannot start a coroutine on an inactive
            // object.
            gameObject.SetActive(true);
            StartCoroutine(PlayShow());

            // Stop the BGM.
            CriAudioManager audioManager = EngineSingleton<CriAudioManager>.Instance;
            audioManager.StopBGM();

            // Play sound effect.
            audioManager.PlaySound(SoundId.SE_0580_Win, false);

            // Play BGM after the intro jingle.
            StartCoroutine(PlayBGMAfterJingle());
        }

        public void ShowLossWindow(float score, ModelControl model1, ModelControl model2)
        {
            // IsRushTime keeps its last value here, and PlayShow reads it only on wins.
            IsWin = false;
            this.model1 = model1;
            this.model2 = model2;
            ScoreText.text = string.Format("{0:n0}", score);
            IsDone = false;

            gameObject.SetActive(true);
            StartCoroutine(PlayShow());

            // Stop the BGM.
            CriAudioManager manager = EngineSingleton<CriAudioManager>.Instance;
            manager.StopBGM();

            // Play sound effect.
            manager.PlaySound(SoundId.SE_0590_Lose, false);

            // Play BGM after the intro jingle.
            StartCoroutine(PlayBGMAfterJingle());
        }

        private IEnumerator PlayBGMAfterJingle()
        {
            SoundId bgm = IsWin ? SoundId.BGM_04_Result : SoundId.BGM_10_ResultLose;

            // WaitForSeconds uses scaled time. The result BGM then starts unless it is already the
            // last BGM played.
            yield return new WaitForSeconds(3.3f);

            CriAudioManager audioManager = EngineSingleton<CriAudioManager>.Instance;
            if (audioManager.LastPlayedBGM != bgm)
            {
                audioManager.PlayBGM(bgm);
            }
        }

        public void HideWindow()
        {
            // Deactivating also stops any running PlayShow or PlayBGMAfterJingle coroutines.
            gameObject.SetActive(false);
        }

    }
}
