using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Game's end, GameOver, NewRecord, Continue, GetCharacter
public class GameOverTests : GameTest
{
	// plays to the score, then crashes
	static void Crash (int score)
	{
		Player player = StartGame ();
		Assert.True (Host.RunUntil (DataControl.IsRegistUID));
		Land (player, score);
		player.gameObject.SendMessage ("OnCollisionEnter2D", new Collision2D (new GameObject ("Meteor")));
	}

	static GameOver Over ()
	{
		Assert.True (Host.RunUntil (() => Host.Find<GameOver> () != null, 3f));
		return Host.Find<GameOver> ();
	}

	static Continue Offered ()
	{
		Assert.True (Host.RunUntil (() => Host.Find<Continue> () != null, 3f));
		return Host.Find<Continue> ();
	}

	[Fact]
	public void GameOver ()
	{
		Server.Users ["other"] = new GameServer.User { Best = 3 };
		Crash (5);
		Assert.False (Host.Find<BgmControl> ().GetComponent<AudioSource> ().isPlaying);
		GameOver over = Over ();
		Assert.Equal (5, Server.Users [DataControl.UID].Best);
		Assert.Equal (5, DataControl.BestScore);
		Assert.Equal ("5", over.scoreText.text);
		Assert.Equal ("5", over.bestScoreText.text);
		Host.Frame ();
		Assert.Equal ("0 / 200", over.guageText.text);
		Assert.Equal (0f, over.guage.fillAmount);
		Assert.Equal ("bt_get_lock", over.getButton.image.sprite.name);
		Assert.Equal ("0", Host.Find<TotalPoint> ().totalPointText.text);

		Assert.True (Host.RunUntil (() => Host.Find<NewRecord> () != null, 3f));
		NewRecord record = Host.Find<NewRecord> ();
		// the counting waits 0.5 s
		Host.Run (0.3f);
		Assert.Equal ("0", record.scoreText.text);
		Assert.True (Host.RunUntil (() => record.scoreText.text == "5" && !Get<bool> (record, "isRankAni")));
		Assert.Equal ("1", record.rankText.text);
		Assert.Equal ("5", record.scoreText.text);
		Assert.True (record.rankArrow.activeSelf);
		Assert.Contains ("newrecord", Host.Sounds);
		Assert.Null (Host.Find<JalterenGameAds> ());
	}

	[Fact]
	public void AnAdShowsWhenTheScoreIsNoNewBest ()
	{
		PrefabControl.MakeAdsManager (null);
		DataControl.BestScore = 20;
		Crash (5);
		Over ();
		Assert.True (Host.RunUntil (() => Host.Find<JalterenGameAds> () != null, 2f));
		Assert.Equal (20, DataControl.BestScore);

		// left with the ad open, the next game over shows one again
		Host.PressKey (KeyCode.Escape);
		Assert.True (Host.RunUntil (() => Host.Scene == "Main", 2f));
		Crash (5);
		Over ();
		Assert.True (Host.RunUntil (() => Host.Find<JalterenGameAds> () != null, 2f));
	}

	[Fact]
	public void WithoutAUidTheScoreIsNotSent ()
	{
		Player player = StartGame ();
		Assert.True (Host.RunUntil (DataControl.IsRegistUID));
		DataControl.UID = "0";
		Land (player, 5);
		player.gameObject.SendMessage ("OnCollisionEnter2D", new Collision2D (new GameObject ("Meteor")));
		Over ();
		Assert.All (Server.Users.Values, user => Assert.Equal (0, user.Best));
	}

	[Fact]
	public void TheGauge ()
	{
		DataControl.BonusPoint = 250;
		Crash (1);
		GameOver over = Over ();
		Host.Frame ();
		Assert.Equal (1f, over.guage.fillAmount);
		Assert.Equal ("250 / 200", over.guageText.text);
		Assert.Equal ("bt_get", over.getButton.image.sprite.name);
	}

