/*
 * The close button removes the assigned overlay, then the popup's own object.
 */
using UnityEngine;

public class ConnectionError : MonoBehaviour {

	[HideInInspector]
	public GameObject overlay;

	// 닫기 버튼
	public void OnClickClose () {
		PrefabControl.RemoveObject (overlay);
		PrefabControl.RemoveObject (gameObject);
	}
}
