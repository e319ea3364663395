/*
 * Creates the game's persistent controller objects and loads assets from Resources, keeping them
 * in a cache. Each Make…DontDestroy method makes a new GameObject named after its component, marks
 * it to survive scene loads, and adds that component; the singleton Inst getters call these
 * methods. MakePrefab and CreateSprite load from the "Prefab/" and "Image/" folders, store the
 * first loaded original in a static dictionary keyed by path, and always return an Instantiate
 * copy.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class Factory : MonoBehaviour
{
	/// <summary>
	/// These caches keep a reference to each loaded original for the rest of the run; ClearAssets
	/// does not empty them.
	/// </summary>
	private static Dictionary<string, GameObject> prefabDict = new Dictionary<string, GameObject> ();
	private static Dictionary<string, Sprite> spriteDict = new Dictionary<string, Sprite> ();

	public static SceneControl MakeSceneControlDontDestroy ()
	{
		return MakeObjectDontDestroy ("SceneControl").AddComponent<SceneControl> ();
	}

	public static DataControl MakeDataControlDontDestroy ()
	{
		return MakeObjectDontDestroy ("DataControl").AddComponent<DataControl> ();
	}

	public static SfxControl MakeSfxControlDontDestroy ()
	{
		return MakeObjectDontDestroy ("SfxControl").AddComponent<SfxControl> ();
	}

	public static BgmControl MakeBgmControlDontDestroy ()
	{
		return MakeObjectDontDestroy ("BgmControl").AddComponent<BgmControl> ();
	}

	public static NetworkControl MakeNetworkControlDontDestroy ()
	{
		return MakeObjectDontDestroy ("NetworkControl").AddComponent<NetworkControl> ();
	}

	public static ServiceControl MakeServiceControlDontDestroy ()
	{
		return MakeObjectDontDestroy ("ServiceControl").AddComponent<ServiceControl> ();
	}

	public static FacebookControl MakeFacebookControlDontDestroy ()
	{
		return MakeObjectDontDestroy ("FacebookControl").AddComponent<FacebookControl> ();
	}

	public static IapControl MakeIapControlDontDestroy ()
	{
		return MakeObjectDontDestroy ("IapControl").AddComponent<IapControl> ();
	}

	public static PluginsControl MakePluginsControlDontDestroy ()
	{
		return MakeObjectDontDestroy ("PluginsControl").AddComponent<PluginsControl> ();
	}

	public static void ClearAssets ()
	{
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// 受け取ったprefab文字列に該当するprefabを生成
	/// </summary>
	public static GameObject MakePrefab (Transform parent, string prefab)
	{
		GameObject obj = CreatePrefab (prefab);

		Transform trans = obj.transform;
		// The local position and scale are saved first because SetParent keeps world position by
		// default, which changes the local values. Restoring them keeps the prefab's own offsets
		// relative to the new parent.
		Vector3 lpos = trans.localPosition;
		Vector3 lsca = trans.localScale;

		trans.SetParent (parent);

		trans.localPosition = lpos;
		trans.localScale = lsca;
		return obj;
	}

	public static void RemovePrefab (GameObject obj)
	{
		if (obj != null)
			Destroy (obj, 0.001f);
	}

	public static void RemovePrefab (GameObject obj, float time)
	{
		if (obj != null)
			Destroy (obj, time);
	}

	public static Sprite CreateSprite (string spriteName)
	{
		StringBuilder path = new StringBuilder ();
		path.AppendFormat ("{0}/{1}", "Image", spriteName);

		if (spriteDict.ContainsKey (path.ToString ())) {
			// Returns a copy, so the cached original is never handed to callers.
			return Instantiate (spriteDict [path.ToString ()]);
		} 
		
		Sprite sprite = Resources.Load<Sprite> (path.ToString ());
		if (sprite == null) {
			// A missing sprite is not cached, so each call tries Resources.Load again.
			return null;
		}
		
		spriteDict [path.ToString ()] = sprite;
		return Instantiate (spriteDict [path.ToString ()]);
	}

	private static GameObject MakeObjectDontDestroy (string name)
	{
		GameObject obj = new GameObject (name);
		DontDestroyOnLoad (obj);
		return obj;
	}

	private static GameObject CreatePrefab (string prefabName)
	{
		StringBuilder path = new StringBuilder ();
		path.AppendFormat ("{0}/{1}", "Prefab", prefabName);
		if (prefabDict.ContainsKey (path.ToString ())) {
			return Instantiate (prefabDict [path.ToString ()]);
		} 

		prefabDict [path.ToString ()] = Resources.Load<GameObject> (path.ToString ());
		return Instantiate (prefabDict [path.ToString ()]);
	}
}
