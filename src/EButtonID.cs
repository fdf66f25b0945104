using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UI;
using UI.Home;
using Mansion3d;

public enum EButtonID
{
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
