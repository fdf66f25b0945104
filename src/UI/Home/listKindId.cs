namespace UI.Home
{
	/// <summary>
	/// FriendList tab; the value is also the header tab index.
	/// </summary>
	public enum listKindId
	{
		follow,
		follower,
		search,
	}
}
