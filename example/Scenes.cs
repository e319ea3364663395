// The engine's part for the game's scenes: what the Unity scene files would build ("Rank" has no script, so no builder).
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	public static void Register ()
	{
		Host.RegisterScene ("Logo", Logo);
		Host.RegisterScene ("Main", Lobby);
		Host.RegisterScene ("Game", Game);
	}

	static void Logo ()
	{
		Host.Make<Logo> ("Logo");
	}

	// the lobby: the character select popup
	static void Lobby ()
	{
		PrefabControl.MakeSelectCharacter (new GameObject ("ui").transform);
	}

	static void Game ()
	{
		Host.Make<Camera> ("Main Camera", null, camera => camera.transform.position = new Vector3 (0f, 0f, -1f));
		GameObject ui = new GameObject ("ui");
		GameObject field = new GameObject ("field");
		ShakeField shake = Host.Make<ShakeField> ("ShakeField", null, s => s.shakeFieldBody = field, false);
		GameObject startPlanet = Planet (field.transform, "StartPlanet", new Vector3 (0f, -3f, 0f));
		Player player = Host.Make<Player> ("Player", field.transform, p => {
			p.transform.position = new Vector3 (0f, -2.4f, 0f);
			p.shakeField = shake.gameObject;
			p.uiTr = ui.transform;
		});
		player.gameObject.AddComponent<BonusCollider> ().fieldTr = field.transform;
		Host.Make<Map> ("Map", field.transform, map => {
			map.player = player;
			map.startPlanet = startPlanet;
			map.levelCount = new List<int> { 3, 3, 3, 3, 3 };
		});
		// the player rests on the start planet
		player.gameObject.SendMessage ("OnCollisionEnter2D", new Collision2D (startPlanet));
		Host.Make<Game> ("Game", null, game => {
			game.ui = ui;
			game.field = field;
			game.player = player;
		});
		Host.Make<Option> ("Option", ui.transform, null, false);
	}

	// a planet the host puts in the field
	public static GameObject Planet (Transform field, string name, Vector3 position)
	{
		GameObject planet = Host.Make<SpriteRenderer> (name, field).gameObject;
		planet.transform.position = position;
		return planet;
	}
}
