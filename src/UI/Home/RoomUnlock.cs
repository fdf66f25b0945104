/*
 * Plays the room unlock animation, then waits for a button press, plays the closing animation, and
 * destroys itself. Start runs as a Unity coroutine, so each wait spans frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home {
    public class RoomUnlock : MonoBehaviour {
        public Button   button;
        public Animator anim;
        
        private bool clicked;
        
        // ============================================================
        // ! Unity
        
        private IEnumerator Start() {

            // 部屋のロック解除アニメーション待ち.
            HomeScene.PlaySound( SoundId.SE_0170_VeryHappy );
            this.anim.Play( "IN" );
            yield return null;
            yield return new WaitUntil( ()=> this.anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f );

            // The listener is added only after the opening animation ends, so earlier presses do
            // nothing.
            this.button.onClick.AddListener(()=>
                { this.clicked = true; }
            );
            yield return new WaitUntil( ()=> this.clicked );
            
            HomeScene.PlaySound( SoundId.SE_0010_OK );
            HomeScene.PlaySound( SoundId.SE_0060_Close );
            this.anim.Play( "OUT" );
            // One frame is skipped so that the state read afterwards belongs to the out animation.
            yield return null;
            yield return new WaitUntil( ()=> this.anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f );
            
            Destroy( this.gameObject );
        } /* Start() */
    } /* class */
} /* namespace */
