/*
 * Collects shared helpers: file checks under the persistent data path, downloading an asset bundle
 * into the temporary cache and reopening it from there, Deflate compression of UTF-8 strings, and
 * checks on saved player progress. The daily helpers compare today's start, in seconds since
 * DateTime's zero time, with a value stored in player data under the key plus DateKeyPostfix.
 * HasDailyReward or HasDailyBonus returns that second count when a claim is allowed, and the
 * matching Save method stores such a count to start the next waiting period.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Runtime;
using System;
using UnityEngine.SceneManagement;
using System.Text;
using Unity.IO.Compression;


public static class StaticMethods {
	public static readonly string DateKeyPostfix = ".lastDate";

	public static bool FileExistsInDataPath(string path) {
		return File.Exists(Path.Combine(Application.persistentDataPath, path));
	}

	public static void DeleteFileInDataPath(string path) {
		path = Path.Combine(Application.persistentDataPath, path);
		File.Delete(path);
	}

	/// <summary>
	/// Runs as a coroutine. The bytes are saved only if they load as an asset bundle, which is then
	/// unloaded with its assets, so OpenAssetBundle must reopen the file later. The callback gets
	/// null on success, else the error text.
	/// </summary>
	public static IEnumerator DownloadAssetBundle(string url, string dest, Action<string> callback)
	{
		//Download the assetbundle
		WWW www = new WWW(url);

		yield return www;

		//Check the assetbundle loaded or not.
		AssetBundle assetBundle = null;

		if (string.IsNullOrEmpty(www.error)) {
			assetBundle = www.assetBundle;
		}

		if (assetBundle != null) {
			//============================================================
			// save to disk
			//============================================================
			var path = Path.Combine(Application.temporaryCachePath, dest);
			var fs = new FileStream(path, FileMode.Create);
			fs.Write(www.bytes, 0, www.bytes.Length);
			fs.Close();

			assetBundle.Unload(true);

			Debug.Log("File saved: "+path);

		} else {
			Debug.Log("Couldn't download resource");
		}

		callback(assetBundle != null ? null : www.error ?? "Couldn't download resource");

	}

	/// <summary>
	/// Reads from the same temporary cache folder DownloadAssetBundle writes to; a missing file or
	/// any load error yields null.
	/// </summary>
	public static AssetBundle OpenAssetBundle(string filePath) {
		byte[] bytes = null;
		try {
			bytes = File.ReadAllBytes(Path.Combine(Application.temporaryCachePath, filePath));
			return AssetBundle.LoadFromMemory(bytes);
		}
		catch {
			Debug.Log("Saved assetbundle not found");
			return null;
		}
	}

	public static void SetActiveScene(GameObject go)
	{
		SceneManager.SetActiveScene(go.scene);
	}

	/// <summary>
	/// The writer and deflate stream are disposed before ToArray so all compressed data is flushed;
	/// ToArray works even if disposing closed the MemoryStream.
	/// </summary>
	public static byte[] Compress(string input ) {
		using (var to = new MemoryStream()) {
			using (var deflate = new DeflateStream(to, CompressionMode.Compress)) {
				using (var writer = new StreamWriter(deflate, Encoding.UTF8)) {
					writer.Write(input);
				}
			}
			return to.ToArray();
		}
	}

	public static string Decompress(byte[] input) {
		using (var source = new MemoryStream(input)) {
			using (var deflate = new DeflateStream(source, CompressionMode.Decompress)) {
				using (var reader = new StreamReader(deflate, Encoding.UTF8)) {
					return reader.ReadToEnd ();
				}
			}
		}
	}

	public static bool IsDec2016() {
		DateTime datetime = DateTime.Today;
		if (datetime.Month == 12 && datetime.Year == 2016) {
			return true;
		}
		return false;
	}

	public static bool IsMainUnlocked()
	{
		// Main content counts as unlocked once the last station of the teach map is cleared; an
		// empty station list never unlocks it.
		var teachStations = Maps.Dict["teach"].StationNames;
		if (teachStations.Count > 0 && Base.Instance.PlayerData.Stage.GetState(teachStations[teachStations.Count - 1]) == StageState.Clear) {
			return true;
		}
		return false;
	}

	static double HasDaily(string key) {
		DateTime zeroTime = new DateTime(0);
		DateTime today = DateTime.Today;

		// Today's midnight as seconds since DateTime's zero time, so each day gives a value 86400
		// larger than the day before.
		double seconds = (today - zeroTime).TotalSeconds;

		if (Base.Instance.PlayerData.HasKey(key + DateKeyPostfix)) {
			double lastSeconds = Convert.ToDouble(Base.Instance.PlayerData.GetString(key + DateKeyPostfix, "0"));

			double diff = seconds - lastSeconds;
			// A stored value from today gives diff 0 and returns 0; one from yesterday gives diff
			// 86400, so the count is returned. No stored key also returns the count.
			if (diff < 86400) {
				return 0;
			}
		}
		return seconds;
	}

	public static double HasDailyReward() {
		return HasDaily("DAILYREWARD");
	}

	public static double HasDailyBonus() {
		return HasDaily("DAILYBONUS");
	}

	/// <summary>
	/// Saves player data right away so the claim time persists.
	/// </summary>
	public static void SaveDailyRewardTime(double seconds) {
		Base.Instance.PlayerData.SetString("DAILYREWARD" + DateKeyPostfix, seconds.ToString());
		Base.Instance.PlayerData.Save();
	}

	public static void SaveDailyBonusTime(double seconds) {
		Base.Instance.PlayerData.SetString("DAILYBONUS" + DateKeyPostfix, seconds.ToString());
		Base.Instance.PlayerData.Save();
	}
}
