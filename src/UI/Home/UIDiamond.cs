/*
 * Shows the player's total diamonds. Start waits until ResourceManager.IsMasterDataReady and then
 * builds a UIDigits counter. Update feeds that counter the current total every frame, so changes
 * count up or down over UIDigits.DEFAULT_TIME.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	public class UIDiamond : MonoBehaviour
	{
		[SerializeField]
		public Text text;			// 石数

		[SerializeField]
		public Button plusButton;	//追加ボタンの表示/非表示を切り替える

		private System.Collections.IEnumerator Start()
		{
			// ResourceManagerの起動待ち
			yield return new WaitUntil(() => ResourceManager.IsMasterDataReady);

			// カウント表示開始
			digits = new UIDigits(this.text, ResourceManager.PlayerData.TotalDiamonds, "N0");
		}

		private void Update()
		{
			// digits stays null until the wait in Start ends.
			if (digits != null)
			{
				digits.Update(ResourceManager.PlayerData.TotalDiamonds);
			}
		}

		public void EnablePlusButton(bool enable)
		{
			plusButton.enabled = enable;
		}

		UIDigits digits;
		static System.Func<bool> bhv;
	}
}
