/*
 * Destroys its object destroyTime seconds after Start, one second by default.
 */
using UnityEngine;

public class SelfDestroy : MonoBehaviour {

	// 파괴 시간
	public float destroyTime = 1.0f;

	// 시작
	void Start () {
		Destroy (gameObject, destroyTime);
	}
}
