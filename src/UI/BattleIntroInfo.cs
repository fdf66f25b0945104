/*
 * Shows a boss warning with enemy intro cut-ins and reports IsDone after Duration seconds. Awake
 * builds the cut-ins and hides the object. SetStageInfo picks a layout. Non-boss battles hide both
 * roots and finish at once; an enemy with no second visual id uses the single layout; any other
 * enemy uses the double layout. Each warning animator plays Out 0.2 seconds after the duration
 * given to the cut-ins, and Update counts showTime down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class BattleIntroInfo : EngineBehaviour
    {
        public GameObject CutinRightPrefab;
        private UICutIn singleCutin1;
        private UICutIn doubleCutin1;
        private UICutIn doubleCutin2;

        public GameObject SingleRoot;
        public GameObject SingleCutinRoot;
        public Animator WarningAnim1;

        public GameObject DoubleRoot;
        public GameObject DoubleCutinRootL;
        public GameObject DoubleCutinRootR;
        public Animator WarningAnim2;
        public Animator WarningAnim3;

        public float Duration;
        private float showTime;

        public bool IsDone { get { return showTime <= 0.0f; } }
        public StageInfo StageInfo { get; private set; }

        public void SetStageInfo(StageInfo info, PuzzleStage stage)
        {
            StageInfo = info;

            // Hide info after cutins are hidden.
            float animDuration = Duration - 0.5f;

            CharacterDatabase characterData = ResourceManager.CharacterDatabase;
            bool isBossBattle = ResourceManager.StoryCardDatabase.IsCurrentEnemyBoss();

            showTime = Duration;
            if (!isBossBattle)
            {
                SingleRoot.SetActive(false);
                DoubleRoot.SetActive(false);
                // Zero makes IsDone true immediately.
                showTime = 0.0f;
            }
            else if (StageInfo.EnemyData.VisualId2 == 0)
            {
                // A second visual id of zero means a single boss.
                SingleRoot.SetActive(true);
                DoubleRoot.SetActive(false);

                CharacterTalk intro = characterData.GetCharacterBattleTalk(StageInfo.EnemyData.VisualId1, EBattleTalkType.EnemyStart);
                singleCutin1.Activate(stage.BossPortrait.Model1.BaseModel, intro, 0, animDuration, null);

                StartCoroutine(PlayOutAnim(WarningAnim1, animDuration + 0.2f));
            }
            else
            {
                SingleRoot.SetActive(false);
                DoubleRoot.SetActive(true);

                CharacterTalk intro1 = characterData.GetCharacterBattleTalk(StageInfo.EnemyData.VisualId1, EBattleTalkType.EnemyStart);
                doubleCutin1.Activate(stage.BossPortrait.Model1.BaseModel, intro1, 0, animDuration, null);

                CharacterTalk intro2 = characterData.GetCharacterBattleTalk(StageInfo.EnemyData.VisualId2, EBattleTalkType.EnemyStart);
                doubleCutin2.Activate(stage.BossPortrait.Model2.BaseModel, intro2, 0, animDuration, null);

                StartCoroutine(PlayOutAnim(WarningAnim2, animDuration + 0.2f));
                StartCoroutine(PlayOutAnim(WarningAnim3, animDuration + 0.2f));
            }
        }

        /// <summary>
        /// This is started from SetStageInfo, which Unity allows only while this object is active.
        /// </summary>
        private IEnumerator PlayOutAnim(Animator anim, float delay)
        {
            yield return new WaitForSeconds(delay);

            anim.Play("Out");
        }

        /// <summary>
        /// Builds three unskippable, hidden cut-ins from the same prefab, one for a single boss and
        /// two for a pair. It then hides this object until ShowMenu.
        /// </summary>
        private void Awake()
        {
            // Instantiate cutins.
            GameObject cutin1 = EngineBehaviour.InstantiatePrefab(CutinRightPrefab, SingleCutinRoot, false);
            singleCutin1 = cutin1.GetComponent<UICutIn>();
            singleCutin1.SetAllowSkip(false);
            singleCutin1.gameObject.SetActive(false);

            cutin1 = EngineBehaviour.InstantiatePrefab(CutinRightPrefab, DoubleCutinRootL, false);
            doubleCutin1 = cutin1.GetComponent<UICutIn>();
            doubleCutin1.SetAllowSkip(false);
            doubleCutin1.gameObject.SetActive(false);

            cutin1 = EngineBehaviour.InstantiatePrefab(CutinRightPrefab, DoubleCutinRootR, false);
            doubleCutin2 = cutin1.GetComponent<UICutIn>();
            doubleCutin2.SetAllowSkip(false);
            doubleCutin2.gameObject.SetActive(false);

            gameObject.SetActive(false);
        }

        private void Update()
        {
            // This counts down only while the object is active, because Update does not run
            // otherwise.
            if (showTime > 0)
            {
                showTime -= Engine.GameDeltaTime;
            }
        }

        public void ShowMenu()
        {
            gameObject.SetActive(true);

            CriAudioManager AudioManager = EngineSingleton<CriAudioManager>.Instance;
            AudioManager.PlaySound(SoundId.SE_1080_Warning, false);
        }

        public void HideMenu()
        {
            gameObject.SetActive(false);
        }
    }
}
