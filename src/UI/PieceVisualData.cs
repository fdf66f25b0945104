using UnityEngine;

/// <summary>
/// Looks of a special piece type, on the prefab that the piece type names.
/// </summary>
public class PieceVisualData : MonoBehaviour
{
	public Sprite BaseTexture;
	public Sprite OverlayTexture;
	// Replaced by the boss icon when UseBoss1Tex or UseBoss2Tex is set.
	public Sprite CharaTexture;
	public bool UseBoss1Tex;
	public bool UseBoss2Tex;
	public GameObject EraseEffect;
}
