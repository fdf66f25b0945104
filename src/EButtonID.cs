/// <summary>
/// What a ButtonBase does; None (the default) for buttons that are not handled by id.
/// </summary>
public enum EButtonID
{
	None,
	Common_Back,
	Common_Window_No,
	Common_Window_Cancel,
	Stage_Pause_Retire,
	Common_Window_Ok,
	Stage_Pause,
	Stage_Special,
	Stage_Special_Sub,
	Common_Window_Yes,
	DataTrans_Password,
	DataTrans_Facebook,
	DataTrans_Twitter,
	Title_TermsOfService,
	Title_PrivacyPolicy,
	Title_Start,
	Title_TakeOver,
	Title_Contact,
	Title_Cache,
}
