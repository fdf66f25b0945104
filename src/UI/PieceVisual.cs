/*
 * Drives the look of one puzzle piece. SetParent must come first: it binds the piece whose sprite
 * lists, cell size and effect layer the other methods read, and it moves the three fixed effects
 * onto that layer. The base sprite depends on the piece type's colour, on the stand state and on
 * the character's secondary colour, so both SetPieceType and ShowStand refresh it. PlayFold starts
 * a slide that Update advances in game time, and the effect flags read the OneShotEffect timers.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What a piece shows: its panel, character icon, frame, hint, pulse and stand marks, and its
/// erase, change and remove effects.
/// </summary>
public class PieceVisual : MonoBehaviour
{
	public GameObject VisualRoot;
	public Image BaseImage;
	public Image CharaImage;
	public Image CoverImage;
	public GameObject CharaIcons;
	public GameObject Frame;
	public GameObject Hint;
	public GameObject Pulse;
	public GameObject Stand;
	public GameObject DisabledCover;
	public GameObject ModelRoot;
	public OneShotEffect EraseEffect;
	public OneShotEffect ChangeEffect;
	public OneShotEffect RemoveEffect;
	// Aura colours by EPanelColor; the second list is for a second character of the same colour.
	public Color[] AuraColorList;
	public Color[] AuraColorList2;

	/// <summary>
	/// Kept so that ShowStand can rebuild the base sprite; until SetPieceType is called it is null
	/// and UpdateBaseSprite does nothing.
	/// </summary>
	private PieceType pieceType;
	private OneShotEffect skillEffect;
	private Vector3 foldFrom;
	private Vector3 foldOffset;
	private float foldTime;
	private float foldTimer;
	/// <summary>
	/// The x scale last given to SetScaleAndPos, compared with the next one to tell growth from
	/// shrinking.
	/// </summary>
	private float currentScale = 1f;

	public PieceBase ParentPiece { get; private set; }
	public bool IsStandState { get; private set; }
	/// <summary>
	/// Also true before any fold, since foldTimer starts at zero.
	/// </summary>
	public bool IsAnimDone { get { return foldTimer <= 0f; } }
	public bool IsSkillEffectPlaying { get { return skillEffect != null && !skillEffect.IsComplete; } }
	public bool IsEraseEffectPlaying { get { return !EraseEffect.IsComplete; } }
	public bool IsChangeEffectPlaying { get { return !ChangeEffect.IsComplete; } }
	public bool IsRemoveEffectPlaying { get { return !RemoveEffect.IsComplete; } }

	public void SetParent(PieceBase parentPiece)
	{
		ParentPiece = parentPiece;
		// The effects play on the piece's effect layer, so they outlive the panel they leave.
		EraseEffect.transform.SetParent(parentPiece.EffectRoot.transform, false);
		ChangeEffect.transform.SetParent(parentPiece.EffectRoot.transform, false);
		RemoveEffect.transform.SetParent(parentPiece.EffectRoot.transform, false);
		HideEffects();
	}

	public void SetPieceType(PieceType type)
	{
		pieceType = type;
		// Cleared first so that a type without a character leaves no old icon behind.
		CharaImage.sprite = null;
		if(type.Chara != null)
		{
			CharaImage.sprite = ResourceManager.LoadAsset<Sprite>(type.Chara.Chara.CharaIconName);
		}
		SetCharaIconsVisible(type.Chara != null);
		UpdateBaseSprite();
	}

	private void UpdateBaseSprite()
	{
		if(pieceType == null)
		{
			return;
		}
		bool secondary = pieceType.Chara != null && pieceType.Chara.UseSecondaryColor;
		Sprite[] sprites;
		if(IsStandState)
		{
			sprites = secondary ? ParentPiece.PanelFollowUpSprites2 : ParentPiece.PanelFollowUpSprites;
		}
		else
		{
			sprites = secondary ? ParentPiece.PanelBaseSprites2 : ParentPiece.PanelBaseSprites;
		}
		// The piece colour, cast to int, indexes the chosen list, so every list needs an entry for
		// each colour that pieces use.
		BaseImage.sprite = sprites[(int)pieceType.Color];
	}

	public void SetPieceVisible(bool set)
	{
		VisualRoot.SetActive(set);
	}

	public void SetModelVisible(bool set)
	{
		ModelRoot.SetActive(set);
	}

	public void SetCoverTexture(Sprite overlayTexture)
	{
		CoverImage.sprite = overlayTexture;
		CoverImage.gameObject.SetActive(overlayTexture != null);
	}

	public void SetCharaTexture(Sprite charaTexture)
	{
		CharaImage.sprite = charaTexture;
	}

	public void SetCharaIconsVisible(bool set)
	{
		CharaIcons.SetActive(set);
	}

	public void SetBGTexture(Sprite baseTexture)
	{
		BaseImage.sprite = baseTexture;
	}

	public void SetScaleAndPos(Vector3 pos, Vector3 scale)
	{
		transform.localPosition = pos;
		transform.localScale = scale;
		// A piece that grows into a bigger square plays the size-up sound of its size.
		if(scale.x > currentScale && scale.x >= 2f)
		{
			// A scale of 6 or more plays SizeUp3, 4 up to 6 plays SizeUp2, and 2 up to 4 plays
			// SizeUp1; for example, growing from 1 to 4 plays SizeUp2.
			SoundId se = scale.x >= 6f ? SoundId.SE_0980_SizeUp3 : scale.x >= 4f ? SoundId.SE_0970_SizeUp2 : SoundId.SE_0960_SizeUp1;
			CriAudioManager.Instance.PlaySound(se, false);
		}
		currentScale = scale.x;
	}

	/// <summary>
	/// Slides the panel by diff cells over foldTime; IsAnimDone turns true at the end.
	/// </summary>
	public void PlayFold(Vector3 diff, float foldTime)
	{
		float size = ParentPiece.BasePieceSize;
		foldFrom = transform.localPosition;
		// diff counts cells, so with a BasePieceSize of 100 a diff of (1, -2) slides the panel by
		// (100, -200) in local units.
		foldOffset = new Vector3(diff.x * size, diff.y * size, 0f);
		this.foldTime = foldTime;
		foldTimer = foldTime;
		CriAudioManager.Instance.PlaySound(SoundId.SE_0810_Fold1, false);
	}

	public void PlaySkillEraseEffect(GameObject prefab)
	{
		// Only one skill effect is kept; a new one destroys the old one.
		if(skillEffect != null)
		{
			Destroy(skillEffect.gameObject);
		}
		GameObject obj = EngineBehaviour.InstantiatePrefab(prefab, ParentPiece.EffectRoot, false);
		skillEffect = obj.GetComponent<OneShotEffect>();
		skillEffect.PlayEffect();
	}

	public void PlayEraseEffect()
	{
		EraseEffect.PlayEffect();
	}

	public void PlayChangeEffect(float speed)
	{
		ChangeEffect.PlayEffect(speed);
	}

	public void PlayRemoveEffect()
	{
		RemoveEffect.PlayEffect();
	}

	public void HideEffects()
	{
		EraseEffect.gameObject.SetActive(false);
		ChangeEffect.gameObject.SetActive(false);
		RemoveEffect.gameObject.SetActive(false);
		if(skillEffect != null)
		{
			skillEffect.gameObject.SetActive(false);
		}
	}

	public void SetDisabled(bool set)
	{
		DisabledCover.SetActive(set);
	}

	public void ShowFrame(bool set)
	{
		Frame.SetActive(set);
	}

	public void ShowHint(bool set)
	{
		Hint.SetActive(set);
	}

	public void ShowPulse(bool set)
	{
		Pulse.SetActive(set);
	}

	public void ShowStand(bool set)
	{
		IsStandState = set;
		Stand.SetActive(set);
		UpdateBaseSprite();
	}

	private void Update()
	{
		if(foldTimer <= 0f)
		{
			return;
		}
		foldTimer -= Engine.GameDeltaTime;
		// The rate runs from 0 to 1 and is set to 1 on the last frame, so the panel lands exactly
		// at foldFrom + foldOffset; for example, a foldTime of 0.5 with 0.2 left gives a rate of
		// 0.6.
		float rate = foldTimer <= 0f ? 1f : 1f - foldTimer / foldTime;
		transform.localPosition = foldFrom + foldOffset * rate;
	}
}
