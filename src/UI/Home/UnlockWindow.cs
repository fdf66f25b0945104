using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>
	/// 上限解放ウインドウ. Raises a character's level cap to the next level whose experience row asks
	/// a fee, paying the fee of the current cap row in coins.
	/// </summary>
	public class UnlockWindow : MonoBehaviour
	{
		public enum WindowResult
		{
			PENDING,
			OK,
			CANCEL,
		}

		public Animator anim;
		public TextMeshProUGUI desc;
		/// <summary>Cap now and after.</summary>
		public TextMeshProUGUI[] levelText;
		/// <summary>Coins now and after.</summary>
		public TextMeshProUGUI[] coinText;
		public Button okButton;
		public Button cancelButton;

		public WindowResult Result { get; private set; }

		UnitInfo unitInfo;
		int coin;
		int nextMaxLevel;
		bool closing;

		void Start()
		{
			okButton.onClick.AddListener(() => { onClicked(true); });
			cancelButton.onClick.AddListener(() => { onClicked(false); });
		}

		public void Setup(ulong unit_id, Transform parent)
		{
			transform.SetParent(parent, false);
			Result = WindowResult.PENDING;

			var charaDb = ResourceManager.CharacterDatabase;
			unitInfo = charaDb.GetUnitData(unit_id);
			var maxLevel = unitInfo.variant.MaxLevel;
			coin = (int)charaDb.GetCharacterExpDataByLevel(maxLevel).Coin;
			nextMaxLevel = getNextMaxLevel(maxLevel);

			var coins = ResourceManager.PlayerData.Coins;
			desc.text = string.Format(ResourceManager.TextDatabase.GetCommonText("UnlockMaxLevel"), unitInfo.CharacterName, coin);
			levelText[0].text = maxLevel.ToString();
			levelText[1].text = nextMaxLevel.ToString();
			coinText[0].text = coins.ToString();
			coinText[1].text = (coins - coin).ToString();
			okButton.interactable = coins >= coin && nextMaxLevel > maxLevel;

			HomeScene.PlaySound(SoundId.SE_0050_Open);
			anim.Play("IN");
		}

		/// <summary>
		/// The next level above maxLevel whose row asks a fee, or the final level when none does.
		/// </summary>
		static int getNextMaxLevel(int maxLevel)
		{
			var charaDb = ResourceManager.CharacterDatabase;
			var final = charaDb.GetCharacterFinalMaxLevel();
			for (int level = maxLevel + 1; level < final; level++)
			{
				var exp = charaDb.GetCharacterExpDataByLevel(level);
				if (exp != null && exp.Coin != 0)
				{
					return level;
				}
			}
			return System.Math.Max(maxLevel, final);
		}

		public void OnClickedBack()
		{
			onClicked(false);
		}

		void onClicked(bool ok)
		{
			if (Result != WindowResult.PENDING || closing)
			{
				return;
			}
			if (ok)
			{
				HomeScene.PlaySound(SoundId.SE_0010_OK);
				ResourceManager.PlayerData.AddCoins(-coin);
				unitInfo.variant.MaxLevel = nextMaxLevel;
				AppClient.SaveSettings();
			}
			else
			{
				HomeScene.PlaySound(SoundId.SE_0030_Cancel);
			}
			StartCoroutine(close(ok ? WindowResult.OK : WindowResult.CANCEL));
		}

		/// <summary>
		/// Result is set once the closing clip has played; the caller then destroys the window.
		/// </summary>
		IEnumerator close(WindowResult result)
		{
			closing = true;
			anim.Play("OUT");
			yield return null;
			yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
			Result = result;
		}
	}
}
