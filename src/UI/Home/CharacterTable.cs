using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.Home
{
	/// <summary>
	/// The unit table of the character select page: one icon per character, paged by flick. A
	/// character with several units shows one folder icon that opens them in the folder.
	/// </summary>
	public class CharacterTable : MonoBehaviour
	{
		public Transform listRoot;
		/// <summary>An empty page that lays out the icons put in it.</summary>
		public GameObject pagePrefab;
		public int iconsPerPage = 15;
		public float pageWidth = 640;

		const string IconName = "CharacterSelectIcon";

		CharacterSelect chrSelect;
		ulong[] unitIds;
		List<ulong[]> groups = new List<ulong[]>();
		List<GameObject> pages = new List<GameObject>();
		List<CharacterIcon> icons = new List<CharacterIcon>();
		FlickCtl flickCtl;

		public ulong CurrentId { get; private set; }
		public CharacterIcon SelectedIcon { get; private set; }
		public bool PageMoving { get { return flickCtl != null && flickCtl.IsMoved; } }

		public IEnumerator Setup(CharacterSelect chrSelect, ulong[] unitIds)
		{
			this.chrSelect = chrSelect;
			this.unitIds = (ulong[])unitIds.Clone();

			for (int i = 0; i < pages.Count; i++)
			{
				Destroy(pages[i]);
			}
			pages.Clear();
			icons.Clear();
			CurrentId = 0;
			SelectedIcon = null;

			// Units sharing id / 10000 are one character.
			groups.Clear();
			var order = new List<ulong>();
			var byChara = new Dictionary<ulong, List<ulong>>();
			for (int i = 0; i < unitIds.Length; i++)
			{
				var no = unitIds[i] / 10000;
				if (!byChara.ContainsKey(no))
				{
					byChara[no] = new List<ulong>();
					order.Add(no);
				}
				byChara[no].Add(unitIds[i]);
			}
			for (int i = 0; i < order.Count; i++)
			{
				groups.Add(byChara[order[i]].ToArray());
			}

			var prefab = HomeScene.Instance.GetCharacterIconObj(IconName);
			var coLoad = new List<Coroutine>();
			for (int i = 0; i < groups.Count; i++)
			{
				if (i % iconsPerPage == 0)
				{
					var page = Instantiate(pagePrefab, listRoot, false);
					page.transform.localPosition = new Vector3(pages.Count * pageWidth, 0f, 0f);
					pages.Add(page);
				}
				var icon = Instantiate(prefab, pages[pages.Count - 1].transform, false).GetComponent<CharacterIcon>();
				icons.Add(icon);
				coLoad.Add(StartCoroutine(icon.Setup(chrSelect, this, groups[i][0], groups[i].Length > 1)));
			}

			flickCtl = new FlickCtl(Engine.UiCamera, pages.Count, pages, pageWidth);
			listRoot.localPosition = flickCtl.Offset;

			for (int i = 0; i < coLoad.Count; i++)
			{
				yield return coLoad[i];
			}
		}

		/// <summary>
		/// Shows the table, rebuilt when the player's units have changed.
		/// </summary>
		public void Open(ulong[] unitIds)
		{
			gameObject.SetActive(true);
			if (this.unitIds == null || !System.Linq.Enumerable.SequenceEqual(this.unitIds, unitIds))
			{
				StartCoroutine(Setup(chrSelect, unitIds));
			}
			else
			{
				ResetTags();
			}
		}

		public void Close()
		{
			if (flickCtl != null)
			{
				flickCtl.Cancel();
				listRoot.localPosition = flickCtl.Offset;
			}
			if (chrSelect != null && chrSelect.chrFolder.gameObject.activeSelf)
			{
				chrSelect.chrFolder.Close();
				chrSelect.chrFolder.gameObject.SetActive(false);
			}
		}

		void Update()
		{
			if (flickCtl != null && flickCtl.Update())
			{
				listRoot.localPosition = flickCtl.Offset;
			}
		}

		public void OnClickedArrow(int n)
		{
			if (flickCtl == null)
			{
				return;
			}
			var page = flickCtl.CurrentPage + (n == 0 ? -1 : 1);
			if (0 <= page && page < pages.Count)
			{
				flickCtl.ChangeCurrentPage(page, false);
				HomeScene.PlaySound(SoundId.SE_0090_SlideUI);
			}
		}

		public void OnPointerDown(BaseEventData eventData, ulong unit_id, bool isFolder)
		{
			if (flickCtl != null)
			{
				flickCtl.OnPointerDown(eventData);
			}
		}

		public void OnPointerUp(BaseEventData eventData)
		{
			// FlickCtl ends the flick itself on release.
		}

		public void OnEndDrag()
		{
		}

		/// <summary>
		/// Opens the folder of the character whose folder icon shows unit_id.
		/// </summary>
		public void OpenFolder(ulong unit_id)
		{
			if (PageMoving)
			{
				return;
			}
			var group = groups.Find(c => c[0] == unit_id);
			if (group != null)
			{
				HomeScene.PlaySound(SoundId.SE_0010_OK);
				chrSelect.chrFolder.gameObject.SetActive(true);
				StartCoroutine(chrSelect.chrFolder.Setup(chrSelect, group));
			}
		}

		/// <summary>
		/// Selects unit_id (0 for none). A unit tapped in the table goes into the current slot.
		/// </summary>
		public void SetSelected(ulong unit_id)
		{
			if (unit_id != 0 && PageMoving)
			{
				return;
			}
			CurrentId = unit_id;
			SelectedIcon = unit_id != 0 ? icons.Find(c => c.Id == unit_id) : null;
			if (unit_id != 0 && chrSelect.Current != null && chrSelect.Current.Id != unit_id)
			{
				chrSelect.Change();
			}
		}

		public void ResetTags()
		{
			var chrRooms = AppClient.GetCharacterRooms();
			for (int i = 0; i < icons.Count; i++)
			{
				icons[i].ResetTags(0, chrRooms);
			}
		}
	}
}
