using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mansion3d;

namespace UI.Home
{
	/// <summary>
	/// One page of the room owner list: an icon per unit, each tagged with the room it lives in.
	/// </summary>
	public class CharacterListPanel : MonoBehaviour
	{
		/// <summary>Slots for the icons, in list order.</summary>
		public Transform[] iconRoots;

		public bool IsReady { get; private set; }

		List<CharacterIcon> icons = new List<CharacterIcon>();
		CharacterChange chrChange;
		ulong[][] list;
		string iconName;
		MansionRoom room;
		CharacterRoom[] chrRooms;

		public void SetActive(bool active)
		{
			gameObject.SetActive(active);
		}

		/// <param name="list">Per slot the unit ids it stands for; the first is shown.</param>
		/// <param name="iconName">Icon prefab loaded by HomeScene.</param>
		public void Setup(CharacterChange chrChange, ulong[][] list, string iconName, MansionRoom room, CharacterRoom[] chrRooms)
		{
			this.chrChange = chrChange;
			this.list = list;
			this.iconName = iconName;
			this.room = room;
			this.chrRooms = chrRooms;
			IsReady = false;
			if (isActiveAndEnabled)
			{
				StopAllCoroutines();
				StartCoroutine(loadIcons());
			}
		}

		// The icons load while the page is shown: switching a page off stops its loads, so a page not yet ready loads again when shown.
		void OnEnable()
		{
			if (list != null && !IsReady)
			{
				StartCoroutine(loadIcons());
			}
		}

		IEnumerator loadIcons()
		{
			for (int i = 0; i < icons.Count; i++)
			{
				Destroy(icons[i].gameObject);
			}
			icons.Clear();

			var prefab = HomeScene.Instance.GetCharacterIconObj(iconName);
			var coLoad = new List<Coroutine>();
			for (int i = 0; i < list.Length && i < iconRoots.Length; i++)
			{
				var icon = Instantiate(prefab, iconRoots[i], false).GetComponent<CharacterIcon>();
				icons.Add(icon);
				coLoad.Add(StartCoroutine(icon.Setup(chrChange, list[i][0], list[i].Length > 1, room.OwnerId, chrRooms)));
				icon.ActivateGuestTag(list[i][0] == room.GuestId && room.GuestId != 0);
			}
			for (int i = 0; i < coLoad.Count; i++)
			{
				yield return coLoad[i];
			}
			IsReady = true;
		}

		/// <summary>
		/// Marks unit_id as the unit of the current room; 0 marks none.
		/// </summary>
		public void SetSelected(ulong unit_id)
		{
			for (int i = 0; i < icons.Count; i++)
			{
				icons[i].ResetTags(unit_id, chrRooms);
			}
		}
	}
}
