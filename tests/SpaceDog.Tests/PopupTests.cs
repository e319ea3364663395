/*
 * Opens the game's popups and paid paths, then checks both the client state and what GameServer
 * recorded for the registered user. A purchase succeeds only after
 * UnityPurchasing.PayNextPurchase; without it, the buy goes through unpaid. OpenBuyPoint reaches
 * the buy popup the way a player would, by crashing and pressing buy on the point total. The
 * Facebook test chains init, login and user info through callbacks, then checks the friend list,
 * DataControl's friend scores, pictures and the cleanup on logout.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// BuyPoint, Option, FacebookControl with DataControl's friends, SelectCharacter's paid paths
public class PopupTests : GameTest
{
	static BuyPoint OpenBuyPoint ()
	{
		// IapControl is set up before the game, and the UID must be registered before the crash,
		// so the later purchase has a user on the server.
		IapControl.Init ();
		Player player = StartGame ();
		Assert.True (Host.RunUntil (DataControl.IsRegistUID));
		player.gameObject.SendMessage ("OnCollisionEnter2D", new Collision2D (new GameObject ("Meteor")));
		Assert.True (Host.RunUntil (() => Host.Find<TotalPoint> () != null, 3f));
		Host.Frame ();
		// The buy button is pressed one frame after TotalPoint appears.
		Host.Find<TotalPoint> ().OnClickBuyPoint ();
		return Host.Find<BuyPoint> ();
	}

	[Fact]
	public void BuyPoints ()
	{
		BuyPoint popup = OpenBuyPoint ();
		UnityPurchasing.PayNextPurchase ();
		// A paid buy adds 1200 points, shown on TotalPoint and as 1200 / 200 on GameOver's gauge,
		// and the server records the product for the user.
		popup.OnClickBuy ();
		Assert.True (Host.RunUntil (() => popup == null, 2f));
		Assert.Equal (1200, DataControl.BonusPoint);
		Assert.Equal ("1200", Host.Find<TotalPoint> ().totalPointText.text);
		Assert.Equal ("1200 / 200", Host.Find<GameOver> ().guageText.text);
		Assert.Contains ("spacedog.buy_point", Server.Users [DataControl.UID].Products);
	}

	[Fact]
	public void AnUnpaidBuyOrCloseClosesThePopup ()
	{
		BuyPoint popup = OpenBuyPoint ();
		// Without payment, the buy still closes the popup but adds nothing, either locally or on
		// the server.
		popup.OnClickBuy ();
		Host.Run (0.1f);
		Assert.True (popup == null);
		Assert.Equal (0, DataControl.BonusPoint);
		Assert.Empty (Server.Users [DataControl.UID].Products);

		Host.Find<TotalPoint> ().OnClickBuyPoint ();
		popup = Host.Find<BuyPoint> ();
		// The overlay is kept in a local so the test can still check it after the popup is
		// destroyed.
		GameObject overlay = popup.overlay;
		popup.OnClickClose ();
		Host.Run (0.1f);
		Assert.True (popup == null && overlay == null);
	}

	[Fact]
	public void Options ()
	{
		StartGame ();
		GameObject option = Host.objects.Single (obj => obj.name == "Option");
		// Showing Option pauses the game with time scale 0; closing it restores 1 and removes the
		// option object.
		option.SetActive (true);
		Assert.Equal (0f, Time.timeScale);
		option.GetComponent<Option> ().OnClickCloseButton ();
		Assert.Equal (1f, Time.timeScale);
		Host.Run (0.1f);
		Assert.True (option == null);

		// After a landing at 6, the lobby button unpauses and returns to Main, and the next game
		// starts with a score text of 0.
		Land (StartGame (), 6f);
		option = Host.objects.Single (obj => obj.name == "Option");
		option.SetActive (true);
		option.GetComponent<Option> ().OnClickLobbyButton ();
		Assert.Equal (1f, Time.timeScale);
		Assert.True (Host.RunUntil (() => Host.Scene == "Main", 2f));
		Host.Load ("Game");
		Host.Frame ();
		Assert.Equal ("0", Host.Find<Game> ().scoreText.text);
	}

	[Fact]
	public void FacebookFriends ()
	{
		// The user registers first so its server row can be linked to FB.UserId. ann and bob get
		// bests of 10 and 30, this user gets 20, and Cid has no server row.
		DataControl.Init ();
		Assert.True (Host.RunUntil (DataControl.IsRegistUID));
		string uid = DataControl.UID;
		FB.Friends ["200000000000001"] = "Ann";
		FB.Friends ["200000000000002"] = "Bob";
		FB.Friends ["200000000000003"] = "Cid";
		Server.Users ["ann"] = new GameServer.User { Best = 10, FbId = "200000000000001" };
		Server.Users ["bob"] = new GameServer.User { Best = 30, FbId = "200000000000002" };
		Server.Users [uid].FbId = FB.UserId;
		Server.Users [uid].Best = 20;

		bool? result = null;
		// Each step starts only from the previous one's callback, and the whole chain has finished
		// before Init returns. ok and ok2 are ignored, so only the user info result is checked.
		FacebookControl.Init (ok => FacebookControl.Login (ok2 => FacebookControl.LoadUserInfo (ok3 => result = ok3)));
		Assert.True (result);
		Assert.Equal ("Bob", FacebookControl.GetName ("200000000000002"));
		Assert.Equal (4, FacebookControl.GetFriendIds ().Count);

		bool loaded = false;
		DataControl.LoadFriendData (() => loaded = true);
		Assert.True (Host.RunUntil (() => loaded));
		// Friend scores come back best first as 30, 20, 10, with no row for Cid. The server then
		// records a friend count of 3 for this user.
		JsonScores (new[] { "30", "20", "10" });
		Assert.True (Host.RunUntil (() => Server.Users [uid].FriendCount == 3));

		DataControl.Score = 40;
		DataControl.BestScore = 40;
		// A new best of 40 moves this user's row to the top in place, with no frames run.
		DataControl.UpdateFriendDataByBestScore ();
		JsonScores (new[] { "40", "30", "10" });

		// A friend's picture is null at first and arrives within 3 s.
		Assert.Null (FacebookControl.GetPiture ("200000000000001"));
		Assert.True (Host.RunUntil (() => FacebookControl.GetPiture ("200000000000001") != null, 3f));

		FacebookControl.LogOut ();
		// Logging out clears the friend ids and DataControl's friend data.
		Assert.False (FacebookControl.IsLoggedIn ());
		Assert.Empty (FacebookControl.GetFriendIds ());
		Assert.Null (DataControl.GetFriendData ());

		// signed in again with no user info loaded: the friend load still ends
		FacebookControl.Login ();
		DataControl.ClearFriendData ();
		loaded = false;
		DataControl.LoadFriendData (() => loaded = true);
		// Here the callback has already run before LoadFriendData returns, with no frames run.
		Assert.True (loaded);
	}

	/// <summary>
	/// Compares each friend data row's SCORE, in order, with the given strings.
	/// </summary>
	static void JsonScores (string[] scores)
	{
		LitJson.JsonData data = DataControl.GetFriendData ();
		Assert.Equal (scores, Enumerable.Range (0, data.Count).Select (i => data [i] ["SCORE"].ToString ()));
	}

	[Fact]
	public void APaidCharacterBuyUnlocksItThroughBuydog ()
	{
		SelectCharacter select = Lobby ();
		// Slot 5 is a paid character. A paid buy records buydog_jjiny on the server, makes the
		// character usable, hides the buy button, releases the overlay and turns the slot's image
		// white.
		Scroll (select, 5);
		UnityPurchasing.PayNextPurchase ();
		select.OnClickBuy ();
		Assert.True (Host.RunUntil (() => DataControl.GetUsableCharacter (5), 2f));
		Assert.Contains ("spacedog.buydog_jjiny", Server.Users [DataControl.UID].Products);
		Assert.False (select.buyButton.gameObject.activeSelf);
		Assert.Null (Get<GameObject> (select, "externOverlay"));
		Assert.Equal (Color.white, Get<List<GameObject>> (select, "slotList") [5].GetComponentInChildren<Image> ().color);
	}

	[Fact]
	public void RestoreOnIosUnlocksWhatTheServerReturns ()
	{
		SelectCharacter select = Lobby ();
		Scroll (select, 5);
		// Restore is tested on the iOS platform. After slot 5 is bought, the server also gets
		// buydog_hao, which the client never bought.
		Application.platform = RuntimePlatform.IPhonePlayer;
		UnityPurchasing.PayNextPurchase ();
		select.OnClickBuy ();
		Assert.True (Host.RunUntil (() => DataControl.GetUsableCharacter (5), 2f));
		Server.Users [DataControl.UID].Products.Add ("spacedog.buydog_hao");

		// Restore shows the overlay at once and drops it when the server answers. The extra
		// product unlocks slot 7, whitens its slot and logs CallbackRestoreDog.
		select.OnClickRestore ();
		Assert.NotNull (Get<GameObject> (select, "externOverlay"));
		Assert.True (Host.RunUntil (() => Get<GameObject> (select, "externOverlay") == null, 2f));
		Assert.True (DataControl.GetUsableCharacter (7));
		Assert.Equal (Color.white, Get<List<GameObject>> (select, "slotList") [7].GetComponentInChildren<Image> ().color);
		Assert.Contains ("CallbackRestoreDog", Log.ToString ());
	}
}
