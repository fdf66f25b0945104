using UnityEngine;

/// <summary>
/// An effect that plays once for a set time, optionally pinned to a world position.
/// </summary>
public class OneShotEffect : MonoBehaviour
{
	public Animator Anim;
	public float Duration;

	private float timer;
	private bool lockPos;
	private Vector3 lockedPos;

	// An effect that was hidden before its end counts as complete.
	public bool IsComplete { get { return timer <= 0f || !gameObject.activeInHierarchy; } }

	public void PlayEffect()
	{
		PlayEffect(1f);
	}

	public void PlayEffect(float speed)
	{
		gameObject.SetActive(true);
		Anim.speed = speed;
		// Restarts the effect's own clip from its beginning.
		Anim.Play(Anim.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, 0f);
		timer = Duration / speed;
		if(lockPos)
		{
			transform.position = lockedPos;
		}
	}

	public void SetLockPos(bool set, Vector3 pos)
	{
		lockPos = set;
		lockedPos = pos;
	}

	private void Update()
	{
		if(timer > 0f)
		{
			timer -= Engine.GameDeltaTime;
		}
	}

	private void LateUpdate()
	{
		// Keeps the effect where it started while its parent moves on.
		if(lockPos)
		{
			transform.position = lockedPos;
		}
	}
}
