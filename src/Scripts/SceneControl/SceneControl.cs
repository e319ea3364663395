/*
 * Static scene switching backed by one lazily created instance that runs the coroutines and
 * remembers the current scene root. Leaving a scene adds a fade-in, waits 0.5 s, clears
 * currentScene and the Factory assets, then loads by name. Entering a scene records the root and
 * drops its fade-out after 0.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneControl : MonoBehaviour {

	private GameObject currentScene;

	private static SceneControl inst = null;
	private static System.Object lockObj = new System.Object();

	private static SceneControl Inst {
		get {
			if (inst == null) {
				lock (SceneControl.lockObj) {
					if (inst == null) {
						inst = Factory.MakeSceneControlDontDestroy ();
						// Width is 3/5 of height, multiplied before dividing so integer math keeps
						// the value; a screen 1920 high gives 1152.
						Screen.SetResolution (Screen.height * 3 / 5, Screen.height, true);
					}
				}
			}
			return inst;
		}
	}

	public static void EnterScene (GameObject scene, Transform tr) {
		Inst.currentScene = scene;
		Inst.StartCoroutine (RemoveObj (PrefabControl.MakeFadeOut (tr), 0.5f));
	}

	public static void ReenterScene (Transform tr) {
		// The root object's name is used as the scene name, so the two must match. currentScene is
		// null between a load and the next EnterScene.
		LoadScene (tr, Inst.currentScene.name);
	}

	public static void MoveMainScene (Transform tr) {
		LoadScene (tr, "Main");
	}

	public static void MoveGameScene (Transform tr) {
		LoadScene (tr, "Game");
	}

	public static void MoveRankScene (Transform tr) {
		LoadScene (tr, "Rank");
	}

	public static GameObject GetScene () {
		return Inst.currentScene;
	}

	private static IEnumerator RemoveObj (GameObject obj, float time) {
		yield return new WaitForSeconds (time);
		PrefabControl.RemoveObject (obj);
	}

	// 씬 불러오기
	private static void LoadScene (Transform tr, string sceneName) {
		PrefabControl.MakeFadeIn (tr);
		Inst.StartCoroutine (LoadSceneCoroutine (sceneName, 0.5f));
	}

	// 코루틴 씬 불러오기
	private static IEnumerator LoadSceneCoroutine (string sceneName, float time) {
		yield return new WaitForSeconds (time);
		Inst.currentScene = null;
		PrefabControl.ClearAssets ();
		SceneManager.LoadScene (sceneName);
	}
}
