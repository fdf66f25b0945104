/*
 * Plays boss reactions by state name on one animator: a shake on damage unless BossDefeat is
 * running, BossDefeat on death, and Default on reset. IsDefeatAnimDone is true only once
 * BossDefeat has played through while the animator is active.
 */
using UnityEngine;

namespace UI
{
    public class BossAnimation : EngineBehaviour
    {
        public Animator Animator;
        public BossAnimation()
        {

        }
        public bool IsDefeatAnimDone
        {
            get
            {
                if (!Animator.gameObject.activeInHierarchy)
                    return false;

                var state = Animator.GetCurrentAnimatorStateInfo(0);
                return state.IsName("BossDefeat") && state.normalizedTime >= 1.0f;
            }
        }

        public void ResetBoss()
        {
            Animator.Play("Default");
        }

        public void AddDamage()
        {
            if (!Animator.GetCurrentAnimatorStateInfo(0).IsName("BossDefeat"))
                Animator.Play("BossShake");
        }

        public void PlayDead()
        {
            if (!Animator.gameObject.activeInHierarchy)
                return;
            

            Animator.Play("BossDefeat");
        }
    }
}
