/*
 * One purchase button on a gacha banner. Setup picks the price icon and label from the
 * GachaKindInfo and shows the remaining-count and paid-diamond tags from the GachaInfo. It then
 * rebinds the click to open the gacha's confirmation for that kind. The click does nothing until
 * the banner texture is set on info, and nothing while the gacha is busy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	public class UIGachaButton : MonoBehaviour
	{
		public Button								btn;
		public TMPro.TextMeshProUGUI				btnText;
		public Image								priceIcon;
		public TMPro.TextMeshProUGUI				priceText;
		public GameObject							limitedTag;
		public GameObject							remainTag;
		public TMPro.TextMeshProUGUI				remainText;
		public GameObject							paidDiaTag;

		private GachaBase							gacha;
		private GachaInfo							info;

		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		public void EnableButton(bool enable)
		{
			btn.enabled = enable;
		}

		public void Setup(GachaBase gacha, GachaInfo info, GachaKindInfo kind)
		{
			this.gacha	= gacha;
			this.info	= info;

			switch (kind.kind)
			{
				case GachaKind.Ticket:
					// gacha.priceIcon is indexed by currency: 0 for coins, 1 for every diamond
					// kind, 2 for tickets.
					priceIcon.sprite = gacha.priceIcon[2];
					break;
					
				case GachaKind.Coin:
				case GachaKind.Coin10:
					priceIcon.sprite = gacha.priceIcon[0];
					break;

				case GachaKind.Dia:
				case GachaKind.Dia10:
				case GachaKind.PaidDia:
				case GachaKind.PaidDia10:
					priceIcon.sprite = gacha.priceIcon[1];
					break;
			}



			priceText.text = kind.num.ToString();

			switch (kind.kind)
			{
				case GachaKind.Coin:
				case GachaKind.Dia:
				case GachaKind.PaidDia:
				case GachaKind.Ticket:
					btnText.text = ResourceManager.TextDatabase.GetCommonText("GashaBuy");
					break;
					
				case GachaKind.Coin10:
				case GachaKind.Dia10:
				case GachaKind.PaidDia10:
					btnText.text = ResourceManager.TextDatabase.GetCommonText("GashaBuy10");
					break;
			}

			if (limitedTag != null)
			{
				limitedTag.SetActive(false);
			}

			if (remainTag != null)
			{
				if (remainText != null)
				{
					// The tag appears only when LimitCount is above zero; its text switches to the
					// "GashaRemainZero" entry once RemainCount reaches zero.
					remainTag.SetActive(info.LimitCount > 0);
					if (info.RemainCount > 0)
					{
						remainText.text = string.Format(
							ResourceManager.TextDatabase.GetCommonText("GashaRemainCount"),
							info.RemainCount);
					}
					else
					{
						remainText.text = ResourceManager.TextDatabase.GetCommonText("GashaRemainZero");
					}
				}
				else
				{
					remainTag.SetActive(false);
				}
			}
			
			if (paidDiaTag != null)
			{
				paidDiaTag.SetActive(kind.IsPaidDia);
			}

			// UIGachaBanner.Reset calls Setup again on the same button, so old listeners are
			// cleared to keep one click from opening several confirmations.
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(() => { onClicked(kind); });
		}

		private void onClicked(GachaKindInfo kind)
		{
			if (info.BannerTexture != null && !gacha.IsBusy)
			{
				HomeScene.PlaySound(SoundId.SE_0010_OK, false);
				gacha.OpenConfirm(info, kind);
			}
		}
	}
}
