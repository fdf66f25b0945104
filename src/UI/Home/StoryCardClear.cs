/*
 * Plays a cheer sound and the IN animation, and listens for the button only after IN ends, so
 * earlier taps are ignored. After a tap it plays sounds and OUT, then destroys itself.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
    public class StoryCardClear : MonoBehaviour
    {
        public Button button;
        public Animator anim;

        bool clicked;

        IEnumerator Start()
        {
            HomeScene.PlaySound(SoundId.SE_0170_VeryHappy);
            anim.Play("IN");
            // One frame lets the Animator enter the new state before its normalizedTime is read.
            yield return null;

            yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
            button.onClick.AddListener(() => { clicked = true; });
            yield return new WaitUntil(() => clicked);

            HomeScene.PlaySound(SoundId.SE_0010_OK);
            HomeScene.PlaySound(SoundId.SE_0060_Close);

            anim.Play("OUT");
            yield return null;
            yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
            Destroy(gameObject);
        }
    }
}
