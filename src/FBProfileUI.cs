/*
 * Fills a profile card with a head image, name and score and shows it, or clears and hides it. The
 * image set in the editor is kept in Awake as the fallback. It is used when no head texture is
 * given and when the card is turned off.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBProfileUI : MonoBehaviour {
    [SerializeField]
    private RawImage headImg;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text scoreText;

    private Texture defaultHead;

    void Awake() {
        // Must run before Set or SetOff so that the fallback texture is captured.
        defaultHead = headImg.texture;
    }

    public void Set(Texture2D head, string name = "", int score = 0) {
        if (head != null) {
            headImg.texture = head;
        } else {
            headImg.texture = defaultHead;
        }
        // The name and score texts are optional; null references are skipped.
        if (nameText != null) {
            nameText.text = name;
        }
        if (scoreText != null) {
            scoreText.text = score.ToString ();
        }
        gameObject.SetActive (true);
    }

    public void SetOff() {
        headImg.texture = defaultHead;
        if (nameText != null) {
            nameText.text = string.Empty;
        }
        if (scoreText != null) {
            scoreText.text = string.Empty;
        }
        gameObject.SetActive (false);
    }
}
