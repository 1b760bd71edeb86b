/*
 * Static wrappers over Unity's PlayerPrefs that pass each key and value straight through. Only the
 * bool pair adds a step: it stores a bool as an int. Flush calls PlayerPrefs.Save to write pending
 * changes to disk.
 */
using UnityEngine;

/// <summary>
/// The player's saved values, kept in PlayerPrefs; a bool is stored as 1 or 0.
/// </summary>
public static class PP
{
	public static bool HasKey (string key)
	{
		return PlayerPrefs.HasKey (key);
	}

	public static void DeleteKey (string key)
	{
		PlayerPrefs.DeleteKey (key);
	}

	public static void DeleteAll ()
	{
		PlayerPrefs.DeleteAll ();
	}

	public static void Flush ()
	{
		PlayerPrefs.Save ();
	}

	public static void SetBool (string key, bool value)
	{
		PlayerPrefs.SetInt (key, value ? 1 : 0);
	}

	public static bool GetBool (string key)
	{
		return GetBool (key, false);
	}

	public static bool GetBool (string key, bool defaultValue)
	{
		// Any nonzero stored int reads as true, so a key set to 5 by SetInt gives true. A missing
		// key returns the default, stored as 1 or 0.
		return PlayerPrefs.GetInt (key, defaultValue ? 1 : 0) != 0;
	}

	public static void SetInt (string key, int value)
	{
		PlayerPrefs.SetInt (key, value);
	}

	public static int GetInt (string key)
	{
		// A missing key gives 0, PlayerPrefs' own default.
		return PlayerPrefs.GetInt (key);
	}

	public static int GetInt (string key, int defaultValue)
	{
		return PlayerPrefs.GetInt (key, defaultValue);
	}

	public static void SetString (string key, string value)
	{
		PlayerPrefs.SetString (key, value);
	}

	public static string GetString (string key)
	{
		return PlayerPrefs.GetString (key);
	}

	public static string GetString (string key, string defaultValue)
	{
		return PlayerPrefs.GetString (key, defaultValue);
	}
}
