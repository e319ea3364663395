/*
 * Runs the point purchase popup. A buy tap covers the parent with an overlay and starts the store
 * purchase, and a store success forwards the receipt to the game server. A server success credits
 * DataControl.BuyBonusPoint and sends a purchase event. Every ending, whether store failure,
 * server error, success or the close button, goes through EndBuy, which removes both overlays and
 * then invokes resultDelegate.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using LitJson;

public class BuyPoint : MonoBehaviour {

	// 이벤트 딜리게이트
	public delegate void ResultDelegate ();

	// 결과 딜리게이트
	public ResultDelegate resultDelegate;

	[HideInInspector]
	public GameObject overlay;

	// 구매 오버레이
	private GameObject buyOverlay;

	// 구매 버튼
	public void OnClickBuy () {
		MakeBuyOverlay ();
		IapControl.BuyPoint (CallbackBuyPoint);
	}

	// 구매 콜백
	public void CallbackBuyPoint (bool result, PurchaseEventArgs args) {
		if (result) {
			JsonData data = JsonMapper.ToObject (args.purchasedProduct.receipt);
			// The receipt is JSON whose Payload field is itself a JSON string, so it is parsed a
			// second time to read json and signature.
			JsonData payloadData = JsonMapper.ToObject (data["Payload"].ToString());

			NetworkControl.SendBuyDog (
				DataControl.UID,
				data["Store"].ToString (),
				args.purchasedProduct.definition.id,
				args.purchasedProduct.transactionID,
				payloadData["json"].ToString (),
				payloadData["signature"].ToString (),
				CallbackBuydog,
				CallbackBuydogError);
		} else {
			EndBuy ();
		}
	}

	// 구매 수락
	public void CallbackBuydog (JsonData item) {
		
		// 보너스 획득
		DataControl.BonusPoint += DataControl.BuyBonusPoint;

		// 광고 구매 이벤트 전송
		PluginsControl.SendAdwordsPurchase ();

		EndBuy ();
	}

	// 구매 실패
	public void CallbackBuydogError (int iErrorCode) {
		EndBuy ();
	}

	// 오버레이 제거
	private void RemoveOverlay () {
		if (overlay != null) {
			PrefabControl.RemoveObject (overlay);
		}
	}

	// 구매 오버레이 만들기
	private void MakeBuyOverlay () {
		// The null check keeps repeated buy taps from stacking extra overlays.
		if (buyOverlay == null) {
			buyOverlay = PrefabControl.MakeOverlay (transform.parent);
		}
	}

	// 구매 오버레이 제거
	private void RemoveBuyOverlay () {
		if (buyOverlay != null) {
			PrefabControl.RemoveObject (buyOverlay);
			buyOverlay = null;
		}
	}

	// 구매 끝
	private void EndBuy () {
		RemoveBuyOverlay ();
		RemoveOverlay ();

		if (resultDelegate != null) {
			resultDelegate ();
		}
	}

	// 닫기 버튼
	public void OnClickClose () {
		EndBuy ();
	}
}
