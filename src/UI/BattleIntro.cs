/*
 * Runs the battle start banner: IsDone follows the main animator, and an optional stage-info panel
 * stays for ShowDuration seconds before playing out. SetStageInfo decides from the enemy's stage
 * text whether the panel appears, and Update counts its timer down using game delta time. ShowMenu
 * activates the object, plays the ready sound at once and plays the start sound 1.1 seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace UI
{
    public class BattleIntro : EngineBehaviour
    {
        public Animator Anim;
        public GameObject InfoRoot;
        public Animator InfoAnim;
        public TextMeshProUGUI InfoText;

        public float ShowDuration;
        private float showTimer;

        public bool IsDone
        {
            get
            {
                return Anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f;
            }
        }

        public void SetStageInfo(StageInfo info)
        {
            CharacterDatabase characterDatabase = ResourceManager.CharacterDatabase;
            GlobalSettings GlobalSettings = ResourceManager.GlobalDatabase.GetGlobalSettings();

            string text = info.EnemyData.StageText;
            bool hasText = !String.IsNullOrEmpty(text);
            // Null or empty stage text hides the panel and zeroes the timer, so Update never plays
            // OUT.
            if (!hasText)
            {
                InfoRoot.SetActive(false);
                showTimer = 0;
                return;
            }

            InfoRoot.SetActive(true);
            InfoText.text = text;
            showTimer = ShowDuration;
        }

        private void Update()
        {
            if (showTimer > 0)
            {
                showTimer -= Engine.GameDeltaTime;
                // This fires once, because after the timer reaches zero or below the outer check
                // stops any further countdown.
                if (showTimer <= 0)
                {
                    InfoAnim.Play("OUT");
                }
            }
        }

        private IEnumerator PlayStartSound()
        {
            yield return new WaitForSeconds(1.1f);

            CriAudioManager audioManager = EngineSingleton<CriAudioManager>.Instance;
            audioManager.PlaySound(SoundId.SE_0530_Start, false);
        }

        public void ShowMenu()
        {
            // The object is activated before StartCoroutine, which Unity refuses on inactive
            // objects.
            gameObject.SetActive(true);

            // Play sound.
            CriAudioManager audioManager = EngineSingleton<CriAudioManager>.Instance;
            audioManager.PlaySound(SoundId.SE_0520_Ready, false);
            StartCoroutine(PlayStartSound());
        }

        public void HideMenu()
        {
            gameObject.SetActive(false);
        }
    }
}
