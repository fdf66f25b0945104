/// <summary>
/// Index of a button in FriendProfileWindow.buttons.
/// </summary>
public enum ProfileButtonId
{
	back,
	friendRoom,
	setDelFollow,
	search,
}
