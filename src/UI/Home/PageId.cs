/*
 * Names the home scene's pages; None, declared last, stands for no page requested.
 */
namespace UI.Home
{
	public enum PageId
	{
		Mansion,
		Opdemo,
		CharacterGacha,
		BattleResult,
		BattleResultUnit,
		BattlePrepare,
		CharacterSelect,
		FurnitureGacha,
		Help,
		Other,
		FriendList,
		FriendApply,
		Battle,
		None,
	}
}
