// Stand-in for the Growthbeat SDK: it accepts calls.
public class Growthbeat
{
	static readonly Growthbeat instance = new Growthbeat();

	public static Growthbeat GetInstance() { return instance; }
	public void SetLoggerSilent(bool silent) { }
}
