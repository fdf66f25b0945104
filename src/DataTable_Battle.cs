/*
 * Serializable records for character skills: per-level skill parameters with shape ids and an
 * activation count, skill sets describing target, range, piece types and icons, and leader skill
 * sets keyed by trigger and type.
 */
using System;

[Serializable]
public class SkillData
{
	public int ShapeIdA;
	public int ShapeIdB;
	public int ParamA;
	public int ParamB;
	public int ParamC;
	public int ActivateCount;

	public SkillData() { }
}

[Serializable]
public class SkillSet
{
	public int SkillSetId;
	public ESkillTargetType SkillTargetType;
	public int SkillTargetPieceType;
	public ESkillRangeType SkillRangeType;
	public int PieceType;
	public int EffectPieceType;
	public ESkillType SkillType;
	public ESkillRangeIcon SkillRangeIconId;
	public ESkillTypeIcon SkillTypeIconId;

	public SkillSet() { }
}

[Serializable]
public class LeaderSkillSet
{
	public int LeaderSkillSetId;
	public ELeaderSkillTrigger LSkillTrigger;
	public ELeaderSkillType LSkillType;
	public int PieceType;

	public LeaderSkillSet() { }
}
