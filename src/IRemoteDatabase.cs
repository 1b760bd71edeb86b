using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The remote save and the friends list behind a sign-in, as PlayerData, FriendsData and the debug panel use them.
/// </summary>
public interface IRemoteDatabase
{
	bool IsConnected ();
	void Connect (UnityAction<string> callback, string oldId);
	void Disconnect (UnityAction callback);
	void SetAutoConnectAction (UnityAction<string> callback, string autoId);
	void Delete<T> (string id);
	void Load<T> (string id, UnityAction<T> callback) where T : class, new();
	void BatchLoad<T> (IEnumerable<string> ids, UnityAction<IEnumerable<T>> callback) where T : class, new();
	void Save<T> (T target, UnityAction<bool> callback) where T : class;
	void GetName (UnityAction<string> callback);
	void GetFriends (UnityAction<string> callback);
	void DownloadProfileTexture (string id);
	Texture2D GetProfileTexture (string id);
}
