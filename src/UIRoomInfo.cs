using UnityEngine;

/// <summary>
/// The room information panel of the mansion page. It is playing while its clip runs.
/// </summary>
public class UIRoomInfo : MonoBehaviour
{
	public Animator anim;

	public bool IsPlaying
	{
		get { return gameObject.activeInHierarchy && anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f; }
	}
}
