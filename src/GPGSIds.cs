/// <summary>
/// Holds achievement ID strings as compile-time constants, so callers refer to them by name and
/// each value is inlined where it is used.
/// </summary>
public static class GPGSIds
{
	public const string achievement_test_01 = "ACHIEVEMENT_ID_PLACEHOLDER_01";

	public const string achievement_test_02 = "ACHIEVEMENT_ID_PLACEHOLDER_02";

	public const string achievement_test_03 = "ACHIEVEMENT_ID_PLACEHOLDER_03";

	public const string achievement_test_04 = "ACHIEVEMENT_ID_PLACEHOLDER_04";
}
