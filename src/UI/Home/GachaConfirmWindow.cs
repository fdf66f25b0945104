/*
 * Confirmation window for a gacha draw. Start wires the OK and Cancel child buttons by name and
 * freezes the animator. open then fills in the banner, the message and the before and after
 * balances for the chosen draw kind, and plays IN. A button or OnClickedBack sets Result, removes
 * the listeners and plays OUT, after which the object is deactivated, so IsActive turning false
 * marks Result as final.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

namespace UI.Home{
	public class GachaConfirmWindow : MonoBehaviour {
		public Transform root;
		public Animator anim;
		public TextMeshProUGUI desc;
		public RawImage bannerImage;
		public Text[] priceText;
		public Image[] priceIcon;
		public Sprite iconCoin;
		public Sprite iconDia;
		public Sprite iconTicket;

		enum ButtonId
        {
			OK = 0,
			Cancel,
		};
		GachaInfo info;
		Button[] btn;

		/// <summary>
		/// An index in this array is the ButtonId value, so the order must match the enum.
		/// </summary>
		string[] buttonNames = {
			"OKButton",
			"CancelButton",
		};

		//Search the corresponding button name from ButtonName[]
		int GetButtonId(string[] names, string name)
        {
			// Returns the position of name in names, or -1 when it is absent.
			int len = names.Length;
			for (int i = 0; i < len; ++i)
            {
				if (names[i] == name)
                {
					return i;
                }
            }
			return -1;
        }
		

		public bool IsActive{
			get{ return gameObject.activeSelf; }
		}
		public bool Result{ get; private set; }

		void Start()
        {
			//search the button
			btn = GetComponentsInChildren<Button>();
			int count = btn.Length;
			for (int i = 0; i < count; ++i)
            {
				if (btn [i] != null)
                {
					// Return the corresponding ButtonID 
					ButtonId id = (ButtonId)GetButtonId(buttonNames, btn[i].name);
					// Buttons whose names are not listed give -1, which fails this check, so they
					// get no listener.
					if (id >= 0)
					{
						//assign a button on click
						btn [i].onClick.AddListener (() => {
							onClicked (id);
						});

					}
                }
            }
			// Holds the animator still until open starts the IN animation.
			anim.speed = 0.0f;
        }

		void onClicked(ButtonId id)
        {
			switch (id)
			{
				case ButtonId.OK:
					Result = true;
					HomeScene.PlaySound(SoundId.SE_0010_OK);
					break;
				case ButtonId.Cancel:
					Result = false;
					HomeScene.PlaySound(SoundId.SE_0030_Cancel);
					break;
			}

			StartCoroutine(close());

			// remove button listeners
			int count = btn.Length;
			// Clearing the listeners right away means further taps during the closing animation
			// are ignored.
			for (int i = 0; i < count; ++i)
            {
				if (btn[i] != null)
                {
					btn[i].onClick.RemoveAllListeners();
                }
            }
        }

		// called by unity object
		public void OnClickedBack()
		{
			onClicked(ButtonId.Cancel);
		}
				
		public void Open(GachaInfo info, GachaKindInfo kind)
        {
			this.info = info;
			StartCoroutine(open(info, kind));

			switch (info.Type)
			{
				case GachaType.Premium:
					break;
				case GachaType.Normal:
					break;
				case GachaType.Box:
					break;
				case GachaType.Tutorial:
					break;
			}
		}

		IEnumerator open(GachaInfo info, GachaKindInfo kind)
        {
			// Waits until anim is assigned before filling in the window.
			yield return new WaitUntil(() => anim != null);

			// banner image
			bannerImage.texture = info.BannerTexture;

			var textDatabase = ResourceManager.TextDatabase;
			var playerData = ResourceManager.PlayerData;
			switch (kind.kind)
            {
				case GachaKind.Ticket:
					//message
					TicketInfo ticketInfo = ResourceManager.ItemDatabase.GetTicket(kind.id);
					desc.text = string.Format(textDatabase.GetCommonText("GachaConfirmTicket"), ticketInfo.Name);

					//price icon
					priceIcon[0].sprite = iconTicket;
					priceIcon[1].sprite = iconTicket;

					//prices
					var ownTicketInfo = AppClient.GetPlayerTicket(kind.id);
					// Shows the held count and one less; without ticket data, both show 0.
					if (ownTicketInfo != null)
                    {
						int num = ownTicketInfo.num;
						priceText[0].text = num.ToString();
						priceText[1].text = (num - 1).ToString();
                    }
					else
                    {
						priceText[0].text = priceText[1].text = 0.ToString();
                    }
					break;
				case GachaKind.Coin:
				case GachaKind.Coin10:
					//message
					desc.text = string.Format( textDatabase.GetCommonText ("GachaConfirmCoins"), kind.num);
					//price icon
					priceIcon[0].sprite = iconCoin;
					priceIcon[1].sprite = iconCoin;
					//prices
					priceText[0].text = playerData.Coins.ToString();
					// For example, 300 coins and a 100-coin draw show 300 and 200.
					priceText[1].text = (playerData.Coins - kind.num).ToString();
				    break;
				case GachaKind.Dia:
				case GachaKind.Dia10:
					//message
					desc.text = string.Format(textDatabase.GetCommonText("GachaConfirmDiamonds"), kind.num);
					//price icon
					priceIcon[0].sprite = iconDia;
					priceIcon[1].sprite = iconDia;
					//prices
					priceText[0].text = (playerData.Diamonds + playerData.PaidDiamonds).ToString();
					priceText[1].text = (playerData.Diamonds + playerData.PaidDiamonds - kind.num).ToString();
				    break;
				case GachaKind.PaidDia:
				case GachaKind.PaidDia10:
					//message
					desc.text = string.Format(textDatabase.GetCommonText("GachaConfirmDiamonds"), kind.num);
					//price icon
					priceIcon[0].sprite = iconDia;
					priceIcon[1].sprite = iconDia;
					//prices
					priceText[0].text = playerData.PaidDiamonds.ToString();
					priceText[1].text = (playerData.PaidDiamonds - kind.num).ToString();
				    break;
				default:
					//message
					desc.text = string.Empty;
					//prices
					priceText[0].text = playerData.Coins.ToString();
					priceText[1].text = playerData.Coins.ToString();
					break;
			}

			HomeScene.PlaySound(SoundId.SE_0050_Open);
			anim.Play("IN");
			// Undoes the speed of 0 set in Start so that IN actually plays.
			anim.speed = 1.0f;
        }
		

		IEnumerator close()
		{
			HomeScene.PlaySound(SoundId.SE_0060_Close);
			anim.Play("OUT");

			// Yields first so the animator has entered OUT before its time is checked. The loop
			// ends when the clip reaches its end.
			do
			{
				yield return null;
				AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
				if (info.normalizedTime >= 1.0f) break;
			} while (true);

			gameObject.SetActive(false);
		}
    }
} //namespace UI.Home
