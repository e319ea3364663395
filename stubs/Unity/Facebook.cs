// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service: Init calls back initialized;
// login signs in a stand-in user, kept across starts in PlayerPrefs and restored at Init; FB.API
// answers "/me" with that user and "/me/friends" with the friends the host set; LogOut signs out.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate ();
	public delegate void HideUnityDelegate (bool isUnityShown);
	public delegate void FacebookDelegate<T> (T result) where T : IResult;

	public enum HttpMethod { GET }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }

	class Result : ILoginResult, IGraphResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; internal set; }
	}

	public static class FB
	{
		// the stand-in user and the friends the host set (id, name)
		public static string UserId = "100000000000001";
		public static string UserName = "Space Dog Player";
		public static readonly Dictionary<string, string> Friends = new Dictionary<string, string> ();

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get; private set; }

		const string SignedIn = "FB.SignedIn";

		public static void Init (InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			SignIn (PlayerPrefs.GetInt (SignedIn) == 1);
			onInitComplete?.Invoke ();
		}

		public static void ActivateApp ()
		{
		}

		public static void LogInWithReadPermissions (IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback = null)
		{
			Save (true);
			callback?.Invoke (new Result { RawResult = JsonSerializer.Serialize (new { user_id = UserId }) });
		}

		public static void API (string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
		{
			Result result = new Result ();
			if (!IsLoggedIn) {
				result.Error = "not logged in";
			} else if (query == "/me") {
				result.RawResult = JsonSerializer.Serialize (new { id = UserId, name = UserName });
			} else if (query == "/me/friends") {
				result.RawResult = JsonSerializer.Serialize (new { data = Friends.Select (friend => new { id = friend.Key, name = friend.Value }) });
			} else {
				result.Error = "unknown query " + query;
			}
			callback?.Invoke (result);
		}

		public static void LogOut ()
		{
			Save (false);
		}

		static void Save (bool signedIn)
		{
			SignIn (signedIn);
			PlayerPrefs.SetInt (SignedIn, signedIn ? 1 : 0);
			PlayerPrefs.Save ();
		}

		static void SignIn (bool signedIn)
		{
			IsLoggedIn = signedIn;
			AccessToken.CurrentAccessToken = signedIn ? new AccessToken { UserId = UserId } : null;
		}

		// a new start: what was saved stays
		internal static void Reset ()
		{
			IsInitialized = false;
			SignIn (false);
			Friends.Clear ();
		}
	}
}
