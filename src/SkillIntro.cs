/*
 * Reports done once the base-layer animator state's normalized time reaches one.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillIntro : EngineBehaviour
{
    public Animator Anim;

    public bool IsDone
    {
        get
        {
            return Anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f;
        }
    }
}
