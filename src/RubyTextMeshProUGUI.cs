/// <summary>
/// Text with ruby (reading) markup, e.g. a character's name over its reading.
/// </summary>
public class RubyTextMeshProUGUI : TMPro.TextMeshProUGUI
{
}
