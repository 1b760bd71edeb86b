/*
 * Fills a cutscene gallery. It configures one template button for the first list entry and clones
 * it for each remaining entry, naming every button after its cutscene. A tapped button loads the
 * scene of its own name and sets IsInStory, so Main reopens the gallery dialog on return.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gallery : MonoBehaviour {
    public static bool IsInStory = false;
    public Button FirstCutsceneButton;
    public CutsceneList List;

    void SetButton(CutsceneInfo info, Button button)
    {
        button.gameObject.name = info.Name;
        LangTextCtrl text = button.transform.GetChild(0).GetComponent<LangTextCtrl>();
        GameObject clear = button.transform.GetChild(1).gameObject;
        GameObject lockMark = button.transform.GetChild(2).gameObject;
        // An entry with no stage is always open. Otherwise its stage must be cleared; a locked
        // entry shows its unlock hint key and cannot be tapped.
        if (string.IsNullOrEmpty(info.Stage) || Base.Instance.PlayerData.Stage.GetState(info.Stage) == StageState.Clear)
        {
            text.SetKey(info.DisplayKey);
            text.SetParams(null);
            button.interactable = true;
            clear.SetActive(true);
            lockMark.SetActive(false);
        }
        else
        {
            text.SetKey(info.UnlockDisplayKey);
            if (!string.IsNullOrEmpty(info.UnlockDisplayParameter))
                text.SetParams(info.UnlockDisplayParameter);
            else
                text.SetParams(null);
            button.interactable = false;
            clear.SetActive(false);
            lockMark.SetActive(true);
        }
    }

    void Start()
    {
        // List.Infos must hold at least one entry, because the template button takes the first
        // one.
        SetButton(List.Infos[0], FirstCutsceneButton);
        for (int i = 1; i < List.Infos.Length; i++)
        {
            Button button = Instantiate<Button>(FirstCutsceneButton);
            button.transform.SetParent(transform, false);
            SetButton(List.Infos[i], button);
        }
    }

    public void OpenCutscene(Button button)
    {
        Gallery.IsInStory = true;
        Base.Instance.LoadingCtrl.LoadScene(button.gameObject.name);
    }
}
