/*
 * Shows the heart count and a refill countdown that ticks once per second of real time. The
 * countdown restarts on enable and on every heart change.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HeartManagerUI : MonoBehaviour {
    [SerializeField] Text heartNumText;
    [SerializeField] Text countingText;
    [SerializeField] GameObject plusObj;
    [SerializeField] Button buyButton;
    public int DisplayMaxValue = 99;
    HeartManager heartMgr;
    float lefttime;

    void OnEnable()
    {
        CheckCounting();
    }

    void Start () {
        heartMgr = Base.Instance.HeartMgr;
        heartMgr.OnHeartChanged.AddListener(this.UpdateHeartNum);
        UpdateHeartNum();
    }

    void OnDestroy()
    {
        heartMgr.OnHeartChanged.RemoveListener(this.UpdateHeartNum);
    }

    void CheckCounting()
    {
        // The coroutine is started by name, so this string-based stop can end the earlier copy
        // before a new one starts.
        StopCoroutine("UpdateCounting");
        StartCoroutine("UpdateCounting");
    }

    IEnumerator UpdateCounting()
    {
        while(true)
        {
            // heartMgr is null until Start runs, because OnEnable runs first; until then the loop
            // only waits.
            if (heartMgr != null)
            {
                if (heartMgr.GetLeftTime(out lefttime) && lefttime > 0)
                {
                    // For example, 125.7 s left shows "02:05". Minutes are not capped, so 3700 s
                    // shows "61:40".
                    int sec = Mathf.FloorToInt(lefttime);
                    int min = sec / 60;
                    sec = sec % 60;
                    countingText.text = min.ToString("D2") + ":" + sec.ToString("D2");
                }
                else
                {
                    countingText.text = string.Empty;
                    // The loop ends only when no refill is pending and the hearts are full.
                    if (HeartManager.HeartCount >= HeartManager.DefaultValue)
                    {
                        break;
                    }
                }
            }
            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1));
        }
    }

    public void UpdateHeartNum()
    {
        heartNumText.text = Mathf.Clamp(HeartManager.HeartCount, 0, DisplayMaxValue).ToString();
        bool show = HeartManager.HeartCount == 0 && !Base.Instance.Settings.EnableWhite;
        plusObj.SetActive(show);
        buyButton.interactable = show;
        CheckCounting();
    }
}
