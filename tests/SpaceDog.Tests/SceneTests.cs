/*
 * Checks SceneControl's fade children and scene loads, plus the connection error popup, using bare
 * GameObjects as scene roots.
 */
using UnityEngine;
using Xunit;

// SceneControl, PrefabControl.MakeConnectionError
public class SceneTests : GameTest
{
	[Fact]
	public void SceneMoves ()
	{
		GameObject scene = new GameObject ("Main");
		// Entering adds a FadeOut child, which is gone within 0.6 s.
		SceneControl.EnterScene (scene, scene.transform);
		Assert.NotNull (Child (scene, "FadeOut"));
		Host.Run (0.6f);
		Assert.Null (Child (scene, "FadeOut"));

		// Moving to Rank adds FadeIn. By 0.3 s no scene is current; Rank then loads within a
		// second, and the old root is destroyed.
		SceneControl.MoveRankScene (scene.transform);
		Assert.NotNull (Child (scene, "FadeIn"));
		Host.Run (0.3f);
		Assert.Null (Host.Scene);
		Assert.True (Host.RunUntil (() => Host.Scene == "Rank", 1f));
		Assert.True (scene == null);
	}

	[Fact]
	public void ReenterLoadsTheCurrentSceneAgain ()
	{
		GameObject scene = new GameObject ("Main");
		SceneControl.EnterScene (scene, scene.transform);
		// Re-entering reloads Main with its SelectCharacter, and afterwards SceneControl holds no
		// scene.
		SceneControl.ReenterScene (scene.transform);
		Assert.True (Host.RunUntil (() => Host.Scene == "Main", 1f));
		Assert.NotNull (Host.Find<SelectCharacter> ());
		Assert.Null (SceneControl.GetScene ());
	}

	[Fact]
	public void ConnectionErrorPopup ()
	{
		Transform ui = new GameObject ("ui").transform;
		GameObject popup = PrefabControl.MakeConnectionError (ui);
		GameObject overlay = popup.GetComponent<ConnectionError> ().overlay;
		Assert.Equal ("ConnectionError", popup.name);
		Assert.Equal ("Overlay", overlay.name);
		// The overlay is added to ui before the popup, so it comes first among the children;
		// closing removes both within a frame.
		Assert.Equal (new[] { overlay.transform, popup.transform }, ui.transform.children);
		popup.GetComponent<ConnectionError> ().OnClickClose ();
		Host.Frame ();
		Assert.Empty (ui.transform.children);
	}
}
