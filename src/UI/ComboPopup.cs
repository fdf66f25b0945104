using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The combo counter shown over the board. It hides with an animation of HideAnimDuration.
/// </summary>
public class ComboPopup : MonoBehaviour
{
	public Text ComboText;
	public Animator Anim;
	public float HideAnimDuration;

	private float hideTimer;

	public bool IsPlayingHide { get; private set; }

	public void ShowCombo(int comboCount, Vector3 position)
	{
		ComboText.text = comboCount.ToString();
		transform.position = position;
		IsPlayingHide = false;
		gameObject.SetActive(true);
		Anim.speed = 1f;
		Anim.Play("Show", 0, 0f);
	}

	public void StartHide()
	{
		StartHide(HideAnimDuration);
	}

	/// <summary>
	/// The hide animation is stretched or shortened to end after the given time.
	/// </summary>
	public void StartHide(float comboTimer)
	{
		IsPlayingHide = true;
		hideTimer = comboTimer;
		if(comboTimer <= 0f)
		{
			gameObject.SetActive(false);
			return;
		}
		Anim.speed = HideAnimDuration / comboTimer;
		Anim.Play("Hide", 0, 0f);
	}

	private void Update()
	{
		if(!IsPlayingHide)
		{
			return;
		}
		hideTimer -= Engine.GameDeltaTime;
		if(hideTimer <= 0f)
		{
			gameObject.SetActive(false);
		}
	}
}
