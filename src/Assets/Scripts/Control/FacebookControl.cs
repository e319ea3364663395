/*
 * Wraps the Facebook SDK as one scene-surviving object that is created on first use. Init, Login
 * and LoadUserInfo share one result delegate and one state field. IsExcuteFunc lets a call start
 * only while state is wait and then switches it to load, and CallResultDelegate switches it back.
 * So a second call made before the first finishes gets false at once. LoadUserInfo chains "/me"
 * then "/me/friends" and fills userInfoList by id. GetPiture downloads profile pictures in a
 * coroutine and caches them as sprites.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using LitJson;

public class FacebookControl : MonoBehaviour
{
	public delegate void ResultDelegate (bool result);

	private enum State {
		wait = 0,
		load = 1,
	}

	public class UserInfo
	{
		public string id;
		public string name;
	}

	/// <summary>
	/// Holds one slot only, so each Init, Login or LoadUserInfo call replaces the one before it.
	/// </summary>
	private ResultDelegate resultDelegate;
	private State state;
	private Dictionary<string, UserInfo> userInfoList = new Dictionary<string, UserInfo> ();
	private Dictionary<string, Sprite> imageList = new Dictionary<string, Sprite> ();

	private static FacebookControl inst = null;
	private static UnityEngine.Object lockObj = new UnityEngine.Object();

	private static FacebookControl Inst {
		get {
			if (inst == null) {
				lock (lockObj)
				{
					if (inst == null)
					{
						inst = Factory.MakeFacebookControlDontDestroy ();
					}
				}
			}

			return inst;
		}
	}

	public static bool IsInitialized ()
	{
		return FB.IsInitialized;
	}

	public static bool IsLoggedIn ()
	{
		return FB.IsLoggedIn;
	}

	public static string GetUserId ()
	{
		if (FB.IsLoggedIn) {
			return AccessToken.CurrentAccessToken.UserId;
		}
		return null;
	}

	public static string GetName (string id)
	{
		if (Inst.userInfoList.ContainsKey(id)) {
			return Inst.userInfoList [id].name;
		}
		return null;
	}

	public static List<string> GetFriendIds ()
	{
		// Returns a new list of the ids. It includes the player's own id, because
		// CallbackLoadUserInfo adds the "/me" entry to the same dictionary.
		return new List<string> (Inst.userInfoList.Keys);
	}

	public static void Init (ResultDelegate _delegate = null)
	{
		if (!IsExcuteFunc ()) {
			if (_delegate != null) {
				_delegate (false);
			}
			return;
		}
		Inst.SetResultDelegate (_delegate);

		if (!FB.IsInitialized) {
			// FB.Init answers later through CallbackInitialize, which reports the result and sets
			// state back to wait.
			FB.Init (CallbackInitialize, OnHideUnity);
		}
		else {
			FB.ActivateApp ();
			Inst.CallResultDelegate (true);
		}
	}

	public static void Login (ResultDelegate _delegate = null)
	{
		if (!IsExcuteFunc ()) {
			if (_delegate != null) {
				_delegate (false);
			}
			return;
		}
		Inst.SetResultDelegate (_delegate);

		if (!FB.IsInitialized) {
			// Reports false first, which sets state back to wait, then starts Init with no
			// delegate, so the caller is not told when it finishes.
			Inst.CallResultDelegate (false);
			Init ();
			return;
		}
		if (FB.IsLoggedIn) {
			Inst.CallResultDelegate (true);
		}
		else {
			List<string> permissions = new List<string>();
			permissions.Add("email");
			permissions.Add("user_friends");
			permissions.Add("public_profile");
			FB.LogInWithReadPermissions(permissions, CallbackLogin);
		}
	}

	public static void LoadUserInfo (ResultDelegate _delegate = null)
	{
		if (!IsExcuteFunc ()) {
			if (_delegate != null) {
				_delegate (false);
			}
			return;
		}
		Inst.SetResultDelegate (_delegate);

		if (!FB.IsInitialized || !FB.IsLoggedIn) {
			Inst.CallResultDelegate (false);
			return;
		}
		// Cleared before the request, so a failed "/me" or friends call leaves the list empty or
		// partly filled.
		Inst.userInfoList.Clear ();
		FB.API ("/me", Facebook.Unity.HttpMethod.GET, CallbackLoadUserInfo);
	}

	public static Sprite GetPiture (string userId)
	{
		if (Inst.imageList.ContainsKey(userId)) {
			return Inst.imageList [userId];
		}

		// A null placeholder marks a download in progress, so repeated calls while it runs return
		// null without starting another download. If the download fails, the entry is removed so
		// that a later call tries again.
		Inst.imageList [userId] = null;
		// メモリに保持するにはサイズが大きすぎるので、60x60x4の14400程度にしとく
		Inst.StartCoroutine (Inst.SendApi (GetPictureURL(userId, 60, 60), userId));

		return null;
	}

	public static void LogOut ()
	{
		Inst.userInfoList.Clear ();
		if (IsInitialized () && IsLoggedIn ()) {
			FB.LogOut ();
		}
	}

	private static void CallbackInitialize ()
	{
		if (FB.IsInitialized) {
			FB.ActivateApp ();
		} else {
			Debug.Log ("Failed to Initialize the Facebook SDK");
		}
		Inst.CallResultDelegate (FB.IsInitialized);
	}

	private static void CallbackLogin (ILoginResult result)
	{
		Inst.CallResultDelegate (FB.IsLoggedIn);
	}

	private static void CallbackLoadUserInfo (IGraphResult result)
	{
		if (result.Error != null) {
			Inst.CallResultDelegate (false);
			return;
		}

		Inst.AddUserInfo (JsonMapper.ToObject (result.RawResult.ToString ()));
		LoadFriend ();
	}

	private static void LoadFriend ()
	{
		if (!FB.IsInitialized || !FB.IsLoggedIn) {
			Inst.CallResultDelegate (false);
			return;
		}

		FB.API ("/me/friends", Facebook.Unity.HttpMethod.GET, CallbackLoadFriend);
	}

	private static void CallbackLoadFriend (IGraphResult result)
	{
		if (result.Error != null) {
			Inst.CallResultDelegate (false);
			return;
		}

		JsonData json = JsonMapper.ToObject (result.RawResult.ToString ());
		JsonData data = json ["data"];
		int iCount = data.Count;
		for (int i = 0; i < iCount; ++i) {
			Inst.AddUserInfo (data [i]);
		}
		Inst.CallResultDelegate (true);
	}

	private static void OnHideUnity (bool isGameShown)
	{
		if (!isGameShown) {
			// Stops game time while the SDK's interface hides the game and restores it when the
			// game is shown again.
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}

	private static string GetPictureURL (string facebookID, int width, int height)
	{
		// Returns a path only; SendApi puts the graph.facebook.com host in front of it.
		return String.Format ("/{0}/picture?g&width={1}&height={2}", facebookID, width, height);
	}

	private static bool IsExcuteFunc ()
	{
		if (IsWait ()) {
			Inst.state = State.load;
			return true;
		}
		return false;
	}

	private static bool IsWait ()
	{
		return (Inst.state == State.wait);
	}

	private void AddUserInfo (JsonData item)
	{
		UserInfo info = new UserInfo ();
		info.name = item ["name"].ToString ();
		info.id = item ["id"].ToString ();
		userInfoList [info.id] = info;
	}

	private void SetResultDelegate (ResultDelegate _delegate)
	{
		resultDelegate = _delegate;
	}

	private void CallResultDelegate (bool result)
	{
		// The state is reset before the delegate runs, so the delegate can start the next Facebook
		// call.
		state = State.wait;

		if (resultDelegate != null) {
			resultDelegate (result);
		}
	}

	IEnumerator SendApi (string path, string userId)
	{
		// For ids of five characters or fewer, nothing is downloaded and the null placeholder
		// stays, so GetPiture keeps returning null for them.
		if (userId.Length > 5) {
			WWW www = new WWW("http://graph.facebook.com" + path);
			// Waits about one frame between checks until the request is done.
			while(!www.isDone) {
				yield return new WaitForSeconds(Time.deltaTime);
			}
			if (www.isDone && (www.error == null)) {
				Inst.imageList [userId] = Sprite.Create (www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2 (0.5f, 0.5f));
			} else {
				Debug.Log(www.error + ":" + userId);
				Inst.imageList.Remove (userId);
			}
			www.Dispose();
		}
	}
}
