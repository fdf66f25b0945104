/// <summary>
/// Plain buttons (the default) or select buttons of a SelectButtonGroup: Toggle deselects when
/// pressed again, Keep stays selected.
/// </summary>
public enum EButtonType
{
	Button_Type_Normal,
	Button_Type_Select_Toggle,
	Button_Type_Select_Keep,
}
