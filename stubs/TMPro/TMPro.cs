// Stand-in for TextMeshPro: text components keep their text; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
		public void SetText(string text) { this.text = text; }
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TMP_InputField : Selectable
	{
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		public OnValidateInput onValidateInput;
		string m_text = "";

		// As in TextMeshPro, text set from code is cut to the character limit.
		public string text
		{
			get { return m_text; }
			set
			{
				m_text = value ?? "";
				if (characterLimit > 0 && m_text.Length > characterLimit) m_text = m_text.Substring(0, characterLimit);
			}
		}
		public int characterLimit { get; set; }
		public bool readOnly { get; set; }
		public void ActivateInputField() { }
	}
}
