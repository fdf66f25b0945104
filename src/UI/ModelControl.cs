using System.Collections;
using UnityEngine;

/// <summary>
/// A character or enemy in battle: its model (a CharaController) under charaRoot, its stand under
/// standRoot and its aura. An action plays once and is then followed by the next motion.
/// </summary>
public class ModelControl : MonoBehaviour
{
	public enum EMotion
	{
		Base,
		None,
		Win,
		Action,
		Charge,
	}

	public Transform charaRoot;
	public Transform standRoot;
	/// <summary>Where a stand's attack comes from.</summary>
	public GameObject StandAttackRoot;
	public GameObject auraRoot;
	public float BaseAuraSize = 1f;

	/// <summary>Seconds an action motion plays before the next one.</summary>
	const float ActionTime = 1f;
	const float ShakeTime = 0.3f;
	const float ShakeSize = 8f;

	public CharaController BaseModel { get; private set; }
	public ulong CharaId { get; private set; }
	public bool IsBoss { get; private set; }
	public bool IsLoadComplete { get; private set; }
	/// <summary>True once a ChangeRoots move has ended.</summary>
	public bool MatchPosComplete { get; private set; } = true;
	/// <summary>True once the stand's action has ended.</summary>
	public bool StandPrioActionDone { get; private set; } = true;
	public float AuraSize { get; private set; }
	public float StandScale { get; private set; } = 1f;
	public bool IsAuraVisible { get { return auraRoot.activeSelf; } }

	CharaController stand;
	EMotion next = EMotion.Base;
	Coroutine coAction;
	Coroutine coStand;

	void Awake()
	{
		// Without roots of its own, the model, stand and aura go under this object.
		if (charaRoot == null)
		{
			charaRoot = transform;
		}
		if (standRoot == null)
		{
			standRoot = transform;
		}
		if (StandAttackRoot == null)
		{
			StandAttackRoot = standRoot.gameObject;
		}
		if (auraRoot == null)
		{
			auraRoot = new GameObject("Aura");
			auraRoot.transform.SetParent(transform, false);
			auraRoot.SetActive(false);
		}
	}

	public void SetChara(ulong charaId)
	{
		CharaId = charaId;
		StartCoroutine(load(charaId));
	}

	/// <summary>
	/// An enemy is shown by the unit it looks like.
	/// </summary>
	public void SetEnemy(ulong enemyId, ulong visualId)
	{
		CharaId = visualId;
		StartCoroutine(load(visualId));
	}

	public void SetIsBoss(bool isBoss)
	{
		IsBoss = isBoss;
	}

	IEnumerator load(ulong unitId)
	{
		IsLoadComplete = false;
		var db = ResourceManager.CharacterDatabase;
		BaseModel = null;
		yield return loadModel(db.GetCharaModelName(unitId), charaRoot, c => BaseModel = c);
		var unit = db.GetUnitData(unitId);
		if (unit != null && unit.HasStand)
		{
			yield return loadModel(db.GetStandModelName(unitId), standRoot, c => stand = c);
			if (stand != null)
			{
				stand.gameObject.SetActive(false);
			}
		}
		if (BaseModel != null)
		{
			BaseModel.PlayMotion(ECharaMotion.BattleWait);
			yield return new WaitUntil(() => BaseModel.IsPlayingSuccessfully);
		}
		SetAuraSize(BaseAuraSize);
		IsLoadComplete = true;
	}

	IEnumerator loadModel(string name, Transform parent, System.Action<CharaController> done)
	{
		var res = ResourceManager.LoadAssetAsync<GameObject>(name);
		yield return new WaitUntil(() => res.IsDone);
		var src = res.GetAsset<GameObject>();
		if (src != null)
		{
			done(Instantiate(src, parent, false).GetComponent<CharaController>());
		}
	}

	public void SetCurrentAction(EMotion action)
	{
		SetCurrentAction(action, EMotion.Base);
	}

	/// <summary>
	/// Plays action; an Action or Win is followed by postAction (None keeps the last pose).
	/// </summary>
	public void SetCurrentAction(EMotion action, EMotion postAction)
	{
		next = postAction;
		if (coAction != null)
		{
			StopCoroutine(coAction);
			coAction = null;
		}
		play(action);
		if (action == EMotion.Action || action == EMotion.Win)
		{
			coAction = StartCoroutine(thenNext());
		}
	}

	/// <summary>
	/// The motion after the current action.
	/// </summary>
	public void SetNextAction(EMotion action)
	{
		next = action;
		if (coAction == null)
		{
			play(action);
		}
	}

