// The tests' base: each test starts the program anew (the engine stand-in reset, PlayerPrefs in a
// file of its own, the example's scene builders) with the game's hosts pointed at one server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	static readonly WebApplication app = GameServer.Create (new[] { "--urls", "http://127.0.0.1:0" });
	protected static readonly GameServer Server = app.Services.GetRequiredService<GameServer> ();

	static GameTest ()
	{
		app.StartAsync ().Wait ();
		HttpClient.DefaultProxy = new WebProxy (app.Urls.First ());
	}

	// what the scripts logged with Debug.Log
	protected readonly StringWriter Log = new StringWriter ();

	protected GameTest ()
	{
		Console.SetOut (Log);
		Server.Users.Clear ();
		PlayerPrefs.File = Path.Combine (Path.GetTempPath (), "spacedog-test-" + Guid.NewGuid () + ".json");
		Restart ();
		Scenes.Register ();
	}

	// a new start of the program; what was saved stays
	protected static void Restart ()
	{
		Host.Reset ();
		// the store controller is a static of IapControl's, gone when a real app restarts
		typeof(IapControl).GetField ("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, null);
	}

	protected static void BootToMain ()
	{
		Host.Load ("Logo");
		Assert.True (Host.RunUntil (() => Host.Scene == "Main", 5f));
	}

	// the "Game" scene, its player playing
	protected static Player StartGame ()
	{
		Host.Load ("Game");
		return Playing ();
	}

	// runs frames until the scene's player plays, 0.5 s after the scene starts
	protected static Player Playing ()
	{
		Player player = Host.Find<Player> ();
		Assert.True (Host.RunUntil (() => Get<bool> (player, "isPlay"), 2f));
		return player;
	}

	// the lobby's character select, after the boot
	protected static SelectCharacter Lobby ()
	{
		BootToMain ();
		Host.Frame ();
		return Host.Find<SelectCharacter> ();
	}

	// scrolls the slot to the centre
	protected static void Scroll (SelectCharacter select, int index)
	{
		select.slots.transform.localPosition = -Get<List<GameObject>> (select, "slotList") [index].transform.localPosition;
		select.OnValueChange ();
	}

	// the player lands on a planet the host put at that height
	protected static void Land (Player player, float y, float scale = 1f)
	{
		GameObject planet = Scenes.Planet (player.transform.parent, "Planet", new Vector3 (1f, y, 0f));
		planet.transform.localScale = new Vector3 (scale, scale, 1f);
		player.gameObject.SendMessage ("OnCollisionEnter2D", new Collision2D (planet));
	}

	protected static GameObject Named (string name)
	{
		return Host.objects.LastOrDefault (obj => obj.name == name);
	}

	// the script of that type and its private field's value
	protected static T Get<T> (object script, string field)
	{
		return (T)script.GetType ().GetField (field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue (script);
	}

	protected static GameObject Child (GameObject parent, string name)
	{
		return parent.Hierarchy ().FirstOrDefault (o => o.name == name && o != parent);
	}

	public void Dispose ()
	{
		string errors = string.Join ("\n", Host.Errors);
		Host.Reset ();
		File.Delete (PlayerPrefs.File);
		Assert.True (errors.Length == 0, errors);
	}
}
