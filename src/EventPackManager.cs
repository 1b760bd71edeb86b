/*
 * Decides which shop packs are visible: a one-time starter pack, an event pack with a timed sale
 * window, a video daily bonus and a seasonal pack. Event pack state is kept in PlayerPrefs as a
 * store id and a start time in seconds since the Unix epoch. Start draws a new pack when that time
 * is missing or its cycle has ended, then UpdateUI shows or hides each pack.
 */
using UnityEngine;
using System;
using System.Globalization;

public class EventPackManager : MonoBehaviour
{
	[SerializeField] private StoreAdapter storeAdapter;
	[SerializeField] private GameObject starterPack;
	[SerializeField] private GameObject eventPack;
	public GameObject DailyBonus;
	public GameObject Xmas16Pack;
	[SerializeField] private float eventProb = 1f;
	[SerializeField] private float saleDurationHr = 2f;
	[SerializeField] private float eventDurationHr = 2f;
	[SerializeField] private string starterPackStoreid = "com.brirenix.ralterel.starterpack";
	public string Xmas16PackStoreId = "com.brirenix.ralterel.xmas16";

	public static string EventPackKey = "pack.eventpack";
	public static string EventPackTimeKey = "pack.eventpacktime";

	void Start()
	{
		if(Base.Instance.Settings.EnableIAP)
		{
			CheckEventPack();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	private void CheckEventPack()
	{
		if (Base.Instance.Settings.EnableGiftPack)
		{
			float secondspast = SecFromTimestamp(PlayerPrefs.GetString(EventPackTimeKey, string.Empty));
			// With the defaults, the cycle is (2 + 2) * 3600 = 14400 s. A new pack is drawn when
			// no time is stored (-1 is returned) or when more than 14400 s have passed.
			if (secondspast < 0 || secondspast > (saleDurationHr + eventDurationHr) * 3600)
			{
				GenerateEventPack();
			}
		}
		UpdateUI();
	}

	private void GenerateEventPack()
	{
		int count = Iaps.EventIapItems.Count;
		// Random.Range with int bounds excludes the upper bound, so any index from 0 to count - 1
		// can be drawn. If the list is empty or the draw fails, nothing is written and the next
		// Start tries again.
		if (count > 0 && UnityEngine.Random.Range(0f, 1f) <= eventProb)
		{
			PlayerPrefs.SetString(EventPackKey, Iaps.EventIapItems[UnityEngine.Random.Range(0, count)]);
			PlayerPrefs.SetString(EventPackTimeKey, UtcNowTimestamp());
		}

	}

	/// <summary>
	/// True when gift packs are enabled and the store id is absent from the bought list.
	/// </summary>
	private bool IsOnceOnlyPackAvailable(string storeid)
	{
		return Base.Instance.Settings.EnableGiftPack && IsOnceOnlyPackNotBought(storeid);
	}

	private bool IsOnceOnlyPackNotBought(string storeid)
	{
		return !Base.Instance.PlayerData.GetString(StoreControl.OnceOnlyPackBuyListKey, string.Empty).Contains(storeid);
	}

	private bool IsEventPackOnSale()
	{
		if (!Base.Instance.Settings.EnableGiftPack)
		{
			return false;
		}
		float secondsPast = SecFromTimestamp(PlayerPrefs.GetString(EventPackTimeKey, string.Empty));
		// The pack is on sale only during the first saleDurationHr, which is 7200 s by default.
		// From then until the end of the cycle it is hidden but not replaced.
		return secondsPast > 0 && secondsPast < saleDurationHr * 3600;
	}

	private bool IsDailyBonusAvailable()
	{
		return !Base.Instance.Settings.EnableWhite && Base.Instance.GetComponent<AdManager>().HasVideo() && StaticMethods.IsMainUnlocked() && StaticMethods.HasDailyBonus() > 0;
	}

	public void UpdateUI()
	{
		starterPack.SetActive(IsOnceOnlyPackAvailable(starterPackStoreid));
		eventPack.SetActive(IsEventPackOnSale());
		DailyBonus.SetActive(IsDailyBonusAvailable());
		Xmas16Pack.SetActive(!Base.Instance.Settings.EnableWhite && StaticMethods.IsDec2016());
	}

	public void OnBuyStarterPack()
	{
		storeAdapter.OpenPackDialog(starterPackStoreid);
	}

	public void OnBuyEventPack()
	{
		if(PlayerPrefs.GetString(EventPackKey).Length>0)
		{
			storeAdapter.OpenPackDialog(PlayerPrefs.GetString(EventPackKey));
		}
	}

	public void OnBuyXmas16Pack()
	{
		storeAdapter.OpenPackDialog(Xmas16PackStoreId);
	}

	/// <summary>
	/// Seconds since the Unix epoch in UTC, stored as text in the invariant culture.
	/// </summary>
	private static string UtcNowTimestamp()
	{
		return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds.ToString(CultureInfo.InvariantCulture);
	}

	private static float SecFromTimestamp(string ts)
	{
		if (ts.Length > 0)
		{
			double sec = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
			return (float)(sec - Convert.ToDouble(ts, CultureInfo.InvariantCulture));
		}
		else
		{
			return -1.0f;
		}

	}
}
