using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>
	/// ヘッダーのコイン数. Counts toward the player's coins.
	/// </summary>
	public class UICoin : MonoBehaviour
	{
		[SerializeField]
		public Text text;			// コイン数

		UIDigits digits;

		private System.Collections.IEnumerator Start()
		{
			yield return new WaitUntil(() => ResourceManager.IsMasterDataReady && ResourceManager.IsPlayerDataReady);

			if (digits == null)
			{
				digits = new UIDigits(this.text, ResourceManager.PlayerData.Coins, "N0");
			}
		}

		private void Update()
		{
			if (digits != null)
			{
				digits.Update(ResourceManager.PlayerData.Coins);
			}
		}

		/// <summary>
		/// Shows val at once; the display then counts from it to the player's coins.
		/// </summary>
		public void SetDirect(int val)
		{
			if (digits == null)
			{
				digits = new UIDigits(this.text, val, "N0");
			}
			digits.SetDirect(val);
		}
	}
}
