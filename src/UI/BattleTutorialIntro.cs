/*
 * Holds the tutorial intro's title and step labels and reports when the base-layer animator state
 * has played through once.
 */
using UnityEngine;
using TMPro;

namespace UI
{
    public class BattleTutorialIntro : EngineBehaviour
    {
        public Animator Anim;

        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI StepText;

        public bool IsAnimDone
        {
            get
            {
                return Anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f;
            }
        }
        
        public void SetText(string title, string step)
        {
            TitleText.text = title;
            StepText.text = step;
        }
    }
}
