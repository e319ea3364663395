/*
 * At game over, unless an ad is already marked open, this asks ServiceControl for a promotion. The
 * reply's URL and GAME_ID fill an ad popup built in the current scene. The open flag stays set
 * until that popup's close callback clears it.
 */
using UnityEngine;
using LitJson;

public class AdsManager : MonoBehaviour {

	public static AdsManager instance = null;

	private JalterenGameAds ads;

	// 시작
	void Awake () {
		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	// 게임 오버 광고
	public void ShowAdsGameOver (int score) {
		// 닫지 않고 장면과 함께 사라진 광고
		if (ads == null) {
			DataControl.IsOpenJalterenGameAds = false;
		}
		if (DataControl.IsOpenJalterenGameAds) {
			return;
		}
		ServiceControl.Send_Promotion (CallbackPromotion);
	}

	// 자사 게임 광고 열기
	private void CallbackPromotion (JsonData item) {
		// Set here so that later game overs return early while this popup lives.
		DataControl.IsOpenJalterenGameAds = true;
		GameObject obj = PrefabControl.MakeJalterenGameAds (SceneControl.GetScene ().transform);
		ads = obj.GetComponent <JalterenGameAds> ();
		ads.urlLink = item ["URL"].ToString ();
		ads.clickGameId = item ["GAME_ID"].ToString ();
		ads.resultDelegate = CallbackCloseAds;
	}

	// 광고 닫기
	private void CallbackCloseAds () {
		DataControl.IsOpenJalterenGameAds = false;
	}
}
