using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A modelled piece (a chest or bomb) that stands in for the flat panel.
/// </summary>
public class PieceVisualModel : MonoBehaviour
{
	public Animator Anim;
	public Image CharaImage;

	public PieceBase ParentPiece { get; private set; }

	public void SetParent(PieceBase parentPiece)
	{
		ParentPiece = parentPiece;
	}

	public void SetCharaType(PuzzleChara lastValidChara)
	{
		CharaImage.gameObject.SetActive(lastValidChara != null);
		if(lastValidChara != null)
		{
			CharaImage.sprite = ResourceManager.LoadAsset<Sprite>(lastValidChara.Chara.CharaIconName);
		}
	}

	public void PlayOpen()
	{
		Anim.Play("Open");
	}
}
