/*
 * Keeps player records in a DynamoDB table and signs players in with Facebook, using a Cognito
 * identity obtained from the Facebook token. Awake sets up the profile folder, wires the AWS SDK
 * into Unity and starts the Facebook SDK. Connect, or a stored auto-connect action, leads to
 * OnFBLogin, which resolves the identity and builds the client. Load, Save and Delete then key
 * items by "CID" set to that identity, and BatchLoad queries one player at a time through
 * "FBID-index". Objects map to attributes by reflection over public string and byte[] properties.
 * The isLoading, isBatchLoading and isSaving flags answer an overlapping call with null or false
 * at once instead of queuing it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using MiniJSON;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using Unity.IO.Compression;

public class DynamoDBAgent : MonoBehaviour, IRemoteDatabase
{
	public DynamoDBAgent ()
	{
	}

	/// <summary>
	/// On a pause with the SDK ready, an app activation is reported to Facebook.
	/// </summary>
	void OnApplicationPause (bool isPaused)
	{
		if (isPaused && FB.IsInitialized) {
			FB.ActivateApp ();
		}
	}

	void Awake ()
	{
		profileFullDir = Application.persistentDataPath + "/" + profileDir;
		if (!Directory.Exists (profileFullDir)) {
			Directory.CreateDirectory (profileFullDir);
		}
		// The AWS SDK is registered with this GameObject and set to send over UnityWebRequest
		// before OnFBLogin builds any client.
		UnityInitializer.AttachToGameObject (gameObject);
		AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWebRequest;
		DDBLog ("Awake: " + FB.IsInitialized);
		// When the SDK is not yet initialized, FBInitCallback runs once it is and may continue a
		// stored auto-connect.
		if (!FB.IsInitialized) {
			DDBLog ("FB Not Initialized");
			FB.Init (FBInitCallback, OnHideUnity);
		} else {
			DDBLog ("FB Initialized");
			FB.ActivateApp ();
		}
	}

	/// <summary>
	/// Resolves the Cognito identity for the current Facebook token. If an identity is already
	/// known, the callback gets the Facebook id at once. While another resolution is running, the
	/// callback gets null and is not queued.
	/// </summary>
	void OnFBLogin (UnityAction<string> callback, string oldId)
	{
		string fbid = AccessToken.CurrentAccessToken.UserId;
		if (!String.IsNullOrEmpty (identity)) {
			callback (fbid);
			return;
		}

		if (isGettingIdentity) {
			callback (null);
			return;
		}

		tableName = RemoteKeys.TableName;
		credentials = new CognitoAWSCredentials (RemoteKeys.CognitoId, RemoteKeys.Region);
		// When the logged-in Facebook id differs from oldId, cached credentials are cleared so the
		// earlier user's Cognito identity is not reused.
		if (fbid != oldId) {
			credentials.Clear ();
		}
		credentials.AddLogin ("graph.facebook.com", AccessToken.CurrentAccessToken.TokenString);
		client = new AmazonDynamoDBClient (credentials, RemoteKeys.Region);
		// The flag is cleared in the callback on both success and failure, so a failed attempt
		// does not block the next one.
		isGettingIdentity = true;
		credentials.GetIdentityIdAsync (delegate(AmazonCognitoIdentityResult<string> result) {
			isGettingIdentity = false;
			if (result.Exception == null) {
				identity = result.Response;
				callback (fbid);
			} else {
				callback (null);
			}
		});
	}

	/// <summary>
	/// Downloads the picture URL and saves the texture as "&lt;id&gt;.png" under profileDir.
	/// Nothing is written when the request reports an error.
	/// </summary>
	IEnumerator FetchProfilePic (string id, string url)
	{
		using (WWW www = new WWW (url)) {
			yield return www;

			if (string.IsNullOrEmpty (www.error)) {
				Common.SaveTextureToFile (www.texture, profileDir + "/" + id + ".png");
			}
		}
	}

	//Init the FB SDK
	void FBInitCallback ()
	{
		// The login path continues only if the user is already logged in and SetAutoConnectAction
		// has stored a callback.
		DDBLog ("FBInitCallback");
		if (FB.IsInitialized) {
			DDBLog ("FB Initialized");
			FB.ActivateApp ();
			if (FB.IsLoggedIn && autoConnectAction != null) {
				OnFBLogin (autoConnectAction, autoFbid);
			}
		} else {
			DDBLog ("Failed to Initialize the Facebook SDK");
		}
	}

	/// <summary>
	/// Called when the Facebook SDK hides or shows the game; game time stops while it is hidden.
	/// </summary>
	void OnHideUnity (bool isGameShown)
	{
		if (!isGameShown) {
			//Pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			//Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	public bool IsConnected ()
	{
		return FB.IsLoggedIn;
	}

	/// <summary>
	/// On a successful login the flow goes on to OnFBLogin with oldId. A cancelled or failed login
	/// calls back with null.
	/// </summary>
	public void Connect (UnityAction<string> callback, string oldId)
	{
		var permissions = new List<string> () {
			"public_profile",
			"email",
			"user_friends"
		};

		FB.LogInWithReadPermissions (permissions, result => {
			DDBLog ("FB Login: " + FB.IsLoggedIn);
			DDBLog ("FB result: " + result);

			if (FB.IsLoggedIn) {
				DDBLog ("FB User success login");
				OnFBLogin (callback, oldId);
			} else {
				DDBLog ("FB User cancelled login");
				callback (null);
			}
		});
	}

	/// <summary>
	/// Stops coroutines, including picture downloads and any running batch query, before dropping
	/// credentials and the identity, so the next login resolves its own.
	/// </summary>
	public void Disconnect (UnityAction callback)
	{
		StopAllCoroutines ();
		// The flag is reset here because stopping the coroutine skips the reset at the end of
		// BatchQueryCoroutine.
		isBatchLoading = false;
		if (credentials != null) {
			credentials.ClearCredentials ();
		}
		// With identity cleared, the next OnFBLogin does the full resolution instead of returning
		// early.
		identity = null;
		callback ();
	}

	/// <summary>
	/// If Facebook is already ready and logged in, and no action is stored yet, login proceeds now.
	/// Otherwise the callback and id are stored for FBInitCallback. A later call only replaces the
	/// stored values.
	/// </summary>
	public void SetAutoConnectAction (UnityAction<string> callback, string autoId)
	{
		if (FB.IsInitialized && FB.IsLoggedIn && autoConnectAction == null) {
			OnFBLogin (callback, autoId);
		}
		autoConnectAction = callback;
		autoFbid = autoId;
	}

	/// <summary>
	/// The item removed is the one whose CID is the current identity; id appears only in the log
	/// text. Nothing happens without a client, and no caller is notified either way.
	/// </summary>
	public void Delete<T> (string id)
	{
		if (client != null) {
			var request = new DeleteItemRequest {
				TableName = tableName,
				Key = new Dictionary<string, AttributeValue> {
					{ "CID", new AttributeValue { S = identity }}
				}
			};

			client.DeleteItemAsync (request, delegate(AmazonServiceResult<DeleteItemRequest, DeleteItemResponse> result) {
				if (result.Exception == null) {
					DDBLog ("Data " + id + " deleted.");
				}
			});	
		}
	}

	/// <summary>
	/// Logs each attribute with whichever of its S, N, SS, NS and B parts are set; B is shown as
	/// decompressed text.
	/// </summary>
	void PrintItem (Dictionary<string, AttributeValue> attributeList)
	{
		foreach (KeyValuePair<string, AttributeValue> kvp in attributeList) {
			string attributeName = kvp.Key;
			AttributeValue value = kvp.Value;

			DDBLog (attributeName + " " +
			(value.S == null ? "" : "S=[" + value.S + "]") +
			(value.N == null ? "" : "N=[" + value.N + "]") +
			(value.SS == null ? "" : "SS=[" + string.Join (",", value.SS.ToArray ()) + "]") +
			(value.NS == null ? "" : "NS=[" + string.Join (",", value.NS.ToArray ()) + "]") +
			(value.B == null ? "" : "B=[" + FromCompressedMemoryStream (value.B) + "]")
			);
		}
	}

	string FromCompressedMemoryStream (MemoryStream stream)
	{
		using (DeflateStream decompressionStream = new DeflateStream(stream, CompressionMode.Decompress)) {
			using (StreamReader reader = new StreamReader(decompressionStream)) {
				return reader.ReadToEnd();
			}
		}
	}

	/// <summary>
	/// Reads only public instance properties of the static type T that are string or byte[]. Null
	/// or empty strings are left out of the item.
	/// </summary>
	Dictionary<string, AttributeValue> ObjectToAttributeList<T> (T source)
	{
		var document = new Dictionary<string, AttributeValue> ();

		Type type = typeof(T);
		PropertyInfo[] properties = type.GetProperties (BindingFlags.Public | BindingFlags.Instance);
		foreach (PropertyInfo property in properties) {
			if (property.PropertyType == typeof(string)) {
				string str = (string)property.GetValue (source, null);
				if (string.IsNullOrEmpty (str) == false) {
					document.Add (property.Name, new AttributeValue { S = str });
				}
			} else if (property.PropertyType == typeof(byte[])) {
				MemoryStream stream = new MemoryStream((byte[])property.GetValue (source, null));
				document.Add (property.Name, new AttributeValue { B = stream });
			}
		}

		return document;
	}

	/// <summary>
	/// Each attribute sets the public property of the same name. S values are set as strings and B
	/// values as byte arrays; other attribute kinds are ignored.
	/// </summary>
	T AttributeListToObject<T> (Dictionary<string, AttributeValue> attributeList) where T : class, new()
	{
		T output = new T ();
		Type type = typeof(T);
		foreach (KeyValuePair<string, AttributeValue> kvp in attributeList) {
			string name = kvp.Key;
			var property = type.GetProperty (name, BindingFlags.Public | BindingFlags.Instance);
			AttributeValue value = kvp.Value;

			if (value.S != null) {
				property.SetValue (output, value.S, null);
			} else if (value.B != null) {
				property.SetValue (output, value.B.ToArray (), null);
			}
		}
		return output;
	}

	/// <summary>
	/// Reads the single item keyed by the current identity with an eventually consistent read. It
	/// returns null without a client or while another Load is pending.
	/// </summary>
	public void Load<T> (string id, UnityAction<T> callback) where T : class,new()
	{
		if (client == null || isLoading) {
			callback (null);
			return;
		}

		isLoading = true;

		var request = new GetItemRequest {
			TableName = tableName,
			Key = new Dictionary<string, AttributeValue> {
				{ "CID", new AttributeValue { S = identity }}
			},
			ConsistentRead = false
		};

		client.GetItemAsync (request, delegate(AmazonServiceResult<GetItemRequest, GetItemResponse> result) {
			isLoading = false;
			if (result.Exception == null) {
				var response = result.Response;
				Dictionary<string, AttributeValue> attributeList = response.Item;
				T output = AttributeListToObject<T> (attributeList);
				callback (output);
			} else {
				callback (null);
			}
		});
	}

	/// <summary>
	/// StartCoroutine runs the coroutine up to its first yield, so isBatchLoading is already set
	/// when this returns.
	/// </summary>
	public void BatchLoad<T> (IEnumerable<string> ids, UnityAction<IEnumerable<T>> callback) where T : class, new()
	{
		if (client == null || isBatchLoading) {
			callback (null);
			return;
		}

		StartCoroutine(BatchQueryCoroutine(ids, callback));
	}

	/// <summary>
	/// Sends one query per id and waits for each to finish before the next. Every matching item is
	/// collected. Example: with ids A, B, C, if B fails then C is never queried and the callback
	/// gets null, discarding A's results. An empty id list yields an empty list.
	/// </summary>
	IEnumerator BatchQueryCoroutine<T> (IEnumerable<string> ids, UnityAction<IEnumerable<T>> callback) where T : class, new()
	{
		isBatchLoading = true;
		bool isError = false;
		bool inRequest = false;

		var result = new List<T> ();

		foreach (string fbid in ids) {
			var request = new QueryRequest {
				TableName = tableName,
				IndexName = "FBID-index",
				KeyConditionExpression = "FBID = :fbid",
				ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
					{ ":fbid", new AttributeValue { S = fbid } }
				},
				ConsistentRead = false
			};
			inRequest = true;
			client.QueryAsync (request, delegate(AmazonServiceResult<QueryRequest, QueryResponse> queryResult) {
				inRequest = false;
				if (queryResult.Exception == null) {
					var items = queryResult.Response.Items;
					foreach (Dictionary<string, AttributeValue> item in items) {
						result.Add (AttributeListToObject<T> (item));
					}
				} else {
					isError = true;
				}
			});

			// Polls every 0.1 s until the query callback clears inRequest.
			while (inRequest) {
				yield return new WaitForSeconds (0.1f);
			}
			if (isError) {
				break;
			}
		}
		isBatchLoading = false;

		if (isError) {
			callback (null);
		} else {
			callback (result);
		}
	}

	/// <summary>
	/// Writes the item keyed by the current identity. It is refused with false without a client or
	/// while another Save is pending.
	/// </summary>
	public void Save<T> (T target, UnityAction<bool> callback) where T : class
	{
		if (client == null || isSaving) {
			callback (false);
			return;
		}

		isSaving = true;

		// CID is found on the runtime type and overwritten with the identity, so the key comes
		// from the identity whatever the object held before.
		PropertyInfo cidProperty = target.GetType ().GetProperty ("CID");
		if (cidProperty != null) {
			cidProperty.SetValue (target, identity, null);
		}

		Dictionary<string, AttributeValue> attributeList = ObjectToAttributeList<T> (target);

		var request = new PutItemRequest {
			TableName = tableName,
			// Attribute values in the item.
			Item = attributeList
		};

		client.PutItemAsync (request, delegate(AmazonServiceResult<PutItemRequest, PutItemResponse> result) {
			isSaving = false;
			if (result.Exception == null) {
				callback (true);
			} else {
				callback (false);
			}
		});
	}

	/// <summary>
	/// Only a successful request calls back; on an error the callback is never invoked.
	/// </summary>
	public void GetName (UnityAction<string> callback)
	{
		FB.API ("/me?fields=first_name", HttpMethod.GET, result => {
			if (String.IsNullOrEmpty (result.Error)) { 
				var dict = Json.Deserialize (result.RawResult) as Dictionary<string, object>;
				callback (dict ["first_name"].ToString ());
			} else {
				DDBLog ("GetName Error: " + result.Error);
			}
		});
	}

	/// <summary>
	/// Passes the raw Graph JSON to the callback, or an empty string on error.
	/// </summary>
	public void GetFriends (UnityAction<string> callback)
	{
		DDBLog ("GetFriends");
		FB.API ("/me/friends?fields=first_name", HttpMethod.GET, result => {
			if (String.IsNullOrEmpty (result.Error)) {
				DDBLog ("GetFriends: " + result.RawResult);
				callback (result.RawResult);
			} else {
				callback (String.Empty);
			}
		});

	}

	/// <summary>
	/// With redirect=false the Graph API returns JSON whose data.url names the image;
	/// FetchProfilePic then downloads and stores it.
	/// </summary>
	public void DownloadProfileTexture (string id)
	{
		DDBLog ("DownloadProfileTeture " + id);
		FB.API ("/" + id + "/picture?redirect=false&width=200&height=200", HttpMethod.GET, result => {
			if (string.IsNullOrEmpty (result.Error) && result.Texture != null) {
				var dict = result.ResultDictionary ["data"] as IDictionary;
				StartCoroutine (FetchProfilePic (id, dict ["url"] as string));
			} else {
				DDBLog ("DownloadProfileTexture Error: " + result.Error);
			}
		});
	}

	/// <summary>
	/// Reads the file FetchProfilePic saved under the same relative path, at 200 by 200.
	/// </summary>
	public Texture2D GetProfileTexture (string id)
	{
		DDBLog ("GetProfilePicture: " + id);
		return Common.LoadFileToTexture (profileDir + "/" + id + ".png", 200, 200);
	}

	void DDBLog (string message)
	{
	}

	/// <summary>
	/// Created in OnFBLogin. The client stays null until then, and Load, Save, BatchLoad and Delete
	/// treat null as not connected.
	/// </summary>
	CognitoAWSCredentials credentials;
	IAmazonDynamoDB client;
	bool isGettingIdentity = false;
	/// <summary>
	/// Cognito identity id, used as the CID key of this player's item.
	/// </summary>
	string identity;
	UnityAction<string> autoConnectAction;
	string tableName;

	bool isLoading;
	bool isBatchLoading;
	bool isSaving;

	/// <summary>
	/// Folder name for cached profile pictures; Awake creates it under the persistent data path.
	/// </summary>
	string profileDir = "profile";
	string profileFullDir = String.Empty;

	string autoFbid = String.Empty;
}
