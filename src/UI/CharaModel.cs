using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One motion model of a character: its animator and the motion data of the motions it plays.
/// </summary>
public class CharaModel : MonoBehaviour
{
	List<CharaController.MotionData> motionData = new List<CharaController.MotionData>();
	Animator anim;

	public void AddMotionData(CharaController.MotionData data)
	{
		motionData.RemoveAll(c => c.Motion == data.Motion);
		motionData.Add(data);
	}

	public CharaController.MotionData GetMotionData(ECharaMotion motion)
	{
		return motionData.Find(c => c.Motion == motion);
	}

	/// <summary>
	/// Plays the animator state named after the motion from normalized time start.
	/// </summary>
	public void PlayMotion(ECharaMotion type, float start)
	{
		if (anim == null)
		{
			anim = GetComponentInChildren<Animator>(true);
		}
		if (anim != null)
		{
			anim.Play(type.ToString(), 0, start);
		}
	}
}
