using UnityEngine;

/// <summary>
/// One character of the battle team as the board uses it: its piece colour, skill and counts.
/// </summary>
public class PuzzleChara
{
	public UnitInfo Chara { get; private set; }
	public EPanelColor ColorType { get; private set; }
	// A second character of the same colour is drawn with the second sprite and aura set.
	public bool UseSecondaryColor { get; private set; }
	// Added to 1 when a piece of this character scores; buff skills raise it.
	public float AttackMultiplier { get; set; }
	public GameObject SkillPrefab { get; private set; }
	public PuzzleSkillBase Skill { get; set; }
	public int PopCount { get; set; }

	public PuzzleChara(UnitInfo chara, bool useSecondaryColor, GameObject skillPrefab)
	{
		Chara = chara;
		ColorType = chara.UnitPanelColorType;
		UseSecondaryColor = useSecondaryColor;
		SkillPrefab = skillPrefab;
	}
}
