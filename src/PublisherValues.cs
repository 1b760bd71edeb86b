/// <summary>
/// Values the publisher tunes: times in seconds, flags and the store page.
/// </summary>
public static class PublisherValues
{
	public static readonly float RecoveryTime = 1800f;
	public static readonly float FreeBoostCoolDown = 86400f;
	public static readonly bool ShowBannerInTutorials = false;
	public static readonly bool AskRating = true;
	public const string GooglePlayStoreUrl = "market://details?id=com.example.game";
}
