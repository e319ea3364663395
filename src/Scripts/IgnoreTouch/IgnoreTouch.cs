/*
 * Rejects every raycast point, so this object and its children never receive UI touches.
 */
using UnityEngine;

public class IgnoreTouch : MonoBehaviour, ICanvasRaycastFilter {
	//	 被さっているオブジェクト(と子オブジェクト)のタッチ判定を無効化するクラス
	public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera){
		return false;
	}
}
