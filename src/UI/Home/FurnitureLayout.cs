/*
 * Shows the room's placed furniture as one icon per category slot, Wallpaper through FloorS. Start
 * instantiates an icon under each trs entry and sets ready. coSetup, run by Setup and Renew, waits
 * for ready, reloads each slot whose item changed, then hides icons whose ID is no longer in the
 * room. The preview button destroys the panel, which FurnitureChange.openLayout waits for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MessagePack;
using UnityEngine;
using UnityEngine.UI;
using Mansion3d;

namespace UI.Home
{
	public class FurnitureLayout : MonoBehaviour
	{
		public Button previreButton;
		public Transform[] trs;
		public GameObject frameObj;

		private ItemIcon[] icons;

		bool ready;

		// Use this for initialization
		void Start()
		{
			previreButton.onClick.AddListener(() =>
				onClickedPreview());
			frameObj.SetActive(false);

			var iconObj = HomeScene.Instance.GetCharacterIconObj("FurnitureIcon");
			icons = new ItemIcon[trs.Length];
			for(int i = 0; i < trs.Length; ++i) {
				var obj = GameObject.Instantiate(iconObj, trs[i], false);
				icons[i] = obj.GetComponent<ItemIcon>();
				icons[i].Id = 0;
				icons[i].image.gameObject.SetActive(false);
			}
			ready = true;
		}

		public void Setup(MansionRoom room)
		{
			StartCoroutine(coSetup(room));
		}

		IEnumerator coSetup(MansionRoom room)
		{
			yield return new WaitUntil(() =>
				ready);

			frameObj.SetActive(false);
			var iconObj = HomeScene.Instance.GetCharacterIconObj("FurnitureIcon");
			var coLoad = new List<Coroutine>();

			int[] items = room.GetFurnitureList();
			for(int i = 0; i < items.Length; ++i) {
				ItemInfo info = ResourceManager.ItemDatabase.GetInfo(items[i]);
				if(info != null && info.Id != 100000) { // テスト用アイテムは除く
					int n = (int)info.Cate;
					if(n >= (int)ItemCategory.Wallpaper && n <= (int)ItemCategory.FloorS) {
						// The slot index is the category's numeric value, so trs must be ordered
						// by ItemCategory and reach FloorS.
						int idx = n;
						if(icons[idx].Id != info.Id) {
							coLoad.Add(StartCoroutine(icons[idx].Setup(info.Id)));
							// The frame ends on the last slot whose item changed.
							frameObj.SetActive(true);
							frameObj.transform.position = icons[idx].transform.position;
						}
					}
				}
			}

			int len = coLoad.Count;
			for(int i = 0; i < len; ++i) {
				yield return coLoad[i];
			}
			for(int i = 0; i < icons.Length; ++i) {
				if(icons[i] != null) {
					var obj = icons[i].image.gameObject;
					obj.SetActive(Array.FindIndex(items, (int c) => {
						return c == icons[i].Id;
					}) >= 0);
					if(!obj.activeSelf) {
						// Hidden icons reset to Id 0 so a later Renew loads them again.
						icons[i].Id = 0;
					}
				}
			}
		}

		public void Renew(MansionRoom room)
		{
			StartCoroutine(coSetup(room));
		}

		void onClickedPreview()
		{
			Destroy(gameObject, 0.0f);
		}
	}
}
