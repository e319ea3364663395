/*
 * Calls the game's network layer against GameServer, and against raw TCP listeners put in as the
 * HTTP default proxy, then checks the answers and error codes. Every request follows
 * HttpClient.DefaultProxy, so each test that swaps it puts it back in a finally block. answer and
 * error are the targets the callbacks write to and are reset by hand between calls. The file also
 * covers DataControl's rank data changes, the game-over ad with its click report, and the
 * conversion request PluginsControl logs.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;
using Xunit;

// NetworkLib, NetworkControl, ServiceControl, DataControl's rank data,
// AdsManager with JalterenGameAds, PluginsControl
public class ServerTests : GameTest
{
	/// <summary>
	/// Written by success callbacks and starts null, which Register waits on.
	/// </summary>
	JsonData answer;
	/// <summary>
	/// Code passed to the error delegates; 0 means none has arrived yet.
	/// </summary>
	int error;

	string Register ()
	{
		NetworkControl.SendRegist (item => answer = item);
		Assert.True (Host.RunUntil (() => answer != null));
		return answer ["UID"].ToString ();
	}

	[Fact]
	public void ServerCalls ()
	{
		string uid = Register ();
		Assert.True (Server.Users.ContainsKey (uid));
		answer = null;
		NetworkControl.SendSetGachaCount (uid, 4, item => answer = item);
		Assert.True (Host.RunUntil (() => answer != null));
		Assert.Equal ("SUCCESS", answer ["RESULT"].ToString ());
		Assert.Equal (4, Server.Users [uid].GachaCount);
	}

	[Fact]
	public void AFailAnswerReachesTheErrorDelegate ()
	{
		bool result = false;
		// An unknown uid makes the call fail: code 2 arrives, and the success callback never runs.
		NetworkControl.SendScore ("no such uid", 10, 0, 1, true, 0, false, item => result = true, code => error = code);
		Assert.True (Host.RunUntil (() => error != 0));
		Assert.Equal (2, error);
		Assert.False (result);
	}

	[Fact]
	public void ARefusedConnectionAndASilentServerReachTheErrorDelegate ()
	{
		// A listener that accepts connections but never answers gives no error within 4.5 s but
		// one within the next 6 s, so the request gives up between 4.5 and 10.5 s after it is
		// sent.
		TcpListener silent = new TcpListener (IPAddress.Loopback, 0);
		silent.Start ();
		int port = ((IPEndPoint)silent.LocalEndpoint).Port;
		IWebProxy proxy = HttpClient.DefaultProxy;
		try {
			HttpClient.DefaultProxy = new WebProxy ("http://127.0.0.1:" + port);
			ServiceControl.Send_Promotion (null, code => error = code);
			Host.Run (4.5f);
			Assert.Equal (0, error);
			Assert.True (Host.RunUntil (() => error != 0, 6f));

			// Once the listener stops, the connection is refused and code 2 arrives within a
			// second.
			silent.Stop ();
			error = 0;
			ServiceControl.Send_Promotion (null, code => error = code);
			Assert.True (Host.RunUntil (() => error != 0, 1f));
			Assert.Equal (2, error);
		} finally {
			HttpClient.DefaultProxy = proxy;
			silent.Stop ();
		}
	}

	[Fact]
	public void AnAnswerThatIsNoJsonReachesTheErrorDelegate ()
	{
		TcpListener portal = new TcpListener (IPAddress.Loopback, 0);
		portal.Start ();
		TcpClient client = null;
		// A one-shot server reads the request and answers 200 with the 6-byte body <html>, which
		// is not JSON, so code 2 must follow and the raw body must be logged under the page name.
		Task.Run (async () => {
			client = await portal.AcceptTcpClientAsync ();
			await client.GetStream ().ReadAsync (new byte[4096]);
			await client.GetStream ().WriteAsync (Encoding.ASCII.GetBytes ("HTTP/1.1 200 OK\r\nContent-Length: 6\r\n\r\n<html>"));
		});
		IWebProxy proxy = HttpClient.DefaultProxy;
		try {
			HttpClient.DefaultProxy = new WebProxy ("http://127.0.0.1:" + ((IPEndPoint)portal.LocalEndpoint).Port);
			NetworkControl.SendRegist (null, code => error = code);
			Assert.True (Host.RunUntil (() => error != 0));
			Assert.Equal (2, error);
			Assert.Contains ("RECV[regist.php]:<html>", Log.ToString ());
		} finally {
			HttpClient.DefaultProxy = proxy;
			// client stays null if nothing connected.
			client?.Close ();
			portal.Stop ();
		}
	}

	[Fact]
	public void RankData ()
	{
		string uid = Register ();
		// With bests of 50, 40, 30 and 20, this user's 30 ranks third, and the global list comes
		// back best first.
		Server.Users [uid].Best = 30;
		Server.Users ["1"] = new GameServer.User { Best = 50, FbId = "friend" };
		Server.Users ["2"] = new GameServer.User { Best = 40, FbId = "friend" };
		Server.Users ["3"] = new GameServer.User { Best = 20, FbId = "me" };
		NetworkControl.SendGetRanking (uid, item => DataControl.RankData = item);
		Assert.True (Host.RunUntil (() => DataControl.RankData != null));
		JsonData rank = DataControl.RankData;
		Assert.Equal ("3", rank ["MY_GLOBAL_RANK"].ToString ());
		Assert.Equal (new[] { "50", "40", "30", "20" }, Enumerable.Range (0, 4).Select (i => rank ["GLOBAL_RANK"] [i] ["SCORE"].ToString ()));

		// Logging in as me writes that id into MY_DATA and into this user's rows, third in both
		// the global and the country list.
		DataControl.UpdateRankDataByLogin ("me");
		Assert.Equal ("me", rank ["MY_DATA"] ["FB_ID"].ToString ());
		Assert.Equal ("me", rank ["GLOBAL_RANK"] [2] ["FB_ID"].ToString ());
		Assert.Equal ("me", rank ["COUNTRY_RANK"] [2] ["FB_ID"].ToString ());

		// Afterwards the second friend row reads 0, while both me rows keep their id.
		DataControl.RemoveRankDataSamePicture ();
		foreach (string list in new[] { "GLOBAL_RANK", "COUNTRY_RANK" }) {
			Assert.Equal (new[] { "friend", "0", "me", "me" }, Enumerable.Range (0, 4).Select (i => rank [list] [i] ["FB_ID"].ToString ()));
		}
	}

	[Fact]
	public void UpdateRankDataByLoginWithoutRankDataDoesNothing ()
	{
		// With no rank data loaded, the login update leaves it null.
		DataControl.UpdateRankDataByLogin ("me");
		Assert.Null (DataControl.RankData);
	}

	JalterenGameAds ShowAds ()
	{
		// The ad appears some frames after the request.
		AdsManager.instance.ShowAdsGameOver (3);
		Assert.True (Host.RunUntil (() => Host.Find<JalterenGameAds> () != null));
		return Host.Find<JalterenGameAds> ();
	}

	GameObject AdsScene ()
	{
		GameObject scene = new GameObject ("Game");
		SceneControl.EnterScene (scene, scene.transform);
		// The manager is made with a null parent, yet the ad ends up under the entered scene root.
		PrefabControl.MakeAdsManager (null);
		return scene;
	}

	[Fact]
	public void AdsAfterGameOver ()
	{
		GameObject scene = AdsScene ();
		JalterenGameAds ads = ShowAds ();
		GameObject overlay = ads.overlay;
		Assert.Equal (scene.transform, ads.transform.parent);
		Assert.Equal ("1", ads.clickGameId);
		Assert.Equal ("market://details?id=com.jalteren.game1", ads.urlLink);
		Assert.True (DataControl.IsOpenJalterenGameAds);

		// While the ad is open, a second request adds no second ad.
		AdsManager.instance.ShowAdsGameOver (3);
		Host.Run (0.3f);
		Assert.Single (Host.objects, obj => obj.name == "JalterenGameAds");

		// A click logs the URL it opens, clears the flag, reports game id 1 to the server and
		// destroys the ad and its overlay.
		ads.OnClickAds ();
		Assert.Contains ("OpenURL: market://details?id=com.jalteren.game1", Log.ToString ());
		Assert.False (DataControl.IsOpenJalterenGameAds);
		Assert.True (Host.RunUntil (() => Server.Clicks.Count > 0 && ads == null && overlay == null));
		Assert.Equal ("1", Server.Clicks.Last ());
	}

	[Fact]
	public void ClosingTheAdClearsTheFlagAndSendsNoClick ()
	{
		AdsScene ();
		// Server is static and shared, and the base class clears only Users, so clicks from
		// earlier tests are cleared here.
		Server.Clicks.Clear ();
		JalterenGameAds ads = ShowAds ();
		ads.OnClickClose ();
		Assert.False (DataControl.IsOpenJalterenGameAds);
		Host.Run (0.2f);
		Assert.True (ads == null);
		Assert.Empty (Server.Clicks);
	}

	[Fact]
	public void AdWordsConversion ()
	{
		// Init logs the conversion URL with the bundle id, the number and the query flags,
		// finishes its routines and leaves SendAdwordsDefault at 0.
		PluginsControl.Init ("com.jalteren.spacedog", "876543210", "label");
		string url = "https://www.googleadservices.com/pagead/conversion/876543210/?bundleid=com.jalteren.spacedog&rdid=";
		Assert.Contains (url, Log.ToString ());
		Assert.Contains ("&idtype=advertisingid&lat=1&remarketing_only=1", Log.ToString ());
		Assert.True (Host.RunUntil (() => Host.routines.Count == 0));
		Assert.Equal (0, PlayerPrefs.GetInt ("SendAdwordsDefault"));

		// The purchase request adds the purchase action name to the same query.
		PluginsControl.SendAdwordsPurchase ();
		Assert.Contains ("&remarketing_only=1&data.action_name=purchase", Log.ToString ());
	}
}
