/*
 * Keeps the heart count in PlayerData and refills it up to DefaultValue, one heart per
 * RecoveryTime seconds. The next refill moment is stored as an absolute UTC timestamp, so time
 * spent with the game closed is counted on the next CheckRecovery. Each change goes through
 * ChangeHeart, which raises OnHeartChanged and sets or cancels the empty-hearts notification. The
 * caller then saves and calls CheckRecovery to restart or stop the timer coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HeartManager : MonoBehaviour {
    private float RecoveryTime = PublisherValues.RecoveryTime;
    public static int DefaultValue = 5;
    public static readonly string HeartKey = "HEART";
    public static readonly string HeartNextTimeKey = "HEART.nextTime";

    public static int HeartCount
    {
        get { return Base.Instance.PlayerData.GetInt(HeartKey, DefaultValue); }
    }
    public UnityEvent OnHeartChanged = new UnityEvent();

    //Returns the timestamp that lies the given number of seconds after the current UTC time
    public static string LeftSecTimestamp(float leftSec)
    {
        return (DateTime.UtcNow.AddSeconds(leftSec)-new DateTime(1970,1,1,0,0,0)).TotalSeconds.ToString(CultureInfo.InvariantCulture);
    }

    //Returns the number of seconds after the current UTC time from the given timestamp
    public static float LeftSecFromTimestamp(string ts)
    {
        double sec = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
        return (float)(Convert.ToDouble(ts, CultureInfo.InvariantCulture) - sec);
    }

    void Start()
    {
        CheckRecovery();
    }

    void OnEnable()
    {
        Base.Instance.Notify.OnReset.AddListener(OnResetNotifications);
    }

    void OnDisable()
    {
        Base.Instance.Notify.OnReset.RemoveListener(OnResetNotifications);
    }

    void OnResetNotifications()
    {
        if (HeartCount==0)
        {
            Base.Instance.Notify.CreateDynamic("heartfull_title");
        }
    }

    public bool GetLeftTime(out float lefttime)
    {
        // An empty string means no refill is pending. The returned time can be negative when the
        // moment has passed but CheckRecovery has not run yet.
        string ts = Base.Instance.PlayerData.GetString(HeartNextTimeKey);
        if (ts.Length > 0)
        {
            lefttime = LeftSecFromTimestamp(ts);
            return true;
        }
        lefttime = 0;
        return false;
    }

    private void CheckRecovery()
    {
        PlayerData playerdata = Base.Instance.PlayerData;
        // At or above DefaultValue, including extra hearts from AddHeart, the timer is cleared and
        // no refill happens.
        if (HeartCount < DefaultValue)
        {
            string t = playerdata.GetString(HeartNextTimeKey);
            if (t.Length <= 0)
            {
                playerdata.SetString(HeartNextTimeKey, LeftSecTimestamp(RecoveryTime));
                playerdata.Save();
                StartRecoveryCounting(RecoveryTime);
            }
            else
            {
                float left = LeftSecFromTimestamp(t);
                if (left > 0)
                {
                    StartRecoveryCounting(left);
                }
                else
                {
                    // Catches up on missed refills. With RecoveryTime 600 and left -1300, starting
                    // from 1 heart, the loop adds 3 hearts and leaves left at 500, so the next
                    // refill is due in 500 s. Starting from 4 hearts, it stops after one heart,
                    // the count reaches 5 and the timer is cleared.
                    int recovered = 0;
                    while( left < 0 && HeartCount+recovered<DefaultValue)
                    {
                        left += RecoveryTime;
                        recovered += 1;
                    }
                    ChangeHeart(HeartCount+recovered);
                    if (HeartCount<DefaultValue)
                    {
                        playerdata.SetString(HeartNextTimeKey, LeftSecTimestamp(left));
                        StartRecoveryCounting(left);
                    }
                    else
                    {
                        playerdata.SetString(HeartNextTimeKey, string.Empty);
                        StopRecoveryCounting();
                    }
                    playerdata.Save();
                    
                }
            }
        }
        else
        {
            playerdata.SetString(HeartNextTimeKey, string.Empty);
            playerdata.Save();
            StopRecoveryCounting();
        }
    }

    private void StartRecoveryCounting(float t)
    {
        // StopAllCoroutines ends every coroutine on this component, so only one Recovery wait runs
        // at a time.
        StopRecoveryCounting();
        StartCoroutine(Recovery(t));
    }

    private void StopRecoveryCounting()
    {
        StopAllCoroutines();
    }

    IEnumerator Recovery(float t)
    {
        // When the wait ends, CheckRecovery runs again; it adds any heart that is due and
        // schedules the next wait.
        yield return new WaitForSystemSeconds(t);
        CheckRecovery();
    }

    public void AddHeart(int amount)
    {
        ChangeHeart(HeartCount + amount);
        Base.Instance.PlayerData.Save();
        CheckRecovery();
    }

    public bool UseHeart()
    {
        // Refuses at zero, so the count never goes negative through this path.
        if (HeartCount > 0)
        {
            ChangeHeart(HeartCount - 1);
            Base.Instance.PlayerData.Save();
            CheckRecovery();
            return true;
        }
        else
        {
            return false;
        }

    }

    public void Reset()
    {
        ChangeHeart(DefaultValue);
        Base.Instance.PlayerData.Save();
        CheckRecovery();
    }

    public void Empty()
    {
        ChangeHeart(0);
        Base.Instance.PlayerData.Save();
        CheckRecovery();
    }

    /// <summary>
    /// Writes and notifies only on a real change, and does not save; the callers save. Reaching 0
    /// schedules the notification and leaving 0 cancels it.
    /// </summary>
    private void ChangeHeart(int h)
    {
        int oldv = HeartCount;
        if (oldv != h)
        {
            Base.Instance.PlayerData.SetInt(HeartKey, h);
            OnHeartChanged.Invoke();
            if (h==0)
            {
                Base.Instance.Notify.CreateDynamic("heartfull_title");
            }
            else if (oldv==0)
            {
                Base.Instance.Notify.CancelDynamic("heartfull_title");
            }
        }
    }
}
