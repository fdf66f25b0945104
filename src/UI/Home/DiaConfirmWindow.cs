/*
 * Shows the player's diamond total before and after the cost, then applies or drops the refill on
 * a tap. onClicked uses the cost and stamina amount that Open stored. Close sets closing, plays
 * OUT and destroys the window.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>
	/// ダイヤ消費確認 (stamina refill). OK spends the diamonds, free ones first, and adds the
	/// stamina; Result is then 1, otherwise 0.
	/// </summary>
	public class DiaConfirmWindow : MonoBehaviour
	{
		public Animator anim;
		public TextMeshProUGUI desc;
		/// <summary>Diamonds now and after the refill.</summary>
		public TextMeshProUGUI[] priceText;
		public Button okButton;
		public Button cancelButton;

		/// <summary>
		/// Static, so it stays readable after the window destroys itself; Open resets it to 0.
		/// </summary>
		public static int Result { get; private set; }

		int diac;
		int heartc;
		bool closing;

		void Start()
		{
			okButton.onClick.AddListener(() => { onClicked(true); });
			cancelButton.onClick.AddListener(() => { onClicked(false); });
		}

		public IEnumerator Open(string text, int diac, int heartc)
		{
			Result = 0;
			this.diac = diac;
			this.heartc = heartc;

			var total = ResourceManager.PlayerData.TotalDiamonds;
			desc.text = text;
			priceText[0].text = total.ToString();
			priceText[1].text = (total - diac).ToString();

			HomeScene.PlaySound(SoundId.SE_0050_Open);
			anim.Play("IN");
			// One frame lets IN become the current state before its time is read.
			yield return null;
			yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
		}

		void onClicked(bool ok)
		{
			// Close sets closing before its first yield, so a second tap cannot charge again.
			if (closing)
			{
				return;
			}
			if (ok)
			{
				HomeScene.PlaySound(SoundId.SE_0010_OK);
				var playerData = ResourceManager.PlayerData;
				// With 30 free diamonds and a cost of 50, the 30 free ones and 20 paid ones are
				// spent.
				var free = System.Math.Min(playerData.Diamonds, diac);
				playerData.AddDiamonds(-free);
				playerData.AddPaidDiamonds(-(diac - free));
				playerData.AddStamina(heartc);
				AppClient.SaveSettings();
				Result = 1;
			}
			else
			{
				HomeScene.PlaySound(SoundId.SE_0030_Cancel);
			}
			StartCoroutine(Close());
		}

		/// <summary>
		/// Plays the closing clip and destroys the window.
		/// </summary>
		public IEnumerator Close()
		{
			if (closing)
			{
				yield break;
			}
			closing = true;
			anim.Play("OUT");
			yield return null;
			yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
			Destroy(gameObject);
		}
	}
}
