using Amazon;

/// <summary>
/// Where the remote save lives. The identity pool id is the publisher's own and is not kept here.
/// </summary>
public static class RemoteKeys
{
	public const string TableName = "PlayerStage";
	public const string CognitoId = "";
	public static readonly RegionEndpoint Region = RegionEndpoint.USEast1;
}
