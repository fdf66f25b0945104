/// <summary>
/// Which skill value a skill parameter text shows; None (0) means no second parameter.
/// </summary>
public enum ESkillParamType
{
	None,
	ParamA,
	ParamB,
	ParamC,
	ShapeACount,
	ShapeBCount,
	ActivateCount,
}
