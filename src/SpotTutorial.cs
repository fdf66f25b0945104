/*
 * Tracks which one-time spot help dialogs the player has already seen, one bit per Id in the
 * 32-bit flags field. OpenDialog shows the help dialog on every call. Only on a first view does it
 * set the bit, send the whole mask to the server and save options. The per-screen Check/Open pairs
 * are thin wrappers that pass a fixed Id to Check and OpenDialog.
 */
using UnityEngine;
using UI.Home;

/// <summary>
/// スポットチュートリアル.
/// </summary>
[System.Serializable]
public class SpotTutorial {

	/// <summary>
	/// ID一覧
	/// </summary>
	public enum Id {
		/// <summary>
		/// Each member's ordinal is its bit position in flags; for example Shop is 4, so its bit is
		/// 1u &lt;&lt; 4 = 16. Reordering or inserting members would move already stored bits onto
		/// different tutorials, and the uint holds at most 32 members.
		/// </summary>
		CharacterDetail,
		MansionRoom,
		RoomDeco,
		RoomCharaSellect,
		Shop,
		Challenge,
		MissionSelect,
		MissionCardSellect,
		BattlePreparation,
		FollowList,
	}

	/// <summary>フラグ</summary>
	public uint		flags;

	public bool Check(Id id) {
		// For example flags = 17 (binary 10001) reports CharacterDetail and Shop as seen and every
		// other Id as unseen.
		return (flags & (1u << (int)id)) != 0;
	}

	public void Set(Id id) {
		flags |= 1u << (int)id;
	}

	public void OpenDialog(Id id, Transform parent, bool use_image = true) {
		
		// The dialog key is "SpotTutorial" joined with the enum name, e.g. "SpotTutorialShop". It
		// opens whether or not the tutorial was seen before.
		HomeScene.Instance.OpenHelpDialog("SpotTutorial" + id, parent, use_image);
		// Later opens of an already seen Id skip the server call and the save, so the mask is only
		// resent when a new bit appears.
		if( !Check(id) ) {
			Set(id);

			// フラグを立てて保存.
			WebApiManager.StartApiTutorialSpot(flags);
		
			AppClient.SaveOptions();
		}
	}

	/// <summary>
	/// キャラ詳細.
	/// </summary>
	public bool CheckCharacterDetail() {
		return Check(Id.CharacterDetail);
	}

	public void OpenCharacterDetail(Transform parent) {
		OpenDialog(Id.CharacterDetail, parent);
	}

	/// <summary>
	/// 共有ルーム.
	/// </summary>
	public bool CheckMansionRoom() {
		return Check(Id.MansionRoom);
	}

	public void OpenMansionRoom(Transform parent) {
		OpenDialog(Id.MansionRoom, parent);
	}

	/// <summary>
	/// ルーム装飾.
	/// </summary>
	public bool CheckRoomDeco() {
		return Check(Id.RoomDeco);
	}

	public void OpenRoomDeco(Transform parent) {
		OpenDialog(Id.RoomDeco, parent);
	}

	/// <summary>
	/// ルームオーナーキャラクター選択.
	/// </summary>
	public bool CheckRoomCharaSellect() {
		return Check(Id.RoomCharaSellect);
	}
	
	public void OpenRoomCharaSellect(Transform parent) {
		// This Id and Challenge are the only ones shown here that pass use_image as false.
		OpenDialog(Id.RoomCharaSellect, parent, false);
	}

	/// <summary>
	/// ショップ(石).
	/// </summary>
	public bool CheckShop() {
		return Check(Id.Shop);
	}

	public void OpenShop(Transform parent) {
		
		OpenDialog(Id.Shop, parent);
	}

	/// <summary>
	/// チャレンジ.
	/// </summary>
	public bool CheckChallenge() {
		return Check(Id.Challenge);
	}

	public void OpenChallenge(Transform parent) {
		OpenDialog(Id.Challenge, parent, false);
	}

	/// <summary>
	/// ミッション選択.
	/// </summary>
	public bool CheckMissionSelect() {
		return Check(Id.MissionSelect);
	}

	public void OpenMissionSelect(Transform parent) {
		OpenDialog(Id.MissionSelect, parent);
	}

	/// <summary>
	/// ミッションカード選択.
	/// </summary>
	public bool CheckMissionCardSellect() {
		return Check(Id.MissionCardSellect);
	}

	public void OpenMissionCardSellect(Transform parent) {
		OpenDialog(Id.MissionCardSellect, parent);
	}

	/// <summary>
	/// 戦闘準備.
	/// </summary>
	public bool CheckBattlePreparation() {
		return Check(Id.BattlePreparation);
	}

	public void OpenBattlePreparation(Transform parent) {
		OpenDialog(Id.BattlePreparation, parent);
	}

	/// <summary>
	/// フォローリスト.
	/// </summary>
	public bool CheckFollowList() {
		return Check(Id.FollowList);
	}

	public void OpenFollowList(Transform parent) {
		OpenDialog(Id.FollowList, parent);
	}
}
