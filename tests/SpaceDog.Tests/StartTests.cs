/*
 * Tests that drive the game's scenes through the Host harness and fake Server, FB and Log objects.
 * They cover booting from Logo to Main, keeping a saved UID, Facebook sign-in and friends' scores,
 * character selection, unlocking and buying, closing the popup, and starting a game. Host.Quit
 * followed by Restart and BootToMain stands for a second launch over the same saved data.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Logo, SelectCharacter, Game's start
public class StartTests : GameTest
{
	[Fact]
	public void Boot ()
	{
		Host.Load ("Logo");
		// After 1.2 seconds the logo scene is still showing, and Main must follow within 2 more
		// seconds.
		Host.Run (1.2f);
		Assert.Equal ("Logo", Host.Scene);
		Assert.True (Host.RunUntil (() => Host.Scene == "Main", 2f));
		Assert.Contains ("logo", Host.Sounds);
		// Booting registers the device's UID with the server.
		Assert.True (Server.Users.ContainsKey (DataControl.UID));
		Assert.Contains ("OnInitialized: SUCCESS", Log.ToString ());
		Assert.Contains ("TnkAd.applicationStarted", Log.ToString ());
		Assert.True (FacebookControl.IsInitialized ());
		Assert.NotNull (AdsManager.instance);
	}

	[Fact]
	public void ASavedUidIsKeptAndNotRegisteredAgain ()
	{
		BootToMain ();
		string uid = DataControl.UID;
		Host.Quit ();
		Restart ();
		// The user count is taken before the second boot, so that boot must add no user.
		int users = Server.Users.Count;
		BootToMain ();
		Assert.Equal (uid, DataControl.UID);
		Assert.Equal (users, Server.Users.Count);
	}

	[Fact]
	public void AFacebookSignInIsKeptAndTheNextBootLoadsTheFriendsScores ()
	{
		SelectCharacter select = Lobby ();
		Scroll (select, 2);
		select.OnClickSelect ();
		// The Facebook id reaches the server later, so the test polls with RunUntil instead of
		// checking at once.
		Assert.True (Host.RunUntil (() => Server.Users [DataControl.UID].FbId == FB.UserId));
		// The friend's record is added after sign-in, so it can only appear through the next
		// boot's load.
		Server.Users ["friend"] = new GameServer.User { Best = 9, FbId = "200000000000002" };
		Host.Quit ();
		Restart ();
		FB.Friends ["200000000000002"] = "Friend";
		BootToMain ();
		// Two entries come back: the player's own record and the friend's, since both carry a
		// Facebook id.
		Assert.Equal (2, DataControl.GetFriendData ().Count);
	}

	[Fact]
	public void CharacterSelect ()
	{
		// Unlocking slot 6 only makes it white, while the locked slot 5 stays black.
		DataControl.SetUsableCharacter (6);
		SelectCharacter select = Lobby ();
		List<GameObject> slots = Get<List<GameObject>> (select, "slotList");
		Assert.Equal (16, slots.Count);
		Assert.Equal (16, slots.Count (slot => slot.transform.parent == select.slots.transform));
		Assert.Equal (Color.white, slots [6].GetComponentInChildren<Image> ().color);
		Assert.Equal (Color.black, slots [5].GetComponentInChildren<Image> ().color);

		Scroll (select, 5);
		Assert.Equal ("JJiny", select.nameText.text);
		Assert.True (select.buyButton.gameObject.activeSelf);
		Scroll (select, 6);
		Assert.Equal ("Bull", select.nameText.text);
		Assert.False (select.buyButton.gameObject.activeSelf);
		// A drag of 4 units is too short to change the selection, so the name stays Bull.
		select.slots.transform.localPosition = select.slots.transform.localPosition + new Vector3 (4f, 0f, 0f);
		select.OnValueChange ();
		Assert.Equal ("Bull", select.nameText.text);

		select.OnClickSelect ();
		Assert.True (Host.RunUntil (() => Host.Scene == "Game", 1f));
		// The chosen index is read back from encrypted storage under the selectCharacter key.
		Assert.Equal (6, new IntEncrypt (0, "selectCharacter", true).Get ());
	}

	[Fact]
	public void TheSpecialCharactersUnlockByFacebookLoginRatingAndTheLikePage ()
	{
		// The friend is added before sign-in, so the friend id list holds two entries.
		FB.Friends ["200000000000002"] = "Friend";
		SelectCharacter select = Lobby ();
		Scroll (select, 2);
		Assert.False (select.buyButton.gameObject.activeSelf);
		select.OnClickSelect ();
		Assert.True (DataControl.GetUsableCharacter (2));
		Assert.True (Host.RunUntil (() => Server.Users [DataControl.UID].FbId == FB.UserId));
		Assert.Equal (2, FacebookControl.GetFriendIds ().Count);

		// The rating slot unlocks by opening the store page, and the next slot by opening the
		// Facebook page.
		Scroll (select, 3);
		select.OnClickSelect ();
		Assert.True (DataControl.GetUsableCharacter (3));
		Assert.Contains ("OpenURL: market://details?id=", Log.ToString ());

		Scroll (select, 4);
		select.OnClickSelect ();
		Assert.True (DataControl.GetUsableCharacter (4));
		Assert.Contains ("OpenURL: https://www.facebook.com/", Log.ToString ());
		// None of these unlocks starts a game.
		Assert.Equal ("Main", Host.Scene);
	}

	[Fact]
	public void AnUnpaidBuyStaysLockedAndRestoreOnAndroidEndsAtOnce ()
	{
		SelectCharacter select = Lobby ();
		Scroll (select, 5);
		// No purchase completes, so no overlay appears and the slot stays locked.
		select.OnClickBuy ();
		Assert.False (DataControl.GetUsableCharacter (5));
		Assert.Null (Get<GameObject> (select, "externOverlay"));
		Assert.True (select.buyButton.gameObject.activeSelf);

		select.OnClickRestore ();
		Assert.NotNull (Get<GameObject> (select, "externOverlay"));
		// On Android the restore fails at once, so the overlay is gone after one frame.
		Host.Frame ();
		Assert.Null (Get<GameObject> (select, "externOverlay"));
		Assert.Contains ("RestorePurchases FAIL. Not supported on this platform. Current = Android", Log.ToString ());
	}

	[Fact]
	public void CloseRemovesThePopupAndItsOverlay ()
	{
		SelectCharacter select = Lobby ();
		GameObject overlay = select.overlay;
		select.OnClickClose ();
		// Destroyed Unity objects only compare equal to null after the frame ends.
		Host.Frame ();
		Assert.True (select == null && overlay == null);
	}

	[Fact]
	public void GameStart ()
	{
		DataControl.BestScore = 20;
		int plays = DataControl.PlayCount;
		Host.Load ("Game");
		Host.Frame ();
		// The best-score line sits at a height equal to the best score.
		Assert.Equal (20f, Named ("BestLine").transform.position.y);
		Assert.Equal ("0", Host.Find<Game> ().scoreText.text);
		Playing ();
		AudioSource bgm = Host.Find<BgmControl> ().GetComponent<AudioSource> ();
		Assert.True (bgm.isPlaying && bgm.clip.name == "game" && bgm.pitch == 1f);
		Assert.Equal (plays + 1, DataControl.PlayCount);
		Assert.Contains ("Tapjoy.TrackEvent Game GameStart 1", Log.ToString ());
		Assert.True (Get<bool> (Host.Find<Player> (), "isPlay"));
	}

	[Fact]
	public void FriendsScoresShowAtMostThreeAScoreWithTheirPictures ()
	{
		FB.LogInWithReadPermissions (null);
		for (int i = 1; i <= 5; i++) {
			FB.Friends ["20000000000000" + i] = "Friend " + i;
			// Friends 1 to 4 share a score of 12, and friend 5 has 30.
			Server.Users ["friend" + i] = new GameServer.User { Best = i == 5 ? 30 : 12, FbId = "20000000000000" + i };
		}
		Server.Users ["me"] = new GameServer.User { Best = 12, FbId = FB.UserId };
		BootToMain ();
		Host.Load ("Game");
		Host.Frame ();
		List<GameObject> markers = Host.objects.Where (obj => obj.name == "FriendScore").ToList ();
		// Three markers at 12 plus one at 30 make four.
		Assert.Equal (4, markers.Count);
		// Markers at the same score are spaced 0.6 apart, and rounding removes float noise.
		Assert.Equal (new[] { -1.8f, -1.2f, -0.6f }, markers.Where (m => m.transform.position.y == 12f).Select (m => m.transform.position.x).Select (x => System.MathF.Round (x, 1)));
		// Pictures load in the background, so the test waits up to 3 seconds.
		Assert.True (Host.RunUntil (() => FacebookControl.GetPiture ("200000000000005") != null, 3f));
	}
}
