/*
 * Gacha page whose button handler, unless a dialog is open, sends Back to the Mansion page and the
 * character gacha button to the CharacterGacha page; it ignores every other button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	public class FurnitureGacha : GachaBase
	{
		public UIGachaBanner[] gachaBanner;

		void Start()
		{
			for(int i = 0; i < gachaBanner.Length; ++i) {
			}
		}

		public override void OnClicked(HomeScene.ButtonId id)
		{
			if(AppClient.Instance.IsDialogActive) {
				return;
			}

			switch(id) {
				case HomeScene.ButtonId.Back:
					Selected = PageId.Mansion;
					break;

				case HomeScene.ButtonId.CharacterGacha:
					Selected = PageId.CharacterGacha;
					break;
			}
		}

		// ガチャ確認ダイアログ
		public override void OpenConfirm(GachaInfo info, GachaKindInfo kind)
		{
		}

		public override void OpenDetail(GachaInfo info)
		{
		}
	}
}
