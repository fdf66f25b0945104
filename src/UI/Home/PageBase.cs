using UnityEngine;

namespace UI.Home
{
	/// <summary>
	/// A page of the home scene. HomeScene shows one page at a time; a page asks for another one by
	/// setting Selected, and HomeScene switches once the fade-out has finished.
	/// </summary>
	public class PageBase : MonoBehaviour
	{
		/// <summary>Width of one flick page; FlickCtl uses the same default.</summary>
		public static float PAGE_WIDTH { get { return 640; } }

		/// <summary>A page that sets this is destroyed when left and loaded again on the next visit.</summary>
		public bool DiscardCache { get; protected set; }
		public bool IsReady { get; protected set; }
		/// <summary>The page asked for; None while it asks for nothing.</summary>
		public PageId Selected { get; set; } = PageId.None;
		/// <summary>The page that was current before this one.</summary>
		public PageId Previous { get; set; } = PageId.None;
		public bool IsSelected { get { return Selected != PageId.None; } }

		public virtual void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		/// <summary>
		/// Called by HomeScene after the page is hidden; the request that left it has been served.
		/// </summary>
		public virtual void Leave()
		{
			Selected = PageId.None;
		}

		/// <summary>Each page handles the header and footer buttons it uses.</summary>
		public virtual void OnClicked(HomeScene.ButtonId id)
		{
		}

		/// <summary>Pages with a first-visit help override this.</summary>
		public virtual void OpenSpotTutorial()
		{
		}

		protected virtual void OnEnable()
		{
		}

		/// <summary>
		/// Index of name in buttonNames by exact match, or -1.
		/// </summary>
		public int GetButtonId(string[] buttonNames, string name)
		{
			for(int i = 0; i < buttonNames.Length; i++)
			{
				if(buttonNames[i] == name)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
