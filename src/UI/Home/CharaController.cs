using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root of a character model. Each motion has its own model, loaded on request under this
/// object; playing a motion shows that model and hides the others.
/// </summary>
public class CharaController : MonoBehaviour
{
	[Serializable]
	public class MotionData
	{
		public ECharaMotion Motion;
		/// <summary>Asset name of the model for this motion.</summary>
		public string ModelName;
		/// <summary>Correction of the face position in a cut-in.</summary>
		public Vector3 CutinOffset;
	}

	public List<MotionData> motionData = new List<MotionData>();

	/// <summary>True once the last motion asked for is playing on its loaded model.</summary>
	public bool IsPlayingSuccessfully { get; private set; }

	Dictionary<ECharaMotion, CharaModel> models;
	HashSet<ECharaMotion> loading;
	Coroutine coPlay;

	void Awake()
	{
		models = new Dictionary<ECharaMotion, CharaModel>();
		loading = new HashSet<ECharaMotion>();
	}

	public void LoadModelForMotion(ECharaMotion motion)
	{
		if (models.ContainsKey(motion) || loading.Contains(motion))
		{
			return;
		}
		var data = motionData.Find(c => c.Motion == motion);
		if (data == null)
		{
			return;
		}
		loading.Add(motion);
		StartCoroutine(loadModel(data));
	}

	IEnumerator loadModel(MotionData data)
	{
		var res = ResourceManager.LoadAssetAsync<GameObject>(data.ModelName);
		yield return new WaitUntil(() => res.IsDone);

		var src = res.GetAsset<GameObject>();
		if (src != null)
		{
			var obj = Instantiate(src, transform, false);
			obj.SetActive(false);
			var model = obj.GetComponent<CharaModel>();
			if (model == null)
			{
				model = obj.AddComponent<CharaModel>();
			}
			model.AddMotionData(data);
			models[data.Motion] = model;
		}
		loading.Remove(data.Motion);
	}

	/// <summary>
	/// The model of motion, or null until it has loaded.
	/// </summary>
	public CharaModel GetModelData(ECharaMotion motion)
	{
		CharaModel model;
		models.TryGetValue(motion, out model);
		return model;
	}

	/// <summary>
	/// Shows the model of motion and plays it from the start, loading it first when needed.
	/// </summary>
	public void PlayMotion(ECharaMotion motion)
	{
		IsPlayingSuccessfully = false;
		if (coPlay != null)
		{
			StopCoroutine(coPlay);
		}
		LoadModelForMotion(motion);
		coPlay = StartCoroutine(playMotion(motion));
	}

	IEnumerator playMotion(ECharaMotion motion)
	{
		yield return new WaitUntil(() => models.ContainsKey(motion) || !loading.Contains(motion));

		CharaModel model;
		if (models.TryGetValue(motion, out model))
		{
			foreach (var pair in models)
			{
				pair.Value.gameObject.SetActive(pair.Key == motion);
			}
			model.PlayMotion(motion, 0f);
			IsPlayingSuccessfully = true;
		}
		coPlay = null;
	}
}
