/*
 * Static helpers shared across the game: epoch-second timestamps as strings, PNG save and load of
 * textures under the persistent data path, list joining, MD5 hex digests and the Android default
 * locale.
 */
using System.IO;
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;

public class Common {

    #region DateTime

	public static string NowTimestamp(){
		return (DateTime.UtcNow - new DateTime (1970, 1, 1)).TotalSeconds.ToString();
	}

	public static string ToUTCTimestamp(DateTime dateTime){
		return (dateTime - new DateTime (1970, 1, 1)).TotalSeconds.ToString();
	}

	public static DateTime FromTimestampUTC(string ts){
        return new DateTime(1970, 1, 1).AddSeconds(Convert.ToDouble(ts));
    }

    #endregion

    #region Texture

	public static void SaveTextureToFile(Texture2D texture, string filename){
		byte[] bytes = texture.EncodeToPNG ();
		// FileMode.Create overwrites any existing file with that name.
		FileStream fileStream = File.Open (Application.persistentDataPath + "/" + filename, FileMode.Create);
		BinaryWriter binaryWriter = new BinaryWriter (fileStream);
		binaryWriter.Write (bytes);
		fileStream.Close ();
	}

	public static Texture2D LoadFileToTexture(string filename, int w, int h){
		// Stays null when the file is missing. Otherwise LoadImage replaces the w by h placeholder
		// size with the image's own dimensions.
		Texture2D texture = default (Texture2D);
		filename = Application.persistentDataPath + "/" + filename;
		if (File.Exists (filename)) {
			byte[] fileContent = File.ReadAllBytes (filename);
			texture = new Texture2D (w, h);
			texture.LoadImage (fileContent);
		}
		return texture;
	}

    #endregion

    #region String

	public static string StringJoin<T>(string delimiter, List<T> list) {
		StringBuilder s = new StringBuilder();
		if (list != null) {
			int counter = 0;
			foreach (T item in list) {
				s.Append(item.ToString());
                // The delimiter goes after every item but the last: [1,2,3] with "," gives
                // "1,2,3". A null or empty list gives an empty string.
                if (counter < list.Count - 1)
                {
                    s.Append(delimiter);
                }
                counter++;
			}
		}
		return s.ToString();
	}

    #endregion

    #region Misc

	public static string Md5Sum(string strToEncrypt) {
		System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);

		// hash bytes
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);

		// Convert the hash bytes to a string (base 16)
		string hashString = string.Empty;

		for (int i = 0; i < hashBytes.Length; i++) {
			// Each byte becomes two lowercase hex digits; for example, 10 gives "a", padded to
			// "0a", so 16 hash bytes make 32 characters.
			hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}

		return hashString.PadLeft(32, '0');
    }

    public static string GetNativeLocale()
    {
        string locale = string.Empty;
        AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale");
        AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>( "getDefault" );
        // Java's Locale.toString yields a form such as "en_US".
        locale = obj_Locale.Call<string> ("toString"); 
		return locale;
    }
    #endregion
}
