/*
 * Keeps per-stage progress for one ID as a map from stage name to a three-int list of state, stars
 * and score, persisted as JSON in a stage folder under the persistent data path. Update and Sync
 * only raise existing values and set needSave when something changes; Save writes the file only
 * when that flag is set. The file for the ID "me" is DES-encrypted and Base64-encoded, while other
 * IDs are stored as plain JSON. StageScore wraps one stored list for callers.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using MiniJSON;

/// <summary>
/// Reads a stored list in the order state, star, score, so the list must hold at least three
/// values.
/// </summary>
public class StageScore {
	public StageScore(List<int> valueArray) {
		State = (StageState)valueArray [0];
		Star = valueArray [1];
		Score = valueArray [2];
	}

	public StageState State { get; set; }

	public int Score { get; set; }

	public int Star { get; set; }
}

public class StageData : IEnumerable {

	private bool needSave;
	private string dataDir;
	/// <summary>
	/// Each value is [state, star, score]; this index order is shared by Update, Sync, Print and
	/// StageScore.
	/// </summary>
	private Dictionary<string, List<int>> record = new Dictionary<string, List<int>>();

	public string ID { get; set; }

	public bool NeedSave {
		get {
			return needSave;
		}
	}

	/// <summary>
	/// Creates the stage folder up front so later saves can write into it.
	/// </summary>
	public StageData(string id) {
		ID = id;
		dataDir = Path.Combine(Application.persistentDataPath, "stage");
		if (!Directory.Exists(dataDir)) {
			Directory.CreateDirectory(dataDir);
		}
	}

	IEnumerator IEnumerable.GetEnumerator() {   
		return record.Keys.GetEnumerator();
	}

	/// <summary>
	/// Stages with no record count as locked.
	/// </summary>
	public StageState GetState(string stage) {
		if (!record.ContainsKey(stage))
			return StageState.Lock;
		return (StageState) record[stage][0];
	}

	public StageScore Get(string stage) {
		if (!record.ContainsKey(stage))
			return null;

		return new StageScore(record[stage]);
	}
		
	/// <summary>
	/// Lock is never stored. Each field keeps its maximum: with [1, 2, 500], Update(stage,
	/// (StageState)1, 3, 400) yields [1, 3, 500]. State compares by its int value.
	/// </summary>
	public void Update(string stage, StageState state, int star = 0, int score = 0) {
		if (state == StageState.Lock)
			return;
		
		if (!record.ContainsKey(stage)) {
			needSave = true;
			record[stage] = new List<int>(){(int) state, star, score};
		} else {
			if (star > record[stage][1]) {
				needSave = true;
				record[stage][1] = star;
			}
			if (score > record[stage][2]) {
				needSave = true;
				record[stage][2] = score;
			}
			if ((int)state > record[stage][0]) {
				needSave = true;
				record[stage][0] = (int) state;
			}
		}
	}

	static byte[] bytes = null;
	/// <summary>
	/// Derives the key bytes once from a fixed string by adding 13 times the index to each byte and
	/// then reversing the array; the same bytes serve as both key and IV in Encrypt and Decrypt.
	/// </summary>
	static StageData() {
		bytes = System.Text.Encoding.ASCII.GetBytes("sqzncubi");
		for (int i = 0; i < bytes.Length; i++) {
			bytes [i] = (byte)(bytes [i] + i * 13);
		}
		System.Array.Reverse (bytes);
	}

	public void Load() {
		string path = Path.Combine(dataDir, ID + ".json");
		if (File.Exists(path)) {
			// Any read, decrypt or parse error is logged and leaves the record as it was, possibly
			// partly filled by LoadJson.
			try {
				if (ID =="me") {
					LoadJson(Decrypt(File.ReadAllText(path)));
				} else {
					LoadJson(File.ReadAllText(path));
				}
			}
			catch {
				Debug.LogError(path + " loading failed");
			}
		}
	}

	public void Delete() {
		string path = Path.Combine(dataDir, ID + ".json");
		File.Delete(path);
	}

	public void Save() {
		if (needSave) {
			SaveJson();    
			needSave = false;
		}
	}

	public void DeleteAll() {
		needSave = true;
		record.Clear();
	}

	public string GetJsonStr () {
		return Json.Serialize(record);
	}

	public void SaveJson() {
		if (ID == "me") {
			File.WriteAllText(Path.Combine(dataDir, ID + ".json"), Encrypt(GetJsonStr()));
		} else {
			File.WriteAllText(Path.Combine(dataDir, ID + ".json"), GetJsonStr());
		}
	}

	public void LoadJson(string jsonstr) {
		// Marks the data dirty so the next Save writes it back in the format chosen by ID.
		needSave = true;
		var dict = Json.Deserialize( jsonstr ) as Dictionary<string, object>;
		// Keys in the file replace existing lists; keys absent from the file are kept.
		foreach ( var kv in dict ) {
			record[ kv.Key ] = new List<int>();
			var list = kv.Value as List<object>;
			foreach ( var str in list ) {
				record[ kv.Key ].Add( int.Parse( str.ToString() ) );
			}
		}
	}

	/// <summary>
	/// Merges another JSON copy element by element, keeping the larger of each value; unknown
	/// stages are copied in whole.
	/// </summary>
	public void Sync(string jsonstr) {
		var dict = Json.Deserialize( jsonstr ) as Dictionary<string, object>;
		foreach ( var kv in dict ) {
			var list = kv.Value as List<object>;
			if (record.ContainsKey(kv.Key)) {
				for (int i = 0; i < list.Count; i++) {
					int v = int.Parse( list[ i ].ToString() );
					if (v > record[kv.Key][i]) {
						record [kv.Key] [i] = v;
						needSave = true;
					}
				}
			}
			else {
				record [kv.Key] = new List<int> ();
				foreach (var str in list) {
					record [kv.Key].Add (int.Parse (str.ToString ()));
				}
				needSave = true;
			}
		}
	}

	public void Print() {
		foreach (var r in record) {
			Debug.Log("record[" + r.Key + "]: [" + r.Value[0] + ", " + r.Value[1] + ", " + r.Value[2] + "]");
		}
	}

	private string Encrypt(string originalString) {
		if (String.IsNullOrEmpty(originalString)) {
			return String.Empty;
		}
		DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
		MemoryStream memoryStream = new MemoryStream ();
		var cryptoStream = new CryptoStream (memoryStream, 
			cryptoProvider.CreateEncryptor (bytes, bytes), CryptoStreamMode.Write);
		StreamWriter writer = new StreamWriter (cryptoStream);
		writer.Write (originalString);
		writer.Flush ();
		// FlushFinalBlock writes the last padded block; the buffer is read only up to Length
		// because GetBuffer can return unused trailing bytes.
		cryptoStream.FlushFinalBlock ();
		writer.Flush ();
		return Convert.ToBase64String (memoryStream.GetBuffer (), 0, (int)memoryStream.Length);
	}

	private string Decrypt(string cryptedString) {
		if (String.IsNullOrEmpty(cryptedString)) {
			return String.Empty;
		}
		DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
		MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String( cryptedString ) );
		var cryptoStream = new CryptoStream (memoryStream, 
			cryptoProvider.CreateDecryptor (bytes, bytes), CryptoStreamMode.Read);
		StreamReader reader = new StreamReader (cryptoStream);
		return reader.ReadToEnd ();
	}
}
