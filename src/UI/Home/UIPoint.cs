using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>
	/// ヘッダーのポイント数. Counts toward the player's shopping points.
	/// </summary>
	public class UIPoint : MonoBehaviour
	{
		[SerializeField]
		public Text text;			// ショッピングポイント

		UIDigits digits;

		private System.Collections.IEnumerator Start()
		{
			yield return new WaitUntil(() => ResourceManager.IsMasterDataReady && ResourceManager.IsPlayerDataReady);

			if (digits == null)
			{
				digits = new UIDigits(this.text, ResourceManager.PlayerData.ShoppingPoint, "N0");
			}
		}

		private void Update()
		{
			if (digits != null)
			{
				digits.Update(ResourceManager.PlayerData.ShoppingPoint);
			}
		}

		/// <summary>
		/// Shows val at once; the display then counts from it to the player's shopping points.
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
