/*
 * Serializable description of one piece type: its category and visual, the effect and parameters
 * for its constant, match and tap behavior, and flags for color, dragging, gravity, matching,
 * overriding, bomb removal and scoring.
 */
using System;

[Serializable]
public class PieceTypeData
{
	public int PieceTypeId;
	public EPieceCategory PieceCategory;
	public string VisualPrefab;
	public string HelpTextKey;
	public EPieceEffectType ConstantEffectId;
	public int ConstantParamA;
	public int ConstantParamB;
	public int ConstantShapeId;
	public EPieceEffectType MatchEffectId;
	public int MatchParamA;
	public int MatchParamB;
	public int MatchShapeId;
	public EPieceEffectType TapEffectId;
	public int TapParamA;
	public int TapParamB;
	public int TapShapeId;
	public int MatchablePieceId;
	public Boolean HasColor;
	public Boolean CanDrag;
	public Boolean HasGravity;
	public Boolean BlocksGravity;
	public Boolean MatchesWithSelf;
	public Boolean CanMatchNormal;
	public Boolean CanOverride;
	public Boolean DeletableByBomb;
	public Boolean ScoreOnNormalErase;
	public Boolean ScoreOnSkillErase;

	public PieceTypeData () { }

	public string HelpImageName { get { return HelpTextKey; } }
	/// <summary>
	/// One key per piece type, so PieceTypeId 7 gives PieceHelp_7.
	/// </summary>
	public string HelpSaveKey { get { return "PieceHelp_" + PieceTypeId; } }
}
