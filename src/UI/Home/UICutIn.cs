using System;
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// A talk cut-in: a copy of the character's model with a speech balloon slides in, stays, and
/// slides out. With a duration it stays that long; without one it stays until tapped (when
/// skipping is allowed) or, when not, until its end condition holds. The end condition must
/// also hold before a tap or the duration can end it.
/// </summary>
public class UICutIn : MonoBehaviour
{
	public Animator anim;
	/// <summary>Balloon; its animator has a state per window style.</summary>
	public Animator balloon;
	public TextMeshProUGUI text;
	public TextMeshProUGUI nameText;
	public Transform charaRoot;
	public Canvas canvas;

	public bool IsPlaying { get; private set; }
	public bool IsIn { get; private set; }
	public bool IsInCompleted { get; private set; }
	/// <summary>Ends the cut-in at once.</summary>
	public bool ForceSkip { get; set; }

	bool allowSkip = true;
	Coroutine coPlay;
	GameObject chara;

	public void SetAllowSkip(bool allow)
	{
		allowSkip = allow;
	}

	public void SetCanvasOverride(bool overrideSorting)
	{
		canvas.overrideSorting = overrideSorting;
	}

	public void SetName(string name)
	{
		nameText.text = name;
		nameText.gameObject.SetActive(!string.IsNullOrEmpty(name));
	}

	/// <summary>
	/// A null talk shows the character idling with no text.
	/// </summary>
	public void Activate(CharaController model, CharacterTalk talk, float delay, float duration, Func<bool> endCondition = null)
	{
		if (talk != null)
		{
			Activate(model, talk.Text, talk.Anim, talk.Window, delay, duration, endCondition);
		}
		else
		{
			Activate(model, string.Empty, ECharaMotion.Wait, null, delay, duration, endCondition);
		}
	}

	/// <param name="face">Balloon style; null keeps the default.</param>
	public void Activate(CharaController model, string text, ECharaMotion motion, string face, float delay, float duration, Func<bool> endCondition = null)
	{
		Deactivate();
		gameObject.SetActive(true);
		IsPlaying = true;
		coPlay = StartCoroutine(play(model, text, motion, face, delay, duration, endCondition));
	}

	/// <summary>
	/// Stops and hides the cut-in at once.
	/// </summary>
	public void Deactivate()
	{
		if (coPlay != null)
		{
			StopCoroutine(coPlay);
			coPlay = null;
		}
		if (chara != null)
		{
			Destroy(chara);
			chara = null;
		}
		IsPlaying = IsIn = IsInCompleted = ForceSkip = false;
		gameObject.SetActive(false);
	}

	IEnumerator play(CharaController model, string talkText, ECharaMotion motion, string face, float delay, float duration, Func<bool> endCondition)
	{
		text.text = talkText;
		if (!string.IsNullOrEmpty(face))
		{
			balloon.Play(face);
		}

		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		if (model != null)
		{
			model.LoadModelForMotion(motion);
			yield return new WaitUntil(() => model.GetModelData(motion) != null || ForceSkip);
			var src = model.GetModelData(motion);
			if (src != null)
			{
				chara = Instantiate(src.gameObject, charaRoot, false);
				chara.SetActive(true);
				var cutInChara = chara.AddComponent<UI.UICutInCharacter>();
				cutInChara.PlayAnim(motion, 0f);
				chara.transform.localPosition = -cutInChara.GetFaceCenterOffset(motion);
			}
		}

		IsIn = true;
		anim.Play("IN");
		yield return null;
		yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f || ForceSkip);
		IsInCompleted = true;

		float time = 0;
		while (!ForceSkip)
		{
			bool ready = endCondition == null || endCondition();
			if (ready)
			{
				if (duration > 0)
				{
					if (time >= duration)
					{
						break;
					}
				}
				else if (!allowSkip)
				{
					break;
				}
				if (allowSkip && Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended)
				{
					break;
				}
			}
			time += Time.deltaTime;
			yield return null;
		}

		anim.Play("OUT");
		yield return null;
		yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f || ForceSkip);

		coPlay = null;
		Deactivate();
	}
}
