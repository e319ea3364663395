/*
 * Drives the Game scene through the base's Host: each test starts a game, sends touch, collision
 * and trigger messages by hand, and checks the physics, score, sounds, spawned objects and
 * game-over flag that follow. Landings go through Land, which places a planet and sends
 * OnCollisionEnter2D, so planet size and height are the only inputs. The level tests read every
 * object whose name starts with Level, in Host.objects order, as the chain of levels and take the
 * last one as the newest. Over reads Game's private isGameOver, so every end-of-game check depends
 * on that field keeping its name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Player, TouchScreen, MovieCollider, ShakeField, Map, Level, DestroyObjectByCamera, BonusCollider
public class PlayTests : GameTest
{
	/// <summary>
	/// The flag is read by reflection: if the field in Game is renamed, GetField returns null and
	/// this throws instead of returning false.
	/// </summary>
	static bool Over ()
	{
		return Get<bool> (Host.Find<Game> (), "isGameOver");
	}

	[Fact]
	public void Play ()
	{
		Player player = StartGame ();
		// A touch launches the player at speed 10 and plays shoot, and one frame is then enough to
		// see it move.
		Host.Find<TouchScreen> ().OnPointerDown (null);
		Assert.Equal (10f, player.GetComponent<Rigidbody2D> ().velocity.magnitude, 3);
		Assert.Contains ("shoot", Host.Sounds);
		Vector3 from = player.transform.position;
		Host.Frame ();
		Assert.NotEqual (from, player.transform.position);

		// A planet of scale 0.8 placed 5 units up: the saved score and the score text both become
		// 5, the landing height.
		Land (player, 5f, 0.8f);
		Assert.Equal (5, DataControl.Score);
		Assert.Equal ("5", Host.Find<Game> ().scoreText.text);
		Assert.Contains ("arrive", Host.Sounds);
		Assert.NotNull (Named ("EffectLanding"));
		// Scale 0.8 gives a spin of 250, one entry of the table checked in the next test.
		Assert.Equal (250f, player.planetRotateValue);
		Assert.Equal ("good", Named ("ActionText").GetComponent<Image> ().sprite.name);
		// Landing stops the player dead but does not end the game.
		Assert.Equal (Vector2.zero, player.GetComponent<Rigidbody2D> ().velocity);
		Assert.False (Over ());
	}

	[Fact]
	public void TheSpinFollowsThePlanetSizeAndTheTextTheHeightClimbed ()
	{
		Player player = StartGame ();
		// Spin grows in steps of 50, from 150 at size 1.2 to 350 at 0.5, but size 0.3 falls back
		// to 150; the planets climb one unit each, from -3 to 2.
		float[] sizes = { 1.2f, 0.9f, 0.8f, 0.6f, 0.5f, 0.3f };
		float[] spins = { 150f, 200f, 250f, 300f, 350f, 150f };
		for (int i = 0; i < sizes.Length; i++) {
			Land (player, -3f + i, sizes [i]);
			Assert.Equal (spins [i], player.planetRotateValue);
		}
		// None of these one-unit climbs leaves an action text.
		Assert.Null (Named ("ActionText"));
		// A climb of 12 above the last planet, which sat at 2, shows excellent, while Play's
		// landing showed good.
		Land (player, 2f + 12f);
		Assert.Equal ("excellent", Named ("ActionText").GetComponent<Image> ().sprite.name);
	}

	[Fact]
	public void BesidePlanetsTheFlightSlowsThePitchDropsAndTheCameraZooms ()
	{
		Player player = StartGame ();
		// The planet sits 8 units up, and its Collider2D, added at the first message, is reused by
		// every later trigger message.
		GameObject planet = Scenes.Planet (player.transform.parent, "Planet", new Vector3 (0f, 8f, 0f));
		Host.Find<TouchScreen> ().OnPointerDown (null);
		player.movieCollider.gameObject.SendMessage ("OnTriggerEnter2D", planet.AddComponent<Collider2D> ());
		player.movieColliderL.gameObject.SendMessage ("OnTriggerEnter2D", planet.GetComponent<Collider2D> ());
		Host.Frame ();
		// While both movie colliders report the planet, the flight keeps the launch speed of 10.
		Assert.Equal (10f, player.GetComponent<Rigidbody2D> ().velocity.magnitude, 3);

		// After leaving movieCollider but not movieColliderL, half a second slows the flight to
		// 0.6, shows embarrass, drops the music pitch below 1 and shrinks the camera below size 4.
		player.movieCollider.gameObject.SendMessage ("OnTriggerExit2D", planet.GetComponent<Collider2D> ());
		Host.Run (0.5f);
		Assert.Equal (0.6f, player.GetComponent<Rigidbody2D> ().velocity.magnitude, 3);
		Assert.True (player.embarrass.activeSelf);
		Assert.True (Host.Find<BgmControl> ().GetComponent<AudioSource> ().pitch < 1f);
		Assert.True (Camera.main.orthographicSize < 4f);

		// Leaving movieColliderL as well restores speed 10 and hides embarrass within one frame.
		player.movieColliderL.gameObject.SendMessage ("OnTriggerExit2D", planet.GetComponent<Collider2D> ());
		Host.Frame ();
		Assert.Equal (10f, player.GetComponent<Rigidbody2D> ().velocity.magnitude, 3);
		Assert.False (player.embarrass.activeSelf);
	}

	[Fact]
	public void LeavingTheScreenEndsTheGame ()
	{
		Player player = StartGame ();
		Host.Find<TouchScreen> ().OnPointerDown (null);
		// Moving the player to x 3.5 takes it off screen; one frame later the game is over,
		// scream_1 has played and the music has stopped.
		player.transform.position = new Vector3 (3.5f, player.transform.position.y, 0f);
		Host.Frame ();
		Assert.True (Over ());
		Assert.Contains ("scream_1", Host.Sounds);
		Assert.False (Host.Find<BgmControl> ().GetComponent<AudioSource> ().isPlaying);
	}

	[Fact]
	public void HittingAnythingElseEndsTheGameAndShakesTheField ()
	{
		Player player = StartGame ();
		Transform field = player.transform.parent;
		Vector3 origin = field.localPosition;
		// Hitting an object that is not a planet, here one named Meteor, ends the game at once,
		// plays a numbered doghit_ sound and damage, makes a crash effect and turns on shakeField.
		player.gameObject.SendMessage ("OnCollisionEnter2D", new Collision2D (new GameObject ("Meteor")));
		Assert.True (Over ());
		Assert.Contains (Host.Sounds, sound => sound.StartsWith ("doghit_"));
		Assert.Contains ("damage", Host.Sounds);
		Assert.NotNull (Named ("EffectCrash"));
		Assert.True (player.shakeField.activeSelf);
		Host.Run (0.2f);
		// Within 0.2 s the shake has moved the player's parent away from its origin. Once
		// shakeField turns itself off, the parent must be back at exactly that origin, so the
		// shake has to put back the position it started from.
		Assert.NotEqual (origin, field.localPosition);
		Assert.True (Host.RunUntil (() => !player.shakeField.activeSelf, 1f));
		Assert.Equal (origin, field.localPosition);
	}

	/// <summary>
	/// Names are taken in Host.objects order, and the tests treat the last one as the newest level.
	/// </summary>
	static List<string> Levels ()
	{
		return Host.objects.Where (obj => obj.name.StartsWith ("Level")).Select (obj => obj.name).ToList ();
	}

	[Fact]
	public void LevelsGrowAsThePlayerEntersThem ()
	{
		Player player = StartGame ();
		Level first = Host.Find<Level> ();
		Assert.StartsWith ("Level1_", first.name);
		Assert.Equal (0f, first.transform.position.y);
		// Map shows one of the backgrounds map_1 to map_5.
		Assert.Matches ("^map_[1-5]$", Host.Find<Map> ().mainBg.sprite.name);

		// A trigger from a collider that is not the player's, here a Bonus, must not add a level.
		first.gameObject.SendMessage ("OnTriggerEnter2D", new GameObject ("Bonus").AddComponent<Collider2D> ());
		Assert.Single (Levels ());
		// The player's entry adds one level 10 units up and turns off the entered level's box
		// collider.
		first.gameObject.SendMessage ("OnTriggerEnter2D", player.GetComponent<Collider2D> ());
		Assert.Equal (2, Levels ().Count);
		Assert.Equal (10f, Named (Levels ().Last ()).transform.position.y);
		Assert.False (first.GetComponent<BoxCollider2D> ().enabled);
	}

	[Fact]
	public void TheLevelNumberRisesEveryFiveLevelsUpToFiveAndNoVariantRepeats ()
	{
		Player player = StartGame ();
		// Entering the newest level 29 times gives 30 levels. Level i must start with Level n_,
		// where n = i / 5 + 1 capped at 5, so indexes 0 to 4 are Level1_ and 20 to 29 are all
		// Level5_. Each name ends in variant 1 to 3, and no two neighbours share a full name.
		for (int i = 0; i < 29; i++) {
			Named (Levels ().Last ()).SendMessage ("OnTriggerEnter2D", player.GetComponent<Collider2D> ());
		}
		List<string> levels = Levels ();
		for (int i = 0; i < levels.Count; i++) {
			Assert.StartsWith ("Level" + System.Math.Min (i / 5 + 1, 5) + "_", levels [i]);
			Assert.Matches ("_[1-3]$", levels [i]);
			Assert.True (i == 0 || levels [i] != levels [i - 1]);
		}
	}

	[Fact]
	public void AContinuedGameStartsAtItsHeight ()
	{
		// A saved score of 50 set before the scene loads resumes the game there: the first level
		// sits at height 50, five 10-unit levels up, so 5 / 5 + 1 = 2 gives Level2_, and planetPos
		// sits 3 below it at 47.
		DataControl.Score = 50;
		Player player = StartGame ();
		Assert.Equal ("Level2_", Host.Find<Level> ().name.Substring (0, 7));
		Assert.Equal (50f, Host.Find<Level> ().transform.position.y);
		Assert.Equal (47f, Get<Vector3> (player, "planetPos").y);
	}

	[Fact]
	public void ObjectsFarBelowTheCameraGo ()
	{
		StartGame ();
		GameObject near = Host.Make<DestroyObjectByCamera> ("Planet").gameObject;
		// Only the object placed at y -5 is removed within 0.1 s; the one at its default position
		// stays.
		GameObject far = Host.Make<DestroyObjectByCamera> ("Planet", null, d => d.transform.position = new Vector3 (0f, -5f, 0f)).gameObject;
		Host.Run (0.1f);
		Assert.True (far == null);
		Assert.True (near != null);
	}

	[Fact]
	public void Bonus ()
	{
		Player player = StartGame ();
		GameObject bonus = Host.Make<Collider2D> ("Bonus", player.transform.parent).gameObject;
		// The same bonus is sent twice, yet the saved bonusPoint, read back through a new
		// IntEncrypt on the same key, is 1, and bonus is recorded once.
		player.gameObject.SendMessage ("OnTriggerEnter2D", bonus.GetComponent<Collider2D> ());
		player.gameObject.SendMessage ("OnTriggerEnter2D", bonus.GetComponent<Collider2D> ());
		Assert.Equal (1, new IntEncrypt (0, "bonusPoint", true).Get ());
		Assert.Equal (new[] { "bonus" }, Host.Sounds.Where (sound => sound == "bonus"));
		Assert.Equal (player.transform.position, Named ("EffectBonus").transform.position);
		// The bonus object is gone 0.1 s after pickup.
		Host.Run (0.1f);
		Assert.True (bonus == null);
	}
}
