namespace UI.Home
{
	/// <summary>
	/// Which list a FriendBanner was made for.
	/// </summary>
	public enum friendModeId
	{
		follow,
		follower,
	}
}
