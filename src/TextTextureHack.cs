/*
 * Keeps a UI Text readable when Unity rebuilds a font texture. It re-requests the text's
 * characters in the rebuilt font and tells the Text to redraw, and it listens only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Text))]
public class TextTextureHack : MonoBehaviour {
    private Text text;
    
    private void Awake() {
        text = GetComponent<Text>();
    }

    private void OnEnable() {
        Font.textureRebuilt += ResetText;
    }

    private void OnDisable() {
        Font.textureRebuilt -= ResetText;
    }

    private void ResetText(Font f) {
        f.RequestCharactersInTexture(text.text, text.fontSize, text.fontStyle);
        text.FontTextureChanged();
    }
}
