/*
 * Fills a fixed set of profile cells from score entries in list order, blanks the leftover cells,
 * and hides the whole medal area when the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MedalUI : MonoBehaviour {
	[SerializeField]
	private GameObject medalArea;
	[SerializeField]
	private List<FBProfileUI> fbUsers = new List<FBProfileUI>();

	public void Set(List<ScoreData> scoreDataList) {
		// Data
		if(scoreDataList.Count <= 0) {
			this.SetOff();
			return;
		}
		var friendsData = Base.Instance.FriendsData;

		int cellIndex = 0;
		for(; cellIndex < scoreDataList.Count && cellIndex < fbUsers.Count; ++cellIndex) {
			var data = scoreDataList[cellIndex];
			fbUsers[cellIndex].Set(friendsData.GetProfileTexture(data.FBID),
									data.Name, data.Score);
		}
		// Continues from where the fill loop stopped, so with 2 entries and 3 cells only cell 2 is
		// switched off.
		for(; cellIndex < fbUsers.Count; ++cellIndex) {
			fbUsers[cellIndex].SetOff();
		}
		// UI Rendering
		medalArea.SetActive(true);
	}

	public void SetOff() {
		medalArea.SetActive(false);
	}
}