	IEnumerator thenNext()
	{
		yield return new WaitForSeconds(ActionTime);
		coAction = null;
		play(next);
	}

	void play(EMotion motion)
	{
		if (BaseModel == null)
		{
			return;
		}
		switch (motion)
		{
			case EMotion.Base:
			case EMotion.Charge:
				BaseModel.PlayMotion(ECharaMotion.BattleWait);
				break;
			case EMotion.Action:
				BaseModel.PlayMotion(ECharaMotion.Atk);
				break;
			case EMotion.Win:
				BaseModel.PlayMotion(ECharaMotion.Wait);
				break;
		}
	}

	/// <summary>
	/// The stand comes up and attacks; StandPrioActionDone turns true when it has.
	/// </summary>
	public void MoveStandUp()
	{
		StandPrioActionDone = false;
		if (coStand != null)
		{
			StopCoroutine(coStand);
		}
		coStand = StartCoroutine(standAction());
	}

	IEnumerator standAction()
	{
		if (stand != null)
		{
			stand.gameObject.SetActive(true);
			stand.PlayMotion(ECharaMotion.Atk);
		}
		yield return new WaitForSeconds(ActionTime);
		if (stand != null)
		{
			stand.gameObject.SetActive(false);
		}
		StandPrioActionDone = true;
		coStand = null;
	}

	/// <summary>
	/// Stops every animator of the model where it is.
	/// </summary>
	public void PauseAnimation()
	{
		foreach (var anim in GetComponentsInChildren<Animator>())
		{
			anim.speed = 0f;
		}
	}

	public void ShowAura()
	{
		auraRoot.SetActive(true);
	}

	public void HideAura()
	{
		HideAura(false);
	}

	/// <param name="reset">Also shrinks the aura back to its base size.</param>
	public void HideAura(bool reset)
	{
		auraRoot.SetActive(false);
		if (reset)
		{
			SetAuraSize(BaseAuraSize);
		}
	}

	public void SetAuraSize(float size)
	{
		AuraSize = size;
		auraRoot.transform.localScale = Vector3.one * size;
	}

	public void SetStandScale(float scale)
	{
		StandScale = scale;
		standRoot.localScale = Vector3.one * scale;
	}

	/// <summary>
	/// Tints the model with color and fades the tint out over time.
	/// </summary>
	public void PlayColorFlash(float time, Color color)
	{
		StartCoroutine(colorFlash(time, color));
	}

	IEnumerator colorFlash(float time, Color color)
	{
		var renderers = charaRoot.GetComponentsInChildren<Renderer>();
		for (float t = 0; t < time; t += Time.deltaTime)
		{
			float k = t / time;
			var c = new Color(Mathf.Lerp(color.r, 1f, k), Mathf.Lerp(color.g, 1f, k), Mathf.Lerp(color.b, 1f, k), Mathf.Lerp(color.a, 1f, k));
			foreach (var r in renderers)
			{
				r.material.color = c;
			}
			yield return null;
		}
		foreach (var r in renderers)
		{
			r.material.color = Color.white;
		}
	}

	public void PlayShake()
	{
		StartCoroutine(shake());
	}

	IEnumerator shake()
	{
		var origin = charaRoot.localPosition;
		for (float t = 0; t < ShakeTime; t += Time.deltaTime)
		{
			var power = ShakeSize * (1f - t / ShakeTime);
			charaRoot.localPosition = origin + new Vector3(Random.Range(-power, power), Random.Range(-power, power), 0f);
			yield return null;
		}
		charaRoot.localPosition = origin;
	}

	/// <summary>
	/// Moves the model to newRoot and the stand to newStandRoot over time.
	/// </summary>
	public void ChangeRoots(GameObject newRoot, GameObject newStandRoot, float time)
	{
		MatchPosComplete = false;
		StartCoroutine(changeRoots(newRoot.transform, newStandRoot.transform, time));
	}

	IEnumerator changeRoots(Transform newRoot, Transform newStandRoot, float time)
	{
		Vector3 from = charaRoot.position, standFrom = standRoot.position;
		for (float t = 0; t < time; t += Time.deltaTime)
		{
			float r = Mathf.Sin(t / time * Mathf.PI / 2);
			charaRoot.position = Vector3.Lerp(from, newRoot.position, r);
			standRoot.position = Vector3.Lerp(standFrom, newStandRoot.position, r);
			yield return null;
		}
		charaRoot.position = newRoot.position;
		standRoot.position = newStandRoot.position;
		MatchPosComplete = true;
	}
}