	[Fact]
	public void RetryMainAndEscape ()
	{
		Crash (1);
		Over ().OnClickRetry ();
		Assert.True (Host.RunUntil (() => Host.Find<GameOver> () == null && Host.Find<Game> () != null, 2f));
		Playing ().gameObject.SendMessage ("OnCollisionEnter2D", new Collision2D (new GameObject ("Meteor")));
		Over ().OnClickMain ();
		Assert.True (Host.RunUntil (() => Host.Scene == "Main", 2f));

		Crash (0);
		Over ();
		Host.PressKey (KeyCode.Escape);
		Assert.True (Host.RunUntil (() => Host.Scene == "Main", 2f));
	}

	[Fact]
	public void AContinueIsOfferedOnceAtHalfTheBest ()
	{
		DataControl.BestScore = 10;
		Crash (4);
		Over ();
		Assert.Null (Host.Find<Continue> ());

		Crash (5);
		Offered ();
		Assert.Null (Host.Find<GameOver> ());

		DataControl.IsContinue = true;
		Crash (6);
		Over ();
		Assert.Null (Host.Find<Continue> ());
	}

	// a score of 5 after a best of 8, with these points
	static Continue OfferContinue (int points)
	{
		DataControl.BestScore = 8;
		DataControl.BonusPoint = points;
		Crash (5);
		Continue popup = Offered ();
		Host.Frame ();
		return popup;
	}

	[Fact]
	public void Continue ()
	{
		Continue popup = OfferContinue (600);
		Assert.Equal ("10", popup.numberText.text);
		Assert.Equal ("600 / 500", popup.pointText.text);
		Assert.Contains ("count", Host.Sounds);
		Host.Run (1.1f);
		Assert.Equal ("9", popup.numberText.text);

		popup.OnClickContinue ();
		Assert.True (Host.RunUntil (() => popup == null && Host.Find<Player> () != null, 2f));
		Assert.Equal (100, DataControl.BonusPoint);
		Assert.True (DataControl.IsContinue);
		Assert.Equal (2f, Get<Vector3> (Playing (), "planetPos").y);
	}

	[Fact]
	public void WithTooFewPointsTheTotalShakesAndCloseOrTimeOutLeadToGameOver ()
	{
		Continue popup = OfferContinue (100);
		popup.OnClickContinue ();
		Assert.Contains ("play", Host.Find<TotalPoint> ().GetComponent<Animator> ().triggers);
		Assert.Equal (100, DataControl.BonusPoint);
		popup.OnClickClose ();
		Over ();

		DataControl.IsContinue = false;
		Crash (5);
		Offered ();
		Host.Run (10f);
		Assert.Null (Host.Find<GameOver> ());
		Over ();
	}

	[Fact]
	public void GetCharacter ()
	{
		DataControl.BonusPoint = 250;
		Crash (1);
		Over ().OnClickGet ();
		GetCharacter popup = Host.Find<GetCharacter> ();
		int index = Get<int> (popup, "characterIndex");
		Assert.Contains (index, new[] { 1, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 });
		Assert.True (DataControl.GetUsableCharacter (index));
		Assert.True (Get<bool> (popup.anim, "isNewCharacter"));
		Assert.Equal (50, DataControl.BonusPoint);
		Assert.Equal ("50", Host.Find<TotalPoint> ().totalPointText.text);
		Assert.True (Host.RunUntil (() => Server.Users [DataControl.UID].GachaCount == 1));

		popup.OnClickSelect ();
		Assert.True (Host.RunUntil (() => Host.Find<GetCharacter> () == null && Host.Find<Game> () != null, 2f));
		Assert.Equal (index, DataControl.SelectCharacter);
	}

	[Fact]
	public void AnOwnedCharacterIsNotNewAndTooFewPointsGetNothing ()
	{
		foreach (int index in new[] { 1, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 }) {
			DataControl.SetUsableCharacter (index);
		}
		DataControl.BonusPoint = 200;
		Crash (1);
		GameOver over = Over ();
		over.OnClickGet ();
		Assert.False (Get<bool> (Host.Find<GetCharacter> ().anim, "isNewCharacter"));
		Host.Find<GetCharacter> ().OnClickClose ();
		Host.Frame ();
		Assert.Null (Host.Find<GetCharacter> ());

		over.OnClickGet ();
		Assert.Null (Host.Find<GetCharacter> ());
		Assert.Contains ("play", Host.Find<TotalPoint> ().GetComponent<Animator> ().triggers);
		Assert.Equal (0, DataControl.BonusPoint);
	}
}
