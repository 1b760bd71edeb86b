/// <summary>
/// The analytics API keys per platform. They are the publisher's own and are not kept here.
/// </summary>
public static class FlurryKeys
{
	public const string iOS = "";
	public const string Android = "";
}
