/*
 * Fills the team button's two slots with character icons. Each call destroys that slot's old icon,
 * puts a new one from iconPrefab under the slot's root, yields the icon's Setup and then hides its
 * level text.
 */
using System.Collections;
using UnityEngine;

namespace UI.Home
{
	/// <summary>
	/// The footer's team button: icons of the team's leader and sub character.
	/// </summary>
	public class UITeamButton : MonoBehaviour
	{
		public GameObject iconPrefab;
		public Transform leaderRoot;
		public Transform subRoot;

		// [0] leader, [1] sub
		CharacterIcon[] icons = new CharacterIcon[2];

		public void SetTeamLeader(ulong unit_id)
		{
			StartCoroutine(setIcon(0, leaderRoot, unit_id));
		}

		public void SetTeamSub(ulong unit_id)
		{
			StartCoroutine(setIcon(1, subRoot, unit_id));
		}

		IEnumerator setIcon(int slot, Transform root, ulong unit_id)
		{
			if (icons[slot] != null)
			{
				Destroy(icons[slot].gameObject);
			}
			var obj = Instantiate(iconPrefab, root, false);
			icons[slot] = obj.GetComponent<CharacterIcon>();
			yield return icons[slot].Setup(unit_id);
			icons[slot].ActivateLevelText(false);
		}
	}
}
