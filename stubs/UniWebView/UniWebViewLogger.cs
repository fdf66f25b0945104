// Stand-in for UniWebView's logger: it keeps its log level.
public class UniWebViewLogger
{
	public static UniWebViewLogger Instance { get; } = new UniWebViewLogger();
	public UniWebViewLogger.Level LogLevel { get; set; }

	public enum Level
	{
		Off,
	}
}
