using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class Settings : ScriptableObject {
	[Header("Product")]
	public string ProductName;
	public string BundleId;
	public string BundleVersion;
	public int BundleCode;

	[Header("Data")]
	public SerializableStageList StageList;

	public SerializableBoardList BoardList;

	public SerializableMapList MapList;

	public SerializableLangList LangList;

	public SerializableIapList IAPList;

	public SerializableNotificationList NotificationList;

	public Prerequisites Prerequisites;

	[Header("Release Options")]
	[Tooltip("Debug Functions")]
	public bool Debug;
	public bool EnableCutscene;
	public bool EnableWhite;
	public bool EnableAd = true;
	public bool EnableFacebook = true;
	public bool EnableIAP = true;
	public bool EnableGiftPack = true;
	public int MaxMapTile;
	public int MaxStation;
	public int MaxStage = 325;

	public string FacebookLink = String.Empty;
	public string TwitterLink = String.Empty;

	public string AssetBundleUrl = String.Empty;
	public uint AssetBundleManifestVersion;

	public List<CrcListSetting> CRCLists = new List<CrcListSetting>();

	public List<string> MapSequenceList = new List<string>();

	[Header("Multi Language Options")]
	public string DefaultSupportLanguage = "English";
	[HideInInspector]
	public List<string> DisableLanguageList = new List<string>();

	/// <summary>
	/// BundleVersion "1.4" with BundleCode 12 gives "1.4(12) ", which ends in a space.
	/// </summary>
	public String Version {
		get {
			return BundleVersion + "(" + BundleCode + ") ";
		}
	}

	/// <summary>
	/// Returns 1, -1 or 0. Both sides are padded to four parts, so "1.2" and "1.2.0" compare equal,
	/// and parts past the fourth are ignored.
	/// </summary>
	public static int VersionCompareTo( string version1, string version2 ) {

		int[] aSub1 = VersionParser( version1 );
		int[] aSub2 = VersionParser( version2 );

		//Iterating through each sub of the version with the least length
		for ( int i = 0; i < aSub1.Length && i < aSub2.Length; i++ ) {
			if ( aSub1[ i ] > aSub2[ i ] ) {
				//if version 1 sub is higher then version 2, version 1 is higher.
				return 1;
			} else if ( aSub1[ i ] < aSub2[ i ] ) {
				//if version 1 sub is less then version 2, version 1 is less.
				return -1;
			}
		}

		//At this point the version are queal to the length of the shorter version
		return 0;
	}

	/// <summary>
	/// Splits on '.', '(' and ')', so "1.2.3(45)" gives [1,2,3,45]. Missing parts stay 0 and
	/// non-numeric parts count as 0; the Version string "1.4(12) " gives [1,4,12,0] because its
	/// trailing space becomes a part.
	/// </summary>
	private static int[] VersionParser( string input ) {

		//Parsing version into array of ints
		string[] sVersionSubs = input.Split( new char[] { '.', '(', ')' }, StringSplitOptions.RemoveEmptyEntries );
		//At most 4 layer
		int[] version = new int[ 4 ];
		for ( int i = 0; i < sVersionSubs.Length; i++ ) {
			if ( i >= 4) {
				break;
			}
			int value = 0;
			if ( !Int32.TryParse( sVersionSubs[ i ], out value ) ) {
				//Error using the 0 value
				value = 0;
			}
			version[ i ] = value;
		}
		return version;
	}

	/// <summary>
	/// An unknown or null map gives the first entry, the last map gives an empty string, and an
	/// empty list always gives an empty string.
	/// </summary>
	public string GetNextMap( string currentMap ) {
		string nextMap = String.Empty;

		if ( MapSequenceList.Count > 0 ) {
			int currentIndex = MapSequenceList.IndexOf( currentMap );
			if (currentIndex < 0) {
				nextMap = MapSequenceList[ 0 ];
			} else if ( currentIndex + 1 < MapSequenceList.Count ) {
				nextMap = MapSequenceList[ currentIndex + 1 ];
			}
		}
		return nextMap;
	}
}
