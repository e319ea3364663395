/*
 * Shows a ten-second continue countdown with the player's bonus points measured against
 * DataControl.ContinueCost. Update ticks the number down once a second, and past zero it closes as
 * if cancelled, removing the overlay and invoking resultDelegate. Continue pays the cost and loads
 * the game scene. When points fall short, it only invokes resultDelegatePlayNotEnoughPoint, and
 * the countdown keeps running. isCount gates every step, so after a close or a continue, SetInfo
 * no longer restarts the count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class Continue : MonoBehaviour {

	// 이벤트 딜리게이트
	public delegate void ResultDelegate ();

	// 결과 딜리게이트
	public ResultDelegate resultDelegatePlayNotEnoughPoint;
	public ResultDelegate resultDelegate;

	[HideInInspector]
	public GameObject overlay;

	// 카운팅
	public Text numberText;

	// 포인트
	public Text pointText;

	// 게이지
	public Image gauge;

	// 플레이 타임
	private float playTime;
	private int curNumber = 10;
	private bool isCount = true;

	// 시작
	private void Start () {
		SetInfo ();
	}

	// 데이터 설정
	public void SetInfo () {
		if (isCount) {
			playTime = 0.0f;
			curNumber = 10;
			SetCost ();
			SetCounting ();
		}
	}

	// 비용 설정
	private void SetCost () {
		StringBuilder sb = new StringBuilder ();
		int bonusPoint = DataControl.BonusPoint;
		sb.AppendFormat ("{0} / {1}", bonusPoint, DataControl.ContinueCost);
		pointText.text = sb.ToString ();
		// The float cast avoids integer division: 3 of 10 points gives 0.3 rather than 0.
		gauge.fillAmount = (float)bonusPoint / DataControl.ContinueCost;
	}

	// 바꾸기
	private void SetCounting () {
		numberText.text = curNumber.ToString ();
		SfxControl.Play ("count");
	}

	// 업데이트
	private void Update () {
		if (isCount) {
			playTime += Time.deltaTime;
			if (playTime >= 1.0f) {
				playTime = 0.0f;
				curNumber--;
				// Starting from 10, the display runs 9 down to 0, so closing happens on the
				// eleventh tick, when curNumber reaches -1.
				if (curNumber < 0) {
					OnClickClose ();
				} else {
					SetCounting ();
				}
			}
		}
	}

	// 취소 버튼
	public void OnClickClose () {
		isCount = false;
		RemoveOverlay ();

		ExcuteResult ();
	}

	// 실행 결과
	private void ExcuteResult () {
		if (resultDelegate != null) {
			resultDelegate ();
		}
	}

	// 계속하기 버튼
	public void OnClickContinue () {
		if (DataControl.BonusPoint < DataControl.ContinueCost) {
			PlayNotEnoughPoint ();
			return;
		}
		isCount = false;
		DataControl.IsContinue = true;
		DataControl.BonusPoint -= DataControl.ContinueCost;
		if (DataControl.Score > DataControl.BestScore) {
			DataControl.BestScore = DataControl.Score;
		}
		SceneControl.MoveGameScene (transform.parent);
	}

	// 포인트가 충분하지 않음
	private void PlayNotEnoughPoint () {
		if (resultDelegatePlayNotEnoughPoint != null) {
			resultDelegatePlayNotEnoughPoint ();
		}
	}

	// 오버레이 제거
	private void RemoveOverlay () {
		if (overlay != null) {
			PrefabControl.RemoveObject (overlay);
		}
	}

	// 셋팅 카운팅 중지 
	private void StopCounting () {
		isCount = false;
	}

	// 셋팅 카운팅 시작
	private void StartCounting () {
		isCount = true;
	}
}
