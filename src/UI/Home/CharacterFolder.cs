using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.Home
{
	/// <summary>
	/// The folder of one character on the character select page: an icon for each of its units.
	/// </summary>
	public class CharacterFolder : MonoBehaviour
	{
		public Transform iconRoot;

		const string IconName = "CharacterSelectIcon";

		CharacterSelect chrSelect;
		List<CharacterIcon> icons = new List<CharacterIcon>();
		bool moved;

		public ulong CurrentId { get; private set; }
		public CharacterIcon SelectedIcon { get; private set; }

		public IEnumerator Setup(CharacterSelect chrSelect, ulong[] unitIds)
		{
			this.chrSelect = chrSelect;
			Close();

			var prefab = HomeScene.Instance.GetCharacterIconObj(IconName);
			var coLoad = new List<Coroutine>();
			for (int i = 0; i < unitIds.Length; i++)
			{
				var icon = Instantiate(prefab, iconRoot, false).GetComponent<CharacterIcon>();
				icons.Add(icon);
				coLoad.Add(StartCoroutine(icon.Setup(chrSelect, this, unitIds[i])));
			}
			for (int i = 0; i < coLoad.Count; i++)
			{
				yield return coLoad[i];
			}
		}

		/// <summary>
		/// Removes the icons; the caller hides the folder.
		/// </summary>
		public void Close()
		{
			for (int i = 0; i < icons.Count; i++)
			{
				Destroy(icons[i].gameObject);
			}
			icons.Clear();
			CurrentId = 0;
			SelectedIcon = null;
		}

		public void OnPointerDown(BaseEventData eventData, ulong unit_id)
		{
			moved = false;
		}

		/// <summary>A drag has begun, so the press is no tap.</summary>
		public void OnPointerMove()
		{
			moved = true;
		}

		public void OnPointerUp(BaseEventData eventData)
		{
			// The press ends with the click or the end of the drag that follow.
		}

		public void OnEndDrag()
		{
			moved = false;
		}

		/// <summary>
		/// Selects unit_id (0 for none). A unit tapped in the folder goes into the current slot.
		/// </summary>
		public void SetSelected(ulong unit_id)
		{
			if (unit_id != 0 && moved)
			{
				return;
			}
			CurrentId = unit_id;
			SelectedIcon = unit_id != 0 ? icons.Find(c => c.Id == unit_id) : null;
			if (unit_id != 0 && chrSelect != null && chrSelect.Current != null && chrSelect.Current.Id != unit_id)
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
