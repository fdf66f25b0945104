using System.Collections;
using UnityEngine;

namespace UI.Home
{
	/// <summary>
	/// チュートリアル開始時のオープニング演出.
	/// </summary>
	public class OpCutScene : PageBase
	{
		public Animator anim;

		public bool IsPlaying { get; private set; }

		public void Play()
		{
			IsPlaying = true;
			StartCoroutine(play());
		}

		IEnumerator play()
		{
			HomeScene.PlaySound(SoundId.SE_0210_OpCutScene);
			anim.Play("Play", 0, 0f);
			// One frame lets the state become current before its time is read.
			yield return null;
			// A tap skips the rest of the demo.
			yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f || Input.touchCount > 0);
			IsPlaying = false;
		}
	}
}
