using UnityEngine;

public class PrefabControl : MonoBehaviour {

	// 페이드인
	public static GameObject MakeFadeIn (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, "Etc/FadeIn");
		return obj;
	}

	// 페이드아웃
	public static GameObject MakeFadeOut (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, "Etc/FadeOut");
		return obj;
	}

	// 어둡게 하기
	public static GameObject MakeOverlay (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, "Etc/Overlay");
		return obj;
	}

	// 광고매니져
	public static GameObject MakeAdsManager (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, "Etc/AdsManager");
		return obj;
	}

	// 자사 게임 광고
	public static GameObject MakeJalterenGameAds (Transform parent) {
		GameObject overlayObj = MakeOverlay (parent);
		GameObject obj = Factory.MakePrefab (parent, "Etc/JalterenGameAds");
		obj.GetComponent <JalterenGameAds> ().overlay = overlayObj; 
		return obj;
	}

	// 통신 오류
	public static GameObject MakeConnectionError (Transform parent) {
		GameObject overlayObj = MakeOverlay (parent);
		GameObject obj = Factory.MakePrefab (parent, "Etc/ConnectionError");
		obj.GetComponent <ConnectionError> ().overlay = overlayObj; 
		return obj;
	}

	// 캐릭터와 종류
	public static GameObject MakeSlot (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, "Rank/Slot");
		return obj;
	}

	// 게임 오버
	public static GameObject MakeGameOver (Transform parent) {
		GameObject overlayObj = MakeOverlay (parent);
		GameObject obj = Factory.MakePrefab (parent, "Game/GameOver");
		obj.GetComponent <GameOver> ().overlay = overlayObj; 
		return obj;
	}

	// 신기록
	public static GameObject MakeNewRecord (Transform parent) {
		GameObject overlayObj = MakeOverlay (parent);
		GameObject obj = Factory.MakePrefab (parent, "Game/NewRecord");
		obj.GetComponent <NewRecord> ().overlay = overlayObj; 
		return obj;
	}

	// 캐릭터 선택
	public static GameObject MakeSelectCharacter (Transform parent) {
		GameObject overlayObj = MakeOverlay (parent);
		GameObject obj = Factory.MakePrefab (parent, "Game/SelectCharacter");
		obj.GetComponent <SelectCharacter> ().overlay = overlayObj; 
		return obj;
	}

	// 캐릭터 획득
	public static GameObject MakeGetCharacter (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, "Game/GetCharacter");
		return obj;
	}

	// 레벨
	public static GameObject MakeLevel (Transform parent, string name) {
		GameObject obj = Factory.MakePrefab (parent, string.Format("Game/Level/{0}", name));
		return obj;
	}

	// 캐릭터 슬롯
	public static GameObject MakeCharacterSlot (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, string.Format("Game/CharacterSlot"));
		return obj;
	}

	// 최고기록 줄
	public static GameObject MakeBestLine (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, string.Format("Game/BestLine"));
		return obj;
	}

	// 착지 효과
	public static GameObject MakeEffectLanding (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, string.Format("Game/EffectLanding"));
		return obj;
	}

	// 발사 효과
	public static GameObject MakeEffectShoot (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, string.Format("Game/EffectShoot"));
		return obj;
	}

	// 충돌 효과
	public static GameObject MakeEffectCrash (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, string.Format("Game/EffectCrash"));
		return obj;
	}

	// 보너스 효과
	public static GameObject MakeEffectBonus (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, string.Format("Game/EffectBonus"));
		return obj;
	}

	// 액션 텍스트
	public static GameObject MakeActionText (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, string.Format("Game/ActionText"));
		return obj;
	}

	// 친구 스코어
	public static GameObject MakeFriendScore (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, string.Format("Game/FriendScore"));
		return obj;
	}

	// 계속하기
	public static GameObject MakeContinue (Transform parent) {
		GameObject overlayObj = MakeOverlay (parent);
		GameObject obj = Factory.MakePrefab (parent, "Game/Continue");
		obj.GetComponent <Continue> ().overlay = overlayObj; 
		return obj;
	}

	// 보너스 점수
	public static GameObject MakeTotalPoint (Transform parent) {
		GameObject obj = Factory.MakePrefab (parent, string.Format("Game/TotalPoint"));
		return obj;
	}
		
	// 구매
	public static GameObject MakeBuyPoint (Transform parent) {
		GameObject overlayObj = MakeOverlay (parent);
		GameObject obj = Factory.MakePrefab (parent, "Game/BuyPoint");
		obj.GetComponent <BuyPoint> ().overlay = overlayObj; 
		return obj;
	}

	// 프리팹 제거
	public static void RemoveObject (GameObject obj) {
		Factory.RemovePrefab (obj);
	}

	// 시간 지나고 프리팹 제거
	public static void RemoveObject (GameObject obj, float time) {
		Factory.RemovePrefab (obj, time);
	}

	// 에셋 초기화
	public static void ClearAssets () {
		Factory.ClearAssets ();
	}
}
