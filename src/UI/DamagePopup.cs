using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number that rises from where damage or coins were scored and disappears after a while.
/// </summary>
public class DamagePopup : MonoBehaviour
{
	public Text BlueText;
	public Text YellowText;
	public float Duration;
	// Distance the number rises over its Duration.
	public float RiseHeight;

	private Vector3 basePos;
	private float timer;

	public bool IsVisible { get { return gameObject.activeSelf; } }

	public void SetBasePos(Vector3 position)
	{
		basePos = position;
		transform.position = position;
	}

	public void ShowBlue(ulong damage)
	{
		Show(BlueText, YellowText, string.Format("{0:n0}", damage));
	}

	public void ShowYellow(int coin)
	{
		Show(YellowText, BlueText, string.Format("{0:n0}", coin));
	}

	private void Show(Text shown, Text hidden, string text)
	{
		shown.text = text;
		shown.gameObject.SetActive(true);
		hidden.gameObject.SetActive(false);
		timer = Duration;
		gameObject.SetActive(true);
	}

	private void Update()
	{
		timer -= Engine.GameDeltaTime;
		if(timer <= 0f)
		{
			gameObject.SetActive(false);
			return;
		}
		transform.position = basePos + new Vector3(0f, RiseHeight * (1f - timer / Duration), 0f);
	}
}
