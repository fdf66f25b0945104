using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
	/// <summary>
	/// メニューウィンドウ. The main menu opens the info window, the news, the help and other pages,
	/// and the profile sub-menu, whose name input is the input window.
	/// </summary>
	public class MenuWindow : MonoBehaviour
	{
		public enum Menu
		{
			Main,
			Profile,
		}

		/// <summary>Main menu buttons, in the order of MainButton.</summary>
		enum MainButton
		{
			Close,
			Info,
			News,
			Help,
			Other,
			Profile,
		}

		public Animator anim;
		/// <summary>One root per Menu; only the current one is shown.</summary>
		public GameObject[] menuRoots;
		public Button[] buttons;
		/// <summary>Profile sub-menu: opens the name input.</summary>
		public Button nameButton;
		public PlayerNameInputWindow inputWindow;

		public bool IsReady { get; private set; }
		public bool IsOpenInputWindow { get { return inputWindow.IsShowing; } }

		Menu id;
		bool inputCancelled;

		public Menu Id
		{
			get { return id; }
			set
			{
				id = value;
				for (int i = 0; i < menuRoots.Length; i++)
				{
					menuRoots[i].SetActive(i == (int)id);
				}
			}
		}

		void Start()
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				var n = (MainButton)i;
				buttons[i].onClick.AddListener(() => { onClicked(n); });
			}
			nameButton.onClick.AddListener(() => { StartCoroutine(inputName()); });
		}

		public IEnumerator Open()
		{
			Id = Menu.Main;
			HomeScene.PlaySound(SoundId.SE_0050_Open);
			anim.Play("IN");
			yield return null;
			yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
			IsReady = true;
		}

		/// <summary>
		/// Plays the closing clip and destroys the window.
		/// </summary>
		public void Close()
		{
			IsReady = false;
			StartCoroutine(close());
		}

		IEnumerator close()
		{
			HomeScene.PlaySound(SoundId.SE_0060_Close);
			anim.Play("OUT");
			yield return null;
			yield return new WaitUntil(() => anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f);
			Destroy(gameObject);
		}

		/// <summary>
		/// The name input closes itself on OK with a valid name, which is then saved.
		/// </summary>
		IEnumerator inputName()
		{
			inputCancelled = false;
			inputWindow.Name = ResourceManager.PlayerData.Name;
			inputWindow.ShowWindow();
			yield return new WaitUntil(() => !inputWindow.IsShowing);
			if (!inputCancelled)
			{
				AppClient.SavePlayerName(inputWindow.Name);
			}
		}

		/// <summary>
		/// Closes the name input without saving.
		/// </summary>
		public IEnumerator CloseInputWindow()
		{
			inputCancelled = true;
			inputWindow.HideWindow(false);
			yield return new WaitUntil(() => !inputWindow.IsShowing);
		}

		void onClicked(MainButton n)
		{
			if (!IsReady || EngineSingleton<AppClient>.Instance.IsDialogActive)
			{
				return;
			}

			HomeScene.PlaySound(SoundId.SE_0010_OK);
			switch (n)
			{
				case MainButton.Close:
					HomeScene.Instance.CloseMenuWindow();
					break;
				case MainButton.Info:
					HomeScene.Instance.OpenInfoWindow();
					break;
				case MainButton.News:
					HomeScene.Instance.OpenWebViewNewsTop();
					break;
				case MainButton.Help:
					// The page changes once the menu is closed.
					HomeScene.Instance.RegisterNextPage(PageId.Help);
					Close();
					break;
				case MainButton.Other:
					HomeScene.Instance.RegisterNextPage(PageId.Other);
					Close();
					break;
				case MainButton.Profile:
					Id = Menu.Profile;
					break;
			}
		}
	}
}
