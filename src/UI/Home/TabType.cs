/*
 * Three tab kinds, numbered 0 to 2 in declared order.
 */
namespace UI.Home
{
	public enum TabType
	{
		DAILY,
		OVERALL,
		EVENT,
	}
}
