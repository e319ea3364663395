/*
 * Destroys the object once it is more than distance below the main camera, and only once. For
 * example, camera y 10 and object y 5 give 5 > 4.5.
 */
using UnityEngine;

public class DestroyObjectByCamera : MonoBehaviour {

	// 트랜스폼
	private Transform thisTr;

	// 카메라 트랜스폼
	private Transform cameraTr;

	// 거리 
	public float distance = 4.5f;

	// 파괴 될시
	private bool isDestroy;

	// 시작 
	private void Start () {
		thisTr = transform;
		cameraTr = Camera.main.transform;
	}

	// 업데이트
	private void Update () {
		if (isDestroy == false) {
			if (cameraTr.position.y - thisTr.position.y > distance) {
				isDestroy = true;
				Destroy (gameObject, 0.01f);
			}
		}
	}
}
