using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Com.Google.Android.Gms.Common.Api
{
	public partial class GoogleApiClient
	{
	}
	public partial class PendingResult<R>
	{
	}
	public partial class Status
	{
	}
}
