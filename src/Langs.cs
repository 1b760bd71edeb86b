/*
 * Builds per-language string tables and fonts from a serialized table whose rows are keys and
 * whose columns are languages. Read runs once, until Reset clears the tables. It fixes Arabic text
 * after the tables are built and then adds cross-language name entries. GetLangKeyValue and
 * GetLangFont are the lookups used afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArabicSupport;
using UnityEngine;

public class Langs
{
    public static Dictionary<string, Dictionary<string, string>> Dict;
	public static Dictionary<string, Font> Fonts;

    public static List<string> LangList = null;

    static bool isLoaded = false;
	public static bool IsLoaded { get { return isLoaded; } }
	
	public static void Read(SerializableLangList serializableList)
	{
		if(isLoaded)
			return;
		
		LangList = new List<string>(serializableList.Langs);
        Dict = new Dictionary<string, Dictionary<string, string>>();
		Fonts = new Dictionary<string, Font>();

		for (int i = 0; i < LangList.Count; i++)
		{
            Dictionary<string, string> langDict = new Dictionary<string, string>();
			for (int j = 0; j < serializableList.Keys.Count; j++) 
			{
                // ValueList[j] is the row for key j and Values[i] is its text in language i, so
                // each row needs one value per language and Fonts must line up with Langs.
                langDict[serializableList.Keys[j]] = serializableList.ValueList[j].Values[i];
			}
            Dict[LangList[i]] = langDict;
			Fonts[LangList[i]] = serializableList.Fonts[i];
		}

		if(Dict.ContainsKey("Arabic"))
		{
			Dictionary<string, string> arDict = Dict["Arabic"];
			foreach(string key in serializableList.Keys)
			{
				string val = arDict[key];
			    // Fixed once at load so that lookups return ready text; the second argument is
			    // true only when the text holds a {0} placeholder.
			    arDict[key] = ArabicFixer.Fix(val, val.Contains("{0}"), false);
			}
		}

        // Runs after the Arabic pass, so the Arabic name is taken in its fixed form; every
        // language must have a lang_name key or the lookup throws.
        Dictionary<string, string> replaceDict = new Dictionary<string, string>();
        foreach (var lang in Dict)
        {
            replaceDict["#" + lang.Key] = lang.Value["lang_name"];
        }
        foreach (var lang in Dict)
        {
            Dictionary<string, string> langVal = lang.Value;
            foreach (KeyValuePair<string, string> r in replaceDict)
            {
                // Every table gets every "#" entry; with English and Arabic loaded, both tables
                // gain #English and #Arabic, each holding that language's own lang_name.
                langVal[r.Key] = r.Value;
            }
        }

		isLoaded = true;
	}

    /// <summary>
    /// Clears the collections in place and lets Read load again; before any Read it does nothing.
    /// </summary>
    public static void Reset(){
        if(isLoaded){
			LangList.Clear();
	        Dict.Clear();
	        Fonts.Clear();
	        isLoaded = false;
        }
    }

    /// <summary>
	/// 取得Lang Key
    /// </summary>
    /// <returns>The lang key.</returns>
    /// <param name="key">lang key.</param>
    public static string GetLangKeyValue(string langType, string key)
    {
        // Falls back to the key itself when the language or the key is missing, so an unknown key
        // is returned as is.
        if(Dict.ContainsKey(langType) && Dict[langType].ContainsKey(key))
        {
            return Dict[langType][key];
        }
		else
			return key;
    }

	public static Font GetLangFont(string langType)
	{
		Font font = null;
		// TryGetValue leaves font null for an unknown language, and that null is what is returned.
		Fonts.TryGetValue(langType, out font);
		return font;
	}
}
