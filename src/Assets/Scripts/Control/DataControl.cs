/*
 * Keeps the player's stored data and the friend list as one scene-surviving object that is created
 * on first use. Every static property goes through Inst, which creates the object through Factory
 * and runs InitData once. InitData loads the values into StringEncrypt and IntEncrypt wrappers
 * and, while the UID is still "0", asks the server to register this player, re-sending after every
 * error. LoadFriendData sends one request per Facebook id and counts the replies down in
 * loadFriendCount. When the count reaches zero, CheckFriendLoad reports the total and calls the
 * caller's delegate once. PlayerPrefs is saved whenever the app quits, pauses or changes focus.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class DataControl : MonoBehaviour
{
	public delegate void ResultDelegate ();

	/// <summary>
	/// Starts as "0", which IsRegistUID treats as not yet registered with the server.
	/// </summary>
	private StringEncrypt uid;
	private IntEncrypt bestScore;
	private IntEncrypt isOpenJalterenGameAds;
	private IntEncrypt bonusPoint;
	private IntEncrypt selectCharacter;
	private IntEncrypt playCount;
	private IntEncrypt gachaCount;
	private JsonData rankData;

	/// <summary>
	/// Has maxCharacter entries, and each index matches the same index in characterNameList.
	/// </summary>
	private List<IntEncrypt> characterList = new List<IntEncrypt>();
	private List<string> characterNameList = new List<string>();
	private List<JsonData> friendList = new List<JsonData>();
	private bool isInit = false;
	private int score;
	private int maxCharacter = 16;
	private bool isContinue = false;
	private bool isCheckFriendData = false;
	private int getCharacterCost = 200;
	private int continueCost = 500;
	private int buyBonusPoint = 1200;
	/// <summary>
	/// Number of friend requests still waiting for a reply; CheckFriendLoad finishes when it
	/// reaches zero.
	/// </summary>
	private int loadFriendCount = 0;
	private string androidRecommend;
	private string iosRecommend;
	/// <summary>
	/// Stored before any check in LoadFriendData so that every exit path can call it, and cleared
	/// after its single call.
	/// </summary>
	public ResultDelegate resultDelegateLoadFriend;

	public enum SpecialCharacter
	{
		fblogin = 2,
		rate = 3,
		fblike = 4
	}

	private static DataControl inst = null;
	private static UnityEngine.Object lockObj = new UnityEngine.Object ();

	/// <summary>
	/// inst is assigned before InitData runs, so when LoadData reads Inst.maxCharacter during first
	/// creation it gets this same object instead of recursing. The isInit guard means that calling
	/// Init again afterwards does nothing.
	/// </summary>
	private static DataControl Inst {
		get {
			if (inst == null) {
				lock (lockObj) {
					if (inst == null) {
						inst = Factory.MakeDataControlDontDestroy ();
						inst.InitData ();
					}
				}
			}

			return inst;
		}
	}

	public static void Init ()
	{
		Inst.InitData (); // Start前に使用する時に初期化　Awakeで初期化してしまうと抜けれなくなる
	}

	public static string UID {
		get{ return Inst.uid.Get (); }
		set{ Inst.uid.Set (value); }
	}

	public static int BestScore {
		get{ return Inst.bestScore.Get (); }
		set{ Inst.bestScore.Set (value); }
	}

	public static int Score {
		get{ return Inst.score; }
		set{ Inst.score = value; }
	}

	public static bool IsContinue {
		get{ return Inst.isContinue; }
		set{ Inst.isContinue = value; }
	}

	public static bool IsOpenJalterenGameAds {
		get{ return Inst.isOpenJalterenGameAds.Get_Bool (); }
		set{ Inst.isOpenJalterenGameAds.Set_Bool (value); }
	}

	public static JsonData RankData {
		get{ return Inst.rankData; }
		set{ Inst.rankData = value; }
	}

	public static int MaxCharacter {
		get{ return Inst.maxCharacter; }
	}

	public static int GetCharacterCost {
		get{ return Inst.getCharacterCost; }
	}

	public static int ContinueCost {
		get{ return Inst.continueCost; }
	}

	public static int BuyBonusPoint {
		get{ return Inst.buyBonusPoint; }
	}

	public static int BonusPoint {
		get{ return Inst.bonusPoint.Get (); }
		set{ Inst.bonusPoint.Set (value); }
	}

	public static int SelectCharacter {
		get{ return Inst.selectCharacter.Get (); }
		set{ Inst.selectCharacter.Set (value); }
	}

	// データが壊れないように暗号化したプレイ回数をとっているため、そこから取ってくる関数
	public static int PlayCount {
		get{ return Inst.playCount.Get (); }
		set{ Inst.playCount.Set (value); }
	}

	public static int GachaCount {
		get{ return Inst.gachaCount.Get (); }
		set{ Inst.gachaCount.Set (value); }
	}

	public static string AndroidRecommend {
		get{ return Inst.androidRecommend; }
		set{ Inst.androidRecommend = value; }
	}

	public static string IosRecommend {
		get{ return Inst.iosRecommend; }
		set{ Inst.iosRecommend = value; }
	}

	/// <summary>
	/// サーバー上に登録されたかどうかをチェックする
	/// </summary>
	/// <returns><c>true</c> 登録済み<c> false</c> 未登録.</returns>
	public static bool IsRegistUID ()
	{
		// Compares the UID with the "0" placeholder that LoadData gives uid.
		return !UID.Equals ("0");
	}

	/// <summary>
	/// An index that is already usable returns early, so no server call is made twice. A new unlock
	/// sends the new total count, and only once the UID is registered.
	/// </summary>
	public static void SetUsableCharacter (int index)
	{
		if (GetUsableCharacter (index)) {
			return;
		}
		Inst.characterList[index].Set_Bool (true);
		if (IsRegistUID ()) {
			NetworkControl.SendSetCharCount(UID, GetUsableCharacterCount(), null, null);
		}
	}

	/// <summary>
	/// Drops IapControl.productPrefix from the front and lowercases only the stored names, so the
	/// rest of the id must already be lowercase; for example prefix+"pompom" matches "PomPom" and
	/// returns 8. An id shorter than the prefix makes Substring throw, and no match returns -1.
	/// </summary>
	public static int GetCharacterIndex (string productId)
	{
		string prefix = IapControl.productPrefix;
		string product = productId.Substring(prefix.Length);
		for (int i = 0; i < Inst.characterNameList.Count; ++i) {
			if (Inst.characterNameList [i].ToLower().Equals(product)) {
				return i;
			}
		}
		return -1;
	}

	public static bool GetUsableCharacter (int index)
	{
		return Inst.characterList [index].Get_Bool ();
	}

	public static int GetUsableCharacterCount ()
	{
		int i = 0;
		for (int index = 0; index < Inst.characterList.Count; ++index) {
			if (GetUsableCharacter (index)) {
				i++;
			}
		}
		return i;
	}

	public static string GetCharacterName (int index)
	{
		return Inst.characterNameList [index];
	}

	/// <summary>
	/// The first successful load sets isCheckFriendData, so later calls only call the delegate
	/// until ClearFriendData resets the flag. If not logged in, the delegate is called right away
	/// with no loading.
	/// </summary>
	public static void LoadFriendData (ResultDelegate resultDelegate)
	{
		Inst.resultDelegateLoadFriend = resultDelegate;

		if (!FacebookControl.IsLoggedIn ()) {
			Inst.ResultDelegateLoadFriend ();
			return;
		}

		if (Inst.isCheckFriendData) {
			Inst.ResultDelegateLoadFriend ();
			return;
		}
		Inst.isCheckFriendData = true;
		List<string> listFriendId = FacebookControl.GetFriendIds ();
		string userId = FacebookControl.GetUserId ();
		// The count is set before any request is sent, so each callback can decrement it. With
		// zero ids, CheckFriendLoad finishes at once because the loop never runs.
		Inst.loadFriendCount = listFriendId.Count;
		if (Inst.loadFriendCount == 0) {
			Inst.CheckFriendLoad ();
		}
		for (int i = 0; i < Inst.loadFriendCount; ++i) {
			NetworkControl.SendFacebookInfo (listFriendId [i], userId, Inst.CallbackFacebookInfo, Inst.CallbackFacebookInfoError);
		}
	}

	public static void SortFriendData ()
	{
		if (Inst.friendList.Count > 0) {
			// Sorts in descending order of SCORE: for a=100 and b=250 the result is 150, which is
			// positive, so b comes first.
			Inst.friendList.Sort(delegate(JsonData a, JsonData b) {
				return Convert.ToInt32(b["SCORE"].ToString()) - Convert.ToInt32(a["SCORE"].ToString());
			});
		}
	}

	public static void ClearFriendData ()
	{
		Inst.isCheckFriendData = false;
		Inst.friendList.Clear ();
		Inst.loadFriendCount = 0;
	}

	/// <summary>
	/// Returns a new JsonData array holding the sorted entries. It returns null when logged out or
	/// when no friend data has arrived.
	/// </summary>
	public static JsonData GetFriendData ()
	{
		if (!FacebookControl.IsLoggedIn ()) {
			return null;
		}
		if (Inst.friendList.Count == 0) {
			return null;
		}
		SortFriendData ();

		JsonData friendData = new JsonData();
		int iCount = Inst.friendList.Count;
		for (int i = 0; i < iCount; ++i) {
			friendData.Add (Inst.friendList [i]);
		}
		return friendData;
	}

	/// <summary>
	/// Finds the player's own entry by comparing FB_ID with the Facebook user id. If its stored
	/// SCORE is below Score, the entry's SCORE is written as the string of BestScore.
	/// </summary>
	public static void UpdateFriendDataByBestScore ()
	{
		int iCount = Inst.friendList.Count;
		if (iCount == 0) {
			return;
		}
		string userId = FacebookControl.GetUserId ();
		for (int i = 0; i < iCount; ++i) {
			string id = Inst.friendList [i] ["FB_ID"].ToString ();
			if (id.Equals (userId)) {
				int score = Convert.ToInt32 (Inst.friendList [i] ["SCORE"].ToString ());
				if (score < Score) {
					Inst.friendList [i] ["SCORE"] = BestScore.ToString ();
				}
			}
		}
	}

	/// <summary>
	/// MY_GLOBAL_RANK and MY_COUNTRY_RANK are one-based, so rank 3 edits index 2. An entry is
	/// written only when its list has at least that many entries.
	/// </summary>
	public static void UpdateRankDataByLogin (string fbId)
	{
		if (RankData == null) {
			return;
		}
		RankData["MY_DATA"]["FB_ID"] = fbId;
		int myGlobalRank = Convert.ToInt32 (RankData["MY_GLOBAL_RANK"].ToString ());
		if (RankData["GLOBAL_RANK"].Count >= myGlobalRank) {
			RankData["GLOBAL_RANK"][myGlobalRank - 1]["FB_ID"] = fbId;
		}
		int myCountryRank = Convert.ToInt32 (RankData["MY_COUNTRY_RANK"].ToString ());
		if (RankData["COUNTRY_RANK"].Count >= myCountryRank) {
			RankData["COUNTRY_RANK"][myCountryRank - 1]["FB_ID"] = fbId;
		}
	}

	/// <summary>
	/// In both GLOBAL_RANK and COUNTRY_RANK, any entry whose FB_ID repeats an earlier entry's id in
	/// the same list is set to "0"; for example ids [A, B, A] become [A, B, "0"]. Entries already
	/// at "0" and entries with the player's own id are left as they are.
	/// </summary>
	public static void RemoveRankDataSamePicture ()
	{
		string myId = Inst.rankData ["MY_DATA"] ["FB_ID"].ToString();
		JsonData rank = Inst.rankData ["GLOBAL_RANK"];
		for (int i = 0; i < 2; ++i) {
			if (i == 1) {
				rank = Inst.rankData ["COUNTRY_RANK"];
			}
			for (int j = 0; j < rank.Count; ++j) {
				string id = rank [j] ["FB_ID"].ToString ();
				if (!id.Equals ("0")) {
					if (!id.Equals (myId)) {
						for (int k = 0; k < j; ++k) {
							if (id == rank [k] ["FB_ID"].ToString()) {
								rank [j] ["FB_ID"] = "0";
								break;
							}
						}
					}
				}
			 }
		}
	}

	/// <summary>
	/// 各データの初期化を行う　スクリプトの初期化はAwakeで実行される
	/// Awakeで初期化してしまうと、途中で抜けれなくなるため、
	/// 遅れてデータを使用したい時にはコチラを使用する
	/// </summary>
	private void InitData ()
	{
		// isInit is set before loading, so a second call made while this one is running returns
		// without loading again.
		if (!isInit) {
			isInit = true;

			LoadData ();
			CheckUID ();
		}
	}

	private void LoadData ()
	{
		uid = new StringEncrypt ("0", "uid", true);
		bestScore = new IntEncrypt (0, "score", true);
		isOpenJalterenGameAds = new IntEncrypt (0, "isOpenJalterenGameAds", false);

		// 同じキーを使用して暗号化周りが変なる場合があるんでキーを分ける
		bonusPoint = new IntEncrypt (0, "bonusPoint", true);
		selectCharacter = new IntEncrypt (0, "selectCharacter", true);
		playCount = new IntEncrypt (0, "playCount", true);
		gachaCount = new IntEncrypt (0, "gachaCount", true);

		// キーが特殊記号を含む場合、おかしくなるため使用不可
		for (int i = 0; i < Inst.maxCharacter; ++i) {
			// Keys run from character_1 to character_16, one-based, while list indices are
			// zero-based.
			characterList.Add (new IntEncrypt (0, "character_" + (i + 1), true));
		}

		// 何も保持していないルックを最初の一体だけとして許可しておく
		characterList[0].Set_Bool (true);
		
		// The order of these names fixes each character's index, which GetCharacterIndex and
		// SetUsableCharacter use.
		characterNameList.Add("Shiba");
		characterNameList.Add("Wolly");
		characterNameList.Add("Bubba");
		characterNameList.Add("Coca");
		characterNameList.Add("Coni");
		characterNameList.Add("JJiny");
		characterNameList.Add("Bull");
		characterNameList.Add("Hao");
		characterNameList.Add("PomPom");
		characterNameList.Add("Corgi");
		characterNameList.Add("Hiro");
		characterNameList.Add("Daisy");
		characterNameList.Add("Bella");
		characterNameList.Add("Max");
		characterNameList.Add("Chao");
		characterNameList.Add("Coon");
	}

	private void CheckUID ()
	{
		if (!IsRegistUID ()) {
			// On success, CallbackRegist stores the UID from the server and passes it to Tapjoy.
			NetworkControl.SendRegist (CallbackRegist, CallbackRegistError);
		}
	}

	private void CallbackRegist (JsonData item)
	{
		UID = item ["UID"].ToString ();
		TapjoyUnity.Tapjoy.SetUserID(UID);
	}

	private void CallbackRegistError (int iErrorCode)
	{
		// Resets to the unregistered value and re-sends at once, with no limit and no delay.
		UID = "0";
		CheckUID ();
	}

	private void CallbackFacebookInfo (JsonData item)
	{
		// Decremented before CheckFriendLoad runs. A reply with no DATA still counts toward
		// completion but adds nothing to friendList.
		loadFriendCount--;
		if (item ["DATA"] != null) {
			friendList.Add (item ["DATA"]);
		}
		CheckFriendLoad ();
	}

	private void CallbackFacebookInfoError (int iErrorCode)
	{
		loadFriendCount--;
		CheckFriendLoad ();
	}

	private void CheckFriendLoad ()
	{
		// Runs only after every request has succeeded or failed. It reports the number of friends
		// loaded and then calls the stored delegate.
		if (loadFriendCount == 0) {
			if (IsRegistUID ()) {
				NetworkControl.SendSetFriendCount (UID, friendList.Count);
			}
			ResultDelegateLoadFriend ();
		}
	}

	private void ResultDelegateLoadFriend ()
	{
		if (resultDelegateLoadFriend != null) {
			resultDelegateLoadFriend ();
		}
		// Cleared after the call so that no later completion can call the same delegate again.
		resultDelegateLoadFriend = null;
	}

	void OnApplicationQuit ()
	{
		// The quit, pause and focus handlers each save regardless of their flag, so a change in
		// either direction saves.
		PlayerPrefs.Save ();
	}

	void OnApplicationPause ( bool pauseStatus )
	{
		PlayerPrefs.Save ();
	}

	void OnApplicationFocus ( bool focusStatus )
	{
		PlayerPrefs.Save ();
	}
}
