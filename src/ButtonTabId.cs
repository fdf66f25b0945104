/// <summary>
/// Index of a button in FriendList.buttons.
/// </summary>
public enum ButtonTabId
{
	searchPlayer,
	informFriend,
}
