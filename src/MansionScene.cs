using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mansion3d;

/// <summary>
/// The 3D mansion: its rooms, its camera, and the models the rooms share (wallpapers, furniture,
/// specials, characters), each loaded once by name.
/// </summary>
public class MansionScene : MonoBehaviour
{
	public static MansionScene Instance { get; private set; }

	public MansionCamera cam3d;
	/// <summary>Room markers, indexed by MansionRoom.RoomState.</summary>
	public GameObject[] roomStatePrefab;

	/// <summary>Set once every room has its owner and state and has started loading its models.</summary>
	public bool IsReady { get; private set; }
	public bool IsRoomsReady { get { return rooms != null && System.Array.TrueForAll(rooms, c => c.IsReady); } }

	MansionRoom[] rooms;

	Dictionary<string, GameObject> characters;
	Dictionary<int, GameObject> furnitures;
	Dictionary<int, GameObject> specials;
	Dictionary<int, Material> wallpapers;
	/// <summary>Names being loaded, so a second request waits for the first.</summary>
	HashSet<string> loading;

	const int MAX_ROOMS_PER_FLOOR = 8;

	void Awake()
	{
		Instance = this;
		characters = new Dictionary<string, GameObject>();
		furnitures = new Dictionary<int, GameObject>();
		specials = new Dictionary<int, GameObject>();
		wallpapers = new Dictionary<int, Material>();
		loading = new HashSet<string>();
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	IEnumerator Start()
	{
		yield return new WaitUntil(() => ResourceManager.IsMasterDataReady && ResourceManager.IsPlayerDataReady);

		// Rooms are numbered in hierarchy order, eight to a floor: the ninth room is 201.
		rooms = GetComponentsInChildren<MansionRoom>(true);
		for (int i = 0; i < rooms.Length; i++)
		{
			var room = rooms[i];
			room.Id = (i / MAX_ROOMS_PER_FLOOR + 1) * 100 + (i % MAX_ROOMS_PER_FLOOR + 1);

			var chrRoom = AppClient.GetCharacterRoom(room.Id);
			if (chrRoom != null)
			{
				room.OwnerId = chrRoom.Id;
				room.GuestId = chrRoom.Guest;
			}
			room.SetupModels(this);

			var status = AppClient.MansionStatus;
			if (status.IsLocked(room.Id))
			{
				StartCoroutine(room.CoSetState(MansionRoom.RoomState.Lock));
			}
			else if (status.IsUnlocked(room.Id))
			{
				StartCoroutine(room.CoSetState(MansionRoom.RoomState.Unlock));
			}
			else if (chrRoom != null && chrRoom.Event > 0)
			{
				StartCoroutine(room.CoSetState(MansionRoom.RoomState.Event));
			}
		}

		IsReady = true;
	}

	public MansionRoom FindRoom(int room)
	{
		return rooms != null ? System.Array.Find(rooms, c => c.Id == room) : null;
	}

	/// <summary>
	/// The zoomed room, or else the room nearest the camera's line of sight.
	/// </summary>
	public MansionRoom GetCurrentTargetRoom()
	{
		if (cam3d.Target != null)
		{
			return cam3d.Target;
		}

		MansionRoom nearest = null;
		float best = float.MaxValue;
		var eye = cam3d.transform.position;
		for (int i = 0; i < rooms.Length; i++)
		{
			var pos = rooms[i].transform.position;
			var d = new Vector2(pos.x - eye.x, pos.y - eye.y).sqrMagnitude;
			if (d < best)
			{
				best = d;
				nearest = rooms[i];
			}
		}
		return nearest;
	}

	/// <summary>
	/// Shows or hides the mansion's own rooms; a shop or friend room placed under the mansion stays.
	/// </summary>
	public void ActivateMansion(bool active)
	{
		for (int i = 0; i < rooms.Length; i++)
		{
			rooms[i].SetActive(active);
		}
	}

	/// <summary>
	/// The mansion is drawn only while its page is current; withCamera switches its camera too.
	/// </summary>
	public void SetActive(bool active, bool withCamera)
	{
		ActivateMansion(active);
		if (withCamera)
		{
			cam3d.camera.enabled = active;
		}
	}

	// Loaders: each asset is read once and kept for every room.
	public IEnumerator LoadRoomCharacter(string standName)
	{
		yield return load(standName, characters);
	}

	public GameObject GetRoomCharacter(string standName)
	{
		GameObject obj;
		characters.TryGetValue(standName, out obj);
		return obj;
	}

	public IEnumerator LoadRoomFurniture(int id)
	{
		yield return load(id, furnitures);
	}

	public GameObject GetRoomFurniture(int id)
	{
		GameObject obj;
		furnitures.TryGetValue(id, out obj);
		return obj;
	}

	public IEnumerator LoadRoomSpecial(int id)
	{
		yield return load(id, specials);
	}

	public GameObject GetRoomSpecial(int id)
	{
		GameObject obj;
		specials.TryGetValue(id, out obj);
		return obj;
	}

	public IEnumerator LoadRoomWallpaper(int id)
	{
		yield return load(id, wallpapers);
	}

	public Material GetRoomWallpaper(int id)
	{
		Material mat;
		wallpapers.TryGetValue(id, out mat);
		return mat;
	}

	IEnumerator load<T>(int id, Dictionary<int, T> cache) where T : Object
	{
		var name = ResourceManager.ItemDatabase.GetFileName(id);
		if (cache.ContainsKey(id))
		{
			yield break;
		}
		if (loading.Contains(name))
		{
			yield return new WaitUntil(() => cache.ContainsKey(id));
			yield break;
		}
		loading.Add(name);
		var res = ResourceManager.LoadAssetAsync<T>(name);
		yield return new WaitUntil(() => res.IsDone);
		cache[id] = res.GetAsset<T>();
		loading.Remove(name);
	}

	IEnumerator load(string name, Dictionary<string, GameObject> cache)
	{
		if (cache.ContainsKey(name))
		{
			yield break;
		}
		if (loading.Contains(name))
		{
			yield return new WaitUntil(() => cache.ContainsKey(name));
			yield break;
		}
		loading.Add(name);
		var res = ResourceManager.LoadAssetAsync<GameObject>(name);
		yield return new WaitUntil(() => res.IsDone);
		cache[name] = res.GetAsset<GameObject>();
		loading.Remove(name);
	}
}
