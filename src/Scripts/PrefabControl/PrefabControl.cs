/*
 * Static helpers that instantiate prefabs by resource path through Factory under a given parent,
 * plus removal and asset clearing. Popups such as game over, continue and purchase first make an
 * Etc/Overlay under the same parent, then the popup itself. They store that overlay in the popup's
 * overlay field so the popup can remove it when it closes. SceneControl uses the fade prefabs and
 * ClearAssets around its scene loads.
 */
using UnityEngine;

public class PrefabControl : MonoBehaviour {

	// 페이드인
	public static GameObject MakeFadeIn (Transform parent) {
		// SceneControl makes this when leaving a scene. The fade-out made on entering is removed
		// by SceneControl after half a second.
		return Factory.MakePrefab (parent, "Etc/FadeIn");
	}

	// 페이드아웃
	public static GameObject MakeFadeOut (Transform parent) {
		return Factory.MakePrefab (parent, "Etc/FadeOut");
	}

	// 어둡게 하기
	public static GameObject MakeOverlay (Transform parent) {
		return Factory.MakePrefab (parent, "Etc/Overlay");
	}

	// 광고매니져
	public static GameObject MakeAdsManager (Transform parent) {
		return Factory.MakePrefab (parent, "Etc/AdsManager");
	}

	// 자사 게임 광고
	public static GameObject MakeJalterenGameAds (Transform parent) {
		// The overlay is made before the popup and handed to the popup's ads component. A prefab
		// lacking that component makes GetComponent return null, and the assignment throws.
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
		return Factory.MakePrefab (parent, "Rank/Slot");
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
		return Factory.MakePrefab (parent, "Game/GetCharacter");
	}

	// 레벨
	public static GameObject MakeLevel (Transform parent, string name) {
		// Levels live under Game/Level; for example, name "Stage1" loads "Game/Level/Stage1".
		return Factory.MakePrefab (parent, string.Format("Game/Level/{0}", name));
	}

	// 캐릭터 슬롯
	public static GameObject MakeCharacterSlot (Transform parent) {
		return Factory.MakePrefab (parent, "Game/CharacterSlot");
	}

	// 최고기록 줄
	public static GameObject MakeBestLine (Transform parent) {
		return Factory.MakePrefab (parent, "Game/BestLine");
	}

	// 착지 효과
	public static GameObject MakeEffectLanding (Transform parent) {
		return Factory.MakePrefab (parent, "Game/EffectLanding");
	}

	// 발사 효과
	public static GameObject MakeEffectShoot (Transform parent) {
		return Factory.MakePrefab (parent, "Game/EffectShoot");
	}

	// 충돌 효과
	public static GameObject MakeEffectCrash (Transform parent) {
		return Factory.MakePrefab (parent, "Game/EffectCrash");
	}

	// 보너스 효과
	public static GameObject MakeEffectBonus (Transform parent) {
		return Factory.MakePrefab (parent, "Game/EffectBonus");
	}

	// 액션 텍스트
	public static GameObject MakeActionText (Transform parent) {
		return Factory.MakePrefab (parent, "Game/ActionText");
	}

	// 친구 스코어
	public static GameObject MakeFriendScore (Transform parent) {
		return Factory.MakePrefab (parent, "Game/FriendScore");
	}

	// 계속하기
	public static GameObject MakeContinue (Transform parent) {
		GameObject overlayObj = MakeOverlay (parent);
		GameObject obj = Factory.MakePrefab (parent, "Game/Continue");
		// Continue removes this overlay itself when it closes. Without this assignment, its null
		// check skips the removal and the overlay stays.
		obj.GetComponent <Continue> ().overlay = overlayObj; 
		return obj;
	}

	// 보너스 점수
	public static GameObject MakeTotalPoint (Transform parent) {
		return Factory.MakePrefab (parent, "Game/TotalPoint");
	}
		
	// 구매
	public static GameObject MakeBuyPoint (Transform parent) {
		GameObject overlayObj = MakeOverlay (parent);
		GameObject obj = Factory.MakePrefab (parent, "Game/BuyPoint");
		// BuyPoint's EndBuy removes this overlay together with its own purchase overlay.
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
		// SceneControl calls this after the fade-in delay, just before SceneManager.LoadScene.
		Factory.ClearAssets ();
	}
}
