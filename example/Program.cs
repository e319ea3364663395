// The start: loads "Logo", runs frames, and plays one short session as a user would, then quits so
// that PlayerPrefs are saved. Run it through the server stand-in (see README).
using System;
using UnityEngine;

public static class Program
{
	public static void Main ()
	{
		Scenes.Register ();
		Host.Load ("Logo");
		Host.RunUntil (() => Host.Scene == "Main");
		Console.WriteLine ("UID: " + DataControl.UID);
		Console.WriteLine ("best score: " + DataControl.BestScore);

		// play from the lobby
		Host.Run (0.1f);
		Host.Find<SelectCharacter> ().OnClickSelect ();
		Host.RunUntil (() => Host.Scene == "Game");
		Player player = Host.Find<Player> ();
		Vector3 top = player.transform.position;
		Host.Run (0.6f);

		// tap when the dog, spinning on its planet, points up; land on a planet above
		Transform field = player.transform.parent;
		GameObject planet = Scenes.Planet (field, "Planet", top + new Vector3 (0f, 8f, 0f));
		Host.RunUntil (() => Mathf.Abs (player.transform.position.x - top.x) < 0.05f && player.transform.position.y > top.y - 0.1f, 3f);
		Host.Find<TouchScreen> ().OnPointerDown (null);
		Host.RunUntil (() => player.transform.position.y >= planet.transform.position.y - 0.6f, 3f);
		player.gameObject.SendMessage ("OnCollisionEnter2D", new Collision2D (planet));
		Console.WriteLine ("score: " + DataControl.Score);

		// pick up a bonus, enter the level's trigger
		player.gameObject.SendMessage ("OnTriggerEnter2D", Host.Make<Collider2D> ("Bonus", field));
		Console.WriteLine ("bonus points: " + DataControl.BonusPoint);
		Host.Find<Level> ().gameObject.SendMessage ("OnTriggerEnter2D", player.GetComponent<Collider2D> ());
		Host.Run (0.2f);

		// tap and crash
		Host.Find<TouchScreen> ().OnPointerDown (null);
		player.gameObject.SendMessage ("OnCollisionEnter2D", new Collision2D (new GameObject ("Meteor")));
		Host.RunUntil (() => Host.Find<GameOver> () != null || Host.Find<Continue> () != null);
		if (Host.Find<Continue> () != null) {
			Host.Find<Continue> ().OnClickClose ();
			Host.RunUntil (() => Host.Find<GameOver> () != null);
		}
		Host.Run (1.5f);
		Console.WriteLine ("best score: " + DataControl.BestScore);
		Console.WriteLine ("bonus points: " + DataControl.BonusPoint);
		Console.WriteLine ("UID: " + DataControl.UID);
		Host.Quit ();
	}
}
