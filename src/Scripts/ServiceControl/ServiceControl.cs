using UnityEngine;
using LitJson;

public class ServiceControl : MonoBehaviour {

	private NetworkLib networkLib;

	private bool isInit;

	// 메인 패스
	private string mainPath = "http://ad.promo-server.example/";

	private int gameId = 2;	

	private static ServiceControl inst = null;
	private static System.Object lockObj = new System.Object();

	private static ServiceControl Inst {
		get {
			if (inst == null) {
				lock (ServiceControl.lockObj) {
					if (inst == null) {
						inst = Factory.MakeServiceControlDontDestroy ();    
						Inst.InitData ();
					}
				}
			}
			return inst;
		}
	}

	public static void Send_Promotion (
		NetworkLib.ResultDelegate resultDelegate = null,
		NetworkLib.ErrorDelegate errorDelegate = null) {

		JsonData jData = new JsonData ();
		jData ["OS"] = Inst.GetOS ();
        jData ["GAME_ID"] = Inst.gameId;
		Inst.Send ("promotion.php", jData, resultDelegate, errorDelegate);
	}

	public static void Send_ClickPromotion (
        string clickGameId,
		NetworkLib.ResultDelegate resultDelegate = null,
		NetworkLib.ErrorDelegate errorDelegate = null) {

		JsonData jData = new JsonData ();
		jData ["OS"] = Inst.GetOS ();
		jData ["SHOW_GAME_ID"] = Inst.gameId;
		jData ["CLICK_GAME_ID"] = clickGameId;
		Inst.Send ("clickpromotion.php", jData, resultDelegate, errorDelegate);
	}

	// 데이터 초기화
	private void InitData () {
		if (isInit == false) {
			isInit = true;
			networkLib = new NetworkLib (mainPath);
		}
	}

	// 보내기
	private void Send (
		string path, 
		JsonData data, 
		NetworkLib.ResultDelegate resultDelegate = null, 
		NetworkLib.ErrorDelegate errorDelegate = null) {

		if (networkLib != null) {
			networkLib.send (this, path, data, resultDelegate, errorDelegate);
		} else {
			Debug.Log ("networkLib==null");
		}
	}

	// OS 구하기
	private int GetOS () {
		
		int os = 0;
		#if !UNITY_EDITOR
		{
			#if UNITY_ANDROID
			{
				os = 0;
			}
			#elif UNITY_IOS || UNITY_IPHONE
			{
				os = 1;
			}
			#endif
		}
		#endif
		return os;
	}

}
