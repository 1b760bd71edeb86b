/*
 * Swaps an Image's sprite per language, using two parallel lists of language keys and sprites that
 * share an index. SetSprite keeps the lists aligned by replacing an existing entry or appending to
 * both. UpdateAllLangImageCtrl refreshes every loaded instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Image))]
public class LangImageCtrl : MonoBehaviour {
    [HideInInspector]
    public List<string> LangTypeList = new List<string> ();
    [HideInInspector]
    public List<Sprite> SpriteList = new List<Sprite> ();

	// Use this for initialization
	void Start () {
        UpdateUI (LangManager.GetLanguage ());
	}

    public void UpdateUI(string langType) {
        // An unknown language yields null, which clears the image's sprite.
        GetComponent<Image> ().sprite = GetSprite (langType);
    }

    public void SetSprite(string langType, Sprite sprite) {
        int index = LangTypeList.IndexOf (langType);
        if (index >= 0) {
            SpriteList [index] = sprite;
        } else {
            LangTypeList.Add (langType);
            SpriteList.Add (sprite);
        }
    }

    public Sprite GetSprite(string langType) {
        Sprite sprite = null;
        int index = LangTypeList.IndexOf (langType);
        if (index >= 0) {
            sprite = SpriteList [index];
        }
        return sprite;
    }

    public static void UpdateAllLangImageCtrl (string langType)
    {
        // FindObjectsOfTypeAll also returns components on inactive objects, so hidden images are
        // updated too. Instances with any hide flag set are left out.
        Object[] objs = Resources.FindObjectsOfTypeAll(typeof(LangImageCtrl));
        foreach (Object o in objs) {
            if (o.hideFlags == HideFlags.None) {
                (o as LangImageCtrl).UpdateUI (langType);
            }
        }
    }
}
