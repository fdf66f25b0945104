using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace TMPro
{
	public partial class TMP_Text : UnityEngine.UI.MaskableGraphic
	{
		public virtual string text { get; set; }
		public void SetText(string text) { throw new System.NotImplementedException(); }
	}
	public partial class TextMeshProUGUI : TMPro.TMP_Text
	{
	}
	public partial class TMP_InputField : UnityEngine.UI.Selectable
	{
		public TMP_InputField.OnValidateInput onValidateInput;
		public string text { get; set; }
		public int characterLimit { get; set; }
		public bool readOnly { get; set; }
		public void ActivateInputField() { throw new System.NotImplementedException(); }
	}
}
