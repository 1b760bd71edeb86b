/// <summary>
/// Every method is empty, and IsReady always returns false.
/// </summary>
public class YMVideo
{
	public YMVideo ()
	{
	}

	public static void Initialize (string yumiId, string channelId, string version)
	{
	}
	
	public static bool IsReady ()
	{
		return false;
	}
	
	public static void Play ()
	{
	}
}
