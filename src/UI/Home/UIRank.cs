using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>
	/// ヘッダーの屋敷ランク. Shows the mansion level and the progress to the next one, and follows
	/// the mansion experience as it is counted up.
	/// </summary>
	public class UIRank : MonoBehaviour
	{
		public TextMeshProUGUI levelText;
		public Image expGauge;
		/// <summary>Where the experience particle flies to.</summary>
		public Transform center;

		public Transform Center { get { return center; } }

		ulong shownExp = ulong.MaxValue;
		Coroutine coZoom;

		private IEnumerator Start()
		{
			yield return new WaitUntil(() => ResourceManager.IsMasterDataReady && ResourceManager.IsPlayerDataReady);
			ForceUpdate();
		}

		private void Update()
		{
			if (shownExp != ulong.MaxValue && shownExp != AppClient.GetMansionExp())
			{
				ForceUpdate();
			}
		}

		/// <summary>
		/// Redraws level and gauge from the saved mansion status at once.
		/// </summary>
		public void ForceUpdate()
		{
			shownExp = AppClient.GetMansionExp();
			levelText.text = AppClient.GetMansionLevel().ToString();
			expGauge.fillAmount = Mathf.Clamp01(ResourceManager.MansionDatabase.GetMansionExpRate(shownExp));
		}

		public void ZoomIn(float time)
		{
			zoom(1.2f, time);
		}

		public void ZoomOut(float time)
		{
			zoom(1f, time);
		}

		void zoom(float scale, float time)
		{
			if (coZoom != null)
			{
				StopCoroutine(coZoom);
			}
			coZoom = StartCoroutine(coScale(scale, time));
		}

		IEnumerator coScale(float scale, float time)
		{
			var from = transform.localScale;
			var to = Vector3.one * scale;
			float t = 0;
			while (t < time)
			{
				t += Time.deltaTime;
				transform.localScale = Vector3.Lerp(from, to, Mathf.Clamp01(t / time));
				yield return null;
			}
			transform.localScale = to;
			coZoom = null;
		}
	}
}
